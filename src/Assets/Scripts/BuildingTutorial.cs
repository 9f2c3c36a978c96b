/// <summary>
/// Records a building type and whether it has been built; it starts unbuilt.
/// </summary>
public class BuildingTutorial
{
    public Building.BUILDING_TYPE buildingType;
    public bool isBuilt;

    public BuildingTutorial(Building.BUILDING_TYPE buildingType)
    {
        this.buildingType = buildingType;
        isBuilt = false;
    }
}
