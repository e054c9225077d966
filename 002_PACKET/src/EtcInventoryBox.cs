/*
 * Shows the player's etc items in a scrolling grid and handles picking, selling or inspecting
 * them. Init records the menu type, sets the selection limit and use-type filter, then filters the
 * player's item list and rebuilds the grid. The grid's callbacks draw each cell and route clicks
 * by menu type. Selected items are kept in a dictionary keyed by ItemData, which other code reads
 * through selectItemList and which the battle-potion and socket flows save or restore. Layout
 * sizes depend on screen orientation and are reapplied on rotation.
 */
using System.Collections.Generic;
using UnityEngine;

public class EtcInventoryBox : MonoBehaviour
{
    public Dictionary<ItemData, int> selectItemList
	{
		get { return _selectItemList; }
	}
    /// <summary>
    /// Selected items. The value is always 1, so only the keys carry meaning; keys are the ItemData
    /// objects taken from the cells.
    /// </summary>
    private Dictionary<ItemData, int> _selectItemList = new Dictionary<ItemData, int>();

	private ItemMenuType _itemMenuType;
	private EtcItemUseType _etcItemUseType;
    /// <summary>
    /// Upper limit checked in SelectItem. A value of 0 makes every new selection fail with the
    /// limit toast.
    /// </summary>
    private int _selectMaxCount;
	private List<long> _blindList;
    private bool _isMateralInventory;

    private UISprite _backGroundSprite;
    private UISprite backGroundSprite
    {
        get
        {
            if (null == _backGroundSprite)
            {
                _backGroundSprite = transform.Find("BackGround").GetComponent<UISprite>();
            }
            return _backGroundSprite;
        }
    }

    private Dictionary<string, GameObject> _emptyMessageObjectDic;
    private GameObject _listViewGameObject;
    private GridListView _listView;
    private UIScrollBar _scrollbar;

    void Start()
    {
    }

    void Awake()
    {
        _listViewGameObject = transform.Find("Scroll View").gameObject;
        _scrollbar = transform.Find("ScrollBar").GetComponent<UIScrollBar>();
		_emptyMessageObjectDic = StaticFunction.GetEmptyMessageObjectForListView(gameObject);
        _isMateralInventory = false;
    }

	/// <summary>
	/// blindList is stored by reference, and the next Init clears that same list object before
	/// replacing it.
	/// </summary>
	public void Init(ItemMenuType type, EtcItemUseType itemUseType, bool isMaterialInven = false, List<long> blindList = null)
	{
		if (type == ItemMenuType.ETC || type == ItemMenuType.ETC_SELL)
		{
			_etcItemUseType = EtcItemUseType.ALL;
		}

		_itemMenuType = type;
        _selectItemList.Clear();

        if (null != _blindList)
        {
            _blindList.Clear();
        }

        // Order matters: the filter in SetInventoryItem reads the use type and material flag set
        // here, and the grid layout reads _itemMenuType.
        SetEtcItemUseType(itemUseType, isMaterialInven);
		SetInventoryItem(blindList);
	}

    private void SetEtcItemUseType(EtcItemUseType type, bool isMaterialInven=false)
    {
		_etcItemUseType = type;

		switch (_itemMenuType)
        {
			case ItemMenuType.ETC:
				// ETC does not select: clicks open the info popup instead.
				_selectMaxCount = 0;
				break;
            case ItemMenuType.ETC_SELL:
                // Sell mode allows up to eight items to be picked at once.
                _selectMaxCount = 8;
                break;
            case ItemMenuType.SELECT_BATTLEPOTION:
                _selectMaxCount = 2;
                break;
			case ItemMenuType.SELECT_ETC:
				_selectMaxCount = 1;
				break;
			case ItemMenuType.SELECT_SOCKET1:
			case ItemMenuType.SELECT_SOCKET2:
			case ItemMenuType.SELECT_SOCKET3:
			case ItemMenuType.SELECT_SOCKET4:
				_selectMaxCount = 1;
				break;
			default:
				_selectMaxCount = 0;
				break;
		}

        _isMateralInventory = isMaterialInven;
    }

