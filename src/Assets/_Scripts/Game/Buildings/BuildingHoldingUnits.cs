/*
 * Base for buildings that keep a list of their own units and track one target unit within an
 * elliptical range, drawn as an oval sprite parented to the building. Initialize creates the oval
 * and the unit list, and ResetLevel rebuilds both tiles and oval in Edit mode. Outside Village,
 * Edit and View modes, Update adds frame time to searchTime and calls FindTarget. FindTarget drops
 * a target that has left range and resets its units' paths. Once 0.5 seconds have built up, it
 * looks for a new target: friendly units in Village mode, non-friendly ones in Defence mode.
 */
using UnityEngine;
using System.Collections.Generic;
using GameSparks.Api.Messages;

public abstract class BuildingHoldingUnits : Building
{
    protected float range;
    protected BetterObject rangeOval;
    protected Unit target;
    /// <summary>
    /// The fixed seed makes the tile picks of GetPositionOfRandomWalkableTile repeat in the same
    /// order for each new instance when GameData.UsingSeedForUnits is set.
    /// </summary>
    protected System.Random rand = new System.Random(1000);
    protected List<Unit> myUnits;
    
     public abstract List<UnitData> GetUnitData();

    /// <summary>
    /// Set when a search starts and cleared only if it finds an in-range target; while it stays
    /// true, FindTarget returns at once, until Update clears it on the next frame.
    /// </summary>
    protected bool targetSearched;
    protected List<Point> relativeTiles;

    /// <summary>
    /// Seconds since the last timed search. Update subtracts 0.5 after reaching it, so extra time
    /// carries over: 0.3 + 0.3 = 0.6 allows a search, leaving 0.1.
    /// </summary>
    public float searchTime = 0;

    public BuildingHoldingUnits(int sizeX, int sizeY, int offsetX, int offsetY)
        : base(sizeX, sizeY, offsetX, offsetY)
    {
    }
    public BuildingHoldingUnits(int posX, int posY, int sizeX, int sizeY, int offsetX, int offsetY, int buildingLevel)
        : base(posX, posY, sizeX, sizeY, offsetX, offsetY, buildingLevel)
    {
    }

    public Unit Target
    {
        get
        {
            return target;
        }
    }

    public int UnitCount
    {
        get
        {
            return myUnits.Count;
        }
    }

    public List<Unit> GetUnitsList
    {
        get
        {
            return myUnits;
        }
    }

    /// <summary>
    /// Tracks the last state ShowRangeOval applied, so the renderer is touched only when the
    /// requested state differs.
    /// </summary>
    private bool showOval = true;

    protected override void Initialize()
    {
        rangeOval = BetterObject.FromTexture("oval");
        rangeOval.gameObject.name = "Range Oval";
        base.Initialize();
        rangeOval.position = Isometric.MapToScreen(Position);
        rangeOval.z = 9140;
        rangeOval.transform.parent = buildingPrefab.GetTransform();
        myUnits = new List<Unit>();
    }

    /// <summary>
    /// Acts only in Edit mode: the old oval is destroyed and a new one is built for the new level
    /// after the tiles are recomputed; myUnits is left as it is.
    /// </summary>
    public override void ResetLevel(int level)
    {
        if (Main.gameplayType == GameplayType.Edit)
        {
            if (rangeOval != null && rangeOval.gameObject != null)
            {
                rangeOval.Destroy();
            }
            buildingLevel = level;
            rangeOval = BetterObject.FromTexture("oval");
            rangeOval.gameObject.name = "Range Oval";
            SetTiles();
            rangeOval.position = Isometric.MapToScreen(Position);
            rangeOval.z = 9140;
            rangeOval.transform.parent = buildingPrefab.GetTransform();
            SetPropertiesToLevel();
        }
    }

    /// <summary>
    /// A selected building always shows its oval. Changes apply only in Village mode unless
    /// forceChange is passed.
    /// </summary>
    public void ShowRangeOval(bool show, bool forceChange = false)
    {
        if (IsSelected)
            show = true;
        if (Main.gameplayType == GameplayType.Village || forceChange)
        {
            if (rangeOval != null && rangeOval.gameObject != null && showOval != show)
            {
                showOval = show;
                rangeOval.spriteRenderer.enabled = show;
            }
        }
    }

    /// <summary>
    /// Toggles the renderer directly, skipping the selection and mode checks; showOval is not
    /// updated.
    /// </summary>
    public void ShowRangeView(bool show)
    {
        if (rangeOval != null && rangeOval.spriteRenderer != null)
        {
            rangeOval.spriteRenderer.GetComponent<Renderer>().enabled = show;
        }
    }
    
    

    /// <summary>
    /// The oval is detached while base.OnUpgrade runs, then attached to whatever transform
    /// buildingPrefab returns afterwards.
    /// </summary>
    protected override void OnUpgrade()
    {
        if (rangeOval != null)
        {
            rangeOval.gameObject.transform.parent = null;
        }
        base.OnUpgrade();
        if (rangeOval != null)
        {
            rangeOval.transform.parent = buildingPrefab.GetTransform();
        }
    }

    protected override void OnBuild()
    {
        base.OnBuild();
    }
    protected override void SetPropertiesToLevel()
    {
        base.SetPropertiesToLevel();
    }

