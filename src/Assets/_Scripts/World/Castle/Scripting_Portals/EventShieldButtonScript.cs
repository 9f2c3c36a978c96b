/*
 * A ButtonScript with its click sound off, rescaled from the GUI camera's size at start and after
 * each detected resize.
 */
using UnityEngine;

public class EventShieldButtonScript : ButtonScript
{
    public override void Start()
    {
        Resize();
        ClickSoundEnabled = false;
    }

    private void Update()
    {
        if (CoreScript.IsResizeDetected)
            Resize();
    }

    public void Resize()
    {
        Vector3 tv = Element.GUICamera.GetWidthHeight;
        // Example: with a width of 10 and a height of 6, the scale becomes (1100, 600, 1).
        tv.x = (tv.x + 1f) * 100f;
        tv.y = tv.y * 100f;
        tv.z = 1f;
        gameObject.transform.localScale = tv;
    }
}
