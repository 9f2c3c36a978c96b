/*
 * Permanent, undispellable positive condition that scales every incoming hit by one minus a fixed
 * reduction fraction.
 */
using UnityEngine;

namespace Conditions {
	public class ReductionAttribute : Condition {
		private float damageReduction;
		
		public ReductionAttribute(float damageReduction) : base( ConditionType.REDUCTION_ATTRIBUTE, 0f, 1, 1 ) {
			this.IsPositive = true;
			this.CannotBeDispelled = true;
			this.damageReduction = damageReduction;
		}

		public override bool Expired {
			get { return false; }
		}
		
		public override int BeforeDamageIsTaken(int damage, Unit affected, Unit damageOwner, Unit.DAMAGE_SOURCE_FLAG damageSourceFlag) {
			// Rounds up, so 10 damage at a reduction of 0.25 gives ceil(7.5) = 8.
			return Mathf.CeilToInt(damage * (1f - this.damageReduction));
		}
	}    
}
