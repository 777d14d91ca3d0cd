using System;
using BestHTTP;
using Newtonsoft.Json.Linq;
using QUADETRA.QUADETRALogger;
using QUADETRA.QUADETRAUtils;

namespace QUADETRA.QUADETRACockpit
{
	/// <summary>
	/// The game's record on the server, fetched by display name and kept in CockpitPrefs; a failed
	/// fetch keeps the stored values. The step finishes either way.
	/// </summary>
	public class Game : SyncObject<Game>
	{
		public int Id
		{
			get { return CockpitPrefs.GameId; }
		}

		public string Platform
		{
			get { return CockpitPrefs.GamePlatform; }
		}

		private bool retried;

		protected override void AcquireData()
		{
			Logger.d(Logger.Type.Cockpit, "Initializing game...");
			CockpitHttp.Get(Urls.GetGameInfo(CockpitPrefs.GameDisplayName), delegate(HTTPRequest request, HTTPResponse response)
			{
				// The first request of a start: a stale stored token is renewed here, once.
				if (AccessToken.Rejected(response) && !retried)
				{
					retried = true;
					AcquireData();
					return;
				}
				try
				{
					JToken data = CockpitAnswer.Data(response);
					CockpitPrefs.GameId = (int)data["id"];
					CockpitPrefs.GameName = Str(data["name"]);
					CockpitPrefs.GameDisplayName = Str(data["displayName"]);
					CockpitPrefs.GameAcronym = Str(data["acronym"]);
					CockpitPrefs.GameOrientation = Str(data["orientation"]);
					CockpitPrefs.GamePlatform = Str(data["platform"]);
					CockpitPrefs.GameAppId = Str(data["appId"]);
					CockpitPrefs.GameAppAddress = Str(data["appAddress"]);
					CockpitPrefs.GameStoreUrl = Str(data["storeUrl"]);
				}
				catch (Exception e)
				{
					Logger.e(Logger.Type.Cockpit, "Get game info failed, keeping stored values - " + e.Message);
				}
				StepFinished();
			}, delegate(HTTPRequest request)
			{
				request.Send();
			});
		}

		private static string Str(JToken token)
		{
			return token == null ? string.Empty : token.ToString();
		}
	}
}
