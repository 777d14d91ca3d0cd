/*
 * Fetches game parameters for a user and game from the server and applies them, reporting to its
 * base class through two steps. AcquireData receives the ids given to Instance and sends a GET. On
 * a good reply it hands release managers and in-game parameters to separate handlers; each
 * handler's callback or catch block finishes one step whether it succeeds or fails. No reply, a
 * non-200 status or unparsable JSON skips all steps instead.
 */
using UnityEngine;
using System;
using QUADETRA.QUADETRALogger;
using QUADETRA.QUADETRAUtils;
using CockpitHttp = QUADETRA.QUADETRACockpit.CockpitHttp;
using Newtonsoft.Json.Linq;

namespace QUADETRA.QUADETRACockpit
{
	public partial class GameParameters : SyncObjectParams<GameParameters>
	{
		public GameParameters(){}

		public static GameParameters Instance(int userId, int gameId)
		{
			return InstanceP(userId, gameId);
		}

		protected override void Init ()
		{
			base.Init ();

			Logger.d(Logger.Type.Cockpit, "Initializing game parameters...");
			// One step each for release managers and in-game parameters.
			stepsToInitialize = 2;
		}

		protected override void AcquireData (params object[] args)
		{
			// args arrive in the order given to Instance: user id, then game id.
			int userId = (int)args[0];
			int gameId = (int)args[1];

			CockpitHttp.Get(Urls.GetGameParameters(userId, gameId),
				delegate(global::BestHTTP.HTTPRequest originalRequest, global::BestHTTP.HTTPResponse response)
				{
					if(response == null)
					{
						Logger.e(Logger.Type.Cockpit, "Get game parameters - response is null");
						SkipAllSteps();
						return;
					}

					if(response.StatusCode != 200)
					{
						Logger.e(Logger.Type.Cockpit, "Get game parameters response error - " + response.Message);
						SkipAllSteps();
						return;
					}

					try
					{
						JObject json = CockpitHttp.ParseJson(response.DataAsText);
						Logger.d(Logger.Type.Cockpit, json.ToString());

						try
						{
							JArray releaseManagers = (JArray)json["data"]["releaseManagers"]["elements"];
							InitReleaseManagers(releaseManagers, delegate(bool success)
							{
								StepFinished();
							});
						}
						catch(Exception e)
						{
							Logger.e(Logger.Type.Cockpit, "Unable to initialize release managers.\n" + e.Message);
							StepFinished();
						}

						try
						{
							JObject inGameParam = (JObject)json["data"]["inGameParameters"];
							InitInGameParameters(inGameParam, delegate()
							{
								StepFinished();
							});
						}
						catch(Exception e)
						{
							Logger.e(Logger.Type.Cockpit, "Unable to initialize in game parameters.\n" + e.Message);
							StepFinished();
						}
					}
					catch(Exception e)
					{
						Logger.e(Logger.Type.Cockpit, "Unable to initialize game parameters.\n" + e.Message);
						SkipAllSteps();
						return;
					}
				}, delegate(global::BestHTTP.HTTPRequest request)
				{
					// CockpitHttp hands the prepared request back here to be sent.
					request.Send();
				});
		}

		/// <summary>
		/// Returns the decremented count, which the caller must store since the int is a copy;
		/// callback(true) fires when the count reaches zero. Example: 1 becomes 0 and fires; 3
		/// becomes 2 and does not.
		/// </summary>
		private int CheckReleaseManagerCounter(int counter, OnReleaseManagerInitialized callback)
		{
			counter--;
			if(counter == 0 && callback != null)
			{
				callback(true);
			}

			return counter;
		}

		delegate void OnInGameParametersInitialized();
		delegate void OnReleaseManagerInitialized(bool success);

		/// <summary>
		/// Calls callback once on each way out: a missing or non-numeric lastUpdated, a stored
		/// timestamp that is already current, or after applying. Example: stored 500 with server
		/// 500 skips; server 600 applies every pair.
		/// </summary>
		private void InitInGameParameters(JObject inGameParameters, OnInGameParametersInitialized callback)
		{
			try
			{
				long lastUpdated;

				try
				{
					lastUpdated = long.Parse((string)inGameParameters["lastUpdated"]);
				}
				catch(Exception e)
				{
					if(callback != null)
					{
						callback();
					}

					return;
				}

				if(InGameParameters.LastUpdated >= lastUpdated)
				{
					Logger.d(Logger.Type.Cockpit, "InGameParameters are up to date");
					if(callback != null)
					{
						callback();
					}

					return;
				}

				JObject data = (JObject)inGameParameters["data"];
				// data holds named groups, and each group holds parameter objects carrying a name
				// and a value field.
				foreach(JProperty property in data.Children())
				{
					JObject parameterGroup = (JObject)property.Value;

					foreach(JProperty innerProperty in parameterGroup.Children())
					{
						JObject paramObj = (JObject)innerProperty.Value;

						InGameParameters.SetParam((string)paramObj["name"],
						                          (string)paramObj["value"]);
					}
				}

				// The timestamp is saved after the values, so parameters that fail partway are
				// applied again on the next fetch.
				InGameParameters.LastUpdated = lastUpdated;

				Logger.d(Logger.Type.Cockpit, "InGameParameters successfuly initialized");
			}
			catch(Exception e)
			{
				Logger.e(Logger.Type.Cockpit, "Init inGameParameters error - \n" + e.Message);
			}

			if(callback != null)
			{
				callback();
			}
		}
	}
}
