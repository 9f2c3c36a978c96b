/*
 * Heals the bearer by a fraction of its maximum health every five seconds of accumulated time.
 */
using UnityEngine;

namespace Conditions {
	public class RestorationAuraEffect : Condition {
		private float healingPower;
		private float timer;
		
		public RestorationAuraEffect(float healingPower, float duration) : base( ConditionType.RESTORATION_AURA_EFFECT, duration, 1, 1 ) {
			this.IsPositive = true;
			this.CannotBeDispelled = false;
			this.healingPower = healingPower;
		}
		
		public override void Update(Unit affected) {
			base.Update(affected);
			this.timer += Time.deltaTime;
			if( this.timer >= 5f ){
				this.timer = 0f;
				// A healingPower of 0.02 on a MaxHealth of 1250 heals ceil(25) = 25. The timer
				// starts at 0, so the first heal comes after five seconds.
				int hpHeal = Mathf.CeilToInt(this.healingPower * affected.MaxHealth);
				affected.Heal(hpHeal, 1f, true);
			}
		}
	}    
}
