/*
 * Holds an icon sprite, a label and inspector-hidden text.
 */
using UnityEngine;
using CatlikeCoding.TextBox;

public class MightItemProperties : MonoBehaviour {
	public SpriteRenderer icon;
	public TextBox mightLabel;
	[HideInInspector]
	public string mightText;
}
