using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the log's entries since the start, writes each to the engine's console and hands it to the listeners (evLog):
/// the debug console's log page, and LogOld, whose memory the log window, the bug report and its counters read.
/// </summary>
public static class LogCore
{
    public class LogEntry
    {
        public string Message;
        public string Module;
        public LogType Type;
        public string StackTrace;
        public bool JSONFormat;
    }

    private const int STACK_LIMIT = 1000;

    private static Queue<LogEntry> logStack = new Queue<LogEntry>();

    public static event Action<LogEntry> evLog;

    static LogCore()
    {
        LogOld.CreateLocalWriter();
    }

    /// <summary>
    /// The last entries, oldest first.
    /// </summary>
    public static IEnumerable<LogEntry> LogStack
    {
        get { return logStack.ToArray(); }
    }

    public static void Write(string message, LogType type)
    {
        LogEntry entry = new LogEntry();
        entry.Message = message ?? string.Empty;
        entry.Type = type;
        entry.JSONFormat = entry.Message.StartsWith("{") || entry.Message.StartsWith("[");
        if (type == LogType.Error || type == LogType.Exception || type == LogType.Assert)
        {
            entry.StackTrace = Environment.StackTrace;
        }

        logStack.Enqueue(entry);
        if (logStack.Count > STACK_LIMIT)
        {
            logStack.Dequeue();
        }

        switch (type)
        {
            case LogType.Error:
            case LogType.Exception:
            case LogType.Assert:
                Debug.LogError(entry.Message);
                break;
            case LogType.Warning:
                Debug.LogWarning(entry.Message);
                break;
            default:
                Debug.Log(entry.Message);
                break;
        }

        if (evLog != null)
        {
            evLog(entry);
        }
    }
}
