// Stand-in for the Unity engine: Scene, a handle to a loaded scene.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal int m_Handle;
        internal string m_Name;

        public string name
        {
            get { return m_Name; }
        }
    }
}
