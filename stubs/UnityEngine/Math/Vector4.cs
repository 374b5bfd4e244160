// Part of the plain stand-in of the Unity engine: the 4D vector (data only, as the game uses it).
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Vector4
	{
		public float x;
		public float y;
		public float z;
		public float w;
	}
}
