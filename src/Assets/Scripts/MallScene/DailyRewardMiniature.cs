/*
 * Displays one daily reward as an icon sprite, an amount label and a name label, each set by its
 * own method.
 */
using UnityEngine;

public class DailyRewardMiniature : MonoBehaviour
{
    public SpriteRenderer icon;
    public TextBoxWidthScript counterLabel;
    public TextBoxWidthScript nameLabel;

    public void SetIcon(Sprite sprite)
    {
        icon.sprite = sprite;
    }

    public void SetAmount(int amount)
    {
        counterLabel.SetText(amount.ToString());
    }

    public void SetName(string name)
    {
        nameLabel.SetText(name);
    }
}
