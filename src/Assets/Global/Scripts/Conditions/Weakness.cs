/*
 * Timed condition that lowers the bearer's outgoing damage. When dotMultiplier is positive, it
 * also deals a share of the bearer's maximum health every second, ignoring armor and with no
 * owner.
 */
using UnityEngine;

namespace Conditions {
public class Weakness : Condition {
    private float damageDoneMultiplier;
    private float dotTimer;
    private float dotMultiplier;

    public Weakness( float duration, float lessDamageDone, float dotMultiplier ) : base( ConditionType.WEAKNESS, duration, 1, 1 ) {
        // lessDamageDone is clamped to 0..1, so 0.25 gives a multiplier of 0.75 and values above 1
        // give 0.
        this.damageDoneMultiplier = 1f - Mathf.Clamp01( lessDamageDone );
        this.dotTimer = 1f;
        this.dotMultiplier = dotMultiplier;
    }

    public override float GetDamageDealtMultiplier() {
        return this.damageDoneMultiplier;
    }

    public override void OnActivate(Unit affected) {
        this.SpawnEffect( "FxPrefabs/xUndeadSkillEffect", XffectManager.XffectType.UNDEAD_SKILL_EFFECT, affected, 0f );
    }

    public override void OnExpire(Unit affected) {
		this.ClearEffect();
    }

    public override void Update(Unit affected) {
        base.Update(affected);

        this.dotTimer -= Time.deltaTime;

        if( this.dotTimer <= 0 ) {
            this.dotTimer = 1;
            if( affected != null && affected.IsAlive && this.dotMultiplier > 0 ) {
                // A dotMultiplier of 0.03 on 1000 maximum health deals 30 each second.
                int hp = Mathf.CeilToInt( affected.MaxHealth * this.dotMultiplier );
                if( affected.Type == Unit.UnitType.HERO ) {
                    HeroUnit hero = (HeroUnit) affected;
                    // For heroes, CanGainEnergyOnDamageTaken is turned off only for the duration
                    // of this hit and then turned back on.
                    hero.CanGainEnergyOnDamageTaken = false;
                    hero.Hit( hp, null, Unit.DAMAGE_SOURCE_FLAG.ARMOR_IGNORED | Unit.DAMAGE_SOURCE_FLAG.ABILITY |  Unit.DAMAGE_SOURCE_FLAG.HERO );
                    hero.CanGainEnergyOnDamageTaken = true;
                } else {
                    affected.Hit( hp, null, Unit.DAMAGE_SOURCE_FLAG.ARMOR_IGNORED | Unit.DAMAGE_SOURCE_FLAG.ABILITY |  Unit.DAMAGE_SOURCE_FLAG.HERO );
                }
                affected.SpawnDamageCombatText( affected.LastDamageTakenValue, null);
            }
        }
    }
}
}
