using System.Collections.Generic;
using GameSparks.Core;
using UnityEngine;

/// <summary>
/// The player's entries (energy) that bosses, arena, wild hunt, defense and dungeons cost, as the server's "Limits" tell:
/// "Entries", "Max", "Regen" (ms for one entry to come back), "Next" (server time of the next one, ms),
/// "Cost" (entries each mode costs, by key) and "Tasks" (the tasks that count the entries spent).
/// Entries come back with time, up to the maximum; each time some do, the server's count is asked for (RELOAD_LIMIT).
/// </summary>
public class LimitManager
{
    public static Dictionary<string, int> entryCost = new Dictionary<string, int>();

    private static int entries;
    private static int maxEntries;
    private static float regenTime;
    // when (Time.realtimeSinceStartup) the next entry comes back
    private static float nextEntryAt;
    private static List<TasksManager.TaskID> limitTasks = new List<TasksManager.TaskID>();

    public static void Load(GSData limits, long serverTime)
    {
        IDictionary<string, object> data = limits.BaseData;
        entries = SpecialMath.ToIntExists(data, "Entries", entries);
        maxEntries = SpecialMath.ToIntExists(data, "Max", maxEntries);
        long regen = SpecialMath.ToLongExists(data, "Regen", 0);
        regenTime = regen / 1000f;
        nextEntryAt = Time.realtimeSinceStartup + Mathf.Max(0f, (SpecialMath.ToLongExists(data, "Next", serverTime + regen) - serverTime) / 1000f);

        if (data.ContainsKey("Cost"))
        {
            foreach (KeyValuePair<string, object> cost in SpecialMath.CastToDictionary(data["Cost"]))
            {
                entryCost[cost.Key] = SpecialMath.ToInt(cost.Value);
            }
        }
        if (data.ContainsKey("Tasks"))
        {
            limitTasks.Clear();
            foreach (string task in SpecialMath.ToStringArray(data["Tasks"]))
            {
                limitTasks.Add(SpecialMath.ToEnum<TasksManager.TaskID>(task));
            }
        }
    }

    public static int GetEntries()
    {
        Regenerate();
        return entries;
    }

    public static int GetMaxEntries()
    {
        return maxEntries;
    }

    /// <summary>Seconds until the next entry comes back</summary>
    public static float GetRegenTimeLeft()
    {
        Regenerate();
        return Mathf.Max(0f, nextEntryAt - Time.realtimeSinceStartup);
    }

    /// <summary>Spends entries here as the server does on entering a mode</summary>
    public static void UseEntries(int count)
    {
        Regenerate();
        if (entries >= maxEntries && entries - count < maxEntries)
        {
            nextEntryAt = Time.realtimeSinceStartup + regenTime;
        }
        entries = Mathf.Max(0, entries - count);
    }

    /// <summary>Counts the spent entries in the tasks that ask for them (the server has counted them already)</summary>
    public static void IncreaseLimitTasksProgress(int spent)
    {
        foreach (TasksManager.TaskID task in limitTasks)
        {
            TasksManager.IncreaseProgressLocalyIfContains(task, spent);
        }
    }

    /// <summary>The developer's unlimited entries</summary>
    public static void DevUnlimitLocal()
    {
        entries = int.MaxValue;
    }

    private static void Regenerate()
    {
        if (entries >= maxEntries || regenTime <= 0f)
        {
            return;
        }
        float now = Time.realtimeSinceStartup;
        if (nextEntryAt > now)
        {
            return;
        }
        while (entries < maxEntries && nextEntryAt <= now)
        {
            entries++;
            nextEntryAt += regenTime;
        }
        // the server's count is the one that holds
        GS_Events.RequestEvent(GS_Events.ReloadLimit);
    }
}
