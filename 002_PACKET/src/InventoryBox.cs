/*
 * Drives the item inventory grid for equipment and avatar items. It filters the player's inventory
 * by menu type, class, slot and element, rebuilds a GridListView of icons, sorts them with layered
 * comparers, and routes clicks to selection, upgrade windows or equip staging. Equip and avatar
 * changes are staged in temporary item sets through info, diff and accessory popups. Server
 * replies (OnRecvEquipSet, and OnRecvAvatarSet followed by OnRecvAvatarShowFlags) then reconcile
 * each item's owner and per-set flags, strip taken items from other characters and store the
 * returned sets. Init clears the staged sets and must run before SetEquipInventoryItem or
 * SetAvatarInventoryItem, which append to them; the remembered property objects let
 * RefreshInventory rebuild with the same settings.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

public class InventoryBox : MonoBehaviour
{
	/// <summary>
	/// Count label in the title bar; Awake finds it under TitleBox/Count unless already assigned,
	/// and Init and both fill methods rewrite it with the account-level count string for the
	/// current menu type.
	/// </summary>
	private UILabel _boxItemCountLabel;

	/// <summary>
	/// Set by Init and read almost everywhere: it picks the class filter when lists are filled,
	/// which comparer keys apply, how each cell is blinded or marked, and what a click does;
	/// AVATAR_EQUIP and AVATAR_SELL send RefreshInventory down the avatar path, every other value
	/// down the equipment path.
	/// </summary>
	private ItemMenuType _itemMenuType;
	/// <summary>
	/// Guid strings of the items picked in a selling or material menu. SelectItem and
	/// SelectItemAvatar toggle entries, and each list rebuild sets a cell's isSelected from
	/// membership here, so picks survive a re-filter or re-sort.
	/// </summary>
	public List<string> selectItemList
	{
		get
		{
			return _selectItemList;
		}
	}
	private List<string> _selectItemList = new List<string>();
	/// <summary>
	/// Upper bound on selected items: a new pick is refused with a toast once the list holds this
	/// many, so with the default of 0 every pick is refused until a caller sets it.
	/// </summary>
	private int _selectMaxCount;
	public int selectMaxCount
	{
		get
		{ return _selectMaxCount; }
		set
		{ _selectMaxCount = value; }
	}
	/// <summary>
	/// Guid strings supplied by the caller of the fill methods and kept as the same list reference.
	/// Listed cells are blinded, SELECT_LEVELUP sorting moves listed items behind the rest, and a
	/// click on the item in the first entry is refused; every read checks for null first.
	/// </summary>
	private List<string> _blindList;

	/// <summary>
	/// Class of the selected character, taken in SetEquipInventoryItem or in SetAvatarInventoryItem
	/// for AVATAR_EQUIP; it is the class shown on the equipped marker when an item is staged into a
	/// slot.
	/// </summary>
	private CharacterClassType _selectedClassType;
	
	/// <summary>
	/// Kept equal to _iconDisplayType by every setter except SetEquipInventoryItem; OnDisable
	/// copies it back into _iconDisplayType.
	/// </summary>
	private IconDisplayType _prevIconDisplayType;
    private IconDisplayType _iconDisplayType;
	
	/// <summary>
	/// Selected character captured when a list is filled; cell drawing compares item owners against
	/// its guid and reads its selected set index, so it has to be set before the list view draws
	/// cells.
	/// </summary>
	private CharacterData _characterData;


	#region EquipItemSet properties
	/// <summary>
	/// Working copy of the selected character's equipment set, one key per slot at index "parts
	/// value minus one". The equip, clear and after-item flows edit it and repaint cell markers,
	/// while the character's own sets are replaced only by OnRecvEquipSet.
	/// </summary>
	public EquipItemSet tempEquipItemSet
	{
		get { return _tempEquipItemSet; }
	}
	private EquipItemSet _tempEquipItemSet = new EquipItemSet();
	/// <summary>
	/// These and the other popup fields are found or added in Awake; ClosePopup, OnDisable and the
	/// button handlers toggle their game objects.
	/// </summary>
	private InventoryDiffItemPopupWindow _diffItemWindow;
	private InventoryEquipInfoPopupWindow _equipInfoWindow;

	/// <summary>
	/// Snapshot of the selected avatar set taken together with the temporary set when the
	/// AVATAR_EQUIP list is first filled; OnRecvAvatarSet compares the server's set with it to find
	/// newly worn slots.
	/// </summary>
	public AvatarItemSet prevAvatarItemSet
	{
		get { return _prevAvatarItemSet; }
	}
	private AvatarItemSet _prevAvatarItemSet = new AvatarItemSet();
	public AvatarItemSet tempAvatarItemSet
	{
		get { return _tempAvatarItemSet; }
	}
	private AvatarItemSet _tempAvatarItemSet = new AvatarItemSet();
	private InventoryDiffAvatarItemPopupWindow _diffAvatarWindow;
	private InventoryAvatarInfoPopupWindow _avatarInfoWindow;

	private InventoryDiffAccessoryItemPopupWindow _diffAccessoryWindow;
	private InventoryAccessoryInfoPopupWindow _accessoryInfoWindow;


	/// <summary>
	/// Empty-list message objects collected in Awake; the equipment SetListView shows or hides the
	/// one keyed by the scroll view parent's name.
	/// </summary>
	private Dictionary<string, GameObject> _emptyMessageObjectDic;

	//isEquipInventory가 true일 경우에만 구조체 정보가 유효하며 inventory의 guid에서만 사용된다.
	struct stOtherCharacterEquipChangeInfo
	{
		/// <summary>
		/// Key of another character that lost an item to the selected character; equipItemSet lists
		/// which of that character's set indices were touched. Entries sit in a List, so the
		/// indexer yields a copy of the struct; AddSetIndex still reaches the stored entry because
		/// equipItemSet refers to a shared List, but changes to GUID made through such a copy would
		/// not reach it.
		/// </summary>
		public CharacterKeyType GUID;
		public List<int> equipItemSet;

		/// <summary>
		/// Must run before AddSetIndex, since a default-constructed struct has a null equipItemSet;
		/// it starts the list with the first set index.
		/// </summary>
		public void NewInfo(CharacterKeyType inGUID, int inSetIndex)
		{
			GUID = inGUID;
			equipItemSet = new List<int>();
			equipItemSet.Add(inSetIndex);
		}

		/// <summary>
		/// Adds a set index only if absent, keeping the list duplicate-free: with [0, 2], adding 2
		/// leaves it unchanged and adding 1 gives [0, 2, 1].
		/// </summary>
		public void AddSetIndex(int inSetIndex)
		{
			bool overlap = false;
			for (int i = 0; i < equipItemSet.Count; i++)
			{
				if (equipItemSet[i] == inSetIndex)
				{
					overlap = true;
					break;
				}
			}
			if (false == overlap)
			{
				equipItemSet.Add(inSetIndex);
			}
		}
	}
	/// <summary>
	/// Filled while OnRecvEquipSet takes items from other characters, one entry per character guid,
	/// and cleared at the end of that method so each reply starts empty.
	/// </summary>
	private List<stOtherCharacterEquipChangeInfo> _otherCharacterEquipChangeInfo = new List<stOtherCharacterEquipChangeInfo>();

	// 인벤토리에서 정렬을 하기 위해서 기억 변수 (외부에서 요청아면 변경하지 않는다)
	public class SetEquipInventoryProperty
	{
		/// <summary>
		/// Filter and sort choices remembered so RefreshInventory can rebuild with the same
		/// settings. The fill methods and SortEquipInventory write the fields, and the
		/// setEquipInventoryProperty getter returns this instance itself, so outside changes to it
		/// alter the next refresh.
		/// </summary>
		public CharacterEquipParts partsType;
		public CharacterClassType classType;
		public EquipSortType sortType;
		public IconDisplayType displayType;
		public ElementalType equipElementalType;
		public bool isDescending;

		/// <summary>
		/// Item the equip screen was opened from; in the EQUIP menu the selected character's own
		/// items other than this one get the blind overlay.
		/// </summary>
		public EquipmentKeyType clickItemGuid = EquipmentKeyType.DefaultValue;
	};
	SetEquipInventoryProperty _setEquipInventoryProperty = new SetEquipInventoryProperty();
	#endregion //EquipItemSet properies

	#region AvatarItemSet properties
	//isAvatarInventory가 true일 경우에만 구조체 정보가 유효하며 inventory의 guid에서만 사용된다.
	struct stOtherCharacterAvatarChangeInfo
	{
		/// <summary>
		/// Same bookkeeping as the equipment variant, for avatar sets; it is filled and cleared by
		/// OnRecvAvatarShowFlags, and NewInfo again has to precede AddSetIndex.
		/// </summary>
		public CharacterKeyType GUID;
		public List<int> avatarItemSet;

		public void NewInfo(CharacterKeyType inGUID, int inSetIndex)
		{
			GUID = inGUID;
			avatarItemSet = new List<int>();
			avatarItemSet.Add(inSetIndex);
		}

		public void AddSetIndex(int inSetIndex)
		{
			bool overlap = false;
			for (int i = 0; i < avatarItemSet.Count; i++)
			{
				if (avatarItemSet[i] == inSetIndex)
				{
					overlap = true;
					break;
				}
			}
			if (false == overlap)
			{
				avatarItemSet.Add(inSetIndex);
			}
		}
	}
	private List<stOtherCharacterAvatarChangeInfo> _otherCharacterAvatarChangeInfo = new List<stOtherCharacterAvatarChangeInfo>();

	// 인벤토리에서 정렬을 하기 위해서 기억 변수 (외부에서 요청아면 변경하지 않는다)
	public class SetAvatarInventoryProperty
	{
		/// <summary>
		/// Avatar counterpart of the remembered filter; it has no element field because avatar
		/// lists are filtered only by class and slot.
		/// </summary>
		public CharacterAvatarParts partsType;
		public CharacterClassType classType;
		public AvatarSortType sortType;
		public IconDisplayType displayType;
		public bool isDescending;
	};
	SetAvatarInventoryProperty _setAvatarInventoryProperty = new SetAvatarInventoryProperty();
	#endregion //AvatarItemSet properies


	// 장비
	private bool _lastShowEquippedItem;
	/// <summary>
	/// Active primary sort key and direction read by SortEquip; they change only when
	/// SortEquipInventory gets a type other than NEVER, so a list built in between is sorted with
	/// the previous choice.
	/// </summary>
	private EquipSortType _equipSortType;
	private bool _isEquipSortDescending;
	/// <summary>
	/// The "Scroll View" child that hosts each GridListView component; its parent's name keys the
	/// empty message.
	/// </summary>
	private GameObject _listViewGameObject;
	/// <summary>
	/// Recreated on every SetListView call and destroyed at the start of the next, so handlers that
	/// reach it between rebuilds see the current cells only.
	/// </summary>
	private GridListView _listView;
	private UIScrollBar _scrollbar;

	// 펫
	private AvatarSortType _avatarSortType;
	private bool _isAvatarSortDescending;
	
	/// <summary>
	/// Resolves the label, scroll view, scrollbar and six popups by fixed child paths; a popup
	/// component already on its child is reused, otherwise one is added. A missing child makes Find
	/// return null and the chained GetComponent call throw, so the prefab layout is a precondition.
	/// </summary>
	void Awake()
    {
		if ( _boxItemCountLabel == null )
			_boxItemCountLabel = transform.Find("TitleBox/Count").GetComponent<UILabel>();

		// List View
		_listViewGameObject = transform.Find( "Scroll View" ).gameObject;
		_emptyMessageObjectDic = StaticFunction.GetEmptyMessageObjectForListView( gameObject );

		_scrollbar = transform.Find("ScrollBar").GetComponent<UIScrollBar>();
		
		// Popup DiffItemWindow
		if (_diffItemWindow == null)
		{
			_diffItemWindow = transform.Find("PopEquipInfo").GetComponent<InventoryDiffItemPopupWindow>();
			if (_diffItemWindow == null)
			{
				_diffItemWindow = transform.Find("PopEquipInfo").gameObject.AddComponent<InventoryDiffItemPopupWindow>();
			}
		}

		// Popup EquipItemDiffWindow
		if( _equipInfoWindow == null )
		{
			_equipInfoWindow = transform.Find("PopEquipChangeInfo").GetComponent<InventoryEquipInfoPopupWindow>();
			if (_equipInfoWindow == null)
			{
				_equipInfoWindow = transform.Find("PopEquipChangeInfo").gameObject.AddComponent<InventoryEquipInfoPopupWindow>();
			}
		}

		// Popup DiffAvatarItemWindow
		if (_diffAvatarWindow == null)
		{
			_diffAvatarWindow = transform.Find("PopAvatarInfo").GetComponent<InventoryDiffAvatarItemPopupWindow>();
			if (_diffAvatarWindow == null)
			{
				_diffAvatarWindow = transform.Find("PopAvatarInfo").gameObject.AddComponent<InventoryDiffAvatarItemPopupWindow>();
			}
		}

		// Popup AvatarItemDiffWindow
		if( _avatarInfoWindow == null )
		{
			_avatarInfoWindow = transform.Find("PopAvatarChangeInfo").GetComponent<InventoryAvatarInfoPopupWindow>();
			if( _avatarInfoWindow == null )
			{
				_avatarInfoWindow = transform.Find("PopAvatarChangeInfo").gameObject.AddComponent<InventoryAvatarInfoPopupWindow>();
			}
		}

		// Popup AccessoryItemDiffWindow
		if( _diffAccessoryWindow == null )
		{
			_diffAccessoryWindow = transform.Find("PopAccessoryInfo").GetComponent< InventoryDiffAccessoryItemPopupWindow >();
			if( _diffAccessoryWindow == null ) 
			{
				_diffAccessoryWindow = transform.Find("PopAccessoryInfo").gameObject.AddComponent< InventoryDiffAccessoryItemPopupWindow >();
			}
		}

		// Popup AccessoryInfoWindow
		if( _accessoryInfoWindow == null )
		{
			_accessoryInfoWindow = transform.Find("PopAccessoryChangeInfo").GetComponent<InventoryAccessoryInfoPopupWindow>();
			if( _accessoryInfoWindow == null )
			{
				_accessoryInfoWindow = transform.Find("PopAccessoryChangeInfo").gameObject.AddComponent<InventoryAccessoryInfoPopupWindow>();
			}
		}
    }

	/// <summary>
	/// Starts a new menu session: stores the menu type and clears the selection and the three
	/// staged item sets. SetEquipInventoryItem and SetAvatarInventoryItem append the character's
	/// current set to those lists, so Init has to run first or they would hold two copies. Clearing
	/// _blindList empties the list object the caller passed earlier, since only its reference was
	/// stored.
	/// </summary>
	public void Init(ItemMenuType type)
	{
		_itemMenuType = type;
		_selectItemList.Clear();
		if (_blindList != null)
		{
			_blindList.Clear();
		}
		_tempEquipItemSet.partsList.Clear();
		_tempAvatarItemSet.partsList.Clear();
		_prevAvatarItemSet.partsList.Clear();
		_boxItemCountLabel.applyGradient = false;
		_boxItemCountLabel.SetText(TableManager.instance.GetTable<AccountLvTable>().GetCountString(type));
	}

    void OnEnable()
    {
    }

    /// <summary>
    /// Copies the remembered display type back and hides the equipment diff popup; the other popups
    /// keep their state until ClosePopup or their own close handlers.
    /// </summary>
    void OnDisable()
    {
        _iconDisplayType = _prevIconDisplayType;
		if(_diffItemWindow.gameObject.activeSelf)
		{
			_diffItemWindow.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Writes the type into the current and remembered fields and into the property object of the
	/// active family (avatar for the two avatar menus, equipment otherwise), then redraws existing
	/// cells so they repaint without a rebuild.
	/// </summary>
	public void ChangeDisplayType(IconDisplayType type)
	{
		_prevIconDisplayType = _iconDisplayType = type;

		if ( _itemMenuType == ItemMenuType.AVATAR_SELL || _itemMenuType == ItemMenuType.AVATAR_EQUIP ) 
			_setAvatarInventoryProperty.displayType = type;
		else
			_setEquipInventoryProperty.displayType = type;

		if ( null != _listView ) _listView.Redraw();
	}
		
    /// <summary>
    /// Filters the player's equipment inventory and rebuilds the list from the result; an item is
    /// kept only if it passes the class rule for the menu type, the slot rule and the element rule.
    /// The filter values are stored afterwards so RefreshInventory can replay them.
    /// </summary>
    public void SetInventoryItem(List<string> blindList, CharacterEquipParts partsType, CharacterClassType classType, IconDisplayType displayType, ElementalType elementalType, bool showEquippedItem)
    {
		GLog.Debug.Log("[[[SetInventoryItem]]]" + _itemMenuType + "   " + showEquippedItem);

		_blindList = blindList;
		_prevIconDisplayType = _iconDisplayType = displayType;

		_characterData = GameManager.instance.playerData.GetSelectedCharacterData(); 

		// Items carry the slot type Accessory, so a request for the second accessory slot filters
		// on Accessory; the stored partsType keeps Accessory2, so staging still targets the second
		// slot.
		CharacterEquipParts targetParts = partsType;
		if ( targetParts == CharacterEquipParts.Accessory2 )
			targetParts = CharacterEquipParts.Accessory;

		List<EquipData> equipDataList = new List<EquipData>();
		for (int i = 0; i < GameManager.instance.playerData.inventoryEquipItemList.Count; ++i)
		{
			EquipData equipData = GameManager.instance.playerData.inventoryEquipItemList[i];
			switch (_itemMenuType)
			{
			// Equip menu: all-class items pass, others must match the class under
			// CompareCharacterClassType.
			case ItemMenuType.EQUIP:
			{
				if (equipData.equipBaseTable.equipClass != CharacterClassType.ALL_CLASS && !StaticFunction.CompareCharacterClassType(equipData.equipBaseTable.equipClass, classType))
					continue;
			} break;
			// Selling and material selection: classType NONE turns the class filter off and
			// all-class items pass; otherwise the job-type comparison decides.
			case ItemMenuType.EQUIP_SELL:
			case ItemMenuType.SELECT_LEVELUP:
			{
				if (equipData.equipBaseTable.equipClass != CharacterClassType.ALL_CLASS && classType != CharacterClassType.NONE && !StaticFunction.CompareCharacterClassJobType(equipData.equipBaseTable.equipClass, classType))   // modify 231115 : 장비 판매시 제한 수정 ( 전체 직업 착용 제한 해제 )
					continue;
			} break;
			// Other menus: NONE passes everything; otherwise the job-type comparison decides, with
			// no all-class exception.
			default:
			{
				if (classType != CharacterClassType.NONE && !StaticFunction.CompareCharacterClassJobType(equipData.equipBaseTable.equipClass, classType))
					continue;
			} break;
			}

			// None passes every slot; ElementalType.NONE likewise passes every element on the next
			// check.
			if (targetParts != CharacterEquipParts.None && equipData.equipBaseTable.equipSlotType != targetParts )
					continue;
			
			if (elementalType != ElementalType.NONE && equipData.equipBaseTable.elementalType != elementalType )
				continue;

			equipDataList.Add(equipData);
		}

		// false selects the inventory cell callbacks; SetListView sorts with the current sort
		// fields, which SortEquipInventory updates only after this method returns.
		SetListView (equipDataList, false);


		_boxItemCountLabel.applyGradient = false;
		_boxItemCountLabel.SetText(TableManager.instance.GetTable<AccountLvTable>().GetCountString(_itemMenuType));

		// Remembered for SortEquipInventory and SortAvatarInventory, which pass it back in on
		// every re-sort.
		_lastShowEquippedItem = showEquippedItem;
		
		_setEquipInventoryProperty.classType 		= classType;
		_setEquipInventoryProperty.displayType 		= displayType;
		_setEquipInventoryProperty.partsType 		= partsType;
		_setEquipInventoryProperty.equipElementalType 	= elementalType;
	}

    /// <summary>
    /// Opens the list for staging equipment on the selected character. It appends that character's
    /// current set to _tempEquipItemSet, stores class, slot and clicked item in the remembered
    /// filter with no element filter, and rebuilds through RefreshInventory; sort type and
    /// direction keep their earlier values.
    /// </summary>
    public void SetEquipInventoryItem( EquipmentKeyType clickItemGuid, CharacterEquipParts partsType = CharacterEquipParts.None)
    {
		/// 장비 아이콘 강화 포맷
		_iconDisplayType = IconDisplayType.RARITY;
		
		CharacterData characterData = GameManager.instance.playerData.GetSelectedCharacterData();
		EquipItemSet selectedEquipItemSet = characterData.GetSelectEquipItemSet();
        for (int i = 0; i < selectedEquipItemSet.partsList.Count; i++)
        {
            _tempEquipItemSet.partsList.Add(selectedEquipItemSet.partsList[i]);
        }
		
		_selectedClassType = characterData.classType;
		_setEquipInventoryProperty.classType						= _selectedClassType;
		// In the equipment menus RefreshInventory passes this RARITY type into SetInventoryItem,
		// which makes it both the current and the remembered display type.
		_setEquipInventoryProperty.displayType						= _iconDisplayType;
		_setEquipInventoryProperty.partsType						= partsType;
		_setEquipInventoryProperty.equipElementalType				= ElementalType.NONE;
		_setEquipInventoryProperty.clickItemGuid					= clickItemGuid;

		RefreshInventory();
	}

	/// <summary>
	/// Toggles one equipment item in _selectItemList and repaints its cell. In EQUIP_SELL the sell
	/// window's running totals move by the item's gold and minimum crystal price, subtracted on
	/// deselect and added on select, so after each toggle the totals match the selection.
	/// </summary>
	private void SelectItem(ListItem listItem)
	{
		InventoryEquipListItem inventoryListItem = (InventoryEquipListItem)listItem;
		InventoryEquipItemData data = (InventoryEquipItemData)inventoryListItem.GetData();
		UIEquipIcon equipIcon = inventoryListItem.equipIcon;
		EquipData equipData = equipIcon.GetEquipData();
		EquipmentKeyType guid = equipData.guid;
		if (_selectItemList.Contains(guid))
		{
			data.isSelected = false;
			_listView.onItemUpdated(listItem);
			_selectItemList.Remove(guid);

			if( _itemMenuType == ItemMenuType.EQUIP_SELL )
			{
				WindowInventory win = WindowManager.instance.GetWindow<WindowInventory>();
				win.UpdateSellPrice( -equipData.equipBaseTable.sellingPrice, -equipData.equipBaseTable.sellingCrystalPriceMin, 0 );
			}
		}
		else
		{
			// The refusal happens before any change: with a cap of 10 and 10 picks, an eleventh
			// shows the formatted toast and leaves cell, list and price untouched.
			if (_selectItemList.Count >= _selectMaxCount)
			{
				string toastStr = string.Format(TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_Common_ItemSelectMax"), selectMaxCount);
				Overlay.instance.ActivateToastMessage(toastStr);
				return;
			}
			data.isSelected = true;
			OnListItemUpdatedInventory(listItem);
			_selectItemList.Add(guid);

			if( _itemMenuType == ItemMenuType.EQUIP_SELL )
			{
				WindowInventory win = WindowManager.instance.GetWindow<WindowInventory>();
				win.UpdateSellPrice( equipData.equipBaseTable.sellingPrice, equipData.equipBaseTable.sellingCrystalPriceMin, 0 );
			}
		}
	}

	/// <summary>
	/// Decides which popup a click in the EQUIP menu opens for the slot being edited, taken from
	/// the remembered partsType rather than from the item. An empty staged slot opens the info
	/// popup to equip, the staged item itself opens it to clear, and any other item opens a diff
	/// against the staged one; accessories use the accessory popups.
	/// </summary>
	public void EquipItem(ListItem listItem)
	{
		UIEquipIcon equipIcon = ((InventoryEquipListItem)listItem).equipIcon;
		EquipData equipData = equipIcon.GetEquipData();

		// The slot index is the enum value minus one, matching the layout of partsList; a parts
		// value of 5, for example, edits entry 4.
		int setIndex = (int) _setEquipInventoryProperty.partsType - 1;

		EquipmentKeyType setedGuid = _tempEquipItemSet.partsList[setIndex];
		// Not seted
		if (!setedGuid.IsValid())
		{
			if ( equipData.equipBaseTable.equipSlotType == CharacterEquipParts.Accessory )
			{
				_accessoryInfoWindow.SetAccessoryData(equipData, InventoryAccessoryInfoPopupWindow.INFO_TYPE.EQUIP);
				_accessoryInfoWindow.gameObject.SetActive(true);
			}
			else
			{
				_equipInfoWindow.SetEquipData(equipData, InventoryEquipInfoPopupWindow.INFO_TYPE.EQUIP);
				_equipInfoWindow.gameObject.SetActive(true);
			}
		}
		else
		{
			// Set clear
			if (equipData.guid == _tempEquipItemSet.partsList[setIndex])
			{
				if ( equipData.equipBaseTable.equipSlotType == CharacterEquipParts.Accessory )
				{
					_accessoryInfoWindow.SetAccessoryData(equipData, InventoryAccessoryInfoPopupWindow.INFO_TYPE.EQUIP_CLEAR);
					_accessoryInfoWindow.gameObject.SetActive(true);
				}
				else
				{
					_equipInfoWindow.SetEquipData(equipData, InventoryEquipInfoPopupWindow.INFO_TYPE.EQUIP_CLEAR);
					_equipInfoWindow.gameObject.SetActive(true);
				}
			}
			else
			{
				// The staged item is found by scanning the current cells; if it is not among them,
				// no diff popup opens.
				if (_tempEquipItemSet.partsList[setIndex].IsValid() || null != _listView)
				{
					List<ListItem> list = _listView.GetItems();
					for (int i = 0; i < list.Count; i++)
					{
						UIEquipIcon cmpIcon = ((InventoryEquipListItem)list[i]).equipIcon;
						if (cmpIcon.GetEquipData() != null && cmpIcon.GetEquipData().guid == _tempEquipItemSet.partsList[setIndex] )
						{
							if ( cmpIcon.GetEquipData().equipBaseTable.equipSlotType == CharacterEquipParts.Accessory )
							{
								_diffAccessoryWindow.DiffAccessoryItem (cmpIcon.GetEquipData(), equipData );
								_diffAccessoryWindow.gameObject.SetActive( true );
							}
							else
							{
								_diffItemWindow.DiffEquipItem(cmpIcon.GetEquipData(), equipData);
								_diffItemWindow.gameObject.SetActive(true);
							}
							return;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Replays the remembered filter and sort through the matching Sort method, which refilters
	/// from live player data, so it also picks up items added or changed since the last build.
	/// </summary>
	public void RefreshInventory()
	{
		switch (_itemMenuType)
		{
		case ItemMenuType.AVATAR_EQUIP:
		case ItemMenuType.AVATAR_SELL:
			SortAvatarInventory(_setAvatarInventoryProperty.partsType, _setAvatarInventoryProperty.classType, _setAvatarInventoryProperty.sortType, _setAvatarInventoryProperty.displayType, _setAvatarInventoryProperty.isDescending);
			break;
		default:
			SortEquipInventory(_setEquipInventoryProperty.partsType, _setEquipInventoryProperty.classType, _setEquipInventoryProperty.sortType, _setEquipInventoryProperty.displayType, _setEquipInventoryProperty.equipElementalType, _setEquipInventoryProperty.isDescending);
			break;
		}		
	}
	public void OnCloseEquipWindow()
	{
		_equipInfoWindow.gameObject.SetActive(false);
	}

	/// <summary>
	/// Equip button of the info popup: stages the item shown there and closes the popup.
	/// </summary>
	public void OnSetEquipItem()
	{
		SetEquipItem(_equipInfoWindow.equipData);
		_equipInfoWindow.gameObject.SetActive(false);
	}

	public void OnSetEquipAccessoryItem()
	{
		SetEquipItem(_accessoryInfoWindow.accessoryData);
		_accessoryInfoWindow.gameObject.SetActive(false);
	}

	/// <summary>
	/// Marks the chosen item's cell with the character's class icon, stores its guid in the staged
	/// slot and calls OnEquipSet; the scan stops at the first matching cell.
	/// </summary>
	private void SetEquipItem(EquipData equipData)
	{
		int setIndex = (int)_setEquipInventoryProperty.partsType - 1;

		if (!_tempEquipItemSet.partsList[setIndex].IsValid() || null != _listView)
		{
			List<ListItem> list = _listView.GetItems();
			for (int i = 0; i < list.Count; i++)
			{
				UIEquipIcon cmpIcon = ((InventoryEquipListItem)list[i]).equipIcon;
				if (cmpIcon.GetEquipData() != null && cmpIcon.GetEquipData().guid == equipData.guid)
				{
					cmpIcon.SetActiveEquipIcon(true, _selectedClassType);
					break;
				}
			}
		}
		_tempEquipItemSet.partsList[setIndex] = equipData.guid;

		OnEquipSet();
	}

	/// <summary>
	/// Clear buttons of both info popups route to ClearEquipItem with the item they show.
	/// </summary>
	public void OnClearEquipItem()
	{
		ClearEquipItem(_equipInfoWindow.equipData);
		_equipInfoWindow.gameObject.SetActive(false);
	}

	public void OnClearEquipAccessoryItem()
	{
		ClearEquipItem(_accessoryInfoWindow.accessoryData);
		_accessoryInfoWindow.gameObject.SetActive(false);
	}

	/// <summary>
	/// Removes the equipped marker from the item's cell and resets the staged slot to the default
	/// equipment key.
	/// </summary>
	private void ClearEquipItem(EquipData equipData)
	{
		int setIndex =(int) _setEquipInventoryProperty.partsType - 1;

		if (_tempEquipItemSet.partsList[setIndex].IsValid() || null != _listView)
		{
			List<ListItem> list = _listView.GetItems();
			for (int i = 0; i < list.Count; i++)
			{
				UIEquipIcon cmpIcon = ((InventoryEquipListItem)list[i]).equipIcon;
				if (cmpIcon.GetEquipData() != null && cmpIcon.GetEquipData().guid == equipData.guid)
				{
					cmpIcon.SetActiveEquipIcon(false, CharacterClassType.NONE);
					break;
				}
			}
		}
		_tempEquipItemSet.partsList[setIndex] = EquipmentKeyType.DefaultValue;

		OnEquipSet();
	}

	/// <summary>
	/// Closes at most one popup per call, checked in a fixed order, and returns true if it did, so
	/// a back-button caller can consume the press; with the diff and equip info popups both open,
	/// the first call closes the diff and the second the info popup.
	/// </summary>
	public bool ClosePopup()
	{
		if (_diffItemWindow.gameObject.activeSelf)
		{
			_diffItemWindow.gameObject.SetActive(false);
			return true;
		}
		
		if (_accessoryInfoWindow.gameObject.activeSelf)
		{
			_accessoryInfoWindow.gameObject.SetActive(false);
			return true;
		}
		
		if (_diffAccessoryWindow.gameObject.activeSelf)
		{
			_diffAccessoryWindow.gameObject.SetActive(false);
			return true;
		}
		
		if (_equipInfoWindow.gameObject.activeSelf)
		{
			_equipInfoWindow.gameObject.SetActive(false);
			return true;
		}
		
		if (_diffAvatarWindow.gameObject.activeSelf)
		{
			_diffAvatarWindow.gameObject.SetActive(false);
			return true;
		}
		
		if (_avatarInfoWindow.gameObject.activeSelf)
		{
			_avatarInfoWindow.gameObject.SetActive(false);
			return true;
		}
		return false;
	}

	
	public void OnCloseDiffItemWindow()
	{
		_diffItemWindow.gameObject.SetActive( false );
	}

	public void OnCloseAccessoryWindow()
	{
		_accessoryInfoWindow.gameObject.SetActive(false);
	}

	public void OnCloseDiffAccessoryItemWindow()
	{
		_diffAccessoryWindow.gameObject.SetActive(false);
	}

	/// <summary>
	/// Diff popup confirm: the candidate on the after side goes through the ownership check before
	/// staging.
	/// </summary>
	public void OnSetAfterItem()
	{
		SetEquipItemBeforeCheck(_diffItemWindow.AfterItem.equipData);
		_diffItemWindow.gameObject.SetActive(false);
	}

	public void OnSetAfterAccessoryItem()
	{
		SetEquipItemBeforeCheck(_diffAccessoryWindow.afterItem.accessoryData);
		_diffAccessoryWindow.gameObject.SetActive(false);
	}

	// 장착된 다른 캐릭터의 장비인지 체크, 다른 캐릭터의 장비라면 변경 팝업
	private void SetEquipItemBeforeCheck(EquipData equipData)
	{
		CharacterData characterData = GameManager.instance.playerData.GetSelectedCharacterData();
		if (equipData != null && equipData.characterGUID.IsValid() && equipData.characterGUID != characterData.guid)
		{
			PopupManager.instance.ShowTwobuttonPopup(TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_Popup_YesNo_EquipItem"),
				TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_Common_Yes"), () => { SetAfterItem(equipData); },
				TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_Common_No"), null);
		}
		else
		{
			SetAfterItem(equipData);
		}
	}

	/// <summary>
	/// Swaps the staged item: the new item's cell gets the class marker and the cell of the item
	/// currently staged loses it. The scan compares against the slot's old value, which is why the
	/// slot is written only after the loop.
	/// </summary>
	private void SetAfterItem(EquipData equipData)
	{
		int setIndex = (int)_setEquipInventoryProperty.partsType - 1;

		if (_tempEquipItemSet.partsList[setIndex].IsValid() || null != _listView)
		{
			List<ListItem> list = _listView.GetItems();
			for (int i = 0; i < list.Count; i++)
			{
				UIEquipIcon cmpIcon = ((InventoryEquipListItem)list[i]).equipIcon;
				if (cmpIcon.GetEquipData() != null && cmpIcon.GetEquipData().guid == equipData.guid)
				{
					cmpIcon.SetActiveEquipIcon(true, _selectedClassType);
				}
				else if (cmpIcon.GetEquipData() != null && cmpIcon.GetEquipData().guid == _tempEquipItemSet.partsList[setIndex])
				{
					cmpIcon.SetActiveEquipIcon(false, CharacterClassType.NONE);
				}
			}
		}
		_tempEquipItemSet.partsList[setIndex] = equipData.guid;

		OnEquipSet();
	}

	public void OnEquipSet()
	{
		CharacterData characterData = GameManager.instance.playerData.GetSelectedCharacterData();
	}

	/// <summary>
	/// Reconciles local equipment ownership with the server's reply for the selected character,
	/// then stores every returned set. It compares the returned selected set with the character's
	/// current set slot by slot; for a changed slot it releases the old item and claims the new
	/// one, taking it out of any other character's sets. The comparisons need the old sets, so
	/// SetEquipItemSet runs last.
	/// </summary>
	public void OnRecvEquipSet(object req, ApiClient client)
	{
		MetaNetworkManager.Log(client.debugLogString);
		Overlay.instance.DeactivateLoadingIndicatorReq(req);
		PktEquipSet pkt = (PktEquipSet)req;

		PlayerData playerData = GameManager.instance.playerData;
		CharacterData characterData = playerData.GetSelectedCharacterData();
		// 클라에서 예상했던(저장해뒀던) EquipSet 정보
		EquipItemSet selectedEquipItemSet = new EquipItemSet();
		// The reply carries every set of the character; the one at the selected set index is the
		// set the user edited.
		selectedEquipItemSet.partsList = pkt.response.EquipItemData[characterData.selectEquipItemSetIndex];

		// 직전에 유저가 착용중인 EquipItemSet 정보
		EquipItemSet originEquipItemSet = characterData.GetSelectEquipItemSet();
		
		EquipData newEquipData = null;
		EquipData originEquipData = null;
		bool isUsed = false;

		// Bounds the per-set flag arrays reset and scanned below. The loop that follows covers
		// slot indices from the main weapon through the second accessory, since the bound
		// Accessory2 is exclusive while index is value minus one; unchanged slots are skipped.
		int setMaxCount = TableManager.instance.GetTable<GameSetupTable>().MaxCharacterEquipItemSet;
		// 업데이트 된 데이터들로 EquipData 정보를 갱신한다
		for (int i = (int)CharacterEquipParts.MainWeapon-1; i < (int)CharacterEquipParts.Accessory2; i++)
		{
			// 서버에서도 변경된 데이터가 없다면 생략
			if (selectedEquipItemSet.partsList[i] == originEquipItemSet.partsList[i])
				continue;

			// 현재 착용중인 데이터 참조
			originEquipData = playerData.GetEquipData(originEquipItemSet.partsList[i]);
			// Slot emptied by the server: when the old item belongs to the selected character it
			// loses this set's flag, and it gives up its owner only if no returned set still
			// contains it.
			if (!selectedEquipItemSet.partsList[i].IsValid())
			{
				if (originEquipData == null)
					continue;

				CharacterKeyType characterGUID = originEquipData.characterGUID;
				if (characterGUID.IsValid() && originEquipData.characterGUID == characterData.guid)
				{
					originEquipData.isEquipInSet[characterData.selectEquipItemSetIndex] = false;

					isUsed = false;
					for (int j = 0; j < pkt.response.EquipItemData.Count; j++)
					{
						if (pkt.response.EquipItemData[j].Contains(originEquipData.guid))
						{
							isUsed = true;
							break;
						}
					}
					if (false == isUsed)
					{
						originEquipData.characterGUID = CharacterKeyType.DefaultValue;
					}
				}
			}
			else
			{
				// 새로 추가하는 장비의 정보를 갱신
				newEquipData = playerData.GetEquipData(selectedEquipItemSet.partsList[i]);
				GLog.Debug.Log((string)characterData.guid);
				GLog.Debug.Log((string)selectedEquipItemSet.partsList[i] + "   " + (string)newEquipData.characterGUID);
				// 착용중
				if (newEquipData.characterGUID.IsValid())
				{
					// 자신의 것이 아니면 - 다른 캐릭터의 장비 착용했으면 그 캐릭터의 착용 정보를 바꾼다
					if (newEquipData.characterGUID != characterData.guid)
					{
						// Item taken from another character: each of their sets is checked for the
						// same key in the same slot and, for accessories, in the partner slot. If
						// the edited slot is the first accessory and they wore the item in the
						// second, removeIndex is i + 1; the hit is recorded per character and that
						// slot is blanked in their local data.
						CharacterData otherCharacterData = playerData.GetCharacterData(newEquipData.characterGUID);
						if (otherCharacterData != null)
						{
							for (int j = 0; j < otherCharacterData.equipItemSetData.Count; j++)
							{
								int removeIndex = -1;
								if (otherCharacterData.equipItemSetData[j].partsList[i] == selectedEquipItemSet.partsList[i])
								{
									removeIndex = i;
								}
								else if (i == (int)CharacterEquipParts.Accessory - 1 && otherCharacterData.equipItemSetData[j].partsList[i+1] == selectedEquipItemSet.partsList[i]) // 악세사리 1번 슬롯이면 악세사리 2번 슬롯도 확인한다.
								{
									removeIndex = i+1;
								}
								else if (i == (int)CharacterEquipParts.Accessory2 - 1 && otherCharacterData.equipItemSetData[j].partsList[i - 1] == selectedEquipItemSet.partsList[i]) // 악세사리 2번 슬롯이면 악세사리 1번 슬롯도 확인한다.
								{
									removeIndex = i-1;
								}
								if (0 <= removeIndex)
								{
									isUsed = false;
									for (int k = 0; k < _otherCharacterEquipChangeInfo.Count; k++)
									{
										if (_otherCharacterEquipChangeInfo[k].GUID == otherCharacterData.guid)
										{
											isUsed = true;
											_otherCharacterEquipChangeInfo[k].AddSetIndex(j);
											break;
										}
									}
									if (false == isUsed)
									{
										stOtherCharacterEquipChangeInfo otherCharacterEquipItemInfo = new stOtherCharacterEquipChangeInfo();
										otherCharacterEquipItemInfo.NewInfo(otherCharacterData.guid, j);
										_otherCharacterEquipChangeInfo.Add(otherCharacterEquipItemInfo);
									}
									otherCharacterData.equipItemSetData[j].partsList[removeIndex] = EquipmentKeyType.DefaultValue;
								}
							}
						}
						// 장비 정보를 갱신
						newEquipData.characterGUID = characterData.guid;
						// The item now belongs to the selected character, so flags left from the
						// other character's sets are cleared before the selected set is marked.
						for (int j = 0; j < setMaxCount; j++)
						{
							newEquipData.isEquipInSet[j] = false;
						}
					}
					newEquipData.isEquipInSet[characterData.selectEquipItemSetIndex] = true;
				}
				else
				{
					// 장비 정보를 갱신
					newEquipData.characterGUID = characterData.guid;
					// An unowned item is claimed and marked for the selected set only.
					newEquipData.isEquipInSet[characterData.selectEquipItemSetIndex] = true;
				}

				// 원래 착용중인거이 있었을 경우를 체크해서 해제
				if (originEquipData != null)
				{
					// The replaced item loses this set's flag and keeps its owner only while a
					// flag for another set is still set; this uses local flags, while the
					// emptied-slot branch checks the returned set lists.
					originEquipData.isEquipInSet[characterData.selectEquipItemSetIndex] = false;

					isUsed = false;
					for (int j = 0; j < setMaxCount; j++)
					{
						if (originEquipData.isEquipInSet[j])
						{
							isUsed = true;
							break;
						}
					}
					if (false == isUsed)
					{
						originEquipData.characterGUID = CharacterKeyType.DefaultValue;
					}
				}
			}
		}

		GLog.Debug.Log(string.Empty + _otherCharacterEquipChangeInfo.Count);
		for(int j=0; j < _otherCharacterEquipChangeInfo.Count; j++)
		{
			CharacterData otherCharacterData = playerData.GetCharacterData(_otherCharacterEquipChangeInfo[j].GUID);
			if (otherCharacterData == null)
			{
				continue;
			}

			int itemSet = 0;
			for(int k=0; k < _otherCharacterEquipChangeInfo[j].equipItemSet.Count; k++)
			{
				itemSet = _otherCharacterEquipChangeInfo[j].equipItemSet[k];
			}
		}
		// Cleared here so the next reply does not see entries from this one.
		_otherCharacterEquipChangeInfo.Clear();

		// Replaces every local set with the returned lists once the flags above are settled.
		for(int i=0;i<pkt.response.EquipItemData.Count;++i)
		{
			EquipItemSet newEquipItemSet = new EquipItemSet();
			newEquipItemSet.partsList = pkt.response.EquipItemData[i];
			characterData.SetEquipItemSet(i, newEquipItemSet);
		}

		// Refreshes the equipment window with true, then issues a back step through the window
		// manager.
		WindowCharacterEquip window = WindowManager.instance.GetWindow<WindowCharacterEquip>();
		window.ResetUtilWindowOpenState();
		window.RefreshCharacterWindow(true);
		WindowManager.instance.ProcessBackButton();

		//재도전버튼사용
		if(GameTestProperty.bSimulationMode)
		{
			WindowCharacterEquip.IsEquipChanged = true;
		}
    }

	/// <summary>
	/// Reply for a character other than the selected one: only the set at the returned index is
	/// stored, a reply for an unknown character changes nothing, and no ownership flags are
	/// touched.
	/// </summary>
	public void OnRecvOtherCharacterEquipSet(object req, ApiClient client)
	{
		MetaNetworkManager.Log( client.debugLogString );
		Overlay.instance.DeactivateLoadingIndicatorReq(req);
		PktEquipSet pkt = (PktEquipSet)req;
		CharacterData otherCharacterData = GameManager.instance.playerData.GetCharacterData(pkt.response.GUID);
		if( otherCharacterData == null )
		{
			return;
		}

		EquipItemSet equipSetInfo = new EquipItemSet();
		equipSetInfo.partsList = pkt.response.EquipItemData[pkt.response.EquipmentSetIndex];
		otherCharacterData.SetEquipItemSet(pkt.response.EquipmentSetIndex, equipSetInfo);
	}

	public SetEquipInventoryProperty setEquipInventoryProperty
	{
		get { return _setEquipInventoryProperty; }
	}

	/// <summary>
	/// Refilters and rebuilds, records the new filter and sort, then re-sorts. The rebuild inside
	/// SetInventoryItem sorts with the previous key and direction, because the fields SortEquip
	/// reads are updated only here, so a second sort with the new values is needed. NEVER records
	/// the choice but keeps that first order.
	/// </summary>
	public void SortEquipInventory(CharacterEquipParts partsType, CharacterClassType classType, EquipSortType sortType, IconDisplayType displayType, ElementalType elementalType, bool isDescending)
	{
		SetInventoryItem(_blindList, partsType, classType, displayType, elementalType, _lastShowEquippedItem);

		_setEquipInventoryProperty.partsType = partsType;
		_setEquipInventoryProperty.sortType = sortType;
		_setEquipInventoryProperty.isDescending = isDescending;

		if (sortType == EquipSortType.NEVER)
		{
			return;
		}

		_equipSortType = sortType;
		_isEquipSortDescending = isDescending;
		if (null != _listView)
		{
			List<ListItemData> listItemDatas = _listView.GetItemDatas();
			listItemDatas.Sort(SortEquip);
			// Indices are rewritten to match sorted positions before the redraw lays the cells
			// out.
			for (int i = 0; i < listItemDatas.Count; i++)
			{
				listItemDatas[i].index = i;
			}
			_listView.Redraw();
		}
	}

	/// <summary>
	/// Three-way compare for List.Sort, returning 0 on equal values. Ascending gives -1 when a is
	/// smaller; descending flips it, so SortIndex(1, 0, true) is -1 and a flagged item (1) comes
	/// before an unflagged one (0).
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

	/// <summary>
	/// Fixed display order for slots; both accessory slots share 8, and any other value returns 0
	/// and sorts ahead of every listed slot in ascending order.
	/// </summary>
	private int SortEquipSlotTypeValue( CharacterEquipParts parts )
	{
		switch( parts )
		{
		case CharacterEquipParts.MainWeapon: return 1;
		case CharacterEquipParts.SubWeapon: return 2;
		case CharacterEquipParts.Helmet: return 3;
		case CharacterEquipParts.Armor: return 4;
		case CharacterEquipParts.Pants: return 5;
		case CharacterEquipParts.Glove: return 6;
		case CharacterEquipParts.Boots: return 7;
		case CharacterEquipParts.Accessory:
		case CharacterEquipParts.Accessory2: return 8;
		default: return 0;
		}
	}

	/// <summary>
	/// Groups the classes into four blocks of four values, each block ending with its _ALL value,
	/// with ALL_CLASS at 17 after them; unlisted classes return 0 and sort first.
	/// </summary>
	private int SortClassTypeValue( CharacterClassType classtype )
	{
		switch( classtype )
		{
		case CharacterClassType.WARRIOR: return 1;
		case CharacterClassType.BERSERKER: return 2;
		case CharacterClassType.MERCENARY: return 3;
		case CharacterClassType.WARRIOR_ALL: return 4;
		case CharacterClassType.ARCHER: return 5;
		case CharacterClassType.HUNTER: return 6;
		case CharacterClassType.SCOUT: return 7;
		case CharacterClassType.ARCHER_ALL: return 8;
		case CharacterClassType.CLERIC: return 9;
		case CharacterClassType.PRIEST: return 10;
		case CharacterClassType.INQUISITOR: return 11;
		case CharacterClassType.CLERIC_ALL: return 12;
		case CharacterClassType.SORCERESS: return 13;
		case CharacterClassType.ELEMENTALIST: return 14;
		case CharacterClassType.CYPHER: return 15;
		case CharacterClassType.SORCERESS_ALL: return 16;
		case CharacterClassType.ALL_CLASS: return 17;
		default: return 0;
		}
	}

	/// <summary>
	/// Layered comparer: the first key that differs decides. Keys run new items first, then
	/// menu-specific keys (accessories last in upgrade menus, capped items last, equipped state,
	/// upgrade readiness), the user's chosen key, slot, class, element, the remaining stat keys,
	/// and the equipment id. In LEVELUP, two new non-accessories where only one is max level are
	/// ordered by that flag, the capped one last.
	/// </summary>
	private int SortEquip(ListItemData itemDataA, ListItemData itemDataB)
	{
		EquipData dataA = ((InventoryEquipItemData)itemDataA).info;
		EquipData dataB = ((InventoryEquipItemData)itemDataB).info;

		// 새로나온것 부터
		int result = SortIndex(( dataA.isNewItem ? 1 : 0 ), ( dataB.isNewItem ? 1 : 0 ), true);
		if( 0 != result ) return result;

		// 강화류에서는 악세사리를 뒤로
		switch (_itemMenuType)
		{
		case ItemMenuType.LEVELUP:
		case ItemMenuType.GRADEUP:
		case ItemMenuType.RARITYUP:
		case ItemMenuType.SOCKET:
		case ItemMenuType.SELECT_LEVELUP:
		case ItemMenuType.SELECT_RARITYUP:
			{
				// Upgrade and material menus compare an accessory flag ascending, so non-accessory
				// items come first.
				int accessoryA = ( dataA.equipBaseTable.equipSlotType == CharacterEquipParts.Accessory ? 1 : 0 );
				int accessoryB = ( dataB.equipBaseTable.equipSlotType == CharacterEquipParts.Accessory ? 1 : 0 );
				result = SortIndex(accessoryA, accessoryB, false);
			}
			break;
		}
		if( 0 != result ) return result;

		// 더 이상 올릴 수 없는 장비는 뒤로
		switch (_itemMenuType)
		{
		case ItemMenuType.LEVELUP:
			result = SortIndex(( dataA.IsMaxLevel() ? 1 : 0 ), ( dataB.IsMaxLevel() ? 1 : 0 ), false);
			break;
		case ItemMenuType.RARITYUP:
			result = SortIndex(( dataA.IsMaxRarity() ? 1 : 0 ), ( dataB.IsMaxRarity() ? 1 : 0 ), false);
			break;
		case ItemMenuType.GRADEUP:
			// A GetMaxGrade of 0 counts as not capped, so such items are not pushed back by this
			// key.
			result = SortIndex(( dataA.GetMaxGrade() != 0 && dataA.IsMaxGrade() ? 1 : 0 ), ( dataB.GetMaxGrade() != 0 && dataB.IsMaxGrade() ? 1 : 0 ), false);
			break;
		}
		if( 0 != result ) return result;

		// 캐릭터 장착 상태
		switch (_itemMenuType)
		{
		case ItemMenuType.LEVELUP:
		case ItemMenuType.GRADEUP:
		case ItemMenuType.RARITYUP:
		case ItemMenuType.SOCKET:
		case ItemMenuType.EQUIP:
			{
				// Upgrade menus and EQUIP place equipped items first; EQUIP_SELL below places them
				// last.
				int equippedA = ( dataA.characterGUID.IsValid() ? 1 : 0 );
				int equippedB = ( dataB.characterGUID.IsValid() ? 1 : 0 );
				result = SortIndex(equippedA, equippedB, true);
			}
			break;
		case ItemMenuType.EQUIP_SELL:
			{
				int equippedA = ( dataA.characterGUID.IsValid() ? 1 : 0 );
				int equippedB = ( dataB.characterGUID.IsValid() ? 1 : 0 );
				result = SortIndex(equippedA, equippedB, false);
			}
			break;
		case ItemMenuType.SELECT_LEVELUP:
			{
				int equippedA = ( dataA.characterGUID.IsValid() ? 1 : 0 );
				int equippedB = ( dataB.characterGUID.IsValid() ? 1 : 0 );
				// 둘다 장착중이 아니면 차단목록을 뒤로
				if (0 == equippedA && 0 == equippedB && _blindList != null)
				{
					// Only when neither item is equipped does blind-list membership become the
					// key, moving listed items after the rest.
					equippedA = ( _blindList.Contains((string)dataA.guid) ? 1 : 0 );
					equippedB = ( _blindList.Contains((string)dataB.guid) ? 1 : 0 );
				}
				result = SortIndex(equippedA, equippedB, false);
			}
			break;
		}
		if( 0 != result ) return result;

		// 올릴 수 있는 장비를 앞으로
		switch (_itemMenuType)
		{
		case ItemMenuType.RARITYUP:
			result = SortIndex(( dataA.IsMaxLevel() && !dataA.IsMaxRarity() ? 1 : 0 ), ( dataB.IsMaxLevel() && !dataB.IsMaxRarity() ? 1 : 0 ), false);
			break;
		case ItemMenuType.GRADEUP:
			// Items that can still grade up come first; in SOCKET, items with more gem options
			// come first.
			result = SortIndex(( dataA.GetMaxGrade() != 0 && !dataA.IsMaxGrade() ? 1 : 0 ), ( dataB.GetMaxGrade() != 0 && !dataB.IsMaxGrade() ? 1 : 0 ), true);
			break;
		case ItemMenuType.SOCKET:
			result = SortIndex(dataA.gemOptions.Count, dataB.gemOptions.Count, true);
			break;
		}
		if( 0 != result ) return result;

		// The user's primary key in the user's direction; NEVER leaves result at 0 and falls
		// through.
		switch( _equipSortType )
		{
		case EquipSortType.RANK:
			result = SortIndex( dataA.equipBaseTable.equipRank, dataB.equipBaseTable.equipRank, _isEquipSortDescending );
			break;
		case EquipSortType.RARITY:
			result = SortIndex( dataA.rarity, dataB.rarity, _isEquipSortDescending );
			break;
		case EquipSortType.LEVEL:
			result = SortIndex( dataA.level, dataB.level, _isEquipSortDescending );
			break;
		case EquipSortType.GRADE:
			result = SortIndex( dataA.grade, dataB.grade, _isEquipSortDescending );
			break;
		}
		if( 0 != result ) return result;

		// 장비 종류
		result = SortIndex( SortEquipSlotTypeValue( dataA.equipBaseTable.equipSlotType ), SortEquipSlotTypeValue( dataB.equipBaseTable.equipSlotType ), false );
		if( 0 != result ) return result;

		// 직업
		result = SortIndex( SortClassTypeValue( dataA.equipBaseTable.equipClass ), SortClassTypeValue( dataB.equipBaseTable.equipClass ), false );
		if( 0 != result ) return result;

		// 속성
		result = SortIndex( (int)dataA.equipBaseTable.elementalType, (int)dataB.equipBaseTable.elementalType, false );
		if( 0 != result ) return result;

		// The three stat keys not used as the primary key follow in a fixed order, in the user's
		// direction.
		switch( _equipSortType )
		{
		case EquipSortType.RANK:
			result = SortIndex( dataA.rarity, dataB.rarity, _isEquipSortDescending );
			if( 0 != result ) return result;
			result = SortIndex( dataA.level, dataB.level, _isEquipSortDescending );
			if( 0 != result ) return result;
			result = SortIndex( dataA.grade, dataB.grade, _isEquipSortDescending );
			break;
		case EquipSortType.RARITY:
			result = SortIndex( dataA.equipBaseTable.equipRank, dataB.equipBaseTable.equipRank, _isEquipSortDescending );
			if( 0 != result ) return result;
			result = SortIndex( dataA.level, dataB.level, _isEquipSortDescending );
			if( 0 != result ) return result;
			result = SortIndex( dataA.grade, dataB.grade, _isEquipSortDescending );
			break;
		case EquipSortType.LEVEL:
			result = SortIndex( dataA.equipBaseTable.equipRank, dataB.equipBaseTable.equipRank, _isEquipSortDescending );
			if( 0 != result ) return result;
			result = SortIndex( dataA.rarity, dataB.rarity, _isEquipSortDescending );
			if( 0 != result ) return result;
			result = SortIndex( dataA.grade, dataB.grade, _isEquipSortDescending );
			break;
		case EquipSortType.GRADE:
			result = SortIndex( dataA.equipBaseTable.equipRank, dataB.equipBaseTable.equipRank, _isEquipSortDescending );
			if( 0 != result ) return result;
			result = SortIndex( dataA.rarity, dataB.rarity, _isEquipSortDescending );
			if( 0 != result ) return result;
			result = SortIndex( dataA.level, dataB.level, _isEquipSortDescending );
			break;
		}

		// Ascending equipment id ends the chain, so only items with the same id compare equal.
		return SortIndex( dataA._equipmentId, dataB._equipmentId, false );
	}


	#region Avatar

	public void OnAvatarSet()
	{
		CharacterData characterData = GameManager.instance.playerData.GetSelectedCharacterData();
	}

	/// <summary>
	/// First reply of the avatar save: slots where the returned selected set holds a valid key
	/// different from prevAvatarItemSet get show flag 1, and the flags are sent for the selected
	/// set. Ownership updates and storing happen in OnRecvAvatarShowFlags when that reply arrives;
	/// if prevAvatarItemSet is empty, the loop sets no flags.
	/// </summary>
	public void OnRecvAvatarSet(object req, ApiClient client)
	{
		MetaNetworkManager.Log(client.debugLogString);
		Overlay.instance.DeactivateLoadingIndicatorReq(req);
		PktAvatarSet pkt = (PktAvatarSet)req;

		PlayerData playerData = GameManager.instance.playerData;
		CharacterData characterData = playerData.GetSelectedCharacterData();
		// 클라에서 저장해뒀던 정보
		CharacterData prevCharacterData = GameManager.instance.playerData.GetSelectedCharacterData();
		// Show flags of the selected set, read from the selected character; they are edited below
		// and sent as the new flags.
		AvatarShowFlagSet prevAvatarShowFlag = prevCharacterData.avatarShowFlagSetData[prevCharacterData.selectAvatarItemSetIndex];

		AvatarItemSet selectedAvatarItemSet = new AvatarItemSet();
		selectedAvatarItemSet.partsList = pkt.response.AvatarData[characterData.selectAvatarItemSetIndex];

		// 새로 착용한 아바타는 보이도록 설정
		for (int i = 0; i < prevAvatarItemSet.partsList.Count; i++)
		{
			if (selectedAvatarItemSet.partsList[i].IsValid() && selectedAvatarItemSet.partsList[i] != prevAvatarItemSet.partsList[i])
			{
				prevAvatarShowFlag.flagList[i] = 1;
			}
		}

		MetaNetworkManager.SendAvatarShowFlags(OnRecvAvatarShowFlags, characterData.guid, characterData.selectAvatarItemSetIndex, prevAvatarShowFlag);
	}

	/// <summary>
	/// Applies the avatar reply the way OnRecvEquipSet applies equipment: per changed slot it
	/// releases the old avatar and claims the new one, taking it from other characters' sets, then
	/// stores every returned avatar set and show flag set and notifies the character through
	/// OnChangedAvatar.
	/// </summary>
	public void OnRecvAvatarShowFlags(object req, ApiClient client)
	{
		MetaNetworkManager.Log(client.debugLogString);
		Overlay.instance.DeactivateLoadingIndicatorReq(req);
		PktAvatarShowFlags pkt = (PktAvatarShowFlags)req;
		
		PlayerData playerData = GameManager.instance.playerData;
		CharacterData characterData = playerData.GetSelectedCharacterData();

		AvatarItemSet selectedAvatarItemSet = new AvatarItemSet();
		selectedAvatarItemSet.partsList = pkt.response.AvatarData[characterData.selectAvatarItemSetIndex];
		
		// 직전에 유저가 착용중인 AvatarItemSet 정보
		AvatarItemSet originAvatarItemSet = characterData.GetSelectAvatarItemSet();
		
		AvatarData newAvatarData = null;
		AvatarData originAvatarData = null;
		bool isUsed = false;

		// Bounds the per-set avatar flags; the loop below covers slot indices from the deco weapon
		// up to All's value minus two, one per avatar part before All, skipping unchanged slots.
		int setMaxCount = TableManager.instance.GetTable<GameSetupTable>().MaxCharacterAvatarItemSet;
		// 업데이트 된 데이터들로 AvatarData 정보를 갱신한다
		for (int i = (int)CharacterAvatarParts.DecoWeapon-1; i < (int)CharacterAvatarParts.All - 1; i++)
		{
			// 서버에서도 변경된 데이터가 없다면 생략
			if (selectedAvatarItemSet.partsList[i] == originAvatarItemSet.partsList[i])
				continue;

			// 현재 착용중인 데이터 참조
			originAvatarData = playerData.GetAvatarData(originAvatarItemSet.partsList[i]);
			// Emptied slot: clears this set's flag on the selected character's old avatar and
			// gives up its owner only if no returned set still contains it.
			if (!selectedAvatarItemSet.partsList[i].IsValid())
			{
				if (originAvatarData == null)
					continue;

				CharacterKeyType characterGUID = originAvatarData.characterGUID;
				if (characterGUID.IsValid() && originAvatarData.characterGUID == characterData.guid)
				{
					originAvatarData.isAvatarInSet[characterData.selectAvatarItemSetIndex] = false;
					
					isUsed = false;
					for (int j = 0; j < pkt.response.AvatarData.Count; j++)
					{
						if (pkt.response.AvatarData[j].Contains(originAvatarData.guid))
						{
							isUsed = true;
							break;
						}
					}
					if (false == isUsed)
					{
						originAvatarData.characterGUID = CharacterKeyType.DefaultValue;
					}
				}
			}
			else
			{
				// 새로 추가하는 장비의 정보를 갱신
				newAvatarData = playerData.GetAvatarData(selectedAvatarItemSet.partsList[i]);
				// 착용중
				if (newAvatarData.characterGUID.IsValid())
				{
					// 자신의 것이 아니면 - 다른 캐릭터의 아바타 착용했으면 그 캐릭터의 착용 정보와 자유배치 변경 정보를 바꾼다
					if (newAvatarData.characterGUID != characterData.guid)
					{
						// Only the same slot is checked in the other character's sets, with no
						// partner-slot case as in equipment.
						CharacterData otherCharacterData = playerData.GetCharacterData(newAvatarData.characterGUID);
						if (otherCharacterData != null)
						{
							for (int j = 0; j < otherCharacterData.avatarItemSetData.Count; j++)
							{
								if (otherCharacterData.avatarItemSetData[j].partsList[i] == selectedAvatarItemSet.partsList[i])
								{
									isUsed = false;
									for (int k = 0; k < _otherCharacterAvatarChangeInfo.Count; k++)
									{
										if (_otherCharacterAvatarChangeInfo[k].GUID == otherCharacterData.guid)
										{
											isUsed = true;
											_otherCharacterAvatarChangeInfo[k].AddSetIndex(j);
											break;
										}
									}
									if (false == isUsed)
									{
										stOtherCharacterAvatarChangeInfo otherCharacterAvatarItemInfo = new stOtherCharacterAvatarChangeInfo();
										otherCharacterAvatarItemInfo.NewInfo(otherCharacterData.guid, j);
										_otherCharacterAvatarChangeInfo.Add(otherCharacterAvatarItemInfo);
									}
									otherCharacterData.avatarItemSetData[j].partsList[i] = AvatarKeyType.DefaultValue;
								}
							}
						}
						// 장비 정보를 갱신
						newAvatarData.characterGUID = characterData.guid;
						// Flags from the previous owner's sets are cleared before the selected set
						// is marked.
						for (int j = 0; j < setMaxCount; j++)
						{
							newAvatarData.isAvatarInSet[j] = false;
						}
					}
					newAvatarData.isAvatarInSet[characterData.selectAvatarItemSetIndex] = true;
				}
				else
				{
					// 아바타 정보를 갱신
					newAvatarData.characterGUID = characterData.guid;
					newAvatarData.isAvatarInSet[characterData.selectAvatarItemSetIndex] = true;
				}
								
				// 원래 착용중인거이 있었을 경우를 체크해서 해제
				if (originAvatarData != null)
				{
					// The old avatar keeps its owner only while a flag for another set is still
					// set.
					originAvatarData.isAvatarInSet[characterData.selectAvatarItemSetIndex] = false;

					isUsed = false;
					for (int j = 0; j < setMaxCount; j++)
					{
						if (originAvatarData.isAvatarInSet[j])
						{
							isUsed = true;
							break;
						}
					}
					if (false == isUsed)
					{
						originAvatarData.characterGUID = CharacterKeyType.DefaultValue;
					}
				}
			}
		}

		for (int j = 0; j < _otherCharacterAvatarChangeInfo.Count; j++)
		{
			CharacterData otherCharacterData = playerData.GetCharacterData(_otherCharacterAvatarChangeInfo[j].GUID);
			if (otherCharacterData == null)
			{
				continue;
			}

			int itemSet = 0;
			for (int k = 0; k < _otherCharacterAvatarChangeInfo[j].avatarItemSet.Count; k++)
			{
				itemSet = _otherCharacterAvatarChangeInfo[j].avatarItemSet[k];
			}
		}
		// Cleared so the next reply starts empty.
		_otherCharacterAvatarChangeInfo.Clear();

		// Avatar sets and show flag sets are read with the same index from the reply's two lists.
		for (int i = 0; i < pkt.response.AvatarData.Count; ++i)
		{
			int setInfoIndex = i;
			AvatarItemSet newAvatarItemSet = new AvatarItemSet();
			newAvatarItemSet.partsList = pkt.response.AvatarData[setInfoIndex];
			characterData.SetAvatarItemSet(setInfoIndex, newAvatarItemSet);

			AvatarShowFlagSet newShowFlagSet = new AvatarShowFlagSet();
			newShowFlagSet.flagList = pkt.response.ShowFlags[setInfoIndex];
			characterData.SetAvatarShowFlagSet(setInfoIndex, newShowFlagSet);
		}

		characterData.OnChangedAvatar();

		WindowCharacterEquip window = WindowManager.instance.GetWindow<WindowCharacterEquip>();
		window.ResetUtilWindowOpenState();
		// false here, where the equipment reply passes true.
		window.RefreshCharacterWindow(false);
		WindowManager.instance.ProcessBackButton();
		
		//재도전버튼사용
		if(GameTestProperty.bSimulationMode)
		{
			WindowCharacterEquip.IsEquipChanged = true;
		}
	}	

	/// <summary>
	/// For another character, stores the avatar set and the show flag set at the returned index; an
	/// unknown character is ignored.
	/// </summary>
	public void OnRecvOtherCharacterAvatarSet(object req, ApiClient client)
	{
		MetaNetworkManager.Log( client.debugLogString );
		Overlay.instance.DeactivateLoadingIndicatorReq(req);
		PktAvatarSet pkt = (PktAvatarSet)req;
		CharacterData otherCharacterData = GameManager.instance.playerData.GetCharacterData(pkt.response.GUID);
		if( otherCharacterData == null )
		{
			return;
		}

		int setColorData = pkt.response.AvatarSetIndex;

		AvatarItemSet avatarSetInfo = new AvatarItemSet();
		avatarSetInfo.partsList = pkt.response.AvatarData[setColorData];
		otherCharacterData.SetAvatarItemSet(setColorData, avatarSetInfo);

		AvatarShowFlagSet newShowFlagSet = new AvatarShowFlagSet();
		newShowFlagSet.flagList = pkt.response.ShowFlags[setColorData];
		otherCharacterData.SetAvatarShowFlagSet(setColorData, newShowFlagSet);
	}

	

	public SetAvatarInventoryProperty setAvatarInventoryProperty
	{
		get { return _setAvatarInventoryProperty; }
	}

	/// <summary>
	/// Avatar counterpart of SortEquipInventory. changeTempData is false so the staged and snapshot
	/// sets are not appended again on each re-sort; the slot filter is recorded by
	/// SetAvatarInventoryItem, and the first sort inside the rebuild again uses the previous key.
	/// </summary>
	public void SortAvatarInventory(CharacterAvatarParts partsType, CharacterClassType classType, AvatarSortType sortType, IconDisplayType displayType, bool isDescending)
	{
		SetAvatarInventoryItem(_blindList, partsType, classType, displayType, _lastShowEquippedItem, false);

		_setAvatarInventoryProperty.sortType = sortType;
		_setAvatarInventoryProperty.isDescending = isDescending;

		if (sortType == AvatarSortType.NEVER)
		{
			return;
		}

		_avatarSortType = sortType;
		_isAvatarSortDescending = isDescending;
		if (null != _listView)
		{
			List<ListItemData> listItemDatas = _listView.GetItemDatas();
			listItemDatas.Sort(SortAvatar);
			for (int i = 0; i < listItemDatas.Count; i++)
			{
				listItemDatas[i].index = i;
			}
			_listView.Redraw();
		}
	}

	/// <summary>
	/// Avatar slot display order; unknown slots return 0 and sort first.
	/// </summary>
	private int SortAvatarSlotTypeValue( CharacterAvatarParts parts )
	{
		switch( parts )
		{
		case CharacterAvatarParts.DecoWeapon: return 1;
		case CharacterAvatarParts.Hat: return 2;
		case CharacterAvatarParts.Dress: return 3;
		case CharacterAvatarParts.Wing: return 4;
		case CharacterAvatarParts.Tail: return 5;
		default: return 0;
		}
	}

	/// <summary>
	/// New avatars first, then in AVATAR_SELL unequipped before equipped, then rank when chosen,
	/// slot order, class block and avatar id ascending; RANK is the only user-chosen key.
	/// </summary>
	private int SortAvatar(ListItemData itemDataA, ListItemData itemDataB)
	{
		AvatarData dataA = ((InventoryAvatarItemData)itemDataA).info;
		AvatarData dataB = ((InventoryAvatarItemData)itemDataB).info;

		// 새로나온것 부터( 캐릭터 장착 상태 보다 우선 순위 )
		int result = SortIndex(( dataA.isNewItem ? 1 : 0 ), ( dataB.isNewItem ? 1 : 0 ), true);
		if( 0 != result ) return result;

		// 캐릭터에 장비된것은 뒤로
		switch (_itemMenuType)
		{
		case ItemMenuType.AVATAR_SELL:
			{
				int equippedA = ( dataA.characterGUID.IsValid() ? 1 : 0 );   
				int equippedB = ( dataB.characterGUID.IsValid() ? 1 : 0 );  
				result = SortIndex(equippedA, equippedB, false);
			}
			break;
		}
		if( 0 != result ) return result;

		switch( _avatarSortType )
		{
			case AvatarSortType.RANK:
			result = SortIndex( dataA.rank, dataB.rank, _isAvatarSortDescending );
			break;
		}
		if( 0 != result ) return result;


		// 아바타 종류 ( 무기장식 > 모자 > 의상 > 날개 > 꼬리 )
		result = SortIndex( SortAvatarSlotTypeValue( dataA.avatarTable.equipSlotType ), SortAvatarSlotTypeValue( dataB.avatarTable.equipSlotType ), false );
		if( 0 != result ) return result;

		// 직업
		result = SortIndex( SortClassTypeValue( dataA.avatarTable.equipClass ), SortClassTypeValue( dataB.avatarTable.equipClass ), false );		// 직업으로 한번 정렬한다
		if ( 0 != result ) return result;

		return SortIndex( dataA.avatartId, dataB.avatartId, false );		
	}

	/// <summary>
	/// Destroys the previous list component and resets the scrollbar, toggles the empty message,
	/// and when there is data builds a new GridListView: it wires callbacks (equip-style or
	/// inventory-style by the flag), lays out the grid, loads the icon prefab and creates cells
	/// from data sorted with SortEquip.
	/// </summary>
	private void SetListView(List<EquipData> equipDataList, bool isEquipInventory)
	{
		// 기존데이터 파괴
		if (null != _listView)
		{
			// Children are removed before the component is destroyed; Destroy takes effect only
			// after the current frame's update, so the field is cleared at once to keep other
			// methods off it.
			_listView.RemoveAllChild();
			Destroy(_listView);
			_listView = null;
			// Reset so the new list starts at the top with a full-size bar.
			_scrollbar.value = 0f;
			_scrollbar.barSize = 1f;
		}

		// Empty
		StaticFunction.SetEmptyMessageObjectActive( _emptyMessageObjectDic, _listViewGameObject.transform.parent.name, false );

		// 데이터가 없다면
		if (0 >= equipDataList.Count)
		{
			// Empty
			StaticFunction.SetEmptyMessageObjectActive( _emptyMessageObjectDic, _listViewGameObject.transform.parent.name, true );
			// An empty result leaves no list component; handlers that check _listView for null
			// skip their scans.
			return;
		}

		// 기존 리스트에서 데이터를 대응
		if (null != _listView)
		{
			List<ListItemData> itemDatas = _listView.GetItemDatas();
			itemDatas.Clear();
			itemDatas.Capacity = equipDataList.Count;
			for (int i = 0; i < equipDataList.Count; i++)
			{
				InventoryEquipItemData data = new InventoryEquipItemData(i, equipDataList[i]);
				 data.isSelected = _selectItemList.Contains(equipDataList[i].guid);
				itemDatas.Add(data);
			}
			_listView.RefreshDatas(itemDatas);
			return;
		}

		// 새로운 리스트를 생성
		_listView = _listViewGameObject.AddComponent< GridListView >(); 

		// 콜백 연결및 프로퍼티 설정
		if( isEquipInventory )
		{
			_listView.onItemAdded = OnListItemAddedEquip;
			_listView.onItemUpdated = OnListItemUpdatedEquip;
		}
		else
		{
			_listView.onItemAdded = OnListItemAddedInventory;
			_listView.onItemUpdated = OnListItemUpdatedInventory;
		}
		_listView.onMoveStart = OnListMoveStart;
		_listView.onItemPressed = OnListItemPressed;
		_listView.onItemLongPressed = OnListItemLongPressed;
		_listView.onItemClicked = OnListItemClicked;

		// 프로퍼티 초기화
		ListProperties properties = new ListProperties();
		properties.isVertical = true;
		properties.max_lineCount = 5;
		properties.max_gridCount = 6;
		properties.listWidth = 1000f;
		properties.listHeight = 530f;
		properties.itemWidth = 166f;
		properties.itemHeight = 166f;
		properties.itemPosZ = 0f;
		properties.itemTopPosition = properties.itemHeight;
		// With listWidth 1000 and itemWidth 166 this works out to -(1000 × 0.5) + 166 × 0.5 =
		// -417, and the top position above is one item height, 166.
		properties.offset_gridPosition = -(properties.listWidth * 0.5f) + properties.itemWidth * 0.5f;

		// Item 리소스
		GameObject itemObject = jRes.LoadData<GameObject>("UI/M4_UI/ItemUI/EquipIcon");
		if (null != itemObject.GetComponent<UIDragScrollView>())
		{
			// The true argument lets DestroyImmediate remove the component even when the loaded
			// object is an asset, so cells created from it lack the drag-scroll component.
			DestroyImmediate(itemObject.GetComponent<UIDragScrollView>(),true);
		}

		// Item 데이터
		List<ListItemData> datas = new List<ListItemData>(equipDataList.Count);
		for (int i = 0; i < equipDataList.Count; i++)
		{
			InventoryEquipItemData data = new InventoryEquipItemData(i, equipDataList[i]);
			data.isSelected = _selectItemList.Contains(equipDataList[i].guid);
			datas.Add(data);

		}

		// Sorted before CreateList with the current sort fields, and indices rewritten to match
		// the sorted positions.
		datas.Sort(SortEquip);
		for( int i=0;i<datas.Count;i++)
		{
			datas[i].index = i;
		}
		_listView.CreateList<InventoryEquipListItem>(itemObject, properties, datas,_scrollbar);
	}

	private void OnListItemAddedInventory(ListItem listItem)
	{
		// Sizes the cell's collider to the item size, 166 by 166, then draws the cell.
		listItem.GetComponent<BoxCollider>().size = new Vector3(_listView.GetListProperty().itemWidth, _listView.GetListProperty().itemHeight, 1f);
		OnListItemUpdatedInventory(listItem);
	}

	private void OnListItemAddedEquip(ListItem listItem)
	{
		listItem.GetComponent<BoxCollider>().size = new Vector3(_listView.GetListProperty().itemWidth, _listView.GetListProperty().itemHeight, 1f);
		OnListItemUpdatedEquip(listItem);
	}

	/// <summary>
	/// Draws one inventory cell in layers, each later layer overriding the blind state of the
	/// earlier ones: reset, icon and new mark, equipped marker by menu, blind-list membership, menu
	/// rules, selection marker, and finally the no-class rule. An equipped item in EQUIP_SELL is
	/// blinded by the menu rule, but if its class is NONE the last step clears that again.
	/// </summary>
	private void OnListItemUpdatedInventory(ListItem listItem)
	{
		InventoryEquipListItem inventoryListItem = (InventoryEquipListItem)listItem;
		UIEquipIcon equipIcon = inventoryListItem.equipIcon;
		GameObject blindGameObject = inventoryListItem.blindGameObject;
		blindGameObject.gameObject.SetActive(false);
		InventoryEquipItemData data = (InventoryEquipItemData)inventoryListItem.GetData();
		EquipData equipData = data.info;
		// The texture is cleared before UpdateEquipData so a reused cell does not show the
		// previous item's image.
		equipIcon.itemTexture.mainTexture = null;
		equipIcon.UpdateEquipData(equipData, _iconDisplayType);

		NavigatorManager.Instance.SetVisiableNavigatorObj( NavigatorManager.NAVIGATOR_VIEW_TYPE.MARK, equipIcon.gameObject, equipData.isNewItem );

		switch (_itemMenuType)
		{
		case ItemMenuType.EQUIP:
		{
			// 캐릭터가 장착을 하고 있을 때
			equipIcon.SetActiveEquipIcon(false, CharacterClassType.NONE);

			// EQUIP menu: another character's item shows that character's class; the selected
			// character's item is marked only if worn in the selected set, and is blinded unless
			// it is the item the screen was opened from.
			if (equipData.characterGUID != CharacterKeyType.DefaultValue)
			{
				if (equipData.characterGUID != _characterData.guid)
				{
					CharacterData cmpCharacterData = GameManager.instance.playerData.GetCharacterData(equipData.characterGUID);
					if (cmpCharacterData != null)
					{
						equipIcon.SetActiveEquipIcon(true, cmpCharacterData.classType);
					}
				}
				else
				{
					if (equipData.isEquipInSet[_characterData.selectEquipItemSetIndex])
					{
						equipIcon.SetActiveEquipIcon(true, _characterData.classType);
					}
					else
					{
						equipIcon.SetActiveEquipIcon(false, CharacterClassType.NONE);
					}

					if( !( setEquipInventoryProperty.clickItemGuid == equipData.guid ) ) blindGameObject.gameObject.SetActive( true );
				}
			}
		}
		break;
		default:
		{
			if (equipData.characterGUID != CharacterKeyType.DefaultValue)
			{
				// Other menus mark items worn in the selected set without a class icon; owner
				// checks use the captured _characterData.
				if (equipData.isEquipInSet[_characterData.selectEquipItemSetIndex])
				{
					equipIcon.SetActiveEquipIcon(true, CharacterClassType.NONE);
				}
				else
				{
					equipIcon.SetActiveEquipIcon(false, CharacterClassType.NONE);
				}
			}
		}
		break;
		}

		if (_blindList != null)
		{
			// When a blind list is present, list membership replaces the blind state set by the
			// steps above.
			blindGameObject.gameObject.SetActive(_blindList.Contains(equipData.guid));
		}

		switch( _itemMenuType )
		{
		//강화류
		case ItemMenuType.LEVELUP:
			// Upgrade menus blind items that cannot take the action: accessories in each of them,
			// plus max level for LEVELUP, equipped items for SELECT_LEVELUP, max grade for GRADEUP
			// and no gem options for SOCKET.
			if( equipData.IsMaxLevel() || equipData.equipBaseTable.equipSlotType == CharacterEquipParts.Accessory)
				blindGameObject.gameObject.SetActive(true);
			break;
		case ItemMenuType.SELECT_LEVELUP:
			if( equipData.characterGUID != CharacterKeyType.DefaultValue || equipData.equipBaseTable.equipSlotType == CharacterEquipParts.Accessory)
				blindGameObject.gameObject.SetActive(true);
			break;
		case ItemMenuType.GRADEUP:
			if( equipData.IsMaxGrade() || equipData.equipBaseTable.equipSlotType == CharacterEquipParts.Accessory)
				blindGameObject.gameObject.SetActive(true);
			break;
		case ItemMenuType.RARITYUP:
			// Rarity-up is open only at max level and below max rarity, so failing either
			// condition blinds the cell.
			if( equipData.IsMaxRarity() || ! equipData.IsMaxLevel() || equipData.equipBaseTable.equipSlotType == CharacterEquipParts.Accessory)
				blindGameObject.gameObject.SetActive(true);
			break;
		case ItemMenuType.SOCKET:
			if( equipData.gemOptions.Count == 0 || equipData.equipBaseTable.equipSlotType == CharacterEquipParts.Accessory)
				blindGameObject.gameObject.SetActive(true);
			break;
		case ItemMenuType.EQUIP_SELL:
			blindGameObject.gameObject.SetActive(equipData.characterGUID != CharacterKeyType.DefaultValue);
			break;
		}

		switch (_itemMenuType)
		{
		case ItemMenuType.EQUIP_SELL:
		case ItemMenuType.ETC_SELL:
		case ItemMenuType.SELECT_LEVELUP:
		case ItemMenuType.SELECT_RARITYUP:
			// The selection marker follows isSelected only in the menus where SelectItem is
			// reachable.
			inventoryListItem.iconSelectObject.SetActive(data.isSelected);
			break;
		}

		// No-class items end unblinded in EQUIP_SELL and SELECT_LEVELUP and blinded in every other
		// menu, whatever the earlier steps set.
		if (equipData.equipBaseTable.equipClass == CharacterClassType.NONE)
		{
			switch (_itemMenuType)
			{
			case ItemMenuType.EQUIP_SELL:
			case ItemMenuType.SELECT_LEVELUP:
				blindGameObject.gameObject.SetActive(false);
				break;
			default: 
			{
				blindGameObject.gameObject.SetActive(true);	
			}
			break;
			}
		}
	}

	/// <summary>
	/// Simpler drawing for lists built with the equip flag: any owner shows the marker without a
	/// class icon, and the cell is never blinded.
	/// </summary>
	private void OnListItemUpdatedEquip(ListItem listItem)
	{
		UIEquipIcon equipIcon = ((InventoryEquipListItem)listItem).equipIcon;
		GameObject blindGameObject = ((InventoryEquipListItem)listItem).blindGameObject;
		EquipData equipData = ((InventoryEquipItemData)listItem.GetData()).info;

		equipIcon.itemTexture.mainTexture = null;
		equipIcon.UpdateEquipData(equipData, _iconDisplayType);
		if(equipData.characterGUID != CharacterKeyType.DefaultValue)
		{
			equipIcon.SetActiveEquipIcon(true, CharacterClassType.NONE);
		}
		else
		{
			equipIcon.SetActiveEquipIcon(false, CharacterClassType.NONE);
		}
		blindGameObject.gameObject.SetActive(false);
	}

	/// <summary>
	/// Scrolling hides the touch loader effect when the effect singleton exists.
	/// </summary>
	private void OnListMoveStart(float moveDistance)
	{
		// 효과 삭제
		if (null != ScreenTouchEffect.Instance)
		{
			ScreenTouchEffect.Instance.HideLoaderEffect();
		}
	}

	/// <summary>
	/// Releasing a press hides the loader effect; pressing down changes nothing.
	/// </summary>
	private void OnListItemPressed(bool isPress, ListItem listItem)
	{
		// 효과 삭제
		if (!isPress && null != ScreenTouchEffect.Instance)
		{
			ScreenTouchEffect.Instance.HideLoaderEffect();
		}
	}

	/// <summary>
	/// Shows the loader effect at the cell unless a tutorial widget is active.
	/// </summary>
	private void OnListItemLongPressStart(ListItem listItem)
	{
		if (GameManager.instance.IsTutorialWidgetActive(false))
			return;

		// 효과 추가
		if( null != ScreenTouchEffect.Instance )
		{
			ScreenTouchEffect.Instance.ShowLoaderEffect(listItem.transform.position, 0.8f);
		}
	}
	
	/// <summary>
	/// A completed long press is ignored during tutorials; otherwise the effect is hidden and the
	/// icon's hold handler runs with the cell's object.
	/// </summary>
	private void OnListItemLongPressed(ListItem listItem)
	{
		if (GameManager.instance.IsTutorialWidgetActive(false))
			return;

		// 효과 삭제
		if (null != ScreenTouchEffect.Instance)
		{
			ScreenTouchEffect.Instance.HideLoaderEffect();
		}

		(( InventoryEquipListItem )listItem ).equipIcon.OnHoldBtn( listItem.gameObject );
	}

	/// <summary>
	/// Routes a click by menu type. Upgrade menus refuse no-class items and accessories with a
	/// toast, check the item's cap and push the matching window; selling and material menus toggle
	/// selection for unowned items; EQUIP hands unblinded cells to EquipItem. When an upgrade
	/// window opens, hide is set and the inventory window is deactivated at the end; paths that
	/// return early skip that step.
	/// </summary>
	private void OnListItemClicked( ListItem listItem )
	{
		UIEquipIcon equipIcon = ( ( InventoryEquipListItem )listItem ).equipIcon;
		GameObject blindGameObject = ( ( InventoryEquipListItem )listItem ).blindGameObject;

		EquipData equipData = equipIcon.GetEquipData();
		// The first blind-list entry is compared as an equipment key; clicking that item shows a
		// toast and nothing else happens.
		if( null != _blindList && 0 < _blindList.Count && (EquipmentKeyType)_blindList[ 0 ] == equipData.guid )
		{
			Overlay.instance.ActivateToastMessage( TableManager.instance.GetStringData( "GameUI_Popup_Toast_EquipGrade_BaseSelect" ) );
			return;
		}
		
		bool hide = false;
		
		switch( _itemMenuType )
		{
		case ItemMenuType.LEVELUP:
			if( equipData.equipBaseTable.equipClass == CharacterClassType.NONE || equipData.equipBaseTable.equipSlotType == CharacterEquipParts.Accessory )
			{
				// Toast : 이 아이템은 강화/승급/초월이 불가능합니다
				Overlay.instance.ActivateToastMessage( TableManager.instance.GetStringData( "GameUI_Popup_Toast_CannotLevelUp" ) );
			}
			else 
			{
				if( ! equipIcon.GetEquipData().IsMaxLevel() )
				{
					WindowLevelUp win = WindowManager.instance.PushWindow< WindowLevelUp >();
					// preActiveWindow records WindowItemMenu as the window the level-up screen was
					// opened from.
					win.preActiveWindow = typeof( WindowItemMenu );
					win.Init( equipIcon.GetEquipData() );
					hide = true;
				}
				else
				{
					//Toast :강화 가능한 최대 레벨에 도달하였습니다.
					Overlay.instance.ActivateToastMessage( TableManager.instance.GetStringData( "GameUI_Popup_Toast_LevelUp_Max" ) );
				}
			}
			break;
			
		case ItemMenuType.RARITYUP:
			if( equipData.equipBaseTable.equipClass == CharacterClassType.NONE || equipData.equipBaseTable.equipSlotType == CharacterEquipParts.Accessory )
			{
				Overlay.instance.ActivateToastMessage( TableManager.instance.GetStringData( "GameUI_Popup_Toast_CannotRarityUp" ) );
			}
			else 
			{
				if( equipIcon.GetEquipData().IsMaxRarity() )
				{
					//Toast : 승급 가능한 최대 등급에 도달했습니다.
					Overlay.instance.ActivateToastMessage( TableManager.instance.GetStringData( "GameUI_Popup_Toast_Rarity_Max" ) );
				}
				else if( ! equipIcon.GetEquipData().IsMaxLevel() )
				{
					//Toast : 등급을 올리려면 레벨이 부족합니다
					Overlay.instance.ActivateToastMessage( TableManager.instance.GetStringData( "GameUI_Popup_Toast_LevelUp_NotEnoughLevel" ) );
				}
				else
				{
					WindowRarityUp win = WindowManager.instance.PushWindow< WindowRarityUp >();
					win.preActiveWindow = typeof( WindowItemMenu );
					win.Init( equipIcon.GetEquipData() );
					hide = true;
				}
			}
			break;
			
		case ItemMenuType.GRADEUP:
			if( equipData.equipBaseTable.equipClass == CharacterClassType.NONE || equipData.equipBaseTable.equipSlotType == CharacterEquipParts.Accessory )
			{
				Overlay.instance.ActivateToastMessage( TableManager.instance.GetStringData( "GameUI_Popup_Toast_CannotGradeUp" ) );
			}
			else 
			{
				// A max grade of 0 means the item cannot grade up yet; below the cap the grade
				// window opens, at the cap the max toast shows.
				if( equipIcon.GetEquipData().GetMaxGrade() == 0 )
				{
					//Toast : 이등급을 올리려면 강화등급이 부족합니다
					Overlay.instance.ActivateToastMessage( TableManager.instance.GetStringData( "GameUI_Popup_Toast_GradeUP_NotEnoughGrade" ) );
				}
				else if( ! equipIcon.GetEquipData().IsMaxGrade() )
				{
					WindowGradeUp win = WindowManager.instance.PushWindow< WindowGradeUp >();
					win.preActiveWindow = typeof( WindowItemMenu );
					win.Init( equipIcon.GetEquipData() );
					hide = true;
				}
				else
				{
					//Toast : 이등급을 올릴 수 있는 최대 단계 입니다
					Overlay.instance.ActivateToastMessage( TableManager.instance.GetStringData( "GameUI_Popup_Toast_GradeUp_Max" ) );
				}
			}
			break;
			
		case ItemMenuType.SOCKET:
			if( equipData.equipBaseTable.equipClass == CharacterClassType.NONE || equipData.equipBaseTable.equipSlotType == CharacterEquipParts.Accessory )
			{
				Overlay.instance.ActivateToastMessage( TableManager.instance.GetStringData( "GameUI_Popup_Toast_CannotSocket" ) );
			}
			else 
			{
				WindowSocketUp win = WindowManager.instance.PushWindow< WindowSocketUp >();
				win.Init( equipIcon.GetEquipData() );
				win.UpDateMeterCore( false );
				hide = true;
			}
			break;
		case ItemMenuType.EQUIP_SELL:
		{
			CharacterKeyType characterGUID = equipData.characterGUID;
			if (!characterGUID.IsValid())
			{
				SelectItem( listItem );
			}
			else
			{
				Overlay.instance.ActivateToastMessage( TableManager.instance.GetStringData( "GameUI_Popup_Toast_Sell_EquipItemChack" ) );	
			}
			return;
		}
		
		case ItemMenuType.ETC_SELL:
		case ItemMenuType.SELECT_LEVELUP:
		case ItemMenuType.SELECT_RARITYUP:
				// Material menus refuse accessories and fall through to the end with hide false;
				// otherwise unowned items toggle selection and owned ones show a toast.
				if( equipData.equipBaseTable.equipSlotType == CharacterEquipParts.Accessory )
				{
					Overlay.instance.ActivateToastMessage( TableManager.instance.GetStringData( "GameUI_Popup_Toast_CannotUseMaterial" ) );
				}
				else
				{
					CharacterKeyType characterGUID = equipData.characterGUID;
					if (!characterGUID.IsValid())
					{
						SelectItem( listItem );
					}
					else
					{
						Overlay.instance.ActivateToastMessage( TableManager.instance.GetStringData( "GameUI_Popup_Toast_LevelUp_EquipItemChack" ) );
					}
					return;
				}
				break;
			
		case ItemMenuType.EQUIP:
			// A blinded cell ignores the click, so items the cell drawing blinded cannot be
			// staged.
			if (blindGameObject.activeSelf)
				return;

			EquipItem(listItem);
			hide = true;
			return;
		}

		// hide 조건이 적용되는 경우 인벤토리를 숨김
		if( hide )
		{
			WindowInventory win = WindowManager.instance.PeekWindow< WindowInventory >();
			if( win != null )
				win.SetWindowActive( false );
		}
	}
	#endregion //Avatar



	/// <summary>
	/// Filters the player's avatar inventory by the menu's class rule and by slot, rebuilds the
	/// list and remembers the filter. In AVATAR_EQUIP with changeTempData true it first appends the
	/// selected character's current avatar set to both the staged set and the snapshot, so Init
	/// must have cleared them; SortAvatarInventory passes false to avoid appending again.
	/// </summary>
	public void SetAvatarInventoryItem(List<string> blindList, CharacterAvatarParts partsType, CharacterClassType classType, IconDisplayType displayType, bool showEquippedItem, bool changeTempData = true)
	{
		GLog.Debug.Log("[[[SetAvatarInventoryItem]]]" + _itemMenuType + "   " + partsType + "   " + classType + "   " + showEquippedItem );

		if( _itemMenuType == ItemMenuType.AVATAR_EQUIP ) 
		{
			CharacterData characterData = GameManager.instance.playerData.GetSelectedCharacterData();

			if( changeTempData )
			{
				AvatarItemSet selectedAvatarItemSet = characterData.GetSelectAvatarItemSet();
				for (int i = 0; i < selectedAvatarItemSet.partsList.Count; i++)
				{
					_tempAvatarItemSet.partsList.Add(selectedAvatarItemSet.partsList[i]);
					_prevAvatarItemSet.partsList.Add(selectedAvatarItemSet.partsList[i]);
					
				}
			}

			_selectedClassType = characterData.classType;
		}

		_blindList = blindList;
		_prevIconDisplayType = _iconDisplayType = displayType;
		
		_characterData = GameManager.instance.playerData.GetSelectedCharacterData(); 

		List<AvatarData> avatarDataList = new List<AvatarData>();
		for (int i = 0; i < GameManager.instance.playerData.inventoryAvatarItemList.Count; ++i)
	        {
			AvatarData avatarData = GameManager.instance.playerData.inventoryAvatarItemList[i];
			switch (_itemMenuType)
			{
			case ItemMenuType.AVATAR_EQUIP:
				{
					// AVATAR_EQUIP keeps all-class avatars and matching ones; AVATAR_SELL drops
					// the class filter for NONE; other menus filter only when a class is given.
					// All three use CompareCharacterClassType, where equipment selling uses the
					// job-type comparison.
					if (avatarData.avatarTable.equipClass != CharacterClassType.ALL_CLASS && !StaticFunction.CompareCharacterClassType(avatarData.avatarTable.equipClass, classType))
						continue;
				} break;
			case ItemMenuType.AVATAR_SELL:
				{
					if (avatarData.avatarTable.equipClass != CharacterClassType.ALL_CLASS && classType != CharacterClassType.NONE && !StaticFunction.CompareCharacterClassType(avatarData.avatarTable.equipClass, classType))
						continue;
				} break;
			default:
				{
					if (classType != CharacterClassType.NONE && !StaticFunction.CompareCharacterClassType(avatarData.avatarTable.equipClass, classType))
						continue;
				} break;
			}

			if (partsType != CharacterAvatarParts.None && avatarData.avatarTable.equipSlotType != partsType )
				continue;

			avatarDataList.Add(avatarData);
		}
		
		// The List<AvatarData> argument selects the avatar overload of SetListView.
		SetListView(avatarDataList, false);


		_boxItemCountLabel.applyGradient = false;
		_boxItemCountLabel.SetText(TableManager.instance.GetTable<AccountLvTable>().GetCountString(_itemMenuType));

		_lastShowEquippedItem = showEquippedItem;
		
		_setAvatarInventoryProperty.classType		= classType;
		_setAvatarInventoryProperty.displayType	= displayType;
		_setAvatarInventoryProperty.partsType		= partsType;
	}

	/// <summary>
	/// Avatar version of SelectItem; in AVATAR_SELL the sell window receives gold, minimum and
	/// maximum crystal prices, negated on deselect.
	/// </summary>
	private void SelectItemAvatar(ListItem listItem)
	{
		InventoryAvatarListItem inventoryListItem = (InventoryAvatarListItem)listItem;
		InventoryAvatarItemData data = (InventoryAvatarItemData)inventoryListItem.GetData();
		UIAvatarIcon avatarIcon = inventoryListItem.avatarIcon;
		AvatarData avatarData = avatarIcon.GetAvatarData();
		AvatarKeyType guid = avatarData.guid;
		if (_selectItemList.Contains(guid))
		{
			data.isSelected = false;
			OnListItemUpdatedInventoryAvatar(listItem);
			_selectItemList.Remove(guid);

			if( _itemMenuType == ItemMenuType.AVATAR_SELL )
			{
				WindowInventory win = WindowManager.instance.GetWindow<WindowInventory>();
				win.UpdateSellPrice( -avatarData.avatarTable.sellingPrice, -avatarData.avatarTable.sellingCrystalPriceMin, -avatarData.avatarTable.sellingCrystalPriceMax );
			}
		}
		else
		{
			if (_selectItemList.Count >= _selectMaxCount)
			{
				string toastStr = string.Format(TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_Common_ItemSelectMax"), selectMaxCount);
				Overlay.instance.ActivateToastMessage(toastStr);
				return;
			}
			data.isSelected = true;
			OnListItemUpdatedInventoryAvatar(listItem);
			_selectItemList.Add(guid);

			if( _itemMenuType == ItemMenuType.AVATAR_SELL )
			{
				WindowInventory win = WindowManager.instance.GetWindow<WindowInventory>();
				win.UpdateSellPrice( avatarData.avatarTable.sellingPrice, avatarData.avatarTable.sellingCrystalPriceMin, avatarData.avatarTable.sellingCrystalPriceMax );
			}
		}
	}

	/// <summary>
	/// Avatar version of EquipItem, but the slot comes from the clicked avatar's own slot type, so
	/// one list can stage several slots. An empty slot opens the info popup to equip, the staged
	/// avatar opens it to clear, and any other opens a diff against the staged avatar found among
	/// the cells.
	/// </summary>
	public void EquipItemAvatar(ListItem listItem)
	{
		UIAvatarIcon avatarIcon = ((InventoryAvatarListItem)listItem).avatarIcon;
		AvatarData avatarData = avatarIcon.GetAvatarData();

		int setIndex = (int)avatarData.avatarTable.equipSlotType - 1;

		AvatarKeyType setedGuid = _tempAvatarItemSet.partsList[setIndex];
		// Not seted
		if (!setedGuid.IsValid())
		{
			_avatarInfoWindow.SetAvatarData(avatarData, InventoryAvatarInfoPopupWindow.INFO_TYPE.EQUIP);
			_avatarInfoWindow.gameObject.SetActive(true);
		}
		else
		{
			// Set clear
			if (avatarData.guid == _tempAvatarItemSet.partsList[setIndex])
			{
				_avatarInfoWindow.SetAvatarData(avatarData, InventoryAvatarInfoPopupWindow.INFO_TYPE.EQUIP_CLEAR);
				_avatarInfoWindow.gameObject.SetActive(true);
			}
			else
			{
				if (_tempAvatarItemSet.partsList[setIndex].IsValid() || null != _listView)
				{
					List<ListItem> list = _listView.GetItems();
					for (int i = 0; i < list.Count; i++)
					{
						UIAvatarIcon cmpIcon = ((InventoryAvatarListItem)list[i]).avatarIcon;
						if (cmpIcon.GetAvatarData() != null && cmpIcon.GetAvatarData().guid == _tempAvatarItemSet.partsList[setIndex] )
						{
							_diffAvatarWindow.DiffAvatarItem(cmpIcon.GetAvatarData(), avatarData);
							_diffAvatarWindow.gameObject.SetActive(true);
							break;
						}
					}
				}
			}
		}
	}

	public void OnCloseAvatarItemWindow()
	{
		_diffAvatarWindow.gameObject.SetActive( false );
	}

	/// <summary>
	/// Diff confirm for avatars: marks the new cell with the class, unmarks the cell holding the
	/// previously staged avatar, then overwrites the slot and closes the popup; it stages directly
	/// without the two-button prompt.
	/// </summary>
	public void OnSetAfterAvatar()
	{
		AvatarData avatarData = _diffAvatarWindow.afterItem.avatarData;

		int setIndex = (int)avatarData.avatarTable.equipSlotType - 1;

		if (_tempAvatarItemSet.partsList[setIndex].IsValid() || null != _listView)
		{
			List<ListItem> list = _listView.GetItems();
			for (int i = 0; i < list.Count; i++)
			{
				UIAvatarIcon cmpIcon = ((InventoryAvatarListItem)list[i]).avatarIcon;
				if (cmpIcon.GetAvatarData() != null && cmpIcon.GetAvatarData().guid == avatarData.guid)
				{
					cmpIcon.SetActiveEquipIcon(true, _selectedClassType);
				}
				else if (cmpIcon.GetAvatarData() != null && cmpIcon.GetAvatarData().guid == _tempAvatarItemSet.partsList[setIndex])
				{
					cmpIcon.SetActiveEquipIcon(false, CharacterClassType.NONE);
				}
			}
		}
		_tempAvatarItemSet.partsList[setIndex] = avatarData.guid;

		OnAvatarSet();
		_diffAvatarWindow.gameObject.SetActive(false);
	}


	public void OnCloseAvatarWindow()
	{
		_avatarInfoWindow.gameObject.SetActive(false);
	}

	/// <summary>
	/// Equip button of the avatar info popup: an avatar worn by another character asks first and
	/// Yes stages it; otherwise it is staged at once. The popup closes right away in both cases,
	/// before any answer.
	/// </summary>
	public void OnSetEquipAvatar()
	{
		AvatarData avatarData = _avatarInfoWindow.avatarData;

		CharacterData characterData = GameManager.instance.playerData.GetSelectedCharacterData();
		if (avatarData != null && avatarData.characterGUID.IsValid() && avatarData.characterGUID != characterData.guid)
		{
			PopupManager.instance.ShowTwobuttonPopup(TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_Popup_YesNo_EquipItem"),
				TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_Common_Yes"), () => { SetAfterAvatar(avatarData); },
				TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_Common_No"), null);
		}
		else
		{
			SetAfterAvatar(avatarData);
		}


		_avatarInfoWindow.gameObject.SetActive(false);
	}

	/// <summary>
	/// Marks the avatar's cell with the selected class and writes its guid into the slot of its own
	/// slot type.
	/// </summary>
	private void SetAfterAvatar(AvatarData avatarData)
	{
		int setIndex = (int)avatarData.avatarTable.equipSlotType - 1;

		if (!_tempAvatarItemSet.partsList[setIndex].IsValid() || null != _listView)
		{
			List<ListItem> list = _listView.GetItems();
			for (int i = 0; i < list.Count; i++)
			{
				UIAvatarIcon cmpIcon = ((InventoryAvatarListItem)list[i]).avatarIcon;
				if (cmpIcon.GetAvatarData() != null && cmpIcon.GetAvatarData().guid == avatarData.guid)
				{
					cmpIcon.SetActiveEquipIcon(true, _selectedClassType);
					break;
				}
			}
		}
		_tempAvatarItemSet.partsList[setIndex] = avatarData.guid;

		OnAvatarSet();
	}

	/// <summary>
	/// Unmarks the avatar's cell, empties its staged slot with the default avatar key and closes
	/// the info popup.
	/// </summary>
	public void OnClearEquipAvatar()
	{
		AvatarData avatarData = _avatarInfoWindow.avatarData;


		int setIndex =(int) avatarData.avatarTable.equipSlotType - 1;

		if (_tempAvatarItemSet.partsList[setIndex].IsValid() || null != _listView)
		{
			List<ListItem> list = _listView.GetItems();
			for (int i = 0; i < list.Count; i++)
			{
				UIAvatarIcon cmpIcon = ((InventoryAvatarListItem)list[i]).avatarIcon;
				if (cmpIcon.GetAvatarData() != null && cmpIcon.GetAvatarData().guid == avatarData.guid)
				{
					cmpIcon.SetActiveEquipIcon(false, CharacterClassType.NONE);
					break;
				}
			}
		}
		_tempAvatarItemSet.partsList[setIndex] = AvatarKeyType.DefaultValue;

		OnAvatarSet();


		_avatarInfoWindow.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Same build sequence as the equipment overload, with avatar callbacks, the AvatarIcon prefab
	/// and SortAvatar, but without toggling the empty message. The top position is 260 - 166 × 0.5
	/// = 177 instead of 166.
	/// </summary>
	private void SetListView(List<AvatarData> avatarDataList, bool isEquipInventory)
	{
		// 기존데이터 파괴
		if (null != _listView)
		{
			_listView.RemoveAllChild();
			Destroy(_listView);
			_listView = null;
			_scrollbar.value = 0f;
			_scrollbar.barSize = 1f;
		}

		// 데이터가 없다면
		if (0 >= avatarDataList.Count)
		{
			return;
		}

		// 기존 리스트에서 데이터를 대응
		if (null != _listView)
		{
			List<ListItemData> itemDatas = _listView.GetItemDatas();
			itemDatas.Clear();
			itemDatas.Capacity = avatarDataList.Count;
			for (int i = 0; i < avatarDataList.Count; i++)
			{
				InventoryAvatarItemData data = new InventoryAvatarItemData(i, avatarDataList[i]);
				data.isSelected = _selectItemList.Contains(avatarDataList[i].guid);
				itemDatas.Add(data);
			}
			_listView.RefreshDatas(itemDatas);
			return;
		}

		// 새로운 리스트를 생성
		_listView = _listViewGameObject.AddComponent<GridListView>();

		// 콜백 연결및 프로퍼티 설정
		if( isEquipInventory )
		{
			_listView.onItemAdded = OnListItemAddedEquipAvatar;
			_listView.onItemUpdated = OnListItemUpdatedEquipAvatar;
		}
		else
		{
			_listView.onItemAdded = OnListItemAddedInventoryAvatar;
			_listView.onItemUpdated = OnListItemUpdatedInventoryAvatar;
		}
		_listView.onMoveStart = OnListMoveStartAvatar;
		_listView.onItemPressed = OnListItemPressedAvatar;
		_listView.onItemLongPressed = OnListItemLongPressedAvatar;
		_listView.onItemClicked = OnListItemClickedAvatar;

		// 프로퍼티 초기화
		ListProperties properties = new ListProperties();
		properties.isVertical = true;
		properties.max_lineCount = 5;
		properties.max_gridCount = 6;
		properties.listWidth = 1000f;
		properties.listHeight = 530f;
		properties.itemWidth = 166f;
		properties.itemHeight = 166f;
		properties.itemPosZ = 0f;
		properties.itemTopPosition = 260f - properties.itemHeight * 0.5f;
		properties.offset_gridPosition = -(properties.listWidth * 0.5f) + properties.itemWidth * 0.5f;

		// Item 리소스
		GameObject itemObject = jRes.LoadData<GameObject>("UI/M4_UI/ItemUI/AvatarIcon");
		if (null != itemObject.GetComponent<UIDragScrollView>())
		{
			DestroyImmediate(itemObject.GetComponent<UIDragScrollView>(),true);
		}

		// Item 데이터
		List<ListItemData> datas = new List<ListItemData>(avatarDataList.Count);
		for (int i = 0; i < avatarDataList.Count; i++)
		{
			InventoryAvatarItemData data = new InventoryAvatarItemData(i, avatarDataList[i]);
			data.isSelected = _selectItemList.Contains(avatarDataList[i].guid);
			datas.Add(data);
		}

		datas.Sort(SortAvatar);
		for( int i=0;i<datas.Count;i++)
		{
			datas[i].index = i;
		}
		_listView.CreateList<InventoryAvatarListItem>(itemObject, properties, datas,_scrollbar);
	}

	private void OnListItemAddedInventoryAvatar(ListItem listItem)
	{
		listItem.GetComponent<BoxCollider>().size = new Vector3(_listView.GetListProperty().itemWidth, _listView.GetListProperty().itemHeight, 1f);
		OnListItemUpdatedInventoryAvatar(listItem);
	}

	private void OnListItemAddedEquipAvatar(ListItem listItem)
	{
		listItem.GetComponent<BoxCollider>().size = new Vector3(_listView.GetListProperty().itemWidth, _listView.GetListProperty().itemHeight, 1f);
		OnListItemUpdatedEquipAvatar(listItem);
	}

	/// <summary>
	/// Draws one avatar cell. In AVATAR_EQUIP the owner marker is drawn first, then the staged set
	/// overrides it: the staged avatar shows the character's class, and an avatar worn in the
	/// selected set but no longer staged loses its marker, so the grid shows pending changes. In
	/// AVATAR_SELL owned avatars are blinded and the selection marker follows isSelected.
	/// </summary>
	private void OnListItemUpdatedInventoryAvatar(ListItem listItem)
	{
		InventoryAvatarListItem inventoryListItem = (InventoryAvatarListItem)listItem;
		UIAvatarIcon avatarIcon = inventoryListItem.avatarIcon;
		GameObject blindGameObject = inventoryListItem.blindGameObject;
		InventoryAvatarItemData data = (InventoryAvatarItemData)inventoryListItem.GetData();
		AvatarData avatarData = data.info;
		avatarIcon.itemTexture.mainTexture = null;
		avatarIcon.UpdateAvatarData(avatarData);

		NavigatorManager.Instance.SetVisiableNavigatorObj( NavigatorManager.NAVIGATOR_VIEW_TYPE.MARK, avatarIcon.gameObject, avatarData.isNewItem );

		switch (_itemMenuType)
		{
		case ItemMenuType.AVATAR_EQUIP:
		{
			// 캐릭터가 장착을 하고 있을 때
			if (avatarData.characterGUID.IsValid())
			{
				if (avatarData.characterGUID != _characterData.guid)
				{
					CharacterData cmpCharacterData = GameManager.instance.playerData.GetCharacterData(avatarData.characterGUID);
					if (cmpCharacterData != null)
					{
						avatarIcon.SetActiveEquipIcon(true, cmpCharacterData.classType);
					}
				}
				else
				{
					if (avatarData.isAvatarInSet[_characterData.selectAvatarItemSetIndex])
					{
						avatarIcon.SetActiveEquipIcon(true, CharacterClassType.NONE);
					}
					else
					{
						avatarIcon.SetActiveEquipIcon(false, CharacterClassType.NONE);
					}
				}
			}
			
			int setIndex = (int)avatarData.avatarTable.equipSlotType - 1;
			
			// The range check keeps setIndex inside partsList for slot types from DecoWeapon up
			// to, but not including, All.
			if( avatarData.avatarTable.equipSlotType >= CharacterAvatarParts.DecoWeapon && avatarData.avatarTable.equipSlotType < CharacterAvatarParts.All )
			{
				if (_tempAvatarItemSet.partsList[setIndex] == avatarData.guid)
				{
					avatarIcon.SetActiveEquipIcon(true, _characterData.classType);
				}
				else if (avatarData.characterGUID == _characterData.guid && avatarData.isAvatarInSet[_characterData.selectAvatarItemSetIndex] )
				{
					if (!_tempAvatarItemSet.partsList[setIndex].IsValid() || _tempAvatarItemSet.partsList[setIndex] != avatarData.guid)
					{
						avatarIcon.SetActiveEquipIcon(false, CharacterClassType.NONE);
					}
				}
			}
		}
		break;
			
		case ItemMenuType.AVATAR_SELL:
		{
			inventoryListItem.iconSelectObject.SetActive(data.isSelected);
			if (avatarData.characterGUID.IsValid())
			{
				blindGameObject.gameObject.SetActive(true);
				if (avatarData.isAvatarInSet[_characterData.selectAvatarItemSetIndex])
				{
					avatarIcon.SetActiveEquipIcon(true, CharacterClassType.NONE);
				}
				else
				{
					avatarIcon.SetActiveEquipIcon(false, CharacterClassType.NONE);
				}
			}
			else
			{
				blindGameObject.gameObject.SetActive(false);
			}
		}
		break;
		}
	}

	/// <summary>
	/// Simpler drawing for equip-flag avatar lists: any owner shows the marker, and the cell is
	/// never blinded.
	/// </summary>
	private void OnListItemUpdatedEquipAvatar(ListItem listItem)
	{
		UIAvatarIcon avatarIcon = ((InventoryAvatarListItem)listItem).avatarIcon;
		GameObject blindGameObject = ((InventoryAvatarListItem)listItem).blindGameObject;
		AvatarData avatarData = ((InventoryAvatarItemData)listItem.GetData()).info;

		avatarIcon.itemTexture.mainTexture = null;
		avatarIcon.UpdateAvatarData(avatarData);
		
		if(avatarData.characterGUID.IsValid())
		{
			avatarIcon.SetActiveEquipIcon(true, CharacterClassType.NONE);
		}
		else
		{
			avatarIcon.SetActiveEquipIcon(false, CharacterClassType.NONE);
		}
		blindGameObject.gameObject.SetActive(false);
	}

	private void OnListMoveStartAvatar(float moveDistance)
	{
		// 효과 삭제
		if (null != ScreenTouchEffect.Instance)
		{
			ScreenTouchEffect.Instance.HideLoaderEffect();
		}
	}

	private void OnListItemPressedAvatar(bool isPress, ListItem listItem)
	{
		// 효과 삭제
		if (!isPress && null != ScreenTouchEffect.Instance)
		{
			ScreenTouchEffect.Instance.HideLoaderEffect();
		}
	}

	private void OnListItemLongPressStartAvatar(ListItem listItem)
	{
		if (GameManager.instance.IsTutorialWidgetActive(false))
			return;

		// 효과 추가
		if( null != ScreenTouchEffect.Instance )
		{
			ScreenTouchEffect.Instance.ShowLoaderEffect(listItem.transform.position, 0.8f);
		}
	}
	
	private void OnListItemLongPressedAvatar(ListItem listItem)
	{
		if (GameManager.instance.IsTutorialWidgetActive(false))
			return;

		// 효과 삭제
		if (null != ScreenTouchEffect.Instance)
		{
			ScreenTouchEffect.Instance.HideLoaderEffect();
		}

		(( InventoryAvatarListItem )listItem ).avatarIcon.OnHoldBtn( listItem.gameObject );
	}

	/// <summary>
	/// Blinded cells ignore clicks, which in AVATAR_SELL covers owned avatars. AVATAR_SELL toggles
	/// selection of unowned avatars and AVATAR_EQUIP hands the cell to EquipItemAvatar; both return
	/// before the hide step.
	/// </summary>
	private void OnListItemClickedAvatar( ListItem listItem )
	{
		UIAvatarIcon avatarIcon = ( ( InventoryAvatarListItem )listItem ).avatarIcon;
		GameObject blindGameObject = ( ( InventoryAvatarListItem )listItem ).blindGameObject;

		AvatarData avatarData = avatarIcon.GetAvatarData();
		if( blindGameObject.activeSelf )
		{
			return;
		}

		bool hide = false;

		switch (_itemMenuType)
		{
			case ItemMenuType.AVATAR_SELL:
			{
				if (!avatarData.characterGUID.IsValid())
				{
					SelectItemAvatar( listItem );
				}
				return;
			}
			case ItemMenuType.AVATAR_EQUIP:
				EquipItemAvatar(listItem);
				hide = true;
				return;

			default:
				// hide 조건이 적용되는 경우 인벤토리를 숨김
				if( hide )
				{
					WindowInventory win = WindowManager.instance.PeekWindow< WindowInventory >();
					if( win != null )
						win.SetWindowActive( false );
				}
				break;
		}
	}
}
