// Part of the plain stand-in of the Unity engine: textures and movies as blank art (sizes and pixels kept, nothing shown).
using System;

namespace UnityEngine
{
    public class Texture2D : Texture
    {
        int m_Width, m_Height;
        Color[] pixels;
        static Texture2D white;

        internal Texture2D() : this(0, 0) { }
        public Texture2D(int width, int height) { m_Width = width; m_Height = height; pixels = new Color[width * height]; }

        // As Unity: a small plain white texture.
        public static Texture2D whiteTexture
        {
            get
            {
                if (ReferenceEquals(white, null)) { white = new Texture2D(4, 4); Array.Fill(white.pixels, Color.white); }
                return white;
            }
        }

        public override int width { get { return m_Width; } }
        public override int height { get { return m_Height; } }

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < m_Width && y < m_Height) pixels[y * m_Width + x] = color;
        }

        public void Apply() { }

        // Lays the textures side by side in one row (a blank one takes a pixel) and resizes this atlas to hold them;
        // answers where each one went, in 0-1 atlas coordinates.
        public Rect[] PackTextures(Texture2D[] textures, int padding)
        {
            int w = padding * Math.Max(textures.Length - 1, 0), h = 1;
            foreach (Texture2D t in textures) { w += Math.Max(t?.width ?? 0, 1); h = Math.Max(h, t?.height ?? 0); }
            var rects = new Rect[textures.Length];
            for (int i = 0, x = 0; i < textures.Length; i++)
            {
                int tw = Math.Max(textures[i]?.width ?? 0, 1);
                rects[i] = new Rect((float)x / w, 0f, (float)tw / w, (float)Math.Max(textures[i]?.height ?? 0, 1) / h);
                x += tw + padding;
            }
            m_Width = w; m_Height = h; pixels = new Color[w * h];
            return rects;
        }
    }

    public sealed class MovieTexture : Texture
    {
        [NonSerialized] bool playing;

        internal MovieTexture() { }

        public bool loop { get; set; }
        // A blank movie ends as soon as it starts, unless it loops.
        public bool isPlaying { get { return playing && loop; } }

        public void Play() { playing = true; }
        public void Stop() { playing = false; }
    }
}
