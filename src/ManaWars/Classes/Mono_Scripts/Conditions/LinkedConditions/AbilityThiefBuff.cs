/*
 * Cuts incoming damage for one second after the affected unit damages a resource generator or
 * storage building. AfterDamageIsDealt opens the window, Update counts it down by frame time, and
 * BeforeDamageIsTaken applies the multiplier only while the window is open.
 */
using UnityEngine;

namespace LinkedConditions
{
    public class AbilityThiefBuff : LinkedCondition
    {
        private float damageTakenMultiplier;
        private float hitTimer = 0f;

        public const float POWER = 0.75f;

        public AbilityThiefBuff(HeroUnit linkedUnit, int attributeLevel, int attributeIndex) : base(ConditionType.ABILITY_THIEF_BUFF, linkedUnit)
        {
            // Level 1 with scaling 0.4 gives 1 - 0.3 = 0.7.
            damageTakenMultiplier = 1f - (POWER * attributeLevel * HeroManager.GetAttributeScalingPerLevel(linkedUnit.HeroType, attributeIndex));
        }

        public override int BeforeDamageIsTaken(int damage, Unit affected, Unit damageOwner, Unit.DAMAGE_SOURCE_FLAG damageSourceFlag)
        {
            // Rounds up, so 10 damage becomes 7 but 1 damage stays 1.
            if (hitTimer > 0)
                return Mathf.CeilToInt(damage * damageTakenMultiplier);
            return damage;
        }

        public override void Update(Unit affected)
        {
            base.Update(affected);
            hitTimer -= Time.deltaTime;
        }

        public override void AfterDamageIsDealt(Unit affected, Building target)
        {
            if (target != null) //Go check AbilityDestroyerBuff for Ability Destroyer, used to check (affected.IsFriendly != target.IsFriendly), but in ManaWars you can hit own buildings with your spells.
            {
                if
                (
                    target.Type == Building.BUILDING_TYPE.PRIMARY_RESOURCE_GENERATOR ||
                    target.Type == Building.BUILDING_TYPE.SECONDARY_RESOURCE_GENERATOR ||
                    target.Type == Building.BUILDING_TYPE.PRIMARY_RESOURCE_STORAGE ||
                    target.Type == Building.BUILDING_TYPE.SECONDARY_RESOURCE_STORAGE
                )
                {
                    // Each qualifying hit resets the window to a full second rather than extending
                    // it.
                    this.hitTimer = 1f;
                }
            }
        }
    }
}
