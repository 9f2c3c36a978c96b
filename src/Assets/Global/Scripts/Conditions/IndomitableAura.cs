/*
 * A permanent, undispellable aura that applies a one-second IndomitableAuraEffect on every update
 * to each unit in the team list matching the bearer's side, so the boss damage reduction travels
 * with the aura.
 */
using UnityEngine;

namespace Conditions {
	public class IndomitableAura : Condition {
		private float bossDamageReduction;
		
		public IndomitableAura(float bossDamageReduction) : base( ConditionType.INDOMITABLE_AURA, 0f, 1, 1 ) {
			this.IsPositive = true;
			this.CannotBeDispelled = true;
			this.bossDamageReduction = bossDamageReduction;
		}

		public override bool Expired {
			get { return false; }
		}
		
		public override void Update(Unit affected) {
			base.Update(affected);
            
			foreach( Unit unit in (affected.IsFriendly? UnitManager.Instance.GetTeamFriendly: UnitManager.Instance.GetTeamNotFriendly)) {
                unit.ApplyCondition(new IndomitableAuraEffect(this.bossDamageReduction, 1f));
			}
		}
	}    
}
