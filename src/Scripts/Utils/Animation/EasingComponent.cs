/*
 * Describes one step of an easing sequence. The serialized fields set its action, curve, delay,
 * duration, change, colour and disable flag. The rest are runtime state used while the step runs.
 * Clone and Equals use the configuration fields plus startColor only.
 */
using UnityEngine;
using System;

[System.Serializable]
public class ActionData
{
    public EasingComponent.Action action;
    public EasingComponent.Easing easing;
    public float delay;
    public float duration;
    public Vector3 change;
    public Color targetColor;
    public bool disable;

    /// <summary>
    /// Clone leaves these timers, requestInit, startValue and easingDelegate out, so a copy starts
    /// with them at their defaults.
    /// </summary>
    public float delayTimer;
    public float durationTimer;
    public bool requestInit;
    public Vector3 startValue;
    public Color startColor;
    public EasingComponent.EasingDelegate easingDelegate;

    public ActionData Clone()
    {
        return new ActionData()
        {
            action = this.action,
            easing = this.easing,
            delay = this.delay,
            duration = this.duration,
            change = new Vector3(change.x, change.y, change.z),
            disable = this.disable,
            targetColor = this.targetColor,
            startColor = this.startColor
        };
    }

    /// <summary>
    /// Uses exact float comparison for delay and duration.
    /// </summary>
    public bool Equals(ActionData that)
    {
        return this.action == that.action &&
                this.easing == that.easing &&
                this.delay == that.delay &&
                this.duration == that.duration &&
                this.change == that.change &&
                this.disable == that.disable &&
                this.targetColor == that.targetColor &&
                this.startColor == that.startColor;
    }

    public override string ToString()
    {
        // Shows start and end times with up to two decimals. For example, delay 0.5 and duration
        // 1.5 print "0.5s to 2s".
        return action.ToString() + " " + easing.ToString() + ": " + delay.ToString("0.##") + "s to " + (delay + duration).ToString("0.##") + "s";
    }
}
