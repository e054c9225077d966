// Stand-in for the Unity engine: NavMeshHit.
namespace UnityEngine
{
    public struct NavMeshHit
    {
        public Vector3 position { get; set; }
    }
}
