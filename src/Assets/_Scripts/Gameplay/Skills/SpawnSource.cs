/// <summary>
/// Names that other parts of the game give to the spawn sources of Unit.SPAWN_SOURCE.
/// </summary>
public static class SpawnSource
{
    // A unit spawned the usual way, not summoned by a skill.
    public const Unit.SPAWN_SOURCE NORMAL = Unit.SPAWN_SOURCE.NATURAL;
}
