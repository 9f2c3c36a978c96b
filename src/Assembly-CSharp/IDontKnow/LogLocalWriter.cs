/*
 * Writes log entries to an HTML file under the app's persistent data folder, with each run getting
 * its own file named by its start time. The constructor prunes old files, creates the new one and
 * writes its header. Write only queues entries. Update must be called every frame; about every
 * five seconds of unscaled time it formats all queued entries through LogReporter and appends them
 * in one write.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

public class LogLocalWriter
{
    /// <summary>
    /// Cap on files kept in the log folder, counting the one this run creates.
    /// </summary>
    private const uint MAX_LOG_COUNT = 3;
    private const float SAVE_EVERY = 5f;

    string logFile;
    bool formatSwapper;

    Queue<LogOld.InnerCode.MyLittleLog> queuedLog;
    float saveTimer = SAVE_EVERY;

    public LogLocalWriter()
    {
        queuedLog = new Queue<LogOld.InnerCode.MyLittleLog>();

        string basePath = Application.persistentDataPath + "/Log/";

        if (Directory.Exists(basePath))
        {
            List<string> files = new List<string>(Directory.GetFiles(basePath));
            files.Sort();
            // Deletes until at most MAX_LOG_COUNT - 1 files remain, leaving room for the new one.
            // Every file in the folder counts, not only HTML logs. Sorting by name puts the
            // earliest timestamped names first, so those are deleted first.
            while (files.Count >= MAX_LOG_COUNT)
            {
                File.Delete(files[0]);
                files.RemoveAt(0);
            }
        }
        else
        {
            Directory.CreateDirectory(basePath);
        }

        logFile = basePath + DateTime.Now.ToString("[yyyy-MM-dd] HH\\h mm\\m ss\\s") + ".html";

        StringBuilder lgBuilder = new StringBuilder();
        LogReporter.CreateHeader(ref lgBuilder);
        lgBuilder.AppendLine("<h1>Stack:</h1>");
        lgBuilder.AppendLine("<div id=\"st\">");
        lock (logFile) { File.WriteAllText(logFile, lgBuilder.ToString()); }
    }

    public void Write(LogOld.InnerCode.MyLittleLog log)
    {
        queuedLog.Enqueue(log);
    }

    public void Update()
    {
        saveTimer -= Time.unscaledDeltaTime;
        if (saveTimer <= 0)
        {
            // Reset to the full interval rather than added to it, so any overshoot from a long
            // frame is dropped.
            saveTimer = SAVE_EVERY;

            StringBuilder bld = new StringBuilder();

            while (queuedLog.Count > 0)
            {
                LogOld.InnerCode.MyLittleLog l = queuedLog.Dequeue();

                // The line count and multiply id start fresh for each entry, while formatSwapper
                // carries over between entries and between flushes.
                int linesCount = 0;
                int multiplyId = 1;

                LogReporter.FormatLog(l, ref bld, ref formatSwapper, ref linesCount, ref multiplyId);
            }
            // Skips the file write when nothing was queued.
            if (bld.Length > 0)
            {
                lock (logFile) { File.AppendAllText(logFile, bld.ToString()); }
            }
        }
    }
}
