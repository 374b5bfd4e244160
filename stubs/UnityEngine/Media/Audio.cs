// Part of the plain stand-in of the Unity engine: audio sources, the listener and mixers. Clips are blank (length 0),
// so a sound that doesn't loop ends at the next frame's update; the values set are kept.
using System;
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        [NonSerialized] int m_PlayedAt = -1;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public AudioMixerGroup outputAudioMixerGroup { get; set; }
        public float pitch { get; set; } = 1f;
        public bool playOnAwake { get; set; } = true;
        public int priority { get; set; } = 128;
        public float spatialBlend { get; set; }
        float m_Volume = 1f;
        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
        [field: NonSerialized] public float time { get; set; }

        public bool isPlaying { get { return m_PlayedAt >= 0 && isActiveAndEnabled; } }

        public void Play()
        {
            if (clip != null && isActiveAndEnabled) m_PlayedAt = Time.frameCount;
        }

        public void Pause() { m_PlayedAt = -1; }

        public void Stop() { m_PlayedAt = -1; time = 0f; }

        internal override void EngineAwake() { if (playOnAwake && clip != null) Play(); }

        internal override void EngineUpdate()
        {
            if (m_PlayedAt >= 0 && m_PlayedAt < Time.frameCount && !loop) m_PlayedAt = -1;
        }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        internal readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();

        public bool SetFloat(string name, float value) { m_Floats[name] = value; return true; }
    }

    public class AudioMixerGroup : Object { }
}

namespace UnityEngine
{
    public static partial class EngineHost
    {
        /// The value last set on a mixer's exposed parameter (what the player hears), NaN if none was.
        public static float MixerValue(Audio.AudioMixer mixer, string name) { return mixer.m_Floats.TryGetValue(name, out float v) ? v : float.NaN; }
    }
}
