/*
 * Freeze spell. It slows every non-friendly unit inside the collider bounds and attaches an ice
 * object to it. On the first effect frame outside Defence gameplay it also ices towers and freezes
 * moats in the area. OnDestroy restores speed, removes the ice and unfreezes the moats. The
 * level's effect sets the duration, and a task counter advances once when both units and a tower
 * or moat are caught.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpellSpeed : SpellItem
{
    /// <summary>
    /// Speed multiplier applied to caught units: 0.5 halves movement speed, and OnDestroy sets it
    /// back to 1.0.
    /// </summary>
    public  float slowIndex = 0.5f;
    public float durationIndex = 0.0f;
    private List<Unit> targetUnits = null;
    /// <summary>
    /// Cleared once the task is counted, so it counts only once per cast.
    /// </summary>
    bool checkForTask = true;
	private MagicSoundPlayer magicSoundPlayer = null;
    private List<TowerBuilding> targetTowers = null;
    private List<Moat> targetMoats = null;
    private GameObject srcPrefab;
    private GameObject srcPrefabTower;

    private bool noMore = false;

    private float DurationIndex
    {
        get
        {
            return durationIndex;
        }
    }

    /// <summary>
    /// Cleared at the end of the first EffectUpdate, after ApplySpellToObject has read it, so
    /// towers and moats are checked once.
    /// </summary>
    private bool firstUpdate = true;

    protected override void JustBeforeStart()
    {
        srcPrefab = Resources.Load("Prefabs/Ice") as GameObject;
        srcPrefabTower = Resources.Load("Prefabs/IceTower") as GameObject;
        targetUnits = new List<Unit>();
        targetTowers = new List<TowerBuilding>();
        targetMoats = new List<Moat>();
        durationIndex = effect[currentLevel - 1];
        // Overwrites duration before SpellItem.Start schedules destruction, so both the freeze
        // time and the object lifetime follow the level.
        duration = durationIndex;

        magicSoundPlayer = gameObject.GetComponent<MagicSoundPlayer>();
        magicSoundPlayer.TypedKey = magicType.ToString();

        TasksManager.ZeroProgressIfContains(TasksManager.TaskID.TASK108, 0);
    }

    private void OnDestroy()
    {
        noMore = true;
        // Moats are listed only after TryFreeze, so each one gets a matching TryUnfreeze.
        foreach (Moat item in targetMoats)
        {
            item.TryUnfreeze();
        }
        for (int i = 0; i < targetUnits.Count; i++)
        {
            if (targetUnits[i] != null)
            {
                targetUnits[i].SetMovementSpeedMultiplier(1.0f);
                targetUnits[i].RemoveIce();
            }
        }
        for (int i = 0; i < targetTowers.Count; i++)
        {
            if (targetTowers[i] != null)
            {
                targetTowers[i].RemoveIce();
            }
        }
    }

    protected override void EffectUpdate()
    {
        if (noMore)
        {
            return;
        }
        
        if (firstUpdate)
        {
            magicSoundPlayer.PlayOnFreeze();
			// Particle lifetime is set to the freeze duration; clonedEffect must contain these
			// child paths.
			clonedEffect.transform.Find("wave/param_ice").GetComponent<ParticleSystem>().startLifetime = duration;
			clonedEffect.transform.Find("ground").GetComponent<ParticleSystem>().startLifetime = duration;
        }
        ApplySpellToObject();
        if (checkForTask && targetUnits.Count > 0)
        {
            if (targetTowers.Count > 0 || targetMoats.Count > 0)
            {
                TasksManager.IncreaseProgressIfContains(TasksManager.TaskID.TASK15, 1);
                checkForTask = false;
            }
        }
        firstUpdate = false;
    }

    private void ApplySpellToObject()
    {
        Bounds SpellBound = gameObject.GetComponent<Collider2D>().bounds;

        // Only the non-friendly team is checked; spellTarget is not read here.
        foreach (Unit item in UnitManager.Instance.GetTeamNotFriendly)
        {
            if (!SpellBound.Contains(item.position))
            {
                continue;
            }

            // The list keeps a unit from being slowed and iced twice, while units entering later
            // in the window are still caught.
            if (!targetUnits.Contains(item))
            {
                targetUnits.Add(item);
                item.SetMovementSpeedMultiplier(slowIndex);
                GameObject iceObject = Instantiate(srcPrefab) as GameObject;
                item.AddIce(iceObject);
            }
        }

        // Buildings are checked only on the first frame, and not at all in Defence gameplay.
        if (firstUpdate && Main.gameplayType != GameplayType.Defence)
        {
            foreach (TowerBuilding item in TowerManager.Towers)
            {
                // Towers are tested by the position of their building prefab object.
                if (SpellBound.Contains(item.GetBuildingPrefab.GetThePrefabItself.transform.position))
                {
                    targetTowers.Add(item);
                    GameObject towerFrost = Instantiate(srcPrefabTower) as GameObject;
                    item.AddIce(towerFrost);
                }
            }

            Dictionary<int, Building> moat =  Map.FindAllBuildingsByType(Building.BUILDING_TYPE.MOAT);
            foreach (KeyValuePair<int, Building> item in moat)
            {
                if (SpellBound.Contains(item.Value.GetBuildingPrefab.GetThePrefabItself.transform.position))
                {
                    // The cast assumes each building returned for MOAT is a Moat.
                    Moat moatItem = item.Value as Moat;
                    moatItem.TryFreeze();
                    targetMoats.Add(moatItem);
                }
            }
        }
    }
}
