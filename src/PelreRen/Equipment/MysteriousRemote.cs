/*
 * Implements an equipment that silences nearby enemies and pins them to the ground. When
 * activated, it finds enemy hurtboxes within 18 m of the user, gives each distinct enemy body a
 * 10-second timed debuff, and either attaches a MuteController or restarts the one already there.
 * It then plays a sound and spawns a gray burst effect. Init registers the debuff and builds that
 * effect by cloning an explosion prefab and recoloring it. MuteController swaps the body's
 * non-primary skills for a disconnected skill, pushes the body downward each physics step on the
 * server until its timer ends, and restores the skills when destroyed.
 */
using BepInEx.Configuration;
using R2API;
using RoR2;
using RoR2.Skills;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Networking;

namespace PelreRen.Equipment
{
    public class MysteriousRemote : EquipmentBase
    {
        /// <summary>
        /// Shared by all activations, so ActivateEquipment resets radius, mask and origin on each
        /// call before searching.
        /// </summary>
        public static readonly SphereSearch muteSphereSearch = new SphereSearch();
        /// <summary>
        /// Filled by GetHurtBoxes and cleared at the end of ActivateEquipment, so it holds nothing
        /// between activations.
        /// </summary>
        public static readonly List<HurtBox> muteHurtBoxBuffer = new List<HurtBox>();
        /// <summary>
        /// Loaded synchronously during static initialization; it replaces each silenced skill slot
        /// and is passed again when the override is undone.
        /// </summary>
        public static SkillDef uselessSkillDef = Addressables.LoadAssetAsync<SkillDef>("RoR2/Base/Captain/CaptainSkillDisconnected.asset").WaitForCompletion();
        public static BuffDef muteBuff;
        public static GameObject muteVFX;
        public override string EquipmentName => "Mysterious Remote";
        public override string EquipmentLangTokenName => "SAGE_MYSTERIOUS_REMOTE";
        public override string EquipmentPickupDesc => "Silence and force nearby enemies to the ground.";
        public override string EquipmentFullDescription => "<style=cIsUtility>Silence</style> enemies within an <style=cIsUtility>18m</style> radius, <style=cIsUtility>disabling their non-primary skills</style> and <style=cIsUtility>forcing them to the ground</style> for <style=cIsUtility>10s</style>.";
        public override string EquipmentLore => "<style=cMono>//--AUTO-TRANSCRIPTION FROM ROOM 5012A OF UES [Redacted]--//</style>\r\n\r\n\"Look at this.\"\r\n\r\n\"What is that, the remote to your [Redacted]?\"\r\n\r\n\"Heh. No. I don't know what it is, actually. We found it on the planet.\"\r\n\r\n\"Press a button, see what it does.\"\r\n\r\n\"Sure, what's the worst that could happen.\"\r\n\r\n...\r\n\r\n\"Nothing happened.\"\r\n\r\n...\r\n\r\n\"Dude? You good?\"\r\n\r\n...\r\n\r\n\"Are you...?\"\r\n\r\n...\r\n\r\n\"Hahaha! That's mint! Maybe I'll keep you like this so I don't have to hear any more of your [Expletive Redacted] jokes.\"\r\n\r\n...";
        public override float Cooldown => 30f;
        public override GameObject EquipmentModel => Main.assetBundle.LoadAsset<GameObject>("Assets/PelreRen/MysteriousRemote/MysteriousRemoteHolder.prefab");
        public override Sprite EquipmentIcon => Main.assetBundle.LoadAsset<Sprite>("Assets/PelreRen/MysteriousRemote/texMysteriousRemoteIcon.png");
        /// <summary>
        /// muteBuff is created here, and ActivateEquipment reads its buffIndex, so Init must run
        /// before the equipment is used.
        /// </summary>
        public override void Init(ConfigFile config)
        {
            CreateConfig(config);
            CreateLang();
            CreateEquipment();
            Hooks();

            muteBuff = ScriptableObject.CreateInstance<BuffDef>();
            muteBuff.canStack = false;
            muteBuff.isDebuff = true;
            muteBuff.isCooldown = true;
            muteBuff.isHidden = false;
            muteBuff.buffColor = new Color32(220, 220, 220, 255);
            muteBuff.iconSprite = Main.assetBundle.LoadAsset<Sprite>("Assets/PelreRen/texBuffMuted.png");
            ContentAddition.AddBuffDef(muteBuff);

            // The clone is recolored below, which leaves the source explosion prefab unchanged.
            muteVFX = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>(key: "RoR2/Base/IgniteOnKill/IgniteExplosionVFX.prefab").WaitForCompletion(), "MysteriousRemoteVFX", false);
            var partGradient = muteVFX.GetComponent<ParticleSystem>().main.startColor;
            partGradient.color = new Color32(140, 140, 140, 255);
            var partEffect = muteVFX.transform;
            // This assumes the prefab's children are, in order, a particle renderer, a light and a
            // particle system, since they are fetched by index 0, 1 and 2.
            var partSpark = partEffect.GetChild(0).GetComponent<ParticleSystemRenderer>();
            // The material is copied before its remap texture is swapped, so the shared source
            // material keeps its own ramp.
            var sparkMat = UnityEngine.Object.Instantiate(Addressables.LoadAssetAsync<Material>(key: "RoR2/Base/IgniteOnKill/matOmniHitspark3Gasoline.mat").WaitForCompletion());
            sparkMat.SetTexture("_RemapTex", Main.assetBundle.LoadAsset<Texture2D>("Assets/PelreRen/texRampGray.png"));
            partSpark.material = sparkMat;
            var partLight = partEffect.GetChild(1).GetComponent<Light>();
            partLight.color = new Color32(120, 120, 120, 255);
            var partColorOverLifetime = partEffect.GetChild(2).GetComponent<ParticleSystem>().colorOverLifetime;
            // Opacity fades linearly from fully visible at birth to invisible at the end of each
            // particle's life.
            var alphaKeys = new[]
            {
                new GradientAlphaKey(1f, 0f),
                new GradientAlphaKey(0f, 1f)
            };
            // Color goes from light gray at birth, to mid gray at 42.4% of its life, to black at
            // death.
            var colorKeys = new[]
            {
                new GradientColorKey(new Color32(150, 150, 150, 255), 0f),
                new GradientColorKey(new Color32(120, 120, 120, 255), 0.424f),
                new GradientColorKey(Color.black, 1f)
            };
            Gradient gradient = new Gradient();
            gradient.SetKeys(colorKeys, alphaKeys);
            partColorOverLifetime.color = gradient;
            // Registering the effect lets EffectManager spawn it and send it to clients.
            ContentAddition.AddEffect(muteVFX);
        }

