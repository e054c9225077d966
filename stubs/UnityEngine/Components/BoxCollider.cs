// Stand-in for the Unity engine: BoxCollider.
namespace UnityEngine
{
    public class BoxCollider : Collider
    {
        public BoxCollider()
        {
            size = Vector3.one;
        }

        public Vector3 center { get; set; }
        public Vector3 size { get; set; }

        internal override Vector3 LocalCenter() { return center; }
        internal override float Reach() { return size.magnitude * 0.5f; }
    }
}
