// Stands in for the Unity engine's drawing, animation and sound components. Nothing is drawn or
// heard: Renderer bounds come from the object's position, scale and blank art's size (one unit
// square but where the player gives the size its prefab or scene holds), the Camera is
// orthographic and maps viewport, screen and world by its position and orthographicSize, Animator
// keeps its integer parameters, AudioSource its clip and play state, GUI draws nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		Material _material;

		public bool enabled { get; set; } = true;
		public string sortingLayerName { get; set; } = "Default";

		public Bounds bounds
		{
			get
			{
				var s = transform.lossyScale;
				var art = gameObject.artSize;
				return new Bounds(transform.position, new Vector3(Math.Abs(art.x * s.x), Math.Abs(art.y * s.y), 0f));
			}
		}

		public Material material
		{
			get { return _material ?? (_material = new Material { name = name }); }
			set { _material = value; }
		}
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
	}

	public class TrailRenderer : Renderer
	{
	}

	public class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }

		public void Play()
		{
			isPlaying = true;
		}

		public void Stop()
		{
			isPlaying = false;
		}
	}

	public class Camera : Behaviour
	{
		// Half the view's height in world units: 6.4, as the game's scenes set it (the 1280 px high
		// screen at 100 px a unit; MapTerrain's start blocks stand at the 720 px width's edges, +-3.59).
		public float orthographicSize { get; set; } = 6.4f;

		float HalfWidth
		{
			get { return orthographicSize * Screen.width / Screen.height; }
		}

		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			return new Vector3(position.x / Screen.width, position.y / Screen.height, position.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			var c = transform.position;
			return new Vector3(c.x + (position.x * 2f - 1f) * HalfWidth, c.y + (position.y * 2f - 1f) * orthographicSize, c.z + position.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return ViewportToWorldPoint(ScreenToViewportPoint(position));
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			var c = transform.position;
			return new Vector3(((position.x - c.x) / HalfWidth + 1f) / 2f, ((position.y - c.y) / orthographicSize + 1f) / 2f, position.z - c.z);
		}
	}

	public static class GUI
	{
		public static Color color { get; set; } = Color.white;
		public static int depth { get; set; }

		public static void DrawTexture(Rect position, Texture image)
		{
		}
	}

	public struct AnimatorStateInfo
	{
		readonly string state;

		internal AnimatorStateInfo(string state, float length)
		{
			this.state = state;
			this.length = length;
		}

		public float length { get; }

		// A state's full name ("Base Layer.x") or its short one. With no controller (missing art is
		// blank) every state is a blank clip of length 0, so the state looked for is the one reached.
		public bool IsName(string name)
		{
			return state == null || name == state || name == "Base Layer." + state;
		}
	}

	// No animation controllers are here: the current state is a blank one (see IsName).
	public class Animator : Behaviour
	{
		readonly Dictionary<string, int> ints = new Dictionary<string, int>();
		internal string state;

		public int GetInteger(string name)
		{
			int v;
			return ints.TryGetValue(name, out v) ? v : 0;
		}

		public void SetInteger(string name, int value)
		{
			ints[name] = value;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			return new AnimatorStateInfo(state, 0f);
		}
	}

	// Plays for its clip's length in the game's time.
	public class AudioSource : Behaviour
	{
		internal bool playing;	// started and not stopped (the player's dump shows it)
		float startedAt;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public float minDistance { get; set; } = 1f;
		public float maxDistance { get; set; } = 500f;

		public float time
		{
			get { return playing ? Time.realtimeSinceStartup - startedAt : 0f; }
		}

		public bool isPlaying
		{
			get { return playing && clip != null && time < clip.length; }
		}

		public void Play()
		{
			playing = true;
			startedAt = Time.realtimeSinceStartup;
		}

		public void Stop()
		{
			playing = false;
		}
	}
}
