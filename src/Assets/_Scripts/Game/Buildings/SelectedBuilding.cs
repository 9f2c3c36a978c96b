using UnityEngine;
using System.Collections.Generic;
/// <summary>
/// The building(s) selected on the Map: one building, or a group of walls / moats selected together.
/// The first one is the building the player tapped.
/// </summary>
public class SelectedBuilding
{
    private List<Building> buildings;

    public SelectedBuilding(List<Building> buildings)
    {
        this.buildings = buildings;
    }

    public Building First { get { return buildings[0]; } }

    public List<Building> All { get { return buildings; } }

    public Building.BUILDING_TYPE Type { get { return First.Type; } }

    public Vector2 Position { get { return First.Position; } }

    public bool IsBuilt { get { return First.IsBuilt; } }

    public bool IsDrag { get { return First.Drag; } }

    public bool IsBarVisible
    {
        get
        {
            foreach (Building b in buildings)
            {
                if (b.IsBarVisible)
                    return true;
            }
            return false;
        }
    }

    /// <summary>
    /// The selected building with the lowest upgrade level
    /// </summary>
    public Building LowestLevel
    {
        get
        {
            Building lowest = First;
            foreach (Building b in buildings)
            {
                if (b.UpgradeLevel < lowest.UpgradeLevel)
                    lowest = b;
            }
            return lowest;
        }
    }

    public int Count()
    {
        return buildings.Count;
    }

    public bool CanBeUpgraded()
    {
        foreach (Building b in buildings)
        {
            if (b.CanBeUpgraded)
                return true;
        }
        return false;
    }

    public bool CanBeBuild()
    {
        foreach (Building b in buildings)
        {
            if (!b.CanBeBuild())
                return false;
        }
        return true;
    }

    public bool CanUseWorker(int level)
    {
        return First.CanUseWorker(level);
    }

    public void CancelUpgrade()
    {
        foreach (Building b in buildings.ToArray())
        {
            if (b.IsBarVisible)
                b.CancelUpgrade();
        }
    }

    /// <summary>
    /// Cost of buying all the selected buildings at their levels
    /// </summary>
    public int GetTotalBuyCost()
    {
        int cost = 0;
        foreach (Building b in buildings)
        {
            cost += b.GetBuildingUpgradeCost(b.UpgradeLevel);
        }
        return cost;
    }

    /// <summary>
    /// Cost of upgrading all the selected buildings that can be upgraded by one level
    /// </summary>
    public int GetTotalUpgradeCost()
    {
        int cost = 0;
        foreach (Building b in buildings)
        {
            if (b.CanBeUpgraded)
                cost += b.GetBuildingUpgradeCost(b.UpgradeLevel + 1);
        }
        return cost;
    }
}
