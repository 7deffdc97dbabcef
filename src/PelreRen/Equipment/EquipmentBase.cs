/*
 * Defines the shared base for custom equipment: a subclass supplies names, texts, cooldown, model
 * and icon, and the base turns them into language tokens and an EquipmentDef registered with
 * R2API. CreateLang and CreateEquipment build their keys with the same Token scheme, so the def's
 * tokens resolve to the texts CreateLang adds. CreateEquipment also hooks
 * EquipmentSlot.PerformEquipmentAction, sending uses of this def to the subclass's
 * ActivateEquipment and every other def on to the game's own code.
 */
using BepInEx.Configuration;
using R2API;
using RoR2;
using UnityEngine;

namespace PelreRen.Equipment
{
    public abstract class EquipmentBase
    {
        public abstract string EquipmentName { get; }
        public abstract string EquipmentLangTokenName { get; }
        public abstract string EquipmentPickupDesc { get; }
        public abstract string EquipmentFullDescription { get; }
        public abstract string EquipmentLore { get; }
        public abstract float Cooldown { get; }
        public abstract GameObject EquipmentModel { get; }
        public abstract Sprite EquipmentIcon { get; }

        /// <summary>
        /// Null until CreateEquipment runs; the hook compares against this reference to recognise
        /// its own equipment.
        /// </summary>
        public EquipmentDef EquipmentDef;

        public abstract void Init(ConfigFile config);

        protected abstract void CreateConfig(ConfigFile config);

        public abstract ItemDisplayRuleDict CreateItemDisplayRules();

        public abstract void Hooks();

        protected abstract bool ActivateEquipment(EquipmentSlot slot);

        // the game's text token for a part such as NAME
        private string Token(string part) => "EQUIPMENT_" + EquipmentLangTokenName + "_" + part;

        protected void CreateLang()
        {
            // With EquipmentLangTokenName X this adds EQUIPMENT_X_NAME, and the three keys below
            // follow the same pattern, matching the def's tokens.
            LanguageAPI.Add(Token("NAME"), EquipmentName);
            LanguageAPI.Add(Token("PICKUP"), EquipmentPickupDesc);
            LanguageAPI.Add(Token("DESCRIPTION"), EquipmentFullDescription);
            LanguageAPI.Add(Token("LORE"), EquipmentLore);
        }

        protected void CreateEquipment()
        {
            EquipmentDef = ScriptableObject.CreateInstance<EquipmentDef>();
            EquipmentDef.name = "EQUIPMENT_" + EquipmentLangTokenName;
            EquipmentDef.nameToken = Token("NAME");
            EquipmentDef.pickupToken = Token("PICKUP");
            EquipmentDef.descriptionToken = Token("DESCRIPTION");
            EquipmentDef.loreToken = Token("LORE");
            EquipmentDef.pickupModelPrefab = EquipmentModel;
            EquipmentDef.pickupIconSprite = EquipmentIcon;
            EquipmentDef.cooldown = Cooldown;

            // The display rules are built here, once, when the equipment is registered.
            ItemAPI.Add(new CustomEquipment(EquipmentDef, CreateItemDisplayRules()));
            // Each instance that runs this adds its own hook, so several equipments chain, each
            // passing on defs that are not its own.
            On.RoR2.EquipmentSlot.PerformEquipmentAction += PerformEquipmentAction;
        }

        // this equipment's action when it is used, the game's own for any other
        private bool PerformEquipmentAction(On.RoR2.EquipmentSlot.orig_PerformEquipmentAction orig, EquipmentSlot self, EquipmentDef equipmentDef)
        {
            if (equipmentDef == EquipmentDef)
            {
                return ActivateEquipment(self);
            }
            return orig(self, equipmentDef);
        }
    }
}
