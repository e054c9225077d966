// Stand-in for the Unity engine: AudioReverbZone (settings kept).
namespace UnityEngine
{
    public class AudioReverbZone : Behaviour
    {
        public AudioReverbZone()
        {
            minDistance = 10f;
            reverbPreset = AudioReverbPreset.Generic;
            room = -1000;
        }

        public float minDistance { get; set; }
        public AudioReverbPreset reverbPreset { get; set; }
        public int room { get; set; }
    }
}
