// stand-in for Risk of Rain 2 and its addressable assets, no game loop
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using R2API;
using RoR2.Skills;
using UnityEngine;

namespace RoR2
{
    public enum ItemTier { Tier1, Tier2, Tier3 }

    public enum ItemTag { AIBlacklist }

    public enum TeamIndex { Player, Monster }

    public enum BuffIndex { None = -1 }

    public enum DamageColorIndex { Default, Item }

    [Flags]
    public enum DamageType { Generic = 0, NonLethal = 1 }

    public enum ProcType { }

    public class ItemDef : ScriptableObject
    {
        public string nameToken, pickupToken, descriptionToken, loreToken;
        public ItemTier tier;
        public GameObject pickupModelPrefab;
        public Sprite pickupIconSprite;
        public ItemTag[] tags = new ItemTag[0];
    }

    public class EquipmentDef : ScriptableObject
    {
        public string nameToken, pickupToken, descriptionToken, loreToken;
        public GameObject pickupModelPrefab;
        public Sprite pickupIconSprite;
        public float cooldown;
    }

    public class BuffDef : ScriptableObject
    {
        public bool canStack, isDebuff, isCooldown, isHidden;
        public Color buffColor;
        public Sprite iconSprite;
        public BuffIndex buffIndex = BuffIndex.None;
    }

    public static class Language
    {
        internal static readonly Dictionary<string, string> strings = new Dictionary<string, string>();

        public static string GetString(string token) => strings.TryGetValue(token, out var text) ? text : token;
    }

    public class Inventory : MonoBehaviour
    {
        readonly Dictionary<ItemDef, int> counts = new Dictionary<ItemDef, int>();

        public void GiveItem(ItemDef itemDef, int count = 1) => counts[itemDef] = GetItemCount(itemDef) + count;

        public int GetItemCount(ItemDef itemDef) => counts.TryGetValue(itemDef, out var count) ? count : 0;
    }

    public class CharacterMaster : MonoBehaviour { }

    public class TeamComponent : MonoBehaviour { public TeamIndex teamIndex; }

    public class CharacterMotor : MonoBehaviour { public float mass = 100f; public Vector3 velocity; }

    public class SkillLocator : MonoBehaviour { public GenericSkill primary, secondary, utility, special; }

    public class GenericSkill : MonoBehaviour
    {
        public enum SkillOverridePriority { Contextual }

        public SkillDef baseSkill;
        public float cooldownRemaining;
        readonly List<SkillDef> overrides = new List<SkillDef>();

        public SkillDef skillDef => overrides.Count > 0 ? overrides.Last() : baseSkill;
        public float baseRechargeInterval => skillDef.baseRechargeInterval;

        /// <summary>
        /// source and priority are ignored, the newest override wins, and Unset removes the first
        /// equal def; the game tracks overrides per source and picks by priority.
        /// </summary>
        public void SetSkillOverride(object source, SkillDef skillDef, SkillOverridePriority priority) => overrides.Add(skillDef);

        public void UnsetSkillOverride(object source, SkillDef skillDef, SkillOverridePriority priority) => overrides.Remove(skillDef);
    }

    public class CharacterBody : MonoBehaviour
    {
        public float baseDamage = 12f, damage = 12f;
        readonly Dictionary<BuffIndex, float> buffTimers = new Dictionary<BuffIndex, float>();

        public Inventory inventory => GetComponent<Inventory>();
        public CharacterMaster master => GetComponent<CharacterMaster>();
        public HealthComponent healthComponent => GetComponent<HealthComponent>();
        public TeamComponent teamComponent => GetComponent<TeamComponent>();
        public SkillLocator skillLocator => GetComponent<SkillLocator>();
        public CharacterMotor characterMotor => GetComponent<CharacterMotor>();
        public Rigidbody rigidbody => GetComponent<Rigidbody>();
        public Vector3 corePosition => transform.position;

        // R2API's stat hooks add to the damage multiplier
        public void RecalculateStats()
        {
            var args = new RecalculateStatsAPI.StatHookEventArgs();
            RecalculateStatsAPI.GetStatCoefficients?.Invoke(this, args);
            // Only damage is worked out: for example, base 12 with damageMultAdd 0.5 gives 12 ×
            // 1.5 = 18. The game's method also applies level, items and every other stat.
            damage = baseDamage * (1f + args.damageMultAdd);
        }

