/// <summary>
/// Rank of a player in his guild, as the server names it.
/// </summary>
public enum GUILD_RANK
{
    NONE = 0,
    MEMBER,
    OFFICER,
    LEADER
}
