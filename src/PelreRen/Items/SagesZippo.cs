/*
 * Gives damage dealt on the server a chance to set the victim on fire. The damage event handler
 * requires an attacker body with a master and inventory, plus a victim. It skips hits whose proc
 * chain already carries the item's custom proc type. A successful roll inflicts a burn whose total
 * damage is a multiple of the triggering hit, and the attacker's burn-upgrade item can convert it.
 */
using BepInEx.Configuration;
using R2API;
using RoR2;
using UnityEngine;

namespace PelreRen.Items
{
    public class SagesZippo : ItemBase<SagesZippo>
    {
        public override string ItemName => "Sage's Zippo";
        public override string ConfigName => "Sages Zippo";
        public override string ItemLangTokenName => "SAGE_SAGES_ZIPPO";
        public override string ItemPickupDesc => "Gain a small chance on hit to incinerate enemies.";
        public override string ItemFullDescription => "Gain a <style=cIsDamage>10%</style> chance on hit to incinerate enemies for <style=cIsDamage>500%</style> <style=cStack>(+300% per stack)</style> TOTAL damage.";
        public override string ItemLore => "<style=cMono>//--AUTO-TRANSCRIPTION FROM UES [Redacted] --//</style>\r\n\r\n\"Man, this planet sucks. I haven't slept in days. I can hardly focus on anything with the looming threat of imminent death. Worst of all, it won't stop raining.\"\r\n\r\n\"Want a cigarette?\"\r\n\r\n\"Eh, why not.\"\r\n\r\n\"There's uh, one condition though.\"\r\n\r\n\"Hit me.\"\r\n\r\n\"My lighter is out of fuel. I hope you got a light.\"\r\n\r\n\"Who do you think I am, an amateur? Of course I got a light. Here.\"\r\n\r\n\"Uh... It's out of juice.\"\r\n\r\n[Expletive Redacted]";
        public override ItemTier Tier => ItemTier.Tier2;
        public override GameObject ItemModel => Main.assetBundle.LoadAsset<GameObject>("Assets/PelreRen/SagesZippo/SagesZippoHolder.prefab");
        public override Sprite ItemIcon => Main.assetBundle.LoadAsset<Sprite>("Assets/PelreRen/SagesZippo/texSagesZippoIcon.png");
        /// <summary>
        /// Forced on, so the AI blacklist setting read by the plugin cannot make it available to
        /// AI.
        /// </summary>
        public override bool AIBlacklisted => true;

        // this is needed to avoid DoTs triggering other DoTs
        public ProcType sagesZippoProcType = (ProcType)1982754;

        public override void Init(ConfigFile config)
        {
            CreateConfig(config);
            CreateLang();
            CreateItem();
            Hooks();
        }

        public override void CreateConfig(ConfigFile config)
        {

        }

        public override ItemDisplayRuleDict CreateItemDisplayRules()
        {
            return new ItemDisplayRuleDict();
        }

        public override void Hooks()
        {
            // The server-side event, so rolls and burns are decided only on the host.
            GlobalEventManager.onServerDamageDealt += GlobalEventManager_onServerDamageDealt;
        }

        private void GlobalEventManager_onServerDamageDealt(DamageReport report)
        {
            var attackerBody = report.attackerBody;
            if (!attackerBody) return;

            var characterMaster = attackerBody.master;
            if (!characterMaster) return;

            var victim = report.victim;
            if (!victim) return;

            var inventory = attackerBody.inventory;
            if (!inventory) return;

            var damageInfo = report.damageInfo;
            var procChainMask = damageInfo.procChainMask;
            // Hits already marked with this proc type return early.
            if (procChainMask.HasProc(sagesZippoProcType)) return;

            var itemCount = GetCount(attackerBody);
            // Coefficient is 5 for one stack plus 3 per extra stack: three stacks give 5 + 6 = 11,
            // so a 20-damage hit burns for 220 total.
            var burnDamageCoefficient = 5f + 3f * (itemCount - 1);

            // Chance is 10% scaled by the hit's proc coefficient, so a 0.5-coefficient hit rolls
            // at 5%; the master is passed so the roll uses that character's luck.
            if (itemCount > 0 && Util.CheckRoll(10f * damageInfo.procCoefficient, characterMaster))
            {
                InflictDotInfo dotInfo = new InflictDotInfo
                {
                    attackerObject = attackerBody.gameObject,
                    victimObject = victim.gameObject,
                    maxStacksFromAttacker = uint.MaxValue,
                    dotIndex = DotController.DotIndex.Burn,
                    totalDamage = damageInfo.damage * burnDamageCoefficient,
                    damageMultiplier = 4f
                };

                // Must run before InflictDot so the upgrade check can rewrite dotInfo, for example
                // its dot type, before the burn is applied.
                StrengthenBurnUtils.CheckDotForUpgrade(inventory, ref dotInfo);
                DotController.InflictDot(ref dotInfo);

                procChainMask.AddProc(sagesZippoProcType);
            }
        }
    }
}
