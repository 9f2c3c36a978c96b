/*
 * Turns gameplay events into analytics hits. Each public Log method collects numbered custom
 * dimensions from GetCustomDimentions, optional numbered resource metrics from GetCustomMetrics,
 * and a category, action and label, then calls SendInfoToGoogleAnalyticsWithManyCustomMetric. That
 * method writes a readable debug line and, unless DevOptions.IsAdmin is set, sends an
 * EventHitBuilder through GlobalController.Instance.googleAnalytics. Some frequent unit events go
 * through a static BatchingMachine that merges repeats and sends one combined event after five
 * quiet seconds, so the static Update must be called regularly. LogScreen stores the current
 * screen, which is printed in every later debug line, and battle events are dropped when
 * ConstructBattleLabel cannot derive a label from the game mode.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using AchievementStructures;

/// <summary>
/// All members are static and share currScreen and batchingMachine, so no instance is needed and
/// every caller sees the same pending batches and the same screen name.
/// </summary>
public class AnalyticsManager
{
    /// <summary>
    /// Each member's name, via ToString, becomes the category string sent in the hit and part of
    /// the batching key, so renaming a member changes what gets reported; the numeric values are
    /// not used.
    /// </summary>
    public enum Category
    {
        Quest,
        Item,
        Guild,
        Battle,
        Research,
        Unit,
        Hero,
        Game,
        Building,
        SpecialOffer,
        Mail,
        Tasks,
        Tutorial,
        Arena,
        Subscription,
        ItemShop,
        Mercenary,
        CustomResource,
        Attendance
    }

    /// <summary>
    /// As with Category, the member name itself is the action string sent to analytics and part of
    /// the batching key, so renaming any member, including Ressurect and Avaiable as spelled,
    /// changes the string that gets sent.
    /// </summary>
    public enum Action
    {
        Start,
        Load,
        Reset,
        Finish,
        FinishFree,
        Cancel,
        Collect,
        Buy,
        IAP,
        Advert,
        AdvertItem,
        AdvertFailed,
        AdvertFailedItem,
        Achievements,
        Daily_Reward,
        Win,
        Lose,
        Use,
        Social,
        Donate,
        Enter,
        Attack,
        End,
        Victory,
        Defeat,
        Next,
        Upgrade,
        Draw_New,
        Recruit,
        Disband,
        Dismiss,
        Deploy,
        Die,
        Ressurect,
        Build,
        Remove,
        PayQueue,
        FinishQueue,
        KeepOld,
        KeepNew,
        UpgradeChance,
        Evolve,
        EvolveItem,
        PromoCode,
        PromoCodeItem,
        PromoCodeFailed,
        Change,
        Create,
        CreateSourceItems,
        LotteryRunes,
        LotteryRunesItems,
        LotteryTrophies,
        LotteryTrophiesItems,
        ReceiveItem,
        RecoveredTributes,
        OccupationStarted,
        OccupationRemoved,
        OccupationTributes,
        Avaiable,
        Completed,
        Skip,
        SkipWait,
        NextChance,
        Attribution,
        FirstFight,
        BuyHero,
        SetHero,
        SetNick,
        Task,
        MightLevel,
        MightLevelItem,
        BuyAvatar,
        Blitz,
        SinglePurchase,
        RepeatablePurchase,
        WaveComplete,
        Transform,
        Abandon,
        Reward
    }

    /// <summary>
    /// Tasks in this set also raise a Tutorial/Task event when collected (labelled with the task
    /// id) or skipped (task id plus "_Skip"), on top of the normal Tasks event.
    /// </summary>
    private static readonly HashSet<TasksManager.TaskID> TutorialTasks = new HashSet<TasksManager.TaskID>() 
    {
        TasksManager.TaskID.TASK71,
        TasksManager.TaskID.TASK74,
        TasksManager.TaskID.TASK78,
        TasksManager.TaskID.TASK69,
        TasksManager.TaskID.TASK76,
        TasksManager.TaskID.TASK79,
        TasksManager.TaskID.TASK80,
        TasksManager.TaskID.TASK75,
        TasksManager.TaskID.TASK24
    };

    /// <summary>
    /// Name of the last screen sent by LogScreen, or empty when LogScreen found no screen or no
    /// analytics instance; it is only printed as the first field of each debug line and is not part
    /// of the hit.
    /// </summary>
    private static string currScreen = string.Empty;

    /// <summary>
    /// Single shared batcher; events queued in it stay pending until the static Update drains them.
    /// </summary>
    private static BatchingMachine batchingMachine = new BatchingMachine();

    /// <summary>
    /// Coalesces repeated events with the same category, action and label into one hit: each
    /// distinct key owns a BatchingData with its own countdown, and an entry is removed once it has
    /// been sent.
    /// </summary>
    private class BatchingMachine
    {
        private class BatchingData
        {
            /// <summary>
            /// Seconds an entry waits after its most recent merge before it is sent; every merge
            /// resets the timer, so repeats that keep arriving before it runs out keep postponing
            /// the send.
            /// </summary>
            private const float FULL_TIMER = 5f;

            private Category category;
            private Action action;
            private string label;
            private Dictionary<int, string> cDim;
            private Dictionary<int, int> cMet;

            /// <summary>
            /// Remaining seconds before sending, reduced by Time.deltaTime on each Update.
            /// </summary>
            private float timer;
            /// <summary>
            /// Sum of the counts of all merged events, sent as the hit's value.
            /// </summary>
            private int countAsValue;


            /// <summary>
            /// Starts a batch from the first event with a full timer; the dictionaries are stored
            /// by reference, so later merges add into that same metric dictionary object.
            /// </summary>
            public BatchingData(Category category, Action action, string label, Dictionary<int, string> cDim, Dictionary<int, int> cMet, int count)
            {
                this.category = category;
                this.action = action;
                this.label = label;
                this.cDim = cDim;
                this.cMet = cMet;

                this.timer = FULL_TIMER;
                this.countAsValue = count;
            }


            /// <summary>
            /// Folds another occurrence into this batch: the timer restarts, the count is added,
            /// the dimensions are replaced by the newest set, and metrics are summed per key.
            /// Recruiting 3 and then 2 of one unit type with secondary costs 30 and 20 leaves count
            /// 5 and metric 2 equal to 50.
            /// </summary>
            public void Merge(Dictionary<int, string> cDim, Dictionary<int, int> cMet, int count)
            {
                this.timer = FULL_TIMER;
                this.countAsValue += count;

                // Only the latest dimensions are kept, so values such as days since start or guild
                // points reflect the last merged event.
                this.cDim = cDim;

                // When the batch so far has no metric dictionary, the incoming one is taken over
                // as is instead of being merged.
                if (this.cMet == null)
                {
                    this.cMet = cMet;
                }
                else
                {
                    // Keys present in both sets are added together, and keys seen only now are
                    // inserted.
                    foreach (var m in cMet)
                        if (this.cMet.ContainsKey(m.Key))
                            this.cMet[m.Key] += m.Value;
                        else
                            this.cMet.Add(m.Key, m.Value);
                }
            }


            /// <summary>
            /// Advances the countdown by one frame. At zero or below it sends the merged event with
            /// the accumulated count as value and returns true so the owner can drop the entry;
            /// otherwise it returns false and sends nothing.
            /// </summary>
            public bool Update()
            {
                this.timer -= Time.deltaTime;

                if (this.timer <= 0f)
                {
                    SendInfoToGoogleAnalyticsWithManyCustomMetric(this.category, this.action, this.cDim, this.label, this.countAsValue, this.cMet);
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Pending batches, keyed by the string from BuildKey.
        /// </summary>
        private Dictionary<string, BatchingData> allData;

        public BatchingMachine()
        {
            this.allData = new Dictionary<string, BatchingData>();
        }


        /// <summary>
        /// Routes an event to the existing batch for its key or starts a new one. The count
        /// defaults to 1, so events without an explicit count are tallied by occurrence.
        /// </summary>
        public void Batch(Category category, Action action, string label = null, Dictionary<int, string> cDim = null, Dictionary<int, int> cMet = null, int count = 1)
        {
            var key = BuildKey(category, action, label);

            if (this.allData.ContainsKey(key))
                this.allData[key].Merge(cDim, cMet, count);
            else
                this.allData.Add(key, new BatchingData(category, action, label, cDim, cMet, count));
        }


        /// <summary>
        /// Concatenates the two enum names and the label with no separator, treating a null label
        /// as empty; Unit, Recruit and label X give "UnitRecruitX".
        /// </summary>
        private string BuildKey(Category category, Action action, string label)
        {
            return category.ToString() + action.ToString() + (label == null ? string.Empty : label);
        }


        /// <summary>
        /// Ticks every pending batch and removes those that were sent. Expired keys are collected
        /// into a separate list and removed after the loop because removing from a Dictionary while
        /// enumerating it throws InvalidOperationException; the list is only allocated when
        /// something expires.
        /// </summary>
        public void Update()
        {
            List<string> deleteList = null;

            foreach (var kvp in this.allData)
            {
                if (kvp.Value.Update())
                {
                    if (deleteList == null)
                        deleteList = new List<string>();

                    deleteList.Add(kvp.Key);
                }
            }

            if (deleteList != null)
                foreach (var key in deleteList)
                    this.allData.Remove(key);
        }
    }


    /// <summary>
    /// Drives the batcher. Each batch's timer falls by Time.deltaTime, so batched events are only
    /// sent while this is being called, and it must run every frame for the five-second delay to
    /// track real time.
    /// </summary>
    public static void Update()
    {
        batchingMachine.Update();
    }


    public static void LogException(string details, bool isFatal)
    {
    }

    public static void LogMapUsage(int usedPercent)
    {
    }

    public static void LogBottleGain(string bottleType)
    {
    }

    public static void LogBottleUse(string bottleType)
    {
    }

    // BUILDING

    public static void LogBuildingBuild(Building.BUILDING_TYPE buildingType, int buildingLevel, int buildingCount, int? primaryCost, int? secondaryCost)
    {
        // The label is the building type name and level joined by an underscore, and the value is
        // the building count; costs that are null or not positive produce no metric.
        var r_CustomDimensions = AnalyticsManager.GetCustomDimentions();
        var r_CustomMetrics = GetCustomMetrics(primaryCost, secondaryCost, null, null, null);

        SendInfoToGoogleAnalyticsWithManyCustomMetric(Category.Building, Action.Build, r_CustomDimensions, buildingType.ToString() + "_" + buildingLevel.ToString(), buildingCount, r_CustomMetrics);
    }

    /// <summary>
    /// Uses the same label and value as LogBuildingBuild and also records the premium cost as
    /// metric 3, alongside the primary and secondary costs.
    /// </summary>
    public static void LogBuildingBuy(Building.BUILDING_TYPE buildingType, int buildingLevel, int buildingCount, int premiumCost, int? primaryCost, int? secondaryCost)
    {
        var r_CustomDimensions = AnalyticsManager.GetCustomDimentions();
        var r_CustomMetrics = GetCustomMetrics(primaryCost, secondaryCost, premiumCost, null, null);

        SendInfoToGoogleAnalyticsWithManyCustomMetric(Category.Building, Action.Buy, r_CustomDimensions, buildingType.ToString() + "_" + buildingLevel.ToString(), buildingCount, r_CustomMetrics);
    }

    /// <summary>
    /// Reports only the premium spent to finish, with no value field.
    /// </summary>
    public static void LogBuildingFinish(Building.BUILDING_TYPE buildingType, int buildingLevel, int premiumCost)
    {
        var r_CustomDimensions = AnalyticsManager.GetCustomDimentions();
        var r_CustomMetrics = GetCustomMetrics(null, null, premiumCost);

        SendInfoToGoogleAnalyticsWithManyCustomMetric(Category.Building, Action.Finish, r_CustomDimensions, buildingType.ToString() + "_" + buildingLevel.ToString(), null, r_CustomMetrics);
    }

    /// <summary>
    /// Sends only dimensions and the type_level label, with no value or metrics.
    /// </summary>
    public static void LogBuildingFinishFree(Building.BUILDING_TYPE buildingType, int buildingLevel)
    {
        var r_CustomDimensions = AnalyticsManager.GetCustomDimentions();

        SendInfoToGoogleAnalyticsWithManyCustomMetric(Category.Building, Action.FinishFree, r_CustomDimensions, buildingType.ToString() + "_" + buildingLevel.ToString());
    }

    public static void LogBuildingRemove(Building.BUILDING_TYPE buildingType, int buildingLevel)
    {
        var r_CustomDimensions = AnalyticsManager.GetCustomDimentions();

        SendInfoToGoogleAnalyticsWithManyCustomMetric(Category.Building, Action.Remove, r_CustomDimensions, buildingType.ToString() + "_" + buildingLevel.ToString());
    }

    /// <summary>
    /// Obstacles send no metrics at all. For other buildings the config is loaded and half the cost
    /// of the upgrade at index buildingLevel - 1 is reported: as metric 1 when the cost type is
    /// GOLD, as metric 2 otherwise. Integer division rounds down, so a cost of 1001 reports 500,
    /// and buildingLevel must be at least 1 for the index to exist.
    /// </summary>
    public static void LogBuildingCancel(Building.BUILDING_TYPE buildingType, int buildingLevel)
    {
        var r_CustomDimensions = AnalyticsManager.GetCustomDimentions();
        Dictionary<int, int> r_CustomMetrics = null;

        if (!Building.IsObstacle(buildingType))
        {
            var c = BuildingConfig.Load(buildingType);

            if (c.costType == COST_TYPE.GOLD)
                r_CustomMetrics = GetCustomMetrics(c.Upgrades[buildingLevel - 1].cost / 2, null, null, null, null);
            else
                r_CustomMetrics = GetCustomMetrics(null, c.Upgrades[buildingLevel - 1].cost / 2, null, null, null);
        }

        SendInfoToGoogleAnalyticsWithManyCustomMetric(Category.Building, Action.Cancel, r_CustomDimensions, buildingType.ToString() + "_" + buildingLevel.ToString(), null, r_CustomMetrics);
    }

    /// <summary>
    /// The caller's label is used unchanged, and the collected amounts go to metrics 1 and 2.
    /// </summary>
    public static void LogBuildingCollect(string label, int? primaryCollected, int? secondaryCollected)
    {
        var r_CustomDimensions = AnalyticsManager.GetCustomDimentions();
        var r_CustomMetrics = GetCustomMetrics(primaryCollected, secondaryCollected, null, null, null);

        SendInfoToGoogleAnalyticsWithManyCustomMetric(Category.Building, Action.Collect, r_CustomDimensions, label, null, r_CustomMetrics);
    }

    // RESOURCE CUSTOM

    public static void LogCustomResourceBuy(string resourceType, int? premiumSpent, int? trophiesGained, int? knowledgeGained)
    {
        // Premium spent goes to metric 3 and the gained trophies and knowledge to metrics 4 and 5,
        // with the resource type as label.
        var r_CustomDimensions = AnalyticsManager.GetCustomDimentions();
        var r_CustomMetrics = GetCustomMetrics(null, null, premiumSpent, trophiesGained, knowledgeGained);

        SendInfoToGoogleAnalyticsWithManyCustomMetric(Category.CustomResource, Action.Buy, r_CustomDimensions, resourceType, null, r_CustomMetrics);
    }

    // ATTENDANCE

    public static void LogAttendance(int day, Bottle rewardType, int rewardCount)
    {
        // Sends two events that share one dimension set and one empty metric set. The first is a
        // Collect event labelled "DAY:" plus the day number; the second is a Reward event labelled
        // with the bottle name, with the reward count as value.
        var r_CustomDimensions = AnalyticsManager.GetCustomDimentions();
        var r_CustomMetrics = GetCustomMetrics();

        SendInfoToGoogleAnalyticsWithManyCustomMetric(Category.Attendance, Action.Collect, r_CustomDimensions, "DAY:" + day.ToString(), null, r_CustomMetrics);
        SendInfoToGoogleAnalyticsWithManyCustomMetric(Category.Attendance, Action.Reward, r_CustomDimensions, rewardType.ToString(), rewardCount, r_CustomMetrics);
    }

    // UNITS

    public static void LogUnitRecruit(Unit.UnitType unitType, int unitCount, int? secondaryCost, int? premiumCost)
    {
        // Dimension 7 is added after the base set is built; also passing the unit type to
        // GetCustomDimentions would make Dictionary.Add throw on the duplicate key. The event is
        // batched, so recruits of one type that keep arriving before the timer expires become a
        // single hit whose value is the summed unit count.
        var r_CustomDimensions = AnalyticsManager.GetCustomDimentions();
        r_CustomDimensions.Add(7, unitType.ToString());

        var r_CustomMetrics = GetCustomMetrics(null, secondaryCost, premiumCost, null, null);

        batchingMachine.Batch(Category.Unit, Action.Recruit, unitType.ToString(), r_CustomDimensions, r_CustomMetrics, unitCount);
    }

    /// <summary>
    /// Sends one PayQueue event for the whole queue, then one FinishQueue event per unit type. The
    /// label is the total number of queue slots, each type's configured Slots times its count,
    /// summed: 3 units of 2 slots and 1 unit of 5 slots give "QUEUE_11".
    /// </summary>
    public static void LogUnitPay(Dictionary<Unit.UnitType, int> unitsRecruited, int premiumCost)
    {
        var r_CustomDimensions = AnalyticsManager.GetCustomDimentions();

        int queueSlots = 0;
        foreach (var u in unitsRecruited)
            queueSlots += UnitConfig.Get(u.Key).Slots * u.Value;

        string r_Label = "QUEUE_" + queueSlots;

        var r_CustomMetrics = GetCustomMetrics(null, null, premiumCost, null, null);

        SendInfoToGoogleAnalyticsWithManyCustomMetric(Category.Unit, Action.PayQueue, r_CustomDimensions, r_Label, null, r_CustomMetrics);

        foreach (var u in unitsRecruited)
        {
            // Each per-type event gets its own copy of the base dimensions, because adding key 7
            // to the shared dictionary a second time would throw.
            Dictionary<int, string> found_CustomDimentions = new Dictionary<int, string>(r_CustomDimensions);
            found_CustomDimentions.Add(7, u.Key.ToString());

            SendInfoToGoogleAnalyticsWithManyCustomMetric(Category.Unit, Action.FinishQueue, found_CustomDimentions, u.Key.ToString(), u.Value);
        }
    }

    /// <summary>
    /// Disband and Cancel both go through LogUnitRemove and differ only in the action reported.
    /// </summary>
    public static void LogUnitDisband(Unit.UnitType unitType, int unitCount)
    {
        LogUnitRemove(Action.Disband, unitType, unitCount);
    }

    public static void LogUnitCancel(Unit.UnitType unitType, int unitCount)
    {
        LogUnitRemove(Action.Cancel, unitType, unitCount);
    }

    /// <summary>
    /// Values the removed units as the unit's final recruit cost, at the owner's current unit
    /// levels, times unitCount, and reports that as metric 2. The event is batched per unit type,
    /// so the counts and costs of quick successive removals are summed.
    /// </summary>
    private static void LogUnitRemove(Action action, Unit.UnitType unitType, int unitCount)
    {
        var r_CustomDimensions = AnalyticsManager.GetCustomDimentions();
        r_CustomDimensions.Add(7, unitType.ToString());

        int cost = UnitConfig.Get(unitType).GetFinalRecruitCost(GameData.VillageOwner.GetUnitLevels(unitType)) * unitCount;
        var r_CustomMetrics = GetCustomMetrics(null, cost, null, null, null);

        batchingMachine.Batch(Category.Unit, action, unitType.ToString(), r_CustomDimensions, r_CustomMetrics, unitCount);
    }

    /// <summary>
    /// Hero units are sent at once, with hero type and level as dimensions 8 and 9. Every other
    /// unit is batched with the default count of 1, so deploying ten of a type in quick succession
    /// yields one Deploy hit with value 10 and no metrics.
    /// </summary>
    public static void LogUnitDeploy(Unit unit)
    {
        var r_CustomDimensions = AnalyticsManager.GetCustomDimentions();
        r_CustomDimensions.Add(7, unit.Type.ToString());

        // The as-cast yields null for non-hero units, which selects the batched branch.
        var heroUnit = unit as HeroUnit;

        if (heroUnit != null)
        {
            r_CustomDimensions.Add(8, heroUnit.HeroType.ToString());
            r_CustomDimensions.Add(9, heroUnit.Hero.Level.ToString());

            SendInfoToGoogleAnalyticsWithManyCustomMetric(Category.Unit, Action.Deploy, r_CustomDimensions, unit.Type.ToString());
        }
        else
        {
            batchingMachine.Batch(Category.Unit, Action.Deploy, unit.Type.ToString(), r_CustomDimensions);
        }
    }

    /// <summary>
    /// Mirrors LogUnitDeploy with the Die action: heroes are sent individually with hero
    /// dimensions, and other units are batched by type with a count of 1 each.
    /// </summary>
    public static void LogUnitDie(Unit unit)
    {
        var r_CustomDimensions = AnalyticsManager.GetCustomDimentions();
        r_CustomDimensions.Add(7, unit.Type.ToString());

        var heroUnit = unit as HeroUnit;

        if (heroUnit != null)
        {
            r_CustomDimensions.Add(8, heroUnit.HeroType.ToString());
            r_CustomDimensions.Add(9, heroUnit.Hero.Level.ToString());

            SendInfoToGoogleAnalyticsWithManyCustomMetric(Category.Unit, Action.Die, r_CustomDimensions, unit.Type.ToString());
        }
        else
        {
            batchingMachine.Batch(Category.Unit, Action.Die, unit.Type.ToString(), r_CustomDimensions);
        }
    }

    /// <summary>
    /// One label, HERO or UNIT, serves as both dimension 7 and the event label; only the premium
    /// cost is measured.
    /// </summary>
    public static void LogUnitResurrect(bool isHero, int premiumCost)
    {
        var r_CustomDimensions = AnalyticsManager.GetCustomDimentions();
        string r_Label = isHero ? "HERO" : "UNIT";
        r_CustomDimensions.Add(7, r_Label);

        var r_CustomMetrics = GetCustomMetrics(null, null, premiumCost, null, null);

        SendInfoToGoogleAnalyticsWithManyCustomMetric(Category.Unit, Action.Ressurect, r_CustomDimensions, r_Label, null, r_CustomMetrics);
    }

    // MAGIC

    public static void LogMagicRecruit(MagicManager.MAGIC_TYPE magicType, int secondaryCost)
    {
        // The level in the label is read from GameData.Magic when this runs, not passed in, so it
        // reflects whatever level is stored at that moment.
        int magicLevel = GameData.Magic.GetMagicLevel(magicType);

        var r_CustomDimensions = AnalyticsManager.GetCustomDimentions();
        string r_Label = magicType.ToString() + "_" + magicLevel;
        r_CustomDimensions.Add(7, "SPELL");

        var r_CustomMetrics = GetCustomMetrics(null, secondaryCost, null, null, null);

        SendInfoToGoogleAnalyticsWithManyCustomMetric(Category.Unit, Action.Recruit, r_CustomDimensions, r_Label, null, r_CustomMetrics);
    }

    /// <summary>
    /// Uses the same label scheme as LogMagicRecruit and adds the premium cost as metric 3.
    /// </summary>
    public static void LogMagicBuy(MagicManager.MAGIC_TYPE magicType, int premiumCost, int? secondaryCost)
    {
        int magicLevel = GameData.Magic.GetMagicLevel(magicType);

        var r_CustomDimensions = AnalyticsManager.GetCustomDimentions();
        string r_Label = magicType.ToString() + "_" + magicLevel;
        r_CustomDimensions.Add(7, "SPELL");

        var r_CustomMetrics = GetCustomMetrics(null, secondaryCost, premiumCost, null, null);

        SendInfoToGoogleAnalyticsWithManyCustomMetric(Category.Unit, Action.Buy, r_CustomDimensions, r_Label, null, r_CustomMetrics);
    }

    /// <summary>
    /// Unlike the other spell methods, this one takes the level in the label from the caller.
    /// </summary>
    public static void LogMagicDeploy(MagicManager.MAGIC_TYPE magicType, int level)
    {
        var r_CustomDimensions = AnalyticsManager.GetCustomDimentions();
        string r_Label = magicType.ToString() + "_" + level;
        r_CustomDimensions.Add(7, "SPELL");

        SendInfoToGoogleAnalyticsWithManyCustomMetric(Category.Unit, Action.Deploy, r_CustomDimensions, r_Label);
    }

    /// <summary>
    /// Uses the fixed label and dimension SPELL, so no spell type is recorded.
    /// </summary>
    public static void LogMagicResurrect(int? secondaryCost, int? premiumCost)
    {
        var r_CustomDimensions = AnalyticsManager.GetCustomDimentions();
        string r_Label = "SPELL";
        r_CustomDimensions.Add(7, "SPELL");
        var r_CustomMetrics = GetCustomMetrics(null, secondaryCost, premiumCost, null, null);

        SendInfoToGoogleAnalyticsWithManyCustomMetric(Category.Unit, Action.Ressurect, r_CustomDimensions, r_Label, null, r_CustomMetrics);
    }

    /// <summary>
    /// The refund is recorded as metric 2; a refund of zero or less produces no metric.
    /// </summary>
    public static void LogMagicDisband(MagicManager.MAGIC_TYPE magicType, int secondaryRefund)
    {
        int magicLevel = GameData.Magic.GetMagicLevel(magicType);

        var r_CustomDimensions = AnalyticsManager.GetCustomDimentions();
        string r_Label = magicType.ToString() + "_" + magicLevel;
        r_CustomDimensions.Add(7, "SPELL");

        var r_CustomMetrics = GetCustomMetrics(null, secondaryRefund, null, null, null);

        SendInfoToGoogleAnalyticsWithManyCustomMetric(Category.Unit, Action.Disband, r_CustomDimensions, r_Label, null, r_CustomMetrics);
    }

    // HEROES

    public static void LogHeroEvolve(Hero hero, int goldCost, int knowledgeCost, int stoneCost, int trophiesCost)
    {
        // Sends an Evolve event labelled with hero type and max level, value 1, and gold, trophy
        // and knowledge costs. It then sends an EvolveItem event labelled with the EVO_STONE
        // bottle name, with the stones spent as value. The hero also fills dimensions 8 and 9.
        var r_CustomDimensions = AnalyticsManager.GetCustomDimentions(null, hero);
        var r_CustomMetrics = GetCustomMetrics(goldCost, null, null, trophiesCost, knowledgeCost);
        SendInfoToGoogleAnalyticsWithManyCustomMetric(Category.Hero, Action.Evolve, r_CustomDimensions, hero.HeroType.ToString() + "_" + hero.MaxLevel.ToString(), 1, r_CustomMetrics);

        SendInfoToGoogleAnalyticsWithManyCustomMetric(Category.Hero, Action.EvolveItem, r_CustomDimensions, Bottle.EVO_STONE.ToString(), stoneCost);
    }

    // MERCENARIES

    public static void LogMercenaryRecruit(HeroType mercenaryType, Rarity mercenaryRarity, int? primaryCost, int? knowledgeCost, int? premiumCost)
    {
        // The mercenary type goes into dimension 7 and the rarity name into the label; primary,
        // premium and knowledge costs map to metrics 1, 3 and 5.
        var r_CustomDimensions = AnalyticsManager.GetCustomDimentions(mercenaryType.ToString());
        var r_CustomMetrics = GetCustomMetrics(primaryCost, null, premiumCost, null, knowledgeCost);

        SendInfoToGoogleAnalyticsWithManyCustomMetric(Category.Mercenary, Action.Recruit, r_CustomDimensions, mercenaryRarity.ToString(), 1, r_CustomMetrics);
    }

    public static void LogMercenaryDismiss(HeroType mercenaryType, Rarity mercenaryRarity)
    {
        var r_CustomDimensions = AnalyticsManager.GetCustomDimentions(mercenaryType.ToString());
        var r_CustomMetrics = GetCustomMetrics();

        SendInfoToGoogleAnalyticsWithManyCustomMetric(Category.Mercenary, Action.Dismiss, r_CustomDimensions, mercenaryRarity.ToString(), 1, r_CustomMetrics);
    }

    // PROMO CODE

    public static void LogPromoCode(int addedRunes, string promoCode)
    {
        // The label is the six characters starting at index 2, uppercased, so "ab123456cd" becomes
        // "123456". Codes that are null, empty or shorter than 8 characters are labelled ERROR.
        // The runes added are metric 3.
        var r_CustomDimensions = AnalyticsManager.GetCustomDimentions();
        var r_CustomMetrics = GetCustomMetrics(null, null, addedRunes, null, null);

        string r_Label = "ERROR";
        if (!string.IsNullOrEmpty(promoCode) && promoCode.Length >= 8)
            r_Label = promoCode.Substring(2, 6).ToUpper();

        SendInfoToGoogleAnalyticsWithManyCustomMetric(Category.Game, Action.PromoCode, r_CustomDimensions, r_Label, 1, r_CustomMetrics);
    }

    /// <summary>
    /// Applies the same six-character label rule as LogPromoCode, with value 1 and no metrics.
    /// </summary>
    public static void LogPromoCodeFailed(string promoCode)
    {
        var r_CustomDimensions = AnalyticsManager.GetCustomDimentions();

        string r_Label = "ERROR";
        if (!string.IsNullOrEmpty(promoCode) && promoCode.Length >= 8)
            r_Label = promoCode.Substring(2, 6).ToUpper();

        SendInfoToGoogleAnalyticsWithManyCustomMetric(Category.Game, Action.PromoCodeFailed, r_CustomDimensions, r_Label, 1);
    }

    public static void LogPromoCodeItem(Bottle item, int count)
    {
        var r_CustomDimensions = AnalyticsManager.GetCustomDimentions();

        SendInfoToGoogleAnalyticsWithManyCustomMetric(Category.Game, Action.PromoCodeItem, r_CustomDimensions, item.ToString(), count);
    }

    // GAME

    public static void LogGameStart()
    {
        // Sent with no label and a value of 1.
        var r_CustomDimensions = AnalyticsManager.GetCustomDimentions();
        // Dimension 11 is a creation date: GameData.Created is treated as milliseconds since
        // 1970-01-01 UTC, converted to ticks, added to that epoch and formatted yyyy-MM-dd, so
        // 86,400,000 gives 1970-01-02.
        r_CustomDimensions.Add(11, new DateTime(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).Ticks + GameData.Created * TimeSpan.TicksPerMillisecond, DateTimeKind.Utc).ToString("yyyy-MM-dd"));
        // The metrics come from the player's stored primary, secondary, premium, trophy and
        // experience values rather than from a single transaction.
        var r_CustomMetrics = GetCustomMetrics(GameData.Player.Primary, GameData.Player.Secondary, GameData.Premium + 100, GameData.Trophies, GameData.ExperiencePool);

        SendInfoToGoogleAnalyticsWithManyCustomMetric(Category.Game, Action.Start, r_CustomDimensions, null, 1, r_CustomMetrics);
    }

    /// <summary>
    /// Carries the same creation-date dimension as LogGameStart but no metrics or value.
    /// </summary>
    public static void LogGameLoad()
    {
        var r_CustomDimensions = AnalyticsManager.GetCustomDimentions();
        r_CustomDimensions.Add(11, new DateTime(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).Ticks + GameData.Created * TimeSpan.TicksPerMillisecond, DateTimeKind.Utc).ToString("yyyy-MM-dd"));

        SendInfoToGoogleAnalyticsWithManyCustomMetric(Category.Game, Action.Load, r_CustomDimensions);
    }


    /// <summary>
    /// Battle events share one guard: when ConstructBattleLabel returns null the method returns
    /// early and nothing is sent.
    /// </summary>
    public static void LogBattleStart()
    {
        string r_CustomLabel;
        if ((r_CustomLabel = ConstructBattleLabel()) == null)
            return;

        var r_CustomDimentions = AnalyticsManager.GetCustomDimentions();

        SendInfoToGoogleAnalyticsWithManyCustomMetric(Category.Battle, Action.Start, r_CustomDimentions, r_CustomLabel);
    }

    public static void LogBattleCancel()
    {
        string r_CustomLabel;
        if ((r_CustomLabel = ConstructBattleLabel()) == null)
            return;

        var r_CustomDimentions = AnalyticsManager.GetCustomDimentions();

        SendInfoToGoogleAnalyticsWithManyCustomMetric(Category.Battle, Action.Cancel, r_CustomDimentions, r_CustomLabel);
    }

    /// <summary>
    /// Zero amounts are turned into null before GetCustomMetrics, which also drops zero and
    /// negative values, so only positive loot, trophy and knowledge amounts appear.
    /// </summary>
    public static void LogBattleVictory(int stolenPrimary, int stolenSecondary, int trophiesWon, int knowledge)
    {
        string r_CustomLabel;
        if ((r_CustomLabel = ConstructBattleLabel()) == null)
            return;

        var r_CustomDimentions = AnalyticsManager.GetCustomDimentions();
        var r_CustomMetrics = GetCustomMetrics(stolenPrimary == 0 ? null : (int?)stolenPrimary, stolenSecondary == 0 ? null : (int?)stolenSecondary, null, trophiesWon == 0 ? null : (int?)trophiesWon, knowledge == 0 ? null : (int?)knowledge);
        SendInfoToGoogleAnalyticsWithManyCustomMetric(Category.Battle, Action.Victory, r_CustomDimentions, r_CustomLabel, null, r_CustomMetrics);
    }

    /// <summary>
    /// The label comes from ConstructBattleLabel, which in Valhalla mode already embeds the
    /// adjusted level and the one-based wave number.
    /// </summary>
    public static void LogValhallaWaveComplete()
    {
        string r_CustomLabel;
        if ((r_CustomLabel = ConstructBattleLabel()) == null)
            return;

        var r_CustomDimentions = AnalyticsManager.GetCustomDimentions();

        SendInfoToGoogleAnalyticsWithManyCustomMetric(Category.Battle, Action.WaveComplete, r_CustomDimentions, r_CustomLabel);
    }

    /// <summary>
    /// The fixed label VALHALLA_ENTRY separates this purchase from other Battle/Buy events such as
    /// WILD_HUNT_HC.
    /// </summary>
    public static void LogValhallaBuyEntry(int premiumCost)
    {
        var r_CustomDimentions = AnalyticsManager.GetCustomDimentions();
        var r_CustomMetrics = GetCustomMetrics(null, null, premiumCost, null, null);

        SendInfoToGoogleAnalyticsWithManyCustomMetric(Category.Battle, Action.Buy, r_CustomDimentions, "VALHALLA_ENTRY", null, r_CustomMetrics);
    }

    public static void LogWildHuntHCBuyEntry(int premiumCost)
    {
        var r_CustomDimentions = AnalyticsManager.GetCustomDimentions();
        var r_CustomMetrics = GetCustomMetrics(null, null, premiumCost, null, null);

        SendInfoToGoogleAnalyticsWithManyCustomMetric(Category.Battle, Action.Buy, r_CustomDimentions, "WILD_HUNT_HC", null, r_CustomMetrics);
    }

    /// <summary>
    /// The caller supplies the label; blitzTimes becomes the event value and the premium cost
    /// metric 3.
    /// </summary>
    public static void LogBattleBlitz(string label, int premiumCost, int blitzTimes)
    {
        var r_CustomDimentions = AnalyticsManager.GetCustomDimentions();
        var r_CustomMetrics = GetCustomMetrics(null, null, premiumCost, null, null);

        SendInfoToGoogleAnalyticsWithManyCustomMetric(Category.Battle, Action.Blitz, r_CustomDimentions, label, blitzTimes, r_CustomMetrics);
    }


    /// <summary>
    /// Only knowledge is measured, as metric 5, and only when a battle label exists.
    /// </summary>
    public static void LogRecoveredTributes(int knowledge)
    {
        string r_CustomLabel;
        if ((r_CustomLabel = ConstructBattleLabel()) == null)
            return;

        var r_CustomDimentions = AnalyticsManager.GetCustomDimentions();
        var r_CustomMetrics = GetCustomMetrics(null, null, null, null, knowledge);
        SendInfoToGoogleAnalyticsWithManyCustomMetric(Category.Battle, Action.RecoveredTributes, r_CustomDimentions, r_CustomLabel, null, r_CustomMetrics);
    }

    /// <summary>
    /// Requires a battle label like the other battle events, and adds HERO as dimension 7 plus the
    /// hero's type and level.
    /// </summary>
    public static void LogOccupationStarted(Hero hero)
    {
        string r_CustomLabel;
        if ((r_CustomLabel = ConstructBattleLabel()) == null)
            return;

        var r_CustomDimentions = AnalyticsManager.GetCustomDimentions(Unit.UnitType.HERO.ToString(), hero);
        SendInfoToGoogleAnalyticsWithManyCustomMetric(Category.Battle, Action.OccupationStarted, r_CustomDimentions, r_CustomLabel);
    }

    /// <summary>
    /// Not tied to a battle, so there is no label check: the value is the number of villages and
    /// knowledge is metric 5.
    /// </summary>
    public static void LogOccupationTribiutes(int villagesCount, int knowledge)
    {
        var r_CustomDimentions = AnalyticsManager.GetCustomDimentions();
        var r_CustomMetrics = GetCustomMetrics(null, null, null, null, knowledge);
        SendInfoToGoogleAnalyticsWithManyCustomMetric(Category.Battle, Action.OccupationTributes, r_CustomDimentions, null, villagesCount, r_CustomMetrics);
    }

    /// <summary>
    /// Dimension 7 is HERO only when a hero is given; with a null hero only the base dimensions are
    /// sent.
    /// </summary>
    public static void LogOccupationRemoved(int knowledge, Hero hero)
    {
        var r_CustomDimentions = AnalyticsManager.GetCustomDimentions(hero != null ? Unit.UnitType.HERO.ToString() : null, hero);
        var r_CustomMetrics = GetCustomMetrics(null, null, null, null, knowledge);

        SendInfoToGoogleAnalyticsWithManyCustomMetric(Category.Building, Action.OccupationRemoved, r_CustomDimentions, null, null, r_CustomMetrics);
    }

    /// <summary>
    /// trophiesLost is made non-negative first because GetCustomMetrics keeps only positive values,
    /// so a loss passed as -25 is reported as 25 in metric 4.
    /// </summary>
    public static void LogBattleDefeat(int stolenPrimary, int stolenSecondary, int trophiesLost)
    {
        string r_CustomLabel;
        if ((r_CustomLabel = ConstructBattleLabel()) == null)
            return;

        var r_CustomDimentions = AnalyticsManager.GetCustomDimentions();
        trophiesLost = Mathf.Abs(trophiesLost);

        var r_CustomMetrics = GetCustomMetrics(stolenPrimary == 0 ? null : (int?)stolenPrimary, stolenSecondary == 0 ? null : (int?)stolenSecondary, null, trophiesLost == 0 ? null : (int?)trophiesLost, null);
        SendInfoToGoogleAnalyticsWithManyCustomMetric(Category.Battle, Action.Defeat, r_CustomDimentions, r_CustomLabel, null, r_CustomMetrics);
    }

    public static void LogBattleNext()
    {
        string r_CustomLabel;
        if ((r_CustomLabel = ConstructBattleLabel()) == null)
            return;

        var r_CustomDimentions = AnalyticsManager.GetCustomDimentions();

        SendInfoToGoogleAnalyticsWithManyCustomMetric(Category.Battle, Action.Next, r_CustomDimentions, r_CustomLabel);
    }

    /// <summary>
    /// A non-empty label from the caller is used as is; otherwise the battle label is derived, and
    /// the event is dropped if that fails.
    /// </summary>
    public static void LogBattleNextChance(int premium, string label = null)
    {
        if (string.IsNullOrEmpty(label))
        {
            if ((label = ConstructBattleLabel()) == null)
                return;
        }

        var r_CustomMetrics = GetCustomMetrics(null, null, premium, null, null);
        var r_CustomDimentions = AnalyticsManager.GetCustomDimentions();

        SendInfoToGoogleAnalyticsWithManyCustomMetric(Category.Battle, Action.NextChance, r_CustomDimentions, label, null, r_CustomMetrics);
    }

    /// <summary>
    /// The label is the map enum name; this method does not go through ConstructBattleLabel.
    /// </summary>
    public static void LogRessurect(int premium, DungeonHelper.MapName map)
    {
        var r_CustomMetrics = GetCustomMetrics(null, null, premium, null, null);
        var r_CustomDimentions = AnalyticsManager.GetCustomDimentions();

        SendInfoToGoogleAnalyticsWithManyCustomMetric(Category.Battle, Action.Ressurect, r_CustomDimentions, map.ToString(), null, r_CustomMetrics);
    }

    /// <summary>
    /// Builds a label from global game-mode state, or returns null when the event should not be
    /// logged. Attack mode checks revenge first and then the combat type, and Defence and Arena
    /// have their own rules. Any other gameplay type, or an attack combat type missing from the
    /// switch, falls through to the warning path.
    /// </summary>
    private static string ConstructBattleLabel()
    {
        if (Main.gameplayType == GameplayType.Attack)
        {
            if (InvadersManager.Revenge)
                return "REVENGE";
            switch (Main.selectedType)
            {
                case Main.COMBAT_TYPE.RANDOM:
                case Main.COMBAT_TYPE.RANKING:
                    return Main.selectedType.ToString();

                case Main.COMBAT_TYPE.WILD_HUNT:
                    // With progress 5 this gives "WILD_HUNT_HC_5" in hardcore and "WILD_HUNT_5"
                    // otherwise.
                    return Main.selectedType.ToString() + (Main.gameplaySubType == GameplaySubType.Hardcore ? "_HC_" : "_") + GameData.WildHuntProgress;

                case Main.COMBAT_TYPE.DUNGEON:
                    // Uber-mode dungeons return null without the warning, so their battle events
                    // are skipped quietly; other dungeons use the last known map name.
                    if (DungeonHelper.IsUberMode)
                        return null;
                    return DungeonHelper.LastKnownMapName;
            }
        }
        else if (Main.gameplayType == GameplayType.Defence)
        {
            // Subtracts 10000 from the numeric level and shows the wave as one-based, so a level
            // value of 10003 at wave index 0 gives "VALHALLA_3_1". Outside Valhalla the level enum
            // name is used.
            if (DefenseManager.IsValhallaMode)
                return "VALHALLA_" + ((int)DefenseManager.CurrentLevel - 10000) + "_" + (DefenseManager.CurrentWave + 1);
            return DefenseManager.CurrentLevel.ToString();
        }
        else if (Main.gameplayType == GameplayType.Arena)
        {
            // Returns the gameplay type name, which in this branch is Arena.
            return Main.gameplayType.ToString();
        }
        return ConstructBattleLabelFailed();
    }

    /// <summary>
    /// Logs a Unity warning and returns null, so callers can return its result directly.
    /// </summary>
    private static string ConstructBattleLabelFailed()
    {
        Debug.LogWarning("[AnalyticsManager] Failed to construct battle label. Event not logged.");
        return null;
    }

    // OTHER

    public static void LogHeroRecruit(string heroType)
    {
    }

    public static void LogHeroConsume(string heroType)
    {
    }

    public static void LogShieldActivate(string shieldKey)
    {
    }

    public static void LogShieldDeactivate(string reason)
    {
    }

    /// <summary>
    /// The premium metric is the constant 10 and is not read from any config here.
    /// </summary>
    public static void LogArenaReset()
    {
        var r_CustomDimentions = AnalyticsManager.GetCustomDimentions();
        var r_CustomMetrics = GetCustomMetrics(null, null, 10, null, null);

        SendInfoToGoogleAnalyticsWithManyCustomMetric(Category.Arena, Action.Reset, r_CustomDimentions, null, null, r_CustomMetrics);
    }

    /// <summary>
    /// The label is CHEST_REWARD_ followed by the number, with no value or metrics.
    /// </summary>
    public static void LogCollectChestReward(int number)
    {
        Dictionary<int, string> r_CustomDimentions = AnalyticsManager.GetCustomDimentions();
        SendInfoToGoogleAnalyticsWithManyCustomMetric(Category.Item, Action.Collect, r_CustomDimentions, "CHEST_REWARD_" + number);
    }

    /// <summary>
    /// The label joins the transform type and rarity name; knowledge is not measured.
    /// </summary>
    public static void LogTransformCollectables(string transformType, Rarity rarity, int primaryCost, int trophiesCost, int premiumCost)
    {
        var r_CustomDimentions = AnalyticsManager.GetCustomDimentions();
        var r_CustomMetrics = GetCustomMetrics(primaryCost, null, premiumCost, trophiesCost);

        SendInfoToGoogleAnalyticsWithManyCustomMetric(Category.Item, Action.Transform, r_CustomDimentions, transformType + "_" + rarity.ToString(), null, r_CustomMetrics);
    }

    /// <summary>
    /// Nothing is sent while the tutorial is running.
    /// </summary>
    public static void LogLotteryRunes(int rollCount, int premiumCost)
    {
        if (Tutorial.isTutorial) 
            return;

        Dictionary<int, string> r_CustomDimentions = AnalyticsManager.GetCustomDimentions();

        var r_CustomMetrics = GetCustomMetrics(null, null, premiumCost);

        SendInfoToGoogleAnalyticsWithManyCustomMetric(Category.Item, Action.LotteryRunes, r_CustomDimentions, null, rollCount, r_CustomMetrics);
    }

    /// <summary>
    /// During the tutorial each item is reported as a Tutorial/BuyHero step labelled with the item.
    /// Otherwise, hero bottles also set dimension 8 to the bottle name, and the count is the value.
    /// </summary>
    public static void LogLotteryRunesItems(Bottle item, int value)
    {
        if (Tutorial.isTutorial) 
            LogTutorialStep(Action.BuyHero, item.ToString());
        else
        {
            var r_CustomDimentions = AnalyticsManager.GetCustomDimentions();
            if (BottleManager.FindBottleType(item) == BottleType.HERO)
                r_CustomDimentions.Add(8, item.ToString());

            SendInfoToGoogleAnalyticsWithManyCustomMetric(Category.Item, Action.LotteryRunesItems, r_CustomDimentions, item.ToString(), value);
        }
    }

    /// <summary>
    /// Trophies spent are metric 4 and the roll count is the value.
    /// </summary>
    public static void LogLotteryTrophies(int rollCount, int trophiesCost)
    {
        var r_CustomDimentions = AnalyticsManager.GetCustomDimentions();
        var r_CustomMetrics = GetCustomMetrics(null, null, null, trophiesCost);

        SendInfoToGoogleAnalyticsWithManyCustomMetric(Category.Item, Action.LotteryTrophies, r_CustomDimentions, null, rollCount, r_CustomMetrics);
    }

    /// <summary>
    /// Uses the same hero-dimension rule as LogLotteryRunesItems but has no tutorial branch.
    /// </summary>
    public static void LogLotteryTrophiesItems(Bottle item, int value)
    {
        var r_CustomDimentions = AnalyticsManager.GetCustomDimentions();
        if (BottleManager.FindBottleType(item) == BottleType.HERO)
            r_CustomDimentions.Add(8, item.ToString());

        SendInfoToGoogleAnalyticsWithManyCustomMetric(Category.Item, Action.LotteryTrophiesItems, r_CustomDimentions, item.ToString(), value);
    }

    /// <summary>
    /// Cost parameters default to 0, which GetCustomMetrics drops, so callers pass only the
    /// currencies actually spent; the value stays unset unless given.
    /// </summary>
    public static void LogBuyItem(string label, int premiumCost, int primaryCost = 0, int secondaryCost = 0, int trophies = 0, int knowledge = 0, int? value = null)
    {
        Dictionary<int, string> r_CustomDimentions = AnalyticsManager.GetCustomDimentions();
        var r_CustomMetrics = GetCustomMetrics(primaryCost, secondaryCost, premiumCost, trophies, knowledge);

        SendInfoToGoogleAnalyticsWithManyCustomMetric(Category.Item, Action.Buy, r_CustomDimentions, label, value, r_CustomMetrics);
    }

    /// <summary>
    /// The label is the day count followed by _Days, so 30 gives "30_Days".
    /// </summary>
    public static void LogBuySubscription(int days)
    {
        Dictionary<int, string> r_CustomDimentions = AnalyticsManager.GetCustomDimentions();
        SendInfoToGoogleAnalyticsWithManyCustomMetric(Category.Subscription, Action.IAP, r_CustomDimentions, days + "_Days");
    }

    /// <summary>
    /// Always labelled Rune; the purchased amount goes to metric 3, not to the value.
    /// </summary>
    public static void LogBuyPremium(int amount)
    {
        Dictionary<int, string> r_CustomDimentions = AnalyticsManager.GetCustomDimentions();
        var r_CustomMetrics = GetCustomMetrics(null, null, amount);

        SendInfoToGoogleAnalyticsWithManyCustomMetric(Category.Item, Action.IAP, r_CustomDimentions, "Rune", null, r_CustomMetrics);
    }

    /// <summary>
    /// The offer id is both dimension 10 and the label; the variable named r_CustomMetrics holds
    /// dimensions.
    /// </summary>
    public static void LogBuySpecialOffer(string offerId)
    {
        var r_CustomMetrics = AnalyticsManager.GetCustomDimentions(null, null, offerId);

        SendInfoToGoogleAnalyticsWithManyCustomMetric(Category.SpecialOffer, Action.IAP, r_CustomMetrics, offerId);
    }

    public static void LogAdvertSkip()
    {
        Dictionary<int, string> r_CustomDimentions = AnalyticsManager.GetCustomDimentions();
        var r_CustomMetrics = GetCustomMetrics(null, null, 10);

        SendInfoToGoogleAnalyticsWithManyCustomMetric(Category.Item, Action.Advert, r_CustomDimentions, "SKIP", null, r_CustomMetrics);
    }

    /// <summary>
    /// videoFailed switches the action to AdvertFailed and isVideo picks the VIDEO or OFFERWALL
    /// label; a null or non-positive rune gain adds no metric.
    /// </summary>
    public static void LogAdvert(int? runeGain, bool videoFailed, bool isVideo = true)
    {
        Dictionary<int, string> r_CustomDimentions = AnalyticsManager.GetCustomDimentions();
        var r_CustomMetrics = GetCustomMetrics(null, null, runeGain);

        SendInfoToGoogleAnalyticsWithManyCustomMetric(Category.Item, videoFailed ? Action.AdvertFailed : Action.Advert, r_CustomDimentions, isVideo ? "VIDEO" : "OFFERWALL", null, r_CustomMetrics);
    }

    /// <summary>
    /// Uses the same failed/success split as LogAdvert, with the bottle as label, the amount as
    /// value and runeCost as metric 3.
    /// </summary>
    public static void LogAdvertItem(Bottle bottle, int amount, bool videoFailed, int runeCost)
    {
        Dictionary<int, string> r_CustomDimentions = AnalyticsManager.GetCustomDimentions();
        var r_CustomMetrics = GetCustomMetrics(null, null, runeCost);

        SendInfoToGoogleAnalyticsWithManyCustomMetric(Category.Item, videoFailed ? Action.AdvertFailedItem : Action.AdvertItem, r_CustomDimentions, bottle.ToString(), amount, r_CustomMetrics);
    }

    /// <summary>
    /// The label is the achievement condition name, an underscore and the level; the premium reward
    /// is metric 3.
    /// </summary>
    public static void LogCollectAchievement(AchievementCondition achi, int level, int premiumReward)
    {
        Dictionary<int, string> r_CustomDimentions = AnalyticsManager.GetCustomDimentions();
        var r_CustomMetrics = GetCustomMetrics(null, null, premiumReward);

        SendInfoToGoogleAnalyticsWithManyCustomMetric(Category.Item, Action.Achievements, r_CustomDimentions, achi.ToString() + "_" + level, null, r_CustomMetrics);
    }

    /// <summary>
    /// The label is Day_ plus the day; premium and trophies go to metrics 3 and 4.
    /// </summary>
    public static void LogDailyReward(int day, int premium, int trophies)
    {
        Dictionary<int, string> r_CustomDimentions = AnalyticsManager.GetCustomDimentions();
        var r_CustomMetrics = GetCustomMetrics(null, null, premium, trophies);

        SendInfoToGoogleAnalyticsWithManyCustomMetric(Category.Item, Action.Daily_Reward, r_CustomDimentions, "Day_" + day, null, r_CustomMetrics);
    }

    public static void LogDefenceWin(Bottle item, int stack)
    {
        var r_CustomDimentions = AnalyticsManager.GetCustomDimentions();
        SendInfoToGoogleAnalyticsWithManyCustomMetric(Category.Item, Action.Win, r_CustomDimentions, item.ToString(), stack);
    }

    /// <summary>
    /// Dimension 7 is HERO and dimension 8 is the new hero bottle converted to a HeroType name by
    /// SpecialMath.ToEnum; the used item is the label and stack is the value.
    /// </summary>
    public static void LogUseItem_RANDOM_HERO(Bottle item, Bottle newHero, int stack)
    {
        var r_CustomDimentions = AnalyticsManager.GetCustomDimentions(Unit.UnitType.HERO.ToString(), null, null, newHero);
        SendInfoToGoogleAnalyticsWithManyCustomMetric(Category.Item, Action.Use, r_CustomDimentions, item.ToString(), stack);
    }

    public static void LogUseItem(Bottle item, int stack)
    {
        Dictionary<int, string> r_CustomDimentions = AnalyticsManager.GetCustomDimentions();
        SendInfoToGoogleAnalyticsWithManyCustomMetric(Category.Item, Action.Use, r_CustomDimentions, item.ToString(), stack);
    }

    /// <summary>
    /// Uses the fixed label Energy Pack with value 1.
    /// </summary>
    public static void LogBuyEnergyPack(int premium, int trophies)
    {
        Dictionary<int, string> r_CustomDimentions = AnalyticsManager.GetCustomDimentions();
        var r_CustomMetrics = GetCustomMetrics(null, null, premium, trophies);

        SendInfoToGoogleAnalyticsWithManyCustomMetric(Category.Item, Action.Buy, r_CustomDimentions, "Energy Pack", 1, r_CustomMetrics);
    }

    /// <summary>
    /// A name change is reported with a constant premium metric of 200.
    /// </summary>
    public static void LogChangeNick()
    {
        Dictionary<int, string> r_CustomDimentions = AnalyticsManager.GetCustomDimentions();
        var r_CustomMetrics = GetCustomMetrics(null, null, 200);

        SendInfoToGoogleAnalyticsWithManyCustomMetric(Category.Item, Action.Buy, r_CustomDimentions, "Name Change", null, r_CustomMetrics);
    }

    public static void LogBuyAvatar(int premiumCost, string avatarKey)
    {
        var r_CustomDimentions = AnalyticsManager.GetCustomDimentions();
        var r_CustomMetrics = GetCustomMetrics(null, null, premiumCost);

        SendInfoToGoogleAnalyticsWithManyCustomMetric(Category.Game, Action.BuyAvatar, r_CustomDimentions, avatarKey, 1, r_CustomMetrics);
    }


    /// <summary>
    /// Infinite-stock items are reported as RepeatablePurchase and limited ones as SinglePurchase;
    /// itemCount is the value.
    /// </summary>
    public static void LogItemShopBuy(string item, int itemCount, bool isStockInfinite, int? primaryCost, int? secondaryCost, int? premiumCost, int? trophiesCost, int? knowledgeCost)
    {
        var r_CustomDimentions = AnalyticsManager.GetCustomDimentions();
        var r_CustomMetrics = GetCustomMetrics(primaryCost, secondaryCost, premiumCost, trophiesCost, knowledgeCost);

        SendInfoToGoogleAnalyticsWithManyCustomMetric(Category.ItemShop, isStockInfinite ? Action.RepeatablePurchase : Action.SinglePurchase, r_CustomDimentions, item, itemCount, r_CustomMetrics);
    }

    // WORKSHOP

    public static void LogCreateItem(ItemCraftingWindow.Recipe recipe, int recipeCNT)
    {
        // Sends one Create event with the recipe's five costs as metrics and recipeCNT as value.
        // It then sends one CreateSourceItems event for each entry of the recipe's BottleCost, all
        // sharing the same dimension dictionary.
        Dictionary<int, string> r_CustomDimentions = AnalyticsManager.GetCustomDimentions();
        var r_CustomMetrics = GetCustomMetrics(recipe.PrimaryCost, recipe.SecondaryCost, recipe.PremiumCost, recipe.TrophiesCost, recipe.KnowledgeCost);
        SendInfoToGoogleAnalyticsWithManyCustomMetric(Category.Item, Action.Create, r_CustomDimentions, recipe.CreateItem.ToString(), recipeCNT, r_CustomMetrics);

        foreach (var bc in recipe.BottleCost)
            LogCreateSourceItem(bc.Key, bc.Value, r_CustomDimentions);
    }

    /// <summary>
    /// The label is the ingredient bottle and the value its count, with no metrics.
    /// </summary>
    private static void LogCreateSourceItem(Bottle item, int count, Dictionary<int, string> custom)
    {
        SendInfoToGoogleAnalyticsWithManyCustomMetric(Category.Item, Action.CreateSourceItems, custom, item.ToString(), count);
    }

    /// <summary>
    /// The crafted item count is the value and the premium cost is metric 3.
    /// </summary>
    public static void LogFinishItem(Bottle item, int craftedItemCount, int premiumCost)
    {
        Dictionary<int, string> r_CustomDimentions = AnalyticsManager.GetCustomDimentions();
        var r_CustomMetrics = GetCustomMetrics(null, null, premiumCost);

        SendInfoToGoogleAnalyticsWithManyCustomMetric(Category.Item, Action.Finish, r_CustomDimentions, item.ToString(), craftedItemCount, r_CustomMetrics);
    }


    // TUTORIAL

    public static void LogTutorialStep(Action action, string label = null)
    {
        // Shared entry point for tutorial steps: the caller chooses the action, and the metric set
        // is always empty.
        Dictionary<int, string> r_CustomDimentions = AnalyticsManager.GetCustomDimentions();

        var r_CustomMetrics = GetCustomMetrics();

        SendInfoToGoogleAnalyticsWithManyCustomMetric(Category.Tutorial, action, r_CustomDimentions, label, null, r_CustomMetrics);
    }

    // TASKS

    public static void LogTaskAvaiable(TasksManager.TaskID t_TaskId)
    {
        // The task id is the label; no metrics are added.
        Dictionary<int, string> r_CustomDimentions = AnalyticsManager.GetCustomDimentions();

        var r_CustomMetrics = GetCustomMetrics();

        SendInfoToGoogleAnalyticsWithManyCustomMetric(Category.Tasks, Action.Avaiable, r_CustomDimentions, t_TaskId.ToString(), null, r_CustomMetrics);
    }

    /// <summary>
    /// Metrics come from the task's own Rewards through its GetCustomMetrics, not from this class's
    /// helper.
    /// </summary>
    public static void LogTaskCompleted(TasksManager.AbstractTask t_Task)
    {
        Dictionary<int, string> r_CustomDimentions = AnalyticsManager.GetCustomDimentions();

        var r_CustomMetrics = t_Task.Rewards.GetCustomMetrics();

        SendInfoToGoogleAnalyticsWithManyCustomMetric(Category.Tasks, Action.Completed, r_CustomDimentions, t_Task.taskID.ToString(), null, r_CustomMetrics);
    }

    public static void LogTaskAbandon(TasksManager.AbstractTask t_Task)
    {
        Dictionary<int, string> r_CustomDimentions = AnalyticsManager.GetCustomDimentions();

        SendInfoToGoogleAnalyticsWithManyCustomMetric(Category.Tasks, Action.Abandon, r_CustomDimentions, t_Task.taskID.ToString());
    }

    /// <summary>
    /// Sends the Tasks/Skip event and, for tasks in TutorialTasks, also a Tutorial/Task event
    /// labelled with the task id plus _Skip; both share the same dimensions and reward metrics.
    /// </summary>
    public static void LogTaskSkip(TasksManager.AbstractTask t_Task)
    {
        Dictionary<int, string> r_CustomDimentions = AnalyticsManager.GetCustomDimentions();

        var r_CustomMetrics = t_Task.Rewards.GetCustomMetrics();

        SendInfoToGoogleAnalyticsWithManyCustomMetric(Category.Tasks, Action.Skip, r_CustomDimentions, t_Task.taskID.ToString(), null, r_CustomMetrics);

        if (TutorialTasks.Contains(t_Task.taskID))
            SendInfoToGoogleAnalyticsWithManyCustomMetric(Category.Tutorial, Action.Task, r_CustomDimentions, t_Task.taskID.ToString() + "_Skip", null, r_CustomMetrics);
    }

    /// <summary>
    /// Uses the SkipWait action, with the task's reward metrics.
    /// </summary>
    public static void LogTaskSkipCD(TasksManager.AbstractTask t_Task)
    {
        Dictionary<int, string> r_CustomDimentions = AnalyticsManager.GetCustomDimentions();

        var r_CustomMetrics = t_Task.Rewards.GetCustomMetrics();

        SendInfoToGoogleAnalyticsWithManyCustomMetric(Category.Tasks, Action.SkipWait, r_CustomDimentions, t_Task.taskID.ToString(), null, r_CustomMetrics);
    }

    /// <summary>
    /// Tutorial tasks also produce a Tutorial/Task event labelled with the bare task id.
    /// </summary>
    public static void LogTaskCollect(TasksManager.AbstractTask t_Task)
    {
        Dictionary<int, string> r_CustomDimentions = AnalyticsManager.GetCustomDimentions();

        var r_CustomMetrics = t_Task.Rewards.GetCustomMetrics();

        SendInfoToGoogleAnalyticsWithManyCustomMetric(Category.Tasks, Action.Collect, r_CustomDimentions, t_Task.taskID.ToString(), null, r_CustomMetrics);

        if (TutorialTasks.Contains(t_Task.taskID))
            SendInfoToGoogleAnalyticsWithManyCustomMetric(Category.Tutorial, Action.Task, r_CustomDimentions, t_Task.taskID.ToString(), null, r_CustomMetrics);
    }

    // MIGHT

    public static void LogMightLevel(int level, int? knowledge, int? trophies, int? runes)
    {
        // The level is zero-padded to three digits, so 7 becomes "007"; runes, trophies and
        // knowledge map to metrics 3, 4 and 5.
        Dictionary<int, string> r_CustomDimentions = AnalyticsManager.GetCustomDimentions();

        var r_CustomMetrics = GetCustomMetrics(null, null, runes, trophies, knowledge);

        SendInfoToGoogleAnalyticsWithManyCustomMetric(Category.Game, Action.MightLevel, r_CustomDimentions, level.ToString("000"), 1, r_CustomMetrics);
    }

    /// <summary>
    /// Dimension 10 holds MIGHT_LVL_ with the same three-digit level, for example "MIGHT_LVL_007";
    /// the caller's label and value describe the item.
    /// </summary>
    public static void LogMightLevelItem(int level, string label, int value)
    {
        Dictionary<int, string> r_CustomDimentions = AnalyticsManager.GetCustomDimentions(null, null, "MIGHT_LVL_" + level.ToString("000"));

        var r_CustomMetrics = GetCustomMetrics();

        SendInfoToGoogleAnalyticsWithManyCustomMetric(Category.Game, Action.MightLevelItem, r_CustomDimentions, label, value, r_CustomMetrics);
    }

    /// <summary>
    /// Resource mail uses the fixed label RESOURCE with value 1; item mail goes through the
    /// overload below.
    /// </summary>
    public static void LogMailReceiveItem(int? primary, int? secondary, int? premium, int? trophies, int? knowledge)
    {
        Dictionary<int, string> r_CustomDimentions = AnalyticsManager.GetCustomDimentions();

        var r_CustomMetrics = GetCustomMetrics(primary, secondary, premium, trophies, knowledge);

        SendInfoToGoogleAnalyticsWithManyCustomMetric(Category.Mail, Action.ReceiveItem, r_CustomDimentions, "RESOURCE", 1, r_CustomMetrics);
    }

    public static void LogMailReceiveItem(Bottle item, int count)
    {
        Dictionary<int, string> r_CustomDimentions = AnalyticsManager.GetCustomDimentions();

        SendInfoToGoogleAnalyticsWithManyCustomMetric(Category.Mail, Action.ReceiveItem, r_CustomDimentions, item.ToString(), count);
    }

    /// <summary>
    /// A positive premium switches the action from Upgrade to Buy. The label is UPGRADE, the
    /// upgrade id, an underscore and the level, so id 2 at level 4 gives "UPGRADE2_4", and the unit
    /// type is dimension 7.
    /// </summary>
    public static void LogUnitUpgrade(Unit.UnitType unitType, int upgradeID, int level, int primary, int premium)
    {
        Dictionary<int, string> r_CustomDimentions = AnalyticsManager.GetCustomDimentions(unitType.ToString());

        var r_CustomMetrics = GetCustomMetrics(primary, null, premium);

        SendInfoToGoogleAnalyticsWithManyCustomMetric(Category.Research, premium > 0 ? Action.Buy : Action.Upgrade, r_CustomDimentions, "UPGRADE" + upgradeID + "_" + level, null, r_CustomMetrics);
    }

    public static void LogUnitUpgradeFinish(Unit.UnitType unitType, int upgradeID, int level, int premium)
    {
        Dictionary<int, string> r_CustomDimentions = AnalyticsManager.GetCustomDimentions(unitType.ToString());

        var r_CustomMetrics = GetCustomMetrics(null, null, premium);

        SendInfoToGoogleAnalyticsWithManyCustomMetric(Category.Research, Action.Finish, r_CustomDimentions, "UPGRADE" + upgradeID + "_" + level, null, r_CustomMetrics);
    }

    /// <summary>
    /// Uses the same Buy/Upgrade rule as LogUnitUpgrade, with SPELL as dimension 7 and the spell
    /// name and level as label.
    /// </summary>
    public static void LogSpellUpgrade(MagicManager.MAGIC_TYPE magicType, int level, int primary, int premium)
    {
        Dictionary<int, string> r_CustomDimentions = AnalyticsManager.GetCustomDimentions("SPELL");

        var r_CustomMetrics = GetCustomMetrics(primary, null, premium);

        SendInfoToGoogleAnalyticsWithManyCustomMetric(Category.Research, premium > 0 ? Action.Buy : Action.Upgrade, r_CustomDimentions, magicType.ToString() + "_" + level, null, r_CustomMetrics);
    }

    public static void LogSpellUpgradeFinish(MagicManager.MAGIC_TYPE magicType, int level, int premium)
    {
        Dictionary<int, string> r_CustomDimentions = AnalyticsManager.GetCustomDimentions("SPELL");

        var r_CustomMetrics = GetCustomMetrics(null, null, premium);

        SendInfoToGoogleAnalyticsWithManyCustomMetric(Category.Research, Action.Finish, r_CustomDimentions, magicType.ToString() + "_" + level, null, r_CustomMetrics);
    }

    /// <summary>
    /// The label is the hero type and skill level, with no metrics.
    /// </summary>
    public static void LogHeroSkillLevelUp(Hero hero, int level)
    {
        Dictionary<int, string> r_CustomDimentions = AnalyticsManager.GetCustomDimentions(Unit.UnitType.HERO.ToString(), hero);

        SendInfoToGoogleAnalyticsWithManyCustomMetric(Category.Research, Action.Upgrade, r_CustomDimentions, hero.HeroType.ToString() + "_" + level.ToString());
    }

    /// <summary>
    /// The premium metric is the constant 200, and the drawn talent name is the label.
    /// </summary>
    public static void LogDrawNewTalent(Hero hero, TalentType talent)
    {
        Dictionary<int, string> r_CustomDimentions = AnalyticsManager.GetCustomDimentions(Unit.UnitType.HERO.ToString(), hero);

        var r_CustomMetrics = GetCustomMetrics(null, null, 200);

        SendInfoToGoogleAnalyticsWithManyCustomMetric(Category.Research, Action.Draw_New, r_CustomDimentions, talent.ToString(), null, r_CustomMetrics);
    }

    /// <summary>
    /// The label is the hero's talent type as stored when this runs.
    /// </summary>
    public static void LogKeepNewTalent(Hero hero)
    {
        Dictionary<int, string> r_CustomDimentions = AnalyticsManager.GetCustomDimentions(Unit.UnitType.HERO.ToString(), hero);
        SendInfoToGoogleAnalyticsWithManyCustomMetric(Category.Research, Action.KeepNew, r_CustomDimentions, hero.Talent.Type.ToString());
    }

    public static void LogKeepOldTalent(Hero hero)
    {
        Dictionary<int, string> r_CustomDimentions = AnalyticsManager.GetCustomDimentions(Unit.UnitType.HERO.ToString(), hero);
        SendInfoToGoogleAnalyticsWithManyCustomMetric(Category.Research, Action.KeepOld, r_CustomDimentions, hero.Talent.Type.ToString());
    }

    /// <summary>
    /// The label adds 2 to the stored talent level, so a talent at level 1 is labelled with 3; the
    /// premium metric is the constant 250.
    /// </summary>
    public static void LogUpgradeTalent(Hero hero)
    {
        Dictionary<int, string> r_CustomDimentions = AnalyticsManager.GetCustomDimentions(Unit.UnitType.HERO.ToString(), hero);

        var r_CustomMetrics = GetCustomMetrics(null, null, 250);

        SendInfoToGoogleAnalyticsWithManyCustomMetric(Category.Research, Action.Upgrade, r_CustomDimentions, hero.Talent.Type.ToString() + "_" + (hero.Talent.Level + 2).ToString(), null, r_CustomMetrics);
    }

    /// <summary>
    /// Uses the same label rule as LogUpgradeTalent and passes success through as the event value.
    /// </summary>
    public static void LogUpgradeChanceTalent(Hero hero, int success)
    {
        Dictionary<int, string> r_CustomDimentions = AnalyticsManager.GetCustomDimentions(Unit.UnitType.HERO.ToString(), hero);

        var r_CustomMetrics = GetCustomMetrics(null, null, 250);

        SendInfoToGoogleAnalyticsWithManyCustomMetric(Category.Research, Action.UpgradeChance, r_CustomDimentions, hero.Talent.Type.ToString() + "_" + (hero.Talent.Level + 2).ToString(), success, r_CustomMetrics);
    }

    // GUILD

    public static void LogGuildApply()
    {
        // Guild social events differ only in their label, and all use the Social action.
        Dictionary<int, string> r_CustomDimentions = AnalyticsManager.GetCustomDimentions();
        SendInfoToGoogleAnalyticsWithManyCustomMetric(Category.Guild, Action.Social, r_CustomDimentions, "Apply");
    }

    public static void LogGuildAccept()
    {
        Dictionary<int, string> r_CustomDimentions = AnalyticsManager.GetCustomDimentions();
        SendInfoToGoogleAnalyticsWithManyCustomMetric(Category.Guild, Action.Social, r_CustomDimentions, "Accept");
    }

    public static void LogGuildLeave()
    {
        Dictionary<int, string> r_CustomDimentions = AnalyticsManager.GetCustomDimentions();
        SendInfoToGoogleAnalyticsWithManyCustomMetric(Category.Guild, Action.Social, r_CustomDimentions, "Leave");
    }

    public static void LogGuildRemove()
    {
        Dictionary<int, string> r_CustomDimentions = AnalyticsManager.GetCustomDimentions();
        SendInfoToGoogleAnalyticsWithManyCustomMetric(Category.Guild, Action.Social, r_CustomDimentions, "Remove");
    }

    /// <summary>
    /// Among the Social events, only Create carries metrics: primary cost as metric 1 and premium
    /// as metric 3.
    /// </summary>
    public static void LogGuildCreate(int primary, int premium)
    {
        Dictionary<int, string> r_CustomDimentions = AnalyticsManager.GetCustomDimentions();

        var r_CustomMetrics = GetCustomMetrics(primary, null, premium);

        SendInfoToGoogleAnalyticsWithManyCustomMetric(Category.Guild, Action.Social, r_CustomDimentions, "Create", null, r_CustomMetrics);
    }

    public static void LogGuildPromote()
    {
        Dictionary<int, string> r_CustomDimentions = AnalyticsManager.GetCustomDimentions();
        SendInfoToGoogleAnalyticsWithManyCustomMetric(Category.Guild, Action.Social, r_CustomDimentions, "Promote");
    }


    public static void LogGuildDemote()
    {
        Dictionary<int, string> r_CustomDimentions = AnalyticsManager.GetCustomDimentions();
        SendInfoToGoogleAnalyticsWithManyCustomMetric(Category.Guild, Action.Social, r_CustomDimentions, "Demote");
    }

    public static void LogGuildTransfer()
    {
        Dictionary<int, string> r_CustomDimentions = AnalyticsManager.GetCustomDimentions();
        SendInfoToGoogleAnalyticsWithManyCustomMetric(Category.Guild, Action.Social, r_CustomDimentions, "Transfer");
    }

    /// <summary>
    /// The label is the guild upgrade name and level; donated primary and secondary go to metrics 1
    /// and 2.
    /// </summary>
    public static void LogGuildDonateUpgrade(GuildUpgradeConfig.GUILD_UPGRADE upgrade, int level, int primary, int secondary)
    {
        Dictionary<int, string> r_CustomDimentions = AnalyticsManager.GetCustomDimentions();

        var r_CustomMetrics = GetCustomMetrics(primary, secondary, null);

        SendInfoToGoogleAnalyticsWithManyCustomMetric(Category.Guild, Action.Donate, r_CustomDimentions, upgrade.ToString() + "_" + level.ToString(), null, r_CustomMetrics);
    }

    /// <summary>
    /// Guild war donations are measured as metric 4.
    /// </summary>
    public static void LogGuildDonateGuildWar(int value)
    {
        Dictionary<int, string> r_CustomDimentions = AnalyticsManager.GetCustomDimentions();

        var r_CustomMetrics = GetCustomMetrics(null, null, null, value);

        SendInfoToGoogleAnalyticsWithManyCustomMetric(Category.Guild, Action.Donate, r_CustomDimentions, "Guild Wars", null, r_CustomMetrics);
    }

    public static void LogGuildEnterGuildWar(string mapName)
    {
        // The screen is switched to Guild_War around the send so the debug line shows it, then
        // LogScreen(null) derives the screen again from the game mode; each of these calls also
        // sends a screen hit when analytics is present. The entry cost is looked up in
        // GameData.UberEntryCost by converting mapName with SpecialMath.ToEnum, and reported as
        // metric 4.
        Dictionary<int, string> r_CustomDimentions = AnalyticsManager.GetCustomDimentions();

        LogScreen(Screen.Guild_War);

        var r_CustomMetrics = GetCustomMetrics(null, null, null, GameData.UberEntryCost[SpecialMath.ToEnum<DungeonHelper.MapName>(mapName)]);

        SendInfoToGoogleAnalyticsWithManyCustomMetric(Category.Guild, Action.Enter, r_CustomDimentions, "Guild Wars", null, r_CustomMetrics);

        LogScreen(null);
    }

    public static void LogGuildAttackGuildWar(string level)
    {
        // Brackets the send with the Guild_War screen in the same way as LogGuildEnterGuildWar;
        // the label is Guild War followed by the level string.
        Dictionary<int, string> r_CustomDimentions = AnalyticsManager.GetCustomDimentions();

        LogScreen(Screen.Guild_War);

        SendInfoToGoogleAnalyticsWithManyCustomMetric(Category.Guild, Action.Attack, r_CustomDimentions, "Guild War " + level.ToString());

        LogScreen(null);
    }

    // QUEST

    public static void LogQuestReset()
    {
        // The premium metric is the reset cost that QuestManager returns at the moment of the
        // call.
        Dictionary<int, string> r_CustomDimentions = AnalyticsManager.GetCustomDimentions();

        var r_CustomMetrics = GetCustomMetrics(null, null, QuestManager.GetCurrentResetCost());

        SendInfoToGoogleAnalyticsWithManyCustomMetric(Category.Quest, Action.Reset, r_CustomDimentions, null, null, r_CustomMetrics);
    }

    /// <summary>
    /// Uses the single-quest reset cost, read when this runs, with the quest name as label.
    /// </summary>
    public static void LogQuestChange(string questName)
    {
        Dictionary<int, string> r_CustomDimentions = AnalyticsManager.GetCustomDimentions();

        var r_CustomMetrics = GetCustomMetrics(null, null, QuestManager.GetCurrentSingleResetCost());

        SendInfoToGoogleAnalyticsWithManyCustomMetric(Category.Quest, Action.Change, r_CustomDimentions, questName, null, r_CustomMetrics);
    }

    /// <summary>
    /// Quest events carry HERO as dimension 7 plus the hero's type and level.
    /// </summary>
    public static void LogQuestStart(string questName, Hero hero)
    {
        Dictionary<int, string> r_CustomDimentions = AnalyticsManager.GetCustomDimentions(Unit.UnitType.HERO.ToString(), hero);

        SendInfoToGoogleAnalyticsWithManyCustomMetric(Category.Quest, Action.Start, r_CustomDimentions, questName);
    }

    public static void LogQuestFinish(string questName, Hero hero, int cost)
    {
        Dictionary<int, string> r_CustomDimentions = AnalyticsManager.GetCustomDimentions(Unit.UnitType.HERO.ToString(), hero);

        var r_CustomMetrics = GetCustomMetrics(null, null, cost);

        SendInfoToGoogleAnalyticsWithManyCustomMetric(Category.Quest, Action.Finish, r_CustomDimentions, questName, null, r_CustomMetrics);
    }

    public static void LogQuestCollect(string questName, Hero hero)
    {
        Dictionary<int, string> r_CustomDimentions = AnalyticsManager.GetCustomDimentions(Unit.UnitType.HERO.ToString(), hero);

        SendInfoToGoogleAnalyticsWithManyCustomMetric(Category.Quest, Action.Collect, r_CustomDimentions, questName);
    }

    public static void LogQuestCancel(string questName, Hero hero)
    {
        Dictionary<int, string> r_CustomDimentions = AnalyticsManager.GetCustomDimentions(Unit.UnitType.HERO.ToString(), hero);

        SendInfoToGoogleAnalyticsWithManyCustomMetric(Category.Quest, Action.Cancel, r_CustomDimentions, questName);
    }

    public static void LogTimeSpendInEditor(long timeInMiliseconds)
    {
    }

    public static void LogCombatDuration(bool isWin, long timeInMiliseconds)
    {
    }

    /// <summary>
    /// Clears currScreen first, so if no screen can be resolved or analytics is missing, later
    /// debug lines show an empty screen. With a null argument the screen is derived from the
    /// gameplay type and combat mode; an explicit screen is used as given.
    /// </summary>
    public static void LogScreen(Screen? screen = null)
    {
        currScreen = string.Empty;

        if (screen == null)
        {
            if (Main.gameplayType == GameplayType.Attack)
            {
                switch (Main.selectedType)
                {
                    case Main.COMBAT_TYPE.DUNGEON:
                        // Boss mode is checked before dungeon and uber mode, so the first true
                        // flag decides; if none is set, screen stays null and nothing is sent.
                        if (DungeonHelper.IsBossMode)
                            screen = Screen.Boss;
                        else if (DungeonHelper.IsDungeon)
                            screen = Screen.Dungeon;
                        else if (DungeonHelper.IsUberMode)
                            screen = Screen.Guild_War;
                        break;
                            
                    case Main.COMBAT_TYPE.RANDOM:
                        screen = Screen.Raid_Random;
                        break;

                    case Main.COMBAT_TYPE.RANKING:
                        screen = Screen.Raid_Ranking;
                        break;

                    case Main.COMBAT_TYPE.WILD_HUNT:
                        if (Main.gameplaySubType == GameplaySubType.Hardcore)
                            screen = Screen.Wild_Hunt_HC;
                        else
                            screen = Screen.Wild_Hunt;
                        break;
                }
            }
            else if (Main.gameplayType == GameplayType.Village)
            {
                screen = Screen.Village;
            }
            else if (Main.gameplayType == GameplayType.Defence)
            {
                if (DefenseManager.IsValhallaMode)
                    screen = Screen.Valhalla;
                else
                    screen = Screen.Defence;
            }
            else if (Main.gameplayType == GameplayType.Arena)
            {
                screen = Screen.Arena;
            }
        }

        // The screen hit is sent and currScreen updated only when a screen was found and the
        // analytics instance exists.
        if (screen != null && GlobalController.Instance.googleAnalytics != null)
        {
            GlobalController.Instance.googleAnalytics.LogScreen(screen.ToString());
            currScreen = screen.ToString();
        }
    }

    public static void LogGuildMemberMetric(bool isMember)
    {
    }


    public static void LogWorkersMetric(int workersCount)
    {
    }

    public static void LogLinkFacebook()
    {
    }

    public static void LogLinkGooglePlus()
    {
    }

    public static void LogLinkGameService(string serviceName)
    {
    }

    /// <summary>
    /// Member names are sent as screen names through ToString and also appear in the debug lines.
    /// </summary>
    public enum Screen
    {
        Village,
        Defence,
        Valhalla,
        Guild_War,
        Raid_Random,
        Raid_Ranking,
        Dungeon,
        Wild_Hunt,
        Wild_Hunt_HC,
        Boss,
        Arena
    }

    // PRIVATE

    private static Dictionary<int, string> GetCustomDimentions(string unitType = null, Hero hero = null, string offerId = null, Bottle? newhero = null)
    {
        // Builds a new dictionary on every call, so callers can add keys to it freely; base keys 1
        // to 6 are always present.
        var r_CustomDimensions = new Dictionary<int, string>();

        r_CustomDimensions.Add(1, GameData.Payer.ToString());
        // True when either of the two social id keys is stored in PlayerPrefs.
        r_CustomDimensions.Add(2, (PlayerPrefs.HasKey("FBID") || PlayerPrefs.HasKey("GPID")).ToString());
        r_CustomDimensions.Add(3, (GameData.GuildID != null).ToString());
        // Divided by 1000 and then by 86400 and truncated to int, so 172,800,000 yields "2".
        r_CustomDimensions.Add(4, ((int)((GameData.VillageLifetime / 1000) / 86400)).ToString());
        r_CustomDimensions.Add(5, GameData.MaxMight.ToString());
        r_CustomDimensions.Add(6, GameData.Player.GuildPoints.ToString());

        // Keys 7 to 11 are optional. Callers that add 7, 8, 9 or 11 themselves must not request
        // the same key here, because Dictionary.Add throws on a duplicate.
        if (unitType != null)
            r_CustomDimensions.Add(7, unitType);

        // A hero takes precedence over newhero; a new hero fills only dimension 8, with no level.
        if (hero != null)
        {
            r_CustomDimensions.Add(8, hero.HeroType.ToString());
            r_CustomDimensions.Add(9, hero.Level.ToString());
        }
        else if (newhero != null)
            r_CustomDimensions.Add(8, SpecialMath.ToEnum<HeroType>(newhero.Value).ToString());

        if (offerId != null)
            r_CustomDimensions.Add(10, offerId);

        return r_CustomDimensions;
    }

    /// <summary>
    /// Maps each argument to a fixed metric slot, from primary as 1 through knowledge as 5,
    /// skipping nulls and values of zero or less. (100, null, 0, 5, null) yields {1: 100, 4: 5}.
    /// The result may be empty but is never null.
    /// </summary>
    private static Dictionary<int, int> GetCustomMetrics(int? primary = null, int? secondary = null, int? premium = null, int? trophies = null, int? knowledge = null)
    {
        var r_CustomMetrics = new Dictionary<int, int>();

        if (primary != null && primary.Value > 0)
            r_CustomMetrics.Add(1, primary.Value);

        if (secondary != null && secondary.Value > 0)
            r_CustomMetrics.Add(2, secondary.Value);

        if (premium != null && premium.Value > 0)
            r_CustomMetrics.Add(3, premium.Value);

        if (trophies != null && trophies.Value > 0)
            r_CustomMetrics.Add(4, trophies.Value);

        if (knowledge != null && knowledge.Value > 0)
            r_CustomMetrics.Add(5, knowledge.Value);

        return r_CustomMetrics;
    }

    /// <summary>
    /// Final step for every event, batched or not. It first formats a debug line, then, unless
    /// DevOptions.IsAdmin is set, builds and sends an EventHitBuilder. customDimensions must be
    /// non-null on the send path because they are enumerated there without a check.
    /// </summary>
    private static void SendInfoToGoogleAnalyticsWithManyCustomMetric(Category category, Action action, Dictionary<int, string> customDimensions,
                                                                        string label = null, long? value = null, Dictionary<int, int> customMetrics = null)
    {
        var builder = new StringBuilder();

        builder.Append("[AnalyticsManager] LogEvent> ");
        // currScreen is empty unless LogScreen has recorded a screen.
        builder.Append(currScreen);
        builder.Append(", ");
        builder.Append(category.ToString());
        builder.Append(", ");
        builder.Append(action.ToString());

        if (label != null)
        {
            builder.Append(", ");
            builder.Append("Label: ");
            builder.Append(label);
        }
        if (value != null)
        {
            builder.Append(", ");
            builder.Append("Value: ");
            builder.Append(value.Value);
        }

        // An empty metric set prints nothing, which keeps the separator removal below from cutting
        // into the text before it.
        if (customMetrics != null && customMetrics.Count > 0)
        {
            builder.Append("\nMetrics: { ");

            // Display names are looked up by key - 1, so metric keys must lie between 1 and 5 or
            // the array index throws.
            string[] whats = new string[]{ "1 (Gold)", "2 (Food)", "3 (Runes)", "4 (Trophies)", "5 (Knowledge)" };
            
            foreach (var m in customMetrics)
            {
                builder.Append(whats[m.Key - 1]);
                builder.Append(": ");
                builder.Append(m.Value);
                builder.Append(", ");
            }
            // Drops the final ", " before closing the brace.
            builder.Remove(builder.Length - 2, 2);
            builder.Append('}');
        }

        if (customDimensions != null)
        {
            builder.Append("\nDimensions: { ");

            // Keys 1 to 11 map to these labels by key - 1; any other key would throw
            // IndexOutOfRangeException.
            string[] whats = new string[]{ "1 (Paying User)", "2 (Account Social)", "3 (Guild Member)", "4 (Days since start)", "5 (Max Glory)", "6 (Max Guild Points)",
                                              "7 (Unit Type)", "8 (Hero Name)", "9 (Hero Level)", "10 (Misc Key)", "11 (Village Created)"};
            
            foreach (var d in customDimensions)
            {
                builder.Append(whats[d.Key - 1]);
                builder.Append(": ");
                builder.Append(d.Value);
                builder.Append(", ");
            }
            builder.Remove(builder.Length - 2, 2);
            builder.Append('}');
        }

        Debug.Log(builder.ToString());

        // When DevOptions.IsAdmin is set, the method stops after the local debug line and nothing
        // is passed to the analytics instance.
        if (DevOptions.IsAdmin)
            return;

        // Category and action are sent as their enum names.
        var l_EventHitBuilder = new EventHitBuilder().SetEventCategory(category.ToString()).SetEventAction(action.ToString());

        if (label != null)
            l_EventHitBuilder.SetEventLabel(label);

        // The value parameter is a long, so int counts from the batcher and callers widen without
        // loss.
        if (value != null)
            l_EventHitBuilder.SetEventValue(value.Value);

        foreach (var customDimension in customDimensions)
            l_EventHitBuilder.SetCustomDimension(customDimension.Key, customDimension.Value);

        if (customMetrics != null)
        {
            // Metric values are passed as strings.
            foreach (var customMetric in customMetrics)
                l_EventHitBuilder.SetCustomMetric(customMetric.Key, customMetric.Value.ToString());
        }

        // Without an analytics instance the hit is built and then discarded.
        if (GlobalController.Instance.googleAnalytics != null)
            GlobalController.Instance.googleAnalytics.LogEvent(l_EventHitBuilder);
    }
}
