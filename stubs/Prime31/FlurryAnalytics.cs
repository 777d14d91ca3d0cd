// Stand-in for the Prime31 analytics plug-in: logs each session start instead of reporting it.
namespace Prime31
{
	public static class FlurryAnalytics
	{
		public static void startSession(string apiKey, bool reportCrashes)
		{
			UnityEngine.Debug.Log("Analytics session started: " + apiKey);
		}
	}
}
