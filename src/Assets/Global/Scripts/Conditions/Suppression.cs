/*
 * A timed condition lasting debuffDuration plus debuffBlockTime, which reports suppression only
 * while at least debuffBlockTime remains.
 */
using UnityEngine;

namespace Conditions {
public class Suppression : Condition {
    private float debuffDuration;
    private float debuffBlockTime;
    
	public Suppression(float debuffDuration, float debuffBlockTime) : base(ConditionType.SUPPRESSION, debuffDuration+debuffBlockTime, 1, 1) {
        this.debuffDuration = debuffDuration;
        this.debuffBlockTime = debuffBlockTime;
    }

    public bool IsSuppressing() {
        // With a duration of 3 and a block time of 2, this holds from 5 seconds left down to 2.
        return this.TimeLeft >= this.debuffBlockTime;
    }
    
    /// <summary>
    /// Empty, so merging a similar condition changes nothing here.
    /// </summary>
    public override void MergeWith( Condition similarCondition ) {
    }
}
}
