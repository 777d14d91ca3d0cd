// Stand-in for the BestHTTP plug-in's manager: the one shared HttpClient every request goes through.
using System;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace BestHTTP
{
	public static class HTTPManager
	{
		private static readonly object setupLock = new object();

		internal static HttpClient Client { get; private set; }

		// Makes the shared client; callbacks reach the main thread through UnityEngine.Engine.NextFrame.
		public static void Setup()
		{
			lock (setupLock)
			{
				if (Client != null)
				{
					return;
				}
				var handler = new SocketsHttpHandler { UseProxy = false, UseCookies = false, ConnectCallback = Connect };
				Client = new HttpClient(handler) { Timeout = Timeout.InfiniteTimeSpan };
			}
		}

		// Opens the TCP connection within the request's ConnectTimeout.
		private static async ValueTask<System.IO.Stream> Connect(SocketsHttpConnectionContext context, CancellationToken token)
		{
			var limit = context.InitialRequestMessage.Options.TryGetValue(HTTPRequest.ConnectTimeoutKey, out var t) ? t : TimeSpan.FromSeconds(20);
			using var cts = CancellationTokenSource.CreateLinkedTokenSource(token);
			cts.CancelAfter(limit);
			var socket = new Socket(SocketType.Stream, ProtocolType.Tcp) { NoDelay = true };
			try
			{
				await socket.ConnectAsync(context.DnsEndPoint, cts.Token);
				return new NetworkStream(socket, true);
			}
			catch (OperationCanceledException) when (!token.IsCancellationRequested)
			{
				socket.Dispose();
				throw new TimeoutException("Connection timed out after " + limit);
			}
			catch
			{
				socket.Dispose();
				throw;
			}
		}
	}
}
