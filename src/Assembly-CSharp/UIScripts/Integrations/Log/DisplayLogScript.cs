/*
 * Shows a short log overlay in a text box each frame, but blanks it while the "Log" element is
 * active. Up to five critical entries are pinned as a numbered list on top, and recent entries
 * follow below a divider. A critical entry is pinned once it appears in the recent list and is
 * never removed.
 */
using UnityEngine;
using System.Collections.Generic;
using CatlikeCoding.TextBox;

public class DisplayLogScript : MonoBehaviour
{
    public TextBox textbox;

    private LinkedList<LogOld.InnerCode.MyLittleLog> first5Crits = new LinkedList<LogOld.InnerCode.MyLittleLog>();

    private void Update()
    {
        LogScript l = ElementManager.GetIfContains<LogScript>("Log");
        if (l != null && l.gameObject.activeSelf)
        {
            textbox.SetText(string.Empty);
            textbox.RenderText();
            return;
        }

        LogOld.InnerCode.MyLittleLog[] arr = LogOld.InnerCode.ToArray();
        System.Text.StringBuilder strBuilder = new System.Text.StringBuilder();

        // Starts at 10 and drops by one per pinned entry, so the number shown runs 1, 2, 3… and
        // the recent list gets shorter as more entries are pinned.
        int maxCharHeadLimit = 10;
        foreach (LogOld.InnerCode.MyLittleLog critLog in first5Crits)
        {
            --maxCharHeadLimit;
            strBuilder.Append("<magenta>#");
            strBuilder.Append(10 - maxCharHeadLimit);
            strBuilder.Append("= </>");
            strBuilder.Append(critLog.RawTimestamp);
            strBuilder.Append(": ");
            strBuilder.AppendLine(critLog.Message);
        }
        strBuilder.AppendLine("<magenta>------------------</>");

        // Prints from index maxCharHeadLimit down to 0, so it shows one more line than the limit.
        // With two pinned entries, arr[8] through arr[0] give nine lines. An empty array gives -1,
        // and the loop does not run.
        for (int i = Mathf.Min(maxCharHeadLimit, arr.Length - 1); i >= 0; --i)
        {
            strBuilder.Append("<main>");
            strBuilder.Append(arr[i].RawTimestamp);
            strBuilder.Append("</>: ");
            strBuilder.AppendLine(arr[i].ShortMessage);

            if (arr[i].Channel == LogOld.InnerCode.Channel.CRITICAL && first5Crits.Count < 5 && !first5Crits.Contains(arr[i]))
            {
                first5Crits.AddLast(arr[i]);
            }
        }

        // Drops the last character of the final line break.
        if (strBuilder.Length > 1)
        {
            strBuilder.Remove(strBuilder.Length - 1, 1);
        }

        textbox.SetText(strBuilder.ToString());
        textbox.RenderText();
    }
}
