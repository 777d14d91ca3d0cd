// Stand-in for the phone's own services: share sheet, native dialog, local notifications and permissions.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace StandIns
{
	public static class DeviceServices
	{
		public static List<string> Shared = new List<string>();
		public static List<string> ScheduledNotifications = new List<string>();
		public static int CancelledCount;
		public static HashSet<string> GrantedPermissions = new HashSet<string>();
		public static string OpenDialog;
		private static Action dialogPressed;

		public static void Share(string text)
		{
			Shared.Add(text);
			Console.WriteLine("Share: " + text);
		}

		public static void ShowDialog(string title, string message, string button, Action pressed)
		{
			Console.WriteLine("Dialog: " + title + " | " + message + " [" + button + "]");
			OpenDialog = title;
			dialogPressed = pressed;
		}

		public static bool PressDialogButton()
		{
			if (OpenDialog == null)
			{
				return false;
			}
			var pressed = dialogPressed;
			OpenDialog = null;
			dialogPressed = null;
			pressed?.Invoke();
			return true;
		}

		public static void ScheduleNotification(string title, string text, float delaySeconds)
		{
			var entry = title + "|" + text + "|" + delaySeconds.ToString(CultureInfo.InvariantCulture);
			ScheduledNotifications.Add(entry);
			Console.WriteLine("Notification scheduled: " + entry);
		}

		public static void CancelAllNotifications()
		{
			CancelledCount++;
			ScheduledNotifications.Clear();
		}

		public static bool RequestNotificationPermission()
		{
			return IsPermissionGranted("notifications");
		}

		public static bool IsPermissionGranted(string permission)
		{
			return GrantedPermissions.Contains(permission);
		}
	}
}
