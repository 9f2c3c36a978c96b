/*
 * Keeps a map building's connector visuals in step with matching neighbours. Whether a building is
 * fluid is fixed at construction. Fluid buildings pass eight neighbour flags to a
 * ConnectableFluidProperties component. The others switch a right and a top connector object on a
 * ConnectableBuildingPrefabProperties component. The constructors and OnUpgrade call Start on
 * whichever component applies, and SetOnMap and OnUpgrade then refresh the connectors from the
 * map.
 */
using System;
using System.Linq;
using System.Collections.Specialized;
using UnityEngine;


public abstract class Connectable : Building
{
    /// <summary>
    /// Both constructors set IsFluid first, because it decides which prefab component gets Start.
    /// </summary>
    public Connectable(bool isFluid)
    {
        IsFluid = isFluid;

        if (IsFluid)
        {
            buildingPrefab.GetComponent<ConnectableFluidProperties>().Start();
        }
        else
        {
            buildingPrefab.GetComponent<ConnectableBuildingPrefabProperties>().Start();
        }
    }

    public Connectable(bool isFluid, int x, int y, int level) : base(x, y, level)
    {
        IsFluid = isFluid;

        if (IsFluid)
        {
            buildingPrefab.GetComponent<ConnectableFluidProperties>().Start();
        }
        else
        {
            buildingPrefab.GetComponent<ConnectableBuildingPrefabProperties>().Start();
        }
    }

    public bool IsFluid 
    {
        get;
        private set; // Default is false
    }
    
    /// <summary>
    /// For a non-fluid building at saved position (4,7), the right connector shows when (5,7) holds
    /// a building of the same Type and Drag, and the top one when (4,6) does. Fluid flags are
    /// passed in the order left, right, y-1, y+1, then the diagonals (x-1,y-1), (x+1,y+1),
    /// (x+1,y-1), (x-1,y+1).
    /// </summary>
    public void UpdateConnectionSprite(bool deleteConnectors = false)
    {
        int x = (int)SavedPosition.x;
        int y = (int)SavedPosition.y;

        if (IsFluid)
        {
            ConnectableFluidProperties prop = buildingPrefab.GetComponent<ConnectableFluidProperties>();

            prop.SetData(
                        Check(x - 1, y),
                        Check(x + 1, y),
                        Check(x, y - 1),
                        Check(x, y + 1),
                        Check(x - 1, y - 1),
                        Check(x + 1, y + 1),
                        Check(x + 1, y - 1),
                        Check(x - 1, y + 1)
                        );
        }
        else
        {
            ConnectableBuildingPrefabProperties prop = buildingPrefab.GetComponent<ConnectableBuildingPrefabProperties>();

            prop.rightConnector.SetActive(Map.GetBuildingTypeOnPosition(x + 1, y) == Type && Map.GetBuildingDragOnPosition(x + 1, y) == Drag);
            prop.topConnector.SetActive(Map.GetBuildingTypeOnPosition(x, y - 1) == Type && Map.GetBuildingDragOnPosition(x, y - 1) == Drag);
        }
    }

    /// <summary>
    /// For non-fluid buildings a connector shows only when the dictionary contains that neighbour
    /// as a Vector2 key; the fluid branch reads the map exactly as the other overload does.
    /// </summary>
    public void UpdateConnectionSprite(HybridDictionary connectedBuildings)
    {
        if (IsFluid)
        {
            buildingPrefab.GetComponent<ConnectableFluidProperties>().SetData(
                Check(posX - 1, posY),
                Check(posX + 1, posY),
                Check(posX, posY - 1),
                Check(posX, posY + 1),
                Check(posX - 1, posY - 1),
                Check(posX + 1, posY + 1),
                Check(posX + 1, posY - 1),
                Check(posX - 1, posY + 1)
                );
        }
        else
        {
            ConnectableBuildingPrefabProperties prop = buildingPrefab.GetComponent<ConnectableBuildingPrefabProperties>();

            prop.topConnector.SetActive(connectedBuildings.Contains(new Vector2(posX, posY - 1)));
            prop.rightConnector.SetActive(connectedBuildings.Contains(new Vector2(posX + 1, posY)));
        }
    }

    /// <summary>
    /// True only for an in-bounds tile that does not hold a building of this Type and Drag; off-map
    /// tiles give false.
    /// </summary>
    private bool Check(int x, int y)
    {
        return Map.IsInBorders(x, y) && !(Map.GetBuildingTypeOnPosition(x, y) == Type && Map.GetBuildingDragOnPosition(x, y) == Drag);
    }

    private bool Check(HybridDictionary connectedBuildings, int x, int y)
    {
        return Map.IsInBorders(x, y) && !connectedBuildings.Contains(new Vector2(x, y));
    }

    /// <summary>
    /// Only the first entry of availableTiles is recoloured.
    /// </summary>
    public void SetAvailableTilesColor(Color color)
    {
        availableTiles[0].spriteRenderer.color = color;
    }

    /// <summary>
    /// SetTiles and Start run before the refresh, so the connectors are set on the upgraded
    /// component state.
    /// </summary>
    protected override void OnUpgrade()
    {
        base.OnUpgrade();

        SetTiles();

        if (IsFluid)
        {
            buildingPrefab.GetComponent<ConnectableFluidProperties>().Start();
        }
        else
        {
            buildingPrefab.GetComponent<ConnectableBuildingPrefabProperties>().Start();
        }

        UpdateConnectionSprite();
    }

    public override void SetOnMap()
    {
        base.SetOnMap();

        UpdateConnectionSprite();
    }
}
