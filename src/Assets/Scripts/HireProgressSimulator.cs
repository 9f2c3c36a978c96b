/*
 * Simulates the recruitment queue of a Barracks frame by frame. The unit at the head counts down
 * its recruit time and joins only if its slots fit within the parent's Capacity. A unit whose time
 * runs out without room stays at the head with timeOverride set, and is retried each frame until
 * capacity frees up, for example through MarkDeadUnit. Callers seed the state with
 * SetUsedCapacity, SetUnitsQuantity and optionally LoadFirstTime, add units with QueueUnit, and
 * call Update every frame. The parent's simLockPos and recruitHold can freeze progress.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Simula la corutina para el tiempo de recluta de tropas dentro de los Barracks
/// </summary>
public class HireProgressSimulator
{
    Barracks parent;

    /// <summary>
    /// These are the slots currently taken in the barracks, compared against parent.Capacity.
    /// </summary>
    int usedCapacity;
    List<Barracks.UnitInQueue> queue;
    float currentTimeLeft;
    float totalTimeLeft;

    public Barracks.UnitInQueue recruitHold;
    bool timeOverride;  // Avanzar lo del contador y esperar espacio
    public Dictionary<Unit.UnitType, int> unitsQuantity;

    public HireProgressSimulator(Barracks parent)
    {
        this.parent = parent;
        queue = new List<Barracks.UnitInQueue>();
        currentTimeLeft = totalTimeLeft = 0;
        recruitHold = null;
    }

    public List<Barracks.UnitInQueue> Queue { get { return queue; } }

    /// <summary>
    /// True when the queue is no longer than parent.simLockPos, which stops Update.
    /// </summary>
    bool removeLock
    {
        get
        {
            return 0 >= (queue.Count - parent.simLockPos);
        }
    }

    /// <summary>
    /// pos counts from the end of the queue, so a pos equal to the count removes the head, and a
    /// larger pos does nothing. Removing the head sets simLockPos to pos, which locks the
    /// simulator. For example, with 3 queued units, pos 3 removes the head, sets simLockPos to 3
    /// and leaves 2 units.
    /// </summary>
    public void RemoveFromQueue(int pos)
    {
        int invPos = queue.Count - pos;

        if (invPos >= 0)
        {
            timeOverride = false;
            queue.RemoveAt(invPos);

            if (invPos == 0)
            {
                parent.simLockPos = pos;

                if (queue.Count > 0)
                    LoadTime(queue[0]);
                else
                    currentTimeLeft = totalTimeLeft = 0;
            }
        }
    }

    public float CurrentTimeLeft
    {
        get
        {
            return currentTimeLeft;
        }
    }

    /// <summary>
    /// x sums the head's remaining time and the base times of the following units, up to and
    /// including the first unit that overflows capacity; y stops at the last unit that fits. For
    /// example, with capacity 10 and 6 used, a head of 2 slots with 5 s left fits, so y is 5. A
    /// next unit of 3 slots taking 8 s reaches 11, so x becomes 13 and the result is (13, 5).
    /// </summary>
    public Vector2 GetTotalTimeLeft()
    {
        float allTime = 0f, goodTime = 0f;
        int simCapacity = usedCapacity;

        if (currentTimeLeft > 0 && queue.Count > 0)
        {
            allTime += currentTimeLeft;
            simCapacity += queue[0].unitConfig.Slots;

            if (simCapacity <= parent.Capacity)
            {
                goodTime = allTime;

                for (int i = 1; i < queue.Count; i++)
                {
                    UnitConfig unitConfig = queue[i].unitConfig;
                    simCapacity += unitConfig.Slots;
                    allTime += unitConfig.RecruitTimeBase;

                    if (simCapacity > parent.Capacity)
                        break;
                    else
                        goodTime = allTime;
                }
            }
        }

        return new Vector2(allTime, goodTime);
    }

    public void SetUnitsQuantity(List<Unit> myUnits)
    {
        unitsQuantity = new Dictionary<Unit.UnitType, int>();

        // The keys are every unit type except None and HERO, each starting at zero.
        foreach (Unit.UnitType type in System.Enum.GetValues(typeof(Unit.UnitType)))
            if (type != Unit.UnitType.None && type != Unit.UnitType.HERO)
                unitsQuantity.Add(type, 0);

        foreach (var unit in myUnits)
            unitsQuantity[unit.Type]++;
    }

    public void IncreaseUnitQuantity(Unit.UnitType type)
    {
        unitsQuantity[type]++;
    }

    public void LoadFirstTime(long firstTime)
    {
        // Converts milliseconds to seconds, so 2500 becomes 2.5; totalTimeLeft is left as it was.
        this.currentTimeLeft = firstTime / 1000F;
    }

    public void SetUsedCapacity(int usedCapacity)
    {
        this.usedCapacity = usedCapacity;
    }

    public int UsedSlots { get { return usedCapacity; } }

    public bool IsLocked { get { return (queue.Count > 0 && queue[0].Equals(recruitHold)) || removeLock || queue.Count == 0; } }

    public void Update()
    {
        if (IsLocked)
            return;

        // With timeOverride set, the timer keeps going below zero, so the capacity check repeats
        // every frame until the head fits.
        if ((currentTimeLeft > 0) || timeOverride)
        {
            currentTimeLeft -= CoreScript.DynamicDelta;

            if (currentTimeLeft <= 0)
            {
                int slots = queue[0].unitConfig.Slots;

                if ((usedCapacity + slots) <= parent.Capacity)
                {
                    timeOverride = false;
                    usedCapacity += slots;
                    unitsQuantity[queue[0].unitConfig.UnitType]++;

                    queue.RemoveAt(0);

                    if (queue.Count > 0)
                        LoadTime(queue[0]);
                    else
                        currentTimeLeft = totalTimeLeft = 0;
                }
                else
                {
                    timeOverride = true;
                    currentTimeLeft = 0;
                }
            }
        }
    }

    public bool CanUsePremiumSkip()
    {
        if(queue.Count > 0)
        {
            int slots = queue[0].unitConfig.Slots;
            return usedCapacity + slots <= parent.Capacity;
        }
        return false;
    }

    void LoadTime(Barracks.UnitInQueue uiq)
    {
        currentTimeLeft = totalTimeLeft = uiq.unitConfig.RecruitTimeBase;
    }

    public void QueueUnit(Barracks.UnitInQueue uiq)
    {
        // The timer is loaded only for the first unit in an empty queue, so appending units never
        // resets the head's countdown.
        if (queue.Count == 0)
            LoadTime(uiq);

        queue.Add(uiq);
    }

    public void ClearQueue()
    {
        queue.Clear();
        currentTimeLeft = totalTimeLeft = 0;
        timeOverride = false;
    }

    public int GetQueueSize()
    {
        return queue.Count;
    }

    /// <summary>
    /// Returns the fraction of the head's time that is done; for example, 3 s left of 12 gives
    /// 0.75. A total of 0 returns 0.
    /// </summary>
    public float GetCurrentPercent()
    {
        if (queue.Count > 0)
        {
            if (0 == totalTimeLeft)
                return 0;

            return 1f - Mathf.Clamp01(currentTimeLeft / totalTimeLeft);
        }

        return 0;
    }

    /// <summary>
    /// Frees the dead unit's slots, which can let a waiting head complete on the next Update.
    /// </summary>
    public void MarkDeadUnit(int slots)
    {
        usedCapacity -= slots;
    }
}
