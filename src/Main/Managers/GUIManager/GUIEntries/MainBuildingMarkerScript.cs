/*
 * Shows a marker that opens the influences window when clicked. On rare updates its scale follows
 * GeneratorMarkerScript.scale. ShowIcon and Hide only toggle the game object.
 */
using UnityEngine;

public class MainBuildingMarkerScript : MonoBehaviour
{
    public ButtonScript button;
    public Transform scalableObject;

    void Start()
    {
        button.OnClickMethod = () =>
        {
            WindowManager.OpenWindow(WindowType.INFLUENCES, true);
        };
    }

    public void ShowIcon()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    void Update()
    {
        if(CoreScript.DoRareUpdate)
        {
            scalableObject.localScale = GeneratorMarkerScript.scale;
        }
    }
}