    private void SetInventoryItem(List<long> blindList)
	{
		_blindList = blindList;

		List<ItemData> etcItemDataList = new List<ItemData>();
		// Items with a zero count, and items with no etc table entry, are skipped first.
		for (int i = 0; i < GameManager.instance.playerData.itemDataList.Count; ++i)
		{
			ItemData itemData = GameManager.instance.playerData.itemDataList[i];
			if (itemData.itemCount == 0)
			{
				continue;
			}

			EtcItemTable etcItemTable = TableManager.instance.GetTable<ItemTableList>().GetEtcItem(itemData.itemId);
			if (etcItemTable == null)
			{
				continue;
			}

            // The material inventory drops battle potions and every use type from
            // ChangeEquipSetTicket upward in enum order, whatever use type was requested.
            if (_isMateralInventory &&
                (etcItemTable.useType == EtcItemUseType.BattlePotion ||
                etcItemTable.useType >= EtcItemUseType.ChangeEquipSetTicket))
            {
                continue;
            }

            // Outside the material inventory, ALL and EquipTicket pass this check. Any other use
            // type keeps only items of exactly that type, so with Jewel an item of use type
            // BattlePotion is skipped.
            if (!_isMateralInventory &&
                _etcItemUseType != EtcItemUseType.ALL &&
                _etcItemUseType != EtcItemUseType.EquipTicket &&
                _etcItemUseType != etcItemTable.useType)
            {
                continue;
            }

            // EquipTicket keeps only use types from ChangeEquipSetTicket upward, the same range
            // the material inventory excludes.
            if (!_isMateralInventory && _etcItemUseType == EtcItemUseType.EquipTicket &&
                etcItemTable.useType < EtcItemUseType.ChangeEquipSetTicket)
            {
                continue;
            }

            etcItemDataList.Add(itemData);
		}

		SetListView(etcItemDataList);
	}

    public void SaveSelectedBattlePotionItem()
    {
        if (EtcItemUseType.BattlePotion != _etcItemUseType)
        {
            return;
        }

        // Replaces the saved list with the guids of the current selection.
        GameManager.instance.questManager.selectedBattlePotionItemList.Clear();

        foreach(var item in selectItemList)
        {
            ItemData itemData = item.Key;
            GameManager.instance.questManager.selectedBattlePotionItemList.Add(itemData.guid);
        }
    }

    public void SetSelectedBattlePotionItem()
    {
        if (EtcItemUseType.BattlePotion != _etcItemUseType)
        {
            return;
        }

        // Runs only for battle potions and only once the grid exists, so it must be called after
        // Init.
        if (null == _listView)
        {
            return;
        }

        ListItem targetListItem = null;
        // Each saved guid is first matched against the created list item objects and selected
        // through SelectItem, so the limit and the visuals apply. A guid not found there is marked
        // in the data list instead.
        for (int i=0; i< GameManager.instance.questManager.selectedBattlePotionItemList.Count; i++)
        {
            // 인벤토리에 존재하는 아이템은 셀렉트
            bool isExist = false;
            for (int j = 0; j < _listView.GetItems().Count; j++)
            {
                targetListItem = _listView.GetItem(j);
                
                EtcListItem etcItem = targetListItem as EtcListItem;
                if(null == etcItem)
                {
                    continue;
                }

                UIEtcItemIcon etcIcon = etcItem.etcIcon;
                if(null == etcIcon)
                {
                    continue;
                }

                ItemData itemData = etcIcon.GetItemData();
                if (null == itemData)
                {
                    continue;
                }

                if(itemData.guid != GameManager.instance.questManager.selectedBattlePotionItemList[i])
                {
                    continue;
                }

                // SelectItem toggles, so a guid that is already selected is removed rather than
                // added.
                SelectItem(targetListItem);
                isExist = true;
                break;
            }
            if(isExist)
            {
                continue;
            }

            List<ListItemData> listData = _listView.GetItemDatas();
            for(int j = 0; j< listData.Count; j++)
            {
                EtcItemData etcItemData = listData[j] as EtcItemData;

                ItemData itemData = etcItemData.info;
                if (null == itemData)
                {
                    continue;
                }

                if (itemData.guid != GameManager.instance.questManager.selectedBattlePotionItemList[i])
                {
                    continue;
                }

                // This path sets the flag and the dictionary directly and skips the limit check.
                // The cell shows as selected when OnListItemUpdated next draws it.
                etcItemData.isSelected = true;
				this._selectItemList.Add(itemData, 1);
                break;
            }
        }
    }

