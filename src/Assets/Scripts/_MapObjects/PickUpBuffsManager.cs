/*
 * Adds a PickUpBuffMarker component to each given unit GameObject and keeps the markers in a list;
 * AddUnit does the same for units added later.
 */
using System.Collections.Generic;
using UnityEngine;

public class PickUpBuffsManager
{
	List<PickUpBuffMarker> pickUpMarkers;

	public List<PickUpBuffMarker> PickUpMarkers { get { return pickUpMarkers; } }

	public PickUpBuffsManager(List<GameObject> unitsGO)
	{
		pickUpMarkers = new List<PickUpBuffMarker>();
		foreach (GameObject g in unitsGO)
		{
			pickUpMarkers.Add(g.AddComponent<PickUpBuffMarker>());
		}
	}

	public void AddUnit(GameObject unitGO)
	{
		pickUpMarkers.Add(unitGO.AddComponent<PickUpBuffMarker>());
	}
}