        /// <summary>
        /// The game's own step is empty here, so only hooks act.
        /// </summary>
        public void OnSkillActivated(GenericSkill skill) => On.RoR2.CharacterBody.Run(this, skill, (self, activated) => { });

        /// <summary>
        /// One timer per buff, reset by each call, so stacks never build; the game adds a stack per
        /// call for a buff that can stack.
        /// </summary>
        public void AddTimedBuffAuthority(BuffIndex buffType, float duration) => buffTimers[buffType] = duration;

        public bool HasBuff(BuffIndex buffType) => buffTimers.ContainsKey(buffType);

        // timed buffs run out with the physics steps
        void FixedUpdate()
        {
            foreach (var buff in buffTimers.Keys.ToList())
            {
                buffTimers[buff] -= Time.fixedDeltaTime;
                if (buffTimers[buff] <= 0f) buffTimers.Remove(buff);
            }
        }
    }

    public class HealthComponent : MonoBehaviour
    {
        public float fullCombinedHealth = 100f, health = 100f;

        public CharacterBody body => GetComponent<CharacterBody>();

        // non-lethal damage leaves 1 health; each hit is reported to the game's event
        public void TakeDamage(DamageInfo damageInfo)
        {
            // Damage comes off as given, with no armor, crit, shield or barrier, and health may go
            // below zero with no death.
            health -= damageInfo.damage;
            if ((damageInfo.damageType & DamageType.NonLethal) != 0 && health < 1f) health = 1f;
            var attackerBody = damageInfo.attacker ? damageInfo.attacker.GetComponent<CharacterBody>() : null;
            GlobalEventManager.onServerDamageDealt?.Invoke(new DamageReport { attackerBody = attackerBody, victim = this, damageInfo = damageInfo });
        }

        public void TakeDamageForce(DamageInfo damageInfo, bool alwaysApply = false, bool disableAirControlUntilCollision = false)
        {
            if (body.characterMotor) body.characterMotor.velocity += damageInfo.force / body.characterMotor.mass;
            else if (body.rigidbody) body.rigidbody.velocity += damageInfo.force / body.rigidbody.mass;
        }
    }

    public class HurtBox : MonoBehaviour
    {
        internal static readonly List<HurtBox> all = new List<HurtBox>();

        public HealthComponent healthComponent => GetComponent<HealthComponent>();

        void Awake() => all.Add(this);
    }

    public class DamageInfo
    {
        public GameObject attacker, inflictor;
        public bool crit;
        public float damage, procCoefficient = 1f;
        public DamageColorIndex damageColorIndex;
        public DamageType damageType;
        public DotController.DotIndex dotIndex = DotController.DotIndex.None;
        public Vector3 force, position;
        public ProcChainMask procChainMask;
    }

    public struct ProcChainMask
    {
        uint mask;

        public void AddProc(ProcType procType) => mask |= 1u << (int)procType;

        public bool HasProc(ProcType procType) => (mask & 1u << (int)procType) != 0;
    }

    public class DamageReport { public CharacterBody attackerBody; public HealthComponent victim; public DamageInfo damageInfo; }

    public static class GlobalEventManager { public static Action<DamageReport> onServerDamageDealt; }

    public static class Util
    {
        /// <summary>
        /// The master's luck is ignored here: one draw from Unity's Random, so 10 succeeds when
        /// value is below 0.1; the game rerolls by the master's luck.
        /// </summary>
        public static bool CheckRoll(float percentChance, CharacterMaster effectOriginMaster) => percentChance > 0f && UnityEngine.Random.value * 100f < percentChance;

        // no audio here
        public static void PlaySound(string soundString, GameObject gameObject) { }
    }

    public class EffectComponent : MonoBehaviour { public bool applyScale; }

    public class EffectData { public Vector3 origin; public float scale; }

    // nothing draws here: an effect is only asked for
    public static class EffectManager
    {
        public static void SpawnEffect(GameObject effectPrefab, EffectData effectData, bool transmit) { }
    }

