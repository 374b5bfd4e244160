// Part of the plain stand-in of the Unity engine: blank art assets (no pixels, glyphs or samples).
namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get { return 0; } }
        public virtual int height { get { return 0; } }
    }

    public class Sprite : Object { }

    public class AudioClip : Object
    {
        public float length { get { return 0f; } }
    }

    public class Font : Object
    {
        public Material material { get; set; }
    }

    public enum FontStyle { Normal = 0, Bold = 1, Italic = 2, BoldAndItalic = 3 }

    public enum TextAnchor { UpperLeft = 0, UpperCenter = 1, UpperRight = 2, MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5, LowerLeft = 6, LowerCenter = 7, LowerRight = 8 }
}
