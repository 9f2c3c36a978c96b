/*
 * Operates a button that pops in or out depending on whether any available special offer has a
 * LastSeenDate. Refresh runs once per second and on click, and only records that the visibility
 * changed. The scale animation plays later, once window loading has finished and no window is
 * open. A click opens the offers shop only while the button is meant to be shown.
 */
using System.Linq;
using UnityEngine;

internal class OffersButton : ButtonScript
{
    private bool show;
    private Vector3 finalScale;
    /// <summary>
    /// Set when the desired visibility changes. It is cleared only after the matching animation has
    /// been started.
    /// </summary>
    private bool refresh = false;

    public override void Start()
    {
        OnClickMethod = () =>
        {
            // The click re-checks the offers, so a stale button does not open the shop.
            Refresh();
            if (!show) return;
            WindowManager.OpenWindow(WindowType.OFFERS_SHOP, true);
        };
        // The designed scale is remembered as the target, and the button starts collapsed to zero.
        finalScale = gameObject.transform.localScale;
        gameObject.transform.localScale = new Vector3(0, 0, finalScale.z);
    }

    private void Update()
    {
        if (CoreScript.NewSecondStarted)
        {
            Refresh();
        }
        if (refresh && WindowManager.IsLoadingFinished && WindowManager.CurrentWindow == WindowType.NONE)
        {
            refresh = false;
            if (show) Show();
            else Hide();
        }
    }

    public void Refresh()
    {
        var avalaibleOffers = SpecialOffersManager.GetAvailableSpecialOffers(true);
        bool found = avalaibleOffers.Any(q => q.LastSeenDate.HasValue);
        // Only a change marks refresh, so the animation is not restarted every second.
        if (found != show)
        {
            show = found;
            refresh = true;
        }
        }

    void Show()
    {
        GameObject go = gameObject;
        Vector3 local = finalScale;
        // With a final scale of 1, the button grows from 0 to 1.2 over 0.4 s and settles to 1 over
        // 0.1 s. It then shakes in rotation with a 12.5 amplitude over 1.5 s. Each tween is
        // chained after the previous one.
        Vector3 addedScale = new Vector3(local.x*1.2f, local.y*1.2f, local.z);
        Vector3 zeroScale = new Vector3(0, 0, local.z);
        go.transform.localScale= zeroScale;
        ulong newEaseInstID = EasingManager.Add(new EasingManager.EasingDelegate(SpecialMath.EasingQuadOut), go,
            EasingManager.EasingTargetVector3.SCALE, zeroScale, addedScale, 0.4f);
        newEaseInstID = EasingManager.AddAfter(newEaseInstID, new EasingManager.EasingDelegate(SpecialMath.EasingLerp), go,
            EasingManager.EasingTargetVector3.SCALE, addedScale, local, 0.1f);
        newEaseInstID = EasingManager.AddAfter(newEaseInstID, new EasingManager.EasingDelegate(SpecialMath.EasingShakeDescending), go,
            EasingManager.EasingTargetVector3.ROTATION, StaticDefinition.Vector3Zero, new Vector3(0, 0, 12.5f), 1.5f);
    }

    void Hide()
    {
        GameObject go = gameObject;
        Vector3 zeroScale = new Vector3(0, 0, finalScale.z);
        Vector3 addedScale = new Vector3(finalScale.x * 1.2f, finalScale.y * 1.2f, finalScale.z);
        Vector3 local = finalScale;
        // The reverse of Show: the button grows from the final scale to 1.2 over 0.1 s, then
        // shrinks to zero over 0.4 s.
        go.transform.localScale= local;
        ulong newEaseInstID = EasingManager.Add(new EasingManager.EasingDelegate(SpecialMath.EasingLerp), go,
            EasingManager.EasingTargetVector3.SCALE, local, addedScale, 0.1f);
        newEaseInstID = EasingManager.AddAfter(newEaseInstID, new EasingManager.EasingDelegate(SpecialMath.EasingQuadOut), go,
            EasingManager.EasingTargetVector3.SCALE, addedScale, zeroScale, 0.4f);
        }
}
