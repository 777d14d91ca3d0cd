using System;
using System.Collections.Generic;
using BestHTTP;
using Newtonsoft.Json.Linq;
using QUADETRA.QUADETRALogger;

namespace QUADETRA.QUADETRACockpit
{
	/// <summary>
	/// The server's access token: the stored one while it is live, else a new one from the auth
	/// endpoint. Calls made while that request is out wait for its answer. A failure answers (null, 0).
	/// </summary>
	public class AccessToken
	{
		public delegate void OnAccessTokenObtained(string token, long expirationDate);

		/// <summary>
		/// A token this close to its expiry (seconds) is renewed rather than used.
		/// </summary>
		private const long EXPIRY_MARGIN = 60;

		static AccessToken instance;
		private readonly List<OnAccessTokenObtained> waiting = new List<OnAccessTokenObtained>();

		public static AccessToken Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new AccessToken();
				}
				return instance;
			}
		}

		public void Obtain(OnAccessTokenObtained callback)
		{
			string token;
			long expiration;
			bool live;
			lock (waiting)
			{
				token = CockpitPrefs.AccessToken;
				expiration = CockpitPrefs.AccessTokenExpirationDate;
				live = !string.IsNullOrEmpty(token) && expiration > DateTimeOffset.UtcNow.ToUnixTimeSeconds() + EXPIRY_MARGIN;
				if (!live)
				{
					waiting.Add(callback);
					if (waiting.Count > 1)
					{
						return;
					}
				}
			}
			if (live)
			{
				callback(token, expiration);
				return;
			}
			// Sent without the auth header, so CockpitHttp does not come back here.
			CockpitHttp.Post(Urls.GenerateAccessToken(), OnTokenAnswer, delegate(HTTPRequest request)
			{
				request.Send();
			}, false);
		}

		/// <summary>
		/// True when the server turned the request's token down (HTTP 401); the stored token is then
		/// dropped so the next Obtain asks for a new one (tokens die with a server restart).
		/// </summary>
		public static bool Rejected(HTTPResponse response)
		{
			if (response == null || response.StatusCode != 401)
			{
				return false;
			}
			lock (Instance.waiting)
			{
				CockpitPrefs.AccessTokenExpirationDate = 0;
			}
			return true;
		}

		private void OnTokenAnswer(HTTPRequest request, HTTPResponse response)
		{
			string token = null;
			long expiration = 0;
			try
			{
				JToken data = CockpitAnswer.Data(response);
				expiration = (long)data["expirationDate"];
				token = (string)data["token"];
				CockpitPrefs.AccessToken = token;
				CockpitPrefs.AccessTokenExpirationDate = expiration;
			}
			catch (Exception e)
			{
				Logger.e(Logger.Type.Cockpit, "Unable to obtain access token - " + e.Message);
				token = null;
				expiration = 0;
			}
			OnAccessTokenObtained[] callbacks;
			lock (waiting)
			{
				callbacks = waiting.ToArray();
				waiting.Clear();
			}
			foreach (OnAccessTokenObtained callback in callbacks)
			{
				callback(token, expiration);
			}
		}
	}
}
