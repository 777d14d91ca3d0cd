using System;
using BestHTTP;
using Newtonsoft.Json.Linq;

namespace QUADETRA.QUADETRACockpit
{
	internal static class CockpitAnswer
	{
		/// <summary>
		/// The answer's data when the request went through with status "success"; otherwise throws
		/// with the reason.
		/// </summary>
		public static JToken Data(HTTPResponse response)
		{
			if (response == null || response.StatusCode != 200)
			{
				throw new Exception(response == null ? "no response" : response.Message);
			}
			JObject json = CockpitHttp.ParseJson(response.DataAsText);
			if (!CockpitHttp.RequestSucceeded(json))
			{
				throw new Exception((string)json["message"]);
			}
			return json["data"];
		}
	}
}
