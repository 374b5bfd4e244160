// Part of the plain stand-in of the Unity engine: colour gradients, evaluated by linear blend between keys.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct GradientColorKey
	{
		public Color color;
		public float time;

		public GradientColorKey(Color col, float time) { color = col; this.time = time; }
	}

	[Serializable]
	public struct GradientAlphaKey
	{
		public float alpha;
		public float time;

		public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
	}

	[Serializable]
	public class Gradient
	{
		/// <summary>
		/// These arrays hold the live keys, so editing an element changes later Evaluate results;
		/// Unity's colorKeys and alphaKeys return copies.
		/// </summary>
		public GradientColorKey[] colorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
		public GradientAlphaKey[] alphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

		public Color Evaluate(float time)
		{
			Color c = Blend(colorKeys, k => k.time, k => k.color, time);
			c.a = Blend(alphaKeys, k => k.time, k => new Color(k.alpha, 0f, 0f), time).r;
			return c;
		}

		static Color Blend<T>(T[] keys, Func<T, float> timeOf, Func<T, Color> valueOf, float time)
		{
			if (keys == null || keys.Length == 0) return Color.white;
			T[] sorted = (T[])keys.Clone();
			Array.Sort(sorted, (p, q) => timeOf(p).CompareTo(timeOf(q)));
			if (time <= timeOf(sorted[0])) return valueOf(sorted[0]);
			for (int i = 1; i < sorted.Length; i++)
			{
				if (time > timeOf(sorted[i])) continue;
				float t0 = timeOf(sorted[i - 1]), t1 = timeOf(sorted[i]);
				return Color.Lerp(valueOf(sorted[i - 1]), valueOf(sorted[i]), t1 > t0 ? (time - t0) / (t1 - t0) : 1f);
			}
			return valueOf(sorted[sorted.Length - 1]);
		}
	}
}
