/*
 * Melee unit tuned against heroes. It deals 35% more damage to hero units, takes 40% less from
 * hero-flagged damage and has harmful conditions halved. It attacks at a fury speed that depends
 * on its health percent, and each hit it takes makes sure a rage effect is attached.
 */
using UnityEngine;
using System.Collections.Generic;

public class Berserker : Unit
{
    public const float DAMAGE_VS_HEROES = 1.35f;
    public const float DAMAGE_TAKEN_FROM_HEROES = 0.6f;
    public const float DEBUFF_DURATION = 0.5f;

    private XffectElementScript rageEffect;

    public Berserker( int dataPosX, int dataPosY, bool friendly, int[] levels )
        : base( Unit.UnitType.BERSERKER, levels, dataPosX, dataPosY, friendly )
    {
        // Registers a linked AbilityBerserkerBuff through the MYSTIC hero type, built from the
        // hero unit and two integers in the parameters array.
        LinkedConditions.LinkedCondition.LinkingViaUnit( this, HeroType.MYSTIC, 0, parameters =>
        {
            return new LinkedConditions.AbilityBerserkerBuff( parameters[0] as HeroUnit, ( int ) parameters[1], ( int ) parameters[2] );
        } );
    }

    public override void ApplyCondition( Condition condition )
    {
        if( !condition.IsPositive )
        {
            // A harmful 4-second condition lasts 2 seconds: duration and time left are both halved
            // before the condition goes to the base class.
            condition.ModifyDuration( DEBUFF_DURATION );
        }
        base.ApplyCondition( condition );
    }

    public override int ProcessDamageDealtToUnit( int inputDamage, Unit targetUnit, Unit.DAMAGE_SOURCE_FLAG damageSourceFlag )
    {
        if( targetUnit is HeroUnit )
        {
            // Rounded up: 10 damage becomes 13.5, so 14.
            return Mathf.CeilToInt( inputDamage * DAMAGE_VS_HEROES );
        }
        return inputDamage;
    }

    public override void Hit( int dmg, Unit dmgOwner, Unit.DAMAGE_SOURCE_FLAG damageSourceFlag )
    {
        if( SpecialMath.ContainsFlag( damageSourceFlag, Unit.DAMAGE_SOURCE_FLAG.HERO ) )
        {
            // Rounded down: 10 becomes 6, and 7 becomes 4.2, so 4.
            dmg = Mathf.FloorToInt( dmg * DAMAGE_TAKEN_FROM_HEROES );
        }
        base.Hit( dmg, dmgOwner, damageSourceFlag );

        if( gameObject != null )
        {
            // The effect is fetched again if it is missing or now has a different parent.
            if( rageEffect == null || rageEffect.transform.parent != gameObject.transform )
            {
                rageEffect = XffectManager.GetXffect( "FxPrefabs/xRageEffect", XffectManager.XffectType.BERSERKER_RAGE, gameObject.transform );
                rageEffect.transform.localPosition = StaticDefinition.Vector3Zero;
                AssignXffect( rageEffect );
            }
        }
    }

    protected override void RefreshAttackSpeed()
    {
        UpdateTerrainSpeedModificator();
        UnitConfig config = UnitConfig.Get( Type );

        float mult = 1f;
        foreach( KeyValuePair<ConditionType, Condition> condition in conditions )
        {
            mult *= condition.Value.GetAttackSpeedMultiplier();
        }

        // Cooldown is one over fury speed times the product of all condition multipliers: fury
        // speed 2 with one 0.5 slow gives 1 second.
        attackCooldown = 1f / ( config.GetFinalFurySpeed( CurrentLevels, healthBar.GetPercent ) * mult );
        unitsAnimation.SetAttackDelay( attackCooldown );
    }
}
