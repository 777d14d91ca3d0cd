// Stand-in for the app store's billing service: knows only the prices a test gives it and answers unpaid;
// restore answers the products it answered paid for.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace StandIns
{
	public static class StoreBilling
	{
		public static Dictionary<string, string> Prices = new Dictionary<string, string>();
		public static bool AnswersPaid;
		public static List<string> Purchases = new List<string>();
		static readonly HashSet<string> paidFor = new HashSet<string>();

		public static void RequestPrices(IEnumerable<string> productIds, Action<Dictionary<string, string>> done)
		{
			var known = new Dictionary<string, string>();
			foreach (var id in productIds)
			{
				if (Prices.TryGetValue(id, out var price))
				{
					known[id] = price;
				}
			}
			Engine.NextFrame(() => done(known));
		}

		public static void Purchase(string productId, Action<bool> done)
		{
			Purchases.Add(productId);
			var paid = AnswersPaid;
			if (paid)
			{
				paidFor.Add(productId);
			}
			Console.WriteLine("Store: purchase " + productId + (paid ? " paid" : " unpaid"));
			Engine.NextFrame(() => done(paid));
		}

		public static void Restore(Action<List<string>> done)
		{
			Console.WriteLine("Store: restore found " + (paidFor.Count == 0 ? "nothing" : string.Join(" ", paidFor)));
			done(new List<string>(paidFor));
		}
	}
}
