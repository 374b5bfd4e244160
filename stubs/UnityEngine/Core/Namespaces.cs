// Part of the plain stand-in of the Unity engine: namespaces that the game imports but whose members it doesn't call.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager { }
}

namespace UnityEngine.SocialPlatforms.Impl
{
    public class Achievement { }
}
