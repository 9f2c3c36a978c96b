/*
 * Timed condition that reports a fixed attack speed multiplier for its duration, with the same
 * logic as Traumatized under another condition type.
 */
using UnityEngine;

namespace Conditions {
	public class ValkyrieEnemyDebuff : Condition {
		private float speedMult;
		
		public ValkyrieEnemyDebuff(float speedMultiplier, float duration) : base( ConditionType.VALKYRIE_ENEMY_DEBUFF, duration, 1, 1 ) {
			this.speedMult = speedMultiplier;
		}

		public override float GetAttackSpeedMultiplier() {
			return speedMult;
		}
	}  
}
