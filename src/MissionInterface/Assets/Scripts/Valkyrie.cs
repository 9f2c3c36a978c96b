/*
 * A Valkyrie unit. In campaign play it gives every non-Valkyrie unit on its own team a Bravery
 * speed condition about every 0.9 seconds. Before each basic projectile it gives Euphory to units
 * in its buff radius. The constructor links a Mystic hero ability buff to it.
 */
using UnityEngine;
using System.Collections.Generic;

public class Valkyrie : Unit
{
	public const float MOVEMENT_SPEED_MULTIPLIER = 1.15f;
	public const float BUFF_RADIUS_IN_TILES = 6.0f;
	public const float BUFF_DURATION = 3.0f;
	private float braveryTimer;
	private float buffRadius;

    public Valkyrie(int dataPosX, int dataPosY, bool friendly, int[] levels) : base(UnitType.VALKYRIE, levels, dataPosX, dataPosY, friendly)
	{
		// The tile radius is converted once here and reused for every projectile.
		buffRadius = Skill.RadiusInTiles(BUFF_RADIUS_IN_TILES);
        LinkedConditions.LinkedCondition.LinkingViaUnit(this, HeroType.MYSTIC, 0, (parameters) => { return new LinkedConditions.AbilityValkyrieBuff(parameters[0] as HeroUnit, (int)parameters[1], (int)parameters[2]); } );
    }

    public override void Update()
	{
		if (Main.gameplayType == GameplayType.Campaign)
		{
			braveryTimer -= Time.deltaTime;
			// The timer starts at zero, so the first pulse comes on the first campaign Update.
			if (braveryTimer < 0.0f)
			{
				braveryTimer = 0.9f;

				List<Unit> listToAppy;
				if (isFriendly)
					listToAppy = UnitManager.Instance.GetTeamFriendly;
				else
					listToAppy = UnitManager.Instance.GetTeamNotFriendly;

				foreach (Unit unit in listToAppy)
				{
					if (unit.Type != UnitType.VALKYRIE)
						unit.ApplyCondition(new Conditions.Bravery(MOVEMENT_SPEED_MULTIPLIER, 1.0f));
				}
			}
		}
		base.Update ();
	}

	protected override void BeforeSpawningBasicProjectile()
	{
		List<Unit> unitsInRadius = Skill.GetUnitsInRadius(unityPosition, isFriendly, buffRadius);

		// Progress counts only for a friendly Valkyrie with at least one unit in range, and it
		// counts once per projectile regardless of how many units are in range.
		if (IsFriendly && unitsInRadius.Count > 0) {
			TasksManager.IncreaseProgressIfContains(TasksManager.TaskID.TASK7, 1, 0, false, null, true);
		}

		foreach (Unit unitInRadius in unitsInRadius)
		{
			unitInRadius.ApplyCondition(new Conditions.Euphory(BUFF_DURATION));
		}
	}
}
