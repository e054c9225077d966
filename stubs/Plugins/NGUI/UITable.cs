// Stand-in for NGUI: UITable, stacks its children by their widget sizes, one under the other
// (a single column, top down, in child order).
using UnityEngine;

public class UITable : MonoBehaviour
{
    void Start()
    {
        Reposition();
        UIScrollView.ContentLaidOut(transform);
    }

    public void Reposition()
    {
        float y = 0f;
        foreach (Transform child in NGUITools.ActiveChildren(transform))
        {
            // Extent of the child's widgets relative to the child itself.
            Bounds b = NGUITools.WidgetBounds(child);
            Vector3 pos = child.localPosition;
            pos.x = -b.min.x;
            pos.y = y - b.max.y;
            child.localPosition = pos;
            y -= b.size.y;
        }
    }
}
