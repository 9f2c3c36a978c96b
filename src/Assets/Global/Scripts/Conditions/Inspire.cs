/*
 * Timed condition that reports a fixed damage-dealt multiplier, given at construction, through
 * GetDamageDealtMultiplier for as long as it lasts.
 */
using UnityEngine;

namespace Conditions {
public class Inspire : Condition {
    public Inspire(float duration, float damageDealtMultiplier) : base( ConditionType.INSPIRE, duration, 1, 1 ) {
        this.damageDealtMultiplier = damageDealtMultiplier;
    }

    public override float GetDamageDealtMultiplier() {
        return this.damageDealtMultiplier;
    }

    private float damageDealtMultiplier;
}
}
