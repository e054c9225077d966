// Stand-in for the Unity engine: CapsuleCollider (direction 0 = X, 1 = Y, 2 = Z).
namespace UnityEngine
{
    public class CapsuleCollider : Collider
    {
        public CapsuleCollider()
        {
            radius = 0.5f;
            height = 2f;
            direction = 1;
        }

        public Vector3 center { get; set; }
        public float radius { get; set; }
        public float height { get; set; }
        public int direction { get; set; }

        internal override Vector3 LocalCenter() { return center; }
        internal override float Reach() { return Mathf.Max(radius, height * 0.5f); }
    }
}
