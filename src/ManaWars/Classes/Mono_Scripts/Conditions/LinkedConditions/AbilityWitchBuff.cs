/*
 * A linked buff exposing a healing multiplier of 1 plus 0.50 times the hero's attribute level and
 * per-level scaling, fixed at construction; level 2 with scaling 0.25 gives 1.25.
 */
namespace LinkedConditions
{
    public class AbilityWitchBuff : LinkedCondition
    {
        private float healingMultiplier;

        public const float POWER = 0.50f;

        public AbilityWitchBuff(HeroUnit linkedUnit, int attributeLevel, int attributeIndex) : base(ConditionType.ABILITY_WITCH_BUFF, linkedUnit)
        {
            healingMultiplier = 1f + (POWER * attributeLevel * HeroManager.GetAttributeScalingPerLevel(linkedUnit.HeroType, attributeIndex));
        }

        public float GetHealingMultiplier()
        {
            return healingMultiplier;
        }
    }
}
