/*
 * Holds a width, a height and a visual offset as inspector-editable values.
 */
using UnityEngine;

public class SizeScript : MonoBehaviour {
	public float Width=1f;
	public float Height=1f;
	public Vector2 VisualOffset=new Vector2(0f, 0f);
}
