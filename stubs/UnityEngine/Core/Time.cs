// Part of the plain stand-in of the Unity engine: the clock that the host loop advances.
namespace UnityEngine
{
    public static class Time
    {
        static float m_DeltaTime;
        internal static bool inFixedStep;

        public static float time { get; internal set; }
        public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : m_DeltaTime; } internal set { m_DeltaTime = value; } }
        public static float unscaledDeltaTime { get; internal set; }
        public static float smoothDeltaTime { get { return m_DeltaTime; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }
    }
}
