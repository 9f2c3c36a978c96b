/*
 * One button in the training skill row. Setting Level stores and renders its text, and UpdateLevel
 * highlights the button whose index matches the given value, showing bg and making bgField opaque,
 * while other buttons hide bg and dim bgField to alpha 0.46875.
 */
using UnityEngine;

public class TrainingSkillButtonScript : MonoBehaviour
{
	public ButtonScript selectButton;
    public CatlikeCoding.TextBox.TextBox levelText;
    public SpriteRenderer icon;
    public SpriteRenderer bg;
    public SpriteRenderer bgField;

    string level;
    public int index;

    public string Level
    {
        get
        {
            return level;
        }
        set
        {
            level = value;
            levelText.SetTextWithRender(level);
        }
    }

    public void UpdateLevel(int lvl)
    {
        bool TF = lvl.Equals(index);
        bg.enabled = TF;

        Color color = bgField.color;
        color.a = TF ? 1f : 0.46875f;
        bgField.color = color;
    }
}
