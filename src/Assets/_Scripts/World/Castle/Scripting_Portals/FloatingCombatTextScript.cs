/*
 * Shows a number or a short text that grows in, drifts upward and shrinks away, then destroys
 * itself. A Run overload sets the text, duration and drift, and Update animates the object each
 * frame from the timer. Start zeroes the scale so nothing shows before the first Update.
 */
using UnityEngine;
using CatlikeCoding.TextBox;

public class FloatingCombatTextScript : MonoBehaviour
{
    public TextBox textBox;

    private Vector2 initialPos;
    private Vector2 changePos;
    private float timer;
    private float duration;

    public void Run(int value, float duration, string customTag = null, float scale = 1)
    {
        timer = 0;
        this.duration = duration;

        initialPos = transform.position;
        // The sideways drift is random within ±0.45 and the rise is 2.5 units.
        changePos = new Vector2(Random.Range(-0.45f, 0.45f), 2.5f);

        if (scale != 1)
        {
            // The scale multiplies the TextBox's current textScale, so it builds up if Run is
            // called more than once.
            textBox.textScale *= scale;
        }

        string colorTag = customTag;
        if (colorTag == null)
        {
            // Without a custom tag, negative values get the damage tag, and zero or positive ones
            // get the healing tag.
            colorTag = value < 0 ? "<fct_damage>" : "<fct_healing>";
        }

        // The sign only chooses the colour, so the shown number is unsigned.
        value = Mathf.Abs(value);

        textBox.SetText(colorTag + SpecialMath.ShortenedNumberNotation(value) + "</>");
        textBox.RenderText();

        Destroy(gameObject, duration);
    }

    public void Run(string text, float duration, float textScale, float changePosX = 0.45f, float changePosY = 2.5f)
    {
        timer = 0;
        this.duration = duration;

        initialPos = transform.position;
        changePos = new Vector2(Random.Range(-changePosX, changePosX), changePosY);

        textBox.textScale *= textScale;

        textBox.SetText("<silver>" + text + "</>");
        textBox.RenderText();

        Destroy(gameObject, duration);
    }

    // Use this for initialization
    private void Start()
    {
        transform.localScale = new Vector3(0f, 0f, 1f);
    }

    // Update is called once per frame
    private void Update()
    {
        timer += Time.deltaTime;
        if (timer > duration)
            timer = duration;

        float scale = 1f;
        // Example with duration 2: at timer 0.1 the scale is 0.4, at 1.0 it is 1, and at 1.75 it
        // is (2−1.75)/0.5 = 0.5.
        if (timer < 0.25f)
            scale = Mathf.Lerp(0f, 1f, timer / 0.25f);
        else if (duration - timer < 0.5f)
            scale = Mathf.Lerp(0f, 1f, (duration - timer) / 0.5f);
        transform.localScale = new Vector3(scale, scale, 1f);
        // x moves linearly to initialPos.x + changePos.x, and y comes from
        // SpecialMath.EasingQuadOut over the same duration.
        transform.position = new Vector3(Mathf.Lerp(initialPos.x, initialPos.x + changePos.x, timer / duration),
            SpecialMath.EasingQuadOut(timer, initialPos.y, changePos.y, duration),
            transform.position.z);
    }
}
