// Stand-in for the Unity engine: CharacterController (moves its transform; there is no geometry to collide with).
namespace UnityEngine
{
    public class CharacterController : Collider
    {
        public CharacterController()
        {
            radius = 0.5f;
            height = 2f;
        }

        public Vector3 center { get; set; }
        public float radius { get; set; }
        public float height { get; set; }

        // With no geometry the controller stands wherever its last move did not rise.
        public bool isGrounded { get; private set; }

        public void Move(Vector3 motion)
        {
            if (!enabled || !gameObject.activeInHierarchy) return;
            Transform t = transform;
            t.position = t.position + motion;
            isGrounded = motion.y <= 0f;
        }

        internal override Vector3 LocalCenter() { return center; }
        internal override float Reach() { return Mathf.Max(radius, height * 0.5f); }
    }
}
