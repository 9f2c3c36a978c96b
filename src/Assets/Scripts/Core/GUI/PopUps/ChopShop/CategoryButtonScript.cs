/*
 * Category tab button that caches the text it sets on its label and shows or hides its whole game
 * object.
 */
using UnityEngine;

public class CategoryButtonScript : ButtonScript {

    public TextBoxWidthScript textBoxScript;

    private string text;
    
    public string Text {
        get {
            return text;
        }
        
        set {
            textBoxScript.SetText(value);
            text = value;
        }
    }
    
    public void Show() {
        gameObject.SetActive(true);
    }
    
    public void Hide() {
        gameObject.SetActive(false);
    }
}
