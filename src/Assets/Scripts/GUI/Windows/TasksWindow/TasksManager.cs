/*
 * Keeps the player's general tasks keyed by slot and daily tasks keyed by ID in one static
 * instance, which CreateInstance must create before any other member is used. Server data enters
 * through LoadTask and LoadDailyTask, and progress counted before any task arrived can be
 * remembered and replayed then. Progress calls change a task's counters, move it between ACTIVE
 * and DONE and mark it unsynced, and Synchronize sends all unsynced counters in one TaskSync
 * event. Update asks for the first roll once the village is ready and counts down slot timers.
 * Collect, Skip, SkipCD and Abandon turn the player's actions into server events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameSparks.Core;
using UnityEngine;

/// <summary>
/// The player's tasks: the general ones in their slots and the daily ones, as the server sends them
/// (GS_Events.LoadTasks), their progress, completion, collection, skip and abandon.
/// A task comes as: "Slot" (general tasks only), "ID", "State", "Category", "Might" (to unlock the slot),
/// "Skip" (premium, -1 when it can't be skipped), "Abandon", "T" and "MaxT" (the slot's timer, ms),
/// "P" and "G" (progress and goal of each counter), "R" (what it requires), "Params" (the values its text shows)
/// and "Rewards".
/// </summary>
public class TasksManager
{
    /// <summary>
    /// Values are the numbers in the "ID" field; NONE is used when a task has no ID and matches
    /// nothing in FindTasks.
    /// </summary>
    public enum TaskID
    {
        NONE = 0,
        TASK1 = 1,
        TASK2 = 2,
        TASK3 = 3,
        TASK4 = 4,
        TASK5 = 5,
        TASK6 = 6,
        TASK7 = 7,
        TASK8 = 8,
        TASK9 = 9,
        TASK10 = 10,
        TASK11 = 11,
        TASK12 = 12,
        TASK13 = 13,
        TASK14 = 14,
        TASK15 = 15,
        TASK16 = 16,
        TASK17 = 17,
        TASK18 = 18,
        TASK19 = 19,
        TASK20 = 20,
        TASK21 = 21,
        TASK22 = 22,
        TASK23 = 23,
        TASK24 = 24,
        TASK25 = 25,
        TASK26 = 26,
        TASK27 = 27,
        TASK28 = 28,
        TASK29 = 29,
        TASK30 = 30,
        TASK31 = 31,
        TASK32 = 32,
        TASK33 = 33,
        TASK34 = 34,
        TASK35 = 35,
        TASK36 = 36,
        TASK37 = 37,
        TASK38 = 38,
        TASK39 = 39,
        TASK40 = 40,
        TASK41 = 41,
        TASK42 = 42,
        TASK43 = 43,
        TASK44 = 44,
        TASK45 = 45,
        TASK46 = 46,
        TASK47 = 47,
        TASK48 = 48,
        TASK49 = 49,
        TASK50 = 50,
        TASK51 = 51,
        TASK52 = 52,
        TASK53 = 53,
        TASK54 = 54,
        TASK55 = 55,
        TASK56 = 56,
        TASK57 = 57,
        TASK58 = 58,
        TASK59 = 59,
        TASK60 = 60,
        TASK61 = 61,
        TASK62 = 62,
        TASK63 = 63,
        TASK64 = 64,
        TASK65 = 65,
        TASK66 = 66,
        TASK67 = 67,
        TASK68 = 68,
        TASK69 = 69,
        TASK70 = 70,
        TASK71 = 71,
        TASK72 = 72,
        TASK73 = 73,
        TASK74 = 74,
        TASK75 = 75,
        TASK76 = 76,
        TASK77 = 77,
        TASK78 = 78,
        TASK79 = 79,
        TASK80 = 80,
        TASK81 = 81,
        TASK82 = 82,
        TASK83 = 83,
        TASK84 = 84,
        TASK85 = 85,
        TASK86 = 86,
        TASK87 = 87,
        TASK88 = 88,
        TASK89 = 89,
        TASK90 = 90,
        TASK91 = 91,
        TASK92 = 92,
        TASK93 = 93,
        TASK94 = 94,
        TASK95 = 95,
        TASK96 = 96,
        TASK97 = 97,
        TASK98 = 98,
        TASK99 = 99,
        TASK100 = 100,
        TASK101 = 101,
        TASK102 = 102,
        TASK103 = 103,
        TASK104 = 104,
        TASK105 = 105,
        TASK106 = 106,
        TASK107 = 107,
        TASK108 = 108,
        TASK109 = 109,
        TASK110 = 110,
        TASK111 = 111,
        TASK112 = 112,
        TASK113 = 113,
        TASK114 = 114,
        TASK115 = 115,
        TASK116 = 116,
        TASK117 = 117,
        TASK118 = 118,
        TASK119 = 119,
        TASK120 = 120,
        TASK121 = 121,
        TASK122 = 122,
        TASK123 = 123,
        TASK124 = 124,
        TASK125 = 125,
        TASK126 = 126,
        TASK127 = 127,
        TASK128 = 128,
        TASK129 = 129,
        TASK130 = 130,
        TASK131 = 131,
        TASK132 = 132,
        TASK133 = 133,
        TASK134 = 134,
        TASK135 = 135,
        TASK136 = 136,
        TASK137 = 137,
        TASK138 = 138
    }

    /// <summary>
    /// Only ACTIVE tasks take progress, DONE tasks take only decreases, and only TIMER slots count
    /// down in Update.
    /// </summary>
    public enum TaskState
    {
        LOCKED,
        ACTIVE,
        DONE,
        TIMER
    }

    public enum TaskCategory
    {
        CATEGORY0 = 0,
        CATEGORY1 = 1,
        CATEGORY2 = 2,
        CATEGORY3 = 3
    }

    public abstract class AbstractTask
    {
        public TaskID taskID;
        public TaskState status;
        /// <summary>
        /// While set, Collect returns at once; Load and Clear reset it.
        /// </summary>
        public bool collecting;
        public RewardsUtil.Rewards Rewards = new RewardsUtil.Rewards();
        public string[] parameters = new string[0];
        public string[] required = new string[0];

        /// <summary>
        /// Parallel to goal: progress[i] counts toward goal[i], and Load resizes progress to goal's
        /// length to keep that true.
        /// </summary>
        internal int[] progress = new int[0];
        internal int[] goal = new int[0];
        /// <summary>
        /// Set by non-local progress changes; Synchronize sends the task's counters and clears it.
        /// </summary>
        internal bool unsynced;
        /// <summary>
        /// Handlers gathered by ChangeProgress and run by Collect once the rewards are given.
        /// </summary>
        internal RewardHandler onReward;

        public abstract bool isDaily { get; }

        /// <summary>
        /// Each counter must reach its goal, and a task with no goals is never complete. Example:
        /// goal {5,3} with progress {5,2} is not complete; with {6,3} it is.
        /// </summary>
        internal bool IsCompleted
        {
            get
            {
                for (int i = 0; i < goal.Length; i++)
                {
                    if (progress[i] < goal[i])
                    {
                        return false;
                    }
                }
                return goal.Length > 0;
            }
        }

        internal virtual void Load(IDictionary<string, object> data)
        {
            // A missing or null ID gives NONE, so such a task takes no progress.
            taskID = data.ContainsKey("ID") && data["ID"] != null ? SpecialMath.ToEnum<TaskID>(data["ID"]) : TaskID.NONE;
            status = SpecialMath.ToEnum<TaskState>(data["State"]);
            Rewards = RewardsUtil.ParseGS(data, "Rewards");
            parameters = data.ContainsKey("Params") ? SpecialMath.ToStringArray(data["Params"]) : new string[0];
            required = data.ContainsKey("R") ? SpecialMath.ToStringArray(data["R"]) : new string[0];
            goal = data.ContainsKey("G") ? SpecialMath.ToIntArray(data["G"]) : new int[0];
            progress = data.ContainsKey("P") ? SpecialMath.ToIntArray(data["P"]) : new int[0];
            // Example: G [10,4] with P [3] gives progress [3,0]; extra P entries are dropped.
            Array.Resize(ref progress, goal.Length);
            // Reloading resets the local flags, so counters not yet synchronized are replaced by
            // the server's.
            collecting = false;
            unsynced = false;
            onReward = null;
        }

        /// <summary>
        /// Keeps taskID, status and slot; with no goals left the task takes no progress and is
        /// never complete.
        /// </summary>
        internal void Clear()
        {
            Rewards = new RewardsUtil.Rewards();
            parameters = new string[0];
            required = new string[0];
            progress = new int[0];
            goal = new int[0];
            collecting = false;
            unsynced = false;
            onReward = null;
        }
    }

    public class Task : AbstractTask
    {
        public int slotID;
        public TaskCategory category;
        public int mightToUnlock;
        /// <summary>
        /// -1 means the task can't be skipped.
        /// </summary>
        public int skipCost = -1;
        public bool IsAbandonable;
        /// <summary>Time left of the slot's timer, ms</summary>
        public float Time;
        /// <summary>
        /// Full length of the timer, ms; defaults to Time when "MaxT" is missing.
        /// </summary>
        public float MaxTime;

        public override bool isDaily
        {
            get { return false; }
        }

        internal override void Load(IDictionary<string, object> data)
        {
            base.Load(data);
            // "Slot" is required here; a missing key throws.
            slotID = SpecialMath.ToInt(data["Slot"]);
            category = (TaskCategory)SpecialMath.ToIntExists(data, "Category", 0);
            mightToUnlock = SpecialMath.ToIntExists(data, "Might", 0);
            skipCost = SpecialMath.ToIntExists(data, "Skip", -1);
            IsAbandonable = SpecialMath.ToBoolExists(data, "Abandon", false);
            Time = SpecialMath.ToLongExists(data, "T", 0);
            MaxTime = SpecialMath.ToLongExists(data, "MaxT", (long)Time);
        }
    }

    public class DailyTask : AbstractTask
    {
        public override bool isDaily
        {
            get { return true; }
        }
    }

    // progress made before the tasks came, kept for them when it was given a second chance
    private class PendingProgress
    {
        public TaskID taskID;
        public int amount;
        public int index;
        /// <summary>
        /// True when the progress was not to be sent back, so the replay passes it as local.
        /// </summary>
        public bool local;
    }

    // the tasks whose arrows TasksWindowScript shows when its window closes
    private static readonly HashSet<TaskID> TutorialTasks = new HashSet<TaskID>()
    {
        TaskID.TASK24, TaskID.TASK32, TaskID.TASK69, TaskID.TASK71, TaskID.TASK74, TaskID.TASK75,
        TaskID.TASK76, TaskID.TASK77, TaskID.TASK78, TaskID.TASK79, TaskID.TASK80
    };

    /// <summary>
    /// Every static member reads this, so calling any of them before CreateInstance throws.
    /// </summary>
    private static TasksManager instance;

    /// <summary>
    /// Sorted, so GetTasks and FindTasks go through slots in ascending slot order.
    /// </summary>
    private SortedDictionary<int, Task> tasks = new SortedDictionary<int, Task>();
    /// <summary>
    /// One daily task per ID; loading the same ID again replaces it.
    /// </summary>
    private Dictionary<TaskID, DailyTask> dailyTasks = new Dictionary<TaskID, DailyTask>();
    private List<PendingProgress> pending = new List<PendingProgress>();
    /// <summary>
    /// Set by the first task of either kind to load; before that, progress with secondChance is
    /// remembered.
    /// </summary>
    private bool loaded;
    /// <summary>
    /// Keeps Update from asking for the roll more than once; TaskRoll sets it too.
    /// </summary>
    private bool rollRequested;

    public static TaskID LastSelectedTask { get; set; }

    public static bool LockDaily { get; set; }

    /// <summary>
    /// Set by SkipCD; while set, Update counts no timers down.
    /// </summary>
    public static bool LockTimerEvents { get; set; }

    public static int AbandonedTasksCounter { get; private set; }

    /// <summary>No task has come from the server yet</summary>
    public static bool NoTasks
    {
        get { return !instance.loaded; }
    }

    /// <summary>
    /// Later calls keep the existing instance and its tasks.
    /// </summary>
    public static void CreateInstance()
    {
        if (instance == null)
        {
            instance = new TasksManager();
        }
    }

    public static void Update()
    {
        if (!instance.loaded)
        {
            // the player's tasks are fetched once the village is there
            if (!instance.rollRequested && Main.gameplayType == GameplayType.Village && !Main.Loading && WindowManager.IsLoadingFinished)
            {
                instance.rollRequested = true;
                GS_Events.RequestEvent(GS_Events.TaskRoll);
            }
        }
        else
        {
            // Once tasks have loaded, remembered progress that OnTaskLoaded did not replay is
            // dropped at the next Update; Remember adds nothing after loading.
            instance.pending.Clear();
        }

        // Only the countdown is skipped; the roll request above still runs.
        if (LockTimerEvents)
        {
            return;
        }
        foreach (Task task in instance.tasks.Values)
        {
            if (task.status == TaskState.TIMER && task.Time > 0f)
            {
                // Scaled by 1000 to match Time, which is in ms.
                task.Time -= CoreScript.DynamicDelta * 1000f;
                if (task.Time <= 0f)
                {
                    // Clamped so the button refreshes once and TaskRoll sees the timer as run out.
                    // Example: 10 ms left and a 16 ms frame gives -6, stored as 0.
                    task.Time = 0f;
                    GameData.RefreshTasksButton();
                }
            }
        }
    }

    #region Loading
    public static void LoadTask(IDictionary<string, object> data)
    {
        // GetTask reuses the slot's object, so references held elsewhere see the new data.
        Task task = GetTask(SpecialMath.ToInt(data["Slot"]));
        task.Load(data);
        OnTaskLoaded(task);
    }

    public static void LoadDailyTask(IDictionary<string, object> data)
    {
        DailyTask task = new DailyTask();
        task.Load(data);
        instance.dailyTasks[task.taskID] = task;
        OnTaskLoaded(task);
    }

    private static void OnTaskLoaded(AbstractTask task)
    {
        instance.loaded = true;
        // ToList takes a copy so entries can be removed from pending inside the loop; replays run
        // without a reward handler.
        foreach (PendingProgress p in instance.pending.Where(p => p.taskID == task.taskID).ToList())
        {
            instance.pending.Remove(p);
            ChangeProgress(p.taskID, p.amount, p.index, p.local, null);
        }
    }

    public static void TaskRoll()
    {
        // Asks again only before loading or when a TIMER slot has run out.
        if (!instance.loaded || instance.tasks.Values.Any(t => t.status == TaskState.TIMER && t.Time <= 0f))
        {
            instance.rollRequested = true;
            GS_Events.RequestEvent(GS_Events.TaskRoll);
        }
    }

    public static void ClearTask(int slotID)
    {
        // A slot not yet known is created locked before being cleared.
        GetTask(slotID).Clear();
    }

    public static void ClearDailyTask(TaskID taskID)
    {
        instance.dailyTasks.Remove(taskID);
    }
    #endregion

    #region Queries
    /// <summary>The task in the given slot; a slot the server has not sent is locked</summary>
    public static Task GetTask(int slotID)
    {
        Task task;
        if (!instance.tasks.TryGetValue(slotID, out task))
        {
            // Unknown slots are added as locked tasks, so asking for a slot also creates it.
            task = new Task();
            task.slotID = slotID;
            task.status = TaskState.LOCKED;
            instance.tasks.Add(slotID, task);
        }
        return task;
    }

    public static IEnumerable<Task> GetTasks()
    {
        return instance.tasks.Values;
    }

    public static Dictionary<TaskID, DailyTask> GetDailyTasks()
    {
        return instance.dailyTasks;
    }

    public static AbstractTask GetTaskByID(TaskID taskID)
    {
        // General tasks come first in slot order, then the daily task.
        return FindTasks(taskID).FirstOrDefault();
    }

    public static bool ContainsTask(TaskID taskID)
    {
        return GetTaskByID(taskID) != null;
    }

    public static bool IsTutorialTask(TaskID taskID)
    {
        return TutorialTasks.Contains(taskID);
    }

    public static bool AnyGeneralCompleted()
    {
        return instance.tasks.Values.Any(t => t.status == TaskState.DONE);
    }

    public static bool AnyDailyCompleted()
    {
        return instance.dailyTasks.Values.Any(t => t.status == TaskState.DONE);
    }

    private static IEnumerable<AbstractTask> FindTasks(TaskID taskID)
    {
        // NONE matches nothing, so tasks without an ID never take progress.
        if (taskID == TaskID.NONE)
        {
            return Enumerable.Empty<AbstractTask>();
        }
        IEnumerable<AbstractTask> general = instance.tasks.Values.Where(t => t.taskID == taskID).Cast<AbstractTask>();
        // A general task and a daily task may share an ID; both are returned.
        return instance.dailyTasks.ContainsKey(taskID) ? general.Concat(new AbstractTask[] { instance.dailyTasks[taskID] }) : general;
    }
    #endregion

    #region Progress
    /// <summary>
    /// Counts progress of an active task and marks it for Synchronize; synchronize sends it at once.
    /// With secondChance the progress made before the tasks came is kept for them.
    /// </summary>
    public static void IncreaseProgress(TaskID taskID, int amount = 1, int index = 0, bool synchronize = false, RewardHandler onReward = null, bool secondChance = false)
    {
        // Remember succeeds only before loading; afterwards progress applies at once.
        if (secondChance && Remember(taskID, amount, index, false))
        {
            return;
        }
        ChangeProgress(taskID, amount, index, false, onReward);
        if (synchronize)
        {
            Synchronize();
        }
    }

    /// <summary>As IncreaseProgress, when the task holds the given parameters (index, value)</summary>
    public static void IncreaseProgressIfContains(TaskID taskID, int amount = 1, int index = 0, bool synchronize = false, Dictionary<int, string> options = null, bool secondChance = false)
    {
        AbstractTask task = GetTaskByID(taskID);
        if (task == null)
        {
            if (secondChance)
            {
                Remember(taskID, amount, index, false);
            }
            return;
        }
        // Each option requires parameters[key] to equal its value; a key past the end fails.
        // Example: {0:"5"} counts only when parameters[0] is "5".
        if (options != null && options.Any(o => o.Key >= task.parameters.Length || task.parameters[o.Key] != o.Value))
        {
            return;
        }
        // Only the first task found is checked, but the progress goes to every task with that ID.
        IncreaseProgress(taskID, amount, index, synchronize);
    }

    /// <summary>Progress that the server has counted already: it is not sent back</summary>
    public static void IncreaseProgressLocalyIfContains(TaskID taskID, int amount = 1, int index = 0, RewardHandler onReward = null, bool secondChance = false)
    {
        // Local progress doesn't mark the task unsynced, so Synchronize won't send it.
        if (secondChance && Remember(taskID, amount, index, true))
        {
            return;
        }
        ChangeProgress(taskID, amount, index, true, onReward);
    }

    public static void DecreaseProgressLocalyIfContains(TaskID taskID, int amount = 1, int index = 0, RewardHandler onReward = null, bool secondChance = false)
    {
        // A negative amount can take a DONE task back to ACTIVE.
        IncreaseProgressLocalyIfContains(taskID, -amount, index, onReward, secondChance);
    }

    public static void ZeroProgressIfContains(TaskID taskID, int index = 0)
    {
        ZeroProgress(taskID, index, false);
    }

    public static void ZeroProgressLocalyIfContains(TaskID taskID, int index = 0)
    {
        ZeroProgress(taskID, index, true);
    }

    private static bool Remember(TaskID taskID, int amount, int index, bool local)
    {
        if (instance.loaded)
        {
            return false;
        }
        instance.pending.Add(new PendingProgress() { taskID = taskID, amount = amount, index = index, local = local });
        return true;
    }

    private static void ChangeProgress(TaskID taskID, int amount, int index, bool local, RewardHandler onReward)
    {
        foreach (AbstractTask task in FindTasks(taskID))
        {
            // A DONE task accepts only decreases, so it can be taken back below its goal but not
            // pushed further.
            bool counts = task.status == TaskState.ACTIVE || (task.status == TaskState.DONE && amount < 0);
            if (!counts || index < 0 || index >= task.progress.Length)
            {
                continue;
            }
            // Summed in long so nothing overflows, then kept in 0..int.MaxValue. Example: 3 plus
            // -5 gives 0; int.MaxValue-1 plus 5 gives int.MaxValue.
            task.progress[index] = (int)Math.Max(0L, Math.Min(int.MaxValue, (long)task.progress[index] + amount));
            // OR keeps an earlier non-local change marked even when this change is local.
            task.unsynced |= !local;
            if (onReward != null)
            {
                task.onReward += onReward;
            }
            // Example: goal {3}, progress 2, amount 1 gives 3 and DONE; a later -1 gives 2 and
            // ACTIVE again.
            SetState(task, task.IsCompleted ? TaskState.DONE : TaskState.ACTIVE);
        }
    }

    private static void ZeroProgress(TaskID taskID, int index, bool local)
    {
        foreach (AbstractTask task in FindTasks(taskID))
        {
            // Only ACTIVE tasks are zeroed, and their state is not checked again.
            if (task.status == TaskState.ACTIVE && index >= 0 && index < task.progress.Length)
            {
                task.progress[index] = 0;
                task.unsynced |= !local;
            }
        }
    }

    private static void SetState(AbstractTask task, TaskState state)
    {
        // Same-state calls do nothing, so completion is logged once per move to DONE.
        if (task.status == state)
        {
            return;
        }
        task.status = state;
        if (state == TaskState.DONE)
        {
            AnalyticsManager.LogTaskCompleted(task);
        }
        GameData.RefreshTasksButton();
    }

    /// <summary>Sends the progress counted here since the last time</summary>
    public static void Synchronize()
    {
        Dictionary<string, object> general = new Dictionary<string, object>();
        foreach (Task task in instance.tasks.Values.Where(t => t.unsynced))
        {
            // General counters are keyed by slot number as text, daily ones by the enum name, such
            // as "TASK12".
            general[task.slotID.ToString()] = task.progress.Cast<object>().ToList();
            task.unsynced = false;
        }
        Dictionary<string, object> daily = new Dictionary<string, object>();
        foreach (DailyTask task in instance.dailyTasks.Values.Where(t => t.unsynced))
        {
            daily[task.taskID.ToString()] = task.progress.Cast<object>().ToList();
            task.unsynced = false;
        }
        // Nothing is sent when no task changed.
        if (general.Count > 0 || daily.Count > 0)
        {
            GS_Events.RequestEvent(GS_Events.TaskSync, new GSData(general), new GSData(daily));
        }
    }

    public static void CheckSocialTask()
    {
        // Either login counts; the Google+ check runs only when its controller exists.
        bool connected = FacebookControlCore.IsLoggedIn()
            || (GooglePlusController.Instance != null && GooglePlusController.Instance.IsLoggedIn());
        if (connected)
        {
            // secondChance keeps the progress for tasks that have not arrived yet.
            IncreaseProgressIfContains(TaskID.TASK65, 1, 0, false, null, true);
            IncreaseProgressIfContains(TaskID.TASK129, 1, 0, false, null, true);
            Synchronize();
        }
    }
    #endregion

    #region Player's actions
    public static void Collect(AbstractTask task, TaskItemScript item)
    {
        if (task.collecting)
        {
            return;
        }
        bool given = RewardsUtil.Collect(task.Rewards, WindowType.TASKS, () =>
        {
            item.OnCollect();
            AnalyticsManager.LogTaskCollect(task);
            if (task.isDaily)
            {
                GS_Events.RequestEvent(GS_Events.TaskDailyComplete, task.taskID);
            }
            else
            {
                GS_Events.RequestEvent(GS_Events.TaskComplete, ((Task)task).slotID);
            }
        });
        // The gathered handlers run only when RewardsUtil.Collect reports the rewards given.
        if (given && task.onReward != null)
        {
            task.onReward();
        }
    }

    public static void Skip(Task task)
    {
        // When the premium can't be spent, a buy dialog opens and reopens the tasks window
        // afterwards.
        if (!GameData.SpendPremium(task.skipCost))
        {
            DialogWindow.UsePremiumBuyDialog(task.skipCost, () => WindowManager.OpenWindow(WindowType.TASKS, true));
            return;
        }
        AnalyticsManager.LogTaskSkip(task);
        GS_Events.RequestEvent(GS_Events.TaskSkip, task.slotID, GlobalLock.Create());
    }

    /// <summary>Ends the slot's timer for premium</summary>
    public static void SkipCD(Task task)
    {
        // The price comes from the timer's remaining seconds.
        int premium = GameData.TimeExchange(task.Time / 1000f);
        if (!GameData.SpendPremium(premium))
        {
            DialogWindow.UsePremiumBuyDialog(premium, () => WindowManager.OpenWindow(WindowType.TASKS, true));
            return;
        }
        // Freezes local countdown after paying, so Update doesn't change the slot while the
        // request is out.
        LockTimerEvents = true;
        AnalyticsManager.LogTaskSkipCD(task);
        GS_Events.RequestEvent(GS_Events.TaskSkipCD, task.slotID, GlobalLock.Create(), GameData.Premium);
    }

    public static void Abandon(Task task)
    {
        // Counted before the request, whatever its result.
        AbandonedTasksCounter++;
        GS_Events.RequestEvent(GS_Events.TaskAbandon, task.slotID, GlobalLock.Create());
    }
    #endregion

    #region Texts and tutorial
    public static string TranslateDesc(AbstractTask task)
    {
        // The key is the task's enum name plus ".Description", as in "TASK12.Description".
        return ReplaceDataInTranslation(Translate.Multiline(task.taskID + ".Description"), task);
    }

    /// <summary>Puts the task's parameters, in order, in place of the %% of its text</summary>
    public static string ReplaceDataInTranslation(string text, AbstractTask task)
    {
        foreach (string parameter in task.parameters)
        {
            // Example: "Win %% battles in %%" with parameters ["3","Arena"] gives "Win 3 battles
            // in Arena"; extra parameters are ignored and extra %% stay.
            int at = text.IndexOf("%%", StringComparison.Ordinal);
            if (at < 0)
            {
                break;
            }
            text = text.Substring(0, at) + parameter + text.Substring(at + 2);
        }
        return text;
    }

    /// <summary>Points at the tasks button while a tutorial task waits to be done or collected</summary>
    public static void CheckForTutorialArrow(TaskID taskID)
    {
        // Waiting when the given ID is a tutorial task or any slot holds an ACTIVE or DONE
        // tutorial task.
        bool waiting = IsTutorialTask(taskID)
            || instance.tasks.Values.Any(t => IsTutorialTask(t.taskID) && (t.status == TaskState.ACTIVE || t.status == TaskState.DONE));
        if (waiting && Main.gameplayType == GameplayType.Village)
        {
            ShowTutorialArrowOnTaskButton();
        }
    }

    public static void ShowTutorialArrowOnTaskButton()
    {
        CustomAssets.CustomComponents.Buttons.TasksButtonScript button = UnityEngine.Object.FindObjectOfType<CustomAssets.CustomComponents.Buttons.TasksButtonScript>();
        // Without a tasks button in the scene no arrow is shown.
        if (button != null)
        {
            ArrowManager.ShowArrow(button.gameObject, ArrowManager.ParentType.NONE, 0.65f, -0.4f, -135, 1.25f, -0.5f, ReferenceDictionary.MATERIAL_KEY.DEFAULT, ViewType.Normal);
        }
    }
    #endregion
}
