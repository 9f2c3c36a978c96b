using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Text;
using JalleRia;

/// <summary>
/// Writes the log as HTML, for the local log files (LogLocalWriter) and the bug reports sent to the support (SendLog).
/// </summary>
public static class LogReporter
{
    public static void CreateHeader(ref StringBuilder builder)
    {
        builder.AppendLine("<!DOCTYPE html>");
        builder.AppendLine("<html><head><meta charset=\"utf-8\"><title>" + TrackedBundleVersion.bundleIdentifier + " log</title>");
        builder.AppendLine("<style>body{background:#222;font-family:monospace;color:#FFFFFF} .a{background:#2C2C2C} .b{background:#222} #ud{color:#CACDCF} .m{display:none;padding-left:2em}</style>");
        builder.AppendLine("<script>function t(id){var e=document.getElementById(id);e.style.display=e.style.display=='block'?'none':'block';}</script>");
        builder.AppendLine("</head><body>");
    }

    /// <summary>
    /// Appends one entry: its first line, and the other lines with its stack trace in a block that opens on click.
    /// Rows alternate their background with formatSwapper; linesCount counts the lines written; multiplyId numbers the blocks.
    /// </summary>
    public static void FormatLog(LogOld.InnerCode.MyLittleLog log, ref StringBuilder builder, ref bool formatSwapper, ref int linesCount, ref int multiplyId)
    {
        formatSwapper = !formatSwapper;
        string[] lines = LogOld.InnerCode.DesatureString(log.RawMessage).Split('\n');
        linesCount += lines.Length;

        builder.Append("<div class=\"" + (formatSwapper ? "a" : "b") + "\" style=\"color:" + LogOld.InnerCode.ColorifyHTML(log.Channel) + "\">");
        builder.Append(WebUtility.HtmlEncode(log.RawTimestamp) + ": " + WebUtility.HtmlEncode(lines[0]));
        if (lines.Length > 1 || !string.IsNullOrEmpty(log.StackTrace))
        {
            string id = "m" + multiplyId++;
            builder.Append(" <a href=\"#\" onclick=\"t('" + id + "');return false;\">[...]</a><div class=\"m\" id=\"" + id + "\">");
            builder.Append(WebUtility.HtmlEncode(string.Join("\n", lines.Skip(1).ToArray())).Replace("\n", "<br>"));
            if (!string.IsNullOrEmpty(log.StackTrace))
            {
                builder.Append("<br>" + WebUtility.HtmlEncode(log.StackTrace).Replace("\n", "<br>"));
            }
            builder.Append("</div>");
        }
        builder.AppendLine("</div>");
    }

    /// <summary>
    /// Sends a bug report: the title and the player's text, the game's info that the user support modules add, and the whole log kept in memory.
    /// </summary>
    public static void SendLog(string title, string body)
    {
        StringBuilder builder = new StringBuilder();
        CreateHeader(ref builder);
        builder.AppendLine("<h1>" + WebUtility.HtmlEncode(title) + "</h1>");
        builder.AppendLine("<p>" + WebUtility.HtmlEncode(body).Replace("\n", "<br>") + "</p>");

        MailMessage mail = new MailMessage();
        mail.Subject = title;
        mail.IsBodyHtml = true;
        mail.Body = builder.ToString();
        DebugCore.FillMail(mail);

        builder = new StringBuilder();
        builder.AppendLine("<h1>Stack:</h1>");
        builder.AppendLine("<div id=\"st\">");
        bool formatSwapper = false;
        int linesCount = 0;
        int multiplyId = 1;
        // the memory gives the newest first: the report reads from the oldest
        foreach (LogOld.InnerCode.MyLittleLog log in LogOld.InnerCode.ToArray().Reverse())
        {
            FormatLog(log, ref builder, ref formatSwapper, ref linesCount, ref multiplyId);
        }
        builder.AppendLine("</div></body></html>");
        mail.Body += builder.ToString();

        DebugReport.Instance.Send(mail);
    }
}
