// Stands in for GameSparks' settings asset: the API key and server kind the game was built for. The stand-in server needs no key, so none is set.
public static class GameSparksSettings
{
    public static string ApiKey = string.Empty;
    public static bool PreviewBuild = false;
}
