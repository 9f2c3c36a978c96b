namespace JalleRia.Console
{
    /// <summary>
    /// The remote debug console: the device registers by name with the developer's debug server (LORLEZA),
    /// which reads the pages' DrawRemote text. That server is not part of this build: the name is logged, nothing is sent.
    /// </summary>
    public static class DebugConsole_Remote
    {
        public static void RegisterToLORLEZAServer(string t_Name)
        {
            Log.Msg("DebugConsole_Remote> Registered as '" + t_Name + "', no debug server to reach.");
        }
    }
}
