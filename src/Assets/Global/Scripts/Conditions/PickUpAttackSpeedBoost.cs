/*
 * Timed, positive attack speed boost that allows up to maxStacks stacks (10 by default) and shows
 * an aura effect when it activates.
 */
using UnityEngine;

namespace Conditions {
public class PickUpAttackSpeedBoost : Condition {
    private float multiplier;
    
    public PickUpAttackSpeedBoost(float multiplier, float duration, int maxStacks=10) : base(ConditionType.PICKUP_BONUS_ATTACK_SPEED, duration, 1, 1) {
        this.multiplier = multiplier;
        this.IsPositive = true;
        this.MaxStacks = maxStacks;
    }

    public override void MergeWith(Condition similarCondition) {
        base.MergeWith(similarCondition);
        // Stacking adds the bonus above 1, so 1.25 merged with 1.25 gives 1.5. A multiplier below
        // 1 would lower the result.
        this.multiplier += (similarCondition as PickUpAttackSpeedBoost).multiplier - 1;
    }

    public override float GetAttackSpeedMultiplier() {
        return this.multiplier;
    }

    public override void OnActivate(Unit affected) {
        this.SpawnShurikenFx( "FX/Aura/AuraRage", affected.transform, 25f);
    }

    public override void OnExpire(Unit affected) {
    }
}
}
