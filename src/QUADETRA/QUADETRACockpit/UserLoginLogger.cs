/*
 * Sends one login record for the stored user to the server and logs whether it was accepted.
 * SaveLog needs a registered user id in CockpitPrefs; without one it logs an error and sends
 * nothing. The POST carries the current unix time in seconds, the device model and the app
 * version.
 */
using System;
using System.Collections.Generic;
using BestHTTP;
using QUADETRA.QUADETRALogger;
using QUADETRA.QUADETRAUtils;
using UnityEngine;

namespace QUADETRA.QUADETRACockpit
{
	/// <summary>
	/// Tells the server that the user logged in: when, from which device model and game version.
	/// </summary>
	public class UserLoginLogger : SyncObject<UserLoginLogger>
	{
		public void SaveLog()
		{
			int userId = CockpitPrefs.UserId;
			if (userId == User.USER_ID_DOES_NOT_EXIST)
			{
				Logger.e(Logger.Type.Cockpit, "Login log skipped - no registered user");
				return;
			}
			var parameters = new Dictionary<string, string>
			{
				{ "time", DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString() },
				{ "device", SystemInfo.deviceModel },
				{ "gameVersion", Application.version }
			};
			CockpitHttp.Post(Urls.PostUserLoginLogs(userId, CockpitPrefs.GameId), parameters, delegate(HTTPRequest request, HTTPResponse response)
			{
				AccessToken.Rejected(response);
				// Counts as saved only when a response arrived, its status is 200 and the parsed
				// JSON body reports success; anything else, including no response at all, is
				// logged as an error.
				bool saved = response != null && response.StatusCode == 200 && CockpitHttp.RequestSucceeded(CockpitHttp.ParseJson(response.DataAsText));
				if (saved)
				{
					Logger.d(Logger.Type.Cockpit, "Login log saved");
				}
				else
				{
					Logger.e(Logger.Type.Cockpit, "Unable to save login log");
				}
			}, delegate(HTTPRequest request)
			{
				// The second delegate is handed the prepared request and sends it.
				request.Send();
			});
		}
	}
}
