// Stand-in for the Unity engine: SphereCollider.
namespace UnityEngine
{
    public class SphereCollider : Collider
    {
        public SphereCollider()
        {
            radius = 0.5f;
        }

        public Vector3 center { get; set; }
        public float radius { get; set; }

        internal override Vector3 LocalCenter() { return center; }
        internal override float Reach() { return radius; }
    }
}
