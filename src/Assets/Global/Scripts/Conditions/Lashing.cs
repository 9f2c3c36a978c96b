/*
 * Permanent, undispellable condition that multiplies every outgoing hit by extraDamage as a whole
 * factor, so 1.5 on 7 damage gives ceil(10.5) = 11.
 */
using UnityEngine;

namespace Conditions {
	public class Lashing : Condition {
		private float extraDamage;
		
		public Lashing(float extraDamage) : base( ConditionType.LASHING, 0f, 1, 1 ) {
			this.IsPositive = true;
			this.CannotBeDispelled = true;
			this.extraDamage = extraDamage;
		}

		public override bool Expired {
			get { return false; }
		}
		
		public override int BeforeDamageIsDealt(int damage, Unit affected) {
			return Mathf.CeilToInt(damage * this.extraDamage);
		}
	}    
}
