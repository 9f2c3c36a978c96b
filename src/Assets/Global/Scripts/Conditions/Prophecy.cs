/*
 * Timed, positive attack speed multiplier.
 */
using UnityEngine;

namespace Conditions {
public class Prophecy : Condition {
    private float attackSpeedMultiplier;
    
    public Prophecy(float attackSpeedMultiplier, float duration) : base( ConditionType.PROPHECY, duration, 1, 1 ) {
        this.attackSpeedMultiplier = attackSpeedMultiplier;
        this.IsPositive = true;
    }

    public override float GetAttackSpeedMultiplier() {
        return this.attackSpeedMultiplier;
    }

    public override void MergeWith(Condition similarCondition) {
        // On merge the stronger multiplier is kept, so 1.3 and 1.5 give 1.5. It is set before
        // base.MergeWith runs.
        this.attackSpeedMultiplier = Mathf.Max( this.attackSpeedMultiplier, (similarCondition as Prophecy).attackSpeedMultiplier );
        base.MergeWith( similarCondition );
    }
}
}
