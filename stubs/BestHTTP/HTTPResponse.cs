// Stand-in for the BestHTTP plug-in's response: status, reason phrase and body of a finished request.
using System.Text;

namespace BestHTTP
{
	public class HTTPResponse
	{
		internal HTTPResponse(int statusCode, string message, byte[] data)
		{
			StatusCode = statusCode;
			Message = message;
			Data = data;
		}

		public int StatusCode { get; }
		public string Message { get; }
		public byte[] Data { get; }
		public string DataAsText => Encoding.UTF8.GetString(Data);
	}
}
