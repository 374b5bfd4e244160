// Part of the plain stand-in of the Unity engine: a 2D rectangle (position and size).
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Rect
	{
		float m_XMin;
		float m_YMin;
		float m_Width;
		float m_Height;

		public Rect(float x, float y, float width, float height) { m_XMin = x; m_YMin = y; m_Width = width; m_Height = height; }

		public float x { get { return m_XMin; } }
		public float y { get { return m_YMin; } }
		public float width { get { return m_Width; } }
		public float height { get { return m_Height; } }
		public float xMin { get { return m_XMin; } }
		public float yMin { get { return m_YMin; } }
		public float xMax { get { return m_XMin + m_Width; } }
		public float yMax { get { return m_YMin + m_Height; } }
	}
}
