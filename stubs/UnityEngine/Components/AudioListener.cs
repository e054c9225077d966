// Stand-in for the Unity engine: AudioListener (global volume and pause kept).
namespace UnityEngine
{
    public class AudioListener : Behaviour
    {
        static float s_volume = 1f;

        public static float volume { get { return s_volume; } set { s_volume = value; } }
        public static bool pause { get; set; }
    }
}
