// Stand-in for NGUI: UICenterOnChild, scrolls the parent scroll view so a child sits in the view's centre.
using UnityEngine;

public class UICenterOnChild : MonoBehaviour
{
    public delegate void OnFinished();

    // Added to the view's centre (world space) when choosing and placing the centred child.
    public Vector3 centerOffset;
    public OnFinished onFinished;

    UIScrollView mScrollView;
    GameObject mCenteredObject;

    public GameObject centeredObject
    {
        get { return mCenteredObject; }
    }

    UIScrollView scrollView
    {
        get
        {
            if (mScrollView == null)
            {
                mScrollView = GetComponentInParent<UIScrollView>();
                if (mScrollView != null) mScrollView.centerOnChild = this;
            }
            return mScrollView;
        }
    }

    void OnEnable()
    {
        if (scrollView != null) scrollView.centerOnChild = this;
    }

    void Start()
    {
        Recenter();
    }

    void OnDisable()
    {
        if (mScrollView != null && mScrollView.centerOnChild == this) mScrollView.centerOnChild = null;
    }

    Vector3 ViewCenter()
    {
        Vector3[] corners = scrollView.panel.worldCorners;
        return (corners[0] + corners[2]) * 0.5f + centerOffset;
    }

    // Centres the active child closest to the view's centre.
    public void Recenter()
    {
        if (scrollView == null || scrollView.panel == null) return;
        Vector3 center = ViewCenter();
        Transform closest = null;
        float best = float.MaxValue;
        Transform t = transform;
        for (int i = 0; i < t.childCount; i++)
        {
            Transform child = t.GetChild(i);
            if (!child.gameObject.activeInHierarchy) continue;
            float d = Vector3.SqrMagnitude(child.position - center);
            if (d < best)
            {
                best = d;
                closest = child;
            }
        }
        CenterOn(closest);
    }

    public void CenterOn(Transform target)
    {
        if (target == null || scrollView == null || scrollView.panel == null) return;
        mCenteredObject = target.gameObject;
        Transform panelTrans = scrollView.panel.transform;
        Vector3 offset = panelTrans.InverseTransformPoint(target.position) - panelTrans.InverseTransformPoint(ViewCenter());
        if (!scrollView.canMoveHorizontally && scrollView.canMoveVertically) offset.x = 0f;
        if (!scrollView.canMoveVertically && scrollView.canMoveHorizontally) offset.y = 0f;
        offset.z = 0f;
        // The move happens at once and onFinished fires right away, while NGUI springs the panel
        // there through SpringPanel and calls onFinished when the spring stops.
        scrollView.MoveRelative(-offset);
        if (onFinished != null) onFinished();
    }
}
