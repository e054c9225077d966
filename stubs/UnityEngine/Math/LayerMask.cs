// Stand-in for the Unity engine: LayerMask and the project's layer table.
namespace UnityEngine
{
    public struct LayerMask
    {
        // Unity's built-in layers, then the project's own layers from 8.
        static readonly string[] s_layerNames =
        {
            "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
            "Unit", "UnitCollision", "UnitHit", "PropGround", "PropWall", "HideAble", "Ghost",
        };

        int m_Mask;

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
        public static implicit operator LayerMask(int intVal) { LayerMask m; m.m_Mask = intVal; return m; }

        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            for (int i = 0; i < s_layerNames.Length; i++)
            {
                if (s_layerNames[i] == layerName) return i;
            }
            return -1;
        }
    }
}
