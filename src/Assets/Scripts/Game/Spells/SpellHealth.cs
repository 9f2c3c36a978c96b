/*
 * Runs an area spell that, every half second, heals or damages the units of one team standing
 * inside its collider. JustBeforeStart reads the per-level values and the sound player, which
 * EffectUpdate then uses on each tick. The sign of the level values decides healing versus damage,
 * and alreadyHealedUnits lets each unit add task progress at most once.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpellHealth : SpellItem
{
    /// <summary>
    /// When above zero, caps how many units inside the area are affected per tick; zero or less
    /// means no cap.
    /// </summary>
    public int countUnits = 0;
	private MagicSoundPlayer magicSoundPlayer = null;

    List<Unit> alreadyHealedUnits = new List<Unit>();
    private float damagePercent = 0.0f;
    private int damagePoint = 0;

    float currentTime = 0.0f;
    float tickTimer = 0.0f;
    bool isPlayedHealth = false;
    
    protected override void JustBeforeStart()
    {
        // Level values are one-based, so currentLevel must be at least 1; an effect of 10 gives
        // 0.1 of max health.
        damagePercent = effect[currentLevel - 1] / 100.0f;
        damagePoint = (int)secondaryEffect[currentLevel - 1];

        tickTimer = 0.5f;
        currentTime = Time.deltaTime;
		
		magicSoundPlayer = gameObject.GetComponent<MagicSoundPlayer>();
        magicSoundPlayer.TypedKey = magicType.ToString();
    }

    protected override void EffectUpdate()
    {
        int count = 0;
        currentTime += Time.deltaTime;
        if (currentTime >= tickTimer)
        {
            // Subtracting rather than resetting keeps the leftover time, and at most one tick runs
            // per frame.
            currentTime -= tickTimer;
            List<Unit> affectedTeam = null;
            if (spellTarget == SpellItem.SpellTarget.enemy)
            {
                affectedTeam = UnitManager.Instance.GetTeamNotFriendly;
            }
            if (spellTarget == SpellItem.SpellTarget.friendly)
            {
                affectedTeam = UnitManager.Instance.GetTeamFriendly;
            }
            if (affectedTeam != null)
            {
                // The ballista sound repeats on every tick, while the healing sound plays only
                // once.
                if (magicType == MagicManager.MAGIC_TYPE.BALLISTA)
                {
                    magicSoundPlayer.PlayOnBalista();
                }
                else if (isPlayedHealth == false)
                {
                    magicSoundPlayer.PlayOnHealing();
                    isPlayedHealth = true;
                }

                Bounds SpellBound = gameObject.GetComponent<Collider2D>().bounds;
                foreach (Unit item in affectedTeam)
                {                
                    if (SpellBound.Contains(item.position))
                    {
                        count++;

                        // Negated so that a positive result means damage: max health 200, 0.1 and
                        // 5 give ceil(25) = 25, negated to -25, which heals 25; negative level
                        // values give a positive result that goes to HitBySpell.
                        int healingOrDamagePoints = -Mathf.CeilToInt((item.MaxHealth) * damagePercent + damagePoint);

                        if (healingOrDamagePoints > 0)
                        {
                            // Progress counts only for a unit first met while below full health.
                            if (!alreadyHealedUnits.Contains(item) && item.CurrentHealth != item.MaxHealth)
                            {
                                TasksManager.IncreaseProgressIfContains(TasksManager.TaskID.TASK63, 1);
                                alreadyHealedUnits.Add(item);
                            }
                            item.HitBySpell(healingOrDamagePoints);
                        }
                        else
                        {
                            if (!alreadyHealedUnits.Contains(item) && item.CurrentHealth != item.MaxHealth)
                            {
                                TasksManager.IncreaseProgressIfContains(TasksManager.TaskID.TASK10, 1);
                                alreadyHealedUnits.Add(item);
                                item.Heal(-healingOrDamagePoints, 1.0f, true);
                            }
                            else
                            {
                                item.Heal(-healingOrDamagePoints, 1.0f, true);
                            }
                        }
                    }
                    // Checked after every unit, inside the area or not, so the loop stops as soon
                    // as the cap is reached.
                    if (countUnits > 0)
                    {
                        if (count >= countUnits)
                        {
                            break;
                        }
                    }
                }
            }
        }
    }
}
