/*
 * Timed condition that adds no stat changes of its own. It spawns a stun effect on activation and
 * clears it on expiry.
 */
using UnityEngine;

namespace Conditions {
public class Stun : Condition {
    public Stun( float duration ) : base( ConditionType.STUN, duration, 1, 1 ) {
    }

	public override void OnActivate(Unit affected) {
        this.SpawnEffect( "FxPrefabs/xStunEffect", XffectManager.XffectType.STUN_EFFECT, affected, 0f );
	}

	public override void OnExpire(Unit affected) {
		this.ClearEffect();
	}
}
}
