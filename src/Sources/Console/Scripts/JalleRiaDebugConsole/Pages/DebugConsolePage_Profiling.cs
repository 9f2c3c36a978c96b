/*
 * Builds a plain-text summary of frame rate and memory figures and shows it locally in a scroll
 * view or hands it to DrawRemote as a string. The text is rebuilt from current values on every
 * call, so the display always reflects the latest readings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
namespace JalleRia.Console.Pages
{
    // Console Page for display profiling info
    public class DebugConsolePage_Profiling : DebugConsolePageBase
    {        
        // Log page name
        GUIContent lbName = new GUIContent("Profiling");

        // Vector for ScrollPosition
        Vector2 lbScrollPos;

        public DebugConsolePage_Profiling()
        {}

        public override GUIContent GetName()
        {
            return lbName;
        }

        public override void DrawLocal(Rect t_Rc)
        {
            GUIContent profilingText = new GUIContent(GetText());
            // The label rect is sized to the whole text, so the scroll view scrolls in either
            // direction when the text is larger than the page.
            Rect profilingRect = new Rect(Vector2.zero, GUI.skin.label.CalcSize(profilingText));
            lbScrollPos = GUI.BeginScrollView(t_Rc, lbScrollPos, profilingRect, false, false);

            GUI.Label(profilingRect, profilingText);

            GUI.EndScrollView();
        }

        public override string DrawRemote()
        {
            return GetText();
        }

        string GetText()
        {
            var sb = new StringBuilder();
            // FPS figures come from LORLEZAProfiling; the memory lines are raw byte counts from
            // Unity's Profiler.
            sb.Append("FPS median :"); sb.AppendLine(LORLEZAProfiling.FPS_Median.ToString());
            sb.Append("FPS current :"); sb.AppendLine(LORLEZAProfiling.FPS_Current.ToString());
            sb.Append("----\nMono used size:"); sb.AppendLine(Profiler.GetMonoUsedSize().ToString());
            sb.Append("Total allocated memory :"); sb.AppendLine(Profiler.GetTotalAllocatedMemory().ToString());
            sb.Append("Total reserved memory :"); sb.AppendLine(Profiler.GetTotalReservedMemory().ToString());
            sb.Append("Unused reserved memory :"); sb.AppendLine(Profiler.GetTotalUnusedReservedMemory().ToString());
            // Applies the log page's 14999-character cap by removing everything past that index.
            if (sb.Length > DebugConsolePage_Log.MaxCharsAtString)
            {
                sb.Remove(DebugConsolePage_Log.MaxCharsAtString, sb.Length - DebugConsolePage_Log.MaxCharsAtString);
            }
            return sb.ToString();
        }
    }
}
