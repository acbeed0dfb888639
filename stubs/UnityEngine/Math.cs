// Stands in for the Unity engine (plain stand-in, no rendering): Vector3, Quaternion, Mathf, Color.
using System;
using System.Globalization;

namespace UnityEngine {
	[Serializable]
	public struct Vector3 {
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 zero => new Vector3(0, 0, 0);
		public static Vector3 one => new Vector3(1, 1, 1);
		public static Vector3 up => new Vector3(0, 1, 0);
		public static Vector3 left => new Vector3(-1, 0, 0);
		public static Vector3 right => new Vector3(1, 0, 0);
		public static Vector3 forward => new Vector3(0, 0, 1);
		public static Vector3 back => new Vector3(0, 0, -1);
		/// <summary>
		/// Any index other than 0 or 1 gives z, whereas Unity throws IndexOutOfRangeException.
		/// </summary>
		public float this[int i] => i == 0 ? x : i == 1 ? y : z;
		public float sqrMagnitude => x * x + y * y + z * z;
		public float magnitude => (float)Math.Sqrt(sqrMagnitude);
		public Vector3 normalized { get { var m = magnitude; return m > 1e-5f ? this / m : zero; } }
		public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
		public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
		public static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
		public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
		public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp01(t);
		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
		public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
		public static Vector3 operator *(float d, Vector3 a) => a * d;
		public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
		// Approximate, as in Unity.
		public static bool operator ==(Vector3 a, Vector3 b) => (a - b).sqrMagnitude < 9.99999944E-11f;
		public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
		public override bool Equals(object o) => o is Vector3 v && x == v.x && y == v.y && z == v.z;
		public override int GetHashCode() => HashCode.Combine(x, y, z);
		public override string ToString() => "(" + F1(x) + ", " + F1(y) + ", " + F1(z) + ")";
		static string F1(float v) => (Math.Round(v, 1) + 0.0).ToString("0.0", CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// Has no == operator, whereas Unity's Quaternion compares two rotations with a dot-product
	/// tolerance.
	/// </summary>
	[Serializable]
	public struct Quaternion {
		public float x, y, z, w;
		public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
		static Quaternion Q(double x, double y, double z, double w) => new Quaternion((float)x, (float)y, (float)z, (float)w);
		public static Quaternion identity => new Quaternion(0, 0, 0, 1);

		public static Quaternion AngleAxis(float angle, Vector3 axis) {
			var n = axis.normalized;
			double h = angle * Math.PI / 360.0, s = Math.Sin(h);
			return Q(n.x * s, n.y * s, n.z * s, Math.Cos(h));
		}
		// Unity's order: z, then x, then y.
		public static Quaternion Euler(float x, float y, float z) => AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
		public static Quaternion Euler(Vector3 e) => Euler(e.x, e.y, e.z);
		public Vector3 eulerAngles {
			get {
				double sx = 2.0 * (w * x - y * z);
				if (Math.Abs(sx) >= 0.99999) return new Vector3(Deg(Math.Sign(sx) * Math.PI / 2), Deg(Math.Atan2(2.0 * (w * y - x * z), 1 - 2.0 * (y * y + z * z))), 0);
				return new Vector3(Deg(Math.Asin(sx)), Deg(Math.Atan2(2.0 * (x * z + w * y), 1 - 2.0 * (x * x + y * y))), Deg(Math.Atan2(2.0 * (x * y + w * z), 1 - 2.0 * (x * x + z * z))));
			}
		}
		static float Deg(double r) { var d = (float)(r * 180.0 / Math.PI) % 360f; if (d < 0) d += 360f; return d >= 359.9999f ? 0f : d; }

		// The rotation whose forward is the given direction, with up as near Vector3.up as it can be.
		public static Quaternion LookRotation(Vector3 forward) {
			var f = forward.normalized;
			// A zero direction gives identity silently; Unity also logs that the viewing vector is
			// zero.
			if (f.sqrMagnitude < 1e-10f) return identity;
			var r = Vector3.Cross(Vector3.up, f);
			if (r.sqrMagnitude < 1e-10f) r = Vector3.right;
			r = r.normalized;
			var u = Vector3.Cross(f, r);
			double tr = r.x + u.y + f.z, s;
			if (tr > 0) { s = Math.Sqrt(tr + 1) * 2; return Q((u.z - f.y) / s, (f.x - r.z) / s, (r.y - u.x) / s, 0.25 * s); }
			if (r.x > u.y && r.x > f.z) { s = Math.Sqrt(1 + r.x - u.y - f.z) * 2; return Q(0.25 * s, (u.x + r.y) / s, (f.x + r.z) / s, (u.z - f.y) / s); }
			if (u.y > f.z) { s = Math.Sqrt(1 + u.y - r.x - f.z) * 2; return Q((u.x + r.y) / s, 0.25 * s, (f.y + u.z) / s, (f.x - r.z) / s); }
			s = Math.Sqrt(1 + f.z - r.x - u.y) * 2;
			return Q((f.x + r.z) / s, (f.y + u.z) / s, 0.25 * s, (r.y - u.x) / s);
		}

		public static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);
		// Normalised linear blend along the shorter way.
		public static Quaternion Lerp(Quaternion a, Quaternion b, float t) {
			t = Mathf.Clamp01(t);
			float k = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w < 0 ? -1 : 1;
			double qx = a.x + (k * b.x - a.x) * t, qy = a.y + (k * b.y - a.y) * t, qz = a.z + (k * b.z - a.z) * t, qw = a.w + (k * b.w - a.w) * t;
			var m = Math.Sqrt(qx * qx + qy * qy + qz * qz + qw * qw);
			return m < 1e-8 ? identity : Q(qx / m, qy / m, qz / m, qw / m);
		}
		public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
			a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
			a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
			a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
			a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		public static Vector3 operator *(Quaternion q, Vector3 v) {
			var u = new Vector3(q.x, q.y, q.z);
			var t = Vector3.Cross(u, v) * 2f;
			return v + t * q.w + Vector3.Cross(u, t);
		}
	}

	public static class Mathf {
		public const float PI = (float)Math.PI, Infinity = float.PositiveInfinity;
		public static float Min(float a, float b) => a < b ? a : b;
		public static int Min(int a, int b) => a < b ? a : b;
		public static float Max(float a, float b) => a > b ? a : b;
		public static int Max(int a, int b) => a > b ? a : b;
		public static float Abs(float f) => Math.Abs(f);
		/// <summary>
		/// A half-turn apart gives -180 here, whereas Unity gives 180: for current 0 and target
		/// 180, (180 % 360 + 540) % 360 - 180 = 720 % 360 - 180 = -180.
		/// </summary>
		public static float DeltaAngle(float current, float target) => ((target - current) % 360f + 540f) % 360f - 180f;
		public static int Abs(int i) => Math.Abs(i);
		public static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;
		public static int Clamp(int v, int min, int max) => v < min ? min : v > max ? max : v;
		public static float Clamp01(float v) => Clamp(v, 0f, 1f);
		public static float Sin(float f) => (float)Math.Sin(f);
		public static int RoundToInt(float f) => (int)Math.Round(f);
		public static bool Approximately(float a, float b) => Math.Abs(b - a) < Math.Max(1E-06f * Math.Max(Math.Abs(a), Math.Abs(b)), float.Epsilon * 8f);
	}

	[Serializable]
	public struct Color {
		public float r, g, b, a;
		public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static Color white => new Color(1, 1, 1);
		public static Color gray => new Color(0.5f, 0.5f, 0.5f);
	}
}
