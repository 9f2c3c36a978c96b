// Stands in for GameSparks' GS: the state of the connection to the server.
namespace GameSparks.Core
{
    public static class GS
    {
        public static bool Available
        {
            get { return GameSparksApi.connected; }
        }

        // Drops the connection and opens a new one: answers still on their way are lost.
        public static void Reset()
        {
            GameSparksApi.disconnect();
            GameSparksApi.connect();
        }
    }
}
