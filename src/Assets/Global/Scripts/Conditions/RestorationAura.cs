/*
 * Permanent, undispellable aura that, on every update, applies a one-second RestorationAuraEffect
 * carrying healingPower to each unit in the team list matching the bearer's side. The effect does
 * the actual healing.
 */
using UnityEngine;

namespace Conditions {
	public class RestorationAura : Condition {
		private float healingPower;
		
		public RestorationAura(float healingPower) : base( ConditionType.RESTORATION_AURA, 0f, 1, 1 ) {
			this.IsPositive = true;
			this.CannotBeDispelled = true;
			this.healingPower = healingPower;
		}

		public override bool Expired {
			get { return false; }
		}
		
		public override void Update(Unit affected) {
			base.Update(affected);
	        
			foreach( Unit unit in (affected.IsFriendly? UnitManager.Instance.GetTeamFriendly: UnitManager.Instance.GetTeamNotFriendly)) {
                unit.ApplyCondition(new RestorationAuraEffect(this.healingPower, 1f));
			}
		}
	}    
}
