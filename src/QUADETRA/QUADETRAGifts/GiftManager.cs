using System;
using QUADETRA.QUADETRAExtendedPlayerPrefs;

namespace QUADETRA.QUADETRAGifts
{
	/// <summary>
	/// A free gift every GiftInterval of wall-clock time. The last collection (unix seconds) is kept
	/// in prefs under "GiftManager.LastCollected.<id>"; a player who never collected has a gift
	/// ready.
	/// </summary>
	public class GiftManager
	{
		public static readonly TimeSpan GiftInterval = TimeSpan.FromHours(6);

		private readonly string lastCollectedKey;

		public GiftManager(GiftsIdentifiers id)
		{
			lastCollectedKey = "GiftManager.LastCollected." + id;
		}

		public bool IsGiftReady()
		{
			return TimeLeftToGift() == TimeSpan.Zero;
		}

		public TimeSpan TimeLeftToGift()
		{
			long lastCollected = ExtendedPlayerPrefs.GetLong(lastCollectedKey, 0);
			if (lastCollected == 0)
			{
				return TimeSpan.Zero;
			}
			double now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() / 1000.0;
			TimeSpan left = TimeSpan.FromSeconds(lastCollected + GiftInterval.TotalSeconds - now);
			return left > TimeSpan.Zero ? left : TimeSpan.Zero;
		}

		public void CollectGift()
		{
			ExtendedPlayerPrefs.SetLong(lastCollectedKey, DateTimeOffset.UtcNow.ToUnixTimeSeconds());
			ExtendedPlayerPrefs.Flush();
			GiftLocalNotificationExtension.GiftCollected((float)GiftInterval.TotalSeconds);
		}
	}
}
