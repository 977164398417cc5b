// Stands in for the Unity engine's math types: Vector2, Vector3, Quaternion (Euler angles in the
// engine's Z, X, Y order), Matrix4x4, Bounds, Rect, Color, Mathf and Random.
using System;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x;
		public float y;

		public Vector2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}

		public void Set(float newX, float newY)
		{
			x = newX;
			y = newY;
		}

		public static Vector2 operator +(Vector2 a, Vector2 b)
		{
			return new Vector2(a.x + b.x, a.y + b.y);
		}

		public static Vector2 operator -(Vector2 a)
		{
			return new Vector2(-a.x, -a.y);
		}

		public override string ToString()
		{
			return "(" + Vector3.F1(x) + ", " + Vector3.F1(y) + ")";
		}
	}

	public struct Vector3
	{
		public float x;
		public float y;
		public float z;

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 forward
		{
			get { return new Vector3(0f, 0f, 1f); }
		}

		public void Set(float newX, float newY, float newZ)
		{
			x = newX;
			y = newY;
			z = newZ;
		}

		public static Vector3 operator +(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		}

		public static Vector3 operator -(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		}

		public static Vector3 operator *(Vector3 a, float d)
		{
			return new Vector3(a.x * d, a.y * d, a.z * d);
		}

		public static implicit operator Vector3(Vector2 v)
		{
			return new Vector3(v.x, v.y, 0f);
		}

		public static implicit operator Vector2(Vector3 v)
		{
			return new Vector2(v.x, v.y);
		}

		public override string ToString()
		{
			return "(" + F1(x) + ", " + F1(y) + ", " + F1(z) + ")";
		}

		// One decimal, as Unity's runtime prints it: a value that rounds to zero has no sign.
		internal static string F1(float v)
		{
			string s = v.ToString("F1");
			return s == "-0.0" ? "0.0" : s;
		}
	}

	public struct Quaternion
	{
		/// <summary>
		/// The components are internal in this stub, unlike Unity, where x, y, z and w are public
		/// fields and the four-float constructor is public as well.
		/// </summary>
		internal float x, y, z, w;

		internal Quaternion(float x, float y, float z, float w)
		{
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		public static Quaternion identity
		{
			get { return new Quaternion(0f, 0f, 0f, 1f); }
		}

		// Rotates about z, then x, then y, as the engine does.
		public static Quaternion Euler(Vector3 euler)
		{
			var qx = AngleAxis(euler.x, new Vector3(1f, 0f, 0f));
			var qy = AngleAxis(euler.y, new Vector3(0f, 1f, 0f));
			var qz = AngleAxis(euler.z, new Vector3(0f, 0f, 1f));
			return Multiply(qy, Multiply(qx, qz));
		}

		public Vector3 eulerAngles
		{
			get
			{
				float r12 = 2f * (y * z - w * x);
				float ex, ey, ez;
				if (Math.Abs(r12) < 0.99999f)
				{
					ex = (float)Math.Asin(-r12);
					ey = (float)Math.Atan2(2f * (x * z + w * y), 1f - 2f * (x * x + y * y));
					ez = (float)Math.Atan2(2f * (x * y + w * z), 1f - 2f * (x * x + z * z));
				}
				else
				{
					ex = r12 < 0 ? (float)Math.PI / 2f : -(float)Math.PI / 2f;
					ey = (float)Math.Atan2(-2f * (x * z - w * y), 1f - 2f * (y * y + z * z));
					ez = 0f;
				}
				return new Vector3(Degrees(ex), Degrees(ey), Degrees(ez));
			}
		}

		static float Degrees(float radians)
		{
			float d = radians * 180f / (float)Math.PI;
			return d < 0f ? d + 360f : d;
		}

		internal static Quaternion AngleAxis(float angle, Vector3 axis)
		{
			float len = (float)Math.Sqrt(axis.x * axis.x + axis.y * axis.y + axis.z * axis.z);
			if (len == 0f)
				return identity;
			float half = angle * (float)Math.PI / 360f;
			float s = (float)Math.Sin(half) / len;
			return new Quaternion(axis.x * s, axis.y * s, axis.z * s, (float)Math.Cos(half));
		}

		internal static Quaternion Multiply(Quaternion a, Quaternion b)
		{
			return new Quaternion(
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
				a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		internal static Quaternion Inverse(Quaternion q)
		{
			return new Quaternion(-q.x, -q.y, -q.z, q.w);
		}

		internal static Vector3 Rotate(Quaternion q, Vector3 v)
		{
			float tx = 2f * (q.y * v.z - q.z * v.y);
			float ty = 2f * (q.z * v.x - q.x * v.z);
			float tz = 2f * (q.x * v.y - q.y * v.x);
			return new Vector3(
				v.x + q.w * tx + (q.y * tz - q.z * ty),
				v.y + q.w * ty + (q.z * tx - q.x * tz),
				v.z + q.w * tz + (q.x * ty - q.y * tx));
		}
	}

	public struct Matrix4x4
	{
		readonly float[] m;

		Matrix4x4(float[] m)
		{
			this.m = m;
		}

		float this[int row, int col]
		{
			// A Matrix4x4 with no array, such as a default one, reads as the identity in this
			// stub, unlike Unity, whose default Matrix4x4 is all zeros; this indexer is also
			// private here, while Unity's is public.
			get { return m == null ? (row == col ? 1f : 0f) : m[row * 4 + col]; }
		}

		public Vector3 MultiplyPoint(Vector3 p)
		{
			float x = this[0, 0] * p.x + this[0, 1] * p.y + this[0, 2] * p.z + this[0, 3];
			float y = this[1, 0] * p.x + this[1, 1] * p.y + this[1, 2] * p.z + this[1, 3];
			float z = this[2, 0] * p.x + this[2, 1] * p.y + this[2, 2] * p.z + this[2, 3];
			float w = this[3, 0] * p.x + this[3, 1] * p.y + this[3, 2] * p.z + this[3, 3];
			// When w is zero, the point comes back undivided in this stub, while Unity's
			// MultiplyPoint divides by w in every case, which gives infinities or NaN.
			return w == 0f || w == 1f ? new Vector3(x, y, z) : new Vector3(x / w, y / w, z / w);
		}

		internal static Matrix4x4 Multiply(Matrix4x4 a, Matrix4x4 b)
		{
			var r = new float[16];
			for (int i = 0; i < 4; i++)
				for (int j = 0; j < 4; j++)
					for (int k = 0; k < 4; k++)
						r[i * 4 + j] += a[i, k] * b[k, j];
			return new Matrix4x4(r);
		}

		static Matrix4x4 Linear(Vector3 c0, Vector3 c1, Vector3 c2, Vector3 t)
		{
			return new Matrix4x4(new[] {
				c0.x, c1.x, c2.x, t.x,
				c0.y, c1.y, c2.y, t.y,
				c0.z, c1.z, c2.z, t.z,
				0f, 0f, 0f, 1f });
		}

		// Translation * rotation * scale.
		internal static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
		{
			return Linear(
				Quaternion.Rotate(q, new Vector3(s.x, 0f, 0f)),
				Quaternion.Rotate(q, new Vector3(0f, s.y, 0f)),
				Quaternion.Rotate(q, new Vector3(0f, 0f, s.z)),
				pos);
		}

		// The inverse of TRS: scale^-1 * rotation^-1 * translation^-1.
		internal static Matrix4x4 InverseTRS(Vector3 pos, Quaternion q, Vector3 s)
		{
			var inv = Quaternion.Inverse(q);
			var scale = Linear(new Vector3(Inv(s.x), 0f, 0f), new Vector3(0f, Inv(s.y), 0f), new Vector3(0f, 0f, Inv(s.z)), new Vector3());
			var rot = TRS(new Vector3(), inv, new Vector3(1f, 1f, 1f));
			var move = Linear(new Vector3(1f, 0f, 0f), new Vector3(0f, 1f, 0f), new Vector3(0f, 0f, 1f), new Vector3(-pos.x, -pos.y, -pos.z));
			return Multiply(scale, Multiply(rot, move));
		}

		static float Inv(float f)
		{
			return f == 0f ? 0f : 1f / f;
		}
	}

	public struct Bounds
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; }

		internal Bounds(Vector3 center, Vector3 size)
		{
			this.center = center;
			this.size = size;
		}

		public Vector3 min
		{
			get { return center - size * 0.5f; }
		}

		public Vector3 max
		{
			get { return center + size * 0.5f; }
		}
	}

	public struct Rect
	{
		/// <summary>
		/// The stub keeps the values but never exposes them: Unity's Rect has x, y, width and
		/// height properties and more, and this stub offers none of them.
		/// </summary>
		readonly float x, y, width, height;

		public Rect(float x, float y, float width, float height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}
	}

	public struct Color
	{
		public float r, g, b, a;

		public Color(float r, float g, float b, float a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static Color black
		{
			get { return new Color(0f, 0f, 0f, 1f); }
		}

		public static Color red
		{
			get { return new Color(1f, 0f, 0f, 1f); }
		}

		public static Color white
		{
			get { return new Color(1f, 1f, 1f, 1f); }
		}
	}

	public static class Mathf
	{
		public static float Abs(float f)
		{
			return Math.Abs(f);
		}

		public static float Ceil(float f)
		{
			return (float)Math.Ceiling(f);
		}

		public static float Clamp01(float value)
		{
			return value < 0f ? 0f : value > 1f ? 1f : value;
		}

		public static float Max(float a, float b)
		{
			return a > b ? a : b;
		}

		public static int Max(int a, int b)
		{
			return a > b ? a : b;
		}

		public static float Min(float a, float b)
		{
			return a < b ? a : b;
		}

		public static int Min(int a, int b)
		{
			return a < b ? a : b;
		}

		public static float Pow(float f, float p)
		{
			return (float)Math.Pow(f, p);
		}

		// Halves go to the even number, as in the engine.
		public static int RoundToInt(float f)
		{
			return (int)Math.Round(f);
		}

		public static float Sqrt(float f)
		{
			return (float)Math.Sqrt(f);
		}

		public static float Tan(float f)
		{
			return (float)Math.Tan(f);
		}
	}

	public static class Random
	{
		static readonly System.Random rand = new System.Random();

		// Both ends included.
		public static float Range(float min, float max)
		{
			return min + (float)rand.NextDouble() * (max - min);
		}

		// max excluded.
		public static int Range(int min, int max)
		{
			return max <= min ? min : rand.Next(min, max);
		}

		public static Vector3 insideUnitSphere
		{
			get
			{
				while (true)
				{
					var v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
					if (v.x * v.x + v.y * v.y + v.z * v.z <= 1f)
						return v;
				}
			}
		}
	}
}
