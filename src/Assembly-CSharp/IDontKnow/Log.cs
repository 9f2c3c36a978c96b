using UnityEngine;

/// <summary>
/// The game's log: each message is kept by LogCore and written to the engine's console.
/// </summary>
public static class Log
{
    public static void Msg(string message, LogType type = LogType.Log)
    {
        LogCore.Write(message, type);
    }

    public static void Warning(string message)
    {
        LogCore.Write(message, LogType.Warning);
    }

    public static void Error(string message)
    {
        LogCore.Write(message, LogType.Error);
    }
}
