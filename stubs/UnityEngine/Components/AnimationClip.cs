// Stand-in for the Unity engine: AnimationClip (a blank clip: name, length, frame rate, wrap mode).
namespace UnityEngine
{
    public class AnimationClip : Object
    {
        public AnimationClip()
        {
            frameRate = 30f;
        }

        public float length { get; set; }
        public float frameRate { get; set; }
        public WrapMode wrapMode { get; set; }
    }
}
