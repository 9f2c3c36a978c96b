/*
 * After the affected unit, while still alive, damages a living unit, slows that target with a
 * ValkyrieEnemyDebuff lasting DURATION.
 */
namespace LinkedConditions
{
    public class AbilityValkyrieBuff : LinkedCondition
    {
        private float slowEffect;

        public const float POWER = 0.30f;
        public const float DURATION = 3.0f;

        public AbilityValkyrieBuff(HeroUnit linkedUnit, int attributeLevel, int attributeIndex) : base(ConditionType.ABILITY_VALKYRIE_BUFF, linkedUnit)
        {
            // Stored as the speed fraction left, so level 2 with scaling 0.5 gives 1 - 0.3 = 0.7.
            slowEffect = 1 - (POWER * attributeLevel * HeroManager.GetAttributeScalingPerLevel(linkedUnit.HeroType, attributeIndex));
        }

        public override void AfterDamageIsDealt(Unit affected, Unit target)
        {
            //No need for target.IsFriendly != affected.IsFriendly, target is null if target is building.
            if (target != null && target.IsAlive && affected.IsAlive)
            {
                target.ApplyCondition(new Conditions.ValkyrieEnemyDebuff(slowEffect, DURATION));
            }
        }
    }
}
