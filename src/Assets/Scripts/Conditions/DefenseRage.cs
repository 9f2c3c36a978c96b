/*
 * Sets the bearer's attack speed multiplier to the given value for as long as
 * MagicManager.defendersSpellsActive is true.
 */
using UnityEngine;

namespace Conditions
{
    public class DefenseRage : Condition
    {
        private float speedMult;

        public DefenseRage(float speedMultiplier) : base(ConditionType.DEFENSE_RAGE, 0, 1)
        {
            IsPositive = true;
            speedMult = speedMultiplier;
        }

        public override float GetAttackSpeedMultiplier()
        {
            return speedMult;
        }

        public override bool Expired
        {
            get { return !MagicManager.defendersSpellsActive; }
        }
    }
}
