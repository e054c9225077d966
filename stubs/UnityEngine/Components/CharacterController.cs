// Stand-in for the Unity engine: CharacterController (moves its transform; there is no geometry to collide with).
namespace UnityEngine
{
    public class CharacterController : Collider
    {
        public CharacterController()
        {
            radius = 0.5f;
            height = 2f;
            slopeLimit = 45f;
            stepOffset = 0.3f;
            skinWidth = 0.08f;
        }

        public Vector3 center { get; set; }
        public float radius { get; set; }
        public float height { get; set; }
        public float slopeLimit { get; set; }
        public float stepOffset { get; set; }
        public float skinWidth { get; set; }
        public bool detectCollisions { get; set; }
        public Vector3 velocity { get; private set; }
        public CollisionFlags collisionFlags { get; private set; }

        // With no geometry the controller stands wherever its last move did not rise.
        public bool isGrounded { get; private set; }

        public CollisionFlags Move(Vector3 motion)
        {
            if (!enabled || !gameObject.activeInHierarchy) return CollisionFlags.None;
            Transform t = transform;
            t.position = t.position + motion;
            float dt = Time.deltaTime;
            velocity = dt > 0f ? motion / dt : Vector3.zero;
            isGrounded = motion.y <= 0f;
            collisionFlags = isGrounded ? CollisionFlags.Below : CollisionFlags.None;
            return collisionFlags;
        }

        internal override Vector3 LocalCenter() { return center; }
        internal override float Reach() { return Mathf.Max(radius, height * 0.5f); }
    }
}
