/*
 * Training building that holds a mercenary hero in the first slot of myUnits, set or cleared
 * through AssingMercenary, while AssignHero ignores ids. Assigning with animation hides the hero
 * and sets a flag that Update acts on once no window is open and the tutorial allows it. The spawn
 * effect then reveals the hero after a delay. A tooltip with the remaining training time is polled
 * through the AutoUpdateByDelegate registered in Initialize. A marker is created lazily on upgrade
 * or through CheckTooltip and follows the building when it moves.
 */
using UnityEngine;

public class TrainingCamp : BuildingWithHero
{
    private Hero prevMerc = null;
    private bool createSpawnEffect = false;
    private ulong spawnDelayID = 0;
    private bool needRefreshToolTip = false;
    private TrainingHallMarkerScript marker = null;

    public TrainingCamp() : base(3, 3, -1, -1)
    {
    }

    public TrainingCamp(int x, int y, int level) : base(x, y, 3, 3, -1, -1, level, -1)
    {
    }

    protected override void Initialize()
    {
        buildingConfig = BuildingConfig.Load(BUILDING_TYPE.TRAINING_CAMP);
        base.Initialize();
        AutoUpdateByDelegate.Create(UpdateToolTip, 1);

        // The camp shows no range oval, so its object is destroyed and the field is nulled.
        GameObject.Destroy(rangeOval.gameObject);
        rangeOval = null;
    }

    protected override void OnUpgrade()
    {
        base.OnUpgrade();
        ElementManager.Get<TrainingDetailsWindow>("WindowType." + WindowType.TRAINING_DETAILS).UpdateButtons();
        // needRefreshToolTip is true only for this one UpdateToolTip call, so only an upgrade
        // passes a forced refresh to ShowToolTip.
        needRefreshToolTip = true;
        UpdateToolTip();        
        needRefreshToolTip = false;
        RefreshMarker();
    }

    public void PlayTrainingDoneFx()
    {

    }

    /// <summary>
    /// Returns false without touching the tooltip while there is no prefab. Once the camp is built,
    /// it shows the remaining training time while training runs and the marker is missing or
    /// inactive (a total of 60 with a current time of 45 shows 15), and hides the tooltip
    /// otherwise. During construction the tooltip is left as it is.
    /// </summary>
    bool UpdateToolTip()
    {
        if (buildingPrefab == null)
        {
            return false;
        }
        if (!isUnderConstruction)
        {
            if (((marker == null) || marker.Active == false) && TrainingManager.Instance.IsTraining)
            {
                buildingPrefab.ShowToolTip(null, TrainingManager.Instance.TotalTrainingTime - TrainingManager.Instance.CurrTrainingTime, needRefreshToolTip);
            }
            else
            {
                buildingPrefab.HideToolTip();
            }
        }
        return true;
    }

    public override void AssignHero(int id)
    {
        //do nothing intentionaly
    }

    public void AssingMercenary(Hero merc, bool allowAnimation = true)
    {
        // Cancelling first stops a pending spawn delay from an earlier assignment from moving or
        // revealing that hero after the switch.
        DelayDelegate.Cancel(spawnDelayID);
        createSpawnEffect = false;
        if (prevMerc != null)
        {
            prevMerc.Skill.OnUnsetOnPlatform();
            prevMerc = null;
        }
        if (merc == null)
        {
            HeroUnset();        
        }
        else
        {
            HeroSet(merc);
            // Runs after HeroSet and reads the hero unit from the first slot of myUnits.
            merc.Skill.OnSetOnPlatform(myUnits[0] as HeroUnit);
            createSpawnEffect = allowAnimation;
            prevMerc = merc;
            // The hero stays hidden until the delayed step in CreateSpawnEffect reactivates it.
            if (createSpawnEffect && myUnits.Count > 0)
            {
                myUnits[0].gameObject.SetActive(false);
            }            
        }
    }

