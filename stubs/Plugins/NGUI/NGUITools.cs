// Stand-in for NGUI: NGUITools, helpers for building and tearing down UI hierarchies.
using System.Collections.Generic;
using UnityEngine;

public static class NGUITools
{
    // A new empty object under the parent (reset local transform, parent's layer).
    public static GameObject AddChild(this GameObject parent)
    {
        GameObject go = new GameObject();
        Attach(parent, go);
        return go;
    }

    // Instantiates the prefab under the parent (reset local transform, parent's layer).
    public static GameObject AddChild(this GameObject parent, GameObject prefab)
    {
        GameObject go = (GameObject)Object.Instantiate(prefab);
        Attach(parent, go);
        return go;
    }

    static void Attach(GameObject parent, GameObject go)
    {
        if (go == null || parent == null) return;
        Transform t = go.transform;
        t.SetParent(parent.transform, false);
        t.localPosition = Vector3.zero;
        t.localRotation = Quaternion.identity;
        t.localScale = Vector3.one;
        go.layer = parent.layer;
    }

    // Destroys every child; they leave the parent at once so it counts none afterwards.
    public static void DestroyChildren(Transform t)
    {
        if (t == null) return;
        while (t.childCount > 0)
        {
            Transform child = t.GetChild(0);
            child.SetParent(null, false);
            Object.Destroy(child.gameObject);
        }
    }

    // Destroys a GameObject (a Transform stands for its GameObject), detaching it first.
    public static void Destroy(Object obj)
    {
        if (obj == null) return;
        if (obj is Transform) obj = ((Transform)obj).gameObject;
        GameObject go = obj as GameObject;
        if (go != null) go.transform.SetParent(null, false);
        Object.Destroy(obj);
    }

    public static void SetActiveSelf(GameObject go, bool state)
    {
        if (go != null && go.activeSelf != state) go.SetActive(state);
    }

    public static void SetActiveChildren(GameObject go, bool state)
    {
        if (go == null) return;
        Transform t = go.transform;
        for (int i = 0; i < t.childCount; i++) t.GetChild(i).gameObject.SetActive(state);
    }

    // The camera that draws the layer: the main camera, else a UI camera, else any camera.
    public static Camera FindCameraForLayer(int layer)
    {
        int mask = 1 << layer;
        Camera cam = Camera.main;
        if (cam != null && (cam.cullingMask & mask) != 0) return cam;
        foreach (UICamera uic in UICamera.list)
        {
            cam = uic.GetComponent<Camera>();
            if (cam != null && (cam.cullingMask & mask) != 0) return cam;
        }
        foreach (Camera c in Camera.allCameras)
        {
            if ((c.cullingMask & mask) != 0) return c;
        }
        return null;
    }

    // The component of type T already on the object, or null. Unlike GetComponent it never adds
    // one to a placeholder object.
    internal static T Existing<T>(GameObject go) where T : Component
    {
        if (go == null) return null;
        T[] found = go.GetComponents<T>();
        return found != null && found.Length > 0 ? found[0] : null;
    }

    // Bounds of the enabled widgets under t (its own included) in t's local space; zero size when there are none.
    internal static Bounds WidgetBounds(Transform t)
    {
        bool any = false;
        Vector3 min = Vector3.zero, max = Vector3.zero;
        foreach (UIWidget w in t.GetComponentsInChildren<UIWidget>())
        {
            if (!w.enabled) continue;
            Vector4 d = w.drawingDimensions;
            Vector3[] corners =
            {
                new Vector3(d.x, d.y, 0f), new Vector3(d.x, d.w, 0f),
                new Vector3(d.z, d.w, 0f), new Vector3(d.z, d.y, 0f),
            };
            foreach (Vector3 c in corners)
            {
                Vector3 p = t.InverseTransformPoint(w.transform.TransformPoint(c));
                if (!any) { min = p; max = p; any = true; }
                min = Vector3.Min(min, p);
                max = Vector3.Max(max, p);
            }
        }
        return new Bounds((min + max) * 0.5f, max - min);
    }

    // The active children of t in child order: the ones a grid or table lays out (inactive ones take no place).
    internal static List<Transform> ActiveChildren(Transform t)
    {
        List<Transform> list = new List<Transform>();
        foreach (Transform child in t)
        {
            if (child.gameObject.activeSelf) list.Add(child);
        }
        return list;
    }
}
