// Stand-in for NGUI: UIEventListener, plain C# delegates for the UI events of one object.
using UnityEngine;

public class UIEventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);
    public delegate void VectorDelegate(GameObject go, Vector2 delta);

    public VoidDelegate onClick;
    public VectorDelegate onDrag;
    public VoidDelegate onDragEnd;

    void OnClick()
    {
        if (onClick != null) onClick(gameObject);
    }

    void OnDrag(Vector2 delta)
    {
        if (onDrag != null) onDrag(gameObject, delta);
    }

    void OnDragEnd()
    {
        if (onDragEnd != null) onDragEnd(gameObject);
    }

    // The listener of the object, added when it has none.
    public static UIEventListener Get(GameObject go)
    {
        UIEventListener listener = go.GetComponent<UIEventListener>();
        if (listener == null) listener = go.AddComponent<UIEventListener>();
        return listener;
    }
}
