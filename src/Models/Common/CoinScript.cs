/*
 * Shows a gained amount with a leading plus sign and a symbol on two text boxes, then destroys
 * itself after a set time.
 */
using UnityEngine;
using CatlikeCoding.TextBox;

public class CoinScript : MonoBehaviour 
{
    public TextBox symbol;
    public TextBox value;
    public float destroyAfter;

    public void SetText(int value, string symbol)
    {
        this.value.SetText("+" + value.FormatNumber());
        this.value.RenderText();

        this.symbol.SetText(symbol);
        this.symbol.RenderText();

        // The destruction timer starts on each call, so the object lives destroyAfter seconds
        // after the text is set.
        Destroy(gameObject, destroyAfter);
    }
}
