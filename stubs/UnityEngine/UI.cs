// Plain stand-in for Unity's UI (UnityEngine.UI) and its events (UnityEngine.Events).
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public abstract class UnityEventBase
	{
		internal readonly List<Delegate> calls = new List<Delegate>();
	}

	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) => calls.Add(call);

		public void Invoke()
		{
			foreach (var call in calls.ToArray()) ((UnityAction)call)();
		}
	}
}

namespace UnityEngine.UI
{
	public abstract class Graphic : MonoBehaviour
	{
		public virtual Color color { get; set; } = Color.white;
	}

	public class Text : Graphic
	{
		public virtual string text { get; set; } = "";
		public int fontSize { get; set; } = 14;
	}

	public class Image : Graphic
	{
		public Sprite sprite { get; set; }

		// Sizes the rect to the sprite's own size.
		public void SetNativeSize()
		{
			if (sprite is not null && transform is RectTransform rect) rect.sizeDelta = sprite.size;
		}
	}

	public class RawImage : Graphic
	{
		public Texture texture { get; set; }
	}

	public class Button : MonoBehaviour
	{
		public class ButtonClickedEvent : UnityEvent { }

		/// <summary>
		/// Nothing in this class raises onClick or reads interactable, while in Unity the button's
		/// click handler invokes onClick only while interactable is true.
		/// </summary>
		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
		public bool interactable { get; set; } = true;
	}

	// Holds the scrolling settings; nothing moves by itself here.
	public class ScrollRect : MonoBehaviour
	{
		public RectTransform content { get; set; }
		public bool horizontal { get; set; } = true;
		public bool inertia { get; set; } = true;
		public float decelerationRate { get; set; } = 0.135f;
		public Vector2 velocity { get; set; }
	}

	public class GraphicRaycaster : MonoBehaviour { }
}
