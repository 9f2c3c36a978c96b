/*
 * A permanent, undispellable buff that heals its bearer by a fraction of its max health every
 * cooldown seconds.
 */
using UnityEngine;

namespace Conditions
{
    //Skill: Siv Tier 1
    public class HealingPulse : Condition
    {
        private float healingPower;
        private float cooldown;
        private float timer;

        public HealingPulse(float healingPower, float cooldown)
            : base(ConditionType.HEALING_PULSE, 0, 1)
        {
            IsPositive = true;
            CannotBeDispelled = true;

            this.healingPower = healingPower;
            this.cooldown = cooldown;
            // Starting the timer at a full cooldown delays the first heal by one cooldown.
            timer = cooldown;
        }

        public override bool Expired
        {
            get { return false; }
        }

        public override void Update(Unit affected)
        {
            base.Update(affected);

            timer -= Time.deltaTime;
            if (timer < 0)
            {
                timer = cooldown;
                // Example: 500 max health at a healingPower of 0.05 heals 25. The reset above
                // discards any overshoot, so intervals run slightly longer than cooldown.
                affected.Heal(Mathf.CeilToInt(affected.MaxHealth * healingPower), 1f, false);
            }
        }
    }
}
