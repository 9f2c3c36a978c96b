using System;
using UnityEngine;

/// <summary>
/// The clock in the corner of the screen, with the frame rate when DrawFPS is on (DevOptions: "Toggle FPS").
/// </summary>
public class ClockScript : MonoBehaviour
{
    public static bool DrawFPS = false;

    private void OnGUI()
    {
        string text = DateTime.Now.ToString("HH:mm:ss");
        if (DrawFPS)
        {
            text += "  FPS: " + LORLEZAProfiling.FPS_Current.ToString("0") + " (" + LORLEZAProfiling.FPS_Median.ToString("0") + ")";
        }
        GUI.Label(new Rect(Screen.width - 200, 0, 200, 20), text);
    }
}
