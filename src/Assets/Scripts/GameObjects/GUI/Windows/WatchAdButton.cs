/*
 * Drives the watch-ad button: a click scrolls the camera to the marketing oracle's last position
 * and switches to the ad window. Every frame, the label shows either the localized watch text or
 * the seconds left on AdManager's timer.
 */
using UnityEngine;
using SmartLocalization;

public class WatchAdButton : BuyStuffButton
{
    public TextBoxWidthScript timerLabel;
    public TextBoxWidthScript premiumLabel;
    
    public void ManualActivation()
    {
        premiumLabel.gameObject.SetActive(false);
        OnClickMethod = delegate
        {
            MarketingOracle oracle = ElementManager.Get<MarketingOracle>("MarketingOracle");
            DraggableCamera.ScrollCameraToPosition(oracle.GetLastPosition(), true);
            WindowManager.CloseWindow(false, true);
            WindowManager.OpenWindow(WindowType.AD, true);
        };
        ForceRightMaterials();
        return;
    }
    
    private void Update()
    {
        if (AdManager.CanWatchAd)
        {
            timerLabel.SetText("<clipX>" + Translate.Simple("Ad.Watch"));
        }
        else if (AdManager.Timer > 0f)
        {
            // Rounds the remaining time up, e.g. 12.3 seconds shows as 13, so the label reads zero
            // only once watching is allowed.
            timerLabel.SetText("<clipX>" + SpecialMath.Format(Mathf.CeilToInt(AdManager.Timer)));
        }
        else
        {
            timerLabel.SetText("<clipX>" + Translate.Simple("AdLottery.Unavailable"));
        }
    }
}
