/*
 * Fetches a user's promotions for a game and stores the response's lastUpdated value in
 * CockpitPrefs. Instance passes the user and game ids to InstanceP, so a call with different ids
 * fetches again.
 */
using System;
using BestHTTP;
using Newtonsoft.Json.Linq;
using QUADETRA.QUADETRACockpit;
using QUADETRA.QUADETRALogger;
using QUADETRA.QUADETRAUtils;

namespace QUADETRA.QUADETRAPromotion
{
	/// <summary>
	/// Fetches the user's promotions and keeps their last-updated time; its step finishes either way.
	/// </summary>
	public class AdsUpdater : SyncObjectParams<AdsUpdater>
	{
		public static AdsUpdater Instance(int userId, int gameId)
		{
			return InstanceP(userId, gameId);
		}

		protected override void AcquireData(params object[] args)
		{
			// args[0] is the user id and args[1] the game id, both unboxed as int.
			CockpitHttp.Get(Urls.GetUserPromotions((int)args[0], (int)args[1]), delegate(HTTPRequest request, HTTPResponse response)
			{
				AccessToken.Rejected(response);
				try
				{
					JToken data = CockpitAnswer.Data(response);
					CockpitPrefs.PromotionsLastUpdated = (long)data["lastUpdated"];
				}
				catch (Exception e)
				{
					Logger.e(Logger.Type.Cockpit, "Unable to update promotions - " + e.Message);
				}
				// This sits outside the try, so a failed response or a missing field still
				// completes the step.
				StepFinished();
			}, delegate(HTTPRequest request)
			{
				request.Send();
			});
		}
	}
}
