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

        public ParticleSystem()
        {
            duration = 5f;
            loop = true;
            playOnAwake = true;
            startSize = 1f;
            startSpeed = 5f;
            startLifetime = 5f;
            startColor = Color.white;
        }

        public float duration { get; set; }
        public bool loop { get; set; }
        public bool playOnAwake { get; set; }
        public float startDelay { get; set; }
        public float startSize { get; set; }
        public float startSpeed { get; set; }
        public float startLifetime { get; set; }
        public float startRotation { get; set; }
        public Color startColor { get; set; }
        public float gravityModifier { get; set; }
        public float emissionRate { get; set; }
        public int maxParticles { get; set; }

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

        public float time
        {
            get
            {
                Advance();
                return loop || duration <= 0f ? (duration > 0f ? m_Elapsed % duration : 0f) : Mathf.Min(m_Elapsed, duration);
            }
        }

        // A non-looping system stops once its delay, duration and last particle's lifetime have passed.
        public bool isPlaying
        {
            get
            {
                Advance();
                if (m_Playing && !loop && m_Elapsed >= startDelay + duration + startLifetime) m_Playing = false;
                return m_Playing && !m_Paused;
            }
        }

        public bool isStopped { get { return !isPlaying; } }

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
            if (playOnAwake) Play(false);
        }
    }
}
