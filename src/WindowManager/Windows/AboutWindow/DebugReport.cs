using System;
using System.IO;
using System.Net.Mail;
using UnityEngine;

namespace JalleRia
{
	/// <summary>
	/// Sends the bug reports to the support and tells the result (evSendMessageResult: null, or what went wrong).
	/// The report is a mail (LogReporter.SendLog): the player's text, the game's info and the log.
	/// No mail server is reached from here: the mail is delivered into the BugReports folder of the persistent data.
	/// </summary>
	public class DebugReport : LORLEZASingleton<DebugReport>
	{
		public event Action<Exception> evSendMessageResult;

		public override void Recreate()
		{
		}

		public static void SendMessageToSupport(string t_Message)
		{
			LogReporter.SendLog("Bug Report", t_Message);
		}

		public void Send(MailMessage t_Mail)
		{
			Exception result = null;
			try
			{
				string folder = Path.Combine(Application.persistentDataPath, "BugReports");
				Directory.CreateDirectory(folder);
				string file = Path.Combine(folder, DateTime.Now.ToString("yyyy-MM-dd HH-mm-ss-fff") + ".html");
				File.WriteAllText(file, "<!-- " + t_Mail.Subject + " -->\n" + t_Mail.Body);
				Log.Msg("Bug report written to " + file);
			}
			catch (Exception e)
			{
				result = e;
				Log.Error("Bug report not sent: " + e.Message);
			}

			if (evSendMessageResult != null)
			{
				evSendMessageResult(result);
			}
		}
	}
}
