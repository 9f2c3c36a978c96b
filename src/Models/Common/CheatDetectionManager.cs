/*
 * Runs per-session cheat checks for a Unity game. After each finished combat, OnFinishCombat picks
 * a static counter for the current mode, and every few combats it may send the tallied spawn tiles
 * to the server. When those tallies cover four or fewer distinct tiles, it pauses the game behind
 * a captcha before the finish continues. OnUnitSpawn feeds the tallies. A singleton instance holds
 * registered CheatDetectionInt checks, a hit count and the session start time. Reset must run
 * before Update, ForceUpdate, Register or the getters, which all dereference it.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class CheatDetectionManager
{
    //Singleton manager setup
    private static CheatDetectionManager instance;
    private CheatDetectionManager() { } //Private constructor disables the ability to instantiate the manager via a normal constructor call

    //Manager variables
    private int cheatDetectionHits = 0; //Number of cheat detection hits during given game session
    /// <summary>
    /// Set in Reset, so GetRealElapsedSeconds measures wall-clock time from the last reset.
    /// </summary>
    private DateTime startDate;
    private List<CheatDetectionInt> cheatDetectionInts = new List<CheatDetectionInt>();

    /// <summary>
    /// Returns null for the dungeon uber map and for any mode not handled here, so spawn tracking
    /// and checks are skipped there.
    /// </summary>
    private static CombatCounter FindCurrentCombatCounter()
    {
        CombatCounter c = null;

        switch (Main.gameplayType)
        {
            case GameplayType.Attack:
                switch (Main.selectedType)
                {
                    case Main.COMBAT_TYPE.RANDOM:
                    case Main.COMBAT_TYPE.RANKING:
                        c = counterAttack;
                        break;
                    case Main.COMBAT_TYPE.WILD_HUNT:
                        c = counterWildHunt;
                        break;
                    case Main.COMBAT_TYPE.DUNGEON:
                        if (DungeonHelper.GetOnBossMap)
                        {
                            c = counterBoss;
                        }
                        else if (!DungeonHelper.GetOnUberMap)
                        {
                            c = counterDungeon;
                        }
                        break;
                }
                break;
            case GameplayType.Defence:
                if (DefenseManager.IsValhallaMode)
                {
                    c = counterValhalla;
                }
                else
                {
                    c = counterDefense;
                }
                break;
            case GameplayType.Arena:
                c = counterArena;
                break;
        }

        return c;
    }

    /// <summary>
    /// Per-mode state that decides after how many combats the next spawn check happens and holds
    /// the spawn tallies since the last check.
    /// </summary>
    private class CombatCounter
    {
        public int combatCount;
        public int nextCombatCheck = 5;
        /// <summary>
        /// Maps a tile key from OnUnitSpawn to the number of units spawned there.
        /// </summary>
        public Dictionary<string, uint> spawnData = new Dictionary<string, uint>();
        public bool shouldSendSpawnData;

        private int raisedSuspicionCount = 0;
        private int checkEvery = 5;
        private int checkEveryMax = 7;
        private bool canRaiseSuspicion;

        public CombatCounter(int checkEvery, int checkEveryMax, bool canRaiseSuspicion, bool shouldSendSpawnData)
        {
            this.checkEvery = checkEvery;
            this.checkEveryMax = checkEveryMax;
            this.canRaiseSuspicion = canRaiseSuspicion;
            this.shouldSendSpawnData = shouldSendSpawnData;

            ResetChecks();
        }

        public void RaiseSuspicion()
        {
            if(canRaiseSuspicion)
                raisedSuspicionCount ++;
        }

        public void ResetSuspicion()
        {
            raisedSuspicionCount = 0;
        }

        public void ResetChecks()
        {
            // Unity's integer Random.Range excludes the maximum, so (5, 7) draws 5 or 6 and equal
            // bounds give that value. With two suspicions and a draw of 5, the next check comes
            // after 3 combats.
            nextCombatCheck = UnityEngine.Random.Range(checkEvery, checkEveryMax) - raisedSuspicionCount;
        }
    }

    /// <summary>
    /// Arguments are checkEvery, checkEveryMax, canRaiseSuspicion and shouldSendSpawnData. Only the
    /// attack and wild hunt counters send spawn data or can build suspicion.
    /// </summary>
    private static CombatCounter counterAttack = new CombatCounter(5, 7, true, true);
    private static CombatCounter counterWildHunt = new CombatCounter(5, 7, true, true);
    private static CombatCounter counterValhalla = new CombatCounter(10, 10, false, false);
    private static CombatCounter counterDefense = new CombatCounter(20, 20, false, false);
    private static CombatCounter counterBoss = new CombatCounter(5, 5, false, false);
    private static CombatCounter counterDungeon = new CombatCounter(5, 5, false, false);
    private static CombatCounter counterArena = new CombatCounter(20, 20, false, false);

    public static void OnFinishCombat(SimpleDelegate continueFinishDelegate)
    {
        CombatCounter c = FindCurrentCombatCounter();

        if(c == null)
        {
            // Combat finish must still continue when no counter applies.
            continueFinishDelegate();
            return;
        }

        c.combatCount ++;

        if (c.combatCount >= c.nextCombatCheck)
        {
            c.combatCount = 0;

            // This is the count of distinct spawn tiles, taken before the clear below empties the
            // dictionary.
            int numTroopTypes = c.spawnData.Keys.Count;

            if (c.shouldSendSpawnData)
            {
                Dictionary<string, object> cToSend = new Dictionary<string, object>();
                foreach (KeyValuePair<string, uint> p in c.spawnData)
                {
                    cToSend.Add(p.Key, p.Value);
                }

                GS_Events.RequestEvent(GS_Events.AnalyseSpawnData, cToSend);
            }

            c.spawnData.Clear();

            // Four or fewer distinct tiles triggers a captcha; more lets play continue at once.
            if (numTroopTypes <= 4)
            {
                // The previous time scale is saved so the captcha callback can restore it after
                // the pause.
                float prevTime = Time.timeScale;
                Time.timeScale = 0f;

                // Suspicion grows only for random and ranking attacks, shortening later intervals;
                // other modes reset it.
                if (Main.gameplayType == GameplayType.Attack && (Main.selectedType == Main.COMBAT_TYPE.RANDOM || Main.selectedType == Main.COMBAT_TYPE.RANKING))
                {
                    c.RaiseSuspicion();
                }
                else
                {
                    c.ResetSuspicion();
                }

                // continueFinishDelegate runs only once the captcha window invokes this callback.
                CaptchaWindow.Open(delegate
                {
                    Time.timeScale = prevTime;
                    continueFinishDelegate();
                });
            }
            else
            {
                continueFinishDelegate();
            }

            // The interval is redrawn right after a check, even while the captcha is still open.
            c.ResetChecks();
        }
        else
        {
            // The threshold is also redrawn after every combat without a check, so it can change
            // between combats.
            c.ResetChecks();
            continueFinishDelegate();
        }
    }

    //Reset detection manager
    public static void Reset()
    {
        instance = new CheatDetectionManager();
        instance.startDate = DateTime.UtcNow;
    }

    public static void Update()
    {
        // Each registered check that reports true from Update adds one hit.
        foreach (CheatDetectionInt cdint in instance.cheatDetectionInts)
        {
            if (cdint.Update())
            {
                instance.cheatDetectionHits++;
            }
        }
    }

    public static void ForceUpdate()
    {
        foreach (CheatDetectionInt cdint in instance.cheatDetectionInts)
        {
            if (cdint.ForceUpdate())
            {
                instance.cheatDetectionHits++;
            }
                
        }
    }

    public static int GetCheatDetectionHits()
    {
        return instance.cheatDetectionHits;
    }

    public static double GetRealElapsedSeconds()
    {
        DateTime now = DateTime.UtcNow;
        // Uses UTC wall-clock ticks, so Time.timeScale changes such as the captcha pause do not
        // affect the result.
        long elapsedTicks = now.Ticks - instance.startDate.Ticks;
        TimeSpan elapsedSpan = new TimeSpan(elapsedTicks);

        return elapsedSpan.TotalSeconds;
    }

    public static void Register(CheatDetectionInt cdint)
    {
        instance.cheatDetectionInts.Add(cdint);
    }

    /// <summary>
    /// Called when a troop unit spawn is finished (unit stands on deployment tile). Will send data off to server once combat is finished.
    /// </summary>
    public static void OnUnitSpawn(int mapX, int mapY)
    {
        CombatCounter c = FindCurrentCombatCounter();

        if(c != null)
        {
            // Builds keys like "X03_Y12" for tile (3, 12), padding each coordinate to at least two
            // digits.
            string key = "X" + mapX.ToString("00") + "_Y" + mapY.ToString("00");

            if (c.spawnData.ContainsKey(key))
            {
                c.spawnData[key]++;
            }
            else
            {
                c.spawnData.Add(key, 1);
            }
        }
    }
}
