/*
 * Shows an in-game log view with a command line, per-type and per-module filters, and command-name
 * hints. Init builds the styles and textures, replays logs captured before it ran, and subscribes
 * to LogCore; each log is turned into a LogEntry and held in a bounded list. DrawLocal runs every
 * GUI pass: it lays out the panels, recounts modules and types, draws the visible entries and the
 * toggles, and handles Run, Enter and the arrow keys. Init must run before DrawLocal, because the
 * styles and LogTypesNames are created there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
namespace JalleRia.Console.Pages
{
    // Console Page for display log
    public class DebugConsolePage_Log : DebugConsolePageBase
    {
        /// <summary>
        /// One display row; lbMsg is the label built once in AddLogEntry, so drawing does not
        /// rebuild the string each frame.
        /// </summary>
        private class LogEntry
        {
            public bool IsLog
            {
                get;
                set;
            }

            public Color Color
            {
                get;
                set;
            }

            public string Text
            {
                get;
                set;
            }

            public string Module
            {
                get;
                set;
            }

            public LogType LogType
            {
                get;
                set;
            }

            public string StackTrace
            {
                get;
                set;
            }

            public GUIContent lbMsg
            {
                get;
                set;
            }
        }

        /// <summary>
        /// Oldest entries are at index 0, where AddLogEntry trims them.
        /// </summary>
        List<LogEntry> LogEntries = new List<LogEntry>();

        // Log textbox name
        private const string tbLogName = "tbLog";

        /// <summary>
        /// Any log text is cut to this many characters; the profiling page uses the same cap.
        /// </summary>
        public const int MaxCharsAtString = 14999;

        // Commands module
        private const string CommandsModule = "Commands";

        // Command line
        private string CmdText = string.Empty;
                
        // Log module count
        private Dictionary<string, int> LogModules = new Dictionary<string, int>();

        // Show or hide LogType
        private Dictionary<string, int> LogShow_LogType = new Dictionary<string, int>();

        // Show or hide module
        private HashSet<string> LogShow_Module = new HashSet<string>();


        // -- background texture for popup -----
        private Texture2D PopupBackgroundTexture;

        // --- texture for grey lines ---
        private Texture2D LogGrayTexture;
        private Vector2 m_LogScrollPos = Vector2.zero;
        private Vector2 m_LogModulesScrollPos = Vector2.zero;

        // --- scroll areas ---
        private int LogInnerHeight;
        private int LogModulesInnerHeight;
        private Rect rcLogScroll;
        private Rect rcLogModulesScroll;

        // --- gui styles ---
        private GUIStyle Style_LogNormal;
        private GUIStyle Style_LogGray;
        private GUIStyle Style_LogModule;
        private GUIStyle Style_LogType;

        // Autoscroll
        public bool LogAutoscroll = true;

        // Max log entries
        public int LogCountLimit = 100;

        // Auto output of UnityEngine.Debug
        public bool HandleUnityLog = true;

        // Current index for command autocomplite
        int LogCmdIndex;

        // Log page name
        GUIContent lbName = new GUIContent("Log");
                
        /// <summary>
        /// Filled from Enum.GetNames in Init; countLogType in DrawLocal is indexed by each entry's
        /// (int)LogType in this same order.
        /// </summary>
        string[] LogTypesNames;

        public DebugConsolePage_Log()
        {}

        public override GUIContent GetName()
        {
            return lbName;
        }
        /// <summary>
        /// Creates a 1x1 black texture for the hint popup and a half-transparent gray one for
        /// alternate rows.
        /// </summary>
        public override void Init()
        {
            PopupBackgroundTexture = new Texture2D(1, 1);
            PopupBackgroundTexture.SetPixel(0, 0, Color.black);
            PopupBackgroundTexture.Apply();

            // gray texture
            LogGrayTexture = new Texture2D(1, 1, TextureFormat.RGBA32, false);
            LogGrayTexture.SetPixel(0, 0, new Color(0.3f, 0.3f, 0.3f, 0.5f));
            LogGrayTexture.Apply();

            LogTypesNames = Enum.GetNames(typeof(LogType));

            Style_LogNormal = new GUIStyle
            {
                fontSize = 12,
                wordWrap = true
            };

            Style_LogGray = new GUIStyle
            {
                fontSize = 12,
                wordWrap = true,
                normal = new GUIStyleState
                {
                    textColor = Color.white,
                    background = LogGrayTexture
                }
            };

            Style_LogModule = new GUIStyle
            {
                fontSize = 16,
                normal = new GUIStyleState
                {
                    textColor = Color.white
                }
            };

            Style_LogType = new GUIStyle
            {
                fontSize = 22,
                normal = new GUIStyleState
                {
                    textColor = Color.white
                }
            };

            // Fill with all enums
            foreach (var v in Enum.GetValues(typeof(LogType)))
            {
                // Every log type starts visible; the name-to-value map is read by the type filter
                // and the type toggles.
                LogShow_LogType.Add(v.ToString(), (int)v);
            }
            
            // Logs before init
            foreach (var v in LogCore.LogStack)
            {
                // Entries logged before this page existed are replayed, so they appear ahead of
                // live ones.
                OnHandleUnityLog(v);
            }
            
            if (HandleUnityLog)
            {
                // Live logs arrive only if HandleUnityLog is still true when Init runs; changing
                // it later does not subscribe or unsubscribe.
                LogCore.evLog += OnHandleUnityLog;
            }

            base.Init();
        }

        //
        void AddLogEntry(LogEntry t_LogEntry)
        {
            // The check runs before the add, so with the default limit of 100 the list tops out at
            // 101 entries.
            if (LogEntries.Count > LogCountLimit)
            {
                LogEntries.RemoveAt(0);
            }

            LogEntries.Add(t_LogEntry);
            // The "[Module] " prefix goes only on log entries with a non-empty module; command
            // results (IsLog false) show only their text.
            t_LogEntry.lbMsg = new GUIContent((string.IsNullOrEmpty(t_LogEntry.Module)||!t_LogEntry.IsLog ? string.Empty : "[" + t_LogEntry.Module + "] ") + t_LogEntry.Text);
        }

        //
        Color GetLogColor(LogType t_LogType)
        {
            switch (t_LogType)
            {
                case LogType.Error: return Color.red;
                case LogType.Exception: return Color.red;
                case LogType.Warning: return Color.yellow;
                case LogType.Assert: return Color.green;
                default: return Color.white;
            }
        }

        //
        public void ClearLog()
        {
            LogEntries.Clear();
        }

        // Run CLI command
        void RunCommand(string t_lp_Cmd)
        {
            // On success the output is logged and the command line is cleared; on failure the
            // typed text stays so it can be corrected.
            var result = DebugCore.Execute(t_lp_Cmd, this);
            string resStr = null;
            if (result)
            {
                resStr = result.Value.ToStringSafe();
                CmdText = string.Empty;
            }
            else
            {
                resStr = "Error executing : " + result.Message;
            }
            // Command output goes under the "Commands" module in cyan. Its LogType is left at the
            // enum's zero value, so it adds to that type's count but skips the type filter.
            AddLogEntry(new LogEntry { Module = CommandsModule, IsLog = false, Color = Color.cyan, Text = resStr });
        }

        //
        public void OnHandleUnityLog(LogCore.LogEntry t_LogEntry)
        {
            string logContent = string.Empty;
            // JSON messages are pretty-printed with a four-space indent and get no stack trace.
            // Other messages get one appended only for Exception and Assert.
            if (t_LogEntry.JSONFormat)
            {
                logContent = StringUtility.FormatJSON(t_LogEntry.Message, "    ");
            }
            else
            {
                logContent = t_LogEntry.Message;
                if (t_LogEntry.Type == LogType.Exception || t_LogEntry.Type == LogType.Assert)
                {
                    logContent += "\n\nStackTrace :\n" + t_LogEntry.StackTrace;
                }
            }
            // Keeps at most the first 14999 characters; shorter text is unchanged.
            logContent = new string(logContent.Take(MaxCharsAtString).ToArray());
            LogEntry entry = new LogEntry();
            entry.IsLog = true;
            entry.Color = GetLogColor(t_LogEntry.Type);
            entry.Text = logContent;
            entry.Module = t_LogEntry.Module;
            entry.LogType = t_LogEntry.Type;
            entry.StackTrace = t_LogEntry.StackTrace;
            AddLogEntry(entry);
        }

        public override void DrawLocal(Rect t_Rc)
        {
            // Layout: a command field 55 px short of full width with a 50 px Run button beside it.
            // Below it, the log takes the width minus 150, and a 140 px menu holds the type
            // toggles, module list and Autoscroll toggle.
            Rect rcCmdLine = new Rect(t_Rc.x, t_Rc.y, t_Rc.width - 55, 25);
            Rect rcCmdLineRun = new Rect(rcCmdLine.x + rcCmdLine.width + 5, t_Rc.y, 50, 25);
            Rect rcLogMain = new Rect(t_Rc.x, rcCmdLine.y + rcCmdLine.height + 5, t_Rc.width - 150, t_Rc.height - rcCmdLine.height - 5);
            Rect rcMenuMain = new Rect(rcLogMain.xMax + 5, rcLogMain.y, 140, rcLogMain.height);
            // Type-menu height is the sum of each type name's style height plus 5, minus 3.
            Rect rcMenuLogType = new Rect(rcMenuMain.x, rcMenuMain.y, rcMenuMain.width, LogTypesNames.Sum(q => Style_LogType.CalcHeight(new GUIContent(q), rcMenuMain.width) + 5) - 3); // Log type
            Rect rcMenuLogModules = new Rect(rcMenuMain.x, rcMenuLogType.yMax + 5, rcMenuMain.width, rcMenuMain.height - 25); // Log modules
            Rect rcOptions = new Rect(rcMenuMain.x, rcMenuMain.y + rcMenuMain.height - 25, 100, 20); // Autoscroll toggle

            GUI.SetNextControlName(tbLogName);
            var cmdNew = GUI.TextField(rcCmdLine, CmdText); // Command line
            if (cmdNew != CmdText)
            {
                // Editing the text resets the hint highlight to the first match, which keeps
                // LogCmdIndex inside the new hint list.
                LogCmdIndex = 0;
                CmdText = cmdNew;
            }

            // Hints match on the first word only, case-insensitively. For "Help foo" the prefix is
            // "help"; an empty field matches every command.
            string str = (CmdText.Contains(' ') ? CmdText.Substring(0, CmdText.IndexOf(' ')) : CmdText).ToLower();
            var enumCmdVars = DebugCore._cmdTable.Keys;
            string[] cmds_hints = (from q in enumCmdVars where q.ToLower().StartsWith(str) select q).ToArray();
            

            GUI.Box(rcLogMain, string.Empty);
            rcLogScroll.width = rcLogMain.width - 20;
            // The content rect is never shorter than the view, and it uses the height measured in
            // the previous frame.
            rcLogScroll.height = LogInnerHeight < rcLogMain.height ? rcLogMain.height : LogInnerHeight; // vertical scroll or not
            if (LogAutoscroll)
            {
                // An infinite vertical position holds the view at the bottom while Autoscroll is
                // on.
                m_LogScrollPos = GUI.BeginScrollView(rcLogMain, new Vector2(0, float.PositiveInfinity), rcLogScroll, false, true);
            }
            else
            {
                m_LogScrollPos = GUI.BeginScrollView(rcLogMain, m_LogScrollPos, rcLogScroll, false, true);
            }
            Rect rcLogEntry = new Rect(2, 2, rcLogMain.width, 16);
            Color ccache_contentColor = GUI.contentColor;
            Color ccache_bgcolor = GUI.backgroundColor;
            bool grayToggle = true;
            // Module counts are zeroed and rebuilt on each draw. The keys are copied first so the
            // loop does not enumerate the dictionary it writes to.
            var cacheModuleNames = LogModules.Keys.ToArray();
            foreach (var v in cacheModuleNames)
            {
                LogModules[v] = 0; // Clear count
            }
            int[] countLogType = new int[LogTypesNames.Length];
            LogEntry[] arLogEntries = LogEntries.ToArray();
            foreach (var v in arLogEntries)
            {
                // A null module is counted under the empty name, which the module list shows as
                // "<empty>".
                string moduleName = v.Module ?? string.Empty;
                if (LogModules.ContainsKey(moduleName))
                {
                    LogModules[moduleName]++;
                }
                else
                {
                    LogModules.Add(moduleName, 1);
                    // A module seen for the first time is made visible by default.
                    LogShow_Module.Add(moduleName);
                }

                // Hidden entries are skipped before the type counter, so the counts in the type
                // toggles include only drawn entries.
                if (!LogShow_Module.Contains(moduleName)) continue;
                if (v.IsLog && !LogShow_LogType.ContainsValue((int)v.LogType)) continue; // Logs with disabled logType

                // Rows alternate styles, starting with the plain style, because the flag starts
                // true and flips before the first row.
                grayToggle = !grayToggle;
                GUIStyle style = grayToggle ? Style_LogGray : Style_LogNormal;
                var gc_msgtext = v.lbMsg;

                // The shared style's text color is set per entry, just before its height is
                // measured and it is drawn.
                style.normal.textColor = v.Color;
                rcLogEntry.width = rcLogMain.width - 20;
                rcLogEntry.height = style.CalcHeight(gc_msgtext, rcLogEntry.width);
                GUI.Label(rcLogEntry, gc_msgtext, style);
                rcLogEntry.y += rcLogEntry.height;
                // Records the content height for the next frame's scroll rect, with the view
                // height as a floor.
                LogInnerHeight = rcLogEntry.y > rcLogMain.height ? (int)rcLogEntry.y : (int)rcLogMain.height;

                // counter
                countLogType[(int)v.LogType]++;
            }
            rcLogScroll.height = rcLogEntry.y + rcLogEntry.height;
            GUI.contentColor = ccache_contentColor;
            GUI.backgroundColor = ccache_bgcolor;
            GUI.EndScrollView();

            GUI.Box(rcMenuLogType, GUIContent.none);
            Rect rcText = new Rect(rcMenuLogType.x + 2, rcMenuLogType.y + 2, rcMenuLogType.width, Style_LogType.fontSize);
            
            int ri = 0;
            foreach (var v in LogTypesNames)
            {
                GUIContent btnContent = new GUIContent(v + " (" + countLogType[ri] + ")");
                // A type is checked when its name is in LogShow_LogType. Checking it re-adds the
                // name with its parsed enum value, and unchecking removes it.
                bool bk = LogShow_LogType.ContainsKey(v);
                bool bb = GUI.Toggle(rcText, bk, btnContent);
                if (bk != bb)
                {
                    if (bb)
                    {
                        LogShow_LogType.Add(v.ToString(), (int)Enum.Parse(typeof(LogType), v));
                    }
                    else
                    {
                        LogShow_LogType.Remove(v);
                    }
                }
                // Each toggle moves down by its measured height plus 5, the same spacing used to
                // size rcMenuLogType.
                rcText.y += Style_LogType.CalcHeight(btnContent, rcText.width) + 5;
                ri++;
            }

            LogAutoscroll = GUI.Toggle(rcOptions, LogAutoscroll, "Autoscroll");  // AutoScroll HERE

            rcLogModulesScroll.width = rcMenuLogModules.width - 20;
            rcLogScroll.height = LogModulesInnerHeight < rcMenuLogModules.height ? rcMenuLogModules.height : LogModulesInnerHeight; // vertical scroll or not
            m_LogModulesScrollPos = GUI.BeginScrollView(rcMenuLogModules, m_LogModulesScrollPos, rcLogModulesScroll, false, false);
            Rect rcModuleItem = new Rect(2, 2, rcMenuLogModules.width, 16);
            foreach (var v in LogModules)
            {
                // Module toggles work like the type toggles but on the LogShow_Module set, and
                // each shows its count from this frame.
                string moduleName = string.IsNullOrEmpty(v.Key) ? "<empty>" : v.Key;
                GUIContent btnContent = new GUIContent(moduleName + " (" + v.Value + ")");
                float htab = Style_LogModule.CalcHeight(btnContent, rcModuleItem.width) + 2;
                rcModuleItem.height = htab;
                bool bk = LogShow_Module.Contains(v.Key);
                bool bb = GUI.Toggle(rcModuleItem, bk, btnContent);
                if (bk != bb)
                {
                    if (bb)
                    {
                        LogShow_Module.Add(v.Key);
                    }
                    else
                    {
                        LogShow_Module.Remove(v.Key);
                    }
                }
                rcModuleItem.y += htab;

                // Like LogInnerHeight, this module-list height feeds the next frame and is never
                // below the view height.
                LogModulesInnerHeight = rcModuleItem.y > rcMenuLogModules.height ? (int)rcModuleItem.y : (int)rcMenuLogModules.height;
            }
            rcLogModulesScroll.height = rcModuleItem.y + rcModuleItem.height;
            GUI.EndScrollView();
            
            // The hint popup appears only while the command field has focus.
            if (GUI.GetNameOfFocusedControl() == tbLogName) // Commands hint popup
            {
                Rect popupRect = rcCmdLine;
                popupRect.y += rcCmdLine.height + 1;
                Rect popupBgRect = popupRect;
                // Each hint takes 16 px, so the background grows with the number of matches.
                popupBgRect.height = cmds_hints.Length*16;
                popupBgRect.y += 3;
                popupRect.x += 4;
                Texture2D texCache = GUI.skin.box.normal.background;
                // The skin's box background is swapped in only for this box and then restored, so
                // other boxes keep their look.
                GUI.skin.box.normal.background = PopupBackgroundTexture;
                GUI.Box(popupBgRect, string.Empty);
                GUI.skin.box.normal.background = texCache;
                int ri2 = 0;
                foreach (var v in cmds_hints)
                {
                    if (ri2 == LogCmdIndex) GUI.color = Color.green;
                    GUI.Label(popupRect, (ri2 == LogCmdIndex ? "->" : string.Empty) + v);
                    GUI.color = Color.white;
                    ri2++;
                    popupRect.y += 16;
                }
            }

            // "Run" button
            GUI.enabled = cmds_hints.Length!=0;

            var ev = Event.current; // for Enter key event

            // Enter is read from the raw KeyUp event while the command field has focus, as an
            // alternative to clicking Run.
            if (GUI.Button(rcCmdLineRun, "Run") || (ev.isKey && ev.type == EventType.KeyUp && ev.keyCode == KeyCode.Return && GUI.GetNameOfFocusedControl() == tbLogName))
            {
                // Text with a space runs as typed. A bare word runs the highlighted hint, so "he"
                // can run the first command starting with "he".
                if (CmdText.Contains(' '))
                {
                    RunCommand(CmdText);
                }
                else if (cmds_hints.Length > 0)
                {
                    RunCommand(cmds_hints[LogCmdIndex]);
                }
                // Clearing focus also hides the hint popup on the next draw.
                GUI.FocusControl(null);
            }
            else if (ev.isKey && ev.type == EventType.KeyDown && GUI.GetNameOfFocusedControl() == tbLogName)
            {
                if (ev.keyCode == KeyCode.DownArrow && cmds_hints.Length > 0)
                {
                    // Down and Up move the highlight one step, clamped to the range 0 to hint
                    // count minus 1.
                    LogCmdIndex = Math.Min(++LogCmdIndex, cmds_hints.Length - 1);
                }
                else if (ev.keyCode == KeyCode.UpArrow && cmds_hints.Length > 0)
                {
                    LogCmdIndex = Math.Max(--LogCmdIndex, 0);
                }
            }
            // Resets GUI.enabled so controls drawn after this page are not left disabled.
            GUI.enabled = true;
        }
    }
}
