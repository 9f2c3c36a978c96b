/*
 * A unit that heals units on its own side and attacks the other side, choosing between the two by
 * comparing the target's side with its own. Damage dealt to an ally is turned into a negative
 * amount, scaled by the healing multiplier and any witch buff. Update ends a healing job once the
 * ally is at full health or dead, and FindNewPath uses the friendlyHealerJob flag so that only one
 * path to the ally is requested per job. RefreshAttackSpeed derives the cooldown from healing
 * speed instead of attack speed when healer stats are in use.
 */
using UnityEngine;
using System.Collections.Generic;

public class Witch : Unit
{
	public const float HEALING_POWER = 1.25f;
	public const float HEALING_SPEED = 0.50f;

    public Witch(int dataPosX, int dataPosY, bool friendly, int[] levels) : base(UnitType.WITCH, levels, dataPosX, dataPosY, friendly)
	{
		UnitManager.Instance.SetAnyHealerToLogic(friendly);
        LinkedConditions.LinkedCondition.LinkingViaUnit(this, HeroType.MYSTIC, 0, (parameters) => { return new LinkedConditions.AbilityWitchBuff(parameters[0] as HeroUnit, (int)parameters[1], (int)parameters[2]); } );
    }

	protected override void BeginAttack()
	{
		ATarget target;
		if (Target == null)
			target = new TargetBuilding (TargetBuilding);
		else
			target = new TargetUnit (Target);

		// A same-side target means this attack is a heal, so the heal sound plays instead of the
		// attack sound.
		if (isFriendly == target.IsFriendly)
			unitSoundPlayer.PlayOnHealPerform ();
		else
			unitSoundPlayer.PlayOnAttackPerform ();
	}

	public override int ProcessDamageDealtToUnit(int inputDamage, Unit targetUnit, DAMAGE_SOURCE_FLAG damageSourceFlag)
	{
		if (targetUnit.IsFriendly == IsFriendly)
		{
			if (Type == UnitType.WITCH)
				inputDamage = -UnitConfig.Get(UnitType.WITCH).ApplyHealingMultiplier(inputDamage, currentLevels);

			if (conditions.ContainsKey(ConditionType.ABILITY_WITCH_BUFF))
				inputDamage = Mathf.CeilToInt(inputDamage * (conditions[ConditionType.ABILITY_WITCH_BUFF] as LinkedConditions.AbilityWitchBuff).GetHealingMultiplier());

			return inputDamage;
		}
		else
		{
			return inputDamage;
		}
	}

	public override void FindNewPath()
	{
		// The flag is set right after pathing, so later calls during the same job skip
		// FindPathToTarget until Update clears it.
		if (Target != null && Target.IsFriendly == IsFriendly && !friendlyHealerJob)
		{
			FindPathToTarget();
			friendlyHealerJob = true;
		}
		base.FindNewPath ();
	}

	public override void Update()
	{
		base.Update();
		if (Target != null && Target.IsFriendly == IsFriendly)
		{
			// A full-health ally releases the witch unless it is in block-heal mode, while a dead
			// ally always releases her.
			if ((UnitHealBehavior == UNIT_HEAL_BEHAVIOR.MODE_HEALING && Target.CurrentHealth == Target.MaxHealth && Target.UnitHealBehavior != UNIT_HEAL_BEHAVIOR.MODE_BLOCK_HEAL) || Target.IsDead)
			{
				Target.UnitHealBehavior = UNIT_HEAL_BEHAVIOR.NONE;
				UnitHealBehavior = UNIT_HEAL_BEHAVIOR.MODE_HEALER_REST;
				friendlyHealerJob = false;
				ResetAllTargets();
			}
			else if (UnitHealBehavior == Unit.UNIT_HEAL_BEHAVIOR.MODE_HEALING && Target.UnitHealBehavior == UNIT_HEAL_BEHAVIOR.MODE_BREAK_HEALING)
			{
				ResetAllTargets();
			}
		}
	}

	/// <summary>
	/// Left empty so that a witch never calls for another healer.
	/// </summary>
	protected override void CheckIfCanCallForHealer(){}

	protected override void DoMovementAndDamage()
	{
		if (Target != null && Target.IsDead)
		{
			UnitHealBehavior = UNIT_HEAL_BEHAVIOR.MODE_HEALER_REST;
		}
		base.DoMovementAndDamage();
	}

	protected override void RefreshAttackSpeed()
	{
		UpdateTerrainSpeedModificator ();
		UnitConfig unitConfig = UnitConfig.Get (Type);
		float mult = 1.0f;
		conditions.ForEach(
			(KeyValuePair<ConditionType, Condition> c) => {
				mult *= c.Value.GetAttackSpeedMultiplier();
			}
		);
		if (useHealerStats) {
			// With a final speed of 2 and a combined multiplier of 0.5 the cooldown is 1 / (2 ×
			// 0.5) = 1 second.
			attackCooldown = 1.0f / (unitConfig.GetFinalHealingSpeed (currentLevels) * mult );
		} else
			attackCooldown = 1.0f / (unitConfig.GetFinalAtkSpeed (currentLevels) * mult );
		
		// Passing the new cooldown on keeps the attack animation in step with the attack rate.
		unitsAnimation.SetAttackDelay (attackCooldown);
	}
}
