// Stand-in for the Unity engine: NavMeshAgent, 5.x (UnityEngine namespace); paths are straight lines, the agent does not steer.
namespace UnityEngine
{
    public class NavMeshAgent : Behaviour
    {
        public NavMeshAgent()
        {
            speed = 3.5f;
            angularSpeed = 120f;
            acceleration = 8f;
            radius = 0.5f;
            height = 2f;
            areaMask = NavMesh.AllAreas;
        }

        public float speed { get; set; }
        public float angularSpeed { get; set; }
        public float acceleration { get; set; }
        public float stoppingDistance { get; set; }
        public float radius { get; set; }
        public float height { get; set; }
        public float baseOffset { get; set; }
        public bool updatePosition { get; set; }
        public bool updateRotation { get; set; }
        public int areaMask { get; set; }
        public Vector3 destination { get; set; }

        public bool isOnNavMesh { get { return isActiveAndEnabled; } }

        public bool CalculatePath(Vector3 targetPosition, NavMeshPath path)
        {
            if (!isOnNavMesh)
            {
                path.ClearCorners();
                return false;
            }
            return NavMesh.CalculatePath(transform.position, targetPosition, areaMask, path);
        }
    }
}
