/*
 * On Start, looks up translationKey, prefixes style, and writes the result into this object's
 * TextBoxWidthScript, or else into its CatlikeCoding TextBox. If neither is present, nothing
 * happens.
 */
using UnityEngine;

public class TranslationScript : MonoBehaviour {
	
	public string translationKey;
	/// <summary>
	/// Prepended unchanged to the translated text; the empty default adds nothing.
	/// </summary>
	public string style = string.Empty;
	
	// Use this for initialization
	void Start () {
		TextBoxWidthScript tbws = gameObject.GetComponent<TextBoxWidthScript>();
		if(tbws){
			tbws.SetText(style+Translate.Simple(translationKey));
		}else{
			CatlikeCoding.TextBox.TextBox tb = gameObject.GetComponent<CatlikeCoding.TextBox.TextBox>();
			if (tb != null){
				tb.SetText(style+Translate.Simple(translationKey));
				tb.RenderText();
			}
		}
	}
		
}
