// Stand-in for the Prime31 analytics plug-in: records each session start instead of reporting it.
using System.Collections.Generic;

namespace Prime31
{
	public static class FlurryAnalytics
	{
		public static readonly List<string> Sessions = new List<string>();

		public static void startSession(string apiKey, bool reportCrashes)
		{
			Sessions.Add(apiKey);
			UnityEngine.Debug.Log("Analytics session started: " + apiKey);
		}
	}
}
