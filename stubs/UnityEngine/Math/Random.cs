// Part of the plain stand-in of the Unity engine: Unity's random numbers, from one System.Random.
using System;

namespace UnityEngine
{
	public sealed class Random
	{
		static System.Random rng = new System.Random();

		/// <summary>
		/// Seeding restarts System.Random, so a seed gives a different sequence than Unity's
		/// Random.InitState, whose generator is another algorithm.
		/// </summary>
		internal static void Reset(int seed) { rng = new System.Random(seed); }

		public static float value { get { return (float)(rng.Next(0, 16777217) / 16777216.0); } }

		public static float Range(float min, float max) { return min + (max - min) * value; }

		public static int Range(int min, int max)
		{
			if (min < max) return rng.Next(min, max);
			return min > max ? rng.Next(max + 1, min + 1) : min;
		}

		public static Vector3 onUnitSphere
		{
			get
			{
				float z = Range(-1f, 1f), angle = Range(0f, 2f * Mathf.PI), r = (float)Math.Sqrt(1f - z * z);
				return new Vector3(r * (float)Math.Cos(angle), r * (float)Math.Sin(angle), z);
			}
		}

		public static Vector3 insideUnitSphere { get { return onUnitSphere * (float)Math.Pow(value, 1.0 / 3.0); } }

		public static Vector2 insideUnitCircle
		{
			get
			{
				float angle = Range(0f, 2f * Mathf.PI), r = (float)Math.Sqrt(value);
				return new Vector2(r * (float)Math.Cos(angle), r * (float)Math.Sin(angle));
			}
		}

		public static Quaternion rotation
		{
			get
			{
				// Uniform over all rotations (Shoemake's method).
				float u1 = value, u2 = Range(0f, 2f * Mathf.PI), u3 = Range(0f, 2f * Mathf.PI);
				float a = (float)Math.Sqrt(1f - u1), b = (float)Math.Sqrt(u1);
				return new Quaternion(a * (float)Math.Sin(u2), a * (float)Math.Cos(u2), b * (float)Math.Sin(u3), b * (float)Math.Cos(u3));
			}
		}
	}
}
