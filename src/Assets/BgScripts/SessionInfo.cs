/// <summary>
/// What is known of the player's current session.
/// </summary>
public static class SessionInfo
{
    /// <summary>When this run of the game started, ms</summary>
    public static double GameStartedDate;
}
