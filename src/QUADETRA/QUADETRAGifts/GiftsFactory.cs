/*
 * Caches one GiftManager per identifier, so every caller asking for an id shares the same instance
 * and the same stored timer.
 */
using System.Collections.Generic;

namespace QUADETRA.QUADETRAGifts
{
	/// <summary>
	/// Hands out one GiftManager per identifier.
	/// </summary>
	public static class GiftsFactory
	{
		private static readonly Dictionary<GiftsIdentifiers, GiftManager> managers = new Dictionary<GiftsIdentifiers, GiftManager>();

		public static GiftManager GetGiftManager(GiftsIdentifiers id)
		{
			// The lock makes the lookup and insert one step across threads.
			lock (managers)
			{
				GiftManager manager;
				if (!managers.TryGetValue(id, out manager))
				{
					manager = new GiftManager(id);
					managers[id] = manager;
				}
				return manager;
			}
		}
	}
}
