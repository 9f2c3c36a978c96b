/*
 * Holds a TextBox reference assigned in the editor on this game object.
 */
using UnityEngine;
using CatlikeCoding.TextBox;

public class TextBoxReference : MonoBehaviour
{
    public TextBox textbox;
}
