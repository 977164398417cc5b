// Stands in for the Unity engine's 2D physics: colliders with bounds from the object's position,
// scale and blank art's size (as renderers), Rigidbody2D rotation, and Physics2D.Raycast against
// the colliders' bounds. No simulation runs (nothing falls or collides on its own). Objects carry
// no engine layer here, so a raycast's layer mask selects nothing out.
using System;

namespace UnityEngine
{
	public struct LayerMask
	{
		static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Jellyking", "Map", "Item", "Enemy" };

		public static int NameToLayer(string layerName)
		{
			return Array.IndexOf(names, layerName);
		}
	}

	public class Collider2D : Behaviour
	{
		internal virtual Vector2 Size
		{
			get { return gameObject.artSize; }
		}

		public Bounds bounds
		{
			get
			{
				var s = transform.lossyScale;
				return new Bounds(transform.position, new Vector3(Math.Abs(Size.x * s.x), Math.Abs(Size.y * s.y), 0f));
			}
		}
	}

	public class BoxCollider2D : Collider2D
	{
		Vector2? fitted;

		// Unset, the box fits the art, as the engine fits a new box to its sprite.
		public Vector2 size
		{
			get { return fitted ?? gameObject.artSize; }
			set { fitted = value; }
		}

		internal override Vector2 Size
		{
			get { return size; }
		}
	}

	public class Collision2D
	{
	}

	public class Rigidbody2D : Component
	{
		// Degrees about z.
		public float rotation
		{
			get { return transform.localRotation.eulerAngles.z; }
			set { transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, value)); }
		}

		public void MoveRotation(float angle)
		{
			rotation = angle;
		}
	}

	public struct RaycastHit2D
	{
		public Collider2D collider { get; internal set; }
		public Vector2 point { get; internal set; }
	}

	public static class Physics2D
	{
		// The nearest active collider whose bounds the ray enters within distance, among those
		// whose depth (z) lies in [minDepth, maxDepth]; colliders the ray starts inside are skipped.
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask, float minDepth, float maxDepth)
		{
			var hit = new RaycastHit2D();
			float len = (float)Math.Sqrt(direction.x * direction.x + direction.y * direction.y);
			if (len == 0f)
				return hit;
			direction = new Vector2(direction.x / len, direction.y / len);
			float best = float.PositiveInfinity;
			foreach (var go in Runtime.Objects)
			{
				if (!go.activeInHierarchy)
					continue;
				foreach (var c in go.components)
				{
					var col = c as Collider2D;
					if (col == null || !col.enabled)
						continue;
					var b = col.bounds;
					if (b.center.z < minDepth || b.center.z > maxDepth)
						continue;
					float t = Enter(origin, direction, b);
					if (t > 0f && t <= distance && t < best)
					{
						best = t;
						hit.collider = col;
						hit.point = new Vector2(origin.x + direction.x * t, origin.y + direction.y * t);
					}
				}
			}
			return hit;
		}

		// Slab test: the ray's parameter where it enters the box; -1 if it misses or starts inside.
		static float Enter(Vector2 o, Vector2 d, Bounds b)
		{
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			float[] os = { o.x, o.y }, ds = { d.x, d.y }, mins = { b.min.x, b.min.y }, maxs = { b.max.x, b.max.y };
			for (int i = 0; i < 2; i++)
			{
				if (ds[i] == 0f)
				{
					if (os[i] < mins[i] || os[i] > maxs[i])
						return -1f;
					continue;
				}
				float t1 = (mins[i] - os[i]) / ds[i], t2 = (maxs[i] - os[i]) / ds[i];
				tmin = Math.Max(tmin, Math.Min(t1, t2));
				tmax = Math.Min(tmax, Math.Max(t1, t2));
			}
			return tmin <= tmax && tmin > 0f ? tmin : -1f;
		}
	}
}
