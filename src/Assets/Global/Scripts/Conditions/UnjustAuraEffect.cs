/*
 * Timed, dispellable positive condition that cuts only area-of-effect damage by a fixed fraction,
 * while other damage passes through unchanged.
 */
using UnityEngine;

namespace Conditions {
	public class UnjustAuraEffect : Condition {
		private float areaDamageReduction;

		public UnjustAuraEffect(float areaDamageReduction, float duration) : base( ConditionType.UNJUST_AURA_EFFECT, duration, 1, 1 ) {
			this.IsPositive = true;
			this.CannotBeDispelled = false;
			this.areaDamageReduction = areaDamageReduction;
		}

		public override int BeforeDamageIsTaken(int damage, Unit affected, Unit damageOwner, Unit.DAMAGE_SOURCE_FLAG damageSourceFlag) {
			if( SpecialMath.ContainsFlag( damageSourceFlag, Unit.DAMAGE_SOURCE_FLAG.AREA_OF_EFFECT ) ) {
				// Rounds up, so 7 area damage at a reduction of 0.5 gives ceil(3.5) = 4.
				return Mathf.CeilToInt(damage * (1f - this.areaDamageReduction));
			}
			
			return damage;
		}
	}    
}
