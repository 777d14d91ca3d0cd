// Plain stand-in for Unity's GameObject, Transform and RectTransform (hierarchy, activation, components).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool active = true, dying, keep, prefab;

		public Transform transform { get; private set; }
		public GameObject gameObject => this;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, null) { }

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			bool rect = components != null && Array.IndexOf(components, typeof(RectTransform)) >= 0;
			transform = rect ? new RectTransform() : new Transform();
			Attach(transform);
			Engine.Register(this);
			if (components != null)
				foreach (var t in components) AddComponent(t);
		}

		public bool activeSelf => active;

		// Live: not destroyed, not a prefab, active itself and through all its parents.
		public bool activeInHierarchy
		{
			get
			{
				for (var g = this; ; g = g.transform.parentT.go)
				{
					if (!g.active || g.destroyed || g.dying || g.prefab) return false;
					if (g.transform.parentT is null) return true;
				}
			}
		}

		// Active itself and through its parents, whether in the scene or a prefab.
		internal bool ActiveChain
		{
			get
			{
				for (var t = transform; t is not null; t = t.parentT)
					if (!t.go.active) return false;
				return true;
			}
		}

		public void SetActive(bool value)
		{
			if (active == value || destroyed) return;
			active = value;
			Engine.Refresh(this);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component AddComponent(Type type)
		{
			if (type == typeof(Transform)) return transform;
			if (type == typeof(RectTransform))
			{
				if (transform is not RectTransform) ReplaceTransform(new RectTransform());
				return transform;
			}
			var c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			Engine.Refresh(this);
			return c;
		}

		internal void Attach(Component c)
		{
			c.go = this;
			components.Add(c);
			if (c is MonoBehaviour b) Engine.behaviours.Add(b);
		}

		// Unity swaps a plain Transform for a RectTransform when one is added.
		void ReplaceTransform(Transform t)
		{
			var old = transform;
			old.CopyTo(t);
			t.parentT = old.parentT;
			t.children = old.children;
			foreach (var c in t.children) c.parentT = t;
			if (old.parentT is not null) old.parentT.children[old.parentT.children.IndexOf(old)] = t;
			t.go = this;
			components[components.IndexOf(old)] = t;
			old.destroyed = true;
			transform = t;
		}

		public T GetComponent<T>()
		{
			foreach (var c in components)
				if (c is T t && !c.destroyed) return t;
			return default;
		}

		public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

		internal T GetComponentInChildren<T>(bool includeInactive)
		{
			if (!includeInactive && !ActiveChain) return default;
			var own = GetComponent<T>();
			if (own != null) return own;
			foreach (var child in transform.children)
			{
				var found = child.go.GetComponentInChildren<T>(includeInactive);
				if (found != null) return found;
			}
			return default;
		}

		public static GameObject Find(string name)
		{
			foreach (var go in Engine.Live())
				if (go.name == name) return go;
			return null;
		}
	}

	public class Transform : Component, IEnumerable
	{
		internal Transform parentT;
		internal List<Transform> children = new List<Transform>();

		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = Vector3.one;

		// Rotation and scale of parents do not move children here.
		public Vector3 position
		{
			get => parentT is null ? localPosition : parentT.position + localPosition;
			set => localPosition = parentT is null ? value : value - parentT.position;
		}

		public Transform parent { get => parentT; set => SetParent(value, true); }

		public Transform root
		{
			get
			{
				var t = this;
				while (t.parentT is not null) t = t.parentT;
				return t;
			}
		}

		// A direct child by name; "a/b" walks down.
		public Transform Find(string n)
		{
			var t = this;
			foreach (var part in n.Split('/'))
			{
				Transform next = null;
				foreach (var c in t.children)
					if (!c.go.destroyed && c.go.name == part) { next = c; break; }
				if (next is null) return null;
				t = next;
			}
			return t;
		}

		public Transform FindChild(string n) => Find(n);

		public void SetParent(Transform p) => SetParent(p, true);

		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (ReferenceEquals(p, parentT)) return;
			for (var t = p; t is not null; t = t.parentT)
				if (ReferenceEquals(t, this)) { Debug.LogError("SetParent: a transform cannot be its own ancestor"); return; }
			var world = position;
			parentT?.children.Remove(this);
			parentT = p;
			p?.children.Add(this);
			// Only position is kept when worldPositionStays is true here; Unity also keeps the
			// world rotation and scale by adjusting the local ones.
			if (worldPositionStays) position = world;
			Engine.Refresh(go);
		}

		public IEnumerator GetEnumerator() => new List<Transform>(children).GetEnumerator();

		internal virtual void CopyTo(Transform t)
		{
			t.localPosition = localPosition;
			t.localRotation = localRotation;
			t.localScale = localScale;
		}
	}

	public sealed class RectTransform : Transform
	{
		public Vector2 anchoredPosition
		{
			// anchoredPosition here is simply the x and y of localPosition, with no anchors or
			// pivot involved, while Unity measures it from the anchor reference point.
			get => new Vector2(localPosition.x, localPosition.y);
			set => localPosition = new Vector3(value.x, value.y, localPosition.z);
		}

		public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);
		public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);

		internal override void CopyTo(Transform t)
		{
			base.CopyTo(t);
			if (t is RectTransform r) { r.sizeDelta = sizeDelta; r.pivot = pivot; }
		}
	}
}
