/*
 * Holds one stat configuration per unit type, parsed from a dictionary by Set and kept in a static
 * registry. The getters combine base stats with research levels through a compound factor (1 +
 * Upgrades[slot])^level, and each stat maps unit types to their own research slot. Damage and
 * health also use a barrack multiplier table supplied by PostProcessData, which must run before
 * any barrack-dependent call. Extra getters cover the thief, destroyer, witch, dragon and
 * berserker specialities.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class UnitConfig
{
    private static Dictionary<Unit.UnitType, UnitConfig> configs = new Dictionary<Unit.UnitType, UnitConfig>();
    /// <summary>
    /// Stays null until PostProcessData runs, and is indexed by barrack level minus 1.
    /// </summary>
    private static float[] unitHpMod = null;

    public Unit.UnitType UnitType { get; private set; }
    public Unit.ATTACK_TYPE AttackType { get; private set; }
    public int Might { get; private set; }
    public float[] Upgrades { get; private set; }
    public int Slots { get; private set; }
    public float RecruitTimeBase { get; private set; }
    public int RecruitCostBase { get; private set; }
    public int[] RecruitCostPerLevel { get; private set; }

    public float[] ResearchTime { get; private set; }
    public int[] ResearchCost { get; private set; }

    public int Damage { get; private set; }
    public int Health { get; private set; }
    public float Movement { get; private set; }
    public float AtkSpeed { get; private set; }
    public float Range { get; private set; }
    public bool IsRanged { get; private set; }
    
    // From Researches
    public int GetFinalRecruitCost(int[] levels)
    {
        // Each research at level L > 0 adds only entry L−1 of RecruitCostPerLevel. For example,
        // base 100, levels [2,0,1] and per-level [10,20,30] give 100 + 20 + 10 = 130.
        int result = RecruitCostBase;

        for (int u = 0; u < Upgrades.Length; ++u)
        {
            if (levels[u] > 0)
                result += RecruitCostPerLevel[levels[u] - 1];
        }

        return result; 
    }

    public static float GetBarrackMultiplier(int barrackLevel)
    {
        // The index is clamped into the table. Barrack level 0 uses entry 0, and level 7 with a
        // five-entry table uses entry 4.
        return unitHpMod[Mathf.Clamp(barrackLevel - 1, 0, unitHpMod.Length - 1)];
    }

    // Base func for other subcases
    public int GetFinalDamage(int[] levels, int barrackLevel = 1) 
    {
        // A researchId of −1 marks types with no damage research, which get only the barrack
        // multiplier. The listed types use slot 0.
        int researchId = -1;

        switch (UnitType)
        {
            case Unit.UnitType.VIKING:
            case Unit.UnitType.SHIELDMAIDEN:
            case Unit.UnitType.DESTROYER:
            case Unit.UnitType.DRAGON:
            case Unit.UnitType.VALKYRIE:
            case Unit.UnitType.BERSERKER:
                researchId = 0;
                break;
        }

        if (researchId == -1)
            return Mathf.CeilToInt(GetBarrackMultiplier(barrackLevel) * Damage);

        // Example: Damage 20, multiplier 1.1, upgrade 0.05 at level 3 gives 20 × 1.1 × 1.157625 =
        // 25.47, rounded up to 26.
        return Mathf.CeilToInt(GetBarrackMultiplier(barrackLevel) * Damage * Mathf.Pow(1f + Upgrades[researchId], levels[researchId]));
    }

    public int GetFinalHealth(int[] levels, int barrackLevel = 1) 
    {
        // Health uses slot 1. DRAGON is not listed, so dragon health gets only the barrack
        // multiplier.
        int researchId = -1;

        switch (UnitType)
        {
            case Unit.UnitType.VIKING:
            case Unit.UnitType.SHIELDMAIDEN:
            case Unit.UnitType.DESTROYER:
            case Unit.UnitType.VALKYRIE:
            case Unit.UnitType.BERSERKER:
                researchId = 1;
                break;
        }

        if (researchId == -1)
            return Mathf.CeilToInt(GetBarrackMultiplier(barrackLevel) * Health);
        
        return Mathf.CeilToInt(GetBarrackMultiplier(barrackLevel) * Health *  Mathf.Pow(1f + Upgrades[researchId], levels[researchId]));
    }

    public float GetFinalMovement(int[] levels) 
    {
        // Movement has no barrack multiplier. Viking and valkyrie use slot 2, thief and witch slot
        // 0.
        int researchId = -1;

        switch (UnitType)
        {
            case Unit.UnitType.VIKING:
            case Unit.UnitType.VALKYRIE:
                researchId = 2;
                break;
            case Unit.UnitType.THIEF:
            case Unit.UnitType.WITCH:
                researchId = 0;
                break;
        }

        if (researchId == -1)
            return Movement;

        return Movement * Mathf.Pow(1f + Upgrades[researchId], levels[researchId]);
    }
    
    public float GetFinalAtkSpeed(int[] levels) 
    {
        // Attack speed uses a different slot for each group of types, and unlisted types keep the
        // base value.
        int researchId = -1;

        switch (UnitType)
        {
            case Unit.UnitType.VIKING:
            case Unit.UnitType.VALKYRIE:
                researchId = 3;
                break;
            case Unit.UnitType.SHIELDMAIDEN:
            case Unit.UnitType.DESTROYER:
                researchId = 2;
                break;
            case Unit.UnitType.THIEF:
            case Unit.UnitType.DRAGON:
                researchId = 1;
                break;
        }

        if (researchId == -1)
            return AtkSpeed;

        return AtkSpeed * Mathf.Pow(1f + Upgrades[researchId], levels[researchId]);
    }
    
    public float GetFinalRange(int[] levels)
    {
        int researchId = -1;

        switch (UnitType)
        {
            case Unit.UnitType.SHIELDMAIDEN:
                researchId = 3;
                break;
            case Unit.UnitType.DRAGON:
                researchId = 2;
                break;
        }

        if (researchId == -1)
            return Range;

        return Range * Mathf.Pow(1f + Upgrades[researchId], levels[researchId]);
    }

    public float GetBonusValue(int[] levels, int bonusIndex)
    {
        // Returns the raw compound factor for any slot with no type check. For example, upgrade
        // 0.1 at level 2 gives 1.21.
        return Mathf.Pow(1f + Upgrades[bonusIndex], levels[bonusIndex]);
    }



    // Extra func for specific unit types
    public int GetFinalThieveryDamage(int[] levels, int barrackLevel = 1)
    {
        // For a thief, final damage is multiplied by 5 and by the slot 2 factor, and rounded up
        // once at the end.
        if (UnitType == Unit.UnitType.THIEF) // THIEVING SKILL
            return Mathf.CeilToInt(GetFinalDamage(levels, barrackLevel) * 5f * Mathf.Pow(1f + Upgrades[2], levels[2]));
        else
            return GetFinalDamage(levels, barrackLevel);
    }
    
    public int ApplyThieveryMultiplier(int dmgMod, int[] levels)
    {
        // Applies the same thief multiplier to a given value, whatever this config's type.
        return Mathf.CeilToInt(dmgMod * 5f * Mathf.Pow(1f + Upgrades[2], levels[2]));
    }

    public float GetFinalSlowResist(int[] levels)
    {
        int researchId = -1;

        switch (UnitType)
        {
            case Unit.UnitType.THIEF:
                researchId = 3;
                break;
            case Unit.UnitType.BERSERKER:
                researchId = 2;
                break;
        }

        if (researchId == -1)
            return 0f;

        // The bonus minus 1 is clamped to [0, 1]. Upgrade 0.1 at level 3 gives 1.331 − 1 = 0.331,
        // and a negative upgrade gives 0.
        return Mathf.Clamp(Mathf.Pow(1f + Upgrades[researchId], levels[researchId]) - 1f, 0f, 1f);
    }

    public int GetFinalSiegeDamage(int[] levels, int barrackLevel = 1)
    {
        // For a destroyer, final damage is multiplied by the slot 3 factor and by 2.25.
        if (UnitType == Unit.UnitType.DESTROYER) // SIEGE MODE
            return Mathf.CeilToInt(GetFinalDamage(levels, barrackLevel) * Mathf.Pow(1f + Upgrades[3], levels[3]) * 2.25f);
        else
            return GetFinalDamage(levels, barrackLevel);
    }

    public int ApplySiegeMultiplier(int dmgMod, int[] levels)
    {
        return Mathf.CeilToInt(dmgMod * Mathf.Pow(1f + Upgrades[3], levels[3]) * 2.25f);
    }

    public int GetFinalHealingPower(int[] levels, int barrackLevel = 1)
    {
        if (UnitType == Unit.UnitType.WITCH)
            return (int)(Mathf.CeilToInt(GetFinalDamage(levels, barrackLevel) * Mathf.Pow(1f + Upgrades[1], levels[1])) * 1.25f);
        else
            return GetFinalDamage(levels, barrackLevel);
    }

    public int ApplyHealingMultiplier(int dmgMod, int[] levels)
    {
        return (int)(Mathf.CeilToInt(dmgMod * Mathf.Pow(1f + Upgrades[1], levels[1])) * 1.25f);
    }

    public float GetFinalHealingSpeed(int[] levels)
    {
        if (UnitType == Unit.UnitType.WITCH)
            return GetFinalAtkSpeed(levels) * Mathf.Pow(1f + Upgrades[2], levels[2]) * 0.5f;
        else
            return GetFinalAtkSpeed(levels);
    }
    
    public float GetFinalHealingRange(int[] levels)
    {
        if (UnitType == Unit.UnitType.WITCH)
            return GetFinalRange(levels) * Mathf.Pow(1f + Upgrades[3], levels[3]);
        else
            return GetFinalRange(levels);
    }
    public float GetFinalAreaOfEffectBonus(int[] levels)
    {
        // Only dragons get an area bonus (the slot 3 factor); every other type returns a neutral
        // 1.
        if (UnitType == Unit.UnitType.DRAGON)
            return Mathf.Pow(1f + Upgrades[3], levels[3]);
        else
            return 1f;
    }

    public float GetFinalFurySpeed(int[] levels, float healthPercent)
    {
        if (UnitType == Unit.UnitType.BERSERKER) // FURY SPEED
        {
            float regularSpeed = GetFinalAtkSpeed(levels);
            float quickSpeed = regularSpeed * Mathf.Pow(1f + Upgrades[3], levels[3]);
            // Lower health pushes the berserker toward quick speed. Health 1 gives regular speed,
            // 0 gives quick speed, and 0.25 sits 75% of the way toward quick, since Mathf.Lerp
            // clamps t to [0, 1].
            return Mathf.Lerp(regularSpeed, quickSpeed, 1f - healthPercent);
        }
        else
            return GetFinalAtkSpeed(levels);
    }

    // Static funcs
    public static void Set(Unit.UnitType uType, IDictionary<string, object> json)
    {
        // Every key read below must exist in json, or the indexer throws before anything is
        // registered.
        UnitConfig uConfig = new UnitConfig();
        uConfig.UnitType = uType;
        uConfig.AttackType = SpecialMath.ToEnum<Unit.ATTACK_TYPE>(json["AttackType"]);
        uConfig.Upgrades = SpecialMath.ToFloatArray(json["Upgrades"]);
        uConfig.Slots = SpecialMath.ToInt(json["Slots"]);
        uConfig.RecruitTimeBase = SpecialMath.ToFloat(json["RecruitTimeBase"]);
        uConfig.RecruitCostBase = SpecialMath.ToInt(json["RecruitCostBase"]);
        uConfig.RecruitCostPerLevel = SpecialMath.ToIntArray(json["RecruitCostPerLevel"]);
        uConfig.ResearchTime = SpecialMath.ToFloatArray(json["ResearchTime"]);
        uConfig.ResearchCost = SpecialMath.ToIntArray(json["ResearchCost"]);
        uConfig.Damage = SpecialMath.ToInt(json["Damage"]);
        uConfig.Health = SpecialMath.ToInt(json["Health"]);
        uConfig.Movement = SpecialMath.ToFloat(json["Movement"]);
        uConfig.AtkSpeed = SpecialMath.ToFloat(json["AtkSpeed"]);
        uConfig.Range = SpecialMath.ToFloat(json["Range"]);
        uConfig.IsRanged = SpecialMath.ToBool(json["IsRanged"]);

        // A repeated Set for a type replaces the earlier config instead of throwing.
        if (configs.ContainsKey(uType))
        {
            configs[uType] = uConfig;
        }
        else
        {
            configs.Add(uConfig.UnitType, uConfig);
        }
    }

    public static UnitConfig Get(Unit.UnitType uType)
    {
        // Throws for a type never passed to Set.
        return configs[uType];
    }

    public static void PostProcessData(float[] multipliers)
    {
        // Stores the caller's array as the barrack multiplier table that GetBarrackMultiplier
        // reads.
        unitHpMod = multipliers;
    }
}
