/*
 * Exercises the plug-in end to end through Host: one shared load, from a pre-seeded config,
 * supplies the items and equipment, and each test spawns bodies, gives items or uses equipment,
 * then checks health, damage, buffs and skills. Because the load is lazy and shared, every test
 * sees the registrations and the config file it leaves behind, and one test reloads from that same
 * folder.
 */
using System;
using System.IO;
using System.Linq;
using BepInEx;
using PelreRen;
using PelreRen.Equipment;
using PelreRen.Items;
using R2API;
using RoR2;
using UnityEngine;
using Xunit;

// the game's events are static: one plug-in for the whole run, one test at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class PelreRenTests
{
    // the user has already blacklisted Cracked Mirror from the AI in the config file
    static readonly Lazy<Main> main = new Lazy<Main>(() =>
    {
        // A fresh temporary folder per run, so no config from an earlier run is read.
        var configPath = Path.Combine(Path.GetTempPath(), "PelreRen-" + Guid.NewGuid());
        Directory.CreateDirectory(configPath);
        // Written before the load so the plug-in reads this setting instead of its default; the
        // blacklist test depends on it.
        File.WriteAllText(Path.Combine(configPath, "VELREZO.PelreRen.cfg"), "[Item: Cracked Mirror]\nBlacklist Item from AI Use? = true\n");
        return Host.Load(configPath);
    });

    /// <summary>
    /// Single throws unless the loaded plug-in holds exactly one item of the type, so a missing or
    /// duplicated registration fails the test.
    /// </summary>
    static T Item<T>() => main.Value.Items.OfType<T>().Single();

    static MysteriousRemote Remote => main.Value.Equipments.OfType<MysteriousRemote>().Single();

    [Fact]
    public void LoadRegistersItemsAndEquipmentWithTheirTokens()
    {
        var mirror = Item<CrackedMirror>().ItemDef;
        var zippo = Item<SagesZippo>().ItemDef;
        var remote = Remote.EquipmentDef;
        Assert.Contains(mirror, ItemAPI.items.Select(custom => custom.ItemDef));
        Assert.Contains(remote, ItemAPI.equipments.Select(custom => custom.EquipmentDef));
        // Each tuple checks in one assertion that the def's name token resolves to its text and
        // that its tier or cooldown matches.
        Assert.Equal(("Cracked Mirror", ItemTier.Tier3), (Language.GetString(mirror.nameToken), mirror.tier));
        Assert.Equal(("Sage's Zippo", ItemTier.Tier2), (Language.GetString(zippo.nameToken), zippo.tier));
        Assert.Equal(("Mysterious Remote", 30f), (Language.GetString(remote.nameToken), remote.cooldown));
        Assert.Equal(Item<SagesZippo>().ItemLore, Language.GetString(zippo.loreToken));
        Assert.NotNull(mirror.pickupModelPrefab);
        Assert.NotNull(remote.pickupIconSprite);

        // the bundle's stubbed materials wear the game's shader
        Assert.All(Main.assetBundle.LoadAllAssets<Material>(), material => Assert.Same(main.Value.hgStandard, material.shader));
        Assert.Contains(CrackedMirror.bleedVFX, ContentAddition.effects);
    }

    [Fact]
    public void ConfigBlacklistsFromAIAndLeavesOutWhatIsDisabled()
    {
        Assert.Contains(ItemTag.AIBlacklist, Item<CrackedMirror>().ItemDef.tags);
        Assert.Contains(ItemTag.AIBlacklist, Item<SagesZippo>().ItemDef.tags);

        // the user turns everything off: the next load registers nothing
        var file = Path.Combine(Paths.ConfigPath, "VELREZO.PelreRen.cfg");
        // Turns off every enable switch the config file holds as True after the shared load, then
        // reloads from the same folder.
        File.WriteAllText(file, File.ReadAllText(file).Replace("Enable Item? = True", "Enable Item? = false").Replace("Enable Equipment? = True", "Enable Equipment? = false"));
        var registered = ItemAPI.items.Count + ItemAPI.equipments.Count;
        var reloaded = Host.Load(Paths.ConfigPath);
        Assert.Empty(reloaded.Items);
        Assert.Empty(reloaded.Equipments);
        // The registries are static, so an unchanged total shows the reload added nothing.
        Assert.Equal(registered, ItemAPI.items.Count + ItemAPI.equipments.Count);
    }

    [Fact]
    public void CrackedMirrorAddsDamagePerStack()
    {
        var body = Host.Spawn("Commando", TeamIndex.Player, 0f);
        body.inventory.GiveItem(Item<CrackedMirror>().ItemDef, 2);
        body.RecalculateStats();
        // Base damage 12 and two stacks at 0.6 each: 12 × 2.2 = 26.4, compared to three decimals.
        Assert.Equal(12f * (1f + 0.6f * 2), body.damage, 3);
    }

    [Fact]
    public void CrackedMirrorHurtsOnlyForSkillsOnCooldownAndNeverKills()
    {
        var holder = Host.Spawn("Artificer", TeamIndex.Player, 0f);
        var other = Host.Spawn("Commando", TeamIndex.Player, 0f);
        holder.inventory.GiveItem(Item<CrackedMirror>().ItemDef, 2);
        var special = holder.skillLocator.special;
        var iceWall = Host.Skill(holder.gameObject, "MAGE_UTILITY_ICE_NAME", 12f);

        // no cooldown remaining, the ice wall, and a body without the item: no cost
        holder.OnSkillActivated(special);
        // Both get 12 s left, the ice wall on the holder and the special on the body without the
        // item, so only the skill or the missing item can explain no cost.
        iceWall.cooldownRemaining = other.skillLocator.special.cooldownRemaining = 12f;
        holder.OnSkillActivated(iceWall);
        other.OnSkillActivated(other.skillLocator.special);
        // Spawned bodies start at 100 health, so unchanged values mean none of the three
        // activations cost anything.
        Assert.Equal((100f, 100f), (holder.healthComponent.health, other.healthComponent.health));

        // 2% of 100 health, two stacks, a 9 s cooldown: 36 a use, never below 1
        special.cooldownRemaining = 9f;
        holder.OnSkillActivated(special);
        // 100 × 0.02 × 2 stacks × 9 s = 36, leaving 64.
        Assert.Equal(64f, holder.healthComponent.health, 3);
        holder.OnSkillActivated(special);
        holder.OnSkillActivated(special);
        // 64 − 36 = 28, and a third cost of 36 would go below zero, yet health stops at 1.
        Assert.Equal(1f, holder.healthComponent.health);
    }

    [Fact]
    public void SagesZippoBurnsOnSomeHitsOfItsHolderOnly()
    {
        var holder = Host.Spawn("Commando", TeamIndex.Player, 0f);
        var other = Host.Spawn("Commando", TeamIndex.Player, 0f);
        var enemy = Host.Spawn("Lemurian", TeamIndex.Monster, 5f);
        var zippo = Item<SagesZippo>();
        holder.inventory.GiveItem(zippo.ItemDef, 3);
        var carried = new DamageInfo { attacker = holder.gameObject, damage = 10f };
        carried.procChainMask.AddProc(zippo.sagesZippoProcType);
        // Seeding Unity's random makes the proc rolls repeat from run to run.
        UnityEngine.Random.InitState(1);

        // no proc coefficient, no item, or a hit that carries the Zippo's proc: no burn
        for (var i = 0; i < 100; i++)
        {
            enemy.healthComponent.TakeDamage(new DamageInfo { attacker = holder.gameObject, damage = 10f, procCoefficient = 0f });
            enemy.healthComponent.TakeDamage(new DamageInfo { attacker = other.gameObject, damage = 10f });
            // The same DamageInfo is reused each pass, its proc mask already carrying the Zippo's
            // proc type.
            enemy.healthComponent.TakeDamage(carried);
        }
        // No burn at all means no DotController was ever added to the enemy.
        Assert.Null(enemy.GetComponent<DotController>());

        // 10% of hits burn for 5 + 3 + 3 times the damage
        for (var i = 0; i < 100; i++)
        {
            enemy.healthComponent.TakeDamage(new DamageInfo { attacker = holder.gameObject, damage = 10f });
        }
        var burns = enemy.GetComponent<DotController>().dots;
        // At a 10% chance about 10 of the 100 hits should burn; the range 1 to 30 allows for the
        // spread of the rolls.
        Assert.InRange(burns.Count, 1, 30);
        // Three stacks give 5 + 3 + 3 = 11 times the 10 damage: 110 in total, credited to the
        // holder.
        Assert.All(burns, burn => Assert.Equal((DotController.DotIndex.Burn, 110f, holder.gameObject), (burn.dotIndex, burn.totalDamage.Value, burn.attackerObject)));
    }

    [Fact]
    public void MysteriousRemoteMutesNearEnemiesForTenSecondsFromTheLastUse()
    {
        var remote = Remote.EquipmentDef;
        var slot = Host.Spawn("Captain", TeamIndex.Player, 1000f).GetComponent<EquipmentSlot>();
        var near = Host.Spawn("Lemurian", TeamIndex.Monster, 1010f);
        var untouched = new[] { Host.Spawn("Lemurian", TeamIndex.Monster, 1030f), Host.Spawn("Engineer", TeamIndex.Player, 1001f) };
        var skills = near.skillLocator;
        var muteBuff = MysteriousRemote.muteBuff.buffIndex;
        // A def that is not the remote falls through to the game's action, which the test expects
        // to return false.
        Assert.False(slot.PerformEquipmentAction(ScriptableObject.CreateInstance<EquipmentDef>()));

        Assert.True(slot.PerformEquipmentAction(remote));
        Assert.True(near.HasBuff(muteBuff));
        // The primary keeps its own skill while the other three slots are swapped for the useless
        // skill.
        Assert.Equal(new[] { skills.primary.baseSkill, MysteriousRemote.uselessSkillDef, MysteriousRemote.uselessSkillDef, MysteriousRemote.uselessSkillDef }, new[] { skills.primary, skills.secondary, skills.utility, skills.special }.Select(skill => skill.skillDef));
        // The Lemurian 30 units away and the ally 1 unit away get neither the buff nor a
        // MuteController, unlike the Lemurian 10 units away.
        Assert.All(untouched, body => Assert.False(body.HasBuff(muteBuff) || body.GetComponent<MysteriousRemote.MuteController>()));

        // pushed down each step; a second use at 8 s keeps it muted until 18 s
        for (var step = 1; step <= 910; step++)
        {
            near.gameObject.SendMessage("FixedUpdate");
            // After ten steps the muted body is pushed down at 10 units per second.
            if (step == 10) Assert.Equal(-10f, near.characterMotor.velocity.y, 3);
            // Step 400 is 8 s, so each step is 0.02 s; this second use restarts the ten seconds.
            if (step == 400) slot.PerformEquipmentAction(remote);
            // Step 850 is 17 s, past the first use's end at 10 s but before 18 s.
            if (step == 850) Assert.True(near.HasBuff(muteBuff) && skills.special.skillDef == MysteriousRemote.uselessSkillDef);
        }
        // By step 910, 18.2 s, the buff and the controller are both gone and the swapped skills
        // are restored.
        Assert.False(near.HasBuff(muteBuff) || near.GetComponent<MysteriousRemote.MuteController>());
        Assert.All(new[] { skills.secondary, skills.utility, skills.special }, skill => Assert.Same(skill.baseSkill, skill.skillDef));
    }
}
