using System;
using System.Collections.Generic;
using QUADETRA.QUADETRACockpit;
using QUADETRA.QUADETRALogger;
using StandIns;

namespace QUADETRA.QUADETRANative
{
	/// <summary>
	/// Local notifications. Asked-for ones are kept with their due time, handed to the device when
	/// the app leaves (with the time still left) and cancelled there when it returns.
	/// </summary>
	public static class LocalNotificationManager
	{
		private class Pending
		{
			public string Title;
			public string Text;
			public DateTime Due;
		}

		private static readonly List<Pending> pending = new List<Pending>();

		/// <summary>
		/// A newer notification with the same title replaces the older one.
		/// </summary>
		public static void ScheduleNotification(string title, string text, float delaySecs)
		{
			pending.RemoveAll(p => p.Title == title);
			pending.Add(new Pending { Title = title, Text = text, Due = DateTime.UtcNow.AddSeconds(delaySecs) });
		}

		public static void Schedule()
		{
			DateTime now = DateTime.UtcNow;
			pending.RemoveAll(p => p.Due <= now);
			foreach (Pending p in pending)
			{
				DeviceServices.ScheduleNotification(p.Title, p.Text, (float)Math.Ceiling((p.Due - now).TotalSeconds));
			}
		}

		public static void Unschedule()
		{
			DeviceServices.CancelAllNotifications();
			Logger.d(Logger.Type.Cockpit, "Local notifications cancelled");
		}

		/// <summary>
		/// Asks the player once; the answer is left to the device.
		/// </summary>
		public static void RequestPermissions()
		{
			if (CockpitPrefs.RegisteredForNotifications)
			{
				return;
			}
			DeviceServices.RequestNotificationPermission();
			CockpitPrefs.RegisteredForNotifications = true;
		}
	}
}
