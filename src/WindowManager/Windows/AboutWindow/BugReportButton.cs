/*
 * Drives an in-game bug-report button. Clicking opens a confirm dialog, and confirming starts a
 * frame-driven sequence in Update: it waits one second, captures the screen through ScreenManager,
 * waits another second, then sends the typed text through DebugReport. The send result comes back
 * through evSendMessageResult and stays on screen for five seconds. While idle, the label shows
 * the current critical log count, and the bug icon is dimmed when that count is zero.
 */
using System;
using UnityEngine;
using JalleRia;

public class BugReportButton : DesaturingButtonScript
{
	public static BugReportButton instance;
	public GameObject messageWindow;
	public TextBoxWidthScript titleLabel;
	public CatlikeCoding.TextBox.TextBox bodyLabel;
	public ButtonScript okButton,cancelButton;
	public CatlikeCoding.TextBox.TextBox sendingInfo;
	public TutorialArrowAnimation arrowAnimation;
	public ScreenManager screenManager;
	public SpriteRenderer bugIcon;
	public InputFieldScript inputFieldScript;

	/// <summary>
	/// Sequence step read by Update: 0 idle, 1 waiting to capture, 2 waiting to send, 3 result
	/// arrived, 4 showing the result.
	/// </summary>
	private int status;
	private float timer;
	private bool lastSuccess,usingLabel;
	private Vector3 initialScale;
	/// <summary>
	/// Starts at the largest uint, so the first Update sees a change unless the count is exactly
	/// that value.
	/// </summary>
	private uint lastCritCount=0xFFFFFFFF;

	public override void Start()
	{
		// Setup only happens when the API key equals this literal and a DebugReport exists;
		// otherwise the whole parent object is destroyed.
		if(GameSparksSettings.ApiKey=="YOUR_GAMESPARKS_API_KEY" && DebugReport.Instance!=null)
		{
			messageWindow.SetActive(false);
			sendingInfo.SetTextWithRender(string.Empty);
			arrowAnimation.enabled=false;
			initialScale=gameObject.transform.localScale;
			OnClickMethod=OnClickBug;
			okButton.OnClickMethod=OnClickOk;
			cancelButton.OnClickMethod=OnClickCancel;
			screenManager.ManualStart();
			inputFieldScript.Text=string.Empty;
			inputFieldScript.OnAccept=(s)=>
			{
				inputFieldScript.Text=SpecialMath.BreakLongWords(s,16);
			};
			if(DebugReport.Instance!=null)
			{
				// Removing before adding keeps a single subscription if Start runs again.
				DebugReport.Instance.evSendMessageResult-=DebugReport_evSendMessageResult;
				DebugReport.Instance.evSendMessageResult+=DebugReport_evSendMessageResult;
			}
			instance=this;
		}
		else
		{
			DestroyImmediate(gameObject.transform.parent.gameObject);
		}
	}

	void DebugReport_evSendMessageResult (System.Exception t_Exception)
	{
		OnSendComplete(t_Exception==null);
	}

	private void OnClickBug()
	{
		titleLabel.SetText(Translate.Simple("Dialog.BugReportSendTitle"));
		bodyLabel.SetText(Translate.Multiline("Dialog.BugReportSendBody"));
		bodyLabel.RenderText();
		messageWindow.SetActive(true);
	}

	private void OnClickOk()
	{
		Disable();
		// Stops the critical-count display in Update from overwriting the sending text.
		usingLabel=true;
		sendingInfo.SetText("<near>Sending\nBug\nReport");
		sendingInfo.RenderText();
		arrowAnimation.enabled=true;
		messageWindow.SetActive(false);
		status=1;
		timer=0;
	}

	private void OnClickCancel()
	{
		messageWindow.SetActive(false);
	}

	private void Update()
	{
		if(!usingLabel && lastCritCount!=LogOld.GetCriticalCount())
		{
			lastCritCount=LogOld.GetCriticalCount();
			if(lastCritCount==0)
			{
				sendingInfo.SetText(string.Empty);
				bugIcon.color=new Color(1,1,1,0.5f);
			}
			else
			{
				sendingInfo.SetText(lastCritCount.ToString());
				bugIcon.color=new Color(1,1,1,1f);
			}
			sendingInfo.RenderText();
		}

		switch(status)
		{
		case 1:
		{
			timer+=Time.deltaTime;
			if(timer>=1)
			{
				status=2;
				timer=0;
				screenManager.TakeScreen();
			}
			break;
		}
		case 2:
		{
			timer+=Time.deltaTime;
			if(timer>=1)
			{
				status=0;
				timer=0;
				// status is already 0 here, so nothing advances until OnSendComplete sets it to 3.
				DebugReport.SendMessageToSupport(inputFieldScript.Text);
			}
			break;
		}
		case 3:
		{
			status=4;
			timer=0;
			arrowAnimation.enabled=false;
			// Restores the scale captured in Start.
			gameObject.transform.localScale=initialScale;
			Enable();
			if(lastSuccess)
			{
				sendingInfo.SetText("<near>Success\nMail Sent");
				sendingInfo.RenderText();
			}
			else
			{
				sendingInfo.SetText("<near>Failure\nMail Not Sent");
				sendingInfo.RenderText();
			}
			break;
		}
		case 4:
		{
			timer+=Time.deltaTime;
			if(timer>=5)
			{
				// status stays at 4; this only lets the count display resume on a later count
				// change.
				usingLabel=false;
			}
			break;
		}

		}
	}

	private void OnSendComplete(bool success)
	{
		lastSuccess=success;
		// UI changes are left to the next Update, which handles step 3.
		status=3;
	}
}
