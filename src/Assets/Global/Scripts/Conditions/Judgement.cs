/*
 * When a unit carrying this condition dies and the casting hero is still alive, a roll against
 * probability may raise a ghost copy of the dead unit on the caster's side, with a fraction of its
 * maximum health. Merging keeps the newest caster, and a visual effect runs from activation to
 * expiry.
 */
using UnityEngine;
using System;

namespace Conditions {
public class Judgement : Condition {
    public Judgement(float duration, float probability, float health, float chanceToSurvive, HeroUnit caster) : base( ConditionType.JUDGEMENT, duration, 1, 1 ) {
        this.probability = probability;
        this.health = health;
        this.caster = caster;
        this.chanceToSurvive = chanceToSurvive;
    }

    public override void OnDeath(Unit deadUnit) {
        // Nothing is spawned once the caster is gone or dead, because the copy takes its side and
        // home from the caster.
        if( this.caster == null || this.caster.IsDead )
            return;
    
        if( this.Roll( this.probability ) ) {
		    Unit unit;
			if (deadUnit is HeroUnit) {
			 	HeroUnit heroDeadUnit = deadUnit as HeroUnit; 
			    // Hero copies get a fresh Hero record carrying the dead hero's level, skill level,
			    // rarity, max level and stars, with a disabled talent and the caster's side.
			    Hero hero = new Hero(-1, heroDeadUnit.HeroType, heroDeadUnit.Hero.Level, 0,  Talent.Create(TalentType.DISABLED,0), heroDeadUnit.Hero.Skill.Level, 0, this.caster.IsFriendly, heroDeadUnit.Hero.Rarity, 0f, heroDeadUnit.Hero.MaxLevel, false, heroDeadUnit.Hero.Stars, null);
				unit = HeroUnit.Create( heroDeadUnit.DataPosX, heroDeadUnit.DataPosY, this.caster.IsFriendly, hero);
		    } else {
				unit = Unit.Create( deadUnit.Type, deadUnit.DataPosX, deadUnit.DataPosY, deadUnit.CurrentLevels, this.caster.IsFriendly, -1 );
		    }
		    
            unit.SpawnSource = Unit.SPAWN_SOURCE.HEL;
            unit.IsGhost = true;
            // With health 0.5 and a MaxHealth of 801, the copy gets ceil(400.5) = 401 and then
            // starts at full health.
            unit.MaxHealth = Mathf.CeilToInt( this.health * unit.MaxHealth );
            
            unit.HealthNerf = this.health;
            unit.CurrentHealth = unit.MaxHealth;
            unit.myHome = this.caster.myHome;
            unit.UnitHealBehavior = Unit.UNIT_HEAL_BEHAVIOR.MODE_BLOCK_HEAL;
            unit.CopyBarrackLevel(deadUnit);

	        // The copy becomes the caster's child only when the random value is at least
	        // chanceToSurvive.
	        if( this.chanceToSurvive <= UnityEngine.Random.value ) {
		        this.caster.AddChild(unit);
		    }
            
			UnitManager.Instance.Add(unit);
        }
    }

	public override void OnActivate(Unit affected) {
		this.SpawnShurikenFx( "FxPrefabs/HelSkillEffect", affected.transform, 0f);
	}

	public override void OnExpire(Unit affected) {
		this.ClearShurikenFx();
	}

	public override void MergeWith(Condition similarCondition) {
        base.MergeWith( similarCondition );
        this.caster = (similarCondition as Judgement).caster;
   }

    private float probability;
    private float health;
    private float chanceToSurvive;
    private HeroUnit caster;
}
}
