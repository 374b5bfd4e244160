// Part of the plain stand-in of the Unity engine: data objects that live outside the scene.
using System;
using System.Linq;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(string className)
        {
            Type type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(className))
                .FirstOrDefault(t => t != null && typeof(ScriptableObject).IsAssignableFrom(t) && !t.IsAbstract);
            if (type == null) { Debug.LogError("Instance of " + className + " couldn't be created."); return null; }
            var obj = (ScriptableObject)Activator.CreateInstance(type, true);
            EngineHost.FillSerialized(obj, 0);
            return obj;
        }
    }
}
