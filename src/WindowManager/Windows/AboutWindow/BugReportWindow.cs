/*
 * Window for writing a free-text bug report. Each frame it rebuilds a summary title from the
 * sender tag, the critical log count and the body. Sending asks for confirmation first, then
 * passes that title and body to LogReporter.SendLog.
 */
using UnityEngine;

public class BugReportWindow : GenericWindow
{
	public TextBoxWidthScript titleLabel,bodyField;
	public ButtonScript sendButton;

	private string sender;

	public override void OnWindowManagerStart()
	{
		bodyField.SetText(string.Empty);
		sendButton.OnClickMethod=()=>
		{
			DialogWindow.AddMessage(Translate.Simple("Dialog.BugReportSendTitle"),
									Translate.Multiline("Dialog.BugReportSendBody"),
									()=>
									{
										WindowManager.CloseWindow();
										LogReporter.SendLog(titleLabel.Text,bodyField.Text);
										bodyField.SetText(string.Empty);
									},
									true);
		};
	}

	public override void BeforeWindowIsShown ()
	{
		Title=Translate.Simple("BugReportWindow.Title");
		// The sender tag is the nick when one is set, otherwise a name derived from the user ID,
		// wrapped in brackets.
		sender="["+((GameData.Player!=null && GameData.Player.IsNickSet) ? GameData.Player.Nick : SpecialMath.GenerateAnonymousName(GlobalController.Instance.UserID))+"]";
	}

	private void Update()
	{
		bool empty=bodyField.Text.Length==0;

		if(empty)
		{
			// With no errors the two pieces join into "...Empty Bug Report Without Any Error.".
			titleLabel.SetText(sender+" Empty Bug Report With"+(LogOld.GetCriticalCount()>0 ? " "+LogOld.GetCriticalCount()+" Error(s)." : "out Any Error."));
		}
		else
		{
			string tempText;
			// A 25-character body shows its first 18 characters plus ".."; a body of up to 20
			// characters is shown whole.
			if(bodyField.Text.Length>20)
			{
				tempText=bodyField.Text.Substring(0,18)+"..";
			}
			else
			{
				tempText=bodyField.Text;
			}
			titleLabel.SetText(sender+" "+(LogOld.GetCriticalCount()>0 ? LogOld.GetCriticalCount()+" Error(s)" : "No Error")+" : "+tempText);
		}
	}
}
