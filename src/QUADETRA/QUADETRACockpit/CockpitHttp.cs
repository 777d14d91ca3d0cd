/*
 * Static helper around BestHTTP for calls to the Cockpit backend. The static constructor picks one
 * host from the CockpitSettings flags and the build type, and that host then stays fixed. Every
 * Get, Post, Put and Delete call goes through CreateRequest. CreateRequest builds the request and,
 * when auth is needed, waits for AccessToken before passing the request to the caller's
 * onRequestCreated callback. Code outside this class never sees a request before that callback.
 * The remaining helpers build URLs and sort responses by their JSON "status" field or by the
 * transfer state.
 */
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using BestHTTP;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using QUADETRA.QUADETRALogger;
using QUADETRA.QUADETRAUtils;

namespace QUADETRA.QUADETRACockpit
{
	public class CockpitHttp
	{
		/// <summary>
		/// Receives the configured request; CreateRequest never sends it, so sending is up to this
		/// callback.
		/// </summary>
		public delegate void onRequestCreated (HTTPRequest request);

		private const string HOST_PROD = "https://api.gamestudio.example/";
		private const string HOST_DEV = "https://dev.gamestudio.example/";

		private static bool forceProd;
		private static bool forceDev;
		private static bool forceLocal;

		/// <summary>
		/// Runs once before the first use of the class, so Host reflects the settings at that
		/// moment and later settings changes are not picked up.
		/// </summary>
		static CockpitHttp()
		{
			Init ();
		}

		/// <summary>
		/// Requests module host.
		/// </summary>
		public static string Host { get; private set; }

		private static void Init()
		{
			CockpitSettings cockpitSettings = CockpitSettings.Instance;

			forceProd = cockpitSettings.forceProd;
			forceDev = cockpitSettings.forceDev;
			forceLocal = cockpitSettings.forceLocaL;

			Host = GetHost ();
		}

		public static void Get (string url, OnRequestFinishedDelegate onRequestFinishedCallback, onRequestCreated onRequestCreatedCallback, bool authHeaderNeeded = true)
		{
			CreateRequest (url, HTTPMethods.Get, onRequestFinishedCallback, onRequestCreatedCallback, authHeaderNeeded);
		}

		public static void Post (string url, OnRequestFinishedDelegate onRequestFinishedCallback, onRequestCreated onRequestCreatedCallback, bool authHeaderNeeded = true)
		{
			CreateRequest (url, HTTPMethods.Post, onRequestFinishedCallback, onRequestCreatedCallback, authHeaderNeeded);
		}

		public static void Post (string url, Dictionary<string, string> parameters, OnRequestFinishedDelegate onRequestFinishedCallback, onRequestCreated onRequestCreatedCallback, bool authHeaderNeeded = true)
		{
			// Sets the JSON body before the caller's callback runs, so the caller sees a request
			// that already has its body; the callback must be non-null because it is invoked
			// directly.
			Post (url, onRequestFinishedCallback, delegate(HTTPRequest req) { 
				AddJsonParams (req, parameters);
				onRequestCreatedCallback.Invoke (req);
			}, authHeaderNeeded);
		}

		public static void Put (string url, OnRequestFinishedDelegate onRequestFinishedCallback, onRequestCreated onRequestCreatedCallback, bool authHeaderNeeded = true)
		{
			CreateRequest (url, HTTPMethods.Put, onRequestFinishedCallback, onRequestCreatedCallback, authHeaderNeeded);
		}

		public static void Put (string url, Dictionary<string, string> parameters, OnRequestFinishedDelegate onRequestFinishedCallback, onRequestCreated onRequestCreatedCallback, bool authHeaderNeeded = true)
		{
			Put (url, onRequestFinishedCallback, delegate(HTTPRequest req) { 
				AddJsonParams (req, parameters);
				onRequestCreatedCallback.Invoke (req);
			}, authHeaderNeeded);
		}

		public static void Delete (string url, OnRequestFinishedDelegate onRequestFinishedCallback, onRequestCreated onRequestCreatedCallback, bool authHeaderNeeded = true)
		{
			CreateRequest (url, HTTPMethods.Delete, onRequestFinishedCallback, onRequestCreatedCallback, authHeaderNeeded);
		}

		public static string AddQueryParamsToUrl (string url, Dictionary<string, string> queryParams)
		{
			// With an empty dictionary, the lone "?" is removed again and the URL comes back
			// unchanged; otherwise the trailing "&" is the character removed.
			string queryParamsString = "?";

			foreach (string paramName in queryParams.Keys) 
			{
				queryParamsString += paramName + "=" + queryParams [paramName] + "&";
			}

			queryParamsString = queryParamsString.Remove (queryParamsString.Length-1);

			return url + queryParamsString;
		}

