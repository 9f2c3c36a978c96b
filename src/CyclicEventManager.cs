/*
 * Keeps the list of timed cyclic events loaded from server JSON and works out which one is
 * current. ReloadData replaces the list, and Update must then be called regularly so each event's
 * countdowns shrink. FindEvent and FindCurrentEvent read the list. ShowFx records one pending
 * level-achieved notice in shared static state and schedules a callback that shows it once the
 * village world is visible, then clears that state.
 */
using System;
using MiniJSON;
using UnityEngine;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

public static class CyclicEventManager {
    /// <summary>
    /// This holds the pending achieved notice, and NONE means nothing is queued. ShowFx ignores a
    /// different type until ClearEventAchievedData resets it.
    /// </summary>
    static RankingWindow.MiscType eventAchievedType = RankingWindow.MiscType.NONE;
    static int eventAchievedLvl = 0;

    static List<CyclicData> allCyclicData = new List<CyclicData>();
    /// <summary>
    /// The wrapper is built once over the same list, so it reflects every later reload without
    /// being recreated.
    /// </summary>
    static ReadOnlyCollection<CyclicData> readOnlyWrapperReference = allCyclicData.AsReadOnly();
    public static ReadOnlyCollection<CyclicData> AllCyclicData { get { return readOnlyWrapperReference; } }
    public static void ReloadData(IEnumerable<object> jsonArray, long serverTime) {
        allCyclicData.Clear();
        foreach (IDictionary<string, object> json in jsonArray) {
            CyclicData data = new CyclicData(json, serverTime);
            // Entries whose name doesn't parse to a known type come back as NONE and are dropped.
            if (data.Name != RankingWindow.MiscType.NONE) {
                allCyclicData.Add(data);
            }
        }
    }

    public static void Update() {
        for (int i = 0, size = allCyclicData.Count; i < size; i++) {
            allCyclicData[i].Update();
        }
    }