    public class DotController : MonoBehaviour
    {
        public enum DotIndex { None = -1, Burn }

        public readonly List<InflictDotInfo> dots = new List<InflictDotInfo>();

        // the victim keeps each dot put on it
        public static void InflictDot(ref InflictDotInfo inflictDotInfo)
        {
            // Nothing ticks: dots only pile up in the list with their fields stored, while the
            // game's controller deals the damage over time.
            var victim = inflictDotInfo.victimObject;
            (victim.GetComponent<DotController>() ?? victim.AddComponent<DotController>()).dots.Add(inflictDotInfo);
        }
    }

    public struct InflictDotInfo
    {
        public GameObject attackerObject, victimObject;
        public DotController.DotIndex dotIndex;
        public float? totalDamage;
        public float damageMultiplier;
        public uint? maxStacksFromAttacker;
    }

    public static class StrengthenBurnUtils
    {
        // only the Ignition Tank upgrades a burn, and the stand-in has none
        public static void CheckDotForUpgrade(Inventory inventory, ref InflictDotInfo dotInfo) { }
    }

    public class EquipmentSlot : MonoBehaviour
    {
        public CharacterBody characterBody => GetComponent<CharacterBody>();

        // none of the game's own equipment is here: only the hooks act
        public bool PerformEquipmentAction(EquipmentDef equipmentDef) => On.RoR2.EquipmentSlot.Run(this, equipmentDef, (self, def) => false);
    }

    public struct LayerIndex { public static LayerIndex entityPrecise; public int mask; }

    // finds the live hurt boxes within the radius
    public class SphereSearch
    {
        public float radius;
        public int mask;
        public Vector3 origin;
        List<HurtBox> candidates = new List<HurtBox>();

        /// <summary>
        /// mask is not used, so each live hurt box in range counts whatever its layer; the game
        /// keeps only colliders on the mask's layers.
        /// </summary>
        public void RefreshCandidates() => candidates = HurtBox.all.Where(h => h && Vector3.Distance(h.transform.position, origin) <= radius).ToList();

        public void FilterCandidatesByDistinctHurtBoxEntities() => candidates = candidates.GroupBy(h => h.healthComponent).Select(g => g.First()).ToList();

        public void OrderCandidatesByDistance() => candidates = candidates.OrderBy(h => Vector3.Distance(h.transform.position, origin)).ToList();

        public void GetHurtBoxes(List<HurtBox> dest) => dest.AddRange(candidates);

        public void ClearCandidates() => candidates.Clear();
    }
}

namespace RoR2.Skills
{
    public class SkillDef : ScriptableObject { public string skillNameToken; public float baseRechargeInterval; }
}

namespace UnityEngine.AddressableAssets
{
    // the game's assets by key, loaded once: effect prefabs in one plain layout, other assets blank
    public static class Addressables
    {
        static readonly Dictionary<object, Object> assets = new Dictionary<object, Object>();

        public static AsyncOperationHandle<T> LoadAssetAsync<T>(object key) where T : Object, new()
        {
            var name = Path.GetFileNameWithoutExtension((string)key);
            if (!assets.ContainsKey(key)) assets[key] = typeof(T) == typeof(GameObject) ? EffectPrefab(name) : (Object)new T { name = name };
            return new AsyncOperationHandle<T> { result = (T)assets[key] };
        }

        // root: EffectComponent and ParticleSystem; children: 0 sparks with their renderer, 1 light, 2 particles
        static GameObject EffectPrefab(string name)
        {
            var root = new GameObject(name);
            root.AddComponent<RoR2.EffectComponent>();
            root.AddComponent<ParticleSystem>();
            var children = new[] { new GameObject("Sparks"), new GameObject("Light"), new GameObject("Particles") };
            children[0].AddComponent<ParticleSystem>();
            children[0].AddComponent<ParticleSystemRenderer>();
            children[1].AddComponent<Light>();
            children[2].AddComponent<ParticleSystem>();
            foreach (var child in children) child.transform.SetParent(root.transform);
            return root;
        }
    }

    public struct AsyncOperationHandle<T> { internal T result; public T WaitForCompletion() => result; }
}
