/*
 * Timed damage-dealt multiplier that allows up to maxStacks stacks, 10 by default.
 */
using UnityEngine;

namespace Conditions {
	public class PickUPDamageBoost : Condition {
		private float damageDealtMultiplier;
	    
		public PickUPDamageBoost(float duration, float damageDealtMultiplier, int maxStacks=10) : base(ConditionType.PICKUP_BONUS_DAMAGE, duration, 1, 1) {
			this.damageDealtMultiplier = damageDealtMultiplier;
			this.MaxStacks = maxStacks;
		}

		public override float GetDamageDealtMultiplier() {
			return this.damageDealtMultiplier;
		}

		public override void MergeWith(Condition similarCondition) {
			base.MergeWith(similarCondition);
			// Merging adds only the bonus part of the other multiplier, so 1.2 merged with 1.3
			// gives 1.5 rather than 2.5.
			this.damageDealtMultiplier += (similarCondition as PickUPDamageBoost).damageDealtMultiplier - 1;
		}
	}
}
