using UnityEngine;
using System.Collections.Generic;
/// <summary>
/// Class containing public building information and basic building operations.
/// </summary>
public class BuildingInfo
{
    private SelectedBuilding building;

    public BuildingInfo(SelectedBuilding building)
    {
        this.building = building;
    }

    public Building.BUILDING_TYPE Type { get { return building.Type; } }
    /// <summary>
    /// Returning current upgrade level
    /// </summary>
    public int CurrentUpgradeLevel { get { return building.First.UpgradeLevel; } }
    /// <summary>
    /// Getter for GS_BuidingID
    /// </summary>
    public int GS_BuildingID { get { return building.First.GS_BuildingID; } }
    /// <summary>
    /// Getter for MaxUpgradeLevel
    /// </summary>
    public int MaxUpgradeLevel { get { return building.First.GetMaxUpgradeLevel(); } }

    /// <summary>
    /// Getter for Damage, can be accesed only in Tower buildings - this method does cast to Tower
    /// </summary>
    public float AsTowerGetDamage { get { return (building.First as TowerBuilding).Damage + (building.First as TowerBuilding).HDamage; } }

    public float AsTowerGetRange { get { return (building.First as TowerBuilding).Range + (building.First as TowerBuilding).HRange; } }
    /// <summary>
    /// Getter for position
    /// </summary>
    public Vector2 Position { get { return building.Position; } }
    /// <summary>
    /// Is the building built?
    /// </summary>
    public bool IsBuilt { get { return building.IsBuilt; } }
    /// <summary>
    /// Is the bar of building visible?
    /// </summary>
    public bool IsBarVisible { get { return building.IsBarVisible; } }
    /// <summary>
    /// Is the bar of hero in building visible?
    /// </summary>
    public bool AsHeroPlatformIsRespBarVisible { get { return (building.First as HeroPlatform).IsRespawnBarVisible; } }
    /// <summary>
    /// Can the building be upgraded?
    /// </summary>
    public bool CanBeUpgraded { get { return building.CanBeUpgraded(); } }
    /// <summary>
    /// Can the building be built?
    /// </summary>
    public bool CanBeBuild { get { return building.CanBeBuild(); } }
    public bool CanUseWorker(int level) { return building.CanUseWorker(level); }

    public void CancelUpgrade() { building.CancelUpgrade(); }

    public int CurrentHealth { get { return building.First.CurrentHealth; } }
    public int MaxHealth { get { return building.First.MaxHealth; } }
    /// <summary>
    /// Returns how many buildings do we control with this info
    /// more than 1 only for Walls / objects / decorations
    /// </summary>
    public int Count { get { return building.Count(); } }
    /// <summary>
    /// Is the building dragged by player?
    /// </summary>
    public bool IsDrag { get { return building.IsDrag; } }
    /// <summary>
    /// Is the building an environment obstacle?
    /// </summary>
    public bool IsEnvironmentObstacle { get { return building.First.IsEnvironmentObstacle; } }
    /// <summary>
    /// Is the building a decoration?
    /// </summary>
    public bool IsDecoration { get { return building.First.IsDecoration; } }
    /// <summary>
    /// Casting to ResourceGenerator
    /// </summary>
    public void AsResourceGeneratorMoveResourceToVault() { (building.First as ResourceGenerator).MoveResourceToVault(true); }
    /// <summary>
    /// Cost of that building if building was free to create.
    /// </summary>
    public int TotalBuyCost { get { return building.GetTotalBuyCost(); } }
    /// <summary>
    /// Cost of upgrade of that building if building was free
    /// </summary>
    public int TotalUpgradeCost { get { return building.GetTotalUpgradeCost(); } }
    /// <summary>
    /// Casting to ResourceGenerator
    /// </summary>
    /// <returns>How many resources is stored before store for buffer is full</returns>
    public int AsResourceGeneratorGetCurrentBuffer { get { return (building.First as ResourceGenerator).CurrentBuffer; } }
    /// <summary>
    /// Casting to ResourceStorage
    /// </summary>
    /// <returns>How many resources is stored in that storage</returns>
    public int AsResourceStorageGetStoredResource { get { return (building.First as ResourceStorage).StoredResource; } }
    /// <summary>
    /// Casting to BuildingHoldingUnits as Barracks
    /// </summary>
    /// <returns>How many units is in barracks</returns>
    public int AsBuildingHoldingUnitsGetUnitsCount { get { return (building.First as BuildingHoldingUnits).UnitCount; } }
    /// <summary>
    /// Casting to HeroPlatform
    /// </summary>
    /// <returns>Which hero is placed in this building</returns>
    public int AsHeroPlatformGetHeroId { get { return (building.First as HeroPlatform).HeroId; } }
    /// <summary>
    /// Casting to HeroPlatform
    /// </summary>
    public int AsHeroPlatformGetPlatformId { get { return (building.First as HeroPlatform).GS_BuildingID; } }
    /// <summary>
    /// Casting to HeroPlatform, assigning the hero to the platform
    /// </summary>
    public void AsHeroPlatformAssignHero(int id) { (building.First as HeroPlatform).AssignHero(id); }
    /// <summary>
    /// Casting to TowerBuilding
    /// </summary>
    public int AsTowerBuildingGetTowerBuildingId { get { return (building.First as TowerBuilding).GS_BuildingID; } }
    public List<int> AsTowerBuildingGetSelectedHeroes { get { return (building.First as TowerBuilding).SelectedHeroes; } }
    /// <summary>
    /// Use this to access public information Building in top of this class.
    /// </summary>
    public Building GetBuilding { get { return building.First; } }
    /// <summary>
    /// Returns all buildings (more than one only for walls/decorations)
    /// </summary>
    public List<Building> GetBuildings { get { return building.All; } }
    /// <summary>
    /// Returns the cost type for buy cost
    /// </summary>
    public Building.COST_TYPE CostType { get { return building.First.CostType; } }
    /// <summary>
    /// Returns the cost type for upgrade cost
    /// </summary>
    public Building.COST_TYPE CostTypeAlt { get { return building.First.CostTypeAlt; } }
    /// <summary>
    /// Instantly complete the upgrade or construction by premium
    /// </summary>
    public void ForceCompleteWithPremium() { building.First.ForceCompleteWithPremium(); }
    /// <summary>
    /// Instantly resurrect the hero
    /// </summary>
    public void AsHeroPlatformPremiumResurrect() { (building.First as HeroPlatform).PremiumResurrect(); }
    /// <summary>
    /// Instantly complete the upgrade or construction for free
    /// </summary>
    public void ForceCompleteFree() { building.First.ForceComplete(); }
    /// <summary>
    /// Returns how much time remains to complete the upgrade or construction
    /// </summary>
    public float TimeToFinish { get { return building.First.TimeToFinish; } }
    /// <summary>
    /// Returns true when the building is under upgrade or construction
    /// </summary>
    public bool IsUnderConstruction { get { return building.First.IsUnderConstruction; } }
    /// <summary>
    /// Returns the lowest level it can have
    /// (buildings can have multiple upgrade levels, this level does not correspond to that upgrade levels
    /// if the upgrade level is higher then zero)
    /// </summary>
    public Building LowestLevel { get { return building.LowestLevel; } }
}
