// Plain stand-in for Unity's engine components and assets: Camera, audio, physics, particles, renderers, lights, materials, sprites, textures.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// main is the first Camera found, whatever its tag; Unity uses the MainCamera tag.
	/// </summary>
	public class Camera : Behaviour
	{
		// The first live Camera.
		public static Camera main => FindObjectOfType<Camera>();

		public bool orthographic { get; set; }

		// Screen and world match 1:1 here.
		public Vector3 ScreenToWorldPoint(Vector3 position) => position;
	}

	public class Canvas : Behaviour { }

	public class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
	}

	public class AudioClip : Object
	{
		public AudioClip() { }
		public AudioClip(string name) { this.name = name; }
	}

	public class AudioSource : Behaviour
	{
		public void PlayOneShot(AudioClip clip) { }
	}

	public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }

	public class Rigidbody : Component
	{
		public bool isKinematic { get; set; }
		public Vector3 velocity { get; set; }

		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			// The force goes straight into velocity, whatever the mode or mass; Unity applies it
			// at the physics step.
			if (!isKinematic) velocity += force;
		}
	}

	public class ParticleSystem : Component
	{
		public void Play() { }
	}

	public class Renderer : Component
	{
		public bool enabled { get; set; } = true;
		public Material material { get; set; }
	}

	public class MeshRenderer : Renderer { }

	public class SpriteRenderer : Renderer
	{
		public Color color { get; set; } = Color.white;
		public Sprite sprite { get; set; }
	}

	public class Light : Behaviour
	{
		public Color color { get; set; } = Color.white;
		public float intensity { get; set; } = 1f;
	}

	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> known = new Dictionary<string, Shader>();

		// The same name always gives the same Shader.
		public static Shader Find(string name)
		{
			lock (known)
			{
				// Unknown names still give a Shader; Unity gives null.
				if (!known.TryGetValue(name, out var s)) known[name] = s = new Shader { name = name };
				return s;
			}
		}
	}

	public class Material : Object
	{
		public Shader shader { get; set; }
		public Color color { get; set; } = Color.white;

		public Material(Shader shader) { this.shader = shader; name = shader?.name; }
		public Material(Material source) { shader = source.shader; color = source.color; name = source.name; }
	}

	public class Texture : Object
	{
	}

	public class Texture2D : Texture
	{
		public Texture2D(string name) { this.name = name; }
	}

	public class Sprite : Object
	{
		public Vector2 size { get; set; }

		public Sprite() : this(null) { }
		public Sprite(string name, float width = 100f, float height = 100f) { this.name = name; size = new Vector2(width, height); }
	}
}
