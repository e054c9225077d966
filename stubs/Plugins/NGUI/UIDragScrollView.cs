// Stand-in for NGUI: UIDragScrollView, passes presses and drags on its object to a scroll view.
using UnityEngine;

public class UIDragScrollView : MonoBehaviour
{
    public UIScrollView scrollView;

    UIScrollView target
    {
        get
        {
            if (scrollView == null) scrollView = GetComponentInParent<UIScrollView>();
            return scrollView;
        }
    }

    void OnPress(bool pressed)
    {
        if (enabled && target != null) target.Press(pressed);
    }

    void OnDrag(Vector2 delta)
    {
        if (enabled && target != null) target.Drag(delta);
    }
}
