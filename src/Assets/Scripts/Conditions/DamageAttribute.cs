/*
 * A permanent, undispellable buff that scales all damage its bearer deals by damageMultiplier,
 * rounding up.
 */
using UnityEngine;

namespace Conditions
{
    //Skill: Eostra Tier 1
    public class DamageAttribute : Condition
    {
        private float damageMultiplier;

        public DamageAttribute(float damageMultiplier)
            : base(ConditionType.DAMAGE_ATTRIBUTE, 0, 1)
        {
            IsPositive = true;
            CannotBeDispelled = true;

            this.damageMultiplier = damageMultiplier;
        }

        public override bool Expired
        {
            get { return false; }
        }

        public override int BeforeDamageIsDealt(int damage, Unit affected)
        {
            // Example: 10 damage at a multiplier of 1.15 gives 11.5, rounded up to 12.
            return Mathf.CeilToInt(damage * damageMultiplier);
        }
    }
}
