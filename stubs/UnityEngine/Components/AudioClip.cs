// Stand-in for the Unity engine: AudioClip (a blank sound asset with a length in seconds).
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; set; }
    }
}
