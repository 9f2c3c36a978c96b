using UnityEngine;

/// <summary>
/// Scales the enemies' buildings, units, heroes and bosses (and the ultra spells against them)
/// by the player's might scaling that the server sends for dungeons and uber battles, in percent.
/// Friendly ones stay as they are.
/// </summary>
public class ScalingManager
{
    // percent, 0 when nothing is scaled
    private static int scaling = 0;
    private static int scalingOnNextReset = 0;

    /// <summary>
    /// Called on every scene start: applies the scaling requested for it, or none
    /// </summary>
    public static void OnReset()
    {
        scaling = scalingOnNextReset;
        scalingOnNextReset = 0;
    }

    public static void RequestScalingNow(int playerMightScaling)
    {
        scaling = playerMightScaling;
    }

    public static void RequestScalingOnNextReset(int playerMightScaling)
    {
        scalingOnNextReset = playerMightScaling;
    }

    private static float Multiplier(bool isFriendly)
    {
        if (isFriendly || scaling <= 0)
            return 1f;
        return scaling / 100f;
    }

    private static int Scale(int value, bool isFriendly)
    {
        return Mathf.CeilToInt(value * Multiplier(isFriendly));
    }

    public static int GetScaledBuildingLife(int life, bool isFriendly)
    {
        return Scale(life, isFriendly);
    }

    public static float GetScaledBuildingDamage(float damage, bool isFriendly)
    {
        return damage * Multiplier(isFriendly);
    }

    public static int GetScaledUnitLife(int life, bool isFriendly)
    {
        return Scale(life, isFriendly);
    }

    public static int GetScaledUnitDamage(int damage, bool isFriendly)
    {
        return Scale(damage, isFriendly);
    }

    public static int GetScaledHeroLife(int life, bool isFriendly)
    {
        return Scale(life, isFriendly);
    }

    public static int GetScaledHeroDamage(int damage, bool isFriendly)
    {
        return Scale(damage, isFriendly);
    }

    public static int GetScaledBossLife(int life, bool isFriendly)
    {
        return Scale(life, isFriendly);
    }

    public static int GetScaledBossDamage(int damage, bool isFriendly)
    {
        return Scale(damage, isFriendly);
    }

    /// <summary>
    /// Ultra spells hit the scaled enemies, so their damage grows with the same scaling
    /// </summary>
    public static int GetUltraSpellDamageScaling(int damage)
    {
        return Scale(damage, false);
    }
}