        public override void Hooks()
        {

        }
        protected override void CreateConfig(ConfigFile config)
        {

        }

        public override ItemDisplayRuleDict CreateItemDisplayRules()
        {
            return new ItemDisplayRuleDict();
        }

        protected override bool ActivateEquipment(EquipmentSlot slot)
        {
            // The 18 m radius matches the description and the effect scale used below.
            muteSphereSearch.radius = 18;
            muteSphereSearch.mask = LayerIndex.entityPrecise.mask;

            var body = slot.characterBody;
            if (body)
            {
                var bodyTeamIndex = body.teamComponent.teamIndex;

                // Finding all hurtboxes in a radius
                muteSphereSearch.origin = body.corePosition;
                // Gathers colliders and keeps one hurtbox per entity, so a body with many
                // hurtboxes is processed only once. The hurtboxes are then sorted nearest first,
                // copied into the buffer, and the candidates are released.
                muteSphereSearch.RefreshCandidates();
                muteSphereSearch.FilterCandidatesByDistinctHurtBoxEntities();
                muteSphereSearch.OrderCandidatesByDistance();
                muteSphereSearch.GetHurtBoxes(muteHurtBoxBuffer);
                muteSphereSearch.ClearCandidates();

                for (int i = 0; i < muteHurtBoxBuffer.Count; i++)
                {
                    HurtBox hurtboxHit = muteHurtBoxBuffer[i];
                    HealthComponent healthHit = hurtboxHit.healthComponent;
                    // Hurtboxes with no health component are skipped.
                    if (!healthHit) continue;
                    CharacterBody bodyHit = healthHit.body;
                    var bodyHitTeamIndex = bodyHit.teamComponent.teamIndex;
                    // Bodies on the user's team, including the user, are left alone.
                    if (bodyHit && bodyHitTeamIndex != bodyTeamIndex)
                    {
                        // Applies the 10-second silence debuff, matching MuteController.duration.
                        bodyHit.AddTimedBuffAuthority(muteBuff.buffIndex, 10);
                        // A second hit does not add another controller; it restarts the existing
                        // timer, so silence runs 10 s from the latest activation instead of
                        // stacking.
                        if (!bodyHit.GetComponent<MuteController>())
                        {
                            bodyHit.gameObject.AddComponent<MuteController>();
                        } else bodyHit.GetComponent<MuteController>().Refresh();
                    }
                }
            }
            Util.PlaySound("Play_nullifier_impact", slot.gameObject);
            // Scale 18 sizes the burst to the search radius; the last argument sends the effect
            // over the network.
            EffectManager.SpawnEffect(muteVFX, new EffectData { origin = body.corePosition, scale = 18 }, true);
            muteHurtBoxBuffer.Clear();
            // Reports success whether or not any enemy was caught.
            return true;
        }

