using System;
using QUADETRA.QUADETRALogger;

namespace QUADETRA.QUADETRACockpit
{
	/// <summary>
	/// The app's session: notes when the app went to the background and how long it stayed away.
	/// </summary>
	public class Session
	{
		static Session instance;
		private DateTime started = DateTime.UtcNow;
		private DateTime? pausedAt;

		public static Session Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new Session();
				}
				return instance;
			}
		}

		public void Pause()
		{
			pausedAt = DateTime.UtcNow;
			Logger.d(Logger.Type.Cockpit, "Session paused after " + (int)(pausedAt.Value - started).TotalSeconds + "s");
		}

		public void Resume()
		{
			if (pausedAt == null)
			{
				return;
			}
			Logger.d(Logger.Type.Cockpit, "Session resumed, away for " + (int)(DateTime.UtcNow - pausedAt.Value).TotalSeconds + "s");
			pausedAt = null;
			started = DateTime.UtcNow;
		}
	}
}
