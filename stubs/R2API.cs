// stand-in for R2API, and for MMHOOK's On. hooks of the game
using System;
using System.Collections.Generic;
using System.Linq;
using RoR2;
using UnityEngine;

namespace R2API
{
    public static class LanguageAPI
    {
        public static void Add(string key, string value) => Language.strings[key] = value;
    }

    public class ItemDisplayRuleDict { }

    public class CustomItem
    {
        public ItemDef ItemDef;

        /// <summary>
        /// The display rules are dropped here; R2API keeps them with the item.
        /// </summary>
        public CustomItem(ItemDef itemDef, ItemDisplayRuleDict itemDisplayRules) => ItemDef = itemDef;
    }

    public class CustomEquipment
    {
        public EquipmentDef EquipmentDef;

        public CustomEquipment(EquipmentDef equipmentDef, ItemDisplayRuleDict itemDisplayRules) => EquipmentDef = equipmentDef;
    }

    public static class ItemAPI
    {
        public static readonly List<CustomItem> items = new List<CustomItem>();
        public static readonly List<CustomEquipment> equipments = new List<CustomEquipment>();

        public static void Add(CustomItem item) => items.Add(item);

        public static void Add(CustomEquipment equipment) => equipments.Add(equipment);
    }

    public static class ContentAddition
    {
        public static readonly List<GameObject> effects = new List<GameObject>();
        public static readonly List<BuffDef> buffDefs = new List<BuffDef>();

        public static void AddEffect(GameObject effect) => effects.Add(effect);

        public static void AddBuffDef(BuffDef buffDef)
        {
            // Numbers the buff at once, from 0 in the order added; in the game, BuffCatalog sets
            // buff indices only when the catalog initializes, so buffIndex is still None right
            // after adding there.
            buffDef.buffIndex = (BuffIndex)buffDefs.Count;
            buffDefs.Add(buffDef);
        }
    }

    public static class PrefabAPI
    {
        /// <summary>
        /// registerNetwork is ignored here; R2API registers the clone as a network prefab when it
        /// is true.
        /// </summary>
        public static GameObject InstantiateClone(GameObject g, string nameToSet, bool registerNetwork)
        {
            var clone = UnityEngine.Object.Instantiate(g);
            clone.name = nameToSet;
            return clone;
        }
    }

    public static class RecalculateStatsAPI
    {
        public delegate void StatHookEventHandler(CharacterBody sender, StatHookEventArgs args);

        public static StatHookEventHandler GetStatCoefficients;

        public class StatHookEventArgs
        {
            public float damageMultAdd;
        }
    }
}

namespace R2API.Utils
{
    public enum CompatibilityLevel { EveryoneMustHaveMod }

    public enum VersionStrictness { EveryoneNeedSameModVersion }

    public class NetworkCompatibility : Attribute
    {
        public NetworkCompatibility(CompatibilityLevel compatibility, VersionStrictness versionStrictness) { }
    }
}

// the hook added last runs first, the game's own method innermost
namespace On.RoR2
{
    public static class CharacterBody
    {
        public delegate void orig_OnSkillActivated(global::RoR2.CharacterBody self, GenericSkill skill);
        public delegate void hook_OnSkillActivated(orig_OnSkillActivated orig, global::RoR2.CharacterBody self, GenericSkill skill);
        public static event hook_OnSkillActivated OnSkillActivated;

        internal static void Run(global::RoR2.CharacterBody self, GenericSkill skill, orig_OnSkillActivated orig) => (OnSkillActivated?.GetInvocationList() ?? new Delegate[0]).Cast<hook_OnSkillActivated>().Aggregate(orig, (inner, hook) => (s, k) => hook(inner, s, k))(self, skill);
    }

    public static class EquipmentSlot
    {
        public delegate bool orig_PerformEquipmentAction(global::RoR2.EquipmentSlot self, EquipmentDef equipmentDef);
        public delegate bool hook_PerformEquipmentAction(orig_PerformEquipmentAction orig, global::RoR2.EquipmentSlot self, EquipmentDef equipmentDef);
        public static event hook_PerformEquipmentAction PerformEquipmentAction;

        internal static bool Run(global::RoR2.EquipmentSlot self, EquipmentDef equipmentDef, orig_PerformEquipmentAction orig) => (PerformEquipmentAction?.GetInvocationList() ?? new Delegate[0]).Cast<hook_PerformEquipmentAction>().Aggregate(orig, (inner, hook) => (s, d) => hook(inner, s, d))(self, equipmentDef);
    }
}
