// Stand-in for the Unity engine: ParticleSystem, 5.x surface (settings kept; plays for its duration on game time, emits nothing).
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        bool m_Playing;
        bool m_Paused;
        float m_Elapsed;
        float m_Mark;
        float m_PlaybackSpeed = 1f;

        // Unity's defaults: a 5 s duration, particles living 5 s, no start delay.
        const float Duration = 5f;
        const float StartLifetime = 5f;

        public ParticleSystem()
        {
            loop = true;
            startSize = 1f;
            startSpeed = 5f;
        }

        public bool loop { get; set; }
        public float startSize { get; set; }
        public float startSpeed { get; set; }

        // Nothing is emitted here.
        public int particleCount { get { return 0; } }

        public float playbackSpeed
        {
            get { return m_PlaybackSpeed; }
            set
            {
                Advance();
                m_PlaybackSpeed = value;
            }
        }

        // A non-looping system stops once its duration and last particle's lifetime have passed.
        public bool isPlaying
        {
            get
            {
                Advance();
                if (m_Playing && !loop && m_Elapsed >= Duration + StartLifetime) m_Playing = false;
                return m_Playing && !m_Paused;
            }
        }

        void Advance()
        {
            float now = Time.time;
            if (m_Playing && !m_Paused) m_Elapsed += (now - m_Mark) * m_PlaybackSpeed;
            m_Mark = now;
        }

        public void Play() { Play(true); }

        public void Play(bool withChildren)
        {
            Advance();
            if (!m_Playing || m_Paused)
            {
                if (!m_Paused) m_Elapsed = 0f;
                m_Playing = true;
                m_Paused = false;
            }
            if (withChildren) ForChildren(p => p.Play(false));
        }

        public void Stop() { Stop(true); }

        public void Stop(bool withChildren)
        {
            Advance();
            m_Playing = false;
            m_Paused = false;
            if (withChildren) ForChildren(p => p.Stop(false));
        }

        void ForChildren(System.Action<ParticleSystem> action)
        {
            foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true))
            {
                if (p != this) action(p);
            }
        }

        internal override void OnAttached()
        {
            Play(false);
        }
    }
}
