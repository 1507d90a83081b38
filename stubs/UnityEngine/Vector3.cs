// A stand-in for the Unity engine: vectors, colours and the few maths helpers that the project's
// code calls.
using System;

namespace UnityEngine
{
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

		public static Vector3 zero
		{
			get { return new Vector3(0, 0, 0); }
		}

		public float magnitude
		{
			get { return Mathf.Sqrt(Dot(this, this)); }
		}

		/// <summary>
		/// A zero or near-zero vector normalizes to zero.
		/// </summary>
		public Vector3 normalized
		{
			get { return magnitude < 1e-5f ? zero : this * (1f / magnitude); }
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

		/// <summary>
		/// This stub compares each coordinate exactly, unlike Unity, where two vectors count as
		/// equal when they are within a very small distance of each other.
		/// </summary>
		public static bool operator ==(Vector3 a, Vector3 b)
		{
			return a.x == b.x && a.y == b.y && a.z == b.z;
		}

		public static bool operator !=(Vector3 a, Vector3 b)
		{
			return !(a == b);
		}

		public static float Distance(Vector3 a, Vector3 b)
		{
			return (a - b).magnitude;
		}

		public static float Dot(Vector3 a, Vector3 b)
		{
			return a.x * b.x + a.y * b.y + a.z * b.z;
		}

		public static Vector3 Cross(Vector3 a, Vector3 b)
		{
			return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
		}

		/// <summary>
		/// The angle between two vectors in degrees; 0 when either is zero.
		/// </summary>
		public static float Angle(Vector3 from, Vector3 to)
		{
			var lengths = from.magnitude * to.magnitude;
			if (lengths < 1e-10f)
			{
				return 0f;
			}
			var cosine = Math.Clamp(Dot(from, to) / lengths, -1f, 1f);
			return (float)(Math.Acos(cosine) * 180.0 / Math.PI);
		}

		public override string ToString()
		{
			return string.Format("({0:0.#}, {1:0.#}, {2:0.#})", x, y, z);
		}
	}

	public struct Vector2
	{
		public float x;
		public float y;
	}

	public struct Color
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public static Color red
		{
			get { return new Color { r = 1f, a = 1f }; }
		}
	}

	public static class Mathf
	{
		public static int Clamp(int value, int min, int max)
		{
			return Math.Clamp(value, min, max);
		}

		public static float Sqrt(float f)
		{
			return (float)Math.Sqrt(f);
		}
	}
}
