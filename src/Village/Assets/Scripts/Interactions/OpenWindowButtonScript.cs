/*
 * Parses windowType once at Start and opens that window when clicked.
 */
using UnityEngine;

public class OpenWindowButtonScript : ButtonScript
{
    public string windowType;

    private WindowType wType;

    override public void Start()
    {
        wType = windowType.ToEnum<WindowType>();

        OnClickMethod = delegate
        {
            WindowManager.OpenWindow(wType, true);
        };
    }
}
