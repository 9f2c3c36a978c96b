/// <summary>
/// Names that other parts of the game give to the gameplay types.
/// </summary>
public static class LEVEL_TYPE
{
    // A battle against another village or a dungeon.
    public const GameplayType LEVEL_PVE = GameplayType.Attack;
}
