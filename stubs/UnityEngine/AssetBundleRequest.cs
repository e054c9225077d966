// Stand-in for the Unity engine: AssetBundleRequest, AssetBundle.LoadAssetAsync's operation.
namespace UnityEngine
{
    public class AssetBundleRequest : AsyncOperation
    {
        internal Object m_Asset;

        public Object asset
        {
            get { return m_Asset; }
        }
    }
}
