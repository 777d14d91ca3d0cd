using UnityEngine;

namespace QUADETRA.QUADETRALogger
{
	/// <summary>
	/// SDK log lines, tagged with the part that writes them: d = debug, e = error, v = verbose
	/// (debug builds only).
	/// </summary>
	public static class Logger
	{
		public enum Type
		{
			Cockpit,
			DB
		}

		public static void d(Type type, string message)
		{
			Debug.Log("[" + type + "] " + message);
		}

		public static void e(Type type, string message)
		{
			Debug.LogError("[" + type + "] " + message);
		}

		public static void v(Type type, string message)
		{
			if (Debug.isDebugBuild)
			{
				Debug.Log("[" + type + "] " + message);
			}
		}
	}
}
