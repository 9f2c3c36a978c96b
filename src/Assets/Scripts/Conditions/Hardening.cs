/*
 * An undispellable buff, active while defender spells are on, that scales every hit its bearer
 * takes by damageTakenMultiplier, rounding up.
 */
using UnityEngine;

namespace Conditions
{
    //Skill: Lars Tier 1B
    public class Hardening : Condition
    {
        private float damageTakenMultiplier;

        public Hardening(float damageTakenMultiplier) : base(ConditionType.HARDENING, 0, 1)
        {
            IsPositive = true;
            CannotBeDispelled = true;
            this.damageTakenMultiplier = damageTakenMultiplier;
        }

        public override int BeforeDamageIsTaken(int damage, Unit affected, Unit damageOwner, Unit.DAMAGE_SOURCE_FLAG damageSourceFlag)
        {
            // Example: 10 damage at 0.7 becomes 7. Because rounding goes up, any positive hit
            // still deals at least 1 while the multiplier is above zero.
            return Mathf.CeilToInt(damage * damageTakenMultiplier);
        }

        public override void MergeWith(Condition similarCondition)
        {
            base.MergeWith(similarCondition);
            // The smaller multiplier, which means the larger reduction, is kept.
            damageTakenMultiplier = Mathf.Min(damageTakenMultiplier, (similarCondition as Hardening).damageTakenMultiplier);
        }

        public override bool Expired
        {
            get { return !MagicManager.defendersSpellsActive; }
        }
    }
}
