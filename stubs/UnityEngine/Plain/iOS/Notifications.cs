// Stands in for Unity's UnityEngine.iOS local notifications: the device shows nothing; scheduled notifications are only kept.
using System;
using System.Collections.Generic;

namespace UnityEngine.iOS
{
	[Flags]
	public enum NotificationType { None = 0, Badge = 1, Sound = 2, Alert = 4 }

	public sealed class LocalNotification
	{
		public static string defaultSoundName = "default";
		public DateTime fireDate { get; set; }
		public string alertBody { get; set; }
		public string soundName { get; set; }
	}

	public static class NotificationServices
	{
		static readonly List<LocalNotification> scheduled = new List<LocalNotification>();

		/// <summary>
		/// Shows no permission prompt, where Unity's asks the user on iOS.
		/// </summary>
		public static void RegisterForNotifications(NotificationType notificationTypes) { }
		public static void ScheduleLocalNotification(LocalNotification notification) { scheduled.Add(notification); }
		public static void CancelAllLocalNotifications() { scheduled.Clear(); }
		public static void ClearLocalNotifications() { }
	}
}
