// Part of the plain stand-in of the Unity engine: particle systems with plain timing and nothing drawn. A system plays
// for `duration` seconds of scaled time unless it loops; particles come from Emit and live `startLifetime` seconds.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public struct Particle
        {
            public Vector3 position;
            public Color32 color;
            internal float lifetime;
        }

        [NonSerialized] bool m_Playing, m_Paused;
        [NonSerialized] float m_Time;
        [NonSerialized] readonly List<Particle> m_Particles = new List<Particle>();
        public bool playOnAwake { get; set; } = true;

        public float duration { get; } = 5f;
        public bool loop { get; set; } = true;
        public bool enableEmission { get; set; } = true;
        public Color startColor { get; set; } = Color.white;
        public float startLifetime { get; set; } = 5f;
        public float startSize { get; set; } = 1f;

        public bool isPlaying { get { return m_Playing; } }
        public int particleCount { get { return m_Particles.Count; } }

        IEnumerable<ParticleSystem> Systems(bool withChildren) { return withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this }; }

        public void Play()
        {
            foreach (ParticleSystem ps in Systems(true))
            {
                if (!ps.m_Playing && !ps.m_Paused) ps.m_Time = 0f;
                ps.m_Playing = true;
                ps.m_Paused = false;
            }
        }

        public void Stop()
        {
            foreach (ParticleSystem ps in Systems(true)) ps.m_Playing = ps.m_Paused = false;
        }

        public void Clear()
        {
            foreach (ParticleSystem ps in Systems(true)) ps.m_Particles.Clear();
        }

        public void Emit(int count)
        {
            for (int i = 0; i < count; i++) m_Particles.Add(new Particle { color = startColor, lifetime = startLifetime });
        }

        // As Unity: restarts the system, runs it t seconds and leaves it paused.
        public void Simulate(float t, bool withChildren = true, bool restart = true)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                if (restart) { ps.m_Particles.Clear(); ps.m_Time = 0f; }
                ps.m_Playing = true;
                ps.Advance(t);
                ps.m_Playing = false;
                ps.m_Paused = true;
            }
        }

        public bool IsAlive(bool withChildren)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
                if (ps.m_Playing || ps.m_Particles.Count > 0) return true;
            return false;
        }

        public int GetParticles(Particle[] particles)
        {
            int n = Math.Min(particles.Length, m_Particles.Count);
            m_Particles.CopyTo(0, particles, 0, n);
            return n;
        }

        public void SetParticles(Particle[] particles, int size)
        {
            m_Particles.Clear();
            for (int i = 0; i < size; i++) m_Particles.Add(particles[i]);
        }

        void Advance(float dt)
        {
            for (int i = m_Particles.Count - 1; i >= 0; i--)
            {
                Particle p = m_Particles[i];
                p.lifetime -= dt;
                if (p.lifetime > 0f) m_Particles[i] = p; else m_Particles.RemoveAt(i);
            }
            if (!m_Playing) return;
            m_Time += dt;
            if (m_Time >= duration) { if (loop) m_Time %= duration; else m_Playing = false; }
        }

        // As Unity: a system stops and loses its particles when its object goes inactive, and plays again on
        // activation only if it plays on awake.
        internal override void EngineEnable(bool on)
        {
            if (on) { if (playOnAwake) { m_Playing = true; m_Time = 0f; } }
            else { m_Playing = m_Paused = false; m_Particles.Clear(); }
        }

        internal override void EngineUpdate() { if (!m_Paused) Advance(Time.deltaTime); }
    }
}
