// Stand-in for NGUI: UIAnchor, keeps the object at a point of the screen given as a share of the
// screen size from its centre (relativeOffset), in the UI root's design resolution.
using UnityEngine;

public class UIAnchor : MonoBehaviour
{
    public Camera uiCamera;
    public Vector2 relativeOffset = Vector2.zero;

    void Update()
    {
        UIRoot root = GetComponentInParent<UIRoot>();
        if (root == null) return;
        Vector3 local = new Vector3(relativeOffset.x * root.manualWidth, relativeOffset.y * root.manualHeight, 0f);
        Vector3 pos = root.transform.TransformPoint(local);
        pos.z = transform.position.z;
        transform.position = pos;
    }
}
