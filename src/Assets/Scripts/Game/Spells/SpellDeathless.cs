/*
 * Makes units invulnerable for the spell's lifetime. On the first effect frame it picks up to
 * countUnits units of the target team inside the collider bounds, highest Type first, marks them
 * invulnerable and attaches a guardian aura to each. OnDestroy undoes both. targetUnits and
 * auraList are created in JustBeforeStart and shared by the update and the cleanup.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SpellDeathless : SpellItem
{
    /// <summary>
    /// Cap on units protected per cast, read from the level's effect; a value of 0 or less means no
    /// cap.
    /// </summary>
    public int countUnits = 0;
    private bool openEffect = false;
    bool isPlayedSound = false;

    private List<Unit> targetUnits = null;

    private List<GameObject> auraList = null;
    private bool noMore = false;

    private MagicSoundPlayer magicSoundPlayer = null;

    protected override void JustBeforeStart()
    {
        targetUnits = new List<Unit>();
        auraList = new List<GameObject>();
        // The cast truncates, so 2.9 becomes 2.
        countUnits = (int)effect[currentLevel - 1];

        magicSoundPlayer = gameObject.GetComponent<MagicSoundPlayer>();
        magicSoundPlayer.TypedKey = magicType.ToString();

        isPlayedSound = false;
    }

    private void OnDestroy()
    {
        // Blocks any later EffectUpdate from applying the spell again after the lists are cleared.
        noMore = true;
        for (int i = 0; i < targetUnits.Count; i++)
        {
            if (targetUnits[i] != null)
            {
                // Null checks skip units destroyed before the spell ends.
                targetUnits[i].IsInvunerable = false;
            }
        }
        for (int i = 0; i < auraList.Count; i++)
        {
            if (auraList[i] != null)
            {
                Destroy(auraList[i]);
            }
        }
        auraList.Clear();
        targetUnits.Clear();
    }

    protected override void EffectUpdate()
    {
        if (noMore) {
            return;
        }
        
        // openEffect makes the selection run once, so units entering the area later are not
        // protected.
        if (!openEffect)
        {
            if (spellTarget == SpellItem.SpellTarget.enemy)
            {
                ApplySpellToObject(UnitManager.Instance.GetTeamNotFriendly);
            }
            if (spellTarget == SpellItem.SpellTarget.friendly)
            {
                ApplySpellToObject(UnitManager.Instance.GetTeamFriendly);
            }
        }
        if (isPlayedSound == false)
        {
            magicSoundPlayer.PlayOnGuard();
            isPlayedSound = true;
        }
    }

    private void ApplySpellToObject(List<Unit> targetList)
    {
        int count = 0;
        GameObject GuardianAura = Resources.Load<GameObject>("FX/Aura/AuraGuardian");

        // Descending Type order decides who is protected first when the cap is reached.
        var ordered = from u in targetList orderby u.Type descending select u;
        Bounds SpellBound = gameObject.GetComponent<Collider2D>().bounds;
        foreach (var item in ordered)
        {
            if (!SpellBound.Contains(item.position))
            {
                continue;
            }

            if (!targetUnits.Contains(item) && item != null)
            {
                count++;
                targetUnits.Add(item);
                item.IsInvunerable = true;
                
                GameObject auraObject = Instantiate(GuardianAura, item.position, Quaternion.identity) as GameObject;
                auraObject.transform.parent = item.transform;
                // Keeps the aura's local x and y but forces its local z to 25 under the unit.
                auraObject.transform.localPosition = new Vector3(auraObject.transform.localPosition.x, auraObject.transform.localPosition.y, 25);
                auraList.Add(auraObject);
            }
            // count includes only newly added units. With countUnits 2 and three fresh units in
            // bounds, the first two are protected and the loop stops.
            if (countUnits > 0)
            {
                if (count >= countUnits)
                {
                    break;
                }
            }
        }
        openEffect = true;
    }
}
