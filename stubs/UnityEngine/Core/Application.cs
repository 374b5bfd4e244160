// Part of the plain stand-in of the Unity engine: levels (recorded, not built) and quitting.
namespace UnityEngine
{
    public static class Application
    {
        public static bool isPlaying { get { return EngineHost.isPlaying; } }

        public static string loadedLevelName { get; internal set; } = "";

        public static void LoadLevel(string name) { EngineHost.RequestLevel(name); }

        public static void LoadLevel(int index) { EngineHost.RequestLevel(index.ToString()); }

        public static AsyncOperation LoadLevelAsync(string levelName) { return EngineHost.RequestLevel(levelName); }

        public static void Quit() { EngineHost.quitRequested = true; }
    }
}
