using System;
using System.IO;
using System.Threading;
using QUADETRA.QUADETRACockpit;
using UnityEngine;
using UnityEngine.SceneManagement;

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

		/// <summary>
		/// Starts the game as the player does, on a new device, against the given server; runs
		/// frames until gameScene is on, calling onFrame after each frame.
		/// </summary>
		public static bool Start(CockpitServer.Server server, Action onFrame = null)
		{
			NewDevice();
			server?.Start();
			CockpitSettings.Instance.localURL = server != null ? server.Url : "http://127.0.0.1:" + CockpitServer.Server.FreePort() + "/";
			GameScenes.Register();
			SceneManager.LoadScene("Loading");
			return Until(() => { onFrame?.Invoke(); return SceneManager.GetActiveScene().name == "gameScene"; }, 40f);
		}

		public static string Text(string objectName) => GameObject.Find(objectName).GetComponent<UnityEngine.UI.Text>().text;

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
