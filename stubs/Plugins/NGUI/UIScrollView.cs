// Stand-in for NGUI: UIScrollView, moves its content inside the clipped panel on the same object.
// Moves happen at once (no momentum or spring), so a drag's end is also the stop.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
    public delegate void OnDragNotification();

    public UIWidget.Pivot contentPivot = UIWidget.Pivot.TopLeft;
    public OnDragNotification onDragStarted;
    public OnDragNotification onStoppedMoving;
    // Whether the grid or table below, laying itself out (on its Start or repositionNow), brings the view back to
    // its start point (ResetPosition). Off, the view stays where the game placed it.
    public bool moveStartPoint = true;

    internal UICenterOnChild centerOnChild;

    UIPanel mPanel;
    bool mDragging;
    bool mPressed;

    public UIPanel panel
    {
        get
        {
            if (mPanel == null) mPanel = GetComponent<UIPanel>();
            return mPanel;
        }
    }

    public bool isDragging
    {
        get { return mPressed && mDragging; }
    }

    // Bounds of all widgets under the scroll view, in its local space.
    public Bounds bounds
    {
        get { return NGUITools.WidgetBounds(transform); }
    }

    // Whether the content is larger than the view along x / y (only then can it move that way).
    internal bool canMoveHorizontally
    {
        get { return panel == null || bounds.size.x > panel.GetViewSize().x; }
    }

    internal bool canMoveVertically
    {
        get { return panel == null || bounds.size.y > panel.GetViewSize().y; }
    }

    // Moves the content: the object moves by relative and the clip window the other way.
    public void MoveRelative(Vector3 relative)
    {
        transform.localPosition += relative;
        if (panel != null)
        {
            Vector2 co = panel.clipOffset;
            co.x -= relative.x;
            co.y -= relative.y;
            panel.clipOffset = co;
        }
    }

    // Scrolls to a place in the content: x 0 = left edge, 1 = right edge; y 0 = top, 1 = bottom.
    public void SetDragAmount(float x, float y, bool updateScrollbars)
    {
        if (panel == null) return;
        Bounds b = bounds;
        if (b.size.x == 0f && b.size.y == 0f) return;
        Vector4 clip = panel.finalClipRegion;
        float hx = clip.z * 0.5f;
        float hy = clip.w * 0.5f;
        float left = b.min.x + hx - clipSoftness.x;
        float right = b.max.x - hx + clipSoftness.x;
        float bottom = b.min.y + hy - clipSoftness.y;
        float top = b.max.y - hy + clipSoftness.y;
        float cx = Mathf.Lerp(left, right, x);
        float cy = Mathf.Lerp(top, bottom, y);
        Vector3 move = Vector3.zero;
        if (canMoveHorizontally) move.x = clip.x - cx;
        if (canMoveVertically) move.y = clip.y - cy;
        MoveRelative(move);
    }

    Vector2 clipSoftness
    {
        get { return panel != null && panel.hasClipping ? panel.clipSoftness : Vector2.zero; }
    }

    // Back to the content's pivot corner (top-left by default).
    public void ResetPosition()
    {
        Vector2 pv = UIWidget.PivotOffset(contentPivot);
        SetDragAmount(pv.x, 1f - pv.y, false);
    }

    // Brings the content back inside the view after its size changed.
    public void UpdatePosition()
    {
        RestrictWithinBounds();
    }

    // Nothing springs here: moves are immediate.
    public void DisableSpring()
    {
        mDragging = false;
    }

    // A mouse-wheel step: delta is a share of the view (negative scrolls down / right).
    public void Scroll(float delta)
    {
        if (panel == null || delta == 0f) return;
        Vector2 view = panel.GetViewSize();
        if (canMoveVertically) MoveRelative(new Vector3(0f, -delta * view.y, 0f));
        else if (canMoveHorizontally) MoveRelative(new Vector3(delta * view.x, 0f, 0f));
        RestrictWithinBounds();
        if (onStoppedMoving != null) onStoppedMoving();
    }

    // No scroll bar is linked to a scroll view here (the game links none), so there is none to update.
    public void UpdateScrollbars()
    {
    }

    // Moves the content back so it covers the view, along the axes where it is larger than the view.
    void RestrictWithinBounds()
    {
        if (panel == null) return;
        Bounds b = bounds;
        Vector4 clip = panel.finalClipRegion;
        Vector3 move = Vector3.zero;
        float vx0 = clip.x - clip.z * 0.5f, vx1 = clip.x + clip.z * 0.5f;
        float vy0 = clip.y - clip.w * 0.5f, vy1 = clip.y + clip.w * 0.5f;
        if (b.size.x > clip.z)
        {
            if (b.min.x > vx0) move.x = vx0 - b.min.x;
            else if (b.max.x < vx1) move.x = vx1 - b.max.x;
        }
        if (b.size.y > clip.w)
        {
            if (b.max.y < vy1) move.y = vy1 - b.max.y;
            else if (b.min.y > vy0) move.y = vy0 - b.min.y;
        }
        if (move != Vector3.zero) MoveRelative(move);
    }

    // A grid or table under a scroll view laid itself out.
    internal static void ContentLaidOut(Transform content)
    {
        UIScrollView sv = content.GetComponentInParent<UIScrollView>();
        if (sv != null && sv.moveStartPoint) sv.ResetPosition();
    }

    // Touch from a UIDragScrollView under the scroll view.
    internal void Press(bool pressed)
    {
        mPressed = pressed;
        if (pressed)
        {
            mDragging = false;
            return;
        }
        if (!mDragging) return;
        mDragging = false;
        RestrictWithinBounds();
        if (centerOnChild != null) centerOnChild.Recenter();
        if (onStoppedMoving != null) onStoppedMoving();
    }

    internal void Drag(Vector2 delta)
    {
        if (!mPressed) return;
        if (!mDragging)
        {
            mDragging = true;
            if (onDragStarted != null) onDragStarted();
        }
        Vector3 move = new Vector3(canMoveHorizontally ? delta.x : 0f, canMoveVertically ? delta.y : 0f, 0f);
        if (move != Vector3.zero) MoveRelative(move);
    }
}
