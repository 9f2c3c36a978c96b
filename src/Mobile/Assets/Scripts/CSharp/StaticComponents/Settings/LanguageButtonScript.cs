/*
 * Language choice button: its label plus the language code it selects.
 */
using UnityEngine;
using CatlikeCoding.TextBox;

public class LanguageButtonScript : ButtonScript
{
    public TextBox label;
    public string code;
}
