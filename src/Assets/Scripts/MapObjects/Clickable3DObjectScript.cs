/*
 * Base type that Input3DController looks up on a raycast hit and calls OnClick on when tapped.
 */
using UnityEngine;

public abstract class Clickable3DObjectScript : MonoBehaviour
{
	public abstract void OnClick();
}
