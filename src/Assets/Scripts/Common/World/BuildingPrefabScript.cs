/*
 * Shows a building prefab inside a fitted host, and destroys the building prefab when the host is
 * destroyed.
 */
using UnityEngine;

internal class BuildingPrefabScript : HostPrefabScript
{
    private BuildingPrefab BuildingPrefab;

    public void OnDestroy()
    {
        if (BuildingPrefab != null)
        {
            BuildingPrefab.Destroy();
        }
    }

    public void SetBuilding(BuildingPrefab prefab)
    {
        BuildingPrefab = prefab;
        RefreshPrefab(BuildingPrefab.GetThePrefabItself);
        // The shop offset is added after RefreshPrefab, because RefreshPrefab resets the local
        // position to PrefabOffset and would overwrite it.
        BuildingPrefab.GetThePrefabItself.transform.localPosition += (Vector3)prefab.GetTransform().GetComponent<BuildingPrefabProperties>().shopOffset;
    }
}
