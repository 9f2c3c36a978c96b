/*
 * Runs callbacks after a delay, advanced by AutoUpdater. Create must run first, because Add,
 * FinishNow and Cancel all use the single static instance. Add returns an increasing id, and
 * FinishNow and Cancel look up the entry by that id.
 */
using System.Collections.Generic;

using UnityEngine;

public class DelayDelegate : IAutoUpdatable {
    private class DelayData {
        public SimpleDelegate simpleDelegate;
        public float timeLeft;
        public ulong uniqueID;
        public bool cancel;
    }

    static DelayDelegate instance;
    List<DelayData> allDelayData;
    ulong interator;

    private DelayDelegate() {
        allDelayData = new List<DelayData>();
        AutoUpdater.Register(this);
    }

    public static void Create() {
        instance = new DelayDelegate();
    }
    public void AutoUpdate() {
        // Walking backwards lets RemoveAt drop fired entries without skipping any. Entries that a
        // callback adds land past i and wait for the next pass.
        for (int i = allDelayData.Count - 1; i >= 0; i--) {
            allDelayData[i].timeLeft -= Time.deltaTime;
            if (allDelayData[i].timeLeft <= 0) {
                if (allDelayData[i].simpleDelegate != null && allDelayData[i].cancel == false) {
                    allDelayData[i].simpleDelegate();
                }
                allDelayData.RemoveAt(i);
            }
        }
    }

    public static ulong Add(float delay, SimpleDelegate action) {
        ulong uniqueID = ++instance.interator;
        instance.allDelayData.Add(new DelayData() { timeLeft = delay, simpleDelegate = action, uniqueID = uniqueID });
        return uniqueID;
    }

    /// <summary>
    /// Zeroing the time makes the callback fire on the next AutoUpdate, not immediately.
    /// </summary>
    public static void FinishNow(ulong uniqueID) {
        foreach (DelayData d in instance.allDelayData) {
            if (d.uniqueID == uniqueID) {
                d.timeLeft = 0;
                break;
            }
        }
    }
    /// <summary>
    /// A cancelled entry is still removed when its time runs out, but its callback is skipped.
    /// </summary>
    public static void Cancel(ulong uniqueID) {
        foreach (DelayData d in instance.allDelayData) {
            if (d.uniqueID == uniqueID) {
                d.cancel = true;
                break;
            }
        }
    }
}
