/*
 * Positive heal over time that heals healingPerTick once per second and credits the caster through
 * Skill.OnUnitAffectedBySkill on each tick. It expires by counting ticks rather than by remaining
 * time.
 */
using UnityEngine;

namespace Conditions {
public class Regeneration : Condition {
    public Regeneration( float duration, int healingPerTick, HeroUnit caster ) : base( ConditionType.REGENERATION, duration, 1, 1 ) {
        // The tick count is Duration rounded to the nearest whole number, so 5.4 gives 5 heals one
        // second apart.
        this.ticksLeft = Mathf.RoundToInt( this.Duration );
        this.currentTickTime = Regeneration.TICK_TIME;
        this.healingPerTick = healingPerTick;
        this.IsPositive = true;
		this.caster = caster;
    }

    public override void Update(Unit affected) {
        base.Update(affected);
        
        this.currentTickTime -= Time.deltaTime;
        
        if( this.currentTickTime <= 0f ) {
            this.ticksLeft--;
            this.currentTickTime = Regeneration.TICK_TIME;
            
            affected.Heal( this.healingPerTick, 1f, true );
			Skill.OnUnitAffectedBySkill(this.caster, affected);
        }
    }

    public override bool Expired {
        get { return this.ticksLeft <= 0; }
    }
    
    public override void MergeWith(Condition similarCondition) {
        base.MergeWith( similarCondition );
        // A merge restarts the tick count from Duration and keeps the larger healing per tick, so
        // a weaker refresh never lowers the heal.
        this.ticksLeft = Mathf.RoundToInt( this.Duration );
        this.healingPerTick = Mathf.Max( this.healingPerTick, (similarCondition as Regeneration).healingPerTick );
    }

    public override void OnActivate(Unit affected) {
		this.SpawnShurikenFx( "FxPrefabs/UrdHeal3", affected.transform, -5f);
    }

    public override void OnExpire(Unit affected) {
		this.ClearShurikenFx();
    }

    private int ticksLeft;
    private const float TICK_TIME = 1f;
    private float currentTickTime;
    private int healingPerTick;
	private HeroUnit caster;
}
}
