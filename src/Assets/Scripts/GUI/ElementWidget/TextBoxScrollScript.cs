/*
 * Scrolls a TextBox vertically inside a clipped area. A ScrollingManagerY holds the scroll value,
 * the limits and the force, and Update moves the text object by the current scroll. Setting text
 * re-renders it, measures its height against the shader area, resets the limits and jumps to the
 * top. Up and down indicators are shown or hidden as the scroll nears each limit, and clicking one
 * pushes the scroll. StartOnce lets the public methods run before Unity calls Start.
 */
using UnityEngine;
using CatlikeCoding.TextBox;

public class TextBoxScrollScript : MonoBehaviour
{
    public TextBox TextBox;
    public GameObject scrollArea;
    /// <summary>
    /// Extra scroll distance added past the text's end, applied only when the text overflows.
    /// </summary>
    public float bonusScrollOffset;
    /// <summary>
    /// Style name used to find the TextBox renderer whose bounds give the text height.
    /// </summary>
    public string style;
    private bool started;

    public ButtonScript topIndicator;
    public ButtonScript botIndicator;

    private ScrollingManagerY scrollManagerY;
    private Vector3 initialPosition;

    private SpriteRenderer topSpriteRenderer;
    private SpriteRenderer botSpriteRenderer;

    /// <summary>
    /// Scroll position as a fraction of the bottom limit, kept between RememberScrollPercent and
    /// RestoreScrollPercent.
    /// </summary>
    private float scrollPercent;

    private void Start()
    {
        StartOnce();
    }

    /// <summary>
    /// The guard makes setup run once, whether it comes from Start or from an earlier public call.
    /// </summary>
    private void StartOnce()
    {
        if (started == true)
            return;
        started = true;

        if (style == null)
            style = "main";

        scrollManagerY = new ScrollingManagerY(scrollArea, gameObject);
        // Base position that every scroll offset in Update is measured from.
        initialPosition = gameObject.transform.localPosition;

        RefreshScrollMaterial();

        if (topIndicator != null)
        {
            topIndicator.OnClickMethod = OnClickTopIndicator;
            topSpriteRenderer = topIndicator.GetComponent<SpriteRenderer>();
        }

        if (botIndicator != null)
        {
            botIndicator.OnClickMethod = OnClickBotIndicator;
            botSpriteRenderer = botIndicator.GetComponent<SpriteRenderer>();
        }
    }

    /// <summary>
    /// A zero bottom limit, meaning the text fits, stores 0 and avoids dividing by zero. Example:
    /// scroll 3 with limit 12 stores 0.25.
    /// </summary>
    public void RememberScrollPercent()
    {
        StartOnce();

        if (scrollManagerY.GetSoftScrollLimitBot == 0)
            scrollPercent = 0;
        else
            scrollPercent = scrollManagerY.Scroll / scrollManagerY.GetSoftScrollLimitBot;
    }

    /// <summary>
    /// Rescales to the current limit: with 0.25 stored and a new limit of 20, the scroll becomes 5.
    /// </summary>
    public void RestoreScrollPercent()
    {
        StartOnce();

        scrollManagerY.Scroll = scrollPercent * scrollManagerY.GetSoftScrollLimitBot;
    }

    public void SetText(int numberToFormat)
    {
        SetText(SpecialMath.FormatNumber(numberToFormat));
    }

    /// <summary>
    /// Prefixes a style tag to the current text, or to the TextBox default text when defaultText is
    /// true.
    /// </summary>
    public void SetTextStyle(string styleName, bool defaultText = false)
    {
        string stringToSet = TextBox.GetCurrentText();
        if (defaultText)
            stringToSet = TextBox.DefaultText;
        SetText("<" + styleName + ">" + stringToSet);
    }

    public void SetText(string stringToSet)
    {
        StartOnce();

        TextBox.SetText(stringToSet);
        TextBox.RenderText();
        RefreshScrollSize();
    }

    public void SetText(string stringToSet, string styleName)
    {
        StartOnce();

        TextBox.SetText("<" + styleName + ">" + stringToSet);
        TextBox.RenderText();
        RefreshScrollSize();
    }

    /// <summary>
    /// Example: text height 10 in a shader area 6 high gives a bottom limit of 4 plus
    /// bonusScrollOffset. Text 5 high gives 0, so it cannot scroll.
    /// </summary>
    private void RefreshScrollSize()
    {
        float textHeight = SpecialMath.FindTextBoxRenderer(TextBox, style).bounds.size.y;
        float maxScroll = textHeight - scrollManagerY.GetShaderAreaHeight;
        scrollManagerY.SetSoftScrollLimitTop = 0;
        scrollManagerY.SetSoftScrollLimitBot = maxScroll <= 0 ? 0 : maxScroll + bonusScrollOffset;
        scrollManagerY.Scroll = scrollManagerY.GetSoftScrollLimitTop;
        RefreshIndicators();
    }

    public void RefreshScrollMaterial()
    {
        StartOnce();

        scrollManagerY.UpdateShaderProperties(ReferenceDictionary.MATERIAL_KEY.TEXTBOX_CLIP_Y);
        scrollManagerY.UpdateShaderProperties(ReferenceDictionary.MATERIAL_KEY.TEXTBOX_SYMBOL_CLIP_Y);
        scrollManagerY.SetScrollToSoftLimitTop();
    }

    /// <summary>
    /// Relies on scrollManagerY having been created by StartOnce.
    /// </summary>
    public void ResetScroll()
    {
        scrollManagerY.SetScrollToSoftLimitTop();
        scrollManagerY.ResetForce();
    }

    /// <summary>
    /// Moves the object only when the scroll changed, then updates the indicators to match.
    /// </summary>
    private void Update()
    {
        if (scrollManagerY.IsScrollChanged == true)
        {
            gameObject.transform.localPosition = new Vector3(initialPosition.x, initialPosition.y + scrollManagerY.Scroll, initialPosition.z);
            RefreshIndicators();
        }
    }

    /// <summary>
    /// Each indicator shows only while at least 0.3 of scrolling remains toward its own limit, so
    /// neither shows at its end.
    /// </summary>
    private void RefreshIndicators()
    {
        if (topSpriteRenderer != null)
        {
            topSpriteRenderer.enabled = scrollManagerY.Scroll >= scrollManagerY.GetSoftScrollLimitTop + 0.3f;
        }

        if (botSpriteRenderer != null)
        {
            botSpriteRenderer.enabled = scrollManagerY.Scroll <= scrollManagerY.GetSoftScrollLimitBot - 0.3f;
        }
    }

    /// <summary>
    /// A negative force pushes the scroll toward the top limit; the bottom indicator pushes it the
    /// other way.
    /// </summary>
    private void OnClickTopIndicator()
    {
        scrollManagerY.SetForce(-20f);
    }

    private void OnClickBotIndicator()
    {
        scrollManagerY.SetForce(20f);
    }
}
