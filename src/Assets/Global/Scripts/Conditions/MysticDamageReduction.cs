/*
 * Permanent, undispellable cut to every incoming hit regardless of source. With damageReduction
 * 0.2, a hit of 12 becomes ceil(9.6) = 10, and rounding up keeps a 1-damage hit at 1.
 */
using UnityEngine;

namespace Conditions {
	public class MysticDamageReduction : Condition {
		private float damageReduction;
		
		public MysticDamageReduction(float damageReduction) : base(ConditionType.MYSTIC_DAMAGE_REDUCTION, 0f, 1, 1) {
			this.damageReduction = damageReduction;
			this.IsPositive = true;
			this.CannotBeDispelled = true;
		}

		public override bool Expired {
			get { return false; }
		}
		
		public override int BeforeDamageIsTaken(int damage, Unit affected, Unit damageOwner, Unit.DAMAGE_SOURCE_FLAG damageSourceFlag) {
			return Mathf.CeilToInt(damage * (1f - this.damageReduction));
		}
	}    
}
