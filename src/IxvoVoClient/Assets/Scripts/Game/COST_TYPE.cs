/// <summary>
/// Names that other parts of the game give to the cost types of Building.COST_TYPE.
/// </summary>
public static class COST_TYPE
{
    // Gold is the primary resource.
    public const Building.COST_TYPE GOLD = Building.COST_TYPE.PRIMARY_RESOURCE;
}
