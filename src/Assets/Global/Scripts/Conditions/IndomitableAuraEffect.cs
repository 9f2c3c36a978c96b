/*
 * Short-lived, dispellable effect applied by IndomitableAura that cuts damage carrying the BOSS
 * source flag by the given fraction.
 */
using UnityEngine;

namespace Conditions {
	public class IndomitableAuraEffect : Condition {
		private float bossDamageReduction;

		public IndomitableAuraEffect(float bossDamageReduction, float duration) : base( ConditionType.INDOMITABLE_AURA_EFFECT, duration, 1, 1 ) {
			this.IsPositive = true;
			this.CannotBeDispelled = false;
			this.bossDamageReduction = bossDamageReduction;
		}

		public override int BeforeDamageIsTaken(int damage, Unit affected, Unit damageOwner, Unit.DAMAGE_SOURCE_FLAG damageSourceFlag) {
			if( SpecialMath.ContainsFlag( damageSourceFlag, Unit.DAMAGE_SOURCE_FLAG.BOSS ) ) {
				// With a reduction of 0.25, a boss hit of 10 becomes ceil(7.5) = 8. Hits without
				// the BOSS flag pass through unchanged.
				return Mathf.CeilToInt(damage * (1f - this.bossDamageReduction));
			}
			
			return damage;
		}
	}    
}
