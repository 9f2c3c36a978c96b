using UnityEngine;

namespace Conditions {
public class Suppression : Condition {
    private float debuffDuration;
    
	public Suppression(float debuffDuration, float debuffBlockTime) : base(ConditionType.SUPPRESSION, debuffDuration+debuffBlockTime, 1, 1) {
        this.debuffDuration = debuffDuration;
    }

    public bool IsSuppressing() {
        return this.TimeLeft >= this.debuffDuration;
    }
    
    public override void MergeWith( Condition similarCondition ) {
    }
}
}
