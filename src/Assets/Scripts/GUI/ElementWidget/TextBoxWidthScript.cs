/*
 * Shrinks TextBox text so its rendered width fits within MaxWidth, measured in world terms. Start
 * or the first set call records the box's starting text scale. Every later set call goes back to
 * that scale, renders, measures the renderer for the current style and, if the text is too wide,
 * scales it down by the overflow ratio and renders again.
 */
using UnityEngine;
using CatlikeCoding.TextBox;

public class TextBoxWidthScript : MonoBehaviour
{
    public TextBox TextBox;
    public float MaxWidth;
    [HideInInspector]
    [SerializeField]
    public string style;
    protected bool started;
    private float initialScale;

    /// <summary>
    /// MaxWidth but after accounting for all parent scales.
    /// </summary>
    public float ScaledWidth
    {
        // Multiplies the x scale of this object and every parent. For example, MaxWidth 2 with its
        // own scale 0.5 and a parent scale of 3 gives 3.
        get
        {
            Transform obj = transform;
            float scale = 1;

            do
            {
                scale *= obj.localScale.x;
                obj = obj.parent;
            } while (obj != null);

            return scale * MaxWidth;
        }
    }

    private void Start()
    {
        StartOnce();
    }

    /// <summary>
    /// Guarded so the starting scale is recorded only once, before the first resize changes it.
    /// </summary>
    protected virtual void StartOnce()
    {
        if (started == true)
            return;
        started = true;

        initialScale = TextBox.textScale;
        if (style == null) {
            style = "main";
        }
    }

    /// <summary>
    /// The number is formatted before display.
    /// </summary>
    public void SetText(int numberToFormat)
    {
        SetText(SpecialMath.FormatNumber(numberToFormat));
    }

    public virtual void SetTextStyle(string styleName, bool defaultText = false)
    {
        string stringToSet = TextBox.GetCurrentText();
        if (defaultText)
            stringToSet = TextBox.DefaultText;
        SetText("<" + styleName + ">" + stringToSet);
    }

    public virtual void SetText(string stringToSet)
    {
        StartOnce();
        // Resetting first means a short text grows back after a long one shrank it.
        TextBox.textScale = initialScale;
        TextBox.SetText(stringToSet);
        TextBox.RenderText();
        float currentWidth = SpecialMath.FindTextBoxRenderer(TextBox, style).bounds.size.x;
        float maxWidth = ScaledWidth;
        if (currentWidth > maxWidth)
        {
            // For example, a rendered width of 4 against a limit of 2 gives 0.5, which halves the
            // starting scale. Text that already fits keeps the starting scale.
            float newScale = maxWidth / currentWidth;
            TextBox.textScale = initialScale * newScale;
            TextBox.RenderText();
        }
    }

    /// <summary>
    /// The same as the one-argument SetText, but with the given style tag put in front.
    /// </summary>
    public virtual void SetText(string stringToSet, string styleName)
    {
        StartOnce();
        TextBox.textScale = initialScale;
        TextBox.SetText("<" + styleName + ">" + stringToSet);
        TextBox.RenderText();
        float currentWidth = SpecialMath.FindTextBoxRenderer(TextBox, style).bounds.size.x;
        float maxWidth = ScaledWidth;
        if (currentWidth > maxWidth)
        {
            float newScale = maxWidth / currentWidth;
            TextBox.textScale = initialScale * newScale;
            TextBox.RenderText();
        }
    }

    public string Text
    {
        get
        {
            return TextBox.GetCurrentText();
        }
        set
        {
            SetText(value);
        }
    }

    /// <summary>
    /// Runs only in the editor, outside play mode, to set defaults for a newly added component.
    /// </summary>
    private void Reset()
    {
        if (Application.isPlaying)
            return;

        TextBox = gameObject.GetComponent<TextBox>();
        if (TextBox != null)
            TextBox.width = 200f;

        MaxWidth = 2f;
        style = "main";
    }
}
