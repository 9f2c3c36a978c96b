/*
 * Keeps one shared ad state: a countdown until the next ad may be watched, a reward still waiting
 * to be shown, and the lock item that shields the screen while an ad loads. CreateOnce must run
 * before any other static member, since each of them reads the single instance. Load restores the
 * timer and pending reward, and Update counts the timer down each frame. DisplayAd shows a pending
 * reward in the ad window if there is one; otherwise it raises the shield and asks FyberScript for
 * an ad.
 */
using UnityEngine;
using SmartLocalization;
using System.Collections.Generic;

public class AdManager
{
    private static AdManager instance;
    
    /// <summary>
    /// Starts at float.MaxValue, so CanWatchAd stays false until Load or DevResetTimer sets a real
    /// value.
    /// </summary>
    private float adTimer = float.MaxValue;
    
    private LockItem li = null;
    
    private IDictionary<string, object> pendingReward = null;
    
    private AdManager() {//constructor
    }
    
    public static bool CanWatchAd
    {
        get
        {
            return AdManager.Timer <= 0f;
        }
    }
    
    public static bool IsAdAvailable
    {
        get
        {
            return FyberScript.Instance.AdsAvailable;
        }
    }
    
    public static float Timer
    {
        get
        {
            return AdManager.instance.adTimer;
        }
    }
    
    public static bool GotPendingReward
    {
        get
        {
            return AdManager.instance.pendingReward != null;
        }
    }
    
    public static void CreateOnce()  //to call for create new instance of AdManager
    {
        if(AdManager.instance == null)
        {
            AdManager.instance = new AdManager();
        }
    }
    
    public static void DevResetTimer()
    {
        AdManager.instance.adTimer = 0f;
    }
    
    /// <summary>
    /// A null time keeps the current timer, but the reward is always replaced, so passing null
    /// clears a pending reward.
    /// </summary>
    public static void Load(float? time, IDictionary<string, object> reward)
    {
        if(time != null)
        {
            AdManager.instance.adTimer = (float)time;
        }
        AdManager.instance.pendingReward = reward;
    }
    
    public static void Update()
    {   
        // The timer drops by CoreScript.DynamicDelta and is clamped at zero, so Timer is never
        // negative after an update.
        AdManager.instance.adTimer -= CoreScript.DynamicDelta;
        
        if(AdManager.instance.adTimer < 0f)
        {
            AdManager.instance.adTimer = 0f;
        }
    }
    
    public static void DisplayAd()
    {
        // A pending reward takes priority, so no new ad is requested while one is still unshown.
        if(!AdManager.TryCollectReward())
        {
            AdManager.ShowShield(true);
            FyberScript.Instance.ShowAds();
        }
    }
    
    public static bool TryCollectReward()
    {
        if(AdManager.instance.pendingReward != null)
        {
            AdWindow window = ElementManager.Get<AdWindow>("WindowType." + WindowType.AD);
            window.json = AdManager.instance.pendingReward;
            window.revealItr = 0;
            // The ad window is opened only if it is not already current, so a repeated call just
            // refreshes its contents.
            if(WindowManager.CurrentWindow != WindowType.AD)
            {
                WindowManager.OpenWindow(WindowType.AD, true);
            }
            return true;
        }
        return false;
    }
    
    public static void ShowShield(bool value)
    {
        if(value)
        {
            // A previous lock that is still held is defused (no minimal time, no callback) so it
            // cannot show the failure dialog after being replaced.
            if(instance.li != null && instance.li.IsLocked())
            {
                instance.li.minimalTime = 0f;
                instance.li.uponRelease = null;
            }
            
            instance.li = GlobalLock.Create();
            
            instance.li.Release();
            instance.li.minimalTime = 120f;
            // The ad-failed dialog is attached as the release callback of the new lock.
            instance.li.uponRelease = () =>
            {
                DialogWindow.AddMessage(Translate.Simple("Dialog.ErrorTitle"), Translate.Simple("Dialog.AdFailed"), null);
            };
            instance.li.text = Translate.Simple("OneMoment");
        }
        else if(instance.li != null)
        {
            instance.li.minimalTime = 0f;
            instance.li.uponRelease = null;
            instance.li = null;
        }
    }
}
