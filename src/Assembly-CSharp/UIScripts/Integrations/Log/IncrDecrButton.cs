/*
 * Repeats the button's click while it is pressed over it. The first repeat comes after HoldDelay,
 * then one every ClickRate, at most once per frame.
 */
using UnityEngine;

public class IncrDecrButton : ButtonScript
{
    private bool isHeld = false;
    private float tick;
    public float ClickRate = 0.03f;
    public float HoldDelay = 0.35f;

    protected override void OnEnter()
    {
        if (isDown)
        {
            isHeld = true;
        }
    }

    protected override void OnExit()
    {
        isHeld = false;
    }

    protected override void OnDown()
    {
        if (isInside)
        {
            isHeld = true;
        }
    }

    protected override void OnUp()
    {
        isHeld = false;
    }

    private void Update()
    {
        if (isHeld)
        {
            tick -= Time.deltaTime;
            if (tick < 0)
            {
                OnClickMethod.Invoke();
                tick = ClickRate;
            }
        }
        else
        {
            // The timer is re-armed while released, so each new press waits the full HoldDelay
            // before its first repeat.
            tick = HoldDelay;
        }
    }
}
