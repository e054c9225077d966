// Stand-in for the Unity engine: ResourceRequest, Resources.LoadAsync's operation.
namespace UnityEngine
{
    public class ResourceRequest : AsyncOperation
    {
        internal Object m_Asset;

        public Object asset
        {
            get { return m_Asset; }
        }
    }
}
