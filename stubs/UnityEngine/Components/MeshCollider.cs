// Stand-in for the Unity engine: MeshCollider.
namespace UnityEngine
{
    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
        public bool convex { get; set; }

        internal override Vector3 LocalCenter() { return sharedMesh != null ? sharedMesh.bounds.center : Vector3.zero; }
        internal override float Reach() { return sharedMesh != null ? sharedMesh.bounds.extents.magnitude : 0f; }
    }
}
