/*
 * Stacks up to five times, with each stack adding 3% attack speed.
 */
using UnityEngine;

namespace Conditions
{
    /// <summary>
    /// Skill: Frendi tier 1
    /// </summary>
    public class Euphory : Condition
    {
        public const int MAX_STACKS = 5;
        public const float ATTACK_SPEED_PER_STACK = 0.03f;

        public Euphory(float duration) :
            base(ConditionType.EUPHORY, duration, MAX_STACKS)
        {
            IsPositive = true;
        }

        public override float GetAttackSpeedMultiplier()
        {
            // Five stacks give 1 + 5 × 0.03 = 1.15.
            return 1 + Stacks * ATTACK_SPEED_PER_STACK;
        }
    }
}
