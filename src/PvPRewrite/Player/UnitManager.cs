/*
 * Keeps the friendly and enemy unit lists for a battle, holds the pool of unit ids and heroes the
 * player can still deploy, turns touch input into spawns, and decides when combat ends. One
 * instance is made through CreateInstance and reached through Instance. Before spawning,
 * AddAvailableUnitCounter fills availableUnits and MaxUnits, PreparationToCombat fills the hero
 * list, and CopyListForSpawn copies the ids into the queue that spawning pops from. Each frame
 * Update drops dead heroes from the alive set, updates both teams, removes units that died for
 * good, checks the end conditions and reads the touch. A touch goes through SpawnUnit to
 * SpawnUnitByType and CreateUnitByType, while EndCombat runs once and hands off to RealCombatEnd.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UnitManager
{
    /// <summary>
    /// Caps how many non-mercenary heroes can sit in currentlySpawnedHeroes at once; CanBeSelected
    /// refuses another hero when the count reaches 5.
    /// </summary>
    private const int MAX_HEROES_AT_ONCE = 5;
    /// <summary>
    /// Seconds a touch must be held without moving before held spawning starts. It is counted down
    /// in unscaled time, so game speed does not change it.
    /// </summary>
    private const float START_SPAWN = 0.5f;
    /// <summary>
    /// Interval between spawns while holding. spawnCDTimer adds up frame time, and each full 0.1 s
    /// that builds up gives one spawn.
    /// </summary>
    private const float SPAWN_CD = .1f;

    public bool devBool = true;
    /// <summary>
    /// Unit type the next spawn will use. UNKNOWN means nothing is selected, and HERO means
    /// heroSelected decides which hero is spawned.
    /// </summary>
    public Unit.UnitType unitSelected;
    /// <summary>
    /// Hero used when unitSelected is HERO. CreateUnitByType reads its Id for hero spawns, so it
    /// must be set before a hero is created.
    /// </summary>
    public Hero heroSelected;
    /// <summary>
    /// While set, Update sends taps to HeroesOrder and SpawnUnit returns at once, so the touch
    /// gives an order instead of spawning.
    /// </summary>
    public HeroUnit heroActive = null;
    /// <summary>
    /// Chooses the order SelectNextUnit searches in: regular unit types first when true, heroes
    /// first when false.
    /// </summary>
    public bool unitsBeforeHeroes;
    /// <summary>
    /// Per-type queue of barrack levels. CreateUnitByType takes the front entry for each new unit
    /// of that type and removes it.
    /// </summary>
    public Dictionary<Unit.UnitType, List<int>> spawnUnitBarrackLevels = new Dictionary<Unit.UnitType, List<int>>();
    public int maxDistanceForSearchSameTarhetBuilding = 30;
    private const float timeToStartMassSpawnConst = 0.2f;
    /// <summary>
    /// Counts down during held spawning and switches to mass spawning when it reaches zero. It is
    /// reset to 0.2 when the touch is released.
    /// </summary>
    private float timeToStartMassSpawn = timeToStartMassSpawnConst;
    /// <summary>
    /// Fixed seeds give the same random sequence every time a UnitManager is created.
    /// randSpawnUnits picks the cell for mass spawning.
    /// </summary>
    protected System.Random randSpawnUnits = new System.Random(1000);
    protected System.Random randUnitPush = new System.Random(2000);
    private InputEvent touch;
    private static UnitManager instance = null;
    public static UnitManager Instance { get { return instance; } }

    /// <summary>
    /// Remaining number of deployments. AddAvailableUnitCounter and the mercenary in
    /// PreparationToCombat raise it, and OnSpawn and DespawnHero lower it. SpawnUnit does nothing
    /// at zero or below, and the end check treats zero with no friendly units as a wipe.
    /// </summary>
    private int MaxUnits;
    /// <summary>
    /// Set by EndCombat the first time it runs. After that, units only keep updating while one has
    /// entered the portal and the portal window is open.
    /// </summary>
    public bool finishBattle = false;
    List<Unit> teamFriendly;
    List<Unit> teamNotFriendly;
    /// <summary>
    /// Enemy heroes only. Add appends to it, but Remove and the death handling in Update leave it
    /// as it is.
    /// </summary>
    List<HeroUnit> teamNotFriendlyHeroes;
    /// <summary>
    /// Unit ids per type that the player brings into the battle. It only exists in Combat gameplay,
    /// and dead units' ids are taken out of it in Update.
    /// </summary>
    Dictionary<Unit.UnitType, List<int>> availableUnits;
    /// <summary>
    /// Spawn queue built by CopyListForSpawn; spawning pops ids from the back of each list. It is
    /// null until CopyListForSpawn runs.
    /// </summary>
    Dictionary<Unit.UnitType, LinkedList<int>> availableUnitsToSpawn;
    /// <summary>
    /// Static and shared by all instances. The constructor and PreparationToCombat both replace it
    /// with a new list.
    /// </summary>
    public static List<Hero> availableHeroesToSpawn;
    /// <summary>
    /// Heroes already spawned this battle, keyed by hero id. SpawnUnitByType refuses an id already
    /// present, so each hero spawns at most once. This class only adds to it.
    /// </summary>
    public Dictionary<int, HeroUnit> spawnedHeroes;
    /// <summary>
    /// Non-mercenary heroes on the field, one per HeroType. Update removes those that are dead and
    /// cannot resurrect, which frees a slot for CanBeSelected.
    /// </summary>
    private Dictionary<HeroType, HeroUnit> currentlySpawnedHeroes;
    /// <summary>
    /// Maps a unit to the grid cell where searches should ignore it. The closest-unit searches skip
    /// the unit while it stays on that cell and drop the entry once it moves.
    /// </summary>
    public Dictionary<Unit, Vector2> ignoringTarget = new Dictionary<Unit, Vector2>();
    /// <summary>
    /// Number of spawns per type this battle, heroes included. RealCombatEnd checks it for task
    /// progress.
    /// </summary>
    private Dictionary<Unit.UnitType, int> spawnedUnitCount = new Dictionary<Unit.UnitType, int>();

    /// <summary>
    /// Starts invalid, so the first Combat Update asks InputManager for a fresh event.
    /// </summary>
    private InputEvent evt = InputManager.alwaysInvalidEvent;
    private Vector2 previousTouchPosition;
    /// <summary>
    /// Unclamped map-space touch position used as the spawn point. CheckSpawnArea and massSpawnUnit
    /// overwrite it with a clamped or randomly chosen cell.
    /// </summary>
    private Vector2 touchPos;
    /// <summary>
    /// Touch cell after truncation and clamping to the map; it is only sent to cheat detection when
    /// a unit is spawned.
    /// </summary>
    private Vector2 realTouchPos;
    private Vector2? touchPosAutoSpawn = null;
    private Vector2 orderStart;
    private bool orderTap = false;
    /// <summary>
    /// True from touch-down until the touch moves or held spawning begins. A release while still
    /// true spawns exactly one unit.
    /// </summary>
    private bool tap = false;
    private bool spawning = false;
    private float startSpawnCounter = START_SPAWN;
    private float spawnCDTimer = SPAWN_CD;
    public static bool wasLastBattleWin = false;
    private Unit currentUnit = null;
    /// <summary>
    /// Makes the portal/end sequence in Update run only once. Once set, removing a friendly unit
    /// while one has entered the portal schedules the end of combat.
    /// </summary>
    public bool endedOnce = false;
    public bool AnyUnitEnteredPortal
    {
        get;
        set;
    }

    /// <summary>
    /// Seconds left before a delayed EndCombat. Remove sets it to 2, and Update counts it down and
    /// calls EndCombat once it drops below zero.
    /// </summary>
    private float endCombatIn = 0;
    /// <summary>
    /// Set when combat ends because the player ran out of units or time. In dungeons it skips loot
    /// storage and moving on to the next dungeon.
    /// </summary>
    private bool fullWipe = false;
    private bool anyFriendlyHealer = false;
    private bool anyNotFriendlyHealer = false;

    SummaryWindow summaryWindow;

    /// <summary>
    /// Private constructor that registers itself as the singleton. The summary window is looked up
    /// later, once all windows are ready, so summaryWindow is null until then.
    /// </summary>
    UnitManager()
    {
        instance = this;
        teamFriendly = new List<Unit>();
        teamNotFriendly = new List<Unit>();
        teamNotFriendlyHeroes = new List<HeroUnit>();
        spawnedHeroes = new Dictionary<int, HeroUnit>();
        currentlySpawnedHeroes = new Dictionary<HeroType, HeroUnit>();
        // availableUnits is only allocated in Combat, so the id-counter methods need Combat
        // gameplay.
        if (Main.gameplayType == GameplayType.Combat)
        {
            availableUnits = new Dictionary<Unit.UnitType, List<int>>();
        }
        availableHeroesToSpawn = new List<Hero>();

        evt = InputManager.alwaysInvalidEvent;

        WindowManager.ExecuteWhenAllWindowsAreReady(() =>
        {
            summaryWindow = ElementManager.GetIfContains<SummaryWindow>("WindowType." + WindowType.SUMMARY);
        });
    }

    /// <summary>
    /// Writes through the static instance, not through the object it is called on.
    /// </summary>
    public Vector2 SetTouchPos
    {
        set { instance.touchPos = value; }
    }

    /// <summary>
    /// Returns the live list itself, so callers that change it change the team.
    /// </summary>
    public List<Unit> GetTeamFriendly
    {
        get { return teamFriendly; }
    }

    public List<Unit> GetTeamNotFriendly
    {
        get { return teamNotFriendly; }
    }

    public List<HeroUnit> GetTeamNotFriendlyHeroes
    {
        get { return teamNotFriendlyHeroes; }
    }

    public Unit SetCurrentUnit
    {
        set { currentUnit = value; }
    }

    public System.Random GetRandSpawnUnits
    {
        get { return randSpawnUnits; }
    } 

    public System.Random GetRandUnitPush
    {
        get { return randUnitPush; }
    }

    public int GetMaxUnit()
    {
        return MaxUnits;
    }

    /// <summary>
    /// Records one deployable unit id and raises MaxUnits. Example: adding ids 7 and 9 as one type
    /// gives the list [7, 9] and MaxUnits + 2. Duplicate ids are stored again.
    /// </summary>
    public void AddAvailableUnitCounter(Unit.UnitType type, int ID)
    {
        if (!availableUnits.ContainsKey(type))
        {
            availableUnits.Add(type, new List<int>());
        }

        availableUnits[type].Add(ID);

        MaxUnits++;
    }

    /// <summary>
    /// Removes the first matching id, if present. MaxUnits is not changed here.
    /// </summary>
    public void RemoveAvailableUnitCounter(Unit.UnitType type, int id)
    {
        if (availableUnits.ContainsKey(type))
        {
            if (availableUnits[type].Count > 0)
            {
                availableUnits[type].Remove(id);
            }
        }
    }

    /// <summary>
    /// Pops the last queued id for a non-hero type and returns it; for example [7, 9] returns 9 and
    /// leaves [7]. When the type is HERO or its queue is empty, it removes heroSelected from the
    /// available heroes and returns 0. The flames effect is shown on every call.
    /// </summary>
    public int RemoveAvailableUnitCounterSpawn(Unit.UnitType type)
    {
        AttackConditionalScript.Instance.ShowFlames();
        if (availableUnitsToSpawn.ContainsKey(type))
        {
            if (availableUnitsToSpawn[type].Count > 0 && type != Unit.UnitType.HERO)
            {
                int unitId = availableUnitsToSpawn[type].Last.Value;
                availableUnitsToSpawn[type].RemoveLast(); 
                return unitId;
            }
        }

        if (heroSelected != null)
        {
            availableHeroesToSpawn.Remove(heroSelected);
        }

        return 0;
    }

    public int NumberOfAvailableUnitsToSpawn(Unit.UnitType type)
    {
        if (availableUnitsToSpawn.ContainsKey(type))
        {
            return availableUnitsToSpawn[type].Count;
        }

        return 0;
    }

    /// <summary>
    /// Only ever sets a flag to true; CheckIfTeamGotHealer is what can set it back to false.
    /// </summary>
    public void SetAnyHealerToLogic(bool isHealerFriendly)
    {
        if (isHealerFriendly)
        {
            anyFriendlyHealer = true;
        }
        else
        {
            anyNotFriendlyHealer = true;
        }
    }

    public bool IsAnyHealerExist(bool isTeamFriendly)
    {
        if (isTeamFriendly)
        {
            return anyFriendlyHealer;
        }
        else
        {
            return anyNotFriendlyHealer;
        }
    }

    /// <summary>
    /// Replaces the singleton with a new object, so all team lists and counters start empty and
    /// both random sequences restart.
    /// </summary>
    public static void CreateInstance()
    {
        instance = new UnitManager();
    }

    /// <summary>
    /// Sorts a unit into its team by IsFriendly. Enemy heroes also go into teamNotFriendlyHeroes.
    /// </summary>
    public void Add(Unit unit)
    {
        if (unit.IsFriendly)
        {
            teamFriendly.Add(unit);
        }
        else
        {
            teamNotFriendly.Add(unit);

            if (unit.Type == Unit.UnitType.HERO)
            {
                teamNotFriendlyHeroes.Add((HeroUnit)unit);
            }
        }
    }

    /// <summary>
    /// Looks only in the team that matches the hero's side, comparing with ==. Returns null when no
    /// unit carries that hero.
    /// </summary>
    public HeroUnit FindHeroUnit(Hero hero)
    {
        List<Unit> theTeam = null;

        if(hero.IsFriendly)
        {
            theTeam = teamFriendly;
        }
        else
        {
            theTeam = teamNotFriendly;
        }

        foreach(Unit unit in theTeam)
        {
            if(unit is HeroUnit && ((unit as HeroUnit).Hero) == hero)
            {
                return unit as HeroUnit;
            }
        }

        return null;
    }

    /// <summary>
    /// Only living WITCH units count as healers. The matching flag is overwritten, so it becomes
    /// false when none are left.
    /// </summary>
    public void CheckIfTeamGotHealer(bool friendly)
    {
        bool answer = false;
        List<Unit> team = new List<Unit>();
        if (friendly)
        {
            team = GetTeamFriendly;
        }
        else
        {
            team = GetTeamNotFriendly;
        }

        foreach (Unit unit in team)
        {
            if (unit.Type == Unit.UnitType.WITCH && !unit.IsDead)
            {
                answer = true;
                break;
            }
        }

        if (friendly)
        {
            anyFriendlyHealer = answer;
        }
        else
        {
            anyNotFriendlyHealer = answer;
        }
    }

    /// <summary>
    /// After the portal sequence has started, losing a friendly unit while one has entered the
    /// portal starts a 2 s countdown to EndCombat in Update.
    /// </summary>
    public void Remove(Unit unit)
    {
        if (unit.IsFriendly)
        {
            teamFriendly.Remove(unit);
            if (endedOnce)
            {
                if (AnyUnitEnteredPortal)
                {
                    endCombatIn = 2f;
                }
            }
        }
        else
        {
            teamNotFriendly.Remove(unit);
        }
    }

    /// <summary>
    /// Rebuilds the spawn queues from availableUnits and keeps their order, so the id added last is
    /// spawned first. Later changes to availableUnits do not reach the copy.
    /// </summary>
    public void CopyListForSpawn()
    {
        availableUnitsToSpawn = new Dictionary<Unit.UnitType, LinkedList<int>>();

        foreach (KeyValuePair<Unit.UnitType, List<int>> pair in availableUnits)
        {
            if (!availableUnitsToSpawn.ContainsKey(pair.Key))
            {
                availableUnitsToSpawn.Add(pair.Key, new LinkedList<int>());
            }

            foreach (int element in pair.Value)
            {
                availableUnitsToSpawn[pair.Key].AddLast(element);
            }
        }
    }

    /// <summary>
    /// Per-frame driver. It runs hero pruning, pauses for speech bubbles, the delayed end, unit
    /// updates and deaths, end-of-combat checks and touch spawning, in that order, and then hero
    /// orders.
    /// </summary>
    public void Update()
    {
        if (!WindowManager.IsLoadingFinished || !Main.GameLoadCompleted)
        {
            return;
        }

        // Keys are collected first and removed afterwards, because removing from a dictionary
        // inside its own foreach would throw.
        List<HeroType> removeFromDictHeroes = null;
        foreach (KeyValuePair<HeroType, HeroUnit> heroUnitPair in currentlySpawnedHeroes)
        {
            if (heroUnitPair.Value.IsDead && !heroUnitPair.Value.CanResurrect)
            {
                if (removeFromDictHeroes == null)
                {
                    removeFromDictHeroes = new List<HeroType>();
                }

                removeFromDictHeroes.Add(heroUnitPair.Key);
            }
        }

        if (removeFromDictHeroes != null)
        {
            foreach (HeroType heroType in removeFromDictHeroes)
            {
                currentlySpawnedHeroes.Remove(heroType);
            }
            removeFromDictHeroes.Clear();
            removeFromDictHeroes = null;

            // A freed hero slot may make a hero selectable again, so a new selection is made only
            // when nothing is selected.
            if (unitSelected == Unit.UnitType.UNKNOWN)
            {
                SelectNextUnit();
            }
        }

        // A visible speech bubble that does not allow updates stops everything below, including
        // the end countdown and input. Hero pruning above still runs.
        if (SpeechBubble.IsVisible && !SpeechBubble.AllowUpdate)
        {
            return;
        }

        // Example: Remove sets 2, so about two seconds of frames later the value goes below zero
        // and EndCombat runs, with a win if anything was destroyed.
        if (endCombatIn > 0)
        {
            endCombatIn -= Time.deltaTime;
            if (endCombatIn < 0)
            {
                EndCombat(AttackConditionalScript.Instance.GetDestructionCount() > 0);
            }
        }

        if (!GS_Events.GetIsWindowLogOutShow)
        {
            // Units are updated while the battle is running, or after it is finished if a unit
            // entered the portal and the portal window is showing.
            if (!finishBattle || (AnyUnitEnteredPortal && WindowManager.CurrentWindow == WindowType.ULTRA_PORTAL))
            {
                // Walking backwards lets RemoveAt(u) drop the current unit without shifting the
                // units not yet visited.
                for (int u = teamFriendly.Count - 1; u >= 0; u--) //Формируем порядок заранее единый для всех глвных циклов апдейтов
                {
                    Unit unit = teamFriendly[u];
                    unit.Update();
                    if (unit.IsDead)
                    {
                        if (!unit.CanResurrect)
                        {
                            // In Defence Valhalla mode graves are suppressed, but friendly units
                            // with a NATURAL spawn source still get one.
                            bool noGraveDigde = Main.gameplayType == GameplayType.Defence && DefenseManager.IsValhallaMode;
                            SpawnUnitCorpse(unit, !noGraveDigde || unit.SpawnSource == Unit.SPAWN_SOURCE.NATURAL);
                            if (Main.gameplayType == GameplayType.Combat || Main.gameplayType == GameplayType.Defence || Main.gameplayType == GameplayType.Arena)
                            {
                                if (Main.gameplayType == GameplayType.Combat)
                                {
                                    // In Combat the dead unit's id leaves availableUnits as well.
                                    RemoveAvailableUnitCounter(unit.Type, unit.GS_UnitID);
                                }
                                if (unit.Type == Unit.UnitType.HERO)
                                {
                                    int hID = ((HeroUnit)unit).Hero.Id;
                                    // Hero ids -1 and -10000, the tutorial and Arena raise no hero
                                    // death event.
                                    if (hID != -1 && hID != -10000 && !Tutorial.isTutorial && Main.gameplayType != GameplayType.Arena)
                                    {
                                        GS_Events.RequestEvent(GS_Events.HeroDeath, hID);
                                    }
                                    if (unit.SpawnSource == Unit.SPAWN_SOURCE.PLAYER && hID != -10000 && hID != -1)
                                    {
                                        summaryWindow.playerDeadHeroes.Add(((HeroUnit)unit).Hero);
                                    }
                                }
                                else
                                {
                                    if (unit.GS_UnitID != -1)
                                    {
                                        AnalyticsManager.LogUnitDie(unit);
                                    }
                                    if (unit.SpawnSource == Unit.SPAWN_SOURCE.PLAYER)
                                    {
                                        summaryWindow.playerDeadUnits.Add(unit);
                                    }
                                }
                            }
                            // OnDestroy and Destroy run before RemoveAt, so the unit is torn down
                            // while it is still in the team list.
                            unit.OnDestroy();
                            unit.Destroy();
                            if (unit.Type == Unit.UnitType.HERO && Main.gameplayType == GameplayType.Combat)
                            {
                                // A friendly hero dying in Combat clears the target selections
                                // held by the hero order machine.
                                AttackConditionalScript.Instance.HeroOrderMachine.RemoveSelectedTargetForHeroesAfterFinish(false, true);
                            }
                            teamFriendly.RemoveAt(u);
                        }
                        else
                        {
                            // A dead unit that can still resurrect gets one corpse object, made
                            // once and kept in deadUnit.
                            if (unit.deadUnit == null)
                            {
                                unit.deadUnit = SpawnUnitCorpse(unit);
                            }
                        }
                    }
                }

                for (int i = teamNotFriendly.Count - 1; i >= 0; i--)
                {
                    Unit unit = teamNotFriendly[i];
                    unit.Update();
                    if (unit.IsDead)
                    {
                        if (unit.CanResurrect == false)
                        {
                            bool noGraveDigde = Main.gameplayType == GameplayType.Defence && DefenseManager.IsValhallaMode;
                            // Unlike the friendly loop, enemy graves are suppressed in Valhalla
                            // mode whatever their spawn source.
                            SpawnUnitCorpse(unit, !noGraveDigde);
                            if (Main.gameplayType == GameplayType.Combat || Main.gameplayType == GameplayType.Defence || Main.gameplayType == GameplayType.Arena)
                            {
                                if (unit.Type != Unit.UnitType.HERO)
                                {
                                    if (unit.SpawnSource == Unit.SPAWN_SOURCE.PLAYER)
                                    {
                                        summaryWindow.enemyDeadUnits.Add(unit);
                                        // Enemy kill tasks only count units whose spawn source is
                                        // PLAYER. Frozen kills and Valhalla kills add to extra
                                        // tasks.
                                        TasksManager.IncreaseProgressIfContains(TasksManager.TaskID.TASK102, 1);
                                        if (unit.IsFrozen)
                                        {
                                            TasksManager.IncreaseProgressIfContains(TasksManager.TaskID.TASK108, 1);
                                        }

                                        if (noGraveDigde)
                                        {
                                            TasksManager.IncreaseProgressIfContains(TasksManager.TaskID.TASK113, 1);
                                        }
                                    }
                                }
                                else if (unit.Type == Unit.UnitType.HERO)
                                {
                                    if (Main.gameplayType == GameplayType.Combat)
                                    {
                                        if (Main.selectedType == Main.COMBAT_TYPE.RANDOM || Main.selectedType == Main.COMBAT_TYPE.WILD_HUNT)
                                        {
                                            TasksManager.IncreaseProgressIfContains(TasksManager.TaskID.TASK55, 1);
                                        }
                                    }
                                    int hID = ((HeroUnit)unit).Hero.Id;
                                    // The enemy hero death event, sent with the player's id, is
                                    // limited to real Combat outside wild hunt, dungeon, fake
                                    // battles and the tutorial, and skips ids -1 and -10000.
                                    if (Main.gameplayType == GameplayType.Combat && Main.selectedType != Main.COMBAT_TYPE.WILD_HUNT && Main.selectedType != Main.COMBAT_TYPE.DUNGEON && !Main.IsFake && hID != -1 && hID != -10000 && !Tutorial.isTutorial && Main.gameplayType != GameplayType.Arena)
                                    {
                                        GS_Events.RequestEvent(GS_Events.HeroDeath, hID, Main.PlayerID);
                                    }
                                    if (unit.SpawnSource == Unit.SPAWN_SOURCE.PLAYER)
                                    {
                                        if (hID != -10000)
                                        {
                                            summaryWindow.enemyDeadHeroes.Add(((HeroUnit)unit).Hero);
                                        }

                                        if (unit.IsFrozen)
                                        {
                                            TasksManager.IncreaseProgressIfContains(TasksManager.TaskID.TASK108, 1);
                                        }

                                        if (noGraveDigde)
                                        {
                                            TasksManager.IncreaseProgressIfContains(TasksManager.TaskID.TASK113, 1);
                                        }
                                    }
                                }
                            }
                            unit.OnDestroy();
                            unit.Destroy();
                            teamNotFriendly.RemoveAt(i);
                        }
                        else
                        {
                            if (unit.deadUnit == null)
                            {
                                unit.deadUnit = SpawnUnitCorpse(unit);
                            }
                        }
                    }
                }
            }

            #region END COMBAT LOGIC

            if (Main.gameplayType == GameplayType.Combat)
            {
                if (!finishBattle && AttackConditionalScript.IsInstnaceSet && !Main.Loading)
                {
                    // When no enemy buildings remain, or in boss mode, the battle is decided by
                    // the enemy units; otherwise only the wipe/timer check runs.
                    if (CombatLogic.returnCountEnemyBuildingList() == 0 || DungeonHelper.IsBossMode)
                    {
                        if (teamNotFriendly.Count == 0 && !Portal.IsOpen)
                        {
                            // First time the enemies are cleared: with no portal building combat
                            // ends at once; otherwise the portal opens and every friendly unit is
                            // sent into it. endedOnce stops this from repeating.
                            if (!endedOnce)
                            {
                                endedOnce = true;
                                Portal portal = (Portal)Map.FindFirstBuildingByType(Building.BUILDING_TYPE.EDITOR_PORTAL);
                                if (portal == null)
                                {
                                    EndCombat(AttackConditionalScript.Instance.GetDestructionCount() > 0);
                                }
                                else
                                {
                                    CombatLogic.AllowPortalTargeting();
                                    portal.Open();
                                    foreach (Unit unit in teamFriendly)
                                    {
                                        unit.EnterPortal(portal);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // && binds tighter than ||, so this is (no deployments left and no
                            // friendly units) or timer expired. Example: MaxUnits 3, no units,
                            // timer 10 gives false. It ends as a wipe only if no unit went through
                            // the portal.
                            if (MaxUnits <= 0 && teamFriendly.Count == 0 || AttackConditionalScript.Instance.GetTimerAttack <= 0f)
                            {
                                if (!AnyUnitEnteredPortal)
                                {
                                    fullWipe = true;
                                    EndCombat(AttackConditionalScript.Instance.GetDestructionCount() > 0);
                                }
                            }
                        }
                    }
                    else
                    {
                        if (MaxUnits <= 0 && teamFriendly.Count == 0 || AttackConditionalScript.Instance.GetTimerAttack <= 0f)
                        {
                            if (!AnyUnitEnteredPortal)
                            {
                                fullWipe = true;
                                EndCombat(AttackConditionalScript.Instance.GetDestructionCount() > 0);
                            }
                        }
                    }
                }
            }

            #endregion

            #region UPDATING UNIT LOGIC

            if (Main.gameplayType == GameplayType.Combat)
            {
                // Touch number 0 is fetched again whenever the held event has become invalid.
                if (!evt.isValid())
                {
                    evt = InputManager.Instance.GetNewEventByNumber(0);
                }

                if (evt.isValid())
                {
                    // Converts the touch from screen to world to map coordinates; touchPos keeps
                    // the fraction.
                    touchPos =
                        CameraElement.MainCameraComponent.ScreenToWorldPoint(evt.getPosition());
                    touchPos = Isometric.ScreenToMap(touchPos);

                    {
                        // Casting truncates toward zero before clamping, so (12.7, -0.4) becomes
                        // cell (12, 0).
                        int x = (int)touchPos.x;
                        int y = (int)touchPos.y;

                        Map.ClampToBorders(ref x, ref y);

                        realTouchPos = new Vector2(x, y);
                    }
                    // Touch-down resets the tap state and both timers and stops camera dragging,
                    // so the finger does not pan while it may spawn.
                    if (evt.onDown())
                    {
                        previousTouchPosition = touchPos;
                        tap = true;
                        startSpawnCounter = START_SPAWN;
                        DraggableCamera.Disable();
                        spawnCDTimer = SPAWN_CD;
                        spawning = false;
                    }

                    // Any change in map position cancels the tap. Camera dragging comes back
                    // unless held spawning is already running.
                    if (previousTouchPosition != touchPos)
                    {
                        tap = false;
                        if (!spawning)
                        {
                            DraggableCamera.Enable();
                        }
                    }

                    if (evt.onHold())
                    {
                        if (tap)
                        {
                            // Example: holding without moving for 0.5 s of unscaled time turns the
                            // tap into continuous spawning.
                            startSpawnCounter -= Time.unscaledDeltaTime;
                            if (startSpawnCounter <= 0)
                            {
                                tap = false;
                                spawning = true;
                            }
                        }

                        if (spawning)
                        {
                            // spawnCDTimer starts at 0.1 on touch-down, so at least one spawn
                            // happens on the first spawning frame. Each loop pass spends 0.1 and
                            // lowers the mass-spawn timer by one frame's delta.
                            spawnCDTimer += Time.deltaTime;
                            while (spawnCDTimer >= SPAWN_CD)
                            {
                                timeToStartMassSpawn -= Time.deltaTime;
                                spawnCDTimer -= SPAWN_CD;
                                if (timeToStartMassSpawn <= 0)
                                {
                                    // In mass mode each pass gives 0.07 back, so a spawn costs
                                    // 0.03 instead of 0.1. At about 0.0167 s per frame that is
                                    // about 33 spawns a second instead of 10.
                                    spawnCDTimer += 0.07f;
                                    massSpawnUnit();
                                }
                                else
                                {
                                    SpawnUnit();
                                }
                            }
                        }

                        previousTouchPosition = touchPos;
                    }

                    // Release resets the mass-spawn countdown and camera dragging. A release while
                    // still a tap spawns a single unit.
                    if (evt.onUp())
                    {
                        {
                            timeToStartMassSpawn = timeToStartMassSpawnConst;
                            DraggableCamera.Enable();
                            if (tap)
                            {
                                SpawnUnit();
                            }
                        }
                    }
                }
            }

            #endregion
        }

        // Runs outside the logout-window check, using the event Update fetched this frame.
        if (heroActive != null)
        {
            HeroesOrder();
        }
    }

    /// <summary>
    /// Clears the enemies and forces a win. Marking a portal entry also makes dungeon battles count
    /// as won in RealCombatEnd.
    /// </summary>
    public void DevFinishWithWin()
    {
        AnyUnitEnteredPortal = true;
        teamNotFriendly.Clear();
        EndCombat(true);
    }
    /// <summary>
    /// Same targeting as a tapped order, but without updating the hero order machine's selection.
    /// </summary>
    public void FindOrderForHero(HeroUnit uc, Building building)
    {
        HeroOrderKillUnitsNearBuilding(building, uc, false);
    }

    #region CUSTOM ORDER

    /// <summary>
    /// An order is a down and up with no change in map position. It is issued only on a valid cell
    /// holding a building that is intact, destroyable, and not an editor object, obstacle or
    /// decoration.
    /// </summary>
    private void HeroesOrder()
    {
        if (evt.isValid())
        {
            if (evt.onDown())
            {
                orderStart =
                    Isometric.ScreenToMap(
                        CameraElement.MainCameraComponent.ScreenToWorldPoint(evt.getPosition()));
                orderTap = true;
                DraggableCamera.Disable();
            }

            // This local shadows the touchPos field, so the spawn position is not changed here.
            Vector2 touchPos = Isometric.ScreenToMap(
                CameraElement.MainCameraComponent.ScreenToWorldPoint(evt.getPosition()));

            if (touchPos != orderStart)
            {
                orderTap = false;
                DraggableCamera.Enable();
            }

            if (evt.onUp())
            {
                DraggableCamera.Enable();

                if (orderTap)
                {
                    if (Map.IsInBorders((int)orderStart.x, (int)orderStart.y))
                    {
                        Building building = Map.GetBuilding((int)orderStart.x, (int)orderStart.y);

                        if (building != null
                            && !CombatLogic.GetUnDestroBuilding.Contains(building.Type)
                            && !building.IsDestroyed
                            && !building.IsEditorObject
                            && !building.IsEnvironmentObstacle
                            && !building.IsDecoration)
                        {
                            HeroOrderKillUnitsNearBuilding(building, heroActive, true);
                        }
                    }

                    orderTap = false;
                }
            }
        }
    }

    /// <summary>
    /// For barracks, hero platforms and main buildings, the hero goes after the closest unit held
    /// by the building. Otherwise, or when no candidate is found, it targets the building itself.
    /// The path is reset first and recomputed last, so the new target takes effect at once.
    /// </summary>
    public void HeroOrderTargetUnitsNearBuilding(Building targetOrder, HeroUnit hero)
    {
        List<Unit> unitesNearForkillBuilding = new List<Unit>();

        if (targetOrder.Type == Building.BUILDING_TYPE.BARRACKS || targetOrder.Type == Building.BUILDING_TYPE.HERO_PLATFORM || targetOrder.Type == Building.BUILDING_TYPE.MAIN_BUILDING)//brarcks or main or platform
        {
            unitesNearForkillBuilding = ((BuildingHoldingUnits)targetOrder).GetUnitsList;
        }

        hero.heroSpecialBehavior = HeroUnit.HERO_SPECIAL_BEHAVIOR.MODE_ORDER;
        hero.ResetPath();
        hero.targetBuildingOrder = targetOrder;

        if (unitesNearForkillBuilding.Count == 0)
        {
            hero.TargetBuilding = targetOrder;
            hero.Target = null;
        }
        else
        {
            // GetClosestUnit squares the attack range and stops at the first unit within it. It
            // returns null while the unit set by SetCurrentUnit has a primary target building,
            // which sends the hero to the building.
            Unit candidateToKill = GetClosestUnit(unitesNearForkillBuilding, hero.DataPosX, hero.DataPosY, hero.AttackRange);
            if (candidateToKill != null)
            {
                if (hero.IsRanged)
                {
                    hero.TargetBuilding = null;
                    hero.Target = candidateToKill;
                }
                else
                {
                    // A melee hero attacks the building instead when the candidate stands on an
                    // unwalkable cell of a building that is not destroyed.
                    if (Map.GetBuilding(candidateToKill.DataPosX, candidateToKill.DataPosY) != null && !Map.IsWalkable(candidateToKill.DataPosX, candidateToKill.DataPosY, false) && !Map.IsBuildingDestro(candidateToKill.DataPosX, candidateToKill.DataPosY))
                    {
                        hero.TargetBuilding = targetOrder;
                        hero.Target = null;
                    }
                    else
                    {
                        hero.TargetBuilding = null;
                        hero.Target = candidateToKill;
                    }
                }
            }
            else
            {
                hero.TargetBuilding = targetOrder;
                hero.Target = null;
            }
        }

        hero.FindNewPath();
    }

    private void HeroOrderKillUnitsNearBuilding(Building targetOrder, HeroUnit hero, bool updPrefab)
    {
        HeroOrderTargetUnitsNearBuilding(targetOrder, hero);
        if (updPrefab)
        {
            AttackConditionalScript.Instance.HeroOrderMachine.SelectTargetForHeroes(hero, targetOrder);
        }
    }
    #endregion

    #region SPAWN UNIT

    /// <summary>
    /// Clamps the touch, then spawns on a random spawnable cell in the 3x3 block around it. This
    /// only happens while camera dragging is disabled, meaning the touch has not turned into a pan.
    /// </summary>
    void massSpawnUnit() //mass spawning
    {
        CheckSpawnArea();
        touchPosAutoSpawn = touchPos;

        if (AttackConditionalScript.IsInstnaceSet)
        {
            if ((int)touchPosAutoSpawn.Value.x < Map.MapWidth &&
                (int)touchPosAutoSpawn.Value.x >= 0 &&
                (int)touchPosAutoSpawn.Value.y < Map.MapHeight &&
                (int)touchPosAutoSpawn.Value.y >= 0)
            {
                touchPos = touchPosAutoSpawn.Value;

                // availableUnitsToSpawn.Count counts types in the dictionary, not ids. The &&
                // groups before ||, so an unspawnable cell alone shows the spawn border.
                if (!Map.CanSpawnUnit((int)touchPosAutoSpawn.Value.x, (int)touchPosAutoSpawn.Value.y) ||
                    availableUnitsToSpawn.Count == 0 && availableHeroesToSpawn.Count == 0)
                {
                    Map.ShowSpawnBorderInCombat(false, true);
                }
                else
                {
                    if (DraggableCamera.IsDisabled)
                    {
                        // The centre cell passed CanSpawnUnit just above, so the list always has
                        // at least one entry. Next(0, Count) never gets an empty range.
                        List<Vector2> candidatesPositions = new List<Vector2>();
                        for (int x = -1; x < 2; x++)
                        {
                            for (int y = -1; y < 2; y++)
                            {
                                if (touchPosAutoSpawn.Value.x + x >= 0 &&
                                    touchPosAutoSpawn.Value.x + x < Map.MapWidth &&
                                    touchPosAutoSpawn.Value.y + y >= 0 &&
                                    touchPosAutoSpawn.Value.y + y < Map.MapHeight &&
                                    Map.CanSpawnUnit((int)touchPosAutoSpawn.Value.x + x, (int)touchPosAutoSpawn.Value.y + y))
                                {
                                    candidatesPositions.Add(new Vector2(touchPosAutoSpawn.Value.x + x, touchPosAutoSpawn.Value.y + y));
                                }
                            }
                        }
                        touchPos = candidatesPositions[GetRandSpawnUnits.Next(0, candidatesPositions.Count)];
                        SpawnUnit();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Creates no visuals in Village. Otherwise it may add a ghost effect and, when showGrave is
    /// set, a grave object placed at the unit with z offset by 0.00001; it returns the grave or
    /// null.
    /// </summary>
    GameObject SpawnUnitCorpse(Unit unit, bool showGrave = true)
    {
        if (Main.gameplayType != GameplayType.Village)
        {
            Element misc = ElementManager.Get("MiscFolder");
            // Depth is refreshed first so the effect and grave use the unit's current z.
            unit.z = unit.UpdateDepth();
            if (unit.spawnGhostOnDeath)
            {
                var xEffect = XffectManager.GetXffect("FxPrefabs/xUnitDead", XffectManager.XffectType.UNIT_DEAD, misc.GetTransform);
                xEffect.transform.position = new Vector3(unit.position.x, unit.position.y, unit.transform.position.z);
            }
            if (showGrave)
            {
                GameObject unitDead = UnityEngine.Object.Instantiate(ResourceManager.GetResource("Unit/unit_dead")) as GameObject;
                unitDead.transform.position = new Vector3(unit.position.x, unit.position.y, unit.transform.position.z + 0.00001f);
                unitDead.transform.parent = misc.GetTransform;
                return unitDead;
            }
        }
        return null;
    }

    /// <summary>
    /// Builds the unit at the truncated touchPos. For HERO the heroID argument is replaced by
    /// heroSelected.Id. The first spawn in Combat zeroes the pre-attack timer.
    /// </summary>
    public Unit CreateUnitByType(Unit.UnitType type, int heroID = -1, int unitLevel = -1, bool isGuildUnit = false)
    {
        bool isFriendly = true;

        if (type == Unit.UnitType.HERO)
        {
            heroID = heroSelected.Id;
        }

        if (Main.gameplayType == GameplayType.Combat)
        {
            if (AttackConditionalScript.Instance.TimerBeginAttack > 0)
            {
                AttackConditionalScript.Instance.TimerBeginAttack = 0;
            }
        }

        if (type == Unit.UnitType.HERO)
        {
            HeroUnit hero = null;

            // Heroes with an entry in HeroScaleDictionary are created through ESRUnit.Create with
            // that scale; the others are created through HeroUnit.Create.
            if (HeroManager.HeroScaleDictionary.ContainsKey(heroID))
            {
                hero = ESRUnit.Create((int)touchPos.x, (int)touchPos.y, isFriendly, HeroManager.DictionaryOfHeroes[heroID], HeroManager.HeroScaleDictionary[heroID]);
            }
            else
            {
                hero = HeroUnit.Create((int)touchPos.x, (int)touchPos.y, isFriendly, HeroManager.DictionaryOfHeroes[heroID]);
            }

            if (HeroManager.ConditionOnSpawn.ContainsKey(heroID))
            {
                foreach(Condition condition in HeroManager.ConditionOnSpawn[heroID])
                {
                    hero.ApplyCondition(condition);
                }
            }

            // Cheat detection gets the clamped cell from the last touch, not the spawn position.
            CheatDetectionManager.OnUnitSpawn((int)realTouchPos.x, (int)realTouchPos.y);
            AnalyticsManager.LogUnitDeploy(hero);

            return hero;
        }
        else
        {
            int[] levels = GameData.Player.GetUnitLevels(type);

            Unit unit = Unit.Create(type, (int)touchPos.x, (int)touchPos.y, levels, isFriendly, -1, false);

            // Takes the oldest queued barrack level for this type, so levels are used in the order
            // they were queued.
            if (spawnUnitBarrackLevels.ContainsKey(type) && spawnUnitBarrackLevels[type].Count > 0)
            {
                unit.SetBarrackLevel(spawnUnitBarrackLevels[type][0]);
                spawnUnitBarrackLevels[type].RemoveAt(0);
            }

            CheatDetectionManager.OnUnitSpawn((int)realTouchPos.x, (int)realTouchPos.y);
            AnalyticsManager.LogUnitDeploy(unit);

            return unit;
        }
    }

    /// <summary>
    /// Acts only when type is the current selection. It spawns one unit or hero, spends one
    /// deployment through OnSpawn, and moves the selection to nextType once the current choice runs
    /// out.
    /// </summary>
    private void SpawnUnitByType(Unit.UnitType type, Unit.UnitType nextType)
    {
        if (unitSelected == type)
        {
            // A HERO selection with no hero chosen picks the first selectable hero, or falls back
            // to UNKNOWN.
            if (unitSelected == Unit.UnitType.HERO && heroSelected == null && availableHeroesToSpawn.Count > 0)
            {
                unitSelected = Unit.UnitType.UNKNOWN;

                for (int i = 0; i < availableHeroesToSpawn.Count; i++)
                {
                    if (CanBeSelected(availableHeroesToSpawn[i]))
                    {
                        unitSelected = Unit.UnitType.HERO;
                        heroSelected = availableHeroesToSpawn[i];
                        break;
                    }
                }
            }

            Unit unit = null;

            // Regular units spawn only while no hero is chosen. The popped queue id becomes the
            // unit's GS_UnitID.
            if (NumberOfAvailableUnitsToSpawn(type) > 0 && heroSelected == null && type != Unit.UnitType.HERO)
            {
                unit = CreateUnitByType(type, -1, -1, false);

                if (spawnedUnitCount.ContainsKey(type))
                {
                    spawnedUnitCount[type] += 1;
                }
                else
                {
                    spawnedUnitCount.Add(type, 1);
                }

                AddSpawnUnitEffect(unit.position.x, unit.position.y);
                teamFriendly.Add(unit);
                unit.GS_UnitID = RemoveAvailableUnitCounterSpawn(type);
                OnSpawn();

                if (NumberOfAvailableUnitsToSpawn(type) == 0)
                {
                    unitSelected = nextType;
                }
            }
            else
            {
                if (heroSelected != null)
                {
                    // The hero must not have spawned before this battle and must pass
                    // CanBeSelected.
                    if (!spawnedHeroes.ContainsKey(heroSelected.Id) && Instance.CanBeSelected(heroSelected))
                    {
                        if (spawnedUnitCount.ContainsKey(Unit.UnitType.HERO))
                        {
                            spawnedUnitCount[Unit.UnitType.HERO] += 1;
                        }
                        else
                        {
                            spawnedUnitCount.Add(Unit.UnitType.HERO, 1);
                        }

                        // Regular heroes count toward experience and take a slot in
                        // currentlySpawnedHeroes. Mercenaries are created at scale 1.25 and take
                        // no slot.
                        if (!heroSelected.IsMercenary)
                        {
                            unit = CreateUnitByType(type, -1, -1, false);
                            HeroManager.AddToHeroesViableForExp(heroSelected.Id);
                            currentlySpawnedHeroes.Add(heroSelected.HeroType, (HeroUnit)unit);
                        }
                        else
                        {
                            unit = ESRUnit.Create((int)touchPos.x, (int)touchPos.y, true, heroSelected, 1.25f);
                            if (Main.gameplayType == GameplayType.Combat)
                            {
                                if (AttackConditionalScript.Instance.TimerBeginAttack > 0)
                                {
                                    AttackConditionalScript.Instance.TimerBeginAttack = 0;
                                }
                            }
                        }

                        AddSpawnUnitEffect(unit.position.x, unit.position.y);
                        spawnedHeroes.Add(heroSelected.Id, (HeroUnit)unit);
                        teamFriendly.Add(unit);
                        // For HERO this returns 0 and removes heroSelected from the available
                        // list, so it cannot be spawned twice.
                        RemoveAvailableUnitCounterSpawn(type);
                        OnSpawn();

                        if (availableHeroesToSpawn.Count == 0)
                        {
                            unitSelected = nextType;
                            heroSelected = null;
                        }
                    }
                }
                else
                {
                    unitSelected = nextType;
                }
            }
            // A unit spawned while the portal is open heads straight into it.
            if (unit != null)
            {
                if (Portal.IsOpen)
                {
                    Portal portal = (Portal)Map.FindFirstBuildingByType(Building.BUILDING_TYPE.EDITOR_PORTAL);
                    unit.EnterPortal(portal);
                }
            }
            // Moves on to the next selectable hero. If none can be selected, unitSelected becomes
            // UNKNOWN and heroSelected keeps its old value.
            if (unitSelected == Unit.UnitType.HERO && availableHeroesToSpawn.Count > 0)
            {
                unitSelected = Unit.UnitType.UNKNOWN;

                for (int i = 0; i < availableHeroesToSpawn.Count; i++)
                {
                    if (CanBeSelected(availableHeroesToSpawn[i]))
                    {
                        unitSelected = Unit.UnitType.HERO;
                        heroSelected = availableHeroesToSpawn[i];
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Mercenaries are always allowed. Other heroes are refused if their HeroType is already on the
    /// field, or if 5 non-mercenary heroes are there.
    /// </summary>
    public bool CanBeSelected(Hero hero)
    {
        if (hero.IsMercenary)
        {
            return true;
        }

        if (currentlySpawnedHeroes.ContainsKey(hero.HeroType))
        {
            return false;
        }

        if (currentlySpawnedHeroes.Count >= MAX_HEROES_AT_ONCE)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Truncates and clamps touchPos onto a map cell in place, then reports whether that cell is
    /// both spawnable and walkable.
    /// </summary>
    private bool CheckSpawnArea()
    {
        int x = (int)touchPos.x;
        int y = (int)touchPos.y;

        {
            Map.ClampToBorders(ref x, ref y);

            touchPos.x = x;
            touchPos.y = y;
        }

        return Map.CanSpawnUnit((int)touchPos.x, (int)touchPos.y) &&
               Map.IsWalkable((int)touchPos.x, (int)touchPos.y, false);
    }

    /// <summary>
    /// Searches enum values from the second to the one before last for a type that still has ids,
    /// or the first selectable hero, in the order set by unitsBeforeHeroes. It leaves UNKNOWN when
    /// nothing is found.
    /// </summary>
    public void SelectNextUnit()
    {
        if (Instance.unitsBeforeHeroes)
        {
            unitSelected = Unit.UnitType.UNKNOWN;
            heroSelected = null;
            Unit.UnitType[] units = (Unit.UnitType[])Enum.GetValues(typeof(Unit.UnitType));
            for (int i = 1; i < units.Length - 1; i++)
            {
                if (NumberOfAvailableUnitsToSpawn(units[i]) > 0)
                {
                    unitSelected = units[i];
                    break;
                }
            }
            if (unitSelected == Unit.UnitType.UNKNOWN)
            {
                if (availableHeroesToSpawn.Count > 0)
                {
                    unitSelected = Unit.UnitType.UNKNOWN;

                    for (int i = 0; i < availableHeroesToSpawn.Count; i++)
                    {
                        if (CanBeSelected(availableHeroesToSpawn[i]))
                        {
                            unitSelected = Unit.UnitType.HERO;
                            heroSelected = availableHeroesToSpawn[i];
                            break;
                        }
                    }
                }
            }
        }
        else
        {
            if (availableHeroesToSpawn.Count > 0)
            {
                unitSelected = Unit.UnitType.UNKNOWN;

                for (int i = 0; i < availableHeroesToSpawn.Count; i++)
                {
                    if (CanBeSelected(availableHeroesToSpawn[i]))
                    {
                        unitSelected = Unit.UnitType.HERO;
                        heroSelected = availableHeroesToSpawn[i];
                        break;
                    }
                }
            }
            else
            {
                unitSelected = Unit.UnitType.UNKNOWN;
                heroSelected = null;
                Unit.UnitType[] units = (Unit.UnitType[])Enum.GetValues(typeof(Unit.UnitType));
                for (int i = 1; i < units.Length - 1; i++)
                {
                    if (NumberOfAvailableUnitsToSpawn(units[i]) > 0)
                    {
                        unitSelected = units[i];
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Looks for the next type after unitSelected, in numeric enum order and wrapping at the number
    /// of enum values, that still has something to spawn. That type is used as the fallback once
    /// the current selection runs out.
    /// </summary>
    private void SpawnUnit()
    {
        if (heroActive != null)
        {
            return;
        }

        if (MaxUnits > 0)
        {
            if (CheckSpawnArea())
            {
                Unit.UnitType[] units = (Unit.UnitType[])Enum.GetValues(typeof(Unit.UnitType));
                int next = (int)unitSelected;

                // Example: with unitSelected at 3, it checks 4, 5 and onward, wraps to 0, and
                // stops at the first match or back at 3. At value 9 the check uses the available
                // heroes instead of an id queue.
                do
                {
                    next++;
                    if (next >= units.Length)
                    {
                        next = 0;
                    }

                    if (next == 9)
                    {
                        if (availableHeroesToSpawn.Count > 0)
                        {
                            break;
                        }
                    }
                    else
                    {
                        if (NumberOfAvailableUnitsToSpawn((Unit.UnitType)next) > 0)
                        {
                            break;
                        }
                    }
                } while (next != (int)unitSelected);

                SpawnUnitByType(unitSelected, (Unit.UnitType)next);
            }
            else
            {
                Map.ShowSpawnBorderInCombat(false, true);
            }
        }
    }

    public static void AddSpawnUnitEffect(float posX, float posY)
    {
    }

    /// <summary>
    /// Each spawn spends one deployment.
    /// </summary>
    private void OnSpawn()
    {
        MaxUnits--;
    }

    /// <summary>
    /// Takes one deployment away from MaxUnits, exactly like OnSpawn.
    /// </summary>
    public void DespawnHero()
    {
        MaxUnits--;
    }

    #endregion

    #region GETTERS

    public Dictionary<Unit.UnitType, LinkedList<int>> GetAvailableUnitsToSpawn()
    {
        return availableUnitsToSpawn;
    }

    public List<Unit> GetListUnit(bool friendly)
    {
        if (friendly)
        {
            return teamFriendly;
        }
        else
        {
            return teamNotFriendly;
        }
    }

    public bool IsAnyFriendlyUnitAlive()
    {
        return teamFriendly.Count > 0;
    }

    public bool IsAnyNotFriendlyUnitAlive()
    {
        return teamNotFriendly.Count > 0;
    }

    public bool IsAnyUnitAlive(bool friendship)
    {
        if (friendship)
        {
            return IsAnyFriendlyUnitAlive();
        }
        else
        {
            return IsAnyNotFriendlyUnitAlive();
        }
    }

    public Unit GetClosestUnit(bool friendship, int dataPosX, int dataPosY, float range = -1)
    {
        if (friendship)
        {
            return GetClosestFriendlyUnit(dataPosX, dataPosY, range);
        }
        else
        {
            return GetClosestNotFriendlyUnit(dataPosX, dataPosY, range);
        }
    }

    public Unit GetClosestFriendlyUnit(int dataPosX, int dataPosY, float range = -1)
    {
        return GetClosestUnit(teamFriendly, dataPosX, dataPosY, range);
    }

    public Unit GetClosestNotFriendlyUnit(int dataPosX, int dataPosY, float range = -1)
    {
        return GetClosestUnit(teamNotFriendly, dataPosX, dataPosY, range);
    }

    /// <summary>
    /// Squares range for comparison with squared grid distances. The default -1 becomes 1, so it
    /// stops early at any unit within one cell. Example: range 3 gives 9, and a unit at offset (2,
    /// 2) scores 8 and is returned even if a nearer one comes later in the list.
    /// </summary>
    public Unit GetClosestUnit(List<Unit> units, int dataPosX, int dataPosY, float range = -1)
    {
        range *= range;
        Unit closestUnit = null;
        float closestDistance = Single.MaxValue;

        // Returns null without searching while the unit set by SetCurrentUnit has no home and has
        // a primary target building.
        if (!IsAnyPrimaryTargetBuildingForUnitExist())
        {
            foreach (Unit unit in units)
            {
                bool skipThisTarget = false;
                if (!unit.IsDead && !unit.IsJumping && !unit.Stealth)
                {
                    if (ignoringTarget.ContainsKey(unit))
                    {
                        if (ignoringTarget[unit] == new Vector2(unit.DataPosX, unit.DataPosY))
                        {
                            skipThisTarget = true;
                        }
                        else
                        {
                            ignoringTarget.Remove(unit);
                        }
                    }
                    if (!skipThisTarget)
                    {
                        float deltaX = unit.DataPosX - dataPosX;
                        float deltaY = unit.DataPosY - dataPosY;

                        float currentMag = deltaX * deltaX + deltaY * deltaY;

                        if (closestDistance > currentMag)
                        {
                            closestDistance = currentMag;
                            closestUnit = unit;
                            if (closestDistance <= range)
                            {
                                break;
                            }
                        }
                    }
                }
            }
        }

        return closestUnit;
    }

    public Unit GetClosestFriendlyUnitInRange(int dataPosX, int dataPosY, Vector2 rangeCenter, float range)
    {
        return GetClosestUnitInRange(teamFriendly, dataPosX, dataPosY, rangeCenter, range);
    }

    public Unit GetClosestNotFriendlyUnitInRange(int dataPosX, int dataPosY, Vector2 rangeCenter, float range)
    {
        return GetClosestUnitInRange(teamNotFriendly, dataPosX, dataPosY, rangeCenter, range);
    }

    /// <summary>
    /// Ranks units by squared grid distance from the given cell, but only counts those inside the
    /// ellipse around rangeCenter. It has no early exit and no primary-building check.
    /// </summary>
    private Unit GetClosestUnitInRange(List<Unit> units, int dataPosX, int dataPosY, Vector2 rangeCenter, float range)
    {
        Unit closestUnit = null;
        float closestDistance = Single.MaxValue;
        foreach (Unit unit in units)
        {
            bool skipThisTarget = false;
            if (!unit.IsDead && !unit.IsJumping && !unit.Stealth)
            {
                if (ignoringTarget.ContainsKey(unit))
                {
                    if (ignoringTarget[unit] == new Vector2(unit.DataPosX, unit.DataPosY))
                    {
                        skipThisTarget = true;
                    }
                    else
                    {
                        ignoringTarget.Remove(unit);
                    }
                }

                if (!skipThisTarget)
                {
                    float deltaX = unit.DataPosX - dataPosX;
                    float deltaY = unit.DataPosY - dataPosY;

                    float currentMag = deltaX * deltaX + deltaY * deltaY;

                    if (closestDistance > currentMag && SpecialMath.EllipticalCollision(rangeCenter, unit.position, range))
                    {
                        closestDistance = currentMag;
                        closestUnit = unit;
                    }
                }
            }
        }

        return closestUnit;
    }

    public List<Unit> GetSomeRandomUnitInRange(int numberOfUnits, Vector2 rangeCenter, float range, bool friendly,
        Unit.UnitType uType = Unit.UnitType.UNKNOWN)
    {
        if (friendly)
        {
            return GetSomeRandomFriendlyUnitInRange(numberOfUnits, rangeCenter, range, uType);
        }
        else
        {
            return GetSomeRandomNotFriendlyUnitInRange(numberOfUnits, rangeCenter, range, uType);
        }
    }

    public List<Unit> GetSomeRandomFriendlyUnitInRange(int numberOfUnits, Vector2 rangeCenter, float range,
        Unit.UnitType uType)
    {
        return GetSomeRandomUnitsInRange(numberOfUnits, teamFriendly, rangeCenter, range, uType);
    }

    public List<Unit> GetSomeRandomNotFriendlyUnitInRange(int numberOfUnits, Vector2 rangeCenter, float range,
        Unit.UnitType uType)
    {
        return GetSomeRandomUnitsInRange(numberOfUnits, teamNotFriendly, rangeCenter, range, uType);
    }

    /// <summary>
    /// Takes matching units in list order, not at random. The count check runs after each unit, so
    /// a numberOfUnits of zero still lets the first unit be added.
    /// </summary>
    private List<Unit> GetSomeRandomUnitsInRange(int numberOfUnits, List<Unit> units, Vector2 rangeCenter, float range,
        Unit.UnitType uType)
    {
        List<Unit> selectedUnitsInRange = new List<Unit>();

        foreach (Unit unit in units)
        {
            if (!unit.IsDead)
            {
                if (SpecialMath.EllipticalCollision(rangeCenter, new Vector2(unit.position.x, unit.position.y),
                    range))
                {
                    if (uType == Unit.UnitType.UNKNOWN || uType == unit.Type)
                    {
                        selectedUnitsInRange.Add(unit);
                    }
                }
            }

            if (selectedUnitsInRange.Count >= numberOfUnits)
            {
                break;
            }
        }

        return selectedUnitsInRange;
    }

    public bool IsAnyNotFriendlyBuildingExist()
    {
        return CombatLogic.returnCountEnemyBuildingList() > 0;
    }

    /// <summary>
    /// Uses the target list of the unit set through SetCurrentUnit, so that unit must be set before
    /// calling.
    /// </summary>
    public Building GetClosestNotFriendlyBuilding(int dataPosX, int dataPosY)
    {
        return GetClosestBuilding(currentUnit.SpecialBuildingListTarget(), dataPosX, dataPosY);
    }

    /// <summary>
    /// Plain squared distance from the cell to each building's Position. The first building found
    /// keeps a tie, and the result is null for an empty list.
    /// </summary>
    private Building GetClosestBuilding(List<Building> buildnigs, int dataPosX, int dataPosY)
    {
        Building closestBuilding = null;
        float closestDistance = Single.MaxValue;

        foreach (Building building in buildnigs)
        {
            float deltaX = building.Position.x - dataPosX;
            float deltaY = building.Position.y - dataPosY;

            float currentMag = deltaX * deltaX + deltaY * deltaY;

            if (closestDistance > currentMag)
            {
                closestDistance = currentMag;
                closestBuilding = building;
            }
        }

        return closestBuilding;
    }

    #endregion

    #region DEV OPTIONS

    /// <summary>
    /// Option 1 kills friendly units, 2 kills enemies and 3 kills both. Resurrection is forbidden
    /// first, so Update removes them for good on the next frame.
    /// </summary>
    public void DevOptionsKillUnits(int option)
    {
        if (option == 1 || option == 3)
        {
            foreach (Unit unit in teamFriendly)
            {
                unit.DevForbidResurrect();

                unit.CurrentHealth = 0;
            }
        }

        if (option == 2 || option == 3)
        {
            foreach (Unit unit in teamNotFriendly)
            {
                unit.DevForbidResurrect();

                unit.CurrentHealth = 0;
            }
        }
    }

    public void DevNukeBoss()
    {
        foreach (Unit unit in teamNotFriendly)
        {
            if (unit.IsAlive && unit is BossUnit)
            {
                // Hits the first living boss for the max health times the 0.2 constant, rounded
                // up: 1003 max health gives 200.6, so 201. The explosion effect is destroyed after
                // 5 s.
                unit.Hit(Mathf.CeilToInt(unit.MaxHealth * timeToStartMassSpawnConst), null, Unit.DAMAGE_SOURCE_FLAG.NONE);
                GameObject prefab = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load<GameObject>("Prefabs/MasterExploder"));
                UnityEngine.Object.Destroy(prefab, 5f);
                prefab.transform.parent = (unit as BossUnit).EffectSafeRoot.transform;
                prefab.transform.localPosition = new Vector3(0f, 0f, -1f);

                break;
            }
        }
    }

    #endregion

    #region WIN LOGIC

    /// <summary>
    /// Only the first call ends the battle. Later calls only reopen an already created summary
    /// window. finishBattle is set before the cheat-detection callback, so units stop updating
    /// right away.
    /// </summary>
    public void EndCombat(bool isWin, bool manualQuit = false)
    {
        if (finishBattle)
        {
            if (ElementManager.Get<SummaryWindow>("WindowType." + WindowType.SUMMARY).IsAlreadyCreated)
            {
                WindowManager.OpenWindow(WindowType.SUMMARY, true); //чтобы при лавовых кирпичах не успела закрыться анимация
            }

            return;
        }

        finishBattle = true;

        CheatDetectionManager.OnFinishCombat(() => RealCombatEnd(isWin, manualQuit));
    }

    /// <summary>
    /// Runs once cheat detection finishes. It updates task progress, corrects the win flag for
    /// dungeons, stores dungeon progress or opens the summary, and clears the dungeon id last.
    /// </summary>
    private void RealCombatEnd(bool isWin, bool manualQuit)
    {
        if (Main.gameplayType == GameplayType.Combat)
        {
            if (Main.selectedType == Main.COMBAT_TYPE.RANDOM || Main.selectedType == Main.COMBAT_TYPE.WILD_HUNT)
            {
                if (TasksManager.ContainsTask(TasksManager.TaskID.TASK48) && isWin) //Используйте %% раза %%
                {
                    TasksManager.AbstractTask task48 = TasksManager.GetTaskByID(TasksManager.TaskID.TASK48);
                    Unit.UnitType task48unittype = task48.parameters[0].ToEnum<Unit.UnitType>();
                    // TASK48 counts only if the task's unit type was spawned at least once this
                    // battle.
                    if (spawnedUnitCount.ContainsKey(task48unittype))
                    {
                        TasksManager.IncreaseProgress(TasksManager.TaskID.TASK48, 1);
                    }

                }

                if (TasksManager.ContainsTask(TasksManager.TaskID.TASK49) && AttackConditionalScript.Instance.Percent == 1.0f)//Используйте %% раза %% в своей атаке
                {
                    TasksManager.AbstractTask task49 = TasksManager.GetTaskByID(TasksManager.TaskID.TASK49);
                    Unit.UnitType task49unittype = task49.parameters[0].ToEnum<Unit.UnitType>();
                    if (spawnedUnitCount.ContainsKey(task49unittype))
                    {
                        TasksManager.IncreaseProgress(TasksManager.TaskID.TASK49, 1);
                    }
                }

                if (TasksManager.ContainsTask(TasksManager.TaskID.TASK60) && isWin)
                {
                    // TASK60 rewards a win with no hero spawned.
                    if (!spawnedUnitCount.ContainsKey(Unit.UnitType.HERO) || (spawnedUnitCount.ContainsKey(Unit.UnitType.HERO) && spawnedUnitCount[Unit.UnitType.HERO] == 0))
                    {
                        TasksManager.IncreaseProgress(TasksManager.TaskID.TASK60, 1);
                    }
                }

                if (TasksManager.ContainsTask(TasksManager.TaskID.TASK61) && isWin) //Выиграйте %% в своей атаке
                {
                    TasksManager.AbstractTask task61 = TasksManager.GetTaskByID(TasksManager.TaskID.TASK61);
                    int parameter = task61.parameters[0].ToInt();
                    // TASK61 needs the number of heroes spawned to equal the task's first
                    // parameter exactly.
                    if (spawnedUnitCount.ContainsKey(Unit.UnitType.HERO) && spawnedUnitCount[Unit.UnitType.HERO] == parameter)
                    {
                        TasksManager.IncreaseProgress(TasksManager.TaskID.TASK61, 1);
                    }
                }
            }
        }

        ElementManager.Get<SummaryWindow>("WindowType." + WindowType.SUMMARY).dungeonName = Main.DungeonID;

        if (DungeonHelper.IsBossMode)
        {
            // In boss mode a win means no enemies are left, whatever the caller passed.
            isWin = teamNotFriendly.Count == 0;

            if (isWin && TasksManager.ContainsTask(TasksManager.TaskID.TASK106))
            {
                // Example: 60 left on the attack timer gives 180 - 60 = 120, which must not be
                // more than the task's parameter.
                if (180f - AttackConditionalScript.Instance.GetTimerAttack <= Int32.Parse(TasksManager.GetTaskByID(TasksManager.TaskID.TASK106).parameters[0]))
                {
                    TasksManager.IncreaseProgress(TasksManager.TaskID.TASK106, 1); 
                }
            }

        }
        else if (DungeonHelper.IsDungeon)
        {
            // In other dungeons a win means a unit reached the portal.
            isWin = AnyUnitEnteredPortal;
        }

        wasLastBattleWin = isWin;

        if (Main.gameplayType == GameplayType.Combat && Main.selectedType == Main.COMBAT_TYPE.DUNGEON)
        {
            if (!fullWipe)
            {
                string currentDungeonName = Main.DungeonID;

                // Loot totals are overwritten while XP is added, so XP adds up over a chain of
                // dungeons.
                DungeonHelper.StoredPrimary = AttackConditionalScript.Instance.GetAmountOfStolenPrimary();
                DungeonHelper.StoredSecondary = AttackConditionalScript.Instance.GetAmountOfStolenSecondary();

                DungeonHelper.StoredXP += HeroManager.RawExperienceToBeEarned;

                string nextDungeon = DungeonHelper.GetNextDungeon(currentDungeonName);

                // Unless the player quit by hand, a next dungeon is entered straight away, behind
                // a clear lock with no minimum time.
                if (!manualQuit && nextDungeon != null)
                {
                    LockItem lockItem = GlobalLock.Create();
                    lockItem.shieldColor = new Color(0, 0, 0, 0);
                    lockItem.minimalTime = 0;
                    lockItem.showSnake = false;

                    GS_Events.RequestEvent(GS_Events.HeroDungeonWin, currentDungeonName, HeroManager.HeroesViableForExp.ToArray(), AttackConditionalScript.Instance.Percent, lockItem);

                    DungeonHelper.RequestEnterDungeonEvent(nextDungeon, Main.DungeonType);
                }
                else
                {
                    DungeonHelper.RequestFinishDungeonEvent(Main.DungeonID, isWin);
                }
            }
            else
            {
                // After a wipe with a next dungeon still ahead, the battle counts as lost whatever
                // isWin says.
                if (Main.DungeonID != null && DungeonHelper.GetNextDungeon(Main.DungeonID) != null)
                {
                    wasLastBattleWin = false;
                }

                ElementManager.Get<SummaryWindow>("WindowType." + WindowType.SUMMARY).Open();
                DungeonHelper.RequestFinishDungeonEvent(Main.DungeonID, isWin);
            }
        }
        else
        {
            ElementManager.Get<SummaryWindow>("WindowType." + WindowType.SUMMARY).Open();
        }
        // Cleared only after every use above; the summary window already got its own copy as
        // dungeonName.
        Main.DungeonID = null;
    }
    #endregion

    /// <summary>
    /// Static, but it reaches the singleton for the mercenary, so instance must exist. Only the
    /// mercenary adds a deployment here; platform heroes do not raise MaxUnits in this method.
    /// </summary>
    public static void PreparationToCombat(bool skipMercenary = false)
    {
        availableHeroesToSpawn = new List<Hero>();

        List<int> heroIds = HeroManager.GetHeroesSelectedOnPlatforms;
        for (int i = 0; i < heroIds.Count; i++)
        {
            availableHeroesToSpawn.Add(HeroManager.DictionaryOfHeroes[heroIds[i]]);
        }

        if (!MercenaryManager.MercenaryExpired && !skipMercenary)
        {
            availableHeroesToSpawn.Add(MercenaryManager.FabricateHero());
            instance.MaxUnits++;
        }
    }

    public int CountFriendlyUnits()
    {
        return teamFriendly.Count;
    }

    /// <summary>
    /// True as soon as a non-hero unit is found, or a player-spawned hero that is not respawning
    /// and whose id is not -10000.
    /// </summary>
    public bool CheckIfCanStartAttack()
    {
        foreach (Unit unit in teamFriendly)
        {
            if (unit.Type != Unit.UnitType.HERO)
            {
                return true;
            }

            HeroUnit heroUnit = (HeroUnit)unit;
            if (!heroUnit.Hero.IsRespawning && heroUnit.Hero.Id != -10000 && heroUnit.SpawnSource == Unit.SPAWN_SOURCE.PLAYER)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// True only when a current unit is set, has no home, and reports a primary target building.
    /// </summary>
    private bool IsAnyPrimaryTargetBuildingForUnitExist()
    {
        if (currentUnit != null)
        {
            if (currentUnit.myHome == null)
            {
                return currentUnit.IsAnyPrimaryTargetBuilding();
            }
        }

        return false;
    }

    /// <summary>
    /// Clears conditions on every unit in both teams, dead ones still in the lists included.
    /// </summary>
    public void ClearUnitConditions()
    {
        foreach (Unit unit in teamFriendly)
        {
            unit.ClearConditions();
        }
        foreach (Unit unit in teamNotFriendly)
        {
            unit.ClearConditions();
        }
    }
}
