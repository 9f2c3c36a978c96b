/*
 * Permanent condition that reports a fixed slow resistance through GetSlowResistance. Unlike the
 * auras, it does not set IsPositive or CannotBeDispelled.
 */
using UnityEngine;

namespace Conditions {
	public class MoatResistance : Condition {
		private float slowResistance;
		
		public MoatResistance(float slowResistance) : base(ConditionType.MOAT_RESISTANCE, 0f, 1, 1) {
			this.slowResistance = slowResistance;
		}

		public override bool Expired {
			get { return false; }
		}
		
		public override float GetSlowResistance() {
			return slowResistance;
		}
	}    
}