    public override void LoadBuilding()
    {
        base.LoadBuilding();
        // forceChange hides the oval in any mode, unless the building is selected.
        ShowRangeOval(false, true);
    }

    /// <summary>
    /// Adds a random relative tile offset to SavedPosition, e.g. (10,4) + (1,-1) gives (11,3). An
    /// empty relativeTiles makes the index call throw.
    /// </summary>
    public virtual Vector2 GetPositionOfRandomWalkableTile()
    {
        Point point = new Point();
        if (!GameData.UsingSeedForUnits)
        {
            point = relativeTiles[Random.Range(0, relativeTiles.Count)];
        }
        else
        {
            point = relativeTiles[rand.Next(0, relativeTiles.Count)];
        }
        return new Vector2(SavedPosition.x + point.x, SavedPosition.y + point.y);
    }

    public virtual void ScaleOval()
    {
        // Scale is reset to 1 before height is read. The oval's height then maps to the range
        // diameter: range 150 and height 100 give scale 3.
        rangeOval.gameObject.transform.localScale = new Vector2(1, 1);
        float scaleFactor = range * 2 / rangeOval.height;
        rangeOval.gameObject.transform.localScale = new Vector2(scaleFactor, scaleFactor);
    }

    public virtual void FindTarget(bool checkTimer = false)
    {
        if (targetSearched == false)
        {
            // This range check runs before the timer check, so a target that leaves range is
            // dropped every call.
            if (target != null && !SpecialMath.EllipticalCollision(Isometric.MapToScreen(Position), target.position, range))
            {
                target = null;
                foreach (Unit unit in myUnits)
                {
                    unit.ResetPath();
                }
            }

            if(checkTimer && searchTime < 0.5f)
            {
                return;
            }

            // A dead target also starts a new search.
            if (target == null || target.IsDead)
            {
                targetSearched = true;

                Vector2 towerPosition = Isometric.MapToScreen(this.Position);
                if (Main.gameplayType == GameplayType.Village)
                {
                    SearchFriendlyTarget(towerPosition);
                }
                else if (Main.gameplayType == GameplayType.Defence)
                {
                    SearchNotFriendlyTarget(towerPosition);
                }
                if (target != null)
                {
                    // A found target outside range is discarded, and targetSearched stays true, so
                    // no further search runs this frame.
                    if (!SpecialMath.EllipticalCollision(towerPosition, target.position, range))
                    {
                        target = null;
                    }
                    else
                    {
                        targetSearched = false;
                    }
                }
            }
        }
    }

    private void SearchFriendlyTarget(Vector2 screenPosition)
    {
        // With no target, the search starts from the building's own tile. Otherwise it looks near
        // the old target's data position, limited to range around the building's screen position.
        if (target == null)
        {
            target = UnitManager.Instance.GetClosestFriendlyUnit(posX, posY, -1f);
        }
        else
        {
            target = UnitManager.Instance.GetClosestFriendlyUnitInRange(target.DataPosX, target.DataPosY, screenPosition, range);
        }
    }

    private void SearchNotFriendlyTarget(Vector2 screenPosition)
    {
        if (target == null)
        {
            target = UnitManager.Instance.GetClosestNotFriendlyUnit(posX, posY, -1f);
        }
        else
        {
            target = UnitManager.Instance.GetClosestNotFriendlyUnitInRange(target.DataPosX, target.DataPosY, screenPosition, range);
        }
    }

    public virtual bool FindTargetInRangeForHealer(Unit targetToHeal, Unit healer)
    {
        // Returns true when targetToHeal lies outside an ellipse of two-thirds of range around the
        // healer; range 90 gives 59.4.
        return !SpecialMath.EllipticalCollision(healer.position, targetToHeal.position, range * 0.66f);
    }

    public virtual void Update()
    {
        if (Main.gameplayType != GameplayType.Village && Main.gameplayType != GameplayType.Edit && Main.gameplayType != GameplayType.View)
        {
            targetSearched = false;
            // No searching or timer build-up after the battle has finished.
            if (!UnitManager.Instance.finishBattle)
            {
                searchTime += Time.deltaTime;
                FindTarget(true);
                if(searchTime >= 0.5f)
                {
                    searchTime -= 0.5f;
                }
            }
        }
    }

    public override void Destroy()
    {
        if (rangeOval != null)
        {
            rangeOval.Destroy();
        }
        base.Destroy();
    }

    public override void SetOnMap()
    {
        base.SetOnMap();
        // Paths are reset only once the A* grid is initialized.
        if (Astar.IsInitialize)
        {
            foreach (Unit unit in myUnits)
            {
                unit.ResetPath();
            }
        }
    }

    /// <summary>
    /// Linear scan matching GS_UnitID; returns on the first match.
    /// </summary>
    public bool ContainsUnit(int id)
    {
        foreach (Unit unit in myUnits)
        {
            if (unit.GS_UnitID == id)
            {
                return true;
            }
        }
        return false;
    }

    public override void Select()
    {
        base.Select();
        ShowRangeOval(true);
    }
    public override void Unselect()
    {
        base.Unselect();
        ShowRangeOval(false);
    }
}
