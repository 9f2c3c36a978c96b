/*
 * Switches the button between opening the "Log" element on click, with a 0.9 press shrink and a
 * click sound, and doing nothing.
 */
using UnityEngine;

public class ServerSyncButtonScript : ButtonScript
{
    public void EnableLogButton()
    {
        OnClickMethod = delegate()
        {
            ElementManager.Get<LogScript>("Log").Show();
        };
        onPressResize = 0.9f;
        ClickSoundEnabled = true;
    }

    public void DisableLogButton()
    {
        OnClickMethod = null;
        onPressResize = 1f;
        ClickSoundEnabled = false;
    }
}
