/*
 * Timed condition that supplies its speed multiplier as the bearer's attack speed multiplier.
 */
using UnityEngine;

namespace Conditions {
	public class Slowness : Condition {
		private float speedMult;
		
		public Slowness(float speedMultiplier, float duration) : base( ConditionType.SLOWNESS, duration, 1, 1 ) {
			this.speedMult = speedMultiplier;
		}

		public override float GetAttackSpeedMultiplier() {
			return speedMult;
		}
	}    
}
