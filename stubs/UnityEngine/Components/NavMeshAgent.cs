// Stand-in for the Unity engine: NavMeshAgent, 5.x (UnityEngine namespace); paths are straight lines, the agent does not steer.
namespace UnityEngine
{
    public class NavMeshAgent : Behaviour
    {
        public bool isOnNavMesh { get { return isActiveAndEnabled; } }

        public bool CalculatePath(Vector3 targetPosition, NavMeshPath path)
        {
            if (!isOnNavMesh)
            {
                path.ClearCorners();
                return false;
            }
            return NavMesh.CalculatePath(transform.position, targetPosition, NavMesh.AllAreas, path);
        }
    }
}
