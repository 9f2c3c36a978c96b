/*
 * Permanent, dispellable condition that, with probability chance on each incoming hit, returns the
 * damage negated instead of unchanged. A chance of 0.3 flips about three hits in ten.
 */
using UnityEngine;

namespace Conditions {
	public class Masochism : Condition {
		private float chance;
		
		public Masochism(float chance) : base( ConditionType.MASOCHISM, 0f, 1, 1 ) {
			this.IsPositive = true;
			this.CannotBeDispelled = false;
			this.chance = chance;
		}

		public override bool Expired {
			get { return false; }
		}
		
		public override int BeforeDamageIsTaken(int damage, Unit affected, Unit damageOwner, Unit.DAMAGE_SOURCE_FLAG damageSourceFlag) {
			if( UnityEngine.Random.value < this.chance ) {
				return -damage;
			}
			
			return damage;
		}
	}    
}
