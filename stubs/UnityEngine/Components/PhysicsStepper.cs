// Stand-in for the Unity engine: the physics step. One hidden object, kept across scenes, moves
// every active non-kinematic Rigidbody in FixedUpdate.
namespace UnityEngine
{
    internal class PhysicsStepper : MonoBehaviour
    {
        static PhysicsStepper s_instance;

        internal static void Ensure()
        {
            if (s_instance != null) return;
            GameObject go = new GameObject("PhysicsStepper");
            go.hideFlags = HideFlags.HideAndDontSave;
            DontDestroyOnLoad(go);
            s_instance = go.AddComponent<PhysicsStepper>();
        }

        void FixedUpdate()
        {
            float dt = Time.fixedDeltaTime;
            foreach (Rigidbody rb in FindObjectsOfType<Rigidbody>())
            {
                if (rb.isKinematic) continue;
                if (rb.useGravity) rb.velocity += Physics.gravity * dt;
                if (rb.velocity != Vector3.zero) rb.transform.position += rb.velocity * dt;
            }
        }
    }
}
