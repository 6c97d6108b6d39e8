// Stand-in for Unity's UnityEngine value types: only what the game's scripts call.
using System.Globalization;

namespace UnityEngine {

	public struct Vector2 {
		public float x;
		public float y;

		public Vector2 (float x, float y) {
			this.x = x;
			this.y = y;
		}

		public static Vector2 zero { get { return new Vector2(0f, 0f); } }

		// Makes this vector length 1; one too small to have a direction becomes zero.
		public void Normalize () {
			float m = (float)System.Math.Sqrt(x * x + y * y);
			if (m > 1e-5f) {
				x /= m;
				y /= m;
			} else {
				x = 0f;
				y = 0f;
			}
		}

		public static Vector2 operator * (Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }

		// As in Unity, == is true when the two are closer than 1e-5.
		public static bool operator == (Vector2 a, Vector2 b) {
			float dx = a.x - b.x;
			float dy = a.y - b.y;
			return dx * dx + dy * dy < 1e-5f * 1e-5f;
		}
		public static bool operator != (Vector2 a, Vector2 b) { return !(a == b); }

		public static implicit operator Vector2 (Vector3 v) { return new Vector2(v.x, v.y); }
		public static implicit operator Vector3 (Vector2 v) { return new Vector3(v.x, v.y, 0f); }

		public override bool Equals (object other) {
			if (!(other is Vector2)) return false;
			Vector2 v = (Vector2)other;
			return x.Equals(v.x) && y.Equals(v.y);
		}

		public override int GetHashCode () {
			return x.GetHashCode() ^ (y.GetHashCode() << 2);
		}

		public override string ToString () {
			return "(" + F(x) + ", " + F(y) + ")";
		}

		internal static string F (float f) {
			return f.ToString("F1", CultureInfo.InvariantCulture);
		}
	}

	public struct Vector3 {
		public float x;
		public float y;
		public float z;

		public Vector3 (float x, float y, float z) {
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public Vector3 (float x, float y) {
			this.x = x;
			this.y = y;
			this.z = 0f;
		}

		public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
		public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }
		public static Vector3 forward { get { return new Vector3(0f, 0f, 1f); } }

		public static float Distance (Vector3 a, Vector3 b) {
			float dx = a.x - b.x;
			float dy = a.y - b.y;
			float dz = a.z - b.z;
			return (float)System.Math.Sqrt(dx * dx + dy * dy + dz * dz);
		}

		public static Vector3 operator + (Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator - (Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator * (Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }

		// As in Unity, == is true when the two are closer than 1e-5.
		public static bool operator == (Vector3 a, Vector3 b) {
			float dx = a.x - b.x;
			float dy = a.y - b.y;
			float dz = a.z - b.z;
			return dx * dx + dy * dy + dz * dz < 1e-5f * 1e-5f;
		}
		public static bool operator != (Vector3 a, Vector3 b) { return !(a == b); }

		public override bool Equals (object other) {
			if (!(other is Vector3)) return false;
			Vector3 v = (Vector3)other;
			return x.Equals(v.x) && y.Equals(v.y) && z.Equals(v.z);
		}

		public override int GetHashCode () {
			return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2);
		}

		public override string ToString () {
			return "(" + Vector2.F(x) + ", " + Vector2.F(y) + ", " + Vector2.F(z) + ")";
		}
	}

	public struct Vector4 {
		public float x;
		public float y;
		public float z;
		public float w;

		public Vector4 (float x, float y, float z, float w) {
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		public override string ToString () {
			return "(" + Vector2.F(x) + ", " + Vector2.F(y) + ", " + Vector2.F(z) + ", " + Vector2.F(w) + ")";
		}
	}

	public struct Quaternion {
		public float x;
		public float y;
		public float z;
		public float w;

