/*
 * Dispellable effect that multiplies outgoing damage by damageMultiplier only while the bearer has
 * a living Target. With no target, or a dead one, the damage is returned unchanged.
 */
using UnityEngine;

namespace Conditions {
	public class SlayingAuraEffect : Condition {
		private float damageMultiplier;
		
		public SlayingAuraEffect(float damageMultiplier, float duration) : base( ConditionType.SLAYING_AURA_EFFECT, duration, 1, 1 ) {
			this.IsPositive = true;
			this.CannotBeDispelled = false;
			this.damageMultiplier = damageMultiplier;
		}

		public override int BeforeDamageIsDealt(int damage, Unit affected) {
			if( affected.Target != null && affected.Target.IsAlive) {
				
				return Mathf.CeilToInt(damage * this.damageMultiplier);
			}
			return damage;
		}
	}    
}
