/*
 * Derives a hero's base stats and per-level gains from static balance tables. Load must run first:
 * it fills the tuning scalars, the rarity, range, role and attack-speed tables, and the might
 * tables from a parsed JSON object. The constructor looks up its four string keys in those tables,
 * so an unknown key, or a call made before Load, throws KeyNotFoundException. Each instance
 * computes its stats once and exposes them through read-only properties.
 */
using System.Collections.Generic;
using UnityEngine;

public class HeroicAbstract
{
    /// <summary>
    /// Per-range entry: Value becomes the hero's Range, and the two mods multiply base health and
    /// base DPS.
    /// </summary>
    public struct SRange
    {
        public float Value;
        public float HealthMod;
        public float DamageMod;
    }

    /// <summary>
    /// Tuning scalars set only by Load; they stay 0 until it runs.
    /// </summary>
    private static float AHealth;
    private static float ADPS;
    private static float ScaleToMax;
    /// <summary>
    /// Rarity bonus added per star; LEGEND heroes use StarStepLegend instead.
    /// </summary>
    private static float StarStep;
    private static float StarStepLegend;

    private static Dictionary<string, float> DRarity = new Dictionary<string, float>();
    public static Dictionary<string, SRange> DRange = new Dictionary<string, SRange>();
    private static Dictionary<string, SRole> DRole = new Dictionary<string, SRole>();
    private static Dictionary<string, float> DAttackSpeed = new Dictionary<string, float>();
    /// <summary>
    /// Keyed "&lt;RARITY&gt;_&lt;n&gt;" for n from 0 to 3, so Load leaves 16 entries.
    /// </summary>
    public static Dictionary<string, float> MightPerLevel = new Dictionary<string, float>();
    public static int[] TalentMight;
    public static int[] SkillMight;
    public static float[] AttributeMight;

    /// <summary>
    /// fixedModifier and stars both add to the rarity multiplier rather than to a stat directly.
    /// Example: COMMON 1.0, stars 2 and StarStep 0.1 give totalRarity 1.2; with AHealth 1000, range
    /// HealthMod 1.0 and role HealthMod 1.5, BaseHealth is 1800.
    /// </summary>
    public HeroicAbstract(string rarity, string range, string role, string attackSpeed, float fixedModifier = 0.0f, int stars = 0)
    {
        Range = DRange[range].Value;

        var rarityMod = stars * (rarity == "LEGEND" ? StarStepLegend : StarStep);
        var totalRarity = DRarity[rarity] + fixedModifier + rarityMod;
        BaseHealth = Mathf.RoundToInt(AHealth * totalRarity * DRange[range].HealthMod * DRole[role].HealthMod);
        float baseDPS = ADPS * totalRarity * DRange[range].DamageMod * DRole[role].DamageMod;
        AttackSpeed = DAttackSpeed[attackSpeed];

        // ScaleToMax applies to the rounded BaseHealth but to the unrounded baseDPS. With
        // ScaleToMax 3, the health example gives maxHealth 5400.
        float maxHealth = (BaseHealth * ScaleToMax);
        float maxDPS = (baseDPS * ScaleToMax);
        // Per-hit damage is the DPS divided by the attack-speed entry, so that entry must be
        // nonzero.
        BaseDamage = Mathf.RoundToInt(baseDPS / AttackSpeed);
        float maxDamage = (maxDPS / AttackSpeed);

        // Passes a hundredth of the damage span, plus log10(50), about 1.699, to
        // SpecialMath.NthRoot.
        DamageGain = (float)SpecialMath.NthRoot((maxDamage - BaseDamage) / 100, Mathf.Log10(50));
        // Mathf.Log10(100) is 2, so the divisor is 20^2 = 400; the example gives (5400 - 1800) /
        // 400 = 9.
        HealthGain = (maxHealth - BaseHealth) / Mathf.Pow(20, Mathf.Log10(100));
    }

    public float Range { get; private set; }
    public int BaseHealth { get; private set; }
    public int BaseDamage { get; private set; }
    public float AttackSpeed { get; private set; }
    public float DamageGain { get; private set; }
    public float HealthGain { get; private set; }

