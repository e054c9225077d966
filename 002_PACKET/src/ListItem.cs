using UnityEngine;

/// <summary>
/// A row (or cell) a ListView made from its item prefab. It holds the data it shows and passes
/// taps and presses to its list.
/// </summary>
public class ListItem : MonoBehaviour
{
    private const float LONG_PRESS_TIME = 0.5f;

    protected ListItemData data;
    protected ListView listView;

    private bool _isPressed;
    private bool _longPressStarted;
    private float _pressTime;

    public ListItemData GetData()
    {
        return data;
    }

    /// <summary>True for an item placed by hand rather than made by a list.</summary>
    public bool IsNoListView()
    {
        return listView == null;
    }

    /// <summary>Called once when the list creates this item.</summary>
    public virtual void OnItemAdd(ListItemData _data, ListView _listView)
    {
        listView = _listView;
        data = _data;
    }

    /// <summary>Called whenever the item is given (new) data.</summary>
    public virtual void OnItemUpdate(ListItemData _data)
    {
        data = _data;
    }

    void OnClick()
    {
        if (listView != null && !_longPressStarted)
        {
            listView.NotifyItemClicked(this);
        }
    }

    void OnPress(bool isPressed)
    {
        _isPressed = isPressed;
        if (isPressed)
        {
            _pressTime = Time.unscaledTime;
            _longPressStarted = false;
        }
        else if (_longPressStarted && listView != null)
        {
            listView.NotifyItemLongPressed(this);
        }

        if (listView != null)
        {
            listView.NotifyItemPressed(isPressed, this);
        }
    }

    void OnDrag(Vector2 delta)
    {
        if (listView != null)
        {
            listView.NotifyMoveStart(listView.GetListProperty().isVertical ? delta.y : delta.x);
        }
    }

    protected virtual void Update()
    {
        if (_isPressed && !_longPressStarted && listView != null && Time.unscaledTime - _pressTime >= LONG_PRESS_TIME)
        {
            _longPressStarted = true;
            listView.NotifyItemLongPressStart(this);
        }
    }
}
