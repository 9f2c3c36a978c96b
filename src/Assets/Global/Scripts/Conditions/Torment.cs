/*
 * Timed condition that raises incoming damage by a share clamped to 0..1, so the multiplier lies
 * between 1 and 2.
 */
using UnityEngine;

namespace Conditions {
public class Torment : Condition {
    public Torment( float duration, float moreDamageTaken ) : base( ConditionType.TORMENT, duration, 1, 1 ) {
        this.damageTakenMultiplier = 1f + Mathf.Clamp01( moreDamageTaken );
    }
    
    public override int BeforeDamageIsTaken( int damage, Unit affected, Unit damageOwner, Unit.DAMAGE_SOURCE_FLAG damageSourceFlag ) {
        // A moreDamageTaken of 0.3 gives 1.3, turning a hit of 10 into 13. A value of 1.5 is
        // clamped to 1, which doubles damage.
        return Mathf.CeilToInt( this.damageTakenMultiplier * damage );
    }

    public override void OnActivate(Unit affected) {
        this.SpawnEffect( "FxPrefabs/xFreyaSkillEffect", XffectManager.XffectType.FREYA_SKILL_EFFECT, affected, 0f );
    }

    public override void OnExpire(Unit affected) {
		this.ClearEffect();
    }

    private float damageTakenMultiplier;
}
}
