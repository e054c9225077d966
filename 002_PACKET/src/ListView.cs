/*
 * Keeps _itemDatas and _items index-aligned: SyncItems creates or destroys items at the end until
 * the two counts match. Redraw syncs, positions every item through LayoutItems, then hands data i
 * to item i and fires onItemUpdated. Scrolling is one offset, _totalDistance, added along the
 * scroll axis during layout, and subclasses such as GridListView replace the layout and the
 * content length. Items report touches back through the Notify methods, which forward them to
 * whichever listener the owner set.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A scrolling list: one item made from the prefab per data entry, laid out from the list
/// properties. The owner fills items in onItemAdded / onItemUpdated and hears taps through the
/// other listeners.
/// </summary>
public class ListView : MonoBehaviour
{
    public delegate void ItemAddedListener(ListItem item);
    public delegate void ItemUpdateListener(ListItem item);
    public delegate void ItemClickedListener(ListItem item);
    public delegate void MoveStartListener(float moveDistance);
    public delegate void ItemPressedListener(bool isPress, ListItem item);
    public delegate void ItemLongPressStartListener(ListItem item);
    public delegate void ItemLongPressedListener(ListItem item);

    public ItemAddedListener onItemAdded;
    public ItemUpdateListener onItemUpdated;
    public ItemClickedListener onItemClicked;
    public MoveStartListener onMoveStart;
    public ItemPressedListener onItemPressed;
    public ItemLongPressStartListener onItemLongPressStart;
    public ItemLongPressedListener onItemLongPressed;

    /// <summary>
    /// This is never null, because CreateList substitutes a new instance for a null argument.
    /// </summary>
    protected ListProperties _property = new ListProperties();
    protected List<ListItemData> _itemDatas = new List<ListItemData>();
    protected List<ListItem> _items = new List<ListItem>();
    /// <summary>
    /// Stays null until CreateList, and SyncItems creates no items while it is null.
    /// </summary>
    protected GameObject _itemPrefab;
    /// <summary>
    /// The component type each created item is fetched or added as; CreateList sets it from T.
    /// </summary>
    protected System.Type _itemType;
    protected UIScrollBar _scrollBar;
    /// <summary>
    /// Offset along the scroll axis added to every item position; 0 is the top, and
    /// SetTotalDistance keeps it from going negative.
    /// </summary>
    protected float _totalDistance;

    public ListProperties GetListProperty()
    {
        return _property;
    }

    /// <summary>The list's own data list; change it and call RefreshDatas or Redraw.</summary>
    public List<ListItemData> GetItemDatas()
    {
        return _itemDatas;
    }

    public List<ListItem> GetItems()
    {
        return _items;
    }

    public ListItem GetItem(int index)
    {
        if (index < 0 || index >= _items.Count)
        {
            return null;
        }

        return _items[index];
    }

    public ListItemData GetItemData(int index)
    {
        if (index < 0 || index >= _itemDatas.Count)
        {
            return null;
        }

        return _itemDatas[index];
    }

    /// <summary>Makes one item of type T from the prefab for each data entry.</summary>
    public void CreateList<T>(GameObject itemPrefab, ListProperties property, List<ListItemData> datas, UIScrollBar scrollBar) where T : ListItem
    {
        // Old items are destroyed first, so every item is rebuilt from the new prefab and type.
        RemoveAllChild();

        _itemPrefab = itemPrefab;
        _itemType = typeof(T);
        _property = property ?? new ListProperties();
        _scrollBar = scrollBar;
        _totalDistance = 0f;
        // The caller's list is kept by reference, so the caller's later edits to it appear at the
        // next Redraw or RefreshDatas.
        _itemDatas = datas ?? new List<ListItemData>();

        SyncItems();
        Redraw();
    }

    /// <summary>Takes a new data list: items are added or removed to match, then all redrawn.</summary>
    public void RefreshDatas(List<ListItemData> datas)
    {
        // Passing the list the view already holds, for example after editing GetItemDatas(), just
        // resyncs and redraws.
        if (datas != _itemDatas)
        {
            _itemDatas = datas ?? new List<ListItemData>();
        }

        SyncItems();
        Redraw();
    }

    public void RemoveItemDataAt(int index)
    {
        if (index < 0 || index >= _itemDatas.Count)
        {
            return;
        }

        // Indices are renumbered to match positions; removing entry 1 from entries 0, 1 and 2
        // leaves indices 0 and 1.
        _itemDatas.RemoveAt(index);
        for (int i = 0; i < _itemDatas.Count; ++i)
        {
            _itemDatas[i].index = i;
        }

        SyncItems();
        Redraw();
    }

    /// <summary>Scrolls back to the given distance from the top (0 = top).</summary>
    public void SetTotalDistance(float distance)
    {
        // A negative distance clamps to 0, the top.
        _totalDistance = Mathf.Max(0f, distance);
        if (_items.Count > 0)
        {
            // Only positions change here; item data is not handed out again and the scroll bar is
            // not updated.
            LayoutItems();
        }
    }

    /// <summary>
    /// Lays every item out again and hands it its data; callers that removed data through
    /// GetItemDatas() get their cells matched to it first.
    /// </summary>
    public void Redraw()
    {
        // Syncing first makes the item count match the data count, so data i below exists for
        // every item i.
        SyncItems();
        LayoutItems();
        for (int i = 0; i < _items.Count; ++i)
        {
            ListItem item = _items[i];
            // Every item is updated on each Redraw, including items whose data did not change.
            item.OnItemUpdate(_itemDatas[i]);
            if (onItemUpdated != null)
            {
                onItemUpdated(item);
            }
        }

        UpdateScrollBar();
    }

    public void RemoveAllChild()
    {
        for (int i = 0; i < _items.Count; ++i)
        {
            // The null check skips items that were already destroyed elsewhere.
            if (_items[i] != null)
            {
                // Unity's Destroy takes effect at the end of the frame, so the item is deactivated
                // first to keep it from showing until then.
                _items[i].gameObject.SetActive(false);
                Destroy(_items[i].gameObject);
            }
        }

        _items.Clear();
    }

    protected void SyncItems()
    {
        // Surplus items are removed from the end, so item i keeps pairing with data i.
        while (_items.Count > _itemDatas.Count)
        {
            ListItem last = _items[_items.Count - 1];
            _items.RemoveAt(_items.Count - 1);
            if (last != null)
            {
                last.gameObject.SetActive(false);
                Destroy(last.gameObject);
            }
        }

        // CreateItem appends to _items, so each pass builds the item for data index _items.Count.
        while (_items.Count < _itemDatas.Count && _itemPrefab != null)
        {
            ListItem item = CreateItem(_itemDatas[_items.Count]);
            if (item == null)
            {
                break;
            }
        }
    }

    private ListItem CreateItem(ListItemData itemData)
    {
        GameObject go = NGUITools.AddChild(gameObject, _itemPrefab);
        // The name suffix is the item's index at creation, so the fourth item is named after the
        // prefab plus _3.
        go.name = _itemPrefab.name + "_" + _items.Count;
        go.SetActive(true);

        // Uses the prefab's existing component of the item type when there is one, and adds one
        // otherwise.
        ListItem item = go.GetComponent(_itemType) as ListItem;
        if (item == null)
        {
            item = go.AddComponent(_itemType) as ListItem;
        }

        // When the prefab has no collider, one sized to a single item is added so NGUI touches can
        // reach the item.
        if (go.GetComponent<BoxCollider>() == null)
        {
            BoxCollider box = go.AddComponent<BoxCollider>();
            box.size = new Vector3(_property.itemWidth, _property.itemHeight, 1f);
        }

        // The item is added to _items before OnItemAdd, so it is already in the list when its own
        // setup and onItemAdded run.
        _items.Add(item);
        item.OnItemAdd(itemData, this);
        if (onItemAdded != null)
        {
            onItemAdded(item);
        }

        return item;
    }

    /// <summary>Places item i; a list puts one item per line along its scroll axis.</summary>
    protected virtual void LayoutItems()
    {
        float offset = 0f;
        for (int i = 0; i < _items.Count; ++i)
        {
            float step = GetItemStep(_itemDatas[i]);
            // Vertical items step down from itemTopPosition; with an item height of 100, item 2
            // sits at itemTopPosition - 200 + _totalDistance.
            float along = _property.itemTopPosition - offset + _totalDistance;
            if (_property.isVertical)
            {
                _items[i].transform.localPosition = new Vector3(_property.offset_gridPosition, along, _property.itemPosZ);
            }
            else
            {
                // Horizontal lists negate the same value, so items run to the right and a larger
                // _totalDistance moves them left.
                _items[i].transform.localPosition = new Vector3(-along, _property.offset_gridPosition, _property.itemPosZ);
            }

            offset += step;
        }
    }

    /// <summary>
    /// Both LayoutItems and GetContentLength use this step, so an override that sizes items
    /// individually changes positions and the scroll bar together.
    /// </summary>
    protected virtual float GetItemStep(ListItemData itemData)
    {
        return _property.isVertical ? _property.itemHeight : _property.itemWidth;
    }

    /// <summary>Length of all lines along the scroll axis.</summary>
    protected virtual float GetContentLength()
    {
        float length = 0f;
        for (int i = 0; i < _itemDatas.Count; ++i)
        {
            length += GetItemStep(_itemDatas[i]);
        }

        return length;
    }

    protected void UpdateScrollBar()
    {
        if (_scrollBar == null)
        {
            return;
        }

        float view = _property.isVertical ? _property.listHeight : _property.listWidth;
        float content = GetContentLength();
        // The bar fills the whole track when the content fits the view; a view of 400 over content
        // of 1000 gives a bar size of 0.4.
        _scrollBar.barSize = (content <= 0f || content <= view) ? 1f : view / content;
    }

    /// <summary>
    /// Items call these Notify methods, and each one does nothing when no listener is set.
    /// </summary>
    public void NotifyItemClicked(ListItem item)
    {
        if (onItemClicked != null)
        {
            onItemClicked(item);
        }
    }

    public void NotifyItemPressed(bool isPress, ListItem item)
    {
        if (onItemPressed != null)
        {
            onItemPressed(isPress, item);
        }
    }

    public void NotifyItemLongPressStart(ListItem item)
    {
        if (onItemLongPressStart != null)
        {
            onItemLongPressStart(item);
        }
    }

    public void NotifyItemLongPressed(ListItem item)
    {
        if (onItemLongPressed != null)
        {
            onItemLongPressed(item);
        }
    }

    public void NotifyMoveStart(float moveDistance)
    {
        if (onMoveStart != null)
        {
            onMoveStart(moveDistance);
        }
    }
}
