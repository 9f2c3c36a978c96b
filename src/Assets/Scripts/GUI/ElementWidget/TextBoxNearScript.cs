/*
 * Shows text in a fixed-width box with "near" styles instead of the usual ones. Each set call pins
 * the box width to MaxWidth and caps its height, then rewrites the style tags and renders. Unlike
 * the base class, it does not measure the text and shrink its scale to fit.
 */
using System.Linq;
using UnityEngine;
using CatlikeCoding.TextBox;

public class TextBoxNearScript : TextBoxWidthScript
{
    /// <summary>
    /// Replaces the base start-up, so it only fills in a missing style.
    /// </summary>
    protected override void StartOnce()
    {
        if (started == true)
            return;


        if (style == null) {
            style = "main";
        }
    }

    public override void SetTextStyle(string styleName, bool defaultText = false)
    {
        // The current text keeps its old style tag. The new tag goes in front, and SetText then
        // swaps any known tags.
        string stringToSet = TextBox.GetCurrentText();
        if (defaultText)
            stringToSet = TextBox.DefaultText;
        SetText("<" + styleName + ">" + stringToSet);
    }

    public override void SetText(string stringToSet)
    {
        StartOnce();

        TextBox.width = MaxWidth; //In case it's changed in runtime
        TextBox.maxHeight = 100f; //Arbitrary y max
        SetTextWithSwappedStyle(stringToSet);
        TextBox.RenderText();
    }

    public override void SetText(string stringToSet, string styleName)
    {
        StartOnce();

        TextBox.width = MaxWidth; //In case it's changed in runtime
        TextBox.maxHeight = 100f; //Arbitrary y max
        SetTextWithSwappedStyle("<" + styleName + ">" + stringToSet);
        TextBox.RenderText();
    }

    /// <summary>
    /// Maps "main" to "near", "clipX" to "nearX" and "clipY" to "nearY". For example,
    /// "&lt;clipX&gt;5" becomes "&lt;nearX&gt;5", and "5" becomes "&lt;near&gt;5". Any other tag,
    /// such as "&lt;bold&gt;x", still gets "&lt;near&gt;" in front. Empty or null text clears the
    /// box.
    /// </summary>
    private void SetTextWithSwappedStyle(string text)
    {
        if (string.IsNullOrEmpty(text))
            TextBox.SetText(null);
        else
        {
            bool thereWasNoStyle = true;

            if (text.Contains("<main>"))
            {
                text = text.Replace("<main>", "<near>");
                thereWasNoStyle = false;
            }

            if (text.Contains("<clipX>"))
            {
                text = text.Replace("<clipX>", "<nearX>");
                thereWasNoStyle = false;
            }

            if (text.Contains("<clipY>"))
            {
                text = text.Replace("<clipY>", "<nearY>");
                thereWasNoStyle = false;
            }

            if (thereWasNoStyle)
                text = "<near>" + text;

            TextBox.SetText(text);
        }
    }

}
