// A plain stand-in for the Unity engine's small maths types, not the real thing.
namespace UnityEngine
{
	public struct Color
	{
		public float r, g, b, a;

		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }

		public static Color black { get { return new Color(0, 0, 0, 1); } }
		public static Color blue { get { return new Color(0, 0, 1, 1); } }
		public static Color cyan { get { return new Color(0, 1, 1, 1); } }
		public static Color green { get { return new Color(0, 1, 0, 1); } }
		public static Color red { get { return new Color(1, 0, 0, 1); } }
		public static Color white { get { return new Color(1, 1, 1, 1); } }

		public static Color Lerp(Color x, Color y, float t)
		{
			t = Mathf.Clamp(t, 0f, 1f);
			return new Color(x.r + (y.r - x.r) * t, x.g + (y.g - x.g) * t, x.b + (y.b - x.b) * t, x.a + (y.a - x.a) * t);
		}
	}

	public struct Rect
	{
		public float x, y, width, height;

		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
	}

	public struct Bounds
	{
		public Vector3 center, size;

		public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }

		public Vector3 extents { get { return size * 0.5f; } }
		internal Vector3 min { get { return center - extents; } }
		internal Vector3 max { get { return center + extents; } }
	}

	public struct Ray
	{
		public Vector3 origin, direction;

		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
	}

	public struct RaycastHit
	{
		public Collider collider;
		public Vector3 point;
		public float distance;
	}

	// A set of layers, one bit per layer number.
	public struct LayerMask
	{
		public int value;

		public static implicit operator int(LayerMask m) { return m.value; }
	}

	public static class Mathf
	{
		public const float PI = (float)System.Math.PI;
		public const float Deg2Rad = PI / 180f;

		public static int Min(int a, int b) { return a < b ? a : b; }
		public static float Min(float a, float b) { return a < b ? a : b; }
		public static float Max(float a, float b) { return a > b ? a : b; }
		public static float Abs(float f) { return System.Math.Abs(f); }
		public static int Clamp(int v, int min, int max) { return v < min ? min : v > max ? max : v; }
		public static float Clamp(float v, float min, float max) { return v < min ? min : v > max ? max : v; }
		public static float Cos(float f) { return (float)System.Math.Cos(f); }
		public static float Sin(float f) { return (float)System.Math.Sin(f); }

		// t is clamped to 0..1.
		public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp(t, 0f, 1f); }

		// Lerps in degrees the short way round.
		public static float LerpAngle(float a, float b, float t)
		{
			// Unity wraps the difference into 0..360 first, so a gap of exactly -180 becomes 180.
			// Here % keeps it at -180, so LerpAngle(180, 0, 1) gives 0 where Unity gives 360, and
			// DeltaAngle(180, 0) gives -180 where Unity gives 180.
			float d = (b - a) % 360f;
			if (d > 180f) d -= 360f;
			if (d < -180f) d += 360f;
			return a + d * Clamp(t, 0f, 1f);
		}

		// The shortest turn from a to b in degrees, -180..180.
		public static float DeltaAngle(float a, float b) { return LerpAngle(a, b, 1f) - a; }
	}

	// Seedable random numbers; Engine.Reset reseeds with 0 so runs repeat.
	public static class Random
	{
		/// <summary>
		/// Unity starts from a different seed each run unless one is set; this generator always
		/// starts from 0.
		/// </summary>
		static System.Random rng = new System.Random(0);

		internal static void ResetStatics() { rng = new System.Random(0); }

		// max is excluded; an empty range gives min.
		public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }

		// Both ends can come out.
		public static float Range(float min, float max) { return min + (max - min) * (float)(rng.Next() / (double)(int.MaxValue - 1)); }

		public static Vector2 insideUnitCircle
		{
			get
			{
				double r = System.Math.Sqrt(rng.NextDouble()), t = rng.NextDouble() * 2 * System.Math.PI;
				return new Vector2((float)(r * System.Math.Cos(t)), (float)(r * System.Math.Sin(t)));
			}
		}
	}
}
