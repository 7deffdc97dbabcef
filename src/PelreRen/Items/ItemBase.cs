/*
 * Base class for each item. A subclass supplies the names, texts, tier, art and display rules
 * through the abstract members, and two protected steps turn them into game data. CreateLang
 * registers the four texts under ITEM_<token>_NAME, _PICKUP, _DESCRIPTION and _LORE. CreateItem
 * builds an ItemDef that points at those same keys through the shared Token helper, then registers
 * it with R2API's ItemAPI. GetCount reports how many of that ItemDef a body carries, so it needs
 * CreateItem to have run first.
 */
using BepInEx.Configuration;
using R2API;
using RoR2;
using UnityEngine;

namespace PelreRen.Items
{
    /// <summary>
    /// Adds no members; the constraint only lets a subclass name itself as T.
    /// </summary>
    public abstract class ItemBase<T> : ItemBase where T : ItemBase<T>
    {
    }

    public abstract class ItemBase
    {
        public abstract string ItemName { get; }
        public abstract string ConfigName { get; }
        public abstract string ItemLangTokenName { get; }
        public abstract string ItemPickupDesc { get; }
        public abstract string ItemFullDescription { get; }
        public abstract string ItemLore { get; }
        public abstract ItemTier Tier { get; }
        public abstract GameObject ItemModel { get; }
        public abstract Sprite ItemIcon { get; }
        /// <summary>
        /// Read once, inside CreateItem, so a change made after the ItemDef exists does not reach
        /// it.
        /// </summary>
        public virtual bool AIBlacklisted { get; set; }

        public ItemDef ItemDef;

        public abstract void Init(ConfigFile config);

        public abstract void CreateConfig(ConfigFile config);

        public abstract ItemDisplayRuleDict CreateItemDisplayRules();

        public abstract void Hooks();

        // the game's text token for a part such as NAME
        private string Token(string part) => "ITEM_" + ItemLangTokenName + "_" + part;

        protected void CreateLang()
        {
            LanguageAPI.Add(Token("NAME"), ItemName);
            LanguageAPI.Add(Token("PICKUP"), ItemPickupDesc);
            LanguageAPI.Add(Token("DESCRIPTION"), ItemFullDescription);
            LanguageAPI.Add(Token("LORE"), ItemLore);
        }

        protected void CreateItem()
        {
            ItemDef = ScriptableObject.CreateInstance<ItemDef>();
            ItemDef.name = "ITEM_" + ItemLangTokenName;
            ItemDef.nameToken = Token("NAME");
            ItemDef.pickupToken = Token("PICKUP");
            ItemDef.descriptionToken = Token("DESCRIPTION");
            ItemDef.loreToken = Token("LORE");
            ItemDef.tier = Tier;
            ItemDef.pickupModelPrefab = ItemModel;
            ItemDef.pickupIconSprite = ItemIcon;

            // keep the item out of the AI's hands
            if (AIBlacklisted)
            {
                ItemDef.tags = new[] { ItemTag.AIBlacklist };
            }

            ItemAPI.Add(new CustomItem(ItemDef, CreateItemDisplayRules()));
        }

        public int GetCount(CharacterBody body)
        {
            // The ! tests use Unity's object truth check, so a null or destroyed body, or one
            // without an Inventory, counts zero.
            if (!body || !body.inventory) return 0;

            return body.inventory.GetItemCount(ItemDef);
        }
    }
}
