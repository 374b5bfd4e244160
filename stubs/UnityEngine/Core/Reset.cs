// Part of the plain stand-in of the Unity engine: puts the engine's static settings back between runs of the host.
namespace UnityEngine
{
    public static partial class EngineHost
    {
        static partial void ResetModules()
        {
            ResetRendering();
            ResetPhysics();
            Shader.globalFloats.Clear();
            AudioListener.volume = 1f;
            GUI.skin = new GUISkin();
        }
    }
}
