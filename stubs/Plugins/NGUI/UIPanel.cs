// Stand-in for NGUI: UIPanel, a group of widgets with depth, alpha and an optional clipping rectangle.
using UnityEngine;

public class UIPanel : UIRect
{
    public int depth;
    public Vector2 clipSoftness = new Vector2(4f, 4f);

    float mAlpha = 1f;
    Vector4 mClipRange;
    Vector2 mClipOffset;

    public override float alpha
    {
        get { return mAlpha; }
        set { mAlpha = Mathf.Clamp01(value); }
    }

    // Clipping rectangle before the offset: centre (x, y) and size (z, w).
    public Vector4 baseClipRegion
    {
        get { return mClipRange; }
        set { mClipRange = value; }
    }

    // How far the clipped view has been scrolled.
    public Vector2 clipOffset
    {
        get { return mClipOffset; }
        set { mClipOffset = value; }
    }

    internal bool hasClipping
    {
        get { return mClipRange.z > 0f && mClipRange.w > 0f; }
    }

    // The visible rectangle in the panel's local space: centre (x, y) and size (z, w).
    internal Vector4 finalClipRegion
    {
        get
        {
            Vector2 size = GetViewSize();
            return new Vector4(mClipRange.x + mClipOffset.x, mClipRange.y + mClipOffset.y, size.x, size.y);
        }
    }

    // Corners of the visible area in world space: bottom-left, top-left, top-right, bottom-right.
    public Vector3[] worldCorners
    {
        get
        {
            Vector4 cr = finalClipRegion;
            float x0 = cr.x - cr.z * 0.5f, x1 = cr.x + cr.z * 0.5f;
            float y0 = cr.y - cr.w * 0.5f, y1 = cr.y + cr.w * 0.5f;
            Transform t = transform;
            return new Vector3[]
            {
                t.TransformPoint(new Vector3(x0, y0, 0f)),
                t.TransformPoint(new Vector3(x0, y1, 0f)),
                t.TransformPoint(new Vector3(x1, y1, 0f)),
                t.TransformPoint(new Vector3(x1, y0, 0f)),
            };
        }
    }

    // Size of the visible area: the clipping size, or the UI root's size when not clipped.
    public Vector2 GetViewSize()
    {
        if (hasClipping) return new Vector2(mClipRange.z, mClipRange.w);
        UIRoot root = GetComponentInParent<UIRoot>();
        if (root != null) return new Vector2(root.manualWidth, root.manualHeight);
        return new Vector2(Screen.width, Screen.height);
    }

    // Sets the clipping rectangle: centre (x, y), size rounded to even numbers (at least 2).
    public void SetRect(float x, float y, float width, float height)
    {
        int w = Mathf.Max(2, (Mathf.FloorToInt(width + 0.5f) >> 1) << 1);
        int h = Mathf.Max(2, (Mathf.FloorToInt(height + 0.5f) >> 1) << 1);
        mClipRange = new Vector4(Mathf.Floor(x + 0.5f), Mathf.Floor(y + 0.5f), w, h);
    }
}
