/*
 * Makes a unit take no damage by turning every incoming hit into 0. The parameterless form never
 * expires, while the timed form expires once its remaining time reaches zero.
 */
using UnityEngine;

namespace Conditions {
public class Immortality : Condition {
    private bool canExpire = true;

    public Immortality() : base( ConditionType.IMMORTALITY, 0, 1, 1 ) {
        this.canExpire = false;
    }        
        
    public Immortality(float duration) : base( ConditionType.IMMORTALITY, duration, 1, 1 ) {
        this.canExpire = true;
    }

    public override bool Expired {
        get { return this.canExpire && this.TimeLeft <= 0f; }
    }
    
    public override int BeforeDamageIsTaken(int damage, Unit affected, Unit damageOwner, Unit.DAMAGE_SOURCE_FLAG damageSourceFlag) {
        return 0;
    }
}
}
