/*
 * Shows the entry count against the maximum every frame, plus a regeneration countdown.
 */
using UnityEngine;
using CatlikeCoding.TextBox;

class EntryLimiterPrefabScript : MonoBehaviour
{
    public TextBox countLabel;
    public TextBox timerLabel;

    void Update()
    {
        countLabel.SetText("<clipX>" + LimitManager.GetEntries() + "/" + LimitManager.GetMaxEntries());
        countLabel.RenderText();
        // The timer appears only while below the maximum, for example at 2/3 but not at 3/3, where
        // it is hidden.
        if (LimitManager.GetEntries() < LimitManager.GetMaxEntries())
        {
            timerLabel.SetText("<clipX>" + EntryLimiterScript.FormattedTimer(LimitManager.GetRegenTimeLeft()) + "</>");
            timerLabel.RenderText();
            timerLabel.gameObject.SetActive(true);
        }
        else
        {
            timerLabel.gameObject.SetActive(false);
        }
    }
}
