// Stand-in for the Unity engine: Rigidbody. Nothing collides, but bodies move: each fixed step
// adds gravity (if used) to the velocity and moves the transform by it.
namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public Rigidbody()
        {
            useGravity = true;
            mass = 1f;
        }

        public bool useGravity { get; set; }
        public bool isKinematic { get; set; }
        public float mass { get; set; }
        public Vector3 velocity { get; set; }

        public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }

        public void AddForce(Vector3 force, ForceMode mode)
        {
            float m = mass > 0f ? mass : 1f;
            switch (mode)
            {
                case ForceMode.Force: velocity += force * Time.fixedDeltaTime / m; break;
                case ForceMode.Acceleration: velocity += force * Time.fixedDeltaTime; break;
                case ForceMode.Impulse: velocity += force / m; break;
                default: velocity += force; break;
            }
            PhysicsStepper.Ensure();
        }

        internal override void OnAttached()
        {
            PhysicsStepper.Ensure();
        }
    }
}
