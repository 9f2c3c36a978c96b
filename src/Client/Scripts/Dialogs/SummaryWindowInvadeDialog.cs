/*
 * Holds inspector-set references to a dialog's two buttons and two labels.
 */
using UnityEngine;
using CatlikeCoding.TextBox;

public class SummaryWindowInvadeDialog : MonoBehaviour
{
	public ButtonScript close;
	public ButtonScript info;
	public TextBox titleLabel;
	public TextBoxWidthScript infoLabel;
}