    private void SelectItem(ListItem listItem)
    {
        EtcListItem etcListItem = listItem as EtcListItem;
        EtcItemData etcInventoryData = etcListItem.GetData() as EtcItemData;
        UIEtcItemIcon itemIcon = etcListItem.etcIcon;
        ItemData itemData = itemIcon.GetItemData();

		// Clicking a selected item deselects it, and the list's update callback redraws the cell.
		if (_selectItemList.ContainsKey(itemData))
		{
			etcInventoryData.isSelected = false;
			_listView.onItemUpdated(listItem);

            _selectItemList.Remove(itemData);
        }
		else
        {
			// The limit is checked only when adding. For example, in ETC_SELL with 8 items
			// selected, a ninth click shows the toast with 8 and changes nothing.
			if (_selectItemList.Count >= _selectMaxCount)
			{
				string message = string.Format(TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_Common_ItemSelectMax"), _selectMaxCount);
				Overlay.instance.ActivateToastMessage(message);
				return;
			}

            etcInventoryData.isSelected = true;
            _listView.onItemUpdated(listItem);

            _selectItemList.Add(itemData, 1);
        }
    }

    private void SelectedSocketItem(ListItem listItem, bool isCurrSlotItem)
    {
        EtcListItem etcListItem = listItem as EtcListItem;
        EtcItemData etcInventoryData = etcListItem.GetData() as EtcItemData;
        UIEtcItemIcon itemIcon = etcListItem.etcIcon;

        ItemData itemData = itemIcon.GetItemData();
        // The texture is cleared before UpdateItemData, and the icon is redrawn with the item's
        // selected count.
        itemIcon.itemTexture.mainTexture = null;
        itemIcon.UpdateItemData(itemData, itemData.itemSelectedCount);
        if (isCurrSlotItem)
        {

            // 중복 체크
            if (_selectItemList.ContainsKey(itemData))
            {
                etcInventoryData.isSelected = false;
                _selectItemList.Remove(itemData);
            }
            else
            {

                etcInventoryData.isSelected = true;
                _selectItemList.Add(itemData, 1);
            }

            // 소켓변경일때는 카운트 표시x
            itemIcon.SetActiveBlind(false);
        }
        else
        {
            // Other items are blinded only when every unit is already selected: a count of 3 with
            // 3 selected blinds the icon, while 3 with 2 selected leaves it usable.
            if (itemData.itemCount == itemData.itemSelectedCount)
            {
                itemIcon.SetActiveBlind(true);
            }
            else
            {
                itemIcon.SetActiveBlind(false);
            }
        }

        // The selection object follows isSelected, which only the current-slot branch changes.
        etcListItem.iconSelectObject.SetActive(etcInventoryData.isSelected);
    }


	public void SocketItemSelectState(List<ItemKeyType> selectList, ItemKeyType currSlotItemGuid)
	{
        // Does nothing until the grid exists.
        if (null == selectList || null == _listView)
        {
            return;
        }

        List<ListItem> listItems = _listView.GetItems();
        for (int i = 0; i < listItems.Count; i++)
        {
            // The direct cast relies on every list item being an EtcListItem, as
            // CreateList<EtcListItem> in SetListView makes them.
            ItemData itemData = ((EtcListItem)listItems[i]).etcIcon.GetItemData();            
            if (null != itemData && selectList.Contains(itemData.guid))
            {
                SelectedSocketItem(listItems[i], false);
            }

            // An item can match both checks. The current-slot call runs second, so its hidden
            // blind and toggled selection win.
            if (null != itemData && currSlotItemGuid == itemData.guid)
            {
                SelectedSocketItem(listItems[i], true);
            }
        }
	}

	private void SetListView(List<ItemData> itemDataList)
	{
		// A grid that is already built is torn down, and the scrollbar is reset to the top with a
		// full-size bar, so each call builds a fresh list.
		if (null != _listView)
		{
			_listView.RemoveAllChild();
			Destroy(_listView);
			_listView = null;

            _scrollbar.value = 0f;
            _scrollbar.barSize = 1f;
		}

        // The empty message is found by the name of the scroll view's parent. It is hidden first
        // and shown again only when nothing passed the filter.
        StaticFunction.SetEmptyMessageObjectActive(_emptyMessageObjectDic, _listViewGameObject.transform.parent.name, false);

        if (0 >= itemDataList.Count)
		{
			StaticFunction.SetEmptyMessageObjectActive(_emptyMessageObjectDic, _listViewGameObject.transform.parent.name, true);
			return;
		}

        if (null != _listView)
        {
            List<ListItemData> datas = _listView.GetItemDatas();
            datas.Clear();

            if (_etcItemUseType == EtcItemUseType.ALL)
            {
                int itemCount = itemDataList.Count <= GameManager.instance.playerData.GetMaxEtcInventoryCnt() ? GameManager.instance.playerData.GetMaxEtcInventoryCnt() : itemDataList.Count;
                datas.Capacity = itemCount;

                for (int i = 0; i < itemDataList.Count; i++)
                {
                    EtcItemData itemData = new EtcItemData(i, itemDataList[i]);
                    datas.Add(itemData);
                }

                int emptyCellCount = GameManager.instance.playerData.GetMaxEtcInventoryCnt() - itemDataList.Count;
                for (int i = 0; i < emptyCellCount; ++i)
                {
                    EtcItemData itemData = new EtcItemData(i, null);
                    datas.Add(itemData);
                }
            }
            else
            {
                datas.Capacity = itemDataList.Count;
                for (int i = 0; i < itemDataList.Count; i++)
                {
                    EtcItemData itemData = new EtcItemData(i, itemDataList[i]);
                    datas.Add(itemData);
                }
            }

            _listView.RefreshDatas(datas);
            return;
        }

        // Cell drawing, moving, pressing and clicking are handled by these callbacks, which the
        // grid invokes.
        _listView = _listViewGameObject.AddComponent<GridListView>();
        _listView.onItemAdded = OnListItemAdded;
        _listView.onItemUpdated = OnListItemUpdated;
        _listView.onMoveStart = OnListMoveStart;
        _listView.onItemPressed = OnListItemPressed;
        _listView.onItemClicked = OnListItemClicked;

        ListProperties listProperty = new ListProperties();
        listProperty.isVertical = true;
        listProperty.max_lineCount = 5;

        listProperty.max_gridCount = 5;
        // These heights and positions are repeated in OnOrientationChanged; changing one set
        // without the other makes the layout differ after a rotation.
        if(RotationManager.Instance.isLandscape)
        {
            if (_itemMenuType == ItemMenuType.SELECT_SOCKET1)
            {
                listProperty.listHeight = 485f;
                listProperty.itemTopPosition = 180f;
            }
            else
            {
                listProperty.listHeight = 500f;
                listProperty.itemTopPosition = 193f;
            }
            backGroundSprite.height = 592;
        }
        else
        {
            if (_itemMenuType == ItemMenuType.SELECT_SOCKET1)
            {
                listProperty.itemTopPosition = 80f;
                listProperty.listHeight = 274f;
                backGroundSprite.height = 390;
            }
            else
            {
                listProperty.itemTopPosition = 183f;
                listProperty.listHeight = 467f;
                backGroundSprite.height = 559;
            }
        }

        listProperty.listWidth = 630f;
        listProperty.itemWidth = 123f;
        listProperty.itemHeight = 123f;
        listProperty.itemPosZ = 0f;
        // Puts the first column's center half a cell in from the left edge: -(630 × 0.5) + 123 ×
        // 0.5 = -253.5.
        listProperty.offset_gridPosition = -(listProperty.listWidth * 0.5f) + (listProperty.itemWidth * 0.5f);

        GameObject prefab = jRes.LoadData<UnityEngine.GameObject>("UI/M4_UI/ItemUI/EtcIcon");
        List<ListItemData> dataList;

        // ALL mode pads the grid with empty cells up to the inventory capacity. For example, 7
        // items with a capacity of 40 give 7 filled and 33 empty cells. With more items than
        // capacity the pad count is negative and no padding is added.
        if (_etcItemUseType == EtcItemUseType.ALL)
        {
            int itemCount = itemDataList.Count <= GameManager.instance.playerData.GetMaxEtcInventoryCnt() ? GameManager.instance.playerData.GetMaxEtcInventoryCnt() : itemDataList.Count;
            dataList = new List<ListItemData>(itemCount);

            for (int i = 0; i < itemDataList.Count; i++)
            {
                EtcItemData itemData = new EtcItemData(i, itemDataList[i]);
                dataList.Add(itemData);
            }

            int emptyCellCount = GameManager.instance.playerData.GetMaxEtcInventoryCnt() - itemDataList.Count;
            for(int i = 0; i < emptyCellCount; ++i)
            {
                EtcItemData itemData = new EtcItemData(i, null);
                dataList.Add(itemData);
            }
        }
        else
        {
            dataList = new List<ListItemData>(itemDataList.Count);

            for (int i = 0; i < itemDataList.Count; i++)
            {
                EtcItemData itemData = new EtcItemData(i, itemDataList[i]);
                dataList.Add(itemData);
            }
        }

        // Sorting needs isNewItem, which the EtcItemData constructor sets; empty cells sort last.
        dataList.Sort(SortEtcItem);

        // Indexes given at construction come from before the sort, and all padding cells restart
        // from 0, so every cell is renumbered to match the sorted order.
        for (int i = 0; i < dataList.Count; i++)
        {
            dataList[i].index = i;
        }

		_listView.CreateList<EtcListItem>(prefab, listProperty, dataList, _scrollbar);
	}

    private void OnListItemAdded(ListItem listItem)
    {
        // At 0.8 scale the 153-unit collider covers about 122.4 units, close to the 123-unit cell.
        listItem.transform.localScale = Vector3.one * 0.8f;
        listItem.GetComponent<BoxCollider>().size = new Vector3(153f, 153f, 1f);

        OnListItemUpdated(listItem);
    }

    private void OnListItemUpdated(ListItem listItem)
    {
        EtcListItem etcListItem = listItem as EtcListItem;
        EtcItemData etcInventoryData = etcListItem.GetData() as EtcItemData;
        UIEtcItemIcon itemIcon = etcListItem.etcIcon;
        ItemData itemData = etcInventoryData.info;

        // Clearing first means the cell keeps no previous texture unless UpdateItemData sets a new
        // one.
        itemIcon.itemTexture.mainTexture = null;

        // Jewel mode passes the selected count to the icon; other modes use UpdateItemData's
        // default.
        if (_etcItemUseType == EtcItemUseType.Jewel)
        {
            itemIcon.UpdateItemData(itemData, itemData.itemSelectedCount);
        }
        else
        {
            itemIcon.UpdateItemData(itemData);
        }

        etcListItem.iconSelectObject.SetActive(etcInventoryData.isSelected);

        // Empty padding cells stop here, once the icon and selection state have been drawn.
        if (null == itemData)
        {
            return;
        }
        
        // ETC_SELL blinds items that cannot be sold, SELECT_SOCKET1 blinds the icon when no
        // unselected units remain, and other menus clear the blind.
        if (_itemMenuType == ItemMenuType.ETC_SELL)
        {
            etcListItem.blindGameObject.SetActive(!itemData.GetItemTable().isSellable);
        }
        else if (_itemMenuType == ItemMenuType.SELECT_SOCKET1)
        {
            itemIcon.SetActiveBlind(itemData.itemCount - itemData.itemSelectedCount == 0);
        }
        else
        {
            etcListItem.blindGameObject.SetActive(false);
        }

        NavigatorManager.Instance.SetVisiableNavigatorObj(NavigatorManager.NAVIGATOR_VIEW_TYPE.MARK, itemIcon.gameObject, itemData.isNewItem);

        // sellCount is set by UpdateListItem from the item's selected count; a positive value is
        // shown on the cell's counter.
        if (0 < etcInventoryData.sellCount)
        {
            etcListItem.iconCountLabel.text = etcInventoryData.sellCount.ToString();
            etcListItem.iconCount.SetActive(true);
        }
        else
        {
            etcListItem.iconCount.SetActive(false);
        }
    }

    private void OnListMoveStart(float moveDistance)
    {
        if (null != ScreenTouchEffect.Instance)
        {
            ScreenTouchEffect.Instance.HideLoaderEffect();
        }
    }

    private void OnListItemPressed(bool isPress, ListItem listItem)
    {
        // Releasing a press hides the touch loader effect.
        if (!isPress)
        {
            if (null != ScreenTouchEffect.Instance)
            {
                ScreenTouchEffect.Instance.HideLoaderEffect();
            }
        }
    }

    private void OnListItemLongPressStart(ListItem listItem)
    {
        if (null != ScreenTouchEffect.Instance)
        {
            ScreenTouchEffect.Instance.ShowLoaderEffect(listItem.transform.position, 0.8f);
        }
    }

    private void OnListItemLongPressed(ListItem listItem)
    {
        if (null != ScreenTouchEffect.Instance)
        {
            ScreenTouchEffect.Instance.HideLoaderEffect();
        }

        EtcListItem etcListItem = listItem as EtcListItem;
        etcListItem.etcIcon.OnHoldBtn(listItem.gameObject);
    }

    private void OnListItemClicked(ListItem listItem)
    {
        EtcListItem etcListItem = listItem as EtcListItem;
        GameObject blindGameObject = etcListItem.blindGameObject;
        EtcItemData etcInventoryData = etcListItem.GetData() as EtcItemData;
        ItemData itemData = etcInventoryData.info;

        // Empty padding cells and blinded cells ignore clicks.
        if (null == itemData)
        {
            return;
        }

        if (blindGameObject.activeSelf)
        {
            return;
        }

		// Selection menus toggle the selection and ETC opens the info popup. Every other menu
		// type, ETC_SELL included, goes through the sell path.
		if (_itemMenuType == ItemMenuType.SELECT_SOCKET1 ||
			_itemMenuType == ItemMenuType.SELECT_SOCKET2 ||
			_itemMenuType == ItemMenuType.SELECT_SOCKET3 ||
			_itemMenuType == ItemMenuType.SELECT_SOCKET4 ||
			_itemMenuType == ItemMenuType.SELECT_ETC ||
			_itemMenuType == ItemMenuType.SELECT_BATTLEPOTION)
		{
            SelectItem(listItem);
        }
        else if (_itemMenuType == ItemMenuType.ETC)
        {
            WindowEtcInventory window = WindowManager.instance.GetWindow<WindowEtcInventory>();
            window.ShowItemInfoPopUp(itemData);
        }
        else
        {
			// Unsellable items show a toast instead of the sell popup.
			if (!itemData.GetItemTable().isSellable)
			{
				Overlay.instance.ActivateToastMessageLocalized("GameUI_Popup_Toast_IsSellable_False");
				return;
			}

		    WindowEtcInventory window = WindowManager.instance.PeekWindow<WindowEtcInventory>();
			window.ShowPopupSellItem(itemData);
		}
    }

    /// <summary>
    /// Three-way compare, ascending by default and reversed when isDescending. For example,
    /// SortIndex(0, 1) is -1 and SortIndex(0, 1, true) is 1.
    /// </summary>
    private int SortIndex(int a, int b, bool isDescending = false)
    {
        if (a == b)
        {
            return 0;
        }

        if (isDescending)
        {
            return a >= b ? -1 : 1;
        }

        return a <= b ? -1 : 1;
    }

    private int SortEtcItem(ListItemData itemDataA, ListItemData itemDataB)
    {
        ItemData etcItemDataA = (itemDataA as EtcItemData).info;
        ItemData etcItemDataB = (itemDataB as EtcItemData).info;

        int result = 0;

        // Filled cells map to 0 and empty ones to 1, so empty cells sort after all items; two
        // empty cells compare equal.
        if (null == etcItemDataA || null == etcItemDataB)
        {
            result = SortIndex(etcItemDataA != null ? 0 : 1, etcItemDataB != null ? 0 : 1);
            return result;
        }

        EtcItemTable etcItemTableA = etcItemDataA.GetItemTable();
        EtcItemTable etcItemTableB = etcItemDataB.GetItemTable();

        // New items map to 1 and sort descending, so new items come first.
        result = SortIndex(!etcItemDataA.isNewItem ? 0 : 1, !etcItemDataB.isNewItem ? 0 : 1, true);
        if (0 != result)
        {
            return result;
        }

        if (_itemMenuType == ItemMenuType.ETC_SELL)
        {
            // In sell mode only, sellable items come before unsellable ones.
            result = SortIndex(etcItemTableA.isSellable ? 0 : 1, etcItemTableB.isSellable ? 0 : 1);
            if (0 != result)
            {
                return result;
            }
        }

        // Remaining ties go by category, then elemental type, rarity and item id, each ascending.
        result = SortIndex(etcItemTableA.itemCategory, etcItemTableB.itemCategory);
        if (0 != result)
        {
            return result;
        }

        result = SortIndex((int)etcItemTableA.elementalType, (int)etcItemTableB.elementalType);
        if (0 != result)
        {
            return result;
        }

        result = SortIndex(etcItemTableA.rarity, etcItemTableB.rarity);
        if (0 != result)
        {
            return result;
        }

        result = SortIndex(etcItemTableA.itemId, etcItemTableB.itemId);
        return result;
    }

    public void UpdateListItem(ItemData itemData)
    {
        if (null == _listView || null == itemData)
        {
            return;
        }

        bool isAdd = false;
        List<ListItem> listItems = _listView.GetItems();
        // First looks for a created list item holding the same guid. A match with a nonzero count
        // is updated in place and redrawn without rebuilding the data.
        for (int i = 0; i < listItems.Count; i++)
        {
            EtcListItem etcListItem = listItems[i] as EtcListItem;
            GameObject blindGameObjet = etcListItem.blindGameObject;
            EtcItemData etcInventoryData = etcListItem.GetData() as EtcItemData;

            if (null != etcInventoryData && null != etcInventoryData.info)
            {
                if (etcInventoryData.info.guid != itemData.guid)
                {
                    continue;
                }

                // A zero count skips the in-place update and falls through to the data pass below.
                if (itemData.itemCount == 0)
                {
                    continue;
                }

                etcInventoryData.sellCount = itemData.itemSelectedCount;
                etcInventoryData.info = itemData;
                _listView.onItemUpdated(listItems[i]);
                isAdd = true;
                break;
            }
        }
        if (isAdd)
        {
            return;
        }

        // An item not handled above is updated in the underlying data, or removed there when its
        // count is zero, and then the list is refreshed.
        List<ListItemData> listItemDatas = _listView.GetItemDatas();
        for (int i = 0; i < listItemDatas.Count; i++)
        {
            EtcItemData etcInventoryData = listItemDatas[i] as EtcItemData;

            ItemData info = etcInventoryData.info;
            if (null == info)
            {
                continue;
            }

            if (info.guid != itemData.guid)
            {
                continue;
            }

            // A zero count removes the entry from the data list; a nonzero count updates the
            // selected count and item, then stops.
            if (itemData.itemCount == 0)
            {
                listItemDatas.Remove(listItemDatas[i]);
            }
            else
            {
                etcInventoryData.sellCount = itemData.itemSelectedCount;
                etcInventoryData.info = itemData;
                break;
            }
        }

        _listView.RefreshDatas(listItemDatas);
    }

    public void OnOrientationChanged()
    {
        // The list property is changed in place and Redraw applies it. The background height is
        // set even when no grid exists yet.
        ListProperties listProperty = null;
        if (_listView != null)
        {
            listProperty = _listView.GetListProperty();
        }

        if(RotationManager.Instance.isLandscape)
        {
            if (_itemMenuType == ItemMenuType.SELECT_SOCKET1)
            {
                if (listProperty != null)
                {
                    listProperty.listHeight = 485f;
                    listProperty.itemTopPosition = 180f;
                }
            }
            else
            {
                if (listProperty != null)
                {
                    listProperty.listHeight = 500f;
                    listProperty.itemTopPosition = 193f;
                }
            }
            backGroundSprite.height = 592;
        }
        else
        {
            if (_itemMenuType == ItemMenuType.SELECT_SOCKET1)
            {
                if (listProperty != null)
                {
                    listProperty.itemTopPosition = 80f;
                    listProperty.listHeight = 274f;
                }
                backGroundSprite.height = 390;
            }
            else
            {
                if (listProperty != null)
                {
                    listProperty.itemTopPosition = 183f;
                    listProperty.listHeight = 467f;
                }
                backGroundSprite.height = 559;
            }
        }

        if (_listView != null)
        {
             _listView.Redraw();
        }
    }
}

/// <summary>
/// Data for one grid cell; info is null for the empty padding cells added in ALL mode.
/// </summary>
public class EtcItemData : ListItemData
{
    public ItemData info;
    public bool isSelected;
    /// <summary>
    /// Count shown on the cell, copied from the item's selected count by UpdateListItem.
    /// </summary>
    public int sellCount;