    /// <summary>
    /// Does nothing when there is no unit. Otherwise it shows the spawn effect for five seconds,
    /// plays the sound and, after 1.5 seconds, moves the hero's data position to the camp's
    /// SavedPosition and shows the unit again. Clearing createSpawnEffect keeps Update from running
    /// it twice.
    /// </summary>
    void CreateSpawnEffect()
    {
        if (myUnits.Count == 0)
        {
            return;
        }
        GameObject go = GameObject.Instantiate(ResourceManager.GetResource("FX/ArenaSpawn")) as GameObject;
        Vector3 pos = GetBuildingPrefab.prefabGameObject.transform.position;
        go.transform.position = new Vector3(pos.x, pos.y, -1.5f);
        go.transform.parent = GetBuildingPrefab.prefabGameObject.transform;
        GameObject.Destroy(go, 5.0f);
        HeroUnit heroTmp = GetUnitsList[0] as HeroUnit;
        heroTmp.SpawnFX = HeroUnit.SpawnFxState.SPAWN;

        // Move unit to platform.
        spawnDelayID = DelayDelegate.Add(1.5f, () =>
        {
            heroTmp.DataPosX = (int)SavedPosition.x;
            heroTmp.DataPosY = (int)SavedPosition.y;
            if(myUnits.Count > 0)
            {
                myUnits[0].gameObject.SetActive(true);
            }
        });

        SoundManager.PlaySound(SoundName.HERO_PLATFORM_SPAWN, false);
        createSpawnEffect = false;
        heroTmp.Hero.Skill.OnCreateSpawnEffect();
    }

    protected override void SetPropertiesToLevel()
    {
        // The range always comes from the last hero-platform upgrade, whatever the camp's own
        // level, and is set before the base method runs.
        BuildingConfig platConfig = BuildingConfig.Load(BUILDING_TYPE.HERO_PLATFORM);

        range = SpecialMath.PixelsSizeToUnity((platConfig.Upgrades[platConfig.Upgrades.Length - 1] as HeroPlatformUpgradeConfig).range);

        base.SetPropertiesToLevel();
    }

    public override void Update()
    {
        base.Update();
        if (createSpawnEffect && WindowManager.CurrentWindow == WindowType.NONE)
        {
            // Spawning waits until no window is open and either the mercenary tutorial flag is set
            // or main tutorial progress is at least 14.
            if (MercenaryManager.TutorialAllowsMercenarySpawn || TutorialManager.GetProgress(TutorialType.MAIN_TUTORIAL) >= 14)
            {
                CreateSpawnEffect();
            }
        }
    }

    public override void Destroy()
    {
        // Unregisters from BarracksManager's other-buildings list before base destruction.
        BarracksManager.RemoveOtherBuilding(this);
        base.Destroy();
    }

    private void RefreshMarker()
    {
        // The marker is created only once, at z -1.1 under the WorldGUI element, and placed at the
        // screen position of the camp's tile; later calls only refresh it.
        if (marker == null)
        {  
            marker = (GameObject.Instantiate(Resources.Load("GUI/Prefabs/TrainingHallMarker"),
                                             new Vector3(0, 0, -1.1f),
                                             Quaternion.Euler(Vector2.zero)) as GameObject).GetComponent<TrainingHallMarkerScript>();

            marker.gameObject.transform.parent = ElementManager.Get("WorldGUI").GetTransform;
            MoveMarker(Isometric.MapToScreen(posX, posY));
        }

        marker.Refresh();
    }

    protected override void OnBuildingMove(Vector2 currentUnityPosition)
    {
        base.OnBuildingMove(currentUnityPosition);
        if (myUnits.Count > 0 && myUnits[0] is HeroUnit)
        {
            var hUnit = myUnits[0] as HeroUnit;
            hUnit.Hero.Skill.OnPlatformMove(hUnit);
        }
        MoveMarker(currentUnityPosition);
    }

    private void MoveMarker(Vector2 currentUnityPosition)
    {
        if (marker != null)
        {
            // The marker sits barOffsetY above the building position, at z -1.01.
            marker.gameObject.transform.position = new Vector3(currentUnityPosition.x, currentUnityPosition.y + barOffsetY, -1.01f);
        }
    }

    public static void CheckTooltip()
    {
        // Only in village gameplay, refreshes the marker of the first training camp on the map, if
        // there is one.
        if (Main.gameplayType == GameplayType.Village)
        {
            var building = Map.FindFirstBuildingByType(BUILDING_TYPE.TRAINING_CAMP) as TrainingCamp;
            if (building != null)
            {
                building.RefreshMarker();
            }
        }
    }
}
