/*
 * Haste spell. During the effect window it scans the target team each frame. Every unit inside the
 * collider bounds that it has not yet touched gets a Haste condition lasting the spell duration,
 * and each such unit adds task progress. targetUnits remembers who was hit, so a unit is hasted at
 * most once per cast.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpellRage : SpellItem
{
    public float effectIndex = 0;

    private float EffectIndex
    {
        get
        {
            // Config values are percentages, so 30 becomes 0.3.
            return effectIndex / 100.0f;
        }
    }
    
    bool isPlayedSound = false;

    List<Unit> targetUnits = null;

    private MagicSoundPlayer magicSoundPlayer = null;
    private bool noMore = false;

    protected override void JustBeforeStart()
    {
        targetUnits = new List<Unit>();
        effectIndex = effect[currentLevel - 1];

        magicSoundPlayer = gameObject.GetComponent<MagicSoundPlayer>();
        magicSoundPlayer.TypedKey = magicType.ToString();

        isPlayedSound = false;
    }

    private void OnDestroy()
    {
        // Stops further updates from applying haste after the list is cleared.
        noMore = true;
        targetUnits.Clear();
    }

    protected override void EffectUpdate()
    {

        if (noMore) {
            return;
        }
        
        // Runs on every effect frame, so units that walk into the area later in the window are
        // still hasted.
        if (spellTarget == SpellItem.SpellTarget.enemy)
        {
            ApplySpellToObject(UnitManager.Instance.GetTeamNotFriendly);
        }
        if (spellTarget == SpellItem.SpellTarget.friendly)
        {
            ApplySpellToObject(UnitManager.Instance.GetTeamFriendly);
        }
        if (isPlayedSound == false)
        {
            magicSoundPlayer.PlayOnRage();
            isPlayedSound = true;
        }
    }

    private void ApplySpellToObject(List<Unit> targetList)
    {
        Bounds SpellBound = gameObject.GetComponent<Collider2D>().bounds;
        foreach (Unit item in targetList)
        {
            if (!SpellBound.Contains(item.position))
            {
                continue;
            }
            if (!targetUnits.Contains(item))
            {
                targetUnits.Add(item);
                // duration is the base field value here, since this spell does not overwrite it.
                item.ApplyCondition(new Conditions.Haste(EffectIndex, duration));

                TasksManager.IncreaseProgressIfContains(TasksManager.TaskID.TASK14, 1);
            }
        }
    }
}
