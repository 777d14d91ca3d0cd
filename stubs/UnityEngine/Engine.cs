// Plain stand-in for Unity's player loop: frames, object lifecycle, messages, cloning, clicks and a text "renderer", driven by the host.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace UnityEngine
{
	public static class Engine
	{
		class Invocation
		{
			public MonoBehaviour owner;
			public string method;
			public double due;
			public bool repeat;
			public float rate;
		}

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<GameObject> removals = new List<GameObject>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<Invocation> invokes = new List<Invocation>();
		static readonly ConcurrentQueue<Action> nextFrame = new ConcurrentQueue<Action>();
		static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
		static int deferDepth;
		static bool dirty;
		const double Epsilon = 1e-6;

		// Exceptions thrown by scripts during messages, invokes, coroutines and clicks (Unity logs them and goes on).
		public static List<Exception> Exceptions { get; } = new List<Exception>();

		public static void NextFrame(Action action) => nextFrame.Enqueue(action);

		public static void RunFrame(float deltaTime = 1f / 60f)
		{
			Time.Advance(deltaTime);
			Input.BeginFrame();
			for (int n = nextFrame.Count; n > 0 && nextFrame.TryDequeue(out var action); n--)
				Guard(action);
			SceneManager.Tick();
			var snapshot = behaviours.ToArray();
			foreach (var b in snapshot)
				if (!b.started && Runs(b)) { b.started = true; Send(b, "Start"); }
			// No FixedUpdate message is ever sent; Unity sends it on each fixed time step, before
			// Update.
			foreach (var b in snapshot)
				if (b.started && Runs(b)) Send(b, "Update");
			RunInvokes();
			RunCoroutines();
			foreach (var b in snapshot)
				if (b.started && Runs(b)) Send(b, "LateUpdate");
			Flush();
			Input.EndFrame();
		}

		public static void RunSeconds(float seconds)
		{
			int frames = (int)Math.Ceiling(seconds * 60.0 - 1e-4);
			for (int i = 0; i < frames; i++) RunFrame(1f / 60f);
		}

		public static void SetFocus(bool focused)
		{
			if (focused)
			{
				Broadcast("OnApplicationPause", false);
				Broadcast("OnApplicationFocus", true);
			}
			else
			{
				Broadcast("OnApplicationFocus", false);
				Broadcast("OnApplicationPause", true);
				PlayerPrefs.SaveIfLoaded(); // as Unity does on Android when the app is paused
			}
		}

		public static bool Click(string objectName)
		{
			Button button = null;
			foreach (var go in Live())
				if (go.name == objectName && (button = go.GetComponent<Button>()) is not null) break;
			if (button is null || !button.on || !button.interactable) return false;
			for (var t = button.transform; t is not null; t = t.parentT)
			{
				var raycaster = t.go.GetComponent<GraphicRaycaster>();
				if (raycaster is not null && !raycaster.on) return false;
			}
			Guard(button.onClick.Invoke);
			return true;
		}

		// The renderer stand-in: one line for each visible text, button and picture, in hierarchy order.
		public static string Show()
		{
			var lines = new List<string>();
			foreach (var go in Live())
				foreach (var c in go.components)
				{
					if (c is Text text && text.on && !string.IsNullOrEmpty(text.text)) lines.Add(go.name + ": " + text.text);
					else if (c is Button button && button.on && button.interactable) lines.Add("[" + go.name + "]");
					else if (c is Image image && image.on && image.sprite is not null) lines.Add(go.name + " (" + image.sprite.name + ")");
					else if (c is RawImage raw && raw.on && raw.texture is not null) lines.Add(go.name + " (" + raw.texture.name + ")");
				}
			return string.Join("\n", lines);
		}

		// Takes a host-built object out of the scene: it and its children get no messages; clones of it do.
		public static GameObject MakePrefab(GameObject go)
		{
			go.prefab = true;
			go.transform.parentT?.children.Remove(go.transform);
			go.transform.parentT = null;
			Silence(go);
			return go;
		}

		// Builds a prefab with Awake/OnEnable held back, so its components are never woken.
		public static GameObject MakePrefab(Func<GameObject> build)
		{
			GameObject go;
			deferDepth++;
			try { go = MakePrefab(build()); }
			finally { deferDepth--; }
			if (deferDepth == 0) WakeAll();
			return go;
		}

		static void Silence(GameObject go)
		{
			foreach (var c in go.components)
				if (c is MonoBehaviour b) { b.enabledSent = false; StopCoroutines(b); }
			foreach (var t in go.transform.children) Silence(t.go);
		}

		// Runs a scene builder: Awake/OnEnable of what it makes wait until it returns.
		internal static void Build(Action build)
		{
			deferDepth++;
			try { build(); }
			finally { deferDepth--; }
			if (deferDepth == 0) WakeAll();
		}

		// Destroys every root object not kept by DontDestroyOnLoad (scene change).
		internal static void Unload()
		{
			foreach (var go in objects.ToArray())
				if (go.transform.parentT is null && !go.keep && !go.prefab && !go.destroyed) Destroy(go);
			Flush();
		}

		internal static void Register(GameObject go) => objects.Add(go);

		// Live objects in creation order of their roots, each root followed by its children depth first.
		internal static IEnumerable<GameObject> Live()
		{
			foreach (var go in objects.ToArray())
				if (go.transform.parentT is null)
					foreach (var g in Tree(go)) yield return g;
		}

		static IEnumerable<GameObject> Tree(GameObject go)
		{
			if (!go.activeInHierarchy) yield break;
			yield return go;
			foreach (var child in go.transform.children.ToArray())
				foreach (var g in Tree(child.go)) yield return g;
		}

		static void WakeAll()
		{
			foreach (var go in objects.ToArray())
				if (go.transform.parentT is null) Refresh(go);
		}

		// Brings the messages of an object and its children in line with whether they are live now.
		internal static void Refresh(GameObject go)
		{
			if (go.destroyed || go.dying) return;
			if (deferDepth > 0 && go.activeInHierarchy) return;
			foreach (var c in go.components.ToArray())
				if (c is MonoBehaviour b && !b.destroyed) Sync(b);
			foreach (var child in go.transform.children.ToArray()) Refresh(child.go);
		}

		internal static void Sync(MonoBehaviour b)
		{
			bool live = !b.destroyed && b.go.activeInHierarchy;
			if (live && deferDepth > 0) return;
			if (live && !b.awoken)
			{
				b.awoken = true;
				Send(b, "Awake");
				live = !b.destroyed && b.go.activeInHierarchy;
			}
			bool want = live && b.on;
			if (want && !b.enabledSent) { b.enabledSent = true; Send(b, "OnEnable"); }
			else if (!want && b.enabledSent) { b.enabledSent = false; Send(b, "OnDisable"); }
			if (!live) StopCoroutines(b);
		}

		static bool Runs(MonoBehaviour b) => b.enabledSent && b.on && !b.destroyed && b.go.activeInHierarchy;

		static void Broadcast(string message, bool arg)
		{
			foreach (var b in behaviours.ToArray())
				if (b.awoken && !b.destroyed && b.go.activeInHierarchy) Send(b, message, arg);
		}

		// Calls a message found by name on the concrete type or its bases (private ones too), as Unity does.
		internal static void Send(MonoBehaviour b, string message, params object[] args)
		{
			var m = FindMethod(b.GetType(), message, args.Length);
			if (m is null) return;
			try
			{
				if (m.Invoke(b, args.Length == 0 ? null : args) is IEnumerator routine) StartCoroutine(b, routine);
			}
			catch (TargetInvocationException e) { Report(e.InnerException ?? e); }
		}

		static MethodInfo FindMethod(Type type, string name, int argc)
		{
			var key = (type, name, argc);
			if (methods.TryGetValue(key, out var found)) return found;
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (var t = type; found is null && t is not null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (var m in t.GetMethods(flags))
					if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == argc) { found = m; break; }
			methods[key] = found;
			return found;
		}

		static void Guard(Action action)
		{
			try { action(); }
			catch (Exception e) { Report(e); }
		}

		static void Report(Exception e)
		{
			Exceptions.Add(e);
			Debug.LogException(e);
		}

		// ---- Destroy ----

		internal static void Destroy(Object obj)
		{
			// OnDisable and OnDestroy run at once here, and the object is marked destroyed at
			// once; Unity destroys it, with those calls, only after the current Update loop.
			if (obj is null || obj.destroyed) return;
			dirty = true;
			if (obj is GameObject go)
			{
				if (go.dying) return;
				var all = new List<GameObject>();
				Collect(go, all);
				foreach (var g in all) g.dying = true;
				foreach (var g in all)
					foreach (var c in g.components.ToArray())
						if (c is MonoBehaviour b && b.enabledSent) { b.enabledSent = false; Send(b, "OnDisable"); }
				foreach (var g in all)
					foreach (var c in g.components.ToArray())
						if (c is MonoBehaviour b && b.awoken) Send(b, "OnDestroy");
				foreach (var g in all)
				{
					g.destroyed = true;
					foreach (var c in g.components) c.destroyed = true;
				}
				removals.Add(go);
			}
			else if (obj is Transform)
				Debug.LogError("Destroying the Transform component is not allowed; destroy the GameObject instead.");
			else if (obj is Component comp)
			{
				if (comp is MonoBehaviour b)
				{
					if (b.enabledSent) { b.enabledSent = false; Send(b, "OnDisable"); }
					if (b.awoken) Send(b, "OnDestroy");
				}
				comp.destroyed = true;
				comp.go?.components.Remove(comp);
			}
			else obj.destroyed = true;
		}

		static void Collect(GameObject go, List<GameObject> all)
		{
			all.Add(go);
			foreach (var t in go.transform.children) Collect(t.go, all);
		}

		// Detaches what was destroyed (at the end of the frame, as in Unity).
		static void Flush()
		{
			if (!dirty) return;
			dirty = false;
			foreach (var go in removals) go.transform.parentT?.children.Remove(go.transform);
			removals.Clear();
			objects.RemoveAll(g => g.destroyed);
			behaviours.RemoveAll(b => b.destroyed);
			invokes.RemoveAll(i => i.owner.destroyed);
			coroutines.RemoveAll(c => c.done || c.owner.destroyed);
		}

		// ---- Invoke ----

		internal static void AddInvoke(MonoBehaviour b, string method, float time, bool repeat, float rate) =>
			invokes.Add(new Invocation { owner = b, method = method, due = Time.now + time, repeat = repeat, rate = Math.Max(rate, 0f) });

		internal static void CancelInvoke(MonoBehaviour b, string method) =>
			invokes.RemoveAll(i => ReferenceEquals(i.owner, b) && (method == null || i.method == method));

		static void RunInvokes()
		{
			foreach (var i in invokes.ToArray())
			{
				if (!invokes.Contains(i)) continue;
				if (i.owner.destroyed || i.owner.go.destroyed) { invokes.Remove(i); continue; }
				if (!InScene(i.owner.go) || i.due > Time.now + Epsilon) continue;
				if (i.repeat) i.due += i.rate;
				else invokes.Remove(i);
				var m = FindMethod(i.owner.GetType(), i.method, 0);
				if (m is null) Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called.");
				else
					try { m.Invoke(i.owner, null); }
					catch (TargetInvocationException e) { Report(e.InnerException ?? e); }
			}
		}

		static bool InScene(GameObject go) => !go.destroyed && !go.transform.root.gameObject.prefab;

		// ---- Coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour b, IEnumerator routine)
		{
			if (routine is null) throw new ArgumentNullException(nameof(routine));
			if (b.destroyed || b.go is null || !b.go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + b.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { owner = b, lastFrame = Time.frameCount };
			c.stack.Push(routine);
			coroutines.Add(c);
			Step(c);
			return c;
		}

		internal static void StopCoroutines(MonoBehaviour b)
		{
			foreach (var c in coroutines)
				if (ReferenceEquals(c.owner, b)) c.done = true;
		}

		static void Step(Coroutine c)
		{
			c.wait = null;
			while (c.stack.Count > 0)
			{
				var e = c.stack.Peek();
				bool more;
				try { more = e.MoveNext(); }
				catch (Exception ex) { Report(ex); c.done = true; return; }
				if (!more) { c.stack.Pop(); continue; }
				var y = e.Current;
				if (y is IEnumerator inner) { c.stack.Push(inner); continue; }
				c.wait = y;
				return;
			}
			c.done = true;
		}

		static bool Ready(Coroutine c) => c.wait switch
		{
			AsyncOperation op => op.isDone,
			Coroutine other => other.done,
			_ => true,
		};

		static void RunCoroutines()
		{
			foreach (var c in coroutines.ToArray())
			{
				if (c.done) continue;
				if (c.owner.destroyed || !c.owner.go.activeInHierarchy) { c.done = true; continue; }
				if (c.lastFrame == Time.frameCount || !Ready(c)) continue;
				c.lastFrame = Time.frameCount;
				Step(c);
			}
			coroutines.RemoveAll(c => c.done);
		}

		// ---- Instantiate ----

		internal static Object Clone(Object original, Vector3 position, Quaternion rotation)
		{
			if (original is null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? (original as Component)?.go;
			if (src is null)
			{
				var copy = original.ShallowCopy();
				copy.name = original.name + " (Clone)";
				return copy;
			}
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var pairs = new List<Component>();
			GameObject root;
			deferDepth++;
			try
			{
				root = CloneTree(src, map, pairs);
				foreach (var c in pairs)
				{
					var d = (Component)map[c];
					CopyFields(c, d, map);
					if (c is Behaviour b) ((Behaviour)d).on = b.on;
				}
				root.name = src.name + " (Clone)";
				root.transform.position = position;
				root.transform.localRotation = rotation;
			}
			finally { deferDepth--; }
			if (deferDepth == 0) Refresh(root);
			return original is GameObject ? root : (Object)map[original];
		}

		static GameObject CloneTree(GameObject src, Dictionary<object, object> map, List<Component> pairs)
		{
			var go = src.transform is RectTransform ? new GameObject(src.name, typeof(RectTransform)) : new GameObject(src.name);
			go.active = src.active;
			map[src] = go;
			map[src.transform] = go.transform;
			src.transform.CopyTo(go.transform);
			foreach (var c in src.components)
			{
				if (c is Transform || c.destroyed) continue;
				var d = (Component)Activator.CreateInstance(c.GetType(), true);
				go.Attach(d);
				map[c] = d;
				pairs.Add(c);
			}
			foreach (var child in src.transform.children)
			{
				if (child.go.destroyed) continue;
				var copy = CloneTree(child.go, map, pairs);
				copy.transform.parentT = go.transform;
				go.transform.children.Add(copy.transform);
			}
			return go;
		}

		// Copies the script's own fields (base classes too, not the engine's bookkeeping).
		static void CopyFields(object src, object dst, Dictionary<object, object> map)
		{
			// Every field is copied, private and [NonSerialized] ones included; Unity's
			// Instantiate copies only serialized fields, so the others keep their initial values
			// there.
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (var t = src.GetType(); t is not null && t != typeof(object) && t != typeof(ValueType) && t != typeof(MonoBehaviour)
				&& t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
				foreach (var f in t.GetFields(flags))
					f.SetValue(dst, CopyValue(f.GetValue(src), map));
		}

		// References into the cloned hierarchy point at the clones; lists, arrays, structs and [Serializable]
		// classes are copied (as Unity's serializer does); other references stay shared.
		static object CopyValue(object v, Dictionary<object, object> map)
		{
			if (v is null) return null;
			var t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || v is string || v is decimal) return v;
			if (map.TryGetValue(v, out var mapped)) return mapped;
			if (v is Object) return v;
			if (v is Events.UnityEventBase ev)
			{
				var copy = (Events.UnityEventBase)Activator.CreateInstance(t, true);
				map[v] = copy;
				foreach (var d in ev.calls) copy.calls.Add(Remap(d, map));
				return copy;
			}
			if (v is Delegate del) return Remap(del, map);
			if (t.IsValueType)
			{
				CopyFields(v, v, map);
				return v;
			}
			if (v is Array a && a.Rank == 1)
			{
				var copy = (Array)a.Clone();
				map[v] = copy;
				for (int i = 0; i < copy.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map), i);
				return copy;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var copy = (IList)Activator.CreateInstance(t);
				map[v] = copy;
				foreach (var e in (IList)v) copy.Add(CopyValue(e, map));
				return copy;
			}
			if (t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System"))
			{
				var copy = RuntimeHelpers.GetUninitializedObject(t);
				map[v] = copy;
				CopyFields(v, copy, map);
				return copy;
			}
			return v;
		}

		static Delegate Remap(Delegate d, Dictionary<object, object> map)
		{
			Delegate result = null;
			foreach (var one in d.GetInvocationList())
			{
				var target = one.Target;
				result = Delegate.Combine(result, target is not null && map.TryGetValue(target, out var to)
					? Delegate.CreateDelegate(one.GetType(), to, one.Method) : one);
			}
			return result;
		}
	}
}
