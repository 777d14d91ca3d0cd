using System;
using QUADETRA.QUADETRACockpit;

namespace QUADETRA.QUADETRAGifts
{
	/// <summary>
	/// After a gift is collected, schedules the "gift ready" notice for when the next one is due.
	/// The first time, notification permission is asked for first; OnBeforePresentingDialog is
	/// raised just before that permission dialog.
	/// </summary>
	public static class GiftLocalNotificationExtension
	{
		public const string NotificationTitle = "Free gift";
		public const string NotificationText = "Your free gift is ready! Come and open it.";

		public static event Action OnBeforePresentingDialog;

		internal static void GiftCollected(float secondsToNextGift)
		{
			if (!CockpitPrefs.RegisteredForNotifications)
			{
				Action handlers = OnBeforePresentingDialog;
				if (handlers != null)
				{
					handlers();
				}
				Cockpit.RequestNotificationPermissions();
			}
			Cockpit.ScheduleNotification(NotificationTitle, NotificationText, secondsToNextGift);
		}
	}
}
