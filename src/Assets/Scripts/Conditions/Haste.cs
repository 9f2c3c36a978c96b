/*
 * A timed buff that applies a single multiplier to both attack and movement speed and shows an
 * aura effect from activation until expiry. Merging keeps the larger multiplier.
 */
using UnityEngine;

namespace Conditions
{
    /// <summary>
    /// Skill: Ornulf tier 2 "Even the turtle must move eventually."
    /// </summary>
    public class Haste : Condition
    {
        float multiplier;
        public Haste(float multiplier, float duration) :
            base(ConditionType.HASTE, duration, 1) 
        {
            this.multiplier = multiplier;
            IsPositive = true;
        }

        public override void MergeWith(Condition similarCondition)
        {
            base.MergeWith(similarCondition);
            multiplier = Mathf.Max(multiplier, (similarCondition as Haste).multiplier);
        }

        public override float GetAttackSpeedMultiplier()
        {
            return multiplier;
        }

        public override float GetMovementSpeedMultiplier()
        {
            return multiplier;
        }

        public override void OnActivate(Unit affected)
        {
            // The aura is spawned on the unit's transform and removed in OnExpire.
            SpawnShurikenFx("FX/Aura/AuraRage", affected.transform, 25);
        }

        public override void OnExpire(Unit affected)
        {
            ClearShurikenFx();
        }
    }
}
