using UnityEngine;
using System.Collections.Generic;

public class AttendanceManager
{
	private static AttendanceManager instance;
	private AttendanceManager() { }

	private bool tryToOpenSelf;
	private bool isLoaded;
	private int dailyDay;
	private bool collectedToday;

	public static int DailyDay { get { return instance.dailyDay; } }
	public static bool CollectedToday { get { return instance.collectedToday; } }

	private float verifyCooldown = 1f;

	public static void Reset()
	{
		instance = new AttendanceManager();
	}

	public static void Update()
	{
		instance.verifyCooldown -= Time.unscaledDeltaTime;

		if (instance.tryToOpenSelf == true &&
			WindowManager.CurrentWindow == WindowType.NONE &&
			Tutorial.isTutorial == false &&
			SpeechBubble.IsVisible == false &&
			instance.isLoaded == true &&
			GUIIconManager.CanAutoshowAttendance() &&
			Main.gameplayType == GameplayType.Village)
		{
			if (instance.verifyCooldown <= 0f)
				WindowManager.OpenWindow(WindowType.ATTENDANCE, true);
		}
		else
		{ 
			// Cooldown to allow other windows to be safty closed and to give the collect reward GS request
			// some extra time to be sent without the inconvenience of it clicking the attendance window on open.
			instance.verifyCooldown = 1f; 
		}
	}

	public static void Load(IDictionary<string, object> json)
	{
		instance.dailyDay = SpecialMath.ToInt(json["Day"], 0);
		instance.collectedToday = SpecialMath.ToBool(json["CollectedToday"]);

		if (instance.collectedToday == false)
			instance.tryToOpenSelf = true;
	}

	public static void OnGameLoadCompleted()
	{
		instance.isLoaded = true;
	}

	public static void OnAttendanceWindowOpen()
	{
		instance.tryToOpenSelf = false;
	}

	public static void OnClickCollect()
	{
		instance.collectedToday = true;
		instance.dailyDay++;
	}
}
