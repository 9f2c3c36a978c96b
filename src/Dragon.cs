/*
 * Models the Dragon unit, which can be size-scaled when it spawns. A non-1 scale enlarges or
 * shrinks its sprite, moves its health bar and multiplies max health and damage. It deals 1.3×
 * damage to units that are not heroes. RefreshStats reapplies the barrack buff and recomputes max
 * health with the scale, keeping the same health fraction.
 */
using UnityEngine;

public class Dragon : Unit
{
    public const float DAMAGE_VS_BASIC_UNITS = 1.3f;
    public const float AOE_RADIUS_IN_TILES = 2f;
    public const float AREA_DAMAGE = 0.35f;

    public float Scale { get; private set; }
    public int DragonEggIndex { get; private set; }

    public Dragon(int dataPosX, int dataPosY, bool friendly, int[] levels, float scale = 1f, int dragonEggIndex = 0): base(Unit.UnitType.DRAGON, levels, dataPosX, dataPosY, friendly)
    {
        Scale = scale;
        // A scale of exactly 1 skips all adjustments. With scale 0.5, health 200 becomes 100 and
        // damage 15 becomes ceil(7.5) = 8, and the dragon starts at full health.
        if (scale != 1f)
        {
            unitsAnimation.transform.localScale = new Vector3(scale, scale, 1f);
            healthBar.RepositionBarOffsetY(unitsAnimation.BarOffsetY * Scale);
            MaxHealth = Mathf.CeilToInt(MaxHealth * scale);
            CurrentHealth = MaxHealth;
            dmg = Mathf.CeilToInt(dmg * scale);
        }
        DragonEggIndex = dragonEggIndex;

        LinkedConditions.LinkedCondition.LinkingViaUnit(this, HeroType.MYSTIC, 0, delegate(object[] parameters) {
            return new LinkedConditions.AbilityDragonBuff(parameters[0] as HeroUnit, (int)parameters[1], (int)parameters[2]);
        });
    }

    public override int ProcessDamageDealtToUnit(int inputDamage, Unit targetUnit, Unit.DAMAGE_SOURCE_FLAG damageSourceFlag)
    {
        // Heroes take unmodified damage. Other units take the rounded-up bonus: 10 becomes 13, and
        // 7 becomes ceil(9.1) = 10.
        if (targetUnit is HeroUnit)
            return inputDamage;

        return Mathf.CeilToInt(inputDamage * DAMAGE_VS_BASIC_UNITS);
    }

    protected override void RefreshStats()
    {
        // The old barrack buff is removed before the new one is applied, so refreshes never stack
        // two of them.
        RemoveCondition(ConditionType.BARRACK_BUFF);
        ApplyCondition(new Conditions.BarrackBuff(MyBarrackLevel));

        // The fraction is captured before MaxHealth changes so health keeps its proportion. For
        // example, 50/100 with a new max of 180 gives 90. The float cast avoids integer division.
        float kPercentHealth = (float)CurrentHealth / MaxHealth;

        UnitConfig unitConfig = UnitConfig.Get(Type);
        // Scale is multiplied in here as well, so a refresh does not undo the size-based health
        // set in the constructor.
        int newBaseMaxHealth = Mathf.CeilToInt(unitConfig.GetFinalHealth(currentLevels, MyBarrackLevel) * HealthNerf * Scale);
        MaxHealth = ScalingManager.GetScaledUnitLife(newBaseMaxHealth, isFriendly);
        CurrentHealth = Mathf.CeilToInt(kPercentHealth * MaxHealth);
    }
}