        public class MuteController : NetworkBehaviour
        {
            public float force;
            public CharacterBody body;
            public float mass;
            public Rigidbody rigidBody;
            public CharacterMotor characterMotor;
            public DamageInfo damageInfo;
            public SkillLocator skillLocator;
            public float duration = 10f;
            public float timer = 0f;

            /// <summary>
            /// Takes the mass from the character motor if there is one, otherwise from the
            /// rigidbody; if neither exists, mass stays 0 and is raised to 50 below.
            /// </summary>
            public void Start()
            {
                body = GetComponent<CharacterBody>();
                if (body.characterMotor)
                {
                    characterMotor = body.characterMotor;
                    mass = characterMotor.mass;
                } else if (body.rigidbody)
                {
                    rigidBody = body.rigidbody;
                    mass = rigidBody.mass;
                }
                skillLocator = body.skillLocator;
                // Each non-primary slot is overridden only if the body has that slot.
                if (skillLocator.secondary) skillLocator.secondary.SetSkillOverride(body, uselessSkillDef, GenericSkill.SkillOverridePriority.Contextual);
                if (skillLocator.utility) skillLocator.utility.SetSkillOverride(body, uselessSkillDef, GenericSkill.SkillOverridePriority.Contextual);
                if (skillLocator.special) skillLocator.special.SetSkillOverride(body, uselessSkillDef, GenericSkill.SkillOverridePriority.Contextual);
                // Mass is clamped to at least 50, so light bodies still get a strong push. For
                // example, a mass of 10 becomes 50, giving a force of 2500, and a mass of 100
                // gives 5000.
                if (mass < 50) mass = 50;
                force = 50f * mass;

                // Ground rebuilds this DamageInfo before each use, so these values only stand
                // until the first server step.
                damageInfo = new DamageInfo
                {
                    attacker = null,
                    inflictor = null,
                    damage = 1f,
                    damageColorIndex = DamageColorIndex.Default,
                    damageType = DamageType.Generic,
                    crit = false,
                    dotIndex = DotController.DotIndex.None,
                    force = Vector3.down * force * Time.fixedDeltaTime,
                    position = transform.position,
                    procChainMask = new ProcChainMask(),
                    procCoefficient = 0f,
                };
            }

            /// <summary>
            /// Runs on the server only. Each step it applies zero damage with a downward force
            /// scaled by the step length. For example, a force of 5000 at a 0.02 s step gives a
            /// push of 100. The push is applied only when Start captured a motor or a rigidbody.
            /// </summary>
            public void Ground()
            {
                if (NetworkServer.active)
                {
                    damageInfo = new DamageInfo
                    {
                        attacker = null,
                        inflictor = null,
                        damage = 0f,
                        damageColorIndex = DamageColorIndex.Default,
                        damageType = DamageType.Generic,
                        crit = false,
                        dotIndex = DotController.DotIndex.None,
                        force = Vector3.down * force * Time.fixedDeltaTime,
                        position = transform.position,
                        procChainMask = new ProcChainMask(),
                        procCoefficient = 0f,
                    };

                    if (characterMotor)
                    {
                        body.healthComponent.TakeDamageForce(damageInfo, false, false);
                    } else if (rigidBody)
                    {
                        body.healthComponent.TakeDamageForce(damageInfo, false, false);
                    }
                }
            }

            /// <summary>
            /// Runs on every instance, while Ground acts only on the server. When duration is
            /// reached, this component is removed, not the body's GameObject, which triggers
            /// OnDestroy.
            /// </summary>
            public void FixedUpdate()
            {
                timer += Time.fixedDeltaTime;
                if (timer >= duration)
                {
                    Destroy(this);
                } else Ground();
            }

            /// <summary>
            /// Only the timer restarts; Start does not run again, so the skill overrides set at the
            /// first hit stay in place.
            /// </summary>
            public void Refresh()
            {
                timer = 0f;
            }

            /// <summary>
            /// The same skill def and priority used in Start are passed here, which removes exactly
            /// the overrides that Start added.
            /// </summary>
            public void OnDestroy()
            {
                if (skillLocator.secondary) skillLocator.secondary.UnsetSkillOverride(body, uselessSkillDef, GenericSkill.SkillOverridePriority.Contextual);
                if (skillLocator.utility) skillLocator.utility.UnsetSkillOverride(body, uselessSkillDef, GenericSkill.SkillOverridePriority.Contextual);
                if (skillLocator.special) skillLocator.special.UnsetSkillOverride(body, uselessSkillDef, GenericSkill.SkillOverridePriority.Contextual); 
            }
        }
    }
}
