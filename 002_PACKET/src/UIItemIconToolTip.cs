using CallbackDefs;
using UnityEngine;

/// <summary>
/// An item icon that shows the item tooltip while held. Subclasses say which item they show.
/// </summary>
public abstract class UIItemIconToolTip : MonoBehaviour
{
    private IconHoldCallback _holdCallback;

    /// <summary>The item the tooltip describes (ItemData, EquipData, AvatarData, ...).</summary>
    public abstract object GetIconItemData();

    /// <summary>The icon's child at the path (its prefab's part), or null.</summary>
    protected T FindChild<T>(string path) where T : Component
    {
        Transform tf = transform.Find(path);
        return tf != null ? tf.GetComponent<T>() : null;
    }

    protected GameObject FindObject(string path)
    {
        Transform tf = transform.Find(path);
        return tf != null ? tf.gameObject : null;
    }

    protected UI_ButtonOnOffDelayByHold GetButtonControl()
    {
        UI_ButtonOnOffDelayByHold control = gameObject.GetComponent<UI_ButtonOnOffDelayByHold>();
        if (control == null)
        {
            control = gameObject.AddComponent<UI_ButtonOnOffDelayByHold>();
        }

        if (gameObject.GetComponent<BoxCollider>() == null)
        {
            gameObject.AddComponent<BoxCollider>();
        }

        return control;
    }

    /// <summary>
    /// Runs the delegate on tap. Its first parameter becomes the given value, or this icon's
    /// GameObject when none is given.
    /// </summary>
    public bool AddClickEvent(EventDelegate func, object param = null)
    {
        if (func == null)
        {
            return false;
        }

        ObjectState state = new ObjectState();
        state.Type = ObjectType.Event;
        state.onEvent = func;
        if (func.parameters != null && func.parameters.Length > 0)
        {
            func.parameters[0] = new EventDelegate.Parameter(param ?? gameObject);
        }

        GetButtonControl().AddObjectListByClick(state);
        return true;
    }

    /// <summary>Holding the icon calls the callback, or shows the tooltip when there is none.</summary>
    public void AddHoldEvent(IconHoldCallback callback = null)
    {
        _holdCallback = callback;
        ObjectState state = new ObjectState();
        state.Type = ObjectType.Event;
        state.onEvent = new EventDelegate(this, "OnHoldBtn");
        state.onEvent.parameters[0] = new EventDelegate.Parameter(gameObject);
        GetButtonControl().AddObjectListByHold(state);
    }

    public void ClearAllEvent()
    {
        UI_ButtonOnOffDelayByHold control = gameObject.GetComponent<UI_ButtonOnOffDelayByHold>();
        if (control != null)
        {
            control.ClearAllList();
        }
    }

    public void OnHoldBtn(GameObject obj)
    {
        if (_holdCallback != null)
        {
            _holdCallback(obj);
            return;
        }

        if (GetIconItemData() == null)
        {
            return;
        }

        PopupItemToolTipActivator activator = gameObject.GetComponent<PopupItemToolTipActivator>();
        if (activator == null)
        {
            activator = gameObject.AddComponent<PopupItemToolTipActivator>();
        }

        GameManager.instance.ActivateItemTooltip(activator);
    }
}
