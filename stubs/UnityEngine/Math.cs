// Stand-in for the Unity engine's math types: only the members the game's code calls.
using System;
using Num = System.Numerics;

namespace UnityEngine
{
	public struct Vector3
	{
		public float x, y, z;

		public Vector3(float fX, float fY, float fZ)
		{
			x = fX;
			y = fY;
			z = fZ;
		}

		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
		public static Vector3 one { get { return new Vector3(1, 1, 1); } }
		public static Vector3 forward { get { return new Vector3(0, 0, 1); } }
		public static Vector3 right { get { return new Vector3(1, 0, 0); } }

		public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }

		public Vector3 normalized
		{
			get
			{
				float fLen = magnitude;
				return fLen > 1e-5f ? this / fLen : zero;
			}
		}

		public void Normalize()
		{
			this = normalized;
		}

		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator *(Vector3 a, float f) { return new Vector3(a.x * f, a.y * f, a.z * f); }
		public static Vector3 operator *(float f, Vector3 a) { return a * f; }
		public static Vector3 operator /(Vector3 a, float f) { return new Vector3(a.x / f, a.y / f, a.z / f); }
		public static bool operator ==(Vector3 a, Vector3 b) { return (a - b).magnitude < 1e-5f; }
		public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }

		/// <summary>
		/// Equals uses the approximate == here, so Assert.Equal on vectors passes within 1e-5;
		/// Unity's Equals compares the components exactly.
		/// </summary>
		public override bool Equals(object other) { return other is Vector3 && this == (Vector3)other; }
		public override int GetHashCode() { return x.GetHashCode() ^ y.GetHashCode() << 2 ^ z.GetHashCode() >> 2; }
		public override string ToString() { return string.Format("({0:F2}, {1:F2}, {2:F2})", x, y, z); }

		public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
		{
			t = Math.Clamp(t, 0.0f, 1.0f);
			return a + (b - a) * t;
		}

		public static float Distance(Vector3 a, Vector3 b)
		{
			return (a - b).magnitude;
		}

		public static float Angle(Vector3 from, Vector3 to)
		{
			float fDen = from.magnitude * to.magnitude;
			if (fDen < 1e-15f)
				return 0.0f;
			float fDot = Math.Clamp((from.x * to.x + from.y * to.y + from.z * to.z) / fDen, -1.0f, 1.0f);
			return (float)(Math.Acos(fDot) * 180.0 / Math.PI);
		}

		internal Num.Vector3 ToNum() { return new Num.Vector3(x, y, z); }
		internal static Vector3 FromNum(Num.Vector3 v) { return new Vector3(v.X, v.Y, v.Z); }
	}

	public struct Vector2
	{
		public float x, y;
	}

	/// <summary>
	/// Rotations, handed on to System.Numerics: a * b applies b first, as in Unity.
	/// </summary>
	public struct Quaternion
	{
		private Num.Quaternion m_q;

		private Quaternion(Num.Quaternion q)
		{
			m_q = q;
		}

		/// <summary>
		/// A default, all-zero quaternion acts as identity here; in Unity it stays all zeros.
		/// </summary>
		private Num.Quaternion Value { get { return m_q.Equals(default(Num.Quaternion)) ? Num.Quaternion.Identity : m_q; } }

		public static Quaternion identity { get { return new Quaternion(Num.Quaternion.Identity); } }

		public static Quaternion Euler(float fX, float fY, float fZ)
		{
			const float DEG = (float)(Math.PI / 180.0);
			return new Quaternion(Num.Quaternion.CreateFromYawPitchRoll(fY * DEG, fX * DEG, fZ * DEG));
		}

		public static Quaternion LookRotation(Vector3 forward)
		{
			Vector3 f = forward.normalized;
			if (f == Vector3.zero)
				return identity;
			Num.Vector3 vRight = Num.Vector3.Cross(Num.Vector3.UnitY, f.ToNum());
			vRight = vRight.Length() < 1e-5f ? Num.Vector3.UnitX : Num.Vector3.Normalize(vRight);
			Num.Vector3 vUp = Num.Vector3.Cross(f.ToNum(), vRight);
			var m = new Num.Matrix4x4(vRight.X, vRight.Y, vRight.Z, 0, vUp.X, vUp.Y, vUp.Z, 0, f.x, f.y, f.z, 0, 0, 0, 0, 1);
			return new Quaternion(Num.Quaternion.Normalize(Num.Quaternion.CreateFromRotationMatrix(m)));
		}

		public static Quaternion Lerp(Quaternion a, Quaternion b, float t)
		{
			return new Quaternion(Num.Quaternion.Lerp(a.Value, b.Value, Math.Clamp(t, 0.0f, 1.0f)));
		}

		public static Quaternion RotateTowards(Quaternion from, Quaternion to, float fMaxDegrees)
		{
			float fDot = Math.Min(Math.Abs(Num.Quaternion.Dot(from.Value, to.Value)), 1.0f);
			float fAngle = (float)(Math.Acos(fDot) * 2.0 * 180.0 / Math.PI);
			if (fAngle < 1e-3f)
				return to;
			return new Quaternion(Num.Quaternion.Slerp(from.Value, to.Value, Math.Min(1.0f, fMaxDegrees / fAngle)));
		}

		internal static Quaternion Inverse(Quaternion q)
		{
			return new Quaternion(Num.Quaternion.Inverse(q.Value));
		}

		public static Quaternion operator *(Quaternion a, Quaternion b)
		{
			return new Quaternion(a.Value * b.Value);
		}

		public static Vector3 operator *(Quaternion q, Vector3 v)
		{
			return Vector3.FromNum(Num.Vector3.Transform(v.ToNum(), q.Value));
		}
	}

	public static class Mathf
	{
		public static float Abs(float f)
		{
			return Math.Abs(f);
		}
	}

	public struct Color
	{
		public float r, g, b, a;

		public Color(float fR, float fG, float fB, float fA)
		{
			r = fR;
			g = fG;
			b = fB;
			a = fA;
		}

		public static Color red { get { return new Color(1, 0, 0, 1); } }
		public static Color green { get { return new Color(0, 1, 0, 1); } }
	}
}
