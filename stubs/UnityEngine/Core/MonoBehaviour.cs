// Part of the plain stand-in of the Unity engine: MonoBehaviour, coroutines and the yield instructions.
using System;
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) { return EngineHost.StartCoroutine(this, routine); }

        public void StopCoroutine(IEnumerator routine) { EngineHost.StopCoroutines(c => c.routine == routine); }

        public void StopCoroutine(Coroutine routine) { EngineHost.StopCoroutines(c => c == routine); }

        // Unity stops by name only the coroutines started by name, and the game starts none that way.
        public void StopCoroutine(string methodName) { }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done;
        internal object wait;
        internal float resumeTime;
        internal int lastFrame;
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool done;
        public bool isDone { get { return done; } }
        public float progress { get { return done ? 1f : 0.9f; } }
        public bool allowSceneActivation { get; set; } = true;
    }
}
