// Stand-in for the Unity engine: Animator (speed, controller and the last played state kept).
namespace UnityEngine
{
    public class Animator : Behaviour
    {
        public Animator()
        {
            speed = 1f;
        }

        public float speed { get; set; }
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        internal string currentStateName { get; private set; }

        public void Play(string stateName, int layer, float normalizedTime) { currentStateName = stateName; }
    }
}
