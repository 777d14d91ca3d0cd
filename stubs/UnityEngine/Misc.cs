// Plain stand-in for Unity's engine services: Time, Input, Debug, Application, SystemInfo, Screen, WWW, PlayerPrefs, Resources and attributes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
	public static class Time
	{
		static readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
		internal static double now;

		public static float deltaTime { get; private set; }
		public static float time => (float)now;
		public static int frameCount { get; private set; }
		public static float realtimeSinceStartup => (float)clock.Elapsed.TotalSeconds;

		internal static void Advance(float dt) { frameCount++; deltaTime = dt; now += dt; }
	}

	public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276 }

	public struct Touch
	{
		public Vector2 position { get; set; }
	}

	public static class Input
	{
		static readonly object gate = new object();
		static HashSet<KeyCode> pressed = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
		static Touch[] touches = new Touch[0];

		public static bool multiTouchEnabled { get; set; } = true;
		public static int touchCount => touches.Length;

		// The key reads as down during the next frame only.
		public static void PressKey(KeyCode key) { lock (gate) pressed.Add(key); }
		public static bool GetKeyDown(KeyCode key) => down.Contains(key);
		/// <summary>
		/// No touches are ever added in this stub, so touchCount stays 0 and GetTouch throws for
		/// any index; Unity reports the touches on the screen.
		/// </summary>
		public static Touch GetTouch(int index) => touches[index];

		internal static void BeginFrame() { lock (gate) { down = pressed; pressed = new HashSet<KeyCode>(); } }
		internal static void EndFrame() => down.Clear();
	}

	public static class Debug
	{
		/// <summary>
		/// Always true in this stub; in Unity it is true only in the editor and development builds.
		/// </summary>
		public static bool isDebugBuild => true;
		public static void Log(object message) => Console.WriteLine(message);
		public static void LogError(object message) => Console.WriteLine("Error: " + message);
		public static void LogException(Exception exception) => Console.WriteLine("Exception: " + exception);
	}

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public enum SystemLanguage
	{
		Arabic = 1, Chinese = 6, Czech = 7, Danish = 8, Dutch = 9, English = 10, Finnish = 13, French = 14, German = 15,
		Greek = 16, Hungarian = 18, Italian = 21, Japanese = 22, Korean = 23, Norwegian = 24, Polish = 25, Portuguese = 26,
		Romanian = 27, Russian = 28, Spanish = 34, Swedish = 35, Turkish = 37, Ukrainian = 38, Unknown = 43
	}

	public static class Application
	{
		public static string dataPath { get; set; } = Path.Combine(Directory.GetCurrentDirectory(), "Data");
		public static string persistentDataPath { get; set; } = Path.Combine(Directory.GetCurrentDirectory(), "PersistentData");
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static string version { get; set; } = "1.0";
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
		public static int targetFrameRate { get; set; } = -1;
		public static List<string> OpenedUrls { get; } = new List<string>();

		public static void OpenURL(string url)
		{
			// Nothing is opened here: the address is recorded in OpenedUrls and printed, where
			// Unity hands it to the system.
			OpenedUrls.Add(url);
			Console.WriteLine("OpenURL: " + url);
		}
	}

	public static class SystemInfo
	{
		static readonly object gate = new object();
		static string hostId, storedId, storedFor;

		// Host-set, else an id made once per data folder and kept in it.
		public static string deviceUniqueIdentifier
		{
			get
			{
				if (hostId != null) return hostId;
				lock (gate)
				{
					var file = Path.Combine(Application.persistentDataPath, "device-id");
					if (storedFor != file)
					{
						if (File.Exists(file)) storedId = File.ReadAllText(file).Trim();
						else
						{
							storedId = Guid.NewGuid().ToString("N");
							Directory.CreateDirectory(Application.persistentDataPath);
							File.WriteAllText(file, storedId);
						}
						storedFor = file;
					}
					return storedId;
				}
			}
			set => hostId = value;
		}

		public static string deviceModel { get; set; } = "Generic Android Phone";
		public static string operatingSystem { get; set; } = "Android OS 10 / API-29";
	}

	public static class Screen
	{
		/// <summary>
		/// width and height can be set in this stub; in Unity they are read-only and come from the
		/// device.
		/// </summary>
		public static int width { get; set; } = 720;
		public static int height { get; set; } = 1280;
	}

	// Reads file:// and jar:file://<dataPath>!/assets/<name> (= <dataPath>/assets/<name>) at once.
	public class WWW : IDisposable
	{
		public string url { get; }
		public bool isDone { get; }
		public string error { get; }
		public byte[] bytes { get; } = new byte[0];

		public WWW(string url)
		{
			this.url = url;
			try { bytes = File.ReadAllBytes(LocalPath(url)); }
			catch (Exception e) { error = e.Message; }
			isDone = true;
		}

		static string LocalPath(string url)
		{
			if (url.StartsWith("jar:file://"))
			{
				var s = url.Substring("jar:file://".Length);
				int bang = s.IndexOf("!/", StringComparison.Ordinal);
				return bang < 0 ? s : Path.Combine(s.Substring(0, bang), s.Substring(bang + 2));
			}
			if (url.StartsWith("file://")) return url.Substring("file://".Length);
			throw new NotSupportedException("only file:// and jar:file:// addresses can be read: " + url);
		}

		public void Dispose() { }
	}

	// Kept in <persistentDataPath>/PlayerPrefs.json; Save() writes it.
	public static class PlayerPrefs
	{
		class Entry
		{
			public string type;
			public string value;
		}

		static readonly object gate = new object();
		static Dictionary<string, object> values;
		static string loadedFrom;

		static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

		static Dictionary<string, object> Values
		{
			get
			{
				var file = FilePath;
				if (values != null && loadedFrom == file) return values;
				values = new Dictionary<string, object>();
				loadedFrom = file;
				if (File.Exists(file))
					foreach (var kv in JsonConvert.DeserializeObject<Dictionary<string, Entry>>(File.ReadAllText(file)))
						values[kv.Key] = kv.Value.type switch
						{
							"int" => int.Parse(kv.Value.value, CultureInfo.InvariantCulture),
							"float" => float.Parse(kv.Value.value, CultureInfo.InvariantCulture),
							_ => (object)kv.Value.value,
						};
				return values;
			}
		}

		static T Get<T>(string key, T defaultValue)
		{
			lock (gate) return Values.TryGetValue(key, out var v) && v is T t ? t : defaultValue;
		}

		static void Set(string key, object value) { lock (gate) Values[key] = value; }

		public static int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue);
		public static float GetFloat(string key, float defaultValue = 0f) => Get(key, defaultValue);
		public static string GetString(string key, string defaultValue = "") => Get(key, defaultValue);
		public static void SetInt(string key, int value) => Set(key, value);
		public static void SetFloat(string key, float value) => Set(key, value);
		public static void SetString(string key, string value) => Set(key, value ?? "");
		public static bool HasKey(string key) { lock (gate) return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { lock (gate) Values.Remove(key); }

		public static void Save()
		{
			lock (gate)
			{
				var entries = new Dictionary<string, Entry>();
				foreach (var kv in Values)
					entries[kv.Key] = kv.Value switch
					{
						int i => new Entry { type = "int", value = i.ToString(CultureInfo.InvariantCulture) },
						float f => new Entry { type = "float", value = f.ToString("R", CultureInfo.InvariantCulture) },
						_ => new Entry { type = "string", value = (string)kv.Value },
					};
				Directory.CreateDirectory(Path.GetDirectoryName(loadedFrom));
				File.WriteAllText(loadedFrom, JsonConvert.SerializeObject(entries, Formatting.Indented));
			}
		}

		internal static void SaveIfLoaded()
		{
			if (values != null) Save();
		}
	}

	public static class Resources
	{
		// Reads <program folder>/Resources/<name>.json into a new T's public fields; null when there is none.
		public static T Load<T>(string path) where T : class, new()
		{
			var file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
			if (!File.Exists(file)) return null;
			var asset = new T();
			JsonConvert.PopulateObject(File.ReadAllText(file), asset, new JsonSerializerSettings { ObjectCreationHandling = ObjectCreationHandling.Replace });
			return asset;
		}
	}

	public sealed class HideInInspector : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class RangeAttribute : Attribute
	{
		public readonly float min, max;
		public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
	}
}
