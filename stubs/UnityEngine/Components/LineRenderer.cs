// Stand-in for the Unity engine: LineRenderer (keeps its points).
using System.Collections.Generic;

namespace UnityEngine
{
    public class LineRenderer : Renderer
    {
        List<Vector3> m_Positions = new List<Vector3>();

        public int positionCount
        {
            get { return m_Positions.Count; }
            set
            {
                while (m_Positions.Count < value) m_Positions.Add(Vector3.zero);
                if (m_Positions.Count > value) m_Positions.RemoveRange(value, m_Positions.Count - value);
            }
        }

        public void SetPosition(int index, Vector3 position)
        {
            if (index >= m_Positions.Count) positionCount = index + 1;
            m_Positions[index] = position;
        }
    }
}
