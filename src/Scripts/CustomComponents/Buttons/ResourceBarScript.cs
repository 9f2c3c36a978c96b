/*
 * Animates a progress bar and its number label toward new current and maximum values. Setting
 * CurrentValue or MaxValue records where the easing should start and resets that value's timer.
 * Each frame, Update advances whichever easings are running and passes the interpolated pair to
 * SetValue, which sets Percent and the text. In Start the script registers with the parent's
 * ScreenSnappingScript, so OnScreenSnap later calls the inherited Refresh.
 */
using UnityEngine;

public class ResourceBarScript : ProgressBarShaderScript, IOnScreenSnap
{
    public CatlikeCoding.TextBox.TextBox currentTextBox;

    private int currentValue = -1;

    public int CurrentValue
    {
        set
        {
            if (currentValue != value)
            {
                easeCurr = true;

                // If an easing is still running, tmpCurr holds the value shown last frame, so a
                // new target continues from there instead of jumping back to the previous target.
                if (tmpCurr != null)
                    startCurr = (int)tmpCurr;
                else
                    startCurr = currentValue;

                // The first assignment starts the timer at the full EASE_TIME instead of 0, so the
                // bar does not ramp up from the initial -1.
                timeCurr = firstCurr ? EASE_TIME : 0f;
                firstCurr = false;
                currentValue = value;
            }
        }
    }

    private int maxValue = -1;

    public int MaxValue
    {
        set
        {
            if (maxValue != value)
            {
                easeMax = true;

                if (tmpMax != null)
                    startMax = (int)tmpMax;
                else
                    startMax = maxValue;

                timeMax = firstMax ? EASE_TIME : 0f;
                firstMax = false;
                maxValue = value;
            }
        }
    }

    private const float EASE_TIME = 1f;
    private bool easeCurr, easeMax;
    private float timeCurr, timeMax;
    private int startCurr, startMax;
    private bool firstCurr = true, firstMax = true;
    /// <summary>
    /// Last interpolated values while an easing runs; they are null when no easing is in progress,
    /// and the setters read them to pick a start point.
    /// </summary>
    private float? tmpCurr, tmpMax;

    private void Start()
    {
        // The parent object must carry a ScreenSnappingScript, or GetComponent returns null and
        // this call throws.
        transform.parent.gameObject.GetComponent<ScreenSnappingScript>().RegisterOnScreenSnap(this);
    }

    public void OnScreenSnap()
    {
        Refresh();
    }

    private void Update()
    {
        bool easing = false;

        float valCurr = currentValue, valMax = maxValue;

        if (easeCurr)
        {
            easing = true;

            int diff = currentValue - startCurr;
            // Increases use a bounce-out curve, while decreases use quad-out. For example, start
            // 100 and target 150 give diff 50, so the bar bounces.
            EasingManager.EasingDelegate ease = diff > 0 ? new EasingManager.EasingDelegate(SpecialMath.EasingBounceOut) : new EasingManager.EasingDelegate(SpecialMath.EasingQuadOut);

            // A true result ends the easing, which clears the flag and the in-flight value.
            // Otherwise the current value is kept so a retarget can start from it.
            if (SpecialMath.UpdateEasing(ease, out valCurr, ref timeCurr, startCurr, diff, EASE_TIME))
            {
                easeCurr = false;
                tmpCurr = null;
            }
            else
                tmpCurr = valCurr;
        }

        if (easeMax)
        {
            easing = true;

            if (SpecialMath.UpdateEasing(SpecialMath.EasingQuadOut, out valMax, ref timeMax, startMax, maxValue - startMax, EASE_TIME))
            {
                easeMax = false;
                tmpMax = null;
            }
            else
                tmpMax = valMax;
        }

        // SetValue runs only while at least one easing is active. The value that is not easing
        // uses its stored target, so an idle bar is never redrawn here.
        if (easing)
            SetValue((int)valCurr, (int)valMax);
    }

    private void SetValue(int curr, int max)
    {
        // A max of 0 gives an empty bar instead of a division by zero. Otherwise, for example,
        // curr 30 and max 120 give Percent 0.25.
        if (max == 0)
            Percent = 0;
        else
            Percent = (float)curr / max;

        currentTextBox.SetText(SpecialMath.FormatNumber(curr));
        currentTextBox.RenderText();
    }
}
