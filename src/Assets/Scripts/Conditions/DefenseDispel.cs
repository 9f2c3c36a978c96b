/*
 * Scales the bearer's energy generation by the given multiplier for as long as
 * MagicManager.defendersSpellsActive stays true, and expires as soon as it turns false.
 */
using UnityEngine;

namespace Conditions
{
    //Skill: d_BubbleShield
    public class DefenseDispel : Condition
    {
        private float energyGenerationMultiplier;

        public DefenseDispel(float energyGenerationMultiplier) :
            base(ConditionType.DEFENSE_DISPEL, 0, 1) 
        {
            this.energyGenerationMultiplier = energyGenerationMultiplier;
        }

        public override float GetEnergyGenerationMultiplier()
        {
            return energyGenerationMultiplier;
        }

        public override bool Expired
        {
            get { return !MagicManager.defendersSpellsActive; }
        }
    }
}