		public static void AddJsonParams(HTTPRequest request, Dictionary<string, string> parameters)
		{
			request.RawData = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(parameters));
		}

		public static string BuildUrl(string urlPath, object[] pathVars = null)
		{
			string url = Host + urlPath;

			if (pathVars != null) 
			{
				foreach (object pathVar in pathVars) 
				{
					// Each pass replaces only the first remaining "?", so placeholders are filled
					// left to right; for example "rest/users/?/games/?/" with {7, 3} becomes
					// "rest/users/7/games/3/".
					Regex regEx = new Regex (Regex.Escape("?"));
					url = regEx.Replace(url, pathVar.ToString(), 1);
				}
			}

			return url;
		}

		public static bool RequestSucceeded(JObject jsonResponse)
		{
			if (jsonResponse ["status"] != null && jsonResponse ["status"].ToString () == "success") {
				return true;
			}

			return false;
		}

		public static bool RequestFailed(JObject jsonResponse)
		{
			if (jsonResponse ["status"] != null && jsonResponse ["status"].ToString () == "fail") {
				return true;
			}

			return false;
		}

		public static bool RequestFailed (HTTPRequest request)
		{
			// A null request counts as not failed; any non-null request whose state is not
			// Finished counts as failed, and only the Error state adds an exception message to the
			// log.
			if (request != null && request.State != HTTPRequestStates.Finished) 
			{
				string exception = string.Empty;

				if (request.State == HTTPRequestStates.Error) 
				{
					exception = request.Exception != null ? request.Exception.Message : "No Exception";
				}

				if (exception != string.Empty) 
				{
					exception = " - " + exception;
				}

				Logger.e (Logger.Type.Cockpit, "Request error - " + request.State + exception);

				return true;
			}

			return false;
		}

		public static bool RequestError(JObject jsonResponse)
		{
			// A missing "status" also counts as an error, so the empty object returned by
			// ParseJson on bad input is reported as an error and as neither success nor fail.
			if (jsonResponse ["status"] == null || jsonResponse ["status"].ToString () == "error") {
				return true;
			}

			return false;
		}

		public static JObject ParseJson(string jsonString)
		{
			try 
			{
				return JObject.Parse(jsonString);
			} catch (System.Exception error) 
			{
				Logger.e (Logger.Type.Cockpit, "JSON parse error - " + error.Message);
			}

			// Returned only after a parse exception, so callers always get a non-null object.
			return new JObject();
		}

		private static void CreateRequest (string url, HTTPMethods method, OnRequestFinishedDelegate onRequestFinishedCallback, onRequestCreated onRequestCreatedCallback, bool authHeaderNeeded)
		{
			var request = new HTTPRequest(new System.Uri(url), method, onRequestFinishedCallback);

			// Both the connect phase and the whole request are limited to 10 seconds.
			request.ConnectTimeout = System.TimeSpan.FromSeconds(10);
			request.Timeout = System.TimeSpan.FromSeconds(10);

			if (authHeaderNeeded) 
			{
				var accessToken = AccessToken.Instance;

				// The created-callback runs only once the token is available, possibly later and
				// asynchronously, and the "auth" header is set just before it.
				accessToken.Obtain (delegate(string accessTokenString, long accessTokenExpirationDate) {
					request.SetHeader ("auth", accessTokenString);
					onRequestCreatedCallback.Invoke (request);
				});
			} else 
			{
				onRequestCreatedCallback.Invoke (request);
			}
		}

		/// <summary>
		/// Returns the API host based on CockpitSettings
		/// </summary>
		/// <returns>The host.</returns>
		private static string GetHost()
		{
			// Precedence is local, then dev, then prod, then debug build (dev) or release build
			// (prod); an empty localURL falls back to the dev host.
			if (forceLocal) 
			{
				var forcedURL = CockpitSettings.Instance.localURL;

				return string.IsNullOrEmpty(forcedURL) ? HOST_DEV : forcedURL;
			} else if (forceDev) 
			{
				return HOST_DEV;
			} else if (forceProd) 
			{
				return HOST_PROD;
			} else 
			{
				if(UnityEngine.Debug.isDebugBuild)
				{
					return HOST_DEV;
				}
				else
				{
					return HOST_PROD;
				}
			}
		}

		/// <summary>
		/// Returns true if Cockpit is connected to the production host
		/// </summary>
		/// <value><c>true</c> if this instance is connected to prod; otherwise, <c>false</c>.</value>
		public static bool IsConnectedToProd
		{
			get 
			{ 
				return Host == HOST_PROD;
			} 
		}

		public static bool IsOnline()
		{
			try 
			{    
				// Synchronous DNS lookup that blocks the caller; any exception, including a
				// timeout or a missing network, yields false.
				Dns.GetHostEntry("www.google.com");

				return true;
			} catch(System.Exception) 
			{
				return false;
			}
		}
	}
}
