/*
 * Positive shield that absorbs a share of each incoming hit, stores the running total, and
 * releases it as an explosion around the caster when it expires or is merged. The explosion hits
 * living enemies near the caster and, if the caster can attack buildings, nearby buildings too. It
 * then empties the store and heals the caster by an attribute-based share of its maximum health.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Conditions {
public class Thorns : Condition {
    public Thorns( float duration, float absorb, float ampify, HeroUnit caster ) : base( ConditionType.THORNS, duration, 1, 1 ) {
        this.absorb = absorb;
        this.ampify = ampify;
        this.caster = caster;
        this.IsPositive = true;
    }

    public override void OnActivate(Unit affected) {
        this.SpawnEffect( "FxPrefabs/xMagniSkill", XffectManager.XffectType.MAGNI_SKILL, affected, 0f );
    }

    public override void OnExpire(Unit affected) {
        this.Explode();
        this.ClearEffect();
    }

    public override int BeforeDamageIsTaken(int damage, Unit affected, Unit damageOwner, Unit.DAMAGE_SOURCE_FLAG damageSourceFlag) {
        // An absorb of 0.4 on a 25-damage hit takes ceil(10) = 10, stores it and lets 15 through.
        // Because of rounding up, any positive absorb takes at least 1 from a positive hit.
        int absorbedDamage = Mathf.CeilToInt( this.absorb * damage );
        this.absorbedDamage += absorbedDamage;
        return damage - absorbedDamage;
    }

    public override void MergeWith( Condition similarCondition ) {
        // Exploding first spends the stored damage with the old ampify and caster before the
        // incoming values replace them.
        this.Explode();
        
        base.MergeWith( similarCondition );
        this.absorb = (similarCondition as Thorns).absorb;
        this.ampify = (similarCondition as Thorns).ampify;
        this.caster = (similarCondition as Thorns).caster;
    }

    private void Explode() {
        // With an empty store or no caster nothing happens, and absorbedDamage keeps its value.
        if( this.absorbedDamage > 0 && this.caster != null) {
			Transform parent = null;
			if (this.caster is ESRUnit) {
				parent = (this.caster as ESRUnit).EffectSafeRoot.transform;
			} else {
				parent = this.caster.gameObject.transform;
			}
            XffectElementScript boom = XffectManager.GetXffect( "FxPrefabs/xMagniExplode", XffectManager.XffectType.MAGNI_SKILL_EXPLODE, parent );
            boom.transform.localPosition = new Vector3(0, 0, -0.5f);
            this.caster.AssignXffect ( boom );
			
            // With 10 stored damage and ampify 1.5, each living enemy within 3 of the caster takes
            // ceil(15) = 15.
            int dmg = Mathf.CeilToInt( this.absorbedDamage * this.ampify );
            List<Unit> enemiesInRange = Skill.GetUnitsInRadius( this.caster.position, !this.caster.IsFriendly, 3f );
            foreach( Unit unit in enemiesInRange ) {
                if( unit.IsAlive ) {
                    unit.Hit( dmg, this.caster, Unit.DAMAGE_SOURCE_FLAG.HERO | Unit.DAMAGE_SOURCE_FLAG.SPLASH | Unit.DAMAGE_SOURCE_FLAG.ABILITY );
                    unit.SpawnDamageCombatText( unit.LastDamageTakenValue, null);
                    Skill.OnUnitAffectedBySkill( this.caster, unit );
                }
            }
            
            if( this.caster.CanAttackBuildings ) {
                List<Building> buildings = Map.ListBuildingsInRadius( this.caster.position, 4f, true );
                // Buildings within 4 take the value from Skill.GetDamageVersusBuildings,
                // subtracted directly from CurrentHealth.
                int reducedDamage = Skill.GetDamageVersusBuildings(dmg);
                for( int b = 0; b < buildings.Count; b++) {
                    if( !buildings[b].IsDestroyed ) {
                        buildings[b].CurrentHealth -= reducedDamage;
                    }
                }
            }
            
            this.absorbedDamage = 0;
            
            if( this.caster.IsAlive ) {
                // Attribute 0 of the caster sets the heal fraction. A value of 0 gives no heal,
                // since only positive amounts are applied.
                float thornsAmpStrength = this.caster.GetCurrentAttributeValue( 0 );
                int primordialHpHeal = Mathf.CeilToInt( thornsAmpStrength * this.caster.MaxHealth );
                if( primordialHpHeal > 0 ) {
                    this.caster.Heal( primordialHpHeal, 1f, true );
                }
            }
        }
    }
    
    private float absorb;
    private float ampify;
    private HeroUnit caster;
    private int absorbedDamage;
}
}
