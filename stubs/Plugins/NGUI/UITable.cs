// Stand-in for NGUI: UITable, stacks its children by their widget sizes, one under the other
// (a single column, top down, in child order).
using System.Collections.Generic;
using UnityEngine;

public class UITable : MonoBehaviour
{
    public Vector2 padding = Vector2.zero;
    public bool hideInactive = true;

    void Start()
    {
        Reposition();
        UIScrollView.ContentLaidOut(transform);
    }

    public void Reposition()
    {
        Transform t = transform;
        List<Transform> list = new List<Transform>();
        for (int i = 0; i < t.childCount; i++)
        {
            Transform child = t.GetChild(i);
            if (!hideInactive || child.gameObject.activeSelf) list.Add(child);
        }

        float y = 0f;
        foreach (Transform child in list)
        {
            // Extent of the child's widgets relative to the child itself.
            bool any = false;
            float top = 0f, bottom = 0f, left = 0f;
            foreach (UIWidget w in child.GetComponentsInChildren<UIWidget>())
            {
                Vector4 d = w.drawingDimensions;
                Vector3 lo = child.InverseTransformPoint(w.transform.TransformPoint(new Vector3(d.x, d.y, 0f)));
                Vector3 hi = child.InverseTransformPoint(w.transform.TransformPoint(new Vector3(d.z, d.w, 0f)));
                if (!any) { top = hi.y; bottom = lo.y; left = lo.x; any = true; }
                top = Mathf.Max(top, hi.y);
                bottom = Mathf.Min(bottom, lo.y);
                left = Mathf.Min(left, lo.x);
            }
            Vector3 pos = child.localPosition;
            pos.x = padding.x - left;
            pos.y = y - padding.y - top;
            child.localPosition = pos;
            y -= (top - bottom) + padding.y * 2f;
        }
    }
}
