/*
 * Static session state for dungeon attacks, shared by the dungeon, boss, uber and ultra-boss
 * variants. Load fills the visited-dungeon scores from server data and then runs any callbacks
 * queued through AddOnLoadExecution. RequestEnterDungeonEvent asks the server to switch gameplay
 * and defers setting the map-kind flags until that switch happens. The flags, the Stored values
 * and the dead-unit lists then drive the mode properties. RequestFinishDungeonEvent reads them
 * back to build the finish payload, which differs for uber maps and for the other modes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GameSparks.Core;
using GameSparks.Api.Messages;
 
public class DungeonHelper
{
    #region CAN BE SERIALIZED
    public static GSData savedBossHP = null;
    public static List<BossUnit> bossUnits = new List<BossUnit>();
    public static Dictionary<Bottle, int> dungeonRewards = null;
    #endregion

    #region SHOULD BE IN SPECIAL LEVEL SCENE
    public static int TotalUberHealth = 0;
    public static int InitialUberHealth = 0;
    public static GSData StoredUberData = null;
    #endregion

    /// <summary>
    /// The map name, as the script \"DungeonMapWindow\" uses it
    /// also that's how the maps are actually called
    /// </summary>
    public enum MapName
    {
        /// <summary>
        /// Regular maps are numbered dungeon times 100 plus room, so Dungeon3R5 is 3*100+5 = 305.
        /// Bosses use 100000 plus their number, and uber maps use 10000000 plus theirs.
        /// </summary>
        Dungeon1R1 = 101,
        Dungeon1R2 = 102,
        Dungeon1R3 = 103,
        Dungeon1R4 = 104,
        Dungeon1R5 = 105,
        Dungeon1R6 = 106,
        Dungeon1R7 = 107,
        Dungeon1R8 = 108,
        Dungeon2R1 = 201,
        Dungeon2R2 = 202,
        Dungeon2R3 = 203,
        Dungeon2R4 = 204,
        Dungeon2R5 = 205,
        Dungeon2R6 = 206,
        Dungeon2R7 = 207,
        Dungeon2R8 = 208,
        Dungeon3R1 = 301,
        Dungeon3R2 = 302,
        Dungeon3R3 = 303,
        Dungeon3R4 = 304,
        Dungeon3R5 = 305,
        Dungeon3R6 = 306,
        Dungeon3R7 = 307,
        Dungeon3R8 = 308,
        Dungeon4R1 = 401,
        Dungeon4R2 = 402,
        Dungeon4R3 = 403,
        Dungeon4R4 = 404,
        Dungeon4R5 = 405,
        Dungeon4R6 = 406,
        Dungeon4R7 = 407,
        Dungeon4R8 = 408,
        BOSS1 = 100001,
        BOSS2 = 100002,
        BOSS3 = 100003,
        BOSS4 = 100004,
        BOSS5 = 100005,
        BOSS6 = 100006,
        BOSS7 = 100007,
        BOSS8 = 100008,
        BOSS9 = 100009,
        BOSS10 = 100010,
        BOSS11 = 100011,
        BOSS12 = 100012,
        BOSS13 = 100013,
        BOSS14 = 100014,
        ULTRA_BOSS1 = 110001,
        UBER01 = 10000001,
        UBER02 = 10000002,
        UBER03 = 10000003,
        UBER04 = 10000004,
        TUTORIAL_MAP = 1000000001
    }

    #region VARS
    /// <summary>
    /// Maps a dungeon ID to its score. A key that is present means the dungeon was visited, and a
    /// value above zero means it was completed.
    /// </summary>
    private static Dictionary<string, int> visitedDungeons = new Dictionary<string, int>();
    /// <summary>
    /// Callbacks queued to run once, at the end of the next Load.
    /// </summary>
    private static List<SimpleDelegate> executeOnLoad = new List<SimpleDelegate>();
    public static int StoredPrimary { get; set; }
    public static int StoredSecondary { get; set; }
    public static int StoredXP { get; set; }
    public static IEnumerable<object> StoredUnits { get; set; }
    public static IEnumerable<object> StoredSelectedHeroes { get; set; }
    public static bool IsFirstDungeon { get; set; }

    #region POSTBATTLE
    public static List<Unit> PlayerDeadUnits = new List<Unit>();
    public static List<Unit> EnemyDeadUnits = new List<Unit>();
    public static List<Hero> PlayerDeadHeroes = new List<Hero>();
    public static List<Hero> EnemyDeadHeroes = new List<Hero>();
    #endregion

    /// <summary>
    /// These three flags are written only by the delegate built in RequestEnterDungeonEvent, so
    /// they describe the most recently entered map.
    /// </summary>
    private static bool onBossMap        = false;
    private static bool onUberMap        = false;
    private static bool onUltraBossMap   = false;
    public  static bool bossPremiumEnter = false;

    //SyncEvent
    public static long UltraDamageCounter = 0;


    public static List<MagicManager.MAGIC_TYPE> UsedSpells = new List<MagicManager.MAGIC_TYPE>();

    public static bool GetOnBossMap
    {
        get { return onBossMap; }
    }

    public static bool GetOnUberMap
    {
        get { return onUberMap; }
    }

    public static bool GetOnUltraBossMap
    {
        get { return onUltraBossMap; }
    }

    public static bool IsBossMode
    {
        // Both boss maps and ultra-boss maps count as boss mode, so IsBossMode and IsUltraBossMode
        // can be true together.
        get { return Main.gameplayType == GameplayType.Attack && Main.selectedType == Main.COMBAT_TYPE.DUNGEON && (onBossMap || onUltraBossMap); }
    }

    public static bool IsUberMode
    {
        get { return Main.gameplayType == GameplayType.Attack && Main.selectedType == Main.COMBAT_TYPE.DUNGEON && onUberMap; }
    }

    public static bool IsUltraBossMode
    {
        get { return Main.gameplayType == GameplayType.Attack && Main.selectedType == Main.COMBAT_TYPE.DUNGEON && onUltraBossMap; }
    }

    public static bool IsDungeon
    {
        // True only for a dungeon attack in which none of the boss, uber or ultra-boss flags is
        // set.
        get { return Main.gameplayType == GameplayType.Attack && Main.selectedType == Main.COMBAT_TYPE.DUNGEON && !onUberMap && !onBossMap && !onUltraBossMap; }
    }

    static string lastKnownMapName = null;
    public static string LastKnownMapName
    {
        get{ return lastKnownMapName; }
        // A null assignment is ignored, so the last non-null name survives.
        set{ if(value != null) lastKnownMapName = value; }
    }
    #endregion

    public static void Load(IDictionary<string, object> data)
    {
        // The old scores are cleared first, so keys that are missing from the new data no longer
        // count as visited.
        visitedDungeons.Clear();
        
        foreach (KeyValuePair<string, object> entry in data)
            visitedDungeons.Add(entry.Key, entry.Value.ToInt(0));
        
        // The callbacks run after the scores are filled, so they can query WasDungeonVisited and
        // GetDungeonScore. Clearing the list afterwards means each callback runs on one Load only.
        foreach (var onLoadDelegate in executeOnLoad)
            onLoadDelegate();
        
        executeOnLoad.Clear();
    }

    /// <summary>
    /// Resets the rewards, bosses, scores, queued callbacks and ultra damage. It leaves the Stored
    /// values, the dead lists and the uber health fields unchanged.
    /// </summary>
    public static void Unload()
    {
        bossUnits.Clear();
        dungeonRewards = null;
        visitedDungeons.Clear();
        executeOnLoad.Clear();
        UltraDamageCounter = 0;
    }

    public static void OnDungeonLoaded()
    {
        // Sums the character codes of the dungeon ID, so the same ID always gives the same number.
        // For example, "AB" gives 65+66 = 131.
        int magicNum = 0;
        foreach(char c in Main.DungeonID)
            magicNum += c;

        Map.PlaceDungeonTilesUnderBuildings(magicNum);
    }

    public static void AddOnLoadExecution(SimpleDelegate simpleDelegate)
    {
        executeOnLoad.Add(simpleDelegate);
    }

    public static bool WasDungeonVisited(string dungeonID)
    {
        return visitedDungeons.ContainsKey(dungeonID);
    }

    public static bool WasDungeonCompleted(string dungeonID)
    {
        // A missing ID and a score of 0 both count as not completed. For example, a stored score
        // of 2 counts as completed.
        return visitedDungeons.ContainsKey(dungeonID) && visitedDungeons[dungeonID] > 0;
    }

    public static int GetDungeonScore(string dungeonID)
    {
        return visitedDungeons.ContainsKey(dungeonID) ? visitedDungeons[dungeonID] : 0;
    }

    /// <summary>
    /// Returns a dungeon contribution rate for a type of resource based on upgrade.
    /// </summary>
    public static float GetRewardMultiplier(Building.COST_TYPE type)
    {
        float upgradePower = 0;

        // Resource types other than primary and secondary keep upgradePower at 0, so they get a
        // multiplier of 0.
        switch(type)
        {
            case Building.COST_TYPE.PRIMARY_RESOURCE:
                upgradePower = GameData.Player.GetGuildMod(GuildUpgradeConfig.GUILD_UPGRADE.GUILD_PRIMARY);
                break;
            case Building.COST_TYPE.SECONDARY_RESOURCE:
                upgradePower = GameData.Player.GetGuildMod(GuildUpgradeConfig.GUILD_UPGRADE.GUILD_SECONDARY);
                break;
        }
        
        // For example, a guild modifier of 2 gives 0.1 * 2 = 0.2.
        return 0.1f * upgradePower;
    }

    public static string GetNextDungeon(string currentDungeon)
    {
        return null;
    }

    public static IDictionary<string, object> GetDungeonJson(string dungeonFile)
    {
        // The file string is turned into a MapName, and that value keys the cache lookup.
        return CacheManager.GetCache((MapName)dungeonFile.ToEnum<MapName>());
    }

    public static void RequestEnterDungeonEvent(string dungeonID, string dungeonType, bool clearData = true, bool isBoss = false, bool bossPremiumEnter = false, bool isUberMode = false, bool isUltraBoss = false)
    {
        // Shows the sync shield before the request is sent.
        ElementManager.Get("SyncEventShield").GetComponent<ServerSyncScript>().Show();

        // This delegate travels with the event, so the flags and the reset below apply when it is
        // invoked, not when this method returns.
        SimpleDelegate changeGamePlay = () =>
        {
            IsFirstDungeon = false;
            onBossMap = isBoss;
            onUberMap = isUberMode;
            onUltraBossMap = isUltraBoss;

            if (clearData)
            {
                StoredPrimary = 0;
                StoredSecondary = 0;
                StoredXP = 0;
                StoredUnits = null;
                StoredSelectedHeroes = null;
                PlayerDeadUnits.Clear();
                EnemyDeadUnits.Clear();
                PlayerDeadHeroes.Clear();
                EnemyDeadHeroes.Clear();
                UsedSpells.Clear();
                // IsFirstDungeon ends up true only when clearData is set.
                IsFirstDungeon = true;
            }
        };

        // The bossPremiumEnter parameter is forwarded in the event arguments. The static field of
        // the same name is not touched here.
        GS_Events.RequestEvent(GS_Events.ChangeGameplayType, new object[] {GameplayType.Attack, dungeonID, Main.COMBAT_TYPE.DUNGEON, dungeonType, bossPremiumEnter, changeGamePlay});
    }

    public static void RequestFinishDungeonEvent(string dungeonID, bool isWin)
    {
        // Without a dungeon ID or an attack-conditions instance there is nothing to report, so no
        // lock is created and no event is sent.
        if (dungeonID == null || !AttackConditionalScript.IsInstnaceSet)
            return;
        
        var globalLock = GlobalLock.Create();
        // The lock uses a transparent shield, no minimum time and no snake.
        globalLock.shieldColor = new UnityEngine.Color(0, 0, 0, 0);
        globalLock.minimalTime = 0;
        globalLock.showSnake = false;

        long destructionCount = AttackConditionalScript.Instance.GetDestructionCount();
        
        float percentDestruction = AttackConditionalScript.Instance.Percent;
        IDictionary<string, object> bossHP = null;
        if(IsBossMode)
        {
            // In boss mode, destruction and percentage come from win or loss alone. A win forces 3
            // and 1 and grants the full XP and trophies, while a loss reports 0 for both.
            if(isWin)
            {
                destructionCount = 3;
                percentDestruction = 1;
                AttackConditionalScript.Instance.XP = AttackConditionalScript.Instance.XPToWin;
                AttackConditionalScript.Instance.Trophies = AttackConditionalScript.Instance.TrophiesToWin;
            }
            else
            {
                destructionCount = 0;
                percentDestruction = 0;
            }
            
            bossHP = new Dictionary<string, object>();
            // Each boss is keyed as "ID_" plus its hero ID. A dead boss reports 0 health instead
            // of its last value.
            foreach(var item in bossUnits)
                bossHP.Add("ID_" + item.Hero.Id, item.IsAlive ? item.CurrentHealth : 0);
        }

        List<int> deadSoldiers = new List<int>();
        foreach(var deadHero in PlayerDeadHeroes)
            deadSoldiers.Add(deadHero.Id);

        if (IsUberMode)
        {
            int leftUberDragonHealth = 0;
            var mapData = new Dictionary<string, object>();
            foreach(Building b in Map.ListAllBuildings())
            {
                // Skips buildings that have no server ID, are moats or are already destroyed.
                // Surviving walls still get a map entry, but their health is not added to the
                // remaining total.
                if (b.GS_BuildingID == -1 || b.Type == Building.BUILDING_TYPE.MOAT || b.CurrentHealth == 0)
                    continue;

                // Each map entry stores the remaining health fraction. For example, 300 of 400
                // gives 0.75.
                mapData.Add("ID_" + b.GS_BuildingID, (float)((float)b.CurrentHealth / (float)b.MaxHealth));
                if (b.Type != Building.BUILDING_TYPE.WALL)
                {
                    leftUberDragonHealth += b.CurrentHealth;
                }
            }
            
            var UnitData = new Dictionary<string, object>();
            var HeroData = new Dictionary<string, object>();
            foreach (Unit unit in UnitManager.Instance.GetTeamNotFriendly)
            {
                if (unit.CurrentHealth == 0)
                    continue;

                #region HERO
                // Heroes are stored by the server ID of their home building, with health fraction
                // and energy. Only naturally spawned heroes are reported.
                if (unit is HeroUnit)
                {
                    //data transfer ignore players heroes
                    if (unit.SpawnSource != Unit.SPAWN_SOURCE.NATURAL)
                        continue;

                    var heroData = new Dictionary<string, object>();
                    heroData.Add("HP", (float)(unit.CurrentHealth / (float)unit.MaxHealth));
                    heroData.Add("EN", (unit as HeroUnit).CurrentEnergy);
                    HeroData.Add("ID_" + unit.myHome.GS_BuildingID, heroData);
                    leftUberDragonHealth += unit.CurrentHealth;
                    continue;
                }
                #endregion

                #region UNIT
                // Units without a server ID are not reported and do not count toward the remaining
                // health.
                if (unit.GS_UnitID == -1)
                    continue;
                
                UnitData.Add("ID_" + unit.GS_UnitID, (float)(unit.CurrentHealth / (float)unit.MaxHealth));
                leftUberDragonHealth += unit.CurrentHealth;
                #endregion
            }

            var dungeonData = new Dictionary<string, object>();
            dungeonData.Add("MAP", mapData);
            dungeonData.Add("UNIT", UnitData);
            dungeonData.Add("HERO", HeroData);

            GSData syncUberData = new GSData(dungeonData);
            
            float percent;
            
            // If either total is zero, the run reports 100 percent.
            if(TotalUberHealth == 0 || leftUberDragonHealth == 0)
                percent = 100;
            else
            {
                // For example, with TotalUberHealth 1000 and 250 left, fill is 0.75 and percent is
                // 75.
                float fillAmount = 1f - UnityEngine.Mathf.Clamp01(leftUberDragonHealth / (float)TotalUberHealth);
                percent = UnityEngine.Mathf.Clamp(fillAmount * 100, 0, 100);
            }
            
            if(TasksManager.ContainsTask(TasksManager.TaskID.TASK62))
            {
                int expectedPercent = TasksManager.GetTaskByID(TasksManager.TaskID.TASK62).parameters[0].ToInt(0);
                
                float fillAmount = 1f - UnityEngine.Mathf.Clamp01(leftUberDragonHealth / (float)TotalUberHealth);
                float currentPercent = UnityEngine.Mathf.Clamp(fillAmount * 100, 0, 100);
                
                // This is the share that was already destroyed when the attack began, floored.
                // With InitialUberHealth 800 of 1000 it gives 20, so reaching 75 means 55 points
                // were gained in this run. The task progresses when that gain meets the task's
                // first parameter.
                float defaultFillAmount = 1f - UnityEngine.Mathf.Clamp01(InitialUberHealth / (float)TotalUberHealth);
                float defaultPercentTMP = UnityEngine.Mathf.Clamp((float)UnityEngine.Mathf.FloorToInt(defaultFillAmount*100), 0, 100);
                
                if(currentPercent - defaultPercentTMP >= expectedPercent)
                    TasksManager.IncreaseProgress(TasksManager.TaskID.TASK62, 1, 0, false, null, true);            
            }
            
            // For example, (800 - 250) / 1000 gives a damageDelta of 0.55 for this run alone.
            int damageInUber = InitialUberHealth - leftUberDragonHealth;
            float damageDelta = (float)damageInUber / (float)TotalUberHealth;
            // Reset only after both deltas are computed, because they divide by it.
            TotalUberHealth = 0;
            
            // Task progress is synchronized before the finish event in both branches.
            TasksManager.Synchronize();
            GS_Events.RequestEvent(GS_Events.UberFinish, new object[] { dungeonID, deadSoldiers, syncUberData, globalLock, percent, damageDelta });
        }
        else
        {
            // Ultra bosses report the accumulated damage counter, and plain dungeons report 3 if
            // any unit reached the portal and 0 otherwise. Boss mode keeps the values set above.
            if(IsUltraBossMode)
                destructionCount = UltraDamageCounter;
            else if (IsDungeon)
                destructionCount = (UnitManager.Instance.AnyUnitEnteredPortal) ? 3 : 0;
            
            TasksManager.Synchronize();
            GS_Events.RequestEvent(GS_Events.FinishDungeon, dungeonID, StoredPrimary, StoredSecondary, destructionCount, new List<int>(HeroManager.HeroesViableForExp), percentDestruction, globalLock, bossHP, deadSoldiers, false, true, false);
        }
    }
}
