// Stand-in for UnityEngine.ParticleSystem: play state and the start settings and modules the game sets.
namespace UnityEngine
{
    public struct ParticleSystemMinMaxCurve
    {
        public float constant;

        public ParticleSystemMinMaxCurve(float constant)
        {
            this.constant = constant;
        }

        public static implicit operator ParticleSystemMinMaxCurve(float constant) => new ParticleSystemMinMaxCurve(constant);
    }

    public struct ParticleSystemMinMaxGradient
    {
        public Color color;

        public ParticleSystemMinMaxGradient(Color color)
        {
            this.color = color;
        }

        public static implicit operator ParticleSystemMinMaxGradient(Color color) => new ParticleSystemMinMaxGradient(color);
    }

    public sealed class ParticleSystem : Component
    {
        // A blank effect is a short one-shot: it stops by itself this long after Play.
        const float Lifetime = 2f;

        bool m_Started;
        float m_PlayStart;
        bool m_EmissionEnabled = true;

        public float startSize { get; set; } = 1f;
        public float startSpeed { get; set; } = 5f;
        public Color startColor { get; set; } = Color.white;
        public float startDelay { get; set; }

        public bool isPlaying => m_Started && Time.time < m_PlayStart + startDelay + Lifetime;
        public bool isStopped => !isPlaying;

        public EmissionModule emission => new EmissionModule(this);
        public MainModule main => new MainModule(this);

        public void Play()
        {
            foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>())
            {
                ps.m_Started = true;
                ps.m_PlayStart = Time.time;
            }
        }

        public void Stop()
        {
            Stop(true);
        }

        public void Stop(bool withChildren)
        {
            foreach (ParticleSystem ps in withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this })
            {
                ps.m_Started = false;
            }
        }

        /// <summary>
        /// Does nothing here; Unity's Clear removes every particle the system currently holds.
        /// </summary>
        public void Clear()
        {
        }

        // Module structs write through to their particle system, as Unity's do.
        public struct EmissionModule
        {
            readonly ParticleSystem m_System;

            internal EmissionModule(ParticleSystem system)
            {
                m_System = system;
            }

            public bool enabled
            {
                get { return m_System.m_EmissionEnabled; }
                set { m_System.m_EmissionEnabled = value; }
            }
        }

        public struct MainModule
        {
            readonly ParticleSystem m_System;

            internal MainModule(ParticleSystem system)
            {
                m_System = system;
            }

            public ParticleSystemMinMaxGradient startColor
            {
                get { return m_System.startColor; }
                set { m_System.startColor = value.color; }
            }

            public ParticleSystemMinMaxCurve startDelay
            {
                get { return m_System.startDelay; }
                set { m_System.startDelay = value.constant; }
            }
        }
    }
}
