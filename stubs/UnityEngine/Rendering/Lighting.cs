// Part of the plain stand-in of the Unity engine: lights, flares and the scene's lighting and quality settings (values kept, nothing lit).
using UnityEngine.Rendering;

namespace UnityEngine.Rendering
{
    public enum AmbientMode { Skybox = 0, Flat = 3 }
}

namespace UnityEngine
{
    public enum LightShadows { None = 0, Soft = 2 }

    public sealed class Light : Behaviour
    {
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
        public LightShadows shadows { get; set; }
    }

    public sealed class LensFlare : Behaviour
    {
        public float brightness { get; set; } = 1f;
        public Color color { get; set; } = Color.white;
    }

    public static class RenderSettings
    {
        public static AmbientMode ambientMode { get; set; }
        // The flat ambient colour is the sky colour.
        public static Color ambientLight { get { return ambientSkyColor; } set { ambientSkyColor = value; } }
        public static Color ambientSkyColor { get; set; }
        public static Color ambientEquatorColor { get; set; }
        public static Color ambientGroundColor { get; set; }
        public static bool fog { get; set; }
        public static Color fogColor { get; set; }
        public static float fogDensity { get; set; }
        public static Material skybox { get; set; }

        static RenderSettings() { Reset(); }

        internal static void Reset()
        {
            ambientMode = AmbientMode.Skybox;
            ambientSkyColor = new Color(0.212f, 0.227f, 0.259f);
            ambientEquatorColor = new Color(0.114f, 0.125f, 0.133f);
            ambientGroundColor = new Color(0.047f, 0.043f, 0.035f);
            fog = false;
            fogColor = new Color(0.5f, 0.5f, 0.5f);
            fogDensity = 0.01f;
            skybox = null;
        }
    }

    public static class QualitySettings
    {
        // The default levels, Fastest to Fantastic: each brings its own shadow distance and v-sync.
        static readonly float[] shadowDistances = { 15f, 20f, 40f, 70f, 150f, 150f };
        internal static int level;

        public static float shadowDistance { get; set; }
        public static int vSyncCount { get; set; }

        static QualitySettings() { Reset(); }

        internal static void Reset() { SetQualityLevel(5); }

        public static void SetQualityLevel(int index)
        {
            level = Mathf.Clamp(index, 0, shadowDistances.Length - 1);
            shadowDistance = shadowDistances[level];
            vSyncCount = level >= 3 ? 1 : 0;
        }
    }
}
