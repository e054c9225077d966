// Stand-in for the Unity engine: AudioSource (settings kept; "plays" for the clip's length in real time, silently).
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        bool m_Playing;
        float m_StartTime;

        public AudioSource()
        {
            volume = 1f;
            spread = 0f;
            dopplerLevel = 1f;
            minDistance = 1f;
            maxDistance = 500f;
            rolloffMode = AudioRolloffMode.Logarithmic;
        }

        public AudioClip clip { get; set; }
        public float volume { get; set; }
        public bool loop { get; set; }
        public float spatialBlend { get; set; }
        public float spread { get; set; }
        public float dopplerLevel { get; set; }
        public float minDistance { get; set; }
        public float maxDistance { get; set; }
        public AudioRolloffMode rolloffMode { get; set; }
        public bool bypassReverbZones { get; set; }

        public bool isPlaying
        {
            get
            {
                if (!m_Playing) return false;
                if (clip == null)
                {
                    m_Playing = false;
                    return false;
                }
                if (loop) return true;
                float played = Time.unscaledTime - m_StartTime;
                if (played >= clip.length)
                {
                    m_Playing = false;
                    return false;
                }
                return true;
            }
        }

        public void Play() { PlayDelayed(0f); }

        public void PlayDelayed(float delay)
        {
            if (!isActiveAndEnabled || clip == null) return;
            m_Playing = true;
            m_StartTime = Time.unscaledTime + delay;
        }

        // One-shots overlap the source's own clip and are not reported by isPlaying, as in Unity.
        public void PlayOneShot(AudioClip clip, float volumeScale) { }

        public void Stop() { m_Playing = false; }
    }
}
