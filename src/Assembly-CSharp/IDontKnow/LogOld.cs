/*
 * Keeps the latest 1000 log entries that arrive from LogCore in memory and serves filtered,
 * colored pages of them to a log viewer. CreateLocalWriter subscribes to LogCore.evLog. Each entry
 * is sorted into a Channel, wrapped in a MyLittleLog with a tag prefix and a timestamp, and
 * enqueued by AddMessage, which evicts the oldest entry at the limit and maintains the critical
 * and total counts. A viewer polls CheckMemory, then reads through PullMemory, or steps through
 * entries with PullFormattedLog, PreviousCursor and NextCursor. All of these index a newest-first
 * snapshot from ToArray and apply the same channel list and case-insensitive substring filter.
 * Helpers for pretty-printing JSON and stripping color tags sit alongside.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public class LogOld
{
    /// <summary>
    /// Mirrors the queue's size: it grows by one per add until it equals MEMORY_LIMIT, then stays
    /// there while each add evicts one entry.
    /// </summary>
    private static int memory_counter = 0;
    /// <summary>
    /// The oldest entry sits at the head; ToArray reverses it, so index 0 in every snapshot is the
    /// newest entry.
    /// </summary>
    private static Queue<InnerCode.MyLittleLog> memory = new Queue<InnerCode.MyLittleLog>();
    /// <summary>
    /// Set by every AddMessage and cleared by PullMemory, so CheckMemory tells a viewer whether
    /// entries arrived since its last pull.
    /// </summary>
    static bool changed = false;

    private const ushort MEMORY_LIMIT = 1000;
    /// <summary>
    /// Counts every message ever added, evicted ones included, unlike memory_counter, which stops
    /// at the limit.
    /// </summary>
    private static ulong total_message_count = 0;
    /// <summary>
    /// Number of CRITICAL entries still held; eviction decrements it, so it is not a lifetime
    /// total.
    /// </summary>
    private static uint criticalCount = 0;

    public static void CreateLocalWriter()
    {
        LogCore.evLog += Instance_evLog;
    }

    private static void Instance_evLog(LogCore.LogEntry t_LogEntry)
    {
        // Module "GameSparks" is checked before severity, so a GameSparks error lands in
        // GAME_SPARKS rather than CRITICAL; warnings and all other types fall to INFO.
        InnerCode.Channel channel = InnerCode.Channel.INFO;
        if (t_LogEntry.Module == "GameSparks")
        {
            channel = InnerCode.Channel.GAME_SPARKS;
        }
        else if (t_LogEntry.Type == LogType.Error || t_LogEntry.Type == LogType.Exception)
        {
            channel = InnerCode.Channel.CRITICAL;
        }

        InnerCode.MyLittleLog log = AddMessage(t_LogEntry.Message, channel, false);
        // The stack trace is attached after construction because the constructor takes none.
        log.StackTrace = t_LogEntry.StackTrace;
    }

    public static void UpdateLocalWriter()
    {
        
    }

    public static uint GetCriticalCount()
    {
        return criticalCount;
    }

    /// <summary>
    /// vars fill "{0}", "{1}"… placeholders through MyLittleLog.ReplaceVars; Instance_evLog passes
    /// none, so its message text is kept unchanged.
    /// </summary>
    private static InnerCode.MyLittleLog AddMessage(string message, InnerCode.Channel channel, bool verbose, params object[] vars)
    {
        InnerCode.MyLittleLog log = new InnerCode.MyLittleLog(message, channel, verbose, vars);
        memory.Enqueue(log);
        if (log.Channel == InnerCode.Channel.CRITICAL)
        {
            ++criticalCount;
        }

        // Enqueue happens before this check: on the 1001st add the queue briefly holds 1001 items,
        // then the head is dropped, leaving 1000 entries with memory_counter at 1000.
        if (memory_counter == MEMORY_LIMIT)
        {
            InnerCode.MyLittleLog removedLog = memory.Dequeue();
            if (removedLog.Channel == InnerCode.Channel.CRITICAL)
            {
                --criticalCount;
            }
        }
        else
        {
            ++memory_counter;
        }

        total_message_count += 1;
        changed = true;
        return log;
    }

    public struct InnerCode
    {
        /// <summary>
        /// Returns the tag name that entries use as a "&lt;name&gt;" prefix; all five Channel
        /// members are handled, so the throw only fires for a cast value outside the enum.
        /// </summary>
        public static string Colorify(Channel channel)
        {
            switch (channel)
            {
                case Channel.OTHER: return "silver";
                case Channel.GAME_SPARKS: return "priceTagName";
                case Channel.CRITICAL: return "error";
                case Channel.INFO: return "priceGood";
                case Channel.COMMENT: return "gray";
                default: throw new UnityException("Unknown channel!");
            }
        }

        public static string ColorifyHTML(Channel channel)
        {
            switch (channel)
            {
                case Channel.OTHER: return "#FFFFFF";
                case Channel.GAME_SPARKS: return "#82CDFF";
                case Channel.CRITICAL: return "#F2C14E";
                case Channel.INFO: return "#50EB5D";
                case Channel.COMMENT: return "#CACDCF";
                default: throw new UnityException("Unknown channel!");
            }
        }

        public static bool CheckMemory()
        {
            return LogOld.changed;
        }

        /// <summary>
        /// Walks from cursor toward older entries and collects up to 10 matches. Each match is
        /// inserted at the front, so the page reads oldest at the top and newest at the bottom,
        /// followed by a memory-usage footer.
        /// </summary>
        public static string PullMemory(int cursor, List<InnerCode.Channel> enabledChannels,
            string filter)
        {
            LogOld.changed = false;
            // With no channel enabled, this returns an empty string without the footer, although
            // changed has already been cleared.
            if (enabledChannels.Count == 0)
            {
                return string.Empty;
            }

            StringBuilder builder = new StringBuilder();
            // Keeps cursor inside the snapshot: with 5 entries, 9 becomes 4, and the -1 that
            // PreviousCursor can return becomes 0.
            cursor = Mathf.Clamp(cursor, 0, Mathf.Max(0, LogOld.memory_counter - 1));
            InnerCode.MyLittleLog[] arr = InnerCode.ToArray();
            int i = cursor;
            int c = 0;
            while (i < arr.Length && c < 10)
            {
                // channel must be valid
                if (!enabledChannels.Contains(arr[i].Channel)) { ++i; continue; }
                // filter must be in message
                if (filter.Length > 0 && !arr[i].Message.ToLower().Contains(filter.ToLower())) { ++i; continue; }
                // The length includes the color-tag prefix; longer messages are shown as their
                // one-line ShortMessage.
                if (arr[i].Message.Length > 100)
                {
                    builder.Insert(0, "\n");
                    builder.Insert(0, arr[i].ShortMessage);
                }
                else
                {
                    builder.Insert(0, '\n');
                    builder.Insert(0, arr[i].Message);
                }
                // Because every piece goes in at the front, the message is inserted first and the
                // timestamp last, so each block reads timestamp, ":", newline, message.
                builder.Insert(0, ":\n");
                builder.Insert(0, arr[i].Timestamp);

                ++i;
                ++c;
            }
            builder.Append("<yellow>Memory: ");
            builder.Append(LogOld.memory_counter);
            builder.Append(" [");
            // The % format multiplies by 100 and ']' is a literal, so 250 entries give 0.25 and
            // the footer shows "25%]".
            builder.Append((((float)(LogOld.memory_counter)) / ((float)(MEMORY_LIMIT)))
                .ToString("##.##%]"));
            return builder.ToString();
        }

        public static InnerCode.MyLittleLog[] ToArray()
        {
            // Builds a fresh reversed copy on each call, so every pull or cursor move allocates an
            // array of up to 1000 entries.
            return memory.Reverse().ToArray();
        }

        /// <summary>
        /// Returns the (skip+1)-th matching entry at or after cursor in newest-first order, for
        /// example the third match when skip is 2, or null when there are fewer matches.
        /// </summary>
        public static InnerCode.MyLittleLog PullFormattedLog(int cursor, int skip, List<InnerCode.Channel> enabledChannels,
            string filter)
        {
            // Rejects the -1 that PreviousCursor can return and the arr.Length that NextCursor
            // returns when nothing matches.
            if (cursor < 0 || cursor >= LogOld.memory_counter || enabledChannels.Count == 0)
            {
                return null;
            }

            InnerCode.MyLittleLog[] arr = InnerCode.ToArray();
            for (int i = cursor; i < arr.Length; ++i)
            {
                InnerCode.MyLittleLog log = arr[i];
                // channel must be valid
                if (!enabledChannels.Contains(log.Channel)) { continue; }
                // filter must be in message
                if (filter.Length > 0 && !log.Message.ToLower().Contains(filter.ToLower())) { continue; }
                if (skip > 0) { --skip; continue; }
                return log;
            }
            return null;
        }

        /// <summary>
        /// Steps toward newer entries, always at least once, stopping at the first match or at
        /// index 0 without testing it; starting from 0 it returns -1.
        /// </summary>
        public static int PreviousCursor(int cursor, List<InnerCode.Channel> enabledChannels,
            string filter)
        {
            InnerCode.MyLittleLog[] arr = InnerCode.ToArray();
            do
            {
                --cursor;
            } while (cursor > 0 && ((!enabledChannels.Contains(arr[cursor].Channel)) ||
                (filter.Length > 0 && !arr[cursor].Message.ToLower().Contains(filter.ToLower()))));
            return cursor;
        }

        /// <summary>
        /// Steps toward older entries; when no later entry matches, it returns arr.Length.
        /// </summary>
        public static int NextCursor(int cursor, List<InnerCode.Channel> enabledChannels,
            string filter)
        {
            InnerCode.MyLittleLog[] arr = InnerCode.ToArray();
            do
            {
                ++cursor;
            } while (cursor < arr.Length && ((!enabledChannels.Contains(arr[cursor].Channel)) ||
                (filter.Length > 0 && !arr[cursor].Message.ToLower().Contains(filter.ToLower()))));
            return cursor;
        }

        public static int GetMemorySize()
        {
            return LogOld.memory_counter;
        }

        public static ulong GetTotalMessageCount()
        {
            return LogOld.total_message_count;
        }

        /// <summary>
        /// Re-indents JSON character by character; quotes tracks whether the scan is inside a
        /// string, so brackets, commas and colons inside strings are copied without line breaks,
        /// and whitespace already in the input is copied as is.
        /// </summary>
        public static string FormatJSON(string rawJSON, string INDENT_STR = "    ")
        {
            int indent = 0;
            bool quotes = false;
            StringBuilder formattedJSON = new StringBuilder();

            for (int i = 0; i < rawJSON.Length; i++)
            {
                char ch = rawJSON[i];
                switch (ch)
                {
                    case '[':
                    case '{':
                        formattedJSON.Append(ch);
                        if (!quotes)
                        {
                            formattedJSON.AppendLine();
                            // Enumerable.Range(0, n) with Extensions.ForEach appends the indent n
                            // times; the pre-increment indents the contents one level deeper than
                            // the bracket.
                            Enumerable.Range(0, ++indent).ForEach(item => formattedJSON.Append(INDENT_STR));
                        }
                        break;
                    case ']':
                    case '}':
                        if (!quotes)
                        {
                            formattedJSON.AppendLine();
                            // The pre-decrement outdents before the closing bracket; an unmatched
                            // closer makes the count -1, and Enumerable.Range throws
                            // ArgumentOutOfRangeException.
                            Enumerable.Range(0, --indent).ForEach(item => formattedJSON.Append(INDENT_STR));
                        }
                        formattedJSON.Append(ch);
                        break;
                    case '"':
                        formattedJSON.Append(ch);
                        bool escaped = false;
                        // Counts the backslashes right before the quote: an odd count means it is
                        // escaped, so in \" the quote is escaped, while in \\" it toggles string
                        // state.
                        int index = i;
                        while (index > 0 && rawJSON[--index] == '\\')
                        {
                            escaped = !escaped;
                        }

                        if (!escaped)
                        {
                            quotes = !quotes;
                        }
                        break;
                    case ',':
                        formattedJSON.Append(ch);
                        if (!quotes)
                        {
                            formattedJSON.AppendLine();
                            Enumerable.Range(0, indent).ForEach(item => formattedJSON.Append(INDENT_STR));
                        }
                        break;
                    case ':':
                        formattedJSON.Append(ch);
                        if (!quotes)
                        {
                            formattedJSON.Append(" ");
                        }
                        break;
                    default:
                        formattedJSON.Append(ch);
                        break;
                }
            }
            return formattedJSON.ToString();
        }

        /// <summary>
        /// Strips Unity rich-text color tags, turning "&lt;color=red&gt;Hi&lt;/color&gt;" into
        /// "Hi"; the "&lt;silver&gt;"-style prefixes from Colorify don't start with "&lt;color="
        /// and stay.
        /// </summary>
        public static string DesatureString(string coloredString)
        {
            string desatured = coloredString.Replace("</color>", string.Empty);
            int index = -1;
            while ((index = desatured.IndexOf("<color=")) > -1)
            {
                int end = desatured.IndexOf('>', index);
                if (end == -1)
                {
                    // An opening tag with no '>' after it ends the loop, leaving the rest of the
                    // text as is.
                    break;
                }
                desatured = desatured.Remove(index, end - index + 1);
            }
            return desatured;
        }

        public class MyLittleLog
        {
            private const int UNITY_DEBUG_CHAR_LIMIT = 15000;
            Channel channel;
            string message, rawMessage;
            string timestamp, rawTimestamp;
            string stackTrace = null;
            bool isJSON;

            /// <summary>
            /// Message and Timestamp carry the Colorify tag prefix, while RawMessage and
            /// RawTimestamp keep plain text; the timestamp is local time in the current culture's
            /// format.
            /// </summary>
            public MyLittleLog(string message, Channel channel, bool verbose, params object[] vars)
            {
                string color = InnerCode.Colorify(channel);
                rawMessage = ReplaceVars(message, vars);
                this.message = "<" + color + ">" + rawMessage;

                this.channel = channel;
                rawTimestamp = DateTime.Now.ToString();
                timestamp = "<" + color + ">" + rawTimestamp;
                isJSON = false;
            }

            private void UnityColoredLog(string txt, Channel ch)
            {
                // For GameSparks lines, marks the "GS: SEND" and "GS: RECV:" markers and the
                // eventKey value with Unity color tags before writing to the console.
                if (ch == Channel.GAME_SPARKS)
                {
                    txt = txt.Replace("GS: SEND", "<color=lightblue>GS: SEND</color>").Replace("GS: RECV:", "<color=orange>GS: RECV:</color>");
                    string k = "\"eventKey\":";
                    if (txt.Contains(k))
                    {
                        // The value runs from after "eventKey": to the next comma, so
                        // "eventKey":"LOGIN", yields "LOGIN" with its quotes, and every occurrence
                        // of that text in the line is colored.
                        int start = txt.IndexOf(k) + k.Length;
                        int end = txt.IndexOf(',', start);
                        string ek = txt.Substring(start, end - start);
                        txt = txt.Replace(ek, "<color=yellow>" + ek + "</color>");
                    }
                }
                Debug.Log(txt);
            }

            public Channel Channel { get { return channel; } }
            public string Message { get { return message; } }
            public string RawMessage { get { return rawMessage; } }
            public string ShortMessage
            {
                get
                {
                    // Takes the first line of the tagged message and cuts anything longer than 100
                    // characters to 98 plus "..", so the result is at most 100 characters.
                    int i = message.IndexOf('\n');
                    string prnt = message;
                    if (i != -1)
                    {
                        prnt = prnt.Substring(0, i);
                    }
                    if (prnt.Length > 100)
                    {
                        return prnt.Substring(0, 98) + "..";
                    }
                    return prnt;
                }
            }
            public string Timestamp { get { return timestamp; } }
            public string RawTimestamp { get { return rawTimestamp; } }
            public bool IsJSON { get { return isJSON; } set { isJSON = value; } }
            /// <summary>
            /// Replaces every "{i}" with vars[i].ToString(), so "{0} of {1}" with 3 and 5 becomes
            /// "3 of 5"; format specifiers such as "{0:N2}" aren't matched, and a null element
            /// throws NullReferenceException.
            /// </summary>
            private string ReplaceVars(string input, params object[] vars)
            {
                StringBuilder builder = new StringBuilder(input);
                for (int i = 0; i < vars.Length; ++i)
                {
                    builder = builder.Replace("{" + i + "}", vars[i].ToString());
                }
                return builder.ToString();
            }
            public String StackTrace { get { return stackTrace; } set { stackTrace = value; } }
        }

        public enum Channel
        {
            OTHER,
            GAME_SPARKS,
            CRITICAL,
            INFO,
            COMMENT
        }
    }
}

internal static class Extensions
{
    /// <summary>
    /// Runs action eagerly on each item in order; FormatJSON uses it to repeat the indent string.
    /// </summary>
    public static void ForEach<T>(this IEnumerable<T> ie, Action<T> action)
    {
        foreach (T item in ie)
        {
            action(item);
        }
    }
}
