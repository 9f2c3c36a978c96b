/*
 * Shows how many entries a limit has left and the time until the next one regenerates, and answers
 * whether enough entries remain for one run or for several. Show stores the limit key that the
 * parameterless AllowEntry reads, and Hide clears it. Both set the active state of the panel and
 * the speed panel through RefreshVisibility. Update redraws both labels from LimitManager every
 * frame.
 */
using UnityEngine;

public class EntryLimiterScript : MonoBehaviour {

    public CatlikeCoding.TextBox.TextBox countLabel;
    public CatlikeCoding.TextBox.TextBox timerLabel;
    public GameObject speedPanel;   

    bool wantedVisibility = false;
    bool speedPanelVisibility = false;

    string limitKey;    

    /// <summary>
    /// Under an hour the result is minutes and seconds, otherwise hours and minutes. For 125.5,
    /// seconds is 5, minutes is 120 / 60 = 2 and hours is 0, giving "02m 05s". For 3725 the result
    /// is "01h 02m".
    /// </summary>
    public static string FormattedTimer(float timer)
    {        
        int seconds = (int)(timer % 60);
        int minutes = (int)((timer - seconds) % 3600) / 60;
        int hours = (int)((timer - minutes - seconds) / 3600);

        if (hours > 0)
            return hours.ToString("00") + 'h' + ' ' + minutes.ToString("00") + 'm';

        return minutes.ToString("00") + 'm' + ' ' + seconds.ToString("00") + 's';
    }
        
    public void Show(string limitKey, bool showSpeedPanel = true)
    {               
        this.limitKey = limitKey;
        wantedVisibility = true;
        speedPanelVisibility = showSpeedPanel;        
        RefreshVisibility();
    }

    public void Hide()
    {
        limitKey = null;
        wantedVisibility = false;
        speedPanelVisibility = false;
        RefreshVisibility();
    }

    public void RefreshVisibility()
    {
        gameObject.SetActive(wantedVisibility);
        speedPanel.gameObject.SetActive(speedPanelVisibility);
    }

    public bool AllowEntry()
    {        
        return LimitManager.GetEntries() >= LimitManager.entryCost[limitKey];         
    }

    public bool AllowEntry(string specificKey, int tax = 0)
    {        
        return LimitManager.GetEntries() >= LimitManager.entryCost[specificKey] + tax;
    }

    public bool AllowEntryMulti(string specificKey, int entryTimes, int tax = 0)
    {
        return LimitManager.GetEntries() >= (LimitManager.entryCost[specificKey] + tax) * entryTimes;
    }

    /// <summary>
    /// Divides the current entries by the per-run cost plus tax and truncates: 7 entries at cost 3
    /// with tax 1 gives 1.75, so 1. Any quotient under 1, including zero entries, still returns 1.
    /// </summary>
    public int GetMaxBlitzNumber(string specificKey, int tax)
    {
        float max = (float)LimitManager.GetEntries() / (LimitManager.entryCost[specificKey] + tax);
        
        if (max >= 1.0f)
            return (int)max;

        return 1;//limit blitz to minimal 1 entry
    }

    void Awake()
    {        
        RefreshVisibility();
    }

    void Update()
    {
        countLabel.SetText(LimitManager.GetEntries() + "/" + LimitManager.GetMaxEntries());
        countLabel.RenderText();        

        // At or above the maximum, the timer label is hidden instead of updated.
        if (LimitManager.GetEntries() < LimitManager.GetMaxEntries())
        {
            timerLabel.SetText(FormattedTimer(LimitManager.GetRegenTimeLeft()) + "</>");
            timerLabel.RenderText();

            timerLabel.gameObject.SetActive(true);
        }
        else
        {
            timerLabel.gameObject.SetActive(false);
        }
    }
}
