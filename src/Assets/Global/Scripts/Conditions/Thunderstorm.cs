/*
 * Positive condition that, once per second for a fixed number of ticks, damages living enemies
 * around the bearer and nearby buildings while scaling the bearer's incoming damage. After the
 * last tick it waits out a short fade before reporting expired. Merging keeps the larger of every
 * value.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Conditions {
public class Thunderstorm : Condition {
	public const float TICK_TIME = 1f;
    public const float SKILL_RADIUS = 3f;

    private const float FADE_OUT = 0.8f;

    private int ticksLeft;
    private float currentTickTime;
    private int damagePerTick;
    private float damageTakenMultiplier;
	private HeroUnit caster;
    private float fadeOut;

    /// <summary>
    /// The base duration is ticks times TICK_TIME, and any damageTakenMultiplier not above 0
    /// becomes 0.
    /// </summary>
    public Thunderstorm( int ticks, int damagePerTick, float damageTakenMultiplier, HeroUnit caster ) : base( ConditionType.THUNDERSTORM, ticks * TICK_TIME, 1, 1 ) {
        this.ticksLeft = ticks;
        this.currentTickTime = TICK_TIME;
        this.damagePerTick = damagePerTick;
        this.damageTakenMultiplier = damageTakenMultiplier > 0 ? damageTakenMultiplier : 0;
		this.caster = caster;
        this.IsPositive = true;
        this.fadeOut = FADE_OUT;
    }
    
    public override int BeforeDamageIsTaken(int damage, Unit affected, Unit damageOwner, Unit.DAMAGE_SOURCE_FLAG damageSourceFlag) {
        // With a multiplier of 0.7, a hit of 100 becomes 70. A multiplier of 0 reduces every hit
        // to 0.
        return Mathf.CeilToInt( damage * this.damageTakenMultiplier );
    }

    public override void Update(Unit affected) {
        base.Update(affected);
        
        this.currentTickTime -= Time.deltaTime;
        
        // Once the ticks run out only the FADE_OUT countdown advances, so no damage is dealt
        // during the fade.
        if( this.ticksLeft == 0 ) {
            this.fadeOut -= Time.deltaTime;
        } else if( this.currentTickTime <= 0f) {
            this.ticksLeft--;
            this.currentTickTime = TICK_TIME;
            
            List<Unit> enemiesInRange = Skill.GetUnitsInRadius( affected.position, !affected.IsFriendly, SKILL_RADIUS );
            foreach( Unit unit in enemiesInRange ) {
                if( unit.IsAlive) {
                    // The bearer is the damage owner, while Skill.OnUnitAffectedBySkill credits
                    // the caster.
                    unit.Hit( this.damagePerTick, affected, Unit.DAMAGE_SOURCE_FLAG.HERO | Unit.DAMAGE_SOURCE_FLAG.ABILITY );
                    unit.SpawnDamageCombatText( unit.LastDamageTakenValue, null);
                    Skill.OnUnitAffectedBySkill( this.caster, unit );
                }
            }
            
            if( affected.CanAttackBuildings ) {
                // Buildings are gathered within 4.5, wider than the SKILL_RADIUS of 3 used for
                // units.
                List<Building> buildings = Map.ListBuildingsInRadius( affected.position, 4.5f, true );
                int reducedDamage = Skill.GetDamageVersusBuildings(this.damagePerTick);
                for( int b = 0; b < buildings.Count; b++) {
                    if( !buildings[b].IsDestroyed ) {
                        buildings[b].CurrentHealth -= reducedDamage;
                    }
                }
            }
        }
    }

    public override bool Expired {
        // Both the tick count and the fade must run out, so the condition lasts roughly ticks
        // seconds plus 0.8.
        get { return this.ticksLeft <= 0 && this.fadeOut <= 0; }
    }

    public override void MergeWith( Condition similarCondition ) {
        base.MergeWith(similarCondition);
        this.ticksLeft = Mathf.Max( this.ticksLeft, (similarCondition as Thunderstorm).ticksLeft );
        this.damagePerTick = Mathf.Max( this.damagePerTick, (similarCondition as Thunderstorm).damagePerTick );
        this.damageTakenMultiplier = Mathf.Max( this.damageTakenMultiplier, (similarCondition as Thunderstorm).damageTakenMultiplier ); 
        this.fadeOut = Mathf.Max( this.fadeOut, (similarCondition as Thunderstorm).fadeOut );
    }

    public override void OnActivate(Unit affected) {
		this.SpawnShurikenFx( "FxPrefabs/ThorBuff", affected.transform, 0f);
    }

    public override void OnExpire(Unit affected) {
		this.ClearShurikenFx();
    }
}
}
