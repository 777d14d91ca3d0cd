// Plain stand-in for Unity's scene loading: scenes are builders registered by the host.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		internal readonly string scene;

		internal AsyncOperation(string scene) { this.scene = scene; }

		public bool allowSceneActivation { get; set; } = true;
		public bool isDone { get; internal set; }
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name { get; internal set; }
	}

	public static class SceneManager
	{
		static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
		static readonly List<AsyncOperation> loading = new List<AsyncOperation>();
		static string active;

		public static void RegisterScene(string name, Action build) => builders[name] = build;

		public static Scene GetActiveScene() => new Scene { name = active };

		// Loads at once: the old scene's objects go (not those kept by DontDestroyOnLoad), the builder makes the new ones.
		public static void LoadScene(string name)
		{
			if (!builders.TryGetValue(name, out var build)) { Unknown(name); return; }
			Load(name, build);
		}

		// Loads on a later frame, held there while allowSceneActivation is false.
		public static AsyncOperation LoadSceneAsync(string name)
		{
			if (!builders.ContainsKey(name)) { Unknown(name); return null; }
			var op = new AsyncOperation(name);
			loading.Add(op);
			return op;
		}

		static void Unknown(string name) =>
			Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");

		static void Load(string name, Action build)
		{
			Engine.Unload();
			active = name;
			Engine.Build(build);
		}

		internal static void Tick()
		{
			foreach (var op in loading.ToArray())
			{
				if (!op.allowSceneActivation) continue;
				loading.Remove(op);
				Load(op.scene, builders[op.scene]);
				op.isDone = true;
			}
		}
	}
}
