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
            pitch = 1f;
            playOnAwake = true;
            spread = 0f;
            dopplerLevel = 1f;
            minDistance = 1f;
            maxDistance = 500f;
            priority = 128;
            rolloffMode = AudioRolloffMode.Logarithmic;
        }

        public AudioClip clip { get; set; }
        public float volume { get; set; }
        public float pitch { get; set; }
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; }
        public int priority { get; set; }
        public float spatialBlend { get; set; }
        public float spread { get; set; }
        public float dopplerLevel { get; set; }
        public float minDistance { get; set; }
        public float maxDistance { get; set; }
        public AudioRolloffMode rolloffMode { get; set; }
        public bool bypassEffects { get; set; }
        public bool bypassListenerEffects { get; set; }
        public bool bypassReverbZones { get; set; }
        public bool ignoreListenerVolume { get; set; }
        public bool ignoreListenerPause { get; set; }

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
                float played = (Time.unscaledTime - m_StartTime) * Mathf.Abs(pitch);
                if (played >= clip.length)
                {
                    m_Playing = false;
                    return false;
                }
                return true;
            }
        }

        public float time
        {
            get
            {
                if (!isPlaying) return 0f;
                float t = Mathf.Max(0f, (Time.unscaledTime - m_StartTime) * Mathf.Abs(pitch));
                return clip.length > 0f ? t % clip.length : 0f;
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
        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }

        public void Stop() { m_Playing = false; }
        public void Pause() { m_Playing = false; }
    }
}
