/*
 * Shows DefenseManager.WaveTimer as minutes and seconds in this object's TextBox, rendering only
 * on new-second frames; zero or negative shows 00:00.
 */
using UnityEngine;
using CatlikeCoding.TextBox;

public class DefenseTimerScript : MonoBehaviour
{

    private TextBox timer;

    private void Start()
    {
        timer = gameObject.GetComponent<TextBox>();
    }

    private void Update()
    {
        if(CoreScript.NewSecondStarted)
        {
            if (DefenseManager.WaveTimer > 0)
            {
                timer.SetText(FormatTime(((int)DefenseManager.WaveTimer)));
            }
            else
            {
                timer.SetText("00:00");
            }
            timer.RenderText();
        }
    }

    /// <summary>
    /// E.g. 125 gives 2 minutes and 5 seconds, shown as "02:05".
    /// </summary>
    private string FormatTime(float time)
    {
        float min = Mathf.Floor(time / 60);
        float sec = Mathf.Floor(time % 60);
        return min.ToString("00") + ":" + sec.ToString("00");
    }
}
