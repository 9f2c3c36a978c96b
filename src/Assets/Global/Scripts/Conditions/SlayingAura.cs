/*
 * Permanent, undispellable aura that, on every update, applies a one-second SlayingAuraEffect to
 * the HeroUnit members of the team list matching the bearer's side. Other unit kinds are skipped.
 */
using UnityEngine;

namespace Conditions {
	public class SlayingAura : Condition {
		private float damageMultiplier;
		
		public SlayingAura(float damageMultiplier) : base( ConditionType.SLAYING_AURA, 0f, 1, 1 ) {
			this.IsPositive = true;
			this.CannotBeDispelled = true;
			this.damageMultiplier = damageMultiplier;
		}

		public override bool Expired {
			get { return false; }
		}
		
		public override void Update(Unit affected) {
			base.Update(affected);
	        
			foreach( Unit unit in (affected.IsFriendly? UnitManager.Instance.GetTeamFriendly: UnitManager.Instance.GetTeamNotFriendly)) {
				if( unit is HeroUnit ) {
                    unit.ApplyCondition(new SlayingAuraEffect(this.damageMultiplier, 1f));
				}
			}
		}
	}    
}