		public Quaternion (float x, float y, float z, float w) {
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

		// Rotates by angle degrees about axis.
		public static Quaternion AngleAxis (float angle, Vector3 axis) {
			double len = System.Math.Sqrt(axis.x * axis.x + axis.y * axis.y + axis.z * axis.z);
			if (len < 1e-6) return identity;
			double half = angle * System.Math.PI / 360.0;
			double s = System.Math.Sin(half) / len;
			return new Quaternion((float)(axis.x * s), (float)(axis.y * s), (float)(axis.z * s), (float)System.Math.Cos(half));
		}

		// As in Unity: z degrees about the z axis, then x about the x axis, then y about the y axis.
		public static Quaternion Euler (Vector3 euler) {
			Quaternion qx = AngleAxis(euler.x, new Vector3(1f, 0f, 0f));
			Quaternion qy = AngleAxis(euler.y, new Vector3(0f, 1f, 0f));
			Quaternion qz = AngleAxis(euler.z, new Vector3(0f, 0f, 1f));
			return qy * qx * qz;
		}

		// The angles that Euler turns back into this rotation, each in [0, 360).
		public Vector3 eulerAngles {
			get {
				double m12 = 2.0 * (y * z - w * x);
				double ex, ey, ez;
				if (System.Math.Abs(m12) < 0.99999) {
					ex = System.Math.Asin(-m12);
					ey = System.Math.Atan2(2.0 * (x * z + w * y), 1.0 - 2.0 * (x * x + y * y));
					ez = System.Math.Atan2(2.0 * (x * y + w * z), 1.0 - 2.0 * (x * x + z * z));
				} else {
					ex = m12 < 0 ? System.Math.PI / 2 : -System.Math.PI / 2;
					ey = System.Math.Atan2(-2.0 * (x * z - w * y), 1.0 - 2.0 * (y * y + z * z));
					ez = 0.0;
				}
				return new Vector3(Degrees(ex), Degrees(ey), Degrees(ez));
			}
		}

		static float Degrees (double rad) {
			double d = rad * 180.0 / System.Math.PI;
			d %= 360.0;
			if (d <= 0) d += 360.0;
			return d >= 360.0 ? 0f : (float)d;
		}

		public static Quaternion Inverse (Quaternion q) { return new Quaternion(-q.x, -q.y, -q.z, q.w); }

		// Rotation b, then rotation a.
		public static Quaternion operator * (Quaternion a, Quaternion b) {
			return new Quaternion(
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
				a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}
	}

	public struct Color {
		public float r;
		public float g;
		public float b;
		public float a;

		public Color (float r, float g, float b, float a) {
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }
		public static Color clear { get { return new Color(0f, 0f, 0f, 0f); } }
	}

	public struct Color32 {
		public byte r;
		public byte g;
		public byte b;
		public byte a;

		public Color32 (byte r, byte g, byte b, byte a) {
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static implicit operator Color (Color32 c) {
			return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
		}
	}

	public struct Rect {
		public float x;
		public float y;
		public float width;
		public float height;

		public Rect (float x, float y, float width, float height) {
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}

		public Vector2 size { get { return new Vector2(width, height); } }
	}

	public struct Bounds {
		public Vector3 center;
		public Vector3 size;

		public Bounds (Vector3 center, Vector3 size) {
			this.center = center;
			this.size = size;
		}
	}

	public struct Resolution {
		public int width;
		public int height;

		/// <summary>
		/// Unity's Resolution.ToString also gives the refresh rate; this stub prints only the size.
		/// </summary>
		public override string ToString () {
			return width + " x " + height;
		}
	}

	public static class Mathf {
		public const float PI = (float)System.Math.PI;

		public static float Abs (float f) { return System.Math.Abs(f); }
		public static float Ceil (float f) { return (float)System.Math.Ceiling(f); }
		public static float Cos (float f) { return (float)System.Math.Cos(f); }
		// Like Unity, rounds halves to the even number.
		public static float Round (float f) { return (float)System.Math.Round(f); }
		// 1 for zero and above, -1 below.
		public static float Sign (float f) { return f >= 0f ? 1f : -1f; }

		// t is clamped to [0, 1].
		public static float Lerp (float a, float b, float t) {
			if (t < 0f) t = 0f;
			if (t > 1f) t = 1f;
			return a + (b - a) * t;
		}
	}

	public static class Random {
		/// <summary>
		/// Seeding uses System.Random, so one seed gives a different sequence than Unity's
		/// generator would.
		/// </summary>
		static System.Random rng = new System.Random();

		// Seeds the generator: the same seed gives the same numbers.
		public static void InitState (int seed) { rng = new System.Random(seed); }

		// max is excluded; equal bounds give min.
		public static int Range (int min, int max) {
			return min <= max ? rng.Next(min, max) : rng.Next(max + 1, min + 1);
		}

		// Between min and max.
		public static float Range (float min, float max) {
			// NextDouble is below 1, so max is never returned here, while Unity's float Range
			// includes max.
			return min + (float)rng.NextDouble() * (max - min);
		}

		// A point inside the circle of radius 1, evenly spread.
		public static Vector2 insideUnitCircle {
			get {
				double r = System.Math.Sqrt(rng.NextDouble());
				double t = rng.NextDouble() * 2.0 * System.Math.PI;
				return new Vector2((float)(r * System.Math.Cos(t)), (float)(r * System.Math.Sin(t)));
			}
		}
	}
}
