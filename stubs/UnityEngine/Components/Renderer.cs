// Stand-in for the Unity engine: Renderer (holds its materials; draws nothing).
namespace UnityEngine
{
    public class Renderer : Component
    {
        Material[] m_Materials;

        public Renderer()
        {
            // A renderer comes with one material, as a freshly made one in Unity does.
            Material m = new Material((Shader)null);
            m.name = "Default-Material";
            m_Materials = new Material[] { m };
            enabled = true;
        }

        public bool enabled { get; set; }

        public Material material
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set { SetFirst(value); }
        }

        // The getters hand out a copy of the array, so a changed array must be set back.
        public Material[] materials
        {
            get { return (Material[])m_Materials.Clone(); }
            set { m_Materials = value != null ? (Material[])value.Clone() : new Material[0]; }
        }

        public Material[] sharedMaterials
        {
            get { return materials; }
            set { materials = value; }
        }

        // Never written in place: a copy made by Instantiate starts out holding its source's array.
        void SetFirst(Material value)
        {
            Material[] next = m_Materials.Length == 0 ? new Material[1] : (Material[])m_Materials.Clone();
            next[0] = value;
            m_Materials = next;
        }
    }
}
