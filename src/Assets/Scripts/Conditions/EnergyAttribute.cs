/*
 * Two energy-generation modifiers: EnergyAttribute is a permanent, undispellable boost, and
 * EnergyPain is a timed reduction.
 */
using UnityEngine;

namespace Conditions
{
    //Skill: Runa Tier 2B
    public class EnergyAttribute : Condition
    {
        private float energyGenerationMultiplier;

        public EnergyAttribute(float increasedEnergyGeneration)
            : base(ConditionType.ENERGY_ATTRIBUTE, 0, 1)
        {
            IsPositive = true;
            CannotBeDispelled = true;

            // The bonus is stored as a multiplier, so 0.25 extra generation becomes 1.25.
            energyGenerationMultiplier = 1f + increasedEnergyGeneration;
        }

        public override bool Expired
        {
            get { return false; }
        }

        public override float GetEnergyGenerationMultiplier()
        {
            return energyGenerationMultiplier;
        }
    }

    public class EnergyPain : Condition
    {
        private float energyGenerationMultiplier;

        public EnergyPain(float reducedEnergyGeneration, float duration)
            : base(ConditionType.ENERGY_PAIN, duration, 1)
        {
            // The value is clamped to the range 0 to 1, so a reduction above 100% stops generation
            // instead of going negative: 0.3 gives 0.7, and 1.5 gives 0.
            energyGenerationMultiplier = Mathf.Clamp01( 1f - reducedEnergyGeneration);
        }

        public override float GetEnergyGenerationMultiplier()
        {
            return energyGenerationMultiplier;
        }
    }
}
