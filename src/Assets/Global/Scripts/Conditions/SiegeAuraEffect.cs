/*
 * Dispellable effect that multiplies outgoing damage only while the bearer's TargetBuilding exists
 * and is not destroyed. For example, 1.5 on 9 gives ceil(13.5) = 14, and other hits pass
 * unchanged.
 */
using UnityEngine;

namespace Conditions {
	public class SiegeAuraEffect : Condition {
		private float damageMultiplier;
		
		public SiegeAuraEffect(float damageMultiplier, float duration) : base( ConditionType.SIEGE_AURA_EFFECT, duration, 1, 1 ) {
			this.IsPositive = true;
			this.CannotBeDispelled = false;
			this.damageMultiplier = damageMultiplier;
		}

		public override int BeforeDamageIsDealt(int damage, Unit affected) {
			if( affected.TargetBuilding != null && !affected.TargetBuilding.IsDestroyed) {
				return Mathf.CeilToInt(damage * this.damageMultiplier);
			}
			
			return damage;
		}
	}    
}
