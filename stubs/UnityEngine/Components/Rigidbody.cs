// Stand-in for the Unity engine: Rigidbody. Nothing collides, but bodies move: each fixed step
// adds gravity (if used) to the velocity and moves the transform by it.
namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public Rigidbody()
        {
            useGravity = true;
        }

        public bool useGravity { get; set; }
        public bool isKinematic { get; set; }
        public Vector3 velocity { get; set; }

        // A force over one fixed step, on a body of mass 1.
        public void AddForce(Vector3 force)
        {
            velocity += force * Time.fixedDeltaTime;
            PhysicsStepper.Ensure();
        }

        internal override void OnAttached()
        {
            PhysicsStepper.Ensure();
        }
    }
}
