using System;
using System.IO;
using System.Threading;
using UnityEngine;

namespace Tests
{
	/// <summary>Test helpers: a new device folder, and frames run fast or until something happens.</summary>
	public static class Play
	{
		public static string NewDevice()
		{
			string dir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
			Application.persistentDataPath = Path.Combine(dir, "internal");
			Application.dataPath = Path.Combine(dir, "data");
			Directory.CreateDirectory(Application.persistentDataPath);
			Directory.CreateDirectory(Application.dataPath);
			return dir;
		}

		public static void Seconds(float seconds) => Engine.RunSeconds(seconds);

		/// <summary>Runs frames at about 60 a second of real time until the condition holds.</summary>
		public static bool Until(Func<bool> condition, float realSeconds = 20f)
		{
			DateTime end = DateTime.UtcNow.AddSeconds(realSeconds);
			while (!condition())
			{
				if (DateTime.UtcNow > end)
					return false;
				Engine.RunFrame();
				Thread.Sleep(5);
			}
			return true;
		}
	}
}
