/*
 * Sizes a nine-slice speech bubble around its TextBox's rendered text. Start measures the nine
 * background sprites once. Setting Text renders the text, then moves the edge and corner pieces
 * outward and stretches the edges and centre to fit. GetSize returns the last computed size.
 */
using CatlikeCoding.TextBox;
using UnityEngine;

public class DynamicBubble : MonoBehaviour
{
    public TextBox textBox;
    public SpriteRenderer bgTopLeft;
    public SpriteRenderer bgTopCenter;
    public SpriteRenderer bgTopRight;
    public SpriteRenderer bgCenterLeft;
    public SpriteRenderer bgCenterCenter;
    public SpriteRenderer bgCenterRight;
    public SpriteRenderer bgBotLeft;
    public SpriteRenderer bgBotCenter;
    public SpriteRenderer bgBotRight;
    public GameObject scalingRoot;

    /// <summary>
    /// Measured world-space sizes in a [row][column] grid, top to bottom and left to right.
    /// </summary>
    private Vector2[][] size;
    private float minWidth;
    private float minHeight;
    private float paddingX;
    private float paddingY;
    private Vector2 targetSize;
    private bool startedOnce;

    public string Text 
    {
        set
        {
            // Start is called here so the sizes exist even when Text is set before Unity runs
            // Start. The startedOnce flag keeps it from measuring twice.
            Start();
            textBox.SetText(value);
            textBox.RenderText();
            RefreshBubbleSize();
        }
    }

    private void Start()
    {
        if (startedOnce)
            return;
        startedOnce = true;

        size = new[]
        {
            new[] { measure(bgTopLeft), measure(bgTopCenter), measure(bgTopRight) },
            new[] { measure(bgCenterLeft), measure(bgCenterCenter), measure(bgCenterRight) },
            new[] { measure(bgBotLeft), measure(bgBotCenter), measure(bgBotRight) }
        };

        // The minimum width is the middle row's three widths, and the minimum height is the middle
        // column's three heights.
        minWidth = size[1][0].x + size[1][1].x + size[1][2].x;
        minHeight = size[0][1].y + size[1][1].y + size[2][1].y;

        paddingX = 0.7f;
        paddingY = 0.5f;
    }

    private Vector2 measure(Renderer sr)
    {
        return sr.bounds.size;
    }

    private void RefreshBubbleSize()
    {
        Renderer r = FindRenderer();
        if (r == null)
        {
            Log.Error("Speech Bubble - Renderer not found. Cannot resize bubble.");
            return;
        }
        Vector2 rSize = measure(r);
        // Example: text 3 × 1 with padding 0.7 × 0.5 gives 3.7 × 1.5, unless a minimum is larger.
        targetSize = new Vector2(
            Mathf.Max(rSize.x + paddingX, minWidth),
            Mathf.Max(rSize.y + paddingY, minHeight));
        // Example: a width of 4 with a 0.5-wide top-left piece gives x0 = (4 − 0.5)/2 − 0.03 =
        // 1.72. That top-left size is used for every corner and edge offset.
        float x0 = (targetSize.x - size[0][0].x) / 2f + -0.03f;
        float y0 = (targetSize.y - size[0][0].y) / 2f + -0.03f;
        // Corners get a small negative z and the centre a positive one, giving the overlapping
        // pieces different depths. Subtracting scalingRoot's local position cancels its offset.
        bgTopLeft.transform.localPosition    = new Vector3(-x0, y0, -0.0001f) - scalingRoot.transform.localPosition;
        bgTopCenter.transform.localPosition  = new Vector3( 0f, y0, 0f) - scalingRoot.transform.localPosition;
        bgTopRight.transform.localPosition   = new Vector3( x0, y0, -0.0001f) - scalingRoot.transform.localPosition;
        bgCenterLeft.transform.localPosition = new Vector3(-x0, 0, 0f) - scalingRoot.transform.localPosition;
        bgCenterCenter.transform.localPosition = new Vector3( 0f, 0, 0.0001f) - scalingRoot.transform.localPosition;
        bgCenterRight.transform.localPosition= new Vector3( x0, 0, 0f) - scalingRoot.transform.localPosition;
        bgBotLeft.transform.localPosition    = new Vector3(-x0, -y0, -0.0001f) - scalingRoot.transform.localPosition;
        bgBotCenter.transform.localPosition  = new Vector3( 0f, -y0, 0f) - scalingRoot.transform.localPosition;
        bgBotRight.transform.localPosition   = new Vector3( x0, -y0, -0.0001f) - scalingRoot.transform.localPosition;

        // Example: a width of 4, a corner width of 0.5 and a centre width of 0.5 give sx = (4 −
        // 1)/0.5 = 6.
        float sx = (targetSize.x - size[0][0].x * 2f) / size[1][1].x;
        float sy = (targetSize.y - size[0][0].y * 2f) / size[1][1].y;
        bgTopCenter.transform.localScale =  new Vector3(sx, 1f, 1f);
        bgBotCenter.transform.localScale = new Vector3(sx, 1f, 1f);
        bgCenterLeft.transform.localScale = new Vector3(1f, sy, 1f);
        bgCenterRight.transform.localScale = new Vector3(1f, sy, 1f);
        bgCenterCenter.transform.localScale = new Vector3(sx, sy, 1f);
    }

    public Vector2 GetSize()
    {
        return targetSize;
    }

    public Renderer FindRenderer()
    {
        return SpecialMath.FindTextBoxRenderer(textBox, "main");
    }
}
