/*
 * Extends the hero-creating button in transform mode so that a tap calls onTransfer once, while
 * pressing and holding repeats it faster and faster. Init wires the down, up and click delegates,
 * Update runs the hold timer, and Release stops a hold and restores the scale. Init must run
 * before the first press, and onTransfer must be set before any transfer is triggered.
 */
using UnityEngine;
using CatlikeCoding.TextBox;

public class TransformCollectableButton : HeroCreatingButtonScript
{
    SimpleDelegate onUpMethod;
    public SimpleDelegate OnUpMethod
    {
        get { return onUpMethod; }
        set { onUpMethod = value; }
    }

    SimpleDelegate onDownMethod;
    public SimpleDelegate OnDownMethod
    {
        get { return onDownMethod; }
        set { onDownMethod = value; }
    }

    bool isHolding = false;
    bool firstHoldTick = false;
    float holdDelay;
    float holdDelayValue;

    public SimpleDelegate onTransfer;

    public void Init()
    {
        transformMode = true;

        OnDownMethod = () => //  HOLD BEGIN
        {
            // A hold starts only when there are stones, and the first repeat comes after 0.75
            // seconds.
            if (StonesCount > 0)
            {
                isHolding = true;
                holdDelay = 0.75f;
                holdDelayValue = 0.1f;
                firstHoldTick = false;
            }
        };

        OnUpMethod = () => //  HOLD END
        {
            isHolding = false;
        };

        OnClickMethod = () => //  CLICKED
        {
            // Once a hold has produced a tick, the click on release is ignored, so the hold does
            // not add an extra transfer.
            if (!firstHoldTick) //  Just a single click don't spawn new collectables nor create them!
            {
                onTransfer();
            }
        };
    }

    public void Update()
    {
        if (isHolding && !IsDisabled)
        {
            ForceScaledown();

            holdDelay -= Time.deltaTime;
            if (holdDelay < 0f)
            {
                // After the 0.75 s wait, the ticks come 0.1, 0.095, 0.09 s apart, and so on. After
                // 20 ticks the interval is clamped at 0, so the transfer then runs on every frame.
                holdDelay = holdDelayValue;
                holdDelayValue -= 0.005f;
                holdDelayValue = Mathf.Max(holdDelayValue, 0f);

                firstHoldTick = true;
                onTransfer();
            }
        }

        if (firstHoldTick)
        {
            SetClickAllowed = true;
        }
    }

    protected override void OnDown()
    {
        if (onDownMethod != null)
            onDownMethod();
    }

    protected override void OnUp()
    {
        if (onUpMethod != null)
            onUpMethod();
    }

    /// <summary>
    /// Ends a hold directly, without going through OnUp.
    /// </summary>
    public void Release()
    {
        isHolding = false;
        ForceScaleUp();
    }
}
