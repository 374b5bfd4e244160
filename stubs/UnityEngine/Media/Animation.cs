// Part of the plain stand-in of the Unity engine: legacy Animation and the Animator. There is no animation data
// (blank clips of length 0, no controller): a play ends at the next frame's update and the Animator keeps its parameters.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationState
    {
        public float length { get { return 0f; } }
        public float normalizedTime { get; set; }
        public float speed { get; set; } = 1f;
        public float time { get; set; }
    }

    public class Animation : Behaviour
    {
        [NonSerialized] int m_PlayedAt = -1;
        [NonSerialized] readonly Dictionary<string, AnimationState> m_States = new Dictionary<string, AnimationState>();

        public AnimationState this[string name]
        {
            get
            {
                if (!m_States.TryGetValue(name, out AnimationState s)) m_States[name] = s = new AnimationState();
                return s;
            }
        }

        public bool isPlaying { get { return m_PlayedAt >= 0; } }

        public bool Play() { m_PlayedAt = Time.frameCount; return true; }

        public bool Play(string animation) { return Play(); }

        public AnimationState PlayQueued(string animation)
        {
            if (!isPlaying) Play();
            return this[animation];
        }

        public void Stop() { m_PlayedAt = -1; }

        internal override void EngineUpdate()
        {
            if (m_PlayedAt >= 0 && m_PlayedAt < Time.frameCount) m_PlayedAt = -1;
        }
    }

    // No controller, so the Animator is in no state: IsName answers false, as once a state's animation has finished.
    public struct AnimatorStateInfo
    {
        public bool IsName(string name) { return false; }
    }

    public class Animator : Behaviour
    {
        [NonSerialized] readonly Dictionary<string, float> m_Parameters = new Dictionary<string, float>();

        public float speed { get; set; } = 1f;

        public void SetFloat(string name, float value) { m_Parameters[name] = value; }
        public float GetFloat(string name) { return m_Parameters.TryGetValue(name, out float v) ? v : 0f; }
        public void SetBool(string name, bool value) { m_Parameters[name] = value ? 1f : 0f; }
        public bool GetBool(string name) { return GetFloat(name) != 0f; }
        public void SetTrigger(string name) { SetBool(name, true); }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }
    }

    // Called by an Animator's controller on entering a state; there is no controller, so nothing calls it.
    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }
}
