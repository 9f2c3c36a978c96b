/*
 * A permanent, undispellable condition that cuts the healing its bearer receives to a quarter by
 * returning a fixed 0.25 healing-taken multiplier.
 */
using UnityEngine;

namespace Conditions
{
    //Add to hero, and never remove
    public class DampenedHealing : Condition
    {
        private float damageDoneMultiplier;

        public DampenedHealing()
            : base(ConditionType.DAMPENED_HEALING, 0, 1)
        {
            CannotBeDispelled = true;
        }

        public override bool Expired
        {
            get { return false; }
        }

        public override float GetHealingTakenMultiplier()
        {
            return 0.25f;
        }
    }
}
