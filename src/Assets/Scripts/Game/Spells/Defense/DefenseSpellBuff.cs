/*
 * Base for defender spells that act on a whole team at intervals. Update counts timer down, then
 * picks the friendly or opposing team from isPositive and the gameplay type. It calls the subclass
 * OnApply on every unit of that team and rearms the timer by spellDelay. Subclasses set the
 * strength, period and direction in Awake.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class DefenseSpellBuff : MonoBehaviour
{
    /// <summary>
    /// Starts at 0 unless a subclass sets it, so by default the first application happens on the
    /// first active frame.
    /// </summary>
    protected float timer;

    protected abstract void OnApply(Unit item);

    protected float spellDelay = 5.0f;
    protected float effect = 1.0f;
    protected float secondaryEffect = 1.0f;
    protected bool isPositive = true;

    private void Update()
    {
        if (UnitManager.Instance.finishBattle || !MagicManager.defendersSpellsActive)
        {
            return;
        }

        timer -= Time.deltaTime;
        if (timer < 0.0f)
        {
            List<Unit> affectedTeam = null;
            if (isPositive)
            {
                // Positive spells help the friendly team in Defence gameplay and the non-friendly
                // team otherwise; negative spells pick the opposite team.
                affectedTeam = (Main.gameplayType == GameplayType.Defence) ? UnitManager.Instance.GetTeamFriendly : UnitManager.Instance.GetTeamNotFriendly;
            }
            else
            {
                affectedTeam = (Main.gameplayType == GameplayType.Defence) ? UnitManager.Instance.GetTeamNotFriendly : UnitManager.Instance.GetTeamFriendly;
            }

            if (affectedTeam != null)
            {
                foreach (Unit item in affectedTeam)
                {
                    OnApply(item);
                }
            }

            // Adding keeps the period steady despite frame overshoot.
            timer += spellDelay;
        }
    }
}
