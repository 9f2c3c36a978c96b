/*
 * A linked buff exposing an extra block chance of 0.20 times the hero's attribute level and
 * per-level scaling, not clamped here; level 3 with scaling 0.5 gives 0.3.
 */
namespace LinkedConditions
{
    public class AbilityShieldmaidenBuff : LinkedCondition
    {
        private float extraBlockChange;

        public const float POWER = 0.20f;

        public AbilityShieldmaidenBuff(HeroUnit linkedUnit, int attributeLevel, int attributeIndex) : base(ConditionType.ABILITY_SHIELDMAIDEN_BUFF, linkedUnit)
        {
            extraBlockChange = POWER * attributeLevel * HeroManager.GetAttributeScalingPerLevel(linkedUnit.HeroType, attributeIndex);
        }

        public float GetExtraBlockChance()
        {
            return extraBlockChange;
        }
    }
}
