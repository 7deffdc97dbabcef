using BepInEx.Configuration;
using R2API;
using RoR2;
using UnityEngine;

namespace PelreRen.Items
{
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
        public virtual bool AIBlacklisted { get; set; }

        public ItemDef ItemDef;

        public abstract void Init(ConfigFile config);

        public abstract void CreateConfig(ConfigFile config);

        public abstract ItemDisplayRuleDict CreateItemDisplayRules();

        public abstract void Hooks();

        protected void CreateLang()
        {
            LanguageAPI.Add("ITEM_" + ItemLangTokenName + "_NAME", ItemName);
            LanguageAPI.Add("ITEM_" + ItemLangTokenName + "_PICKUP", ItemPickupDesc);
            LanguageAPI.Add("ITEM_" + ItemLangTokenName + "_DESCRIPTION", ItemFullDescription);
            LanguageAPI.Add("ITEM_" + ItemLangTokenName + "_LORE", ItemLore);
        }

        protected void CreateItem()
        {
            ItemDef = ScriptableObject.CreateInstance<ItemDef>();
            ItemDef.name = "ITEM_" + ItemLangTokenName;
            ItemDef.nameToken = "ITEM_" + ItemLangTokenName + "_NAME";
            ItemDef.pickupToken = "ITEM_" + ItemLangTokenName + "_PICKUP";
            ItemDef.descriptionToken = "ITEM_" + ItemLangTokenName + "_DESCRIPTION";
            ItemDef.loreToken = "ITEM_" + ItemLangTokenName + "_LORE";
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
            if (!body || !body.inventory) return 0;

            return body.inventory.GetItemCount(ItemDef);
        }
    }
}
