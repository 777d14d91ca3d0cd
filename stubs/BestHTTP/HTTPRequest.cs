// Stand-in for the BestHTTP plug-in's request (a small working HTTP client over System.Net.Http).
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace BestHTTP
{
	/// <summary>
	/// This stub has only four methods, while BestHTTP's enum also has others such as Head, Patch
	/// and Options.
	/// </summary>
	public enum HTTPMethods { Get, Post, Put, Delete }

	public enum HTTPRequestStates { Initial, Queued, Processing, Finished, Error, Aborted, ConnectionTimedOut, TimedOut }

	public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

	public class HTTPRequest
	{
		private readonly Uri uri;
		private readonly HTTPMethods method;
		private readonly OnRequestFinishedDelegate callback;
		private readonly Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		public HTTPRequest(Uri uri, HTTPMethods methodType, OnRequestFinishedDelegate callback)
		{
			this.uri = uri;
			this.method = methodType;
			this.callback = callback;
		}

		// Connections take the shared client's limit (HTTPManager).
		public TimeSpan ConnectTimeout { get; set; }
		public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(60);
		public byte[] RawData { get; set; }
		public HTTPRequestStates State { get; private set; }
		public Exception Exception { get; private set; }

		public void SetHeader(string name, string value)
		{
			headers[name] = value;
		}

		// Runs the request on a worker; the callback runs on the main thread on the next frame.
		public HTTPRequest Send()
		{
			HTTPManager.Setup();
			State = HTTPRequestStates.Processing;
			Task.Run(Run);
			return this;
		}

		private async Task Run()
		{
			HTTPResponse response = null;
			HTTPRequestStates state;
			Exception error = null;
			using (var cts = new CancellationTokenSource(Timeout))
			{
				try
				{
					using var message = new HttpRequestMessage(new HttpMethod(method.ToString().ToUpperInvariant()), uri);
					if (RawData != null)
					{
						message.Content = new ByteArrayContent(RawData);
						message.Content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
					}
					foreach (var header in headers)
					{
						if (!message.Headers.TryAddWithoutValidation(header.Key, header.Value) && message.Content != null)
						{
							message.Content.Headers.Remove(header.Key);
							message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
						}
					}
					using var answer = await HTTPManager.Client.SendAsync(message, cts.Token);
					response = new HTTPResponse((int)answer.StatusCode, answer.ReasonPhrase, await answer.Content.ReadAsByteArrayAsync(cts.Token));
					state = HTTPRequestStates.Finished;
				}
				catch (OperationCanceledException)
				{
					// Every cancellation ends as TimedOut; this stub never sets ConnectionTimedOut
					// or Aborted, which BestHTTP's requests can report.
					state = HTTPRequestStates.TimedOut;
				}
				catch (Exception e)
				{
					state = HTTPRequestStates.Error;
					error = e;
				}
			}
			UnityEngine.Engine.NextFrame(() =>
			{
				State = state;
				Exception = error;
				callback?.Invoke(this, response);
			});
		}
	}
}
