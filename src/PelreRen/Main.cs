/*
 * Plugin entry point that loads shared resources and then starts every item and equipment. Awake
 * sets the logger, config file and asset bundle first, because items read Main.assetBundle for
 * their model and icon during Init. Bundle materials using a placeholder shader get the game's
 * standard shader. Reflection finds every concrete subclass of ItemBase and EquipmentBase, and the
 * config decides which ones are enabled. Only enabled ones are added to the lists and initialised.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using R2API;
using R2API.Utils;
using RoR2;
using UnityEngine;
using BepInEx;
using BepInEx.Configuration;
using PelreRen.Items;
using PelreRen.Equipment;
using UnityEngine.AddressableAssets;

namespace PelreRen
{
    [BepInDependency("com.bepis.r2api.recalculatestats", DependencyFlags.HardDependency)]
    [BepInDependency("com.bepis.r2api.language", DependencyFlags.HardDependency)]
    [BepInDependency("com.bepis.r2api.content_management", DependencyFlags.HardDependency)]
    [BepInDependency("com.bepis.r2api.items", DependencyFlags.HardDependency)]
    [BepInDependency("com.bepis.r2api.prefab", DependencyFlags.HardDependency)]
    [BepInPlugin(PluginGUID, PluginName, PluginVersion)]
    [NetworkCompatibility(CompatibilityLevel.EveryoneMustHaveMod,VersionStrictness.EveryoneNeedSameModVersion)]
    public class Main : BaseUnityPlugin
    {
        public const string PluginGUID = "VELREZO." + PluginName;
        public const string PluginAuthor = "VELREZO";
        public const string PluginName = "PelreRen";
        public const string PluginVersion = "1.0.1";
        public static ConfigFile config;

        public static AssetBundle assetBundle;

        public Shader hgStandard;

        public static BepInEx.Logging.ManualLogSource ModLogger;

        public List<ItemBase> Items = new List<ItemBase>();
        public List<EquipmentBase> Equipments = new List<EquipmentBase>();

        private void Awake()
        {
            ModLogger = Logger;
            // The second argument makes each Bind write new entries to the file straight away.
            config = new ConfigFile(Paths.ConfigPath + "\\" + PluginGUID + ".cfg", true);

            // Expects a bundle file named pelreren beside the DLL, found by swapping the DLL file
            // name in the assembly path.
            assetBundle = AssetBundle.LoadFromFile(Assembly.GetExecutingAssembly().Location.Replace(PluginName + ".dll", "pelreren"));

            // fix the stubbed shaders because unity is garbage
            hgStandard = Addressables.LoadAssetAsync<Shader>("RoR2/Base/Shaders/HGStandard.shader").WaitForCompletion();

            Material[] mats = assetBundle.LoadAllAssets<Material>();
            foreach (Material mat in mats)
            {
                // The match is case-sensitive, so only shader names containing lowercase
                // hgstandard are swapped.
                if (mat.shader.name.Contains("hgstandard"))
                {
                    mat.shader = hgStandard;
                }
            }

            //initialize items
            var itemTypes = Assembly.GetExecutingAssembly().GetTypes().Where(type => !type.IsAbstract && type.IsSubclassOf(typeof(ItemBase)));

            foreach (var itemType in itemTypes)
            {
                ItemBase item = (ItemBase)Activator.CreateInstance(itemType);
                if (ValidateItem(item, Items))
                {
                    item.Init(config);
                }
            }

            //initialize equipments
            var equipmentTypes = Assembly.GetExecutingAssembly().GetTypes().Where(type => !type.IsAbstract && type.IsSubclassOf(typeof(EquipmentBase)));

            foreach (var equipmentType in equipmentTypes)
            {
                EquipmentBase equipment = (EquipmentBase)Activator.CreateInstance(equipmentType);
                if (ValidateEquipment(equipment, Equipments))
                {
                    equipment.Init(config);
                }
            }
        }

        //check if item is disabled
        public bool ValidateItem(ItemBase item, List<ItemBase> itemList)
        {
            // Both entries are bound even when the item is disabled, so each item gets its full
            // section in the config file.
            var enabled = config.Bind<bool>("Item: " + item.ConfigName, "Enable Item?", true, "Should this item appear in runs?").Value;
            var aiBlacklist = config.Bind<bool>("Item: " + item.ConfigName, "Blacklist Item from AI Use?", false, "Should the AI not be able to obtain this item?").Value;

            if (enabled)
            {
                itemList.Add(item);
                // The setting can only turn the blacklist on; an item that already blacklists
                // itself stays blacklisted when this is false.
                if (aiBlacklist)
                {
                    item.AIBlacklisted = true;
                }
            }
            return enabled;
        }

        public bool ValidateEquipment(EquipmentBase equipment, List<EquipmentBase> equipmentList)
        {
            // Equipment sections are keyed by display name, while item sections use ConfigName.
            var enabled = config.Bind<bool>("Equipment: " + equipment.EquipmentName, "Enable Equipment?", true, "Should this equipment appear in runs?").Value;

            if (enabled)
            {
                equipmentList.Add(equipment);
            }
            return enabled;
        }
    }
}
