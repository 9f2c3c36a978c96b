/*
 * Thin static bridge to an Android Java class: Init creates the AndroidJavaClass once, and every
 * method except GetDeviceOS calls a static Java method on it, so Init has to run first. Enum
 * arguments go to Java as their int values, so InfoType.MODEL is sent as 2.
 */
using UnityEngine;

public class LORLEZAExternalPluginsWrapper : MonoBehaviour
{
	private const string className = "com.dalvorio.aglhelper.worldclash.HelperActivity";

	private static AndroidJavaClass activityClass;

	public enum AccountType { GOOGLE, SAMSUNG, AMAZON };
	public enum InfoType { MANUFACTURER, BRAND, MODEL, PRODUCT, DEVICE, RELEASE, SDK_INT };
	
	// Use this for initialization
	public static void Init()
	{
		if (activityClass == null)
			activityClass = new AndroidJavaClass(className);
	}
	
	public static string GetMMC()
	{
		return activityClass.CallStatic<string>("GetMMC");
	}

	public static string GetMNC()
	{
		return activityClass.CallStatic<string>("GetMNC");
	}

	public static string GetDeepLink()
	{
		// The Java method called here is GetCode.
		return activityClass.CallStatic<string>("GetCode");
	}

	public static bool AccountExists(AccountType accountType = AccountType.GOOGLE)
	{
		return activityClass.CallStatic<bool>("AccountExists", (int)accountType);
	}

	public static string GetInfo(InfoType infoType = InfoType.MANUFACTURER)
	{
		// The returned text is upper-cased before it is handed back.
		return activityClass.CallStatic<string>("GetInfo", (int)infoType).ToUpper();
	}

	public static string GetDeviceOS()
	{
		// A constant that makes no Java call.
		return "Android";
	}
}
