// Stand-in for the Unity engine: Collider (shape data only; no physics runs).
namespace UnityEngine
{
    public class Collider : Component
    {
        public Collider()
        {
            enabled = true;
        }

        public bool enabled { get; set; }
        public bool isTrigger { get; set; }

        // World-space box around the shape (position plus the shape's reach, scaled).
        public Bounds bounds
        {
            get
            {
                Transform t = transform;
                Vector3 centre = t.TransformPoint(LocalCenter());
                float r = Reach() * MaxScale(t);
                return new Bounds(centre, new Vector3(r, r, r) * 2f);
            }
        }

        internal virtual Vector3 LocalCenter() { return Vector3.zero; }

        // Half size of the shape in local units, taken as a sphere.
        internal virtual float Reach() { return 0f; }

        internal static float MaxScale(Transform t)
        {
            Vector3 s = t.lossyScale;
            return Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z));
        }
    }
}
