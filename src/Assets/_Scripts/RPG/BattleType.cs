/// <summary>
/// Name that other parts of the game give to the combat types of Main.COMBAT_TYPE.
/// </summary>
public static class BattleType
{
    // The wild hunt arena.
    public const Main.COMBAT_TYPE Arena = Main.COMBAT_TYPE.WILD_HUNT;
}
