// Stand-in for NGUI: UICamera, the UI event source. There is no raycasting here: input arrives
// through Tap (Press, Drag), which deliver the messages NGUI sends for a touch on an object.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
    public static readonly List<UICamera> list = new List<UICamera>();

    // Screen position of the last touch or click.
    public static Vector2 lastEventPosition;
    // -1 for the left mouse button / first touch, as NGUI numbers them.
    public static int currentTouchID = -1;

    static GameObject mSelected;

    // The selected object (an input field being typed into, for example); changing it sends OnSelect.
    public static GameObject selectedObject
    {
        get { return mSelected; }
        set
        {
            if (mSelected == value) return;
            GameObject old = mSelected;
            mSelected = value;
            if (old != null) Notify(old, "OnSelect", false);
            if (value != null) Notify(value, "OnSelect", true);
        }
    }

    // NGUI's UI cameras are orthographic (as its UI roots make them), here a unit a pixel (the widgets' unit): a widget's
    // screen point is its own place, not the screen's middle for all.
    void Awake()
    {
        Camera cam = GetComponent<Camera>();
        if (cam == null) return;
        cam.orthographic = true;
        cam.orthographicSize = Screen.height * 0.5f;
    }

    void OnEnable()
    {
        list.Add(this);
    }

    void OnDisable()
    {
        list.Remove(this);
    }

    static void Notify(GameObject go, string funcName, object arg)
    {
        if (go != null && go.activeInHierarchy) go.SendMessage(funcName, arg, SendMessageOptions.DontRequireReceiver);
    }

    static void Begin()
    {
        currentTouchID = -1;
        lastEventPosition = new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
    }

    // Whether a touch can hit the object: active, and its collider (if it has one) switched on.
    static bool Hittable(GameObject go)
    {
        if (go == null || !go.activeInHierarchy) return false;
        Collider col = NGUITools.Existing<Collider>(go);
        return col == null || col.enabled;
    }

    // Touches are taken while a UI camera is enabled. With UI cameras present but all disabled (input locked) a
    // touch is refused. With none at all (the scene holding it is not written) touches come through.
    static bool Refused(string what, GameObject go)
    {
        if (list.Count > 0 || Object.FindObjectsOfType<UICamera>().Length == 0) return false;
        Debug.Log("UICamera: " + what + " on " + (go != null ? go.name : "null") + " refused, no UI camera is enabled");
        return true;
    }

    // A tap on the object: press, select, release, click.
    public static void Tap(GameObject go)
    {
        if (Refused("tap", go) || !Hittable(go)) return;
        Begin();
        Notify(go, "OnPress", true);
        selectedObject = go;
        Notify(go, "OnPress", false);
        Notify(go, "OnClick", null);
    }

    // A press held on the object (true: press, select), then its release over it (false: release, click), as a finger
    // held on a button does; a release without a press on that object sends nothing.
    static GameObject mPressed;

    public static void Press(GameObject go, bool pressed)
    {
        if (pressed)
        {
            if (Refused("press", go) || !Hittable(go)) return;
            Begin();
            mPressed = go;
            Notify(go, "OnPress", true);
            selectedObject = go;
        }
        else if (go != null && mPressed == go)
        {
            mPressed = null;
            Notify(go, "OnPress", false);
            Notify(go, "OnClick", null);
        }
    }

    // A drag on the object by delta (screen units): press, OnDragStart, OnDrag, release, OnDragEnd.
    public static void Drag(GameObject go, Vector2 delta)
    {
        if (Refused("drag", go) || !Hittable(go)) return;
        Begin();
        Notify(go, "OnPress", true);
        Notify(go, "OnDragStart", null);
        Notify(go, "OnDrag", delta);
        lastEventPosition += delta;
        Notify(go, "OnPress", false);
        Notify(go, "OnDragEnd", null);
    }
}
