/*
 * Drives a progress bar that counts down the current cyclic event, shows the event's name and
 * remaining time, and opens its ranking on click. On Start and on each new second, PreUpdate reads
 * the event and sets MaxValue and CurrentValue. Each setter that sees a change records a start
 * value and resets its ease clock. Update then advances both eases every frame and writes the
 * eased pair to Percent through SetValue. The in-progress eased values are kept, so a change made
 * mid-animation continues from what is on screen.
 */
using System;
using UnityEngine;
using CatlikeCoding.TextBox;

public class GlobalEventTimer : ProgressBarShaderScript, IOnScreenSnap
{
    private const float EASE_TIME = 1.0f;

    private int currentValue = -1;
    private int maxValue = -1;

    private bool easeCurr = false;
    private bool easeMax = false;

    private float timeCurr = 0.0f;
    private float timeMax = 0.0f;

    private int startCurr = -1;
    private int startMax = -1;

    private bool firstCurr = true;
    private bool firstMax = true;

    /// <summary>
    /// These hold the last eased value while an ease runs and are null otherwise. The setters use
    /// them as the new start value.
    /// </summary>
    private float? tmpCurr = null;
    private float? tmpMax = null;

    public TextBox currentTextBox;
    public TextBoxWidthScript currentEventName;

    public int MaxValue
    {
        set
        {
            if (maxValue != value)
            {
                easeMax = true;
                if (tmpMax != null)
                {
                    startMax = (int)tmpMax;
                }
                else
                {
                    startMax = maxValue;
                }
                // The first change starts its ease clock at the full EASE_TIME. Later changes
                // start it at 0.
                timeMax = firstMax ? EASE_TIME : 0.0f;
                firstMax = false;
                maxValue = value;
            }
        }
    }
    public int CurrentValue
    {
        set
        {
            if (currentValue != value)
            {
                easeCurr = true;
                if (tmpCurr != null)
                {
                    startCurr = (int)tmpCurr;
                }
                else
                {
                    startCurr = currentValue;
                }
                timeCurr = firstCurr ? EASE_TIME : 0.0f;
                firstCurr = false;
                currentValue = value;
            }
        }
    }

    public void OnScreenSnap()
    {
        Refresh();
    }

    private void Update()
    {
        PreUpdate();

        bool easing = false;

        float newValueCurr = (float)currentValue;
        float newValueMax = (float)maxValue;

        if (easeCurr)
        {
            easing = true;

            float difCurr = currentValue - startCurr;
            // Rising values, such as the longer countdown of a new event, ease with a bounce.
            // Falling ones ease smoothly.
            EasingManager.EasingDelegate easeFunctionCurr = difCurr > 0 ? SpecialMath.EasingBounceOut : SpecialMath.EasingQuadOut;

            if (SpecialMath.UpdateEasing(easeFunctionCurr, out newValueCurr, ref timeCurr, startCurr, difCurr, EASE_TIME))
            {
                easeCurr = false;
                tmpCurr = null;
            }
            else
            {
                tmpCurr = newValueCurr;
            }
        }

        if (easeMax)
        {
            easing = true;

            if (SpecialMath.UpdateEasing(SpecialMath.EasingQuadOut, out newValueMax, ref timeMax, startMax, maxValue - startMax, EASE_TIME))
            {
                easeMax = false;
                tmpMax = null;
            }
            else
            {
                tmpMax = newValueMax;
            }
        }

        // Percent is written only while at least one value is easing, including the frame on which
        // the ease finishes.
        if (easing)
        {
            SetValue((int)newValueCurr, (int)newValueMax);
        }
    }

    private void SetValue(int curr, int max)
    {
        // A zero maximum gives 0 rather than dividing by zero. For example, 300 of 1200 gives
        // 0.25.
        if (max == 0) { Percent = 0; }
        else { Percent = (float)curr / (float)max; }
    }

    private void Start()
    {
        transform.parent.gameObject.GetComponent<ScreenSnappingScript>().RegisterOnScreenSnap(this);
        GetComponent<ButtonScript>().OnClickMethod = OnClickSelf;
        // Forcing the read fills the bar at once instead of waiting for the next new second.
        PreUpdate(true);
    }

    private void OnClickSelf()
    {
        CyclicEventManager.CyclicData editable = CyclicEventManager.FindCurrentEvent();
        if (editable != null)
        {
            RankingWindow.Open(editable.Name, true, false);
        }
    }

    private void PreUpdate(bool forceUpdate = false)
    {
        if (forceUpdate || CoreScript.NewSecondStarted)
        {
            CyclicEventManager.CyclicData cyclic = CyclicEventManager.FindCurrentEvent();

            bool eventValid = false;
            DateTime? eventEnd = null;

            // eventValid stays false when there is no current event, so the cyclic fields below
            // are read only when an event exists.
            if (cyclic != null)
            {
                EventTimerScript.GetEndTime(RewardsWindow.EVENT_TYPE.CYCLIC_EVENTS, cyclic.Name, out eventValid, out eventEnd);
                currentEventName.SetText(Translate.Simple("Ranking.Event." + cyclic.Name.ToString()));
            }
            else
            {
                currentEventName.SetText(string.Empty);
            }

            if (eventValid)
            {
                // The End - Start span divided by 1000 is the maximum. The remaining whole
                // seconds, clamped to 0 after the end, are the current value. For example, a span
                // of 86,400,000 with 3600 seconds left gives 86400 and a Percent near 0.042.
                MaxValue = (int)((cyclic.End - cyclic.Start) / 1000l);
                int val = Mathf.Max(0, (int)(eventEnd.Value - DateTime.UtcNow).TotalSeconds);
                CurrentValue = val;
                currentTextBox.SetTextWithRender(SpecialMath.Format(val));
            }
            else
            {
                // An ended or missing event shows a full bar with the ended text.
                MaxValue = 1;
                CurrentValue = 1;
                currentTextBox.SetTextWithRender(Translate.Multiline("RewardsWindow.EventEnded"));
            }
        }
    }

    public void Show(bool show)
    {
        gameObject.SetActive(show);
        currentEventName.gameObject.SetActive(show);
    }
}
