// Stand-in for the BestHTTP plug-in's manager: the one shared HttpClient every request goes through.
using System;
using System.Net.Http;
using System.Threading;

namespace BestHTTP
{
	public static class HTTPManager
	{
		private static readonly object setupLock = new object();

		internal static HttpClient Client { get; private set; }

		// Makes the shared client; callbacks reach the main thread through UnityEngine.Engine.NextFrame.
		// Connections time out after the 10 s the Cockpit sets on every request.
		public static void Setup()
		{
			lock (setupLock)
			{
				if (Client != null)
				{
					return;
				}
				var handler = new SocketsHttpHandler { UseProxy = false, UseCookies = false, ConnectTimeout = TimeSpan.FromSeconds(10) };
				Client = new HttpClient(handler) { Timeout = Timeout.InfiniteTimeSpan };
			}
		}
	}
}
