/*
 * Uses Unity's Java bridge to check Android runtime permissions and to open the app's system
 * settings page. Both methods first fetch the current Unity activity and its application context
 * before calling into Android classes, so they only work in an Android player.
 */
using System;
using UnityEngine;

public class AndroidHelper
{
	/// <summary>
	/// Member names match the android.permission constants, because CheckPermissions builds each
	/// permission string from the member's ToString.
	/// </summary>
	public enum Permission
	{ 
		READ_CALENDAR,
		WRITE_CALENDAR,
		CAMERA,
		READ_CONTACTS,
		WRITE_CONTACTS,
		GET_ACCOUNTS,
		ACCESS_FINE_LOCATION,
		ACCESS_COARSE_LOCATION,
		RECORD_AUDIO,
		READ_PHONE_STATE,
		CALL_PHONE,
		READ_CALL_LOG,
		WRITE_CALL_LOG,
		ADD_VOICEMAIL,
		USE_SIP,
		PROCESS_OUTGOING_CALLS,
		BODY_SENSORS,
		SEND_SMS,
		RECEIVE_SMS,
		READ_SMS,
		RECEIVE_WAP_PUSH,
		RECEIVE_MMS,
		READ_EXTERNAL_STORAGE,
		WRITE_EXTERNAL_STORAGE
	}
	/// <summary>
	/// Value of Android's Intent.FLAG_ACTIVITY_NEW_TASK, passed to addFlags.
	/// </summary>
	public const int FLAG_ACTIVITY_NEW_TASK = 0x10000000;

	public static bool CheckPermissions(Permission[] permissions)
	{
		AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		AndroidJavaObject applicationContext = currentActivity.Call<AndroidJavaObject>("getApplicationContext");

		// This is the support-library PermissionChecker, so that library has to be part of the
		// build.
		AndroidJavaClass permissionchecker = new AndroidJavaClass("android.support.v4.content.PermissionChecker");

		foreach(var p in permissions)
		{
			int result = permissionchecker.CallStatic<int>("checkSelfPermission", applicationContext, "android.permission." + p.ToString());
			// Returns false at the first result of -1 (denied) and logs that permission's name; an
			// empty array returns true.
			if (result == -1)
			{
				Debug.LogWarning(p.ToString());
				return false;
			}
		}
		return true;
	}

	public static void OpenApplicationDetails(bool showInNewWindow = true)
	{
		AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		AndroidJavaObject applicationContext = currentActivity.Call<AndroidJavaObject>("getApplicationContext");

		AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent", new object[] { "android.settings.APPLICATION_DETAILS_SETTINGS" });
		AndroidJavaClass uri = new AndroidJavaClass("android.net.Uri");
		String packageName = applicationContext.Call<String>("getPackageName");
		string uriString = "package";
		// Builds a package: URI from the app's package name with no fragment, which tells the
		// details-settings intent which app's page to show.
		AndroidJavaObject myUri = uri.CallStatic<AndroidJavaObject>("fromParts", new object[] { uriString, packageName, null });
		intentObject = intentObject.Call<AndroidJavaObject>("setData", myUri);
		// NEW_TASK lets the settings screen start in its own task.
		if (showInNewWindow == true)
			intentObject = intentObject.Call<AndroidJavaObject>("addFlags", FLAG_ACTIVITY_NEW_TASK);

		currentActivity.Call("startActivity", intentObject);
	}
}
