// PelreRen's example: the host loads the plug-in, shows what loaded, then plays a short scene for each item
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using PelreRen.Equipment;
using PelreRen.Items;
using R2API;
using RoR2;
using UnityEngine;

var configPath = Path.Combine(AppContext.BaseDirectory, "BepInEx", "config");
var main = Host.Load(configPath);
Console.WriteLine("config: " + Path.Combine(configPath, "VELREZO.PelreRen.cfg"));

// as the game shows them, without the text styles
string Text(string token) => Regex.Replace(Language.GetString(token), "<[^>]+>", "");
foreach (var item in ItemAPI.items.Select(custom => custom.ItemDef))
{
    Console.WriteLine($"{Text(item.nameToken)} ({item.tier}): {Text(item.descriptionToken)}");
}
foreach (var equipment in ItemAPI.equipments.Select(custom => custom.EquipmentDef))
{
    Console.WriteLine($"{Text(equipment.nameToken)} (equipment, {equipment.cooldown} s): {Text(equipment.descriptionToken)}");
}

// Cracked Mirror: a player with two of them uses a skill with a cooldown, then the ice wall
var mirror = main.Items.OfType<CrackedMirror>().FirstOrDefault();
if (mirror != null)
{
    var player = Host.Spawn("Commando", TeamIndex.Player, 0f);
    var special = player.skillLocator.special;
    var iceWall = Host.Skill(player.gameObject, "MAGE_UTILITY_ICE_NAME", 12f);
    player.RecalculateStats();
    Console.Write($"Cracked Mirror x2: damage {player.damage:0.##} -> ");
    player.inventory.GiveItem(mirror.ItemDef, 2);
    player.RecalculateStats();
    Console.WriteLine($"{player.damage:0.##}, health {player.healthComponent.health}");
    special.cooldownRemaining = special.baseRechargeInterval;
    player.OnSkillActivated(special);
    Console.WriteLine($"  after {special.skillDef.skillNameToken} ({special.baseRechargeInterval} s cooldown): health {player.healthComponent.health}");
    iceWall.cooldownRemaining = iceWall.baseRechargeInterval;
    player.OnSkillActivated(iceWall);
    Console.WriteLine($"  after the ice wall: health {player.healthComponent.health}");
}

// Sage's Zippo: a player with three of them hits a Lemurian 50 times for 12, with a fixed seed
var zippo = main.Items.OfType<SagesZippo>().FirstOrDefault();
if (zippo != null)
{
    var player = Host.Spawn("Commando", TeamIndex.Player, 100f);
    var lemurian = Host.Spawn("Lemurian", TeamIndex.Monster, 105f);
    player.inventory.GiveItem(zippo.ItemDef, 3);
    UnityEngine.Random.InitState(42);
    for (var i = 0; i < 50; i++)
    {
        lemurian.healthComponent.TakeDamage(new DamageInfo { attacker = player.gameObject, damage = 12f });
    }
    var burns = lemurian.GetComponent<DotController>().dots;
    Console.WriteLine($"Sage's Zippo x3: {burns.Count} of 50 hits burned; burn totals {string.Join(", ", burns.Select(burn => burn.totalDamage))}");
}

// Mysterious Remote: a player uses it with a Lemurian 10 m away, one 30 m away and an ally beside it
var remote = main.Equipments.OfType<MysteriousRemote>().FirstOrDefault();
if (remote != null)
{
    var near = Host.Spawn("Lemurian at 10 m", TeamIndex.Monster, 210f);
    var bodies = new[] { near, Host.Spawn("Lemurian at 30 m", TeamIndex.Monster, 230f), Host.Spawn("Engineer", TeamIndex.Player, 201f) };
    Host.Spawn("Captain", TeamIndex.Player, 200f).GetComponent<EquipmentSlot>().PerformEquipmentAction(remote.EquipmentDef);
    void Show(CharacterBody body, string when)
    {
        var skills = body.skillLocator;
        Console.WriteLine($"  {when}, {body.gameObject.name}: muted {body.HasBuff(MysteriousRemote.muteBuff.buffIndex)}, skills {string.Join(", ", new[] { skills.primary, skills.secondary, skills.utility, skills.special }.Select(skill => skill.skillDef.name))}");
    }
    Console.WriteLine("Mysterious Remote:");
    foreach (var body in bodies) Show(body, "used");
    for (var i = 0; i < 525; i++)
    {
        near.gameObject.SendMessage("FixedUpdate");
        if (i == 24) Console.WriteLine($"  after 0.5 s, {near.gameObject.name} is pushed down at {-near.characterMotor.velocity.y} m/s");
    }
    Show(near, "after 10.5 s");
}