    /// <summary>
    /// Each dictionary is cleared before it is refilled, so a second Load replaces the earlier
    /// data; any missing JSON key throws.
    /// </summary>
    public static void Load(IDictionary<string, object> json)
    {
        AHealth = SpecialMath.ToFloat(json["AHealth"]);
        ADPS = SpecialMath.ToFloat(json["ADPS"]);
        ScaleToMax = SpecialMath.ToFloat(json["ScaleToMax"]);
        StarStep = SpecialMath.ToFloat(json["STAR_STEP"]);
        StarStepLegend = SpecialMath.ToFloat(json["STAR_STEP_LEGEND"]);


        DRarity.Clear();
        DRarity.Add("COMMON", SpecialMath.ToFloat(json["COMMON"]));
        DRarity.Add("RARE", SpecialMath.ToFloat(json["RARE"]));
        DRarity.Add("EPIC", SpecialMath.ToFloat(json["EPIC"]));
        DRarity.Add("LEGEND", SpecialMath.ToFloat(json["LEGEND"]));

        DRange.Clear();
        // Range, Role and AttackSpeed take whatever keys the JSON holds, and the constructor's
        // string arguments must match them exactly.
        IDictionary<string, object> ranges = (IDictionary<string, object>)json["Range"];
        foreach (KeyValuePair<string, object> kv in ranges)
        {
            IDictionary<string, object> range = (IDictionary<string, object>)kv.Value;
            DRange.Add(kv.Key,
                       new SRange()
                       {
                           Value = SpecialMath.ToFloat(range["Value"]),
                           HealthMod = SpecialMath.ToFloat(range["HealthMod"]),
                           DamageMod = SpecialMath.ToFloat(range["DamageMod"])
                       }
            );
        }

        DRole.Clear();
        IDictionary<string, object> roles = (IDictionary<string, object>)json["Role"];
        foreach (KeyValuePair<string, object> kv in roles)
        {
            IDictionary<string, object> range = (IDictionary<string, object>)kv.Value;
            DRole.Add(kv.Key,
                       new SRole()
                       {
                           HealthMod = SpecialMath.ToFloat(range["HealthMod"]),
                           DamageMod = SpecialMath.ToFloat(range["DamageMod"])
                       }
            );
        }

        DAttackSpeed.Clear();
        IDictionary<string, object> attackSpeeds = (IDictionary<string, object>)json["AttackSpeed"];
        foreach (KeyValuePair<string, object> kv in attackSpeeds)
        {
            DAttackSpeed.Add(kv.Key, SpecialMath.ToFloat(kv.Value));
        }

        IDictionary<string, object> might = (IDictionary<string, object>)json["Might"];
        MightPerLevel.Clear();
        for (int i = 0; i <= 3; i++)
        {
            MightPerLevel.Add("COMMON_" + i, SpecialMath.ToFloat(might["COMMON_" + i]));
            MightPerLevel.Add("RARE_" + i, SpecialMath.ToFloat(might["RARE_" + i]));
            MightPerLevel.Add("EPIC_" + i, SpecialMath.ToFloat(might["EPIC_" + i]));
            MightPerLevel.Add("LEGEND_" + i, SpecialMath.ToFloat(might["LEGEND_" + i]));
        }
        // The array tables are replaced outright rather than cleared.
        TalentMight = SpecialMath.ToIntArray(might["Talent"]);
        SkillMight = SpecialMath.ToIntArray(might["Skill"]);
        AttributeMight = SpecialMath.ToFloatArray(might["Attribute"]);
    }

    public override string ToString()
    {
        return "Range: " + Range + ", Base Health: " + BaseHealth + ", Base Damage: " + BaseDamage + ", AttackSpeed: " + AttackSpeed + ", DamageGain: " + DamageGain + ", HealthGain: " + HealthGain;
    }

    /// <summary>
    /// Role entry holding only health and damage multipliers; being private, only this class builds
    /// or reads it.
    /// </summary>
    private struct SRole
    {
        public float HealthMod;
        public float DamageMod;
    }
}
