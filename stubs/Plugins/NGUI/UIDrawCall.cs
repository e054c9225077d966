// Stand-in for NGUI: UIDrawCall. Nothing is drawn here, so widgets have no draw call (drawCall is null).
using UnityEngine;

public class UIDrawCall : MonoBehaviour
{
    public int renderQueue = 3000;

    public int finalRenderQueue
    {
        get { return renderQueue; }
    }
}
