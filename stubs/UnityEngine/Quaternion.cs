// A plain stand-in for the Unity engine's rotations, not the real thing.
namespace UnityEngine
{
	public struct Quaternion
	{
		public float x, y, z, w;

		public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

		public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

		// Degrees; rotates about z first, then x, then y.
		public static Quaternion Euler(float x, float y, float z)
		{
			return Axis(0, 1, 0, y) * Axis(1, 0, 0, x) * Axis(0, 0, 1, z);
		}

		static Quaternion Axis(float ax, float ay, float az, float deg)
		{
			double h = deg * System.Math.PI / 360.0;
			float s = (float)System.Math.Sin(h);
			return new Quaternion(ax * s, ay * s, az * s, (float)System.Math.Cos(h));
		}

		// Degrees, each 0..360, in the order Euler takes them.
		public Vector3 eulerAngles
		{
			get
			{
				double m02 = 2 * (x * z + w * y), m12 = 2 * (y * z - w * x), m22 = 1 - 2 * (x * x + y * y);
				double m10 = 2 * (x * y + w * z), m11 = 1 - 2 * (x * x + z * z);
				double m00 = 1 - 2 * (y * y + z * z), m20 = 2 * (x * z - w * y);
				double ax = System.Math.Asin(System.Math.Clamp(-m12, -1.0, 1.0)), ay, az;
				if (System.Math.Abs(m12) < 0.9999) { ay = System.Math.Atan2(m02, m22); az = System.Math.Atan2(m10, m11); }
				else { ay = System.Math.Atan2(-m20, m00); az = 0; }
				return new Vector3(Deg(ax), Deg(ay), Deg(az));
			}
		}

		static float Deg(double r)
		{
			// Angles are rounded to four decimal places before wrapping into 0..360, so near-whole
			// values come out whole here, while Unity returns the unrounded float.
			double d = System.Math.Round(r * 180.0 / System.Math.PI, 4) % 360.0;
			return (float)(d < 0 ? d + 360.0 : d + 0.0);
		}

		public static Quaternion operator *(Quaternion a, Quaternion b)
		{
			return new Quaternion(
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
				a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		public static Vector3 operator *(Quaternion q, Vector3 v)
		{
			// t = 2 (q x v); v' = v + w t + q x t
			float tx = 2 * (q.y * v.z - q.z * v.y), ty = 2 * (q.z * v.x - q.x * v.z), tz = 2 * (q.x * v.y - q.y * v.x);
			return new Vector3(
				v.x + q.w * tx + (q.y * tz - q.z * ty),
				v.y + q.w * ty + (q.z * tx - q.x * tz),
				v.z + q.w * tz + (q.x * ty - q.y * tx));
		}
	}
}
