// Part of the plain stand-in of the Unity engine: Resources reads text assets from UnityPlugin/Resources;
// any other asset is a blank placeholder named after its path, unless the host registered one (EngineHost.AddResource).
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        internal string content = "";
        public string text { get { return content; } }
    }

    public static class Resources
    {
        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (EngineHost.resources.TryGetValue(path, out Object asset) && systemTypeInstance.IsInstanceOfType(asset))
                return asset;
            string file = Directory.Exists(EngineHost.ResourcesPath)
                ? Directory.GetFiles(EngineHost.ResourcesPath, "*", SearchOption.AllDirectories).FirstOrDefault(f => Matches(f, path))
                : null;
            // When nothing is registered or found, this still builds an asset, so Load never gives
            // null here, unlike Unity, which returns null for a missing path.
            if (file != null)
                asset = new TextAsset { name = Path.GetFileNameWithoutExtension(file), content = File.ReadAllText(file) };
            else if (systemTypeInstance == typeof(GameObject) || systemTypeInstance == typeof(Object))
                asset = new GameObject(Path.GetFileName(path), true);
            else
                asset = (Object)Activator.CreateInstance(systemTypeInstance, true);
            asset.name = Path.GetFileName(path);
            EngineHost.resources[path] = asset;
            return asset;
        }

        static bool Matches(string file, string path)
        {
            string rel = Path.GetRelativePath(EngineHost.ResourcesPath, file).Replace('\\', '/');
            return Path.ChangeExtension(rel, null) == path;
        }

        /// <summary>
        /// Nothing is freed and the operation is done at once here, while Unity unloads unused
        /// assets over the following frames.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { done = true }; }
    }
}
