// Stand-in for NGUI: UIWidget, a rectangle on the UI that keeps its colour, size, depth and pivot.
using UnityEngine;

public class UIWidget : UIRect
{
    public enum Pivot
    {
        TopLeft,
        Top,
        TopRight,
        Left,
        Center,
        Right,
        BottomLeft,
        Bottom,
        BottomRight,
    }

    protected Color mColor = Color.white;
    protected Pivot mPivot = Pivot.Center;
    protected int mWidth = 100;
    protected int mHeight = 100;
    protected int mDepth = 0;

    public Color color
    {
        get { return mColor; }
        set { mColor = value; }
    }

    public override float alpha
    {
        get { return mColor.a; }
        set { mColor.a = value; }
    }

    public virtual Pivot pivot
    {
        get { return mPivot; }
        set { mPivot = value; }
    }

    public int width
    {
        get { return mWidth; }
        set { mWidth = Mathf.Max(2, value); }
    }

    public int height
    {
        get { return mHeight; }
        set { mHeight = Mathf.Max(2, value); }
    }

    public int depth
    {
        get { return mDepth; }
        set { mDepth = value; }
    }

    // Nothing is rendered, so there is never a draw call.
    public UIDrawCall drawCall
    {
        get { return null; }
    }

    // Rectangle (left, bottom, right, top) in local space, placed by the pivot.
    public virtual Vector4 drawingDimensions
    {
        get
        {
            Vector2 po = PivotOffset(mPivot);
            float x0 = -po.x * mWidth;
            float y0 = -po.y * mHeight;
            return new Vector4(x0, y0, x0 + mWidth, y0 + mHeight);
        }
    }

    // Sizes become even numbers, as NGUI does for crisp pixels; subclasses size to their content.
    public virtual void MakePixelPerfect()
    {
        mWidth = Mathf.Max(2, (mWidth + 1) & ~1);
        mHeight = Mathf.Max(2, (mHeight + 1) & ~1);
    }

    // No anchors are set up in this stand-in, so nothing moves.
    public void ResetAndUpdateAnchors()
    {
    }

    // Fraction of the size that lies left of / below the pivot point (x from the left, y from the bottom).
    internal static Vector2 PivotOffset(Pivot pv)
    {
        float x = (pv == Pivot.Top || pv == Pivot.Center || pv == Pivot.Bottom) ? 0.5f
            : (pv == Pivot.TopRight || pv == Pivot.Right || pv == Pivot.BottomRight) ? 1f : 0f;
        float y = (pv == Pivot.Left || pv == Pivot.Center || pv == Pivot.Right) ? 0.5f
            : (pv == Pivot.TopLeft || pv == Pivot.Top || pv == Pivot.TopRight) ? 1f : 0f;
        return new Vector2(x, y);
    }
}
