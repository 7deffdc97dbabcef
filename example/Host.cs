// the host's part, as BepInEx and the game play it: load the plug-in, spawn bodies with their skills
using BepInEx;
using PelreRen;
using RoR2;
using RoR2.Skills;
using UnityEngine;

public static class Host
{
    // BepInEx puts the plug-in on a GameObject, where its Awake runs
    public static Main Load(string configPath)
    {
        Paths.ConfigPath = configPath;
        return new GameObject("BepInEx").AddComponent<Main>();
    }

    // a Commando-like body at x on the ground line
    public static CharacterBody Spawn(string name, TeamIndex team, float x)
    {
        var gameObject = new GameObject(name);
        gameObject.transform.position = new Vector3(x, 0f, 0f);
        foreach (var type in new[] { typeof(Inventory), typeof(CharacterMaster), typeof(HealthComponent), typeof(HurtBox), typeof(CharacterMotor), typeof(EquipmentSlot) })
        {
            gameObject.AddComponent(type);
        }
        gameObject.AddComponent<TeamComponent>().teamIndex = team;
        var skills = gameObject.AddComponent<SkillLocator>();
        skills.primary = Skill(gameObject, "COMMANDO_PRIMARY_NAME", 0f);
        skills.secondary = Skill(gameObject, "COMMANDO_SECONDARY_NAME", 3f);
        skills.utility = Skill(gameObject, "COMMANDO_UTILITY_NAME", 4f);
        skills.special = Skill(gameObject, "COMMANDO_SPECIAL_NAME", 9f);
        return gameObject.AddComponent<CharacterBody>();
    }

    public static GenericSkill Skill(GameObject gameObject, string token, float rechargeInterval)
    {
        var skill = gameObject.AddComponent<GenericSkill>();
        skill.baseSkill = ScriptableObject.CreateInstance<SkillDef>();
        skill.baseSkill.name = skill.baseSkill.skillNameToken = token;
        skill.baseSkill.baseRechargeInterval = rechargeInterval;
        return skill;
    }
}
