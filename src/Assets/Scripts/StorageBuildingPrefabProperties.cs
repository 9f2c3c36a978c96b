/*
 * Holds three sprite renderer arrays, grouped as low, half and high.
 */
using UnityEngine;

public class StorageBuildingPrefabProperties : MonoBehaviour {
	public SpriteRenderer[] storageLowRenderers;
	public SpriteRenderer[] storageHalfRenderers;
	public SpriteRenderer[] storageHighRenderers;
}
