// Stand-in for the Unity engine: SkinnedMeshRenderer (bones kept as set).
namespace UnityEngine
{
    public class SkinnedMeshRenderer : Renderer
    {
        Transform[] m_Bones = new Transform[0];

        public Transform[] bones
        {
            get { return m_Bones; }
            set { m_Bones = value ?? new Transform[0]; }
        }

        public Transform rootBone { get; set; }
    }
}
