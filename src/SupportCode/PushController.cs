using System;
using UnityEngine;
using UnityEngine.iOS;

/// <summary>
/// The device's local notifications: when the game is paused, the village's timers (onPauseGame) and the rest
/// (onPauseGameOverride, whatever the mode) schedule theirs; when the player is back they are taken away.
/// </summary>
public class PushController : MonoBehaviour
{
    public delegate void OnPauseEventHandler();

    /// <summary>Raised on pause in the village</summary>
    public static event OnPauseEventHandler onPauseGame;
    /// <summary>Raised on pause in every mode</summary>
    public static event OnPauseEventHandler onPauseGameOverride;

    private static PushController instance;

    public static PushController Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject go = new GameObject("PushController");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<PushController>();
            }
            return instance;
        }
    }

    /// <summary>Asks the device for notifications and takes away those the player came back before</summary>
    public void Init()
    {
        NotificationServices.RegisterForNotifications(NotificationType.Alert | NotificationType.Badge | NotificationType.Sound);
        CancelAll();
    }

    /// <summary>A notification with the given text in the given seconds</summary>
    public void SceduleLocalNotification(string message, int seconds, bool sound = true)
    {
        LocalNotification notification = new LocalNotification();
        notification.fireDate = DateTime.Now.AddSeconds(seconds);
        notification.alertBody = message;
        notification.soundName = sound ? LocalNotification.defaultSoundName : null;
        NotificationServices.ScheduleLocalNotification(notification);
    }

    private void CancelAll()
    {
        NotificationServices.ClearLocalNotifications();
        NotificationServices.CancelAllLocalNotifications();
    }

    private void OnApplicationPause(bool pauseStatus)
    {
        CancelAll();
        if (!pauseStatus)
        {
            return;
        }
        if (Main.gameplayType == GameplayType.Village && onPauseGame != null)
        {
            onPauseGame();
        }
        if (onPauseGameOverride != null)
        {
            onPauseGameOverride();
        }
    }
}
