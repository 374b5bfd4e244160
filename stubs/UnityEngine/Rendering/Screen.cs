// Part of the plain stand-in of the Unity engine: the display (a 1920x1080 window that nothing is drawn in) and the cursor.
namespace UnityEngine
{
    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public static class Screen
    {
        public static int width { get; internal set; }
        public static int height { get; internal set; }
        public static bool fullScreen { get; set; }

        static Screen() { Reset(); }

        internal static void Reset() { SetResolution(1920, 1080, true); }

        // The display's modes, smallest first.
        public static Resolution[] resolutions
        {
            get
            {
                return new[] { new Resolution { width = 1280, height = 720 }, new Resolution { width = 1366, height = 768 },
                    new Resolution { width = 1600, height = 900 }, new Resolution { width = 1920, height = 1080 } };
            }
        }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }

    public static partial class EngineHost
    {
        // Puts the screen, cursor, quality and lighting settings back as at start-up.
        internal static void ResetRendering() { Screen.Reset(); Cursor.Reset(); QualitySettings.Reset(); RenderSettings.Reset(); }

        /// The quality level in use (what QualitySettings.SetQualityLevel chose).
        public static int QualityLevel { get { return QualitySettings.level; } }
    }

    public enum CursorLockMode { None = 0, Locked = 1 }

    public enum CursorMode { ForceSoftware = 1 }

    public static class Cursor
    {
        internal static Texture2D texture;
        internal static Vector2 hotspot;

        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }

        internal static void Reset() { texture = null; hotspot = Vector2.zero; visible = true; lockState = CursorLockMode.None; }

        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
        {
            Cursor.texture = texture;
            Cursor.hotspot = hotspot;
        }
    }
}
