/*
 * Area dispel spell. Each effect frame it splits units inside the collider bounds into defenders
 * (the target side) and attackers (the other side). Until half a second before the duration ends,
 * it clears filtered conditions on both groups, resets defenders' healing, drains hero energy and
 * notifies bosses. The level's effect becomes the spell duration.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpellDispel : SpellItem
{
    public float durationIndex = 0.0f;
    private MagicSoundPlayer magicSoundPlayer = null;
    private bool isPlayedDispel = false;
    private float startTime;

    /// <summary>
    /// Returns the raw value; no percent conversion applies here.
    /// </summary>
    private float DurationIndex
	{
		get
		{
			return durationIndex;
		}
	}
	
	protected override void JustBeforeStart()
	{
        durationIndex = effect[currentLevel - 1];
        // Overwrites the base duration before SpellItem.Start schedules destruction, so the object
        // lives this long plus delay and afterlife.
        duration = durationIndex;

		// Measured from spell start rather than from the end of delay, so the delay counts toward
		// the cleansing window.
		startTime = Time.time;
		magicSoundPlayer = gameObject.GetComponent<MagicSoundPlayer>();
        magicSoundPlayer.TypedKey = magicType.ToString();
    }

    protected override void EffectUpdate()
    {
        List<Unit> attackers = new List<Unit>();
        List<Unit> defenders = new List<Unit>();

        Bounds spellBounds = gameObject.GetComponent<Collider2D>().bounds;

        // For a friendly target, friendly units are defenders and enemies are attackers; an enemy
        // target reverses this. Any other target leaves both lists empty.
        if (spellTarget == SpellItem.SpellTarget.friendly)
        {
            FilterTargets(spellBounds, UnitManager.Instance.GetTeamFriendly, defenders);
            FilterTargets(spellBounds, UnitManager.Instance.GetTeamNotFriendly, attackers);
        }
        else if (spellTarget == SpellItem.SpellTarget.enemy)
        {
            FilterTargets(spellBounds, UnitManager.Instance.GetTeamFriendly, attackers);
            FilterTargets(spellBounds, UnitManager.Instance.GetTeamNotFriendly, defenders);
        }

        if (isPlayedDispel == false)
        {
            magicSoundPlayer.PlayOnDispel();
            isPlayedDispel = true;
        }

        // With duration 3, this runs while no more than 2.5 s have passed since startTime.
        if (Time.fixedTime - startTime <= DurationIndex - 0.5f)
        {
            foreach (Unit item in defenders)
            {
                if (item != null)
                {
                    // Defenders pass true and attackers pass false to ClearConditionsFiltered.
                    item.ClearConditionsFiltered(true);

                    //рекаст
                    item.TimeToCallAnotherHeal = 2.0f;
                    // These are reassigned on every frame the unit stays in the area during the
                    // window.
                    item.UnitHealBehavior = Unit.UNIT_HEAL_BEHAVIOR.MODE_BREAK_HEALING;
                    
                    //изгоняем и босса из транса 
                    if (item is HeroUnit)
                    {
                        HeroUnit hero = item as HeroUnit;
                        // Task progress counts only when energy is above zero, so a drained hero
                        // is not counted again until it regains energy.
                        if (hero.CurrentEnergy > 0)
                        {
                            hero.CurrentEnergy = 0;
                            TasksManager.IncreaseProgressIfContains(TasksManager.TaskID.TASK12, 1);
                        }

                        //анимация для босса время от времени
                        if (item is BossUnit)
                        {
                            (item as BossUnit).OnTickDispel();
                        }
                    }
                }
            }

            foreach (var item in attackers)
            {
                if (item != null)
                {
                    item.ClearConditionsFiltered(false);
                }
            }
        }
    }

    /// <summary>
    /// Appends rather than replaces, so callers pass fresh lists; units outside the bounds are
    /// skipped.
    /// </summary>
    private void FilterTargets(Bounds spellBounds, List<Unit> input, List<Unit> output)
    {
        foreach (Unit item in input)
        {
            if (!spellBounds.Contains(item.position))
            {
                continue;
            }

            output.Add(item);
        }
    }
}
