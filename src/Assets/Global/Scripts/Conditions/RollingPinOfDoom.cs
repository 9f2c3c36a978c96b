/*
 * Permanent, undispellable condition that, after each hit it deals, strikes a living target again
 * for a share of that target's maximum health.
 */
using UnityEngine;

namespace Conditions {
	public class RollingPinOfDoom : Condition {
		private float extraDamage;
		
		public RollingPinOfDoom(float extraDamage) : base( ConditionType.ROLLING_PIN_OF_DOOM, 0f, 1, 1 ) {
			this.IsPositive = true;
			this.CannotBeDispelled = true;
			this.extraDamage = extraDamage;
		}

		public override bool Expired
		{
			get {
				return false;
			}
		}
		
		
		public override void AfterDamageIsDealt( Unit affected, Unit target ) {
			if( target != null && target.IsAlive) {
				// An extraDamage of 0.05 on 2010 maximum health gives ceil(100.5) = 101, dealt
				// with the bearer as owner and the HERO flag.
				int environmentDamage = Mathf.CeilToInt(target.MaxHealth * this.extraDamage);
				target.Hit(environmentDamage, affected, Unit.DAMAGE_SOURCE_FLAG.HERO);
			}
		}
	}    
}
