/*
 * Never-expiring aura that, on each update, applies a one-second UnjustAuraEffect carrying its
 * area damage reduction to every hero on the affected unit's side.
 */
using UnityEngine;

namespace Conditions {
	public class UnjustAura : Condition {
		private float areaDamageReduction;
		
		public UnjustAura(float areaDamageReduction) : base( ConditionType.UNJUST_AURA, 0f, 1, 1 ) {
			this.IsPositive = true;
			this.CannotBeDispelled = true;
			this.areaDamageReduction = areaDamageReduction;
		}

		public override bool Expired {
			get { return false; }
		}
		
		public override void Update(Unit affected) {
			base.Update(affected);
	        
			// IsFriendly picks which team list is scanned, so enemies never receive the effect.
			foreach( Unit unit in (affected.IsFriendly? UnitManager.Instance.GetTeamFriendly: UnitManager.Instance.GetTeamNotFriendly)) {
				if( unit is HeroUnit ) {
                    // The one-second duration lets the effect lapse unless later updates apply it
                    // again.
                    unit.ApplyCondition(new UnjustAuraEffect(this.areaDamageReduction, 1f));
				}
			}
		}
	}    
}
