/*
 * Sets the translated level label, showing only the wave in Valhalla mode and otherwise level and
 * wave, e.g. "3 - 2", then re-renders it.
 */
using UnityEngine;
using CatlikeCoding.TextBox;

public class DefenseWaveLabelScript : MonoBehaviour
{

    public TextBox textBox;

    public void ChangeText(int level, int wave)
    {
        if (DefenseManager.IsValhallaMode)
        {
            textBox.SetText(Translate.Simple("Level") + ": " + wave);
        }
        else
        {
            textBox.SetText(Translate.Simple("Level") + ": " + level + " - " + wave);
        }        
        textBox.RenderText();
    }
}
