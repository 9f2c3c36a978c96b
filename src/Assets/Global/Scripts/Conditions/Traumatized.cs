/*
 * Timed condition that reports a fixed attack speed multiplier, given at construction, for its
 * duration.
 */
using UnityEngine;

namespace Conditions {
	public class Traumatized : Condition {
		private float speedMult;
		
		public Traumatized(float speedMultiplier, float duration) : base( ConditionType.TRAUMATIZED, duration, 1, 1 ) {
			this.speedMult = speedMultiplier;
		}

		public override float GetAttackSpeedMultiplier() {
			return speedMult;
		}
	}    
}
