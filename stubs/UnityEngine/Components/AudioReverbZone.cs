// Stand-in for the Unity engine: AudioReverbZone (settings kept).
namespace UnityEngine
{
    public class AudioReverbZone : Behaviour
    {
        public AudioReverbZone()
        {
            minDistance = 10f;
            maxDistance = 15f;
            reverbPreset = AudioReverbPreset.Generic;
            room = -1000;
        }

        public float minDistance { get; set; }
        public float maxDistance { get; set; }
        public AudioReverbPreset reverbPreset { get; set; }
        public int room { get; set; }
    }
}
