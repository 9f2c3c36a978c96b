using System.Collections;
using UnityEngine;

/// <summary>
/// Takes the screenshot that goes with a bug report.
/// </summary>
public class ScreenManager : MonoBehaviour
{
    private Texture2D screen;

    public void ManualStart()
    {
        screen = new Texture2D(Screen.width, Screen.height, TextureFormat.RGBA32, false);
    }

    public void TakeScreen()
    {
        StartCoroutine(ReadScreen());
    }

    // the screen can be read once the frame is drawn
    private IEnumerator ReadScreen()
    {
        yield return new WaitForEndOfFrame();
        screen.ReadPixels(new Rect(0, 0, screen.width, screen.height), 0, 0);
        screen.Apply();
    }
}
