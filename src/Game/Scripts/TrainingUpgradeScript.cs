/*
 * Holds the sprites, button and label for one upgrade entry. Setting TranslationKey translates the
 * key and passes the result through NameText, which stores and displays it, so the label shows the
 * translated text of the last key set.
 */
using UnityEngine;

public class TrainingUpgradeScript : MonoBehaviour
{
    public SpriteRenderer[] parts;
	public ButtonScript upgradeButton;
    public TextBoxWidthScript upgradeName;
    public SpriteRenderer icon;
    string upgradeNameTxt;
    string translationKey;
   
    public string NameText
    {
        get
        {
            return upgradeNameTxt;
        }
        set
        {
            upgradeNameTxt = value;
            upgradeName.SetText(upgradeNameTxt);
        }

    }

    public string TranslationKey
    {
        get
        {
            return translationKey;
        }
        set
        {
            translationKey = value;
            NameText = Translate.Simple(value);
        }
    }
}
