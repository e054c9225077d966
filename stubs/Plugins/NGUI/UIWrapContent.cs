// Stand-in for NGUI: UIWrapContent, keeps a short list of items around the view of the parent
// scroll view by moving items that leave one end to the other end.
using UnityEngine;

public class UIWrapContent : MonoBehaviour
{
    public int itemSize = 100;

    // Moves each child that lies more than half the list away from the view's centre to the other end.
    public void WrapContent()
    {
        UIScrollView scrollView = GetComponentInParent<UIScrollView>();
        if (scrollView == null || scrollView.panel == null) return;
        Transform t = transform;
        int count = t.childCount;
        if (count == 0) return;
        float extents = itemSize * count * 0.5f;
        Vector3[] corners = scrollView.panel.worldCorners;
        Vector3 center = t.InverseTransformPoint((corners[0] + corners[2]) * 0.5f);
        bool horizontal = scrollView.canMoveHorizontally && !scrollView.canMoveVertically;
        for (int i = 0; i < count; i++)
        {
            Transform child = t.GetChild(i);
            Vector3 pos = child.localPosition;
            float distance = horizontal ? pos.x - center.x : pos.y - center.y;
            float shift = 0f;
            if (distance < -extents) shift = extents * 2f;
            else if (distance > extents) shift = -extents * 2f;
            if (shift == 0f) continue;
            if (horizontal) pos.x += shift;
            else pos.y += shift;
            child.localPosition = pos;
        }
    }
}
