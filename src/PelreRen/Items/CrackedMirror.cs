/*
 * Defines a legendary item that trades health for damage. Each stack adds 60% to the holder's
 * damage multiplier through the stat-recalculation hook. Each skill activation with a cooldown
 * pending costs a share of the holder's combined maximum health, scaled by the skill's base
 * cooldown. Hooks builds a tinted blood-spurt effect once and registers it, and the skill hook
 * spawns it sized by the same cooldown. Init must run Hooks before any skill use, since the skill
 * hook reads bleedVFX.
 */
using BepInEx.Configuration;
using R2API;
using RoR2;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace PelreRen.Items
{
    public class CrackedMirror : ItemBase<CrackedMirror>
    {
        /// <summary>
        /// Built once in Hooks from a clone of the game's imp blood spurt; the skill hook spawns
        /// it.
        /// </summary>
        public static GameObject bleedVFX;

        public override string ItemName => "Cracked Mirror";
        public override string ConfigName => "Cracked Mirror";
        public override string ItemLangTokenName => "SAGE_CRACKED_MIRROR";
        public override string ItemPickupDesc => "Increase your damage... <color=#FF7F7F>BUT take damage when using skills.</color>";
        public override string ItemFullDescription => "Increase base damage by <style=cIsDamage>60%</style> <style=cStack>(+60% per stack)</style>. Take <style=cIsDamage>1%</style> <style=cStack>(+1% per stack)</style> of <style=cIsHealing>your maximum health</style> as <style=cIsDamage>damage</style> upon using a skill, depending on the <style=cIsUtility>skill's cooldown</style>.";
        public override string ItemLore => "Liar. Slaver. Hoarder.\r\n\r\nThese are the truths which will be revealed to you when you gaze upon this mirror.\r\n\r\nYou have taken our gifts and wasted them, dedicated them to your vermin collection.\r\n\r\nSome day, I will add your horrified face to <i>my</i> collection. It will be etched into this mirror, permanently. I will keep it by my side, as a reminder of your failures.";
        public override ItemTier Tier => ItemTier.Tier3;
        public override GameObject ItemModel => Main.assetBundle.LoadAsset<GameObject>("Assets/PelreRen/CrackedMirror/CrackedMirrorHolder.prefab");
        public override Sprite ItemIcon => Main.assetBundle.LoadAsset<Sprite>("Assets/PelreRen/CrackedMirror/texCrackedMirrorIcon.png");

        /// <summary>
        /// Language and item registration run before Hooks, so the item exists when the event
        /// handlers first query stack counts.
        /// </summary>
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
            // pre-setup the vfx
            bleedVFX = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Imp/SpurtImpBlood.prefab").WaitForCompletion(), "CrackedMirrorVFX", false);

            var effectComponent = bleedVFX.GetComponent<EffectComponent>();
            // Without applyScale the scale in EffectData would be ignored and every spurt would be
            // the same size regardless of cooldown.
            effectComponent.applyScale = true;

            var mainModule = bleedVFX.transform.GetChild(0).GetComponent<ParticleSystem>().main;

            // Each MinMaxCurve is a struct copy, so every block reads it, edits it, then assigns
            // it back to the module; editing the copy alone changes nothing.
            var startLifetime = mainModule.startLifetime;
            startLifetime.constantMin = 0.3f;
            startLifetime.constantMax = 0.5f;
            mainModule.startLifetime = startLifetime;

            var startSpeed = mainModule.startSpeed;
            startSpeed.constantMin = 5f;
            startSpeed.constantMax = 10f;
            mainModule.startSpeed = startSpeed;

            // World space keeps the droplets where they were emitted instead of following the body
            // as it moves.
            mainModule.simulationSpace = ParticleSystemSimulationSpace.World;

            var startDelay = mainModule.startDelay;
            startDelay.constant = 0.15f;
            mainModule.startDelay = startDelay;

            var startSize = mainModule.startSize;
            startSize.mode = ParticleSystemCurveMode.Constant;
            startSize.constant = 1f;
            mainModule.startSize = startSize;

            var startColor = mainModule.startColor;
            startColor.color = new Color32(109, 23, 20, 180);
            mainModule.startColor = startColor;

            ContentAddition.AddEffect(bleedVFX);

            // deal damage based on how long the skill's cooldown is
            // longer cooldown = hurts more, bigger vfx
            RecalculateStatsAPI.GetStatCoefficients += RecalculateStatsAPI_GetStatCoefficients;
            On.RoR2.CharacterBody.OnSkillActivated += CharacterBody_OnSkillActivated;
        }

        /// <summary>
        /// Applies the self-damage and effect before calling orig, so the original skill activation
        /// always runs, whether or not the item is held.
        /// </summary>
        private void CharacterBody_OnSkillActivated(On.RoR2.CharacterBody.orig_OnSkillActivated orig, CharacterBody self, GenericSkill skill)
        {
            var healthComponent = self.healthComponent;
            if (healthComponent)
            {
                var itemCount = GetCount(self);
                // The pending-cooldown check skips skills that start no recharge.
                if (itemCount > 0 && skill.cooldownRemaining > 0f && skill.skillDef.skillNameToken != "MAGE_UTILITY_ICE_NAME") // exclude icicle
                {
                    // Damage is combined maximum health × 0.02 × stacks × base cooldown; for
                    // example 1000 health, one stack and a 4 s cooldown give 80 damage, and two
                    // stacks give 160.
                    DamageInfo selfDamage = new DamageInfo()
                    {
                        attacker = self.gameObject,
                        crit = false,
                        damage = healthComponent.fullCombinedHealth * 0.02f * itemCount * skill.baseRechargeInterval,
                        damageColorIndex = DamageColorIndex.Item,
                        force = Vector3.zero,
                        inflictor = self.gameObject,
                        procCoefficient = 0f,
                        procChainMask = new ProcChainMask(),
                        position = self.gameObject.transform.position,
                        damageType = DamageType.NonLethal
                    };

                    healthComponent.TakeDamage(selfDamage);

                    // A random offset of up to 1 unit horizontally and 0.5 vertically spreads the
                    // spurts around the body.
                    Vector3 offset = new Vector3(Random.Range(-1f, 1f), Random.Range(-0.5f, 0.5f), Random.Range(-1f, 1f));
                    EffectManager.SpawnEffect(bleedVFX, new EffectData()
                    {
                        origin = self.gameObject.transform.position + offset,
                        scale = Mathf.Sqrt(skill.baseRechargeInterval * 0.5f)
                    }, true);
                }
            }
            orig(self, skill);
        }

        private void RecalculateStatsAPI_GetStatCoefficients(CharacterBody sender, RecalculateStatsAPI.StatHookEventArgs args)
        {
            if (sender)
            {
                var itemCount = GetCount(sender);
                if (itemCount > 0)
                {
                    // Additive per stack: one stack adds 0.6 and three stacks add 1.8 to the
                    // damage multiplier.
                    args.damageMultAdd += 0.6f * itemCount;
                }
            }
        }
    }
}
