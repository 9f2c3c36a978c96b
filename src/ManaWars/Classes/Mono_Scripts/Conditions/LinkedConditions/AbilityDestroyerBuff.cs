/*
 * Gives a movement speed multiplier only for a short window after OnRequiredBuildingDestroyed; the
 * strength is fixed at construction from the linked hero's attribute.
 */
namespace LinkedConditions
{
    public class AbilityDestroyerBuff : LinkedCondition
    {
        private float moveBonus;
        /// <summary>
        /// Starts at 0, so there is no bonus until the first trigger; Update keeps subtracting
        /// frame time below zero.
        /// </summary>
        private float timer = 0;

        public const float POWER = 1f;
        public const float DURATION = 3;

        public AbilityDestroyerBuff(HeroUnit linkedUnit, int attributeLevel, int attributeIndex) : base(ConditionType.ABILITY_DESTROYER_BUFF, linkedUnit)
        {
            moveBonus = 1f + (POWER * attributeLevel * HeroManager.GetAttributeScalingPerLevel(linkedUnit.HeroType, attributeIndex));
        }

        public override float GetMovementSpeedMultiplier()
        {
            if(timer > 0f)
                return moveBonus;
            return 1f;
        }

        public void OnRequiredBuildingDestroyed()
        {
            // Resets the timer to 3 rather than adding to it, so repeated triggers do not stack
            // time.
            timer = DURATION;
        }

        public override void Update(Unit affected)
        {
            base.Update(affected);
            timer -= UnityEngine.Time.deltaTime;
        }
    }
}
