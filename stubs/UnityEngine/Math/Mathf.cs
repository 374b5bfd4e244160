// Part of the plain stand-in of the Unity engine: Unity's float math helpers, real results.
using System;

namespace UnityEngine
{
	public struct Mathf
	{
		public const float PI = (float)Math.PI;
		public const float Deg2Rad = PI / 180f;
		public const float Rad2Deg = 180f / PI;

		public static float Abs(float f) { return Math.Abs(f); }
		public static int Abs(int value) { return Math.Abs(value); }
		public static float Sin(float f) { return (float)Math.Sin(f); }
		public static float Cos(float f) { return (float)Math.Cos(f); }
		public static float Atan2(float y, float x) { return (float)Math.Atan2(y, x); }
		public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
		public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }
		public static float Sign(float f) { return f >= 0f ? 1f : -1f; }
		public static float Round(float f) { return (float)Math.Round(f); }
		public static float Floor(float f) { return (float)Math.Floor(f); }
		public static int FloorToInt(float f) { return (int)Math.Floor(f); }
		public static float Ceil(float f) { return (float)Math.Ceiling(f); }
		public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }
		public static float Min(float a, float b) { return a < b ? a : b; }
		public static int Min(int a, int b) { return a < b ? a : b; }

		public static int Min(params int[] values)
		{
			if (values.Length == 0) return 0;
			int m = values[0];
			foreach (int v in values) if (v < m) m = v;
			return m;
		}

		public static float Max(float a, float b) { return a > b ? a : b; }
		public static int Max(int a, int b) { return a > b ? a : b; }
		public static float Clamp(float value, float min, float max) { return value < min ? min : value > max ? max : value; }
		public static int Clamp(int value, int min, int max) { return value < min ? min : value > max ? max : value; }
		public static float Clamp01(float value) { return value < 0f ? 0f : value > 1f ? 1f : value; }
		public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }
		public static float LerpUnclamped(float a, float b, float t) { return a + (b - a) * t; }

		public static float SmoothDamp(float current, float target, ref float currentVelocity, float smoothTime)
		{
			return SmoothDamp(current, target, ref currentVelocity, smoothTime, float.PositiveInfinity, Time.deltaTime);
		}

		public static float SmoothDamp(float current, float target, ref float currentVelocity, float smoothTime, float maxSpeed, float deltaTime)
		{
			smoothTime = Max(0.0001f, smoothTime);
			float omega = 2f / smoothTime;
			float k = omega * deltaTime;
			float decay = 1f / (1f + k + 0.48f * k * k + 0.235f * k * k * k);
			float maxChange = maxSpeed * smoothTime;
			float change = Clamp(current - target, -maxChange, maxChange);
			float goal = current - change;
			float temp = (currentVelocity + omega * change) * deltaTime;
			currentVelocity = (currentVelocity - omega * temp) * decay;
			float output = goal + (change + temp) * decay;
			if ((target - current) * (output - target) > 0f)
			{
				output = target;
				currentVelocity = 0f;
			}
			return output;
		}

		// Gradient noise on the integer lattice, with a hashed unit gradient at each corner, mapped to [0, 1].
		public static float PerlinNoise(float x, float y)
		{
			int ix = (int)Math.Floor(x), iy = (int)Math.Floor(y);
			float fx = x - ix, fy = y - iy;
			float u = Fade(fx), v = Fade(fy);
			float a = LerpUnclamped(Corner(ix, iy, fx, fy), Corner(ix + 1, iy, fx - 1f, fy), u);
			float b = LerpUnclamped(Corner(ix, iy + 1, fx, fy - 1f), Corner(ix + 1, iy + 1, fx - 1f, fy - 1f), u);
			// The hash here is not Unity's noise, so the same x and y give other values than
			// Unity's PerlinNoise, and clamping keeps them in [0, 1] where Unity's may stray
			// slightly outside.
			return Clamp01(0.5f + 0.7071068f * LerpUnclamped(a, b, v));
		}

		static float Fade(float t) { return t * t * t * (t * (t * 6f - 15f) + 10f); }

		static float Corner(int ix, int iy, float dx, float dy)
		{
			uint h = unchecked((uint)ix * 374761393u + (uint)iy * 668265263u);
			h = unchecked((h ^ (h >> 13)) * 1274126177u);
			h ^= h >> 16;
			double angle = (h & 1023) * (2.0 * Math.PI / 1024.0);
			return dx * (float)Math.Cos(angle) + dy * (float)Math.Sin(angle);
		}
	}
}
