using UnityEngine;
using CatlikeCoding.TextBox;

/// <summary>
/// The game's version label ("GameVersion"): the full version (key alias, version and code), or the short one
/// while part of the interface is hidden (MagicalScript).
/// </summary>
public class VersionScript : MonoBehaviour
{
    public TextBox textbox;

    private void Start()
    {
        ChangeView(!MagicalScript.HidePartOfInterface);
    }

    public void ChangeView(bool fullView)
    {
        VersionInfo version = VersionInfo.Load();
        textbox.SetTextWithRender(fullView ? version.ToString() : version.ToSimplifiedString());
    }
}
