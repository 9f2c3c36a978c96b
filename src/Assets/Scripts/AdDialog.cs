/*
 * Drives the ad reward window. Start wires the buttons and places the two ball graphics at the
 * watch button's position, Show and Close animate the window in and out, and Update switches
 * between the active and greyed states as AdManager's availability changes. The watch button
 * either collects a pending reward or starts an ad behind a global input lock.
 */
using System;
using UnityEngine;
using CatlikeCoding.TextBox;

public class AdDialog : MonoBehaviour
{
    public TextBox title, timer;
    public ButtonScript closeButton, watchAdButon;

    /// <summary>
    /// Records which ball is showing, so Update toggles objects and the button only when the state
    /// changes, not on every frame.
    /// </summary>
    private bool isDesatured = false;
    private GameObject stoneBall, crystalBall;

    void Start ()
    {
	    closeButton.OnClickMethod = Close;
	    watchAdButon.OnClickMethod = delegate()
	    {
	        if (AdManager.GotPendingReward)
	        {
	            Close();
                AdManager.TryCollectReward();
	        }
	        else if(AdManager.CanWatchAd)
	        {
	            // The lock is invisible and is released only after DisplayAd runs, so input stays
	            // blocked through the 0.25 s delay.
	            LockItem li = GlobalLock.Create();
	            li.shieldColor = new Color(0, 0, 0, 0);
	            li.minimalTime = 0;
	            li.showSnake = false;
	            Close();
                DelayDelegate.Add(0.25f, delegate()
                {
                    AdManager.DisplayAd();
                    li.Release();
                });
	        }
	    };

        title.SetText(Translate.Simple("AdLottery.Title"));
        title.RenderText();
        timer.SetText(String.Empty);
        timer.RenderText();

        crystalBall = (GameObject)Instantiate(Resources.Load<GameObject>("GUI/Prefabs/CrystalBall"));
        crystalBall.transform.parent = gameObject.transform;
        crystalBall.transform.localPosition = watchAdButon.transform.localPosition;

        stoneBall = (GameObject)Instantiate(Resources.Load<GameObject>("GUI/Prefabs/StoneBall"));
        stoneBall.transform.parent = gameObject.transform;
        stoneBall.transform.localPosition = watchAdButon.transform.localPosition;
        stoneBall.SetActive(false);
	}

    public void Show()
    {
        WindowManager.CancelEasing(gameObject);
        WindowManager.ApplyEasingOpen(gameObject);
        gameObject.SetActive(true);

        int niter;
        if (AdManager.Timer > 0)
        {
            niter = 3;
        }
        else
        {
            niter = AdManager.RewardIter;
        }

        niter = Mathf.Min(niter, AdManager.RewardHistoryCount);
    }

    private void Close()
    {
        WindowManager.CancelEasing(gameObject);
        ulong id = WindowManager.ApplyEasingClose(gameObject);
        // Deactivation waits for the close easing to finish; CancelEasing first stops any easing
        // that is still running.
        EasingManager.AddAfter(id, gameObject, delegate()
        {
            gameObject.SetActive(false);
        });
    }
	
	void Update ()
    {
        if (AdManager.CanWatchAd || AdManager.GotPendingReward)
        {
            if (isDesatured)
            {
                crystalBall.SetActive(true);
                stoneBall.SetActive(false);
                isDesatured = false;
                // Re-enabling clears the countdown text that was set while the button was greyed.
                watchAdButon.Enable(Color.white);
                timer.SetText(String.Empty);
                timer.RenderText();
            }
        }
        else
        {
            if (!isDesatured)
            {
                crystalBall.SetActive(false);
                stoneBall.SetActive(true);
                isDesatured = true;
                watchAdButon.Disable(Color.white);
            }
            
            // Rounds the remaining time up, so 12.3 shows as 13 and a positive timer never reads
            // 0.
            if (AdManager.Timer > 0)
                timer.SetText(SpecialMath.Format(Mathf.CeilToInt(AdManager.Timer)));
            else
                timer.SetText(Translate.Simple("AdLottery.Unavailable"));

            timer.RenderText();
        }
    }
}
