/*
 * Restarts every listed PathComponent in one call.
 */
using UnityEngine;

public class PathComponentRestarter : MonoBehaviour
{
	public PathComponent[] pathComponents;

	public void Restart()
	{
		foreach (PathComponent component in pathComponents)
			component.Restart();
	}

}