    public static CyclicData FindEvent(RankingWindow.MiscType eventType) {
        for (int i = 0, size = allCyclicData.Count; i < size; i++) {
            if (allCyclicData[i].Name == eventType) {
                return allCyclicData[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Only events that have started and are not past RealEnd are considered, and TOTAL and
    /// FIGHT_NIDHOGG are skipped. The first such event still before End wins. If all of them are
    /// past End, the first one in list order is returned, and null if none qualify.
    /// </summary>
    public static CyclicData FindCurrentEvent() {
        CyclicData onlyProgress = null;
        for (int i = 0, size = allCyclicData.Count; i < size; i++) {
            if (allCyclicData[i].IsStarted() && allCyclicData[i].IsRealEnded() == false
                && allCyclicData[i].Name != RankingWindow.MiscType.TOTAL && allCyclicData[i].Name != RankingWindow.MiscType.FIGHT_NIDHOGG) {
                if (allCyclicData[i].IsEnded()) {
                    if (onlyProgress == null) {
                        onlyProgress = allCyclicData[i];
                    }
                }
                else {
                    return allCyclicData[i];
                }
            }
        }
        return onlyProgress;
    }

    public static void ClearEventAchievedData() {
        eventAchievedType = RankingWindow.MiscType.NONE;
        eventAchievedLvl = 0;
    }

    public static void ShowFx(RankingWindow.MiscType type, int lvl) {
        // A repeat for the already pending type only changes the level shown, because the callback
        // reads the static fields when it runs.
        if (eventAchievedType == type) {
            eventAchievedLvl = lvl;
        }
        // Nothing is scheduled outside the village, while a notice is already pending, or for
        // NONE.
        if (Main.gameplayType != GameplayType.Village || eventAchievedType != RankingWindow.MiscType.NONE || type == RankingWindow.MiscType.NONE) {
            return;
        }
        eventAchievedType = type;
        eventAchievedLvl = lvl;
        AutoUpdateByDelegate.Create(delegate() {
            // Returns true while the world is hidden or EVENT tutorial progress equals 1. Returns
            // false when the event is missing or once the notice has been shown.
            if (Main.IsWorldVisible && TutorialManager.GetProgress(TutorialType.EVENT) != 1) {
                CyclicData achievedEvent = FindEvent(eventAchievedType);
                if (achievedEvent == null) {
                    return false;
                }
                GameObject prefab = Resources.Load<GameObject>("GUI/Prefabs/EventLevelAchieved");
                GameObject fx = UnityEngine.Object.Instantiate<GameObject>(prefab);
                fx.transform.localPosition = new Vector3(0f, 0.5f, -10f);
                // The level total is the size of the reward list stored under this event's _id.
                // The notice text gets the achieved level and this count, for example 3 and 5.
                int levelCount = ((IEnumerable<object>)CacheManager.ReadMisc(MiscCache.CYCLIC_EVENTS_PROGRESS_REWARDS)[achievedEvent._id]).Count();
                SpecialMath.SpawnFloatingCombatText(
                    Translate.WithParamsMultiline("EventProgressAchieved",
                                                  Translate.Simple("Ranking.Event." + eventAchievedType.ToString()),
                                                  eventAchievedLvl,
                                                  levelCount),
                    new Vector2(0f, -2.1f), 0f, 1f, -11f, 3.43f, 0f, 0.3f);
                // Pending state is reset here so a later ShowFx can queue the next notice.
                ClearEventAchievedData();
                GS_Events.RequestEvent(GS_Events.EventAchievedClear);

                prefab = Resources.Load<GameObject>("FxPrefabs/MightGain");
                fx = UnityEngine.Object.Instantiate<GameObject>(prefab);
                // A second effect is parented to the village event button and positioned in that
                // button's local space.
                fx.transform.parent = ElementManager.Get<VillageConditionalScript>(ConditionalLayer.Village).eventButton;
                fx.transform.localPosition = new Vector3(-2.85f, 0.04f, -1f);
                return false;
            }
            return true;
        }, 1);
    }

    public class CyclicData {
        /// <summary>
        /// Times arrive in milliseconds, and each countdown is (time - serverTime) / 1000 seconds.
        /// For example, a Start 90500 ms after serverTime gives 90.5 s, which is formatted as 91
        /// after Ceiling.
        /// </summary>
        public CyclicData(IDictionary<string, object> json, long serverTime) {
            _id = (json.OpenDictionary<IDictionary<string, object>>("_id")["$oid"]).ToString();

            Name = json["Name"].ToEnum(RankingWindow.MiscType.NONE);
            Start = json["Start"].ToLong();
            End = json["End"].ToLong();
            RealEnd = json["RealEnd"].ToLong();

            startedTimeLeft = (Start - serverTime) / 1000d;
            endTimeLeft = (End - serverTime) / 1000d;
            realEndTimeLeft = (RealEnd - serverTime) / 1000d;

            // OnlyProgress is false when the key is absent.
            OnlyProgress = json.ContainsKey("OnlyProgress") ? json["OnlyProgress"].ToBool() : false;
        }

        public string _id { get; private set; }
        public RankingWindow.MiscType Name { get; private set; }
        public long Start { get; private set; }            // miliseconds EUTC eg. 946681200000
        public long End { get; private set; }              // miliseconds EUTC eg. 949359600000
        public long RealEnd { get; private set; }          // miliseconds EUTC eg. 950569200000
        public bool OnlyProgress { get; private set; }     // is only for showing in UI and saving data

        // double is comparing 1:1 on some devices on 0.0000... ->> Ceiling
        double startedTimeLeft;
        double endTimeLeft;
        double realEndTimeLeft;

        /// <summary>
        /// A countdown at or below zero counts as reached.
        /// </summary>
        public bool IsStarted() {
            return startedTimeLeft <= 0;
        }

        public bool IsEnded() {
            return endTimeLeft <= 0;
        }
        
        public bool IsRealEnded() {
            return realEndTimeLeft <= 0;
        }
        
        public string GetFormattedStartTimeLeft() {
            return SpecialMath.FormatNoZeros((int)Math.Ceiling(startedTimeLeft));
        }
        public string GetFormattedEndTimeLeft() {
            return SpecialMath.FormatNoZeros((int)Math.Ceiling(endTimeLeft));
        }
        public string GetFormattedRealEndTimeLeft() {
            return SpecialMath.FormatNoZeros((int)Math.Ceiling(realEndTimeLeft));
        }

        /// <summary>
        /// All three timers count down by the same delta. They can go below zero, and the Is*
        /// checks stay true once they do.
        /// </summary>
        public void Update() {
            startedTimeLeft -= CoreScript.DynamicDelta;
            endTimeLeft -= CoreScript.DynamicDelta;
            realEndTimeLeft -= CoreScript.DynamicDelta;
        }

        /// <summary>
        /// Serializes the stored times, the countdowns, the derived checks and the formatted
        /// strings as one JSON object for inspection.
        /// </summary>
        public override string ToString() {
            return Json.Serialize(new Dictionary<string, object>() {
                { "Name", Name },
                { "Start", Start },
                { "End", End },
                { "RealEnd", RealEnd },
                { "startedTimeLeft" , startedTimeLeft },
                { "endTimeLeft" , endTimeLeft },
                { "realEndTimeLeft" , realEndTimeLeft },
                { "IsStarted()" , IsStarted() },
                { "IsEnded()" , IsEnded() },
                { "IsRealEnded()" , IsRealEnded() },
                { "GetFormattedStartTimeLeft()" , GetFormattedStartTimeLeft() },
                { "GetFormattedEndTimeLeft()" , GetFormattedEndTimeLeft() },
                { "GetFormattedRealEndTimeLeft()" , GetFormattedRealEndTimeLeft() },
            });
        }
    }
}
