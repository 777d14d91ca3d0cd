using System;
using System.Collections.Generic;
using StandIns;

namespace QUADETRA.POAIAP
{
	/// <summary>
	/// In-app purchases over the app store's billing: prices, purchases and restores, with the
	/// store ids taken from IAPAndroidProductIdDict.
	/// </summary>
	public static class IAP
	{
		private static readonly Dictionary<string, string> prices = new Dictionary<string, string>();

		public static void RequestProductData()
		{
			StoreBilling.RequestPrices(IAPAndroidProductIdDict.ProductEnumToProductId.Values, delegate(Dictionary<string, string> answer)
			{
				foreach (KeyValuePair<string, string> price in answer)
				{
					prices[price.Key] = price.Value;
				}
			});
		}

		/// <summary>
		/// Fills the dictionary with product id to localised price (the kept ones at once, then the
		/// store's answer), then calls done (may be null).
		/// </summary>
		public static void RequestProductPrices(Dictionary<string, string> productPrices, Action done)
		{
			foreach (KeyValuePair<string, string> price in prices)
			{
				productPrices[price.Key] = price.Value;
			}
			StoreBilling.RequestPrices(IAPAndroidProductIdDict.ProductEnumToProductId.Values, delegate(Dictionary<string, string> answer)
			{
				foreach (KeyValuePair<string, string> price in answer)
				{
					prices[price.Key] = price.Value;
					productPrices[price.Key] = price.Value;
				}
				if (done != null)
				{
					done();
				}
			});
		}

		public static void Purchase(IAPProductEnum product, Action<bool> done)
		{
			string productId;
			if (!IAPAndroidProductIdDict.ProductEnumToProductId.TryGetValue(product, out productId))
			{
				done(false);
				return;
			}
			StoreBilling.Purchase(productId, done);
		}

		public static void RestorePurchases(Action<List<string>> done)
		{
			StoreBilling.Restore(done);
		}
	}
}