    public EtcItemData(int _index, ItemData _info)
    {
        index = _index;
        info = _info;
        if (_info != null)
        {
            // Writes the navigator's new-item flag onto the passed ItemData itself, before sorting
            // reads it.
            info.isNewItem = NavigatorManager.Instance.CheckNavigator(NavigatorManager.NAVIGATOR_TYPE.ETC_ITEM, _info.itemId);
        }
    }
}

public class EtcListItem : ListItem
{
    public UIEtcItemIcon etcIcon;
    public GameObject blindGameObject;
    public GameObject iconSelectObject;
    public GameObject iconCount;
    public UILabel iconCountLabel;

    public override void OnItemAdd(ListItemData _data, ListView _listView)
    {
        // Child references are looked up before base.OnItemAdd, so they are already set for
        // anything that base call triggers. The cell must contain Blind, IconSelect and
        // IconCount/LabelCount children.
        etcIcon = gameObject.GetComponent<UIEtcItemIcon>();
        blindGameObject = transform.Find("Blind").gameObject;
        iconSelectObject = transform.Find("IconSelect").gameObject;
        iconCount = transform.Find("IconCount").gameObject;
        iconCountLabel = transform.Find("IconCount/LabelCount").GetComponent<UILabel>();
        base.OnItemAdd(_data, _listView);
    }
}
