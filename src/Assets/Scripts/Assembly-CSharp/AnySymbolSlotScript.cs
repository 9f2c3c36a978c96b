/*
 * Only holds inspector references to a slot's labels, background and button.
 */
using UnityEngine;

public class AnySymbolSlotScript : MonoBehaviour
{
    public TextBoxWidthScript valueTB;
    public TextBoxWidthScript symbolTB;
    public GameObject goValueBG;
    public ButtonScript innerButton;
}
