/*
 * A linked buff whose attack speed multiplier is 1 plus POWER times the linked hero's attribute
 * level and per-level scaling, fixed at construction; level 2 with scaling 0.5 gives 1.3.
 */
namespace LinkedConditions
{
    public class AbilityBerserkerBuff : LinkedCondition
    {
        private float furyMultiplier;

        public const float POWER = 0.30f;

        public AbilityBerserkerBuff(HeroUnit linkedUnit, int attributeLevel, int attributeIndex) : base(ConditionType.ABILITY_BERSERKER_BUFF, linkedUnit)
        {
            furyMultiplier = 1f + (POWER * attributeLevel * HeroManager.GetAttributeScalingPerLevel(linkedUnit.HeroType, attributeIndex));
        }

        public override float GetAttackSpeedMultiplier()
        {
            return furyMultiplier;
        }
    }
}
