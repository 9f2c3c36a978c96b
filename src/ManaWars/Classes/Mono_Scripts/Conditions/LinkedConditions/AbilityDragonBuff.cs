/*
 * When the affected dragon dies, may spawn a dragon egg at its position. The chance is POWER times
 * the linked attribute level and per-level scaling.
 */
using UnityEngine;

namespace LinkedConditions
{
    public class AbilityDragonBuff : LinkedCondition
    {
        private float spawnChance;

        public const float POWER = 1f;

        public AbilityDragonBuff(HeroUnit linkedUnit, int attributeLevel, int attributeIndex) : base(ConditionType.ABILITY_DRAGON_BUFF, linkedUnit)
        {
            spawnChance = POWER * attributeLevel * HeroManager.GetAttributeScalingPerLevel(linkedUnit.HeroType, attributeIndex);
        }

        public override void OnDeath(Unit affected)
        {
            // The affected unit must be a Dragon, because the cast result is dereferenced. Each
            // egg carries the index plus one, so a chain stops once the index goes above 2.
            if (Random.value <= spawnChance && (affected as Dragon).DragonEggIndex <= 2)
            {
                GameObject DragonEggObject = Resources.Load<GameObject>("Unit/DragonEgg");
                GameObject obj = GameObject.Instantiate(DragonEggObject);
                obj.transform.position = affected.position;
                DragonEggScript del = obj.GetComponent<DragonEggScript>();
                // The egg inherits side, grid position, levels, barracks level and home, at three
                // quarters of the dragon's scale; a scale of 1 becomes 0.75.
                del.Activate(affected.IsFriendly, affected.DataPosX, affected.DataPosY, affected.CurrentLevels, (affected as Dragon).Scale * .75f, affected.GetBarracksLevel(), affected.myHome,
                    ((affected as Dragon).DragonEggIndex + 1));
            }
        }
    }
}
