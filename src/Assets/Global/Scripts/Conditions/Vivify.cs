/*
 * Positive lifesteal in which each outgoing hit heals the bearer by a share of the damage. The
 * part that could not be applied is scaled and passed to the most wounded living hero on the same
 * team. The damage itself is returned unchanged.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Conditions {
public class Vivify : Condition {
    public Vivify( float duration, float leechPercent, float overhealAttribute ) : base( ConditionType.VIVIFY, duration, 1, 1 ) {
        this.leechPercent = leechPercent;
        this.overhealAttribute = overhealAttribute;
        this.IsPositive = true;
    }

    public override void OnActivate(Unit affected) {
        this.SpawnEffect( "FxPrefabs/xDruidSkill", XffectManager.XffectType.DRUID_SKILL, affected, 5f );
    }

    public override void OnExpire(Unit affected) {
		this.ClearEffect();
    }

    public override int BeforeDamageIsDealt(int damage, Unit affected) {
        if( affected != null && affected.IsAlive) {
            int requestedHeal = Mathf.CeilToInt(damage * this.leechPercent);
            int currentHealth = affected.CurrentHealth;
            affected.Heal(requestedHeal, 1f, true );
            // The applied amount is read back from CurrentHealth, so healing lost to a full health
            // bar shows up in the remainder.
            int actualHeal = affected.CurrentHealth - currentHealth;
            requestedHeal = requestedHeal - actualHeal;

            // Damage 100 with leechPercent 0.2 asks for 20. If only 5 is applied, an
            // overhealAttribute of 0.5 passes on ceil(7.5) = 8.
            int overhealValue = Mathf.CeilToInt(this.overhealAttribute * requestedHeal);
            
            if( overhealValue > 0 ) {
                List<Unit> unitsInLane = affected.IsFriendly ? UnitManager.Instance.GetTeamFriendly : UnitManager.Instance.GetTeamNotFriendly;
                Unit targetUnit = null;
                int maxMissingHP = 0;
                foreach( Unit u in unitsInLane ) {
                    if( u is HeroUnit && u.IsAlive ) {
                        int missingHp = u.MaxHealth - u.CurrentHealth;
                        // Only a strictly larger missing amount wins, so with every hero at full
                        // health no one is healed, and ties go to the earliest in the list. The
                        // bearer itself can be chosen.
                        if( missingHp > maxMissingHP ) {
                            maxMissingHP = missingHp;
                            targetUnit = u;
                        }
                    }
                }
                
                if( targetUnit != null ) {
                    targetUnit.Heal(overhealValue, 1f, true);
                }
            }
        }
        return damage;
    }
    
    private float leechPercent;
    private float overhealAttribute;
}
}
