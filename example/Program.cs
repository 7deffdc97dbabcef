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
