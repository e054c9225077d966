/*
 * Drives the inventory grid of an equipment and avatar screen. It builds a pooled GridListView of
 * equipment or avatar icons, filters and sorts them according to the current menu mode, and paints
 * each row's blind overlay, equip mark and selection mark. Clicks are routed to equip, upgrade,
 * sell or break flows. Init sets the menu mode and clears the working sets, and a
 * Set*InventoryItem call then reloads the selected character and rebuilds the list through
 * SetListView. Equip and avatar changes are first written into the temp item sets and sent to the
 * server. The receive handlers copy the server's set lists back into character and item data, then
 * re-sort and redraw the grid; the comparers and blind rules all read the shared menu mode,
 * property objects, base item and character.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EquipInventoryBox : MonoBehaviour
{
    /// <summary>
    /// Holds the current equipment filter, sort and display choices. The filter_ fields are bit
    /// masks that IsFilteringEquipData tests against their ALL value; the plain fields feed
    /// sorting, blinding and icon labels.
    /// </summary>
    public class SetEquipInventoryProperty
    {
        /// <summary>
        /// Bit mask of equipment parts to show. When the mask equals ALL, the part test in
        /// IsFilteringEquipData is skipped entirely.
        /// </summary>
        public FilterCharacterEquipParts filter_EquipPartsType = FilterCharacterEquipParts.ALL;
        /// <summary>
        /// Class filter mask. The class test runs only when at least one bit of
        /// FilterCharacterClassType_ALL is cleared.
        /// </summary>
        public int filter_ClassType = WindowSort.FilterCharacterClassType_ALL;
        public FilterElementalType filter_ElementalType = FilterElementalType.ALL;

        public CharacterEquipParts partsType;
        /// <summary>
        /// Class of the selected character. The EQUIP sort, the EQUIP blind rule and
        /// SortMainClassTypeValue compare item classes against it, and accessories borrow it as
        /// their class in CommonSortEquip.
        /// </summary>
        public CharacterClassType classType;
        public EquipSortType sortType;
        public IconDisplayType displayType;
        public ElementalType equipElementalType;
        public long clickItemGuid;
        /// <summary>
        /// Mirrors _isEquipSortDescending so the sort direction can be read back through
        /// setEquipInventoryProperty.
        /// </summary>
        public bool isDescending = false;
    }

    /// <summary>
    /// Avatar counterpart of the equipment property set. Its masks drive
    /// SetFilterInventoryAvatarItem, and its classType decides which avatars are blinded in
    /// AVATAR_EQUIP.
    /// </summary>
    public class SetAvatarInventoryProperty
    {
        public FilterCharacterAvatarParts filter_AvatarPartsType = FilterCharacterAvatarParts.ALL;
        /// <summary>
        /// Class mask tested with the same ALL rule as the equipment class filter.
        /// </summary>
        public int filter_ClassType = WindowSort.FilterCharacterClassType_ALL;

        public CharacterAvatarParts partsType;
        public CharacterClassType classType;
        public AvatarSortType sortType;
        public IconDisplayType displayType;
        public bool isDescending = false;
    }

    /// <summary>
    /// Menu mode set by Init. Nearly every branch in sorting, blinding, selection and click
    /// handling switches on it.
    /// </summary>
    private ItemMenuType _itemMenuType;
    /// <summary>
    /// GUIDs of the items ticked in multi-select modes. SelectItem and SelectItemAvatar cap it at
    /// _selectMaxCount, and SetListView reads it to restore each row's selected state when the grid
    /// is rebuilt.
    /// </summary>
    private List<string> _selectItemList = new List<string>();
    /// <summary>
    /// Selection cap chosen per mode in Init. Modes that Init does not list keep whatever value was
    /// there before.
    /// </summary>
    private int _selectMaxCount = 0;
    /// <summary>
    /// GUIDs whose rows get the blind overlay. OnListItemClicked also treats the first entry as the
    /// base item and refuses clicks on it.
    /// </summary>
    private List<string> _blindList = null;
    /// <summary>
    /// Class of the selected character. It is copied in only by the equip and avatar Set* methods
    /// in EQUIP or AVATAR_EQUIP mode; other modes keep the last stored value.
    /// </summary>
    private CharacterClassType _selectedClassType;

    /// <summary>
    /// Display type at the last list build. ChangeIconDisplayType advances only _iconDisplayType
    /// and leaves this one alone.
    /// </summary>
    private IconDisplayType _prevIconDisplayType;
    /// <summary>
    /// Label category passed to every UpdateEquipData call when rows are painted.
    /// </summary>
    private IconDisplayType _iconDisplayType;

    // 선택한 케릭터의 정보 넣어 놓기 장착 정보 등 업데이트 시 사용
    private CharacterData _characterData = null;
    /// <summary>
    /// Returns the live list rather than a copy, so SellItem and RemoveSelectedItem change the same
    /// selection that SelectItem maintains.
    /// </summary>
    public List<string> selectItemList { get { return _selectItemList; } }

    /// <summary>
    /// The public setter lets a caller replace the cap that Init chose for the mode.
    /// </summary>
    public int selectMaxCount
    {
        get { return _selectMaxCount; }
        set { _selectMaxCount = value; }
    }

    // 지금까지 변경된 중간데이터 동기화용; 서버전송, 아이템아이콘 갱신 등.
    // - 방어구 세트 장착, 어빌리티 장착
    private EquipItemSet _tempEquipItemSet = new EquipItemSet();
    /// <summary>
    /// Slot-indexed guid list edited locally before each server send. A slot index is the part enum
    /// value minus one, and the second accessory slot is the index after the first.
    /// </summary>
    public EquipItemSet tempEquipItemSet { get { return _tempEquipItemSet; } }

    // - 아바타 세트 장착, 아바타 장착
    private AvatarItemSet _prevAvatarItemSet = new AvatarItemSet();
    /// <summary>
    /// Avatar set as last confirmed by the server. OnRecvAvatarSet compares the new set against it
    /// to raise show flags for slots whose avatar changed, then replaces it.
    /// </summary>
    public AvatarItemSet prevAvatarItemSet { get { return _prevAvatarItemSet; } }

    /// <summary>
    /// Working avatar set, indexed by avatar part minus one. The avatar Set* methods append the
    /// character's set to it, so Init must have cleared it first or the indices shift.
    /// </summary>
    private AvatarItemSet _tempAvatarItemSet = new AvatarItemSet();
    public AvatarItemSet tempAvatarItemSet { get { return _tempAvatarItemSet; } }

    /// <summary>
    /// Base item of an upgrade screen. Init moves its isSelectBaseData flag, and
    /// SortSelectedEquipData and the SELECT_LEVELUP paint and bonus rules compare candidate
    /// materials against it.
    /// </summary>
    private EquipData _selectedBaseEquipData = null;

    /// <summary>
    /// Single-item popup, found as the PopEquipInfoR child in Awake; it stays null when that child
    /// is absent.
    /// </summary>
    private InventoryItemInfoPopupWindow _itemInfoPopupWindow = null;
    /// <summary>
    /// Before/after compare popup, found as the PopEquipChangeInfoR child in Awake.
    /// </summary>
    private InventoryItemDiffPopupWindow _itemDiffPopupWindow = null;

    private Dictionary<string, GameObject> _emptyMessageObjectDic;
    private UIPanel _listViewPanel;

    private UISprite _backGround = null;
    /// <summary>
    /// Looks up the BackGround child's UISprite on first use and caches it. SetListView and
    /// OnOrientationChanged resize its height to match the list.
    /// </summary>
    private UISprite backGround
    {
        get
        {
            if (_backGround == null)
                _backGround = this.transform.Find("BackGround").GetComponent<UISprite>();
            return _backGround;
        }
    }

    /// <summary>
    /// Last showEquippedItem flag seen. It is stored after each rebuild and passed back into later
    /// sort and filter rebuilds so they keep it.
    /// </summary>
    private bool _lastShowEquippedItem;

    /// <summary>
    /// Primary key family used by CommonSortEquip. NEVER makes SetListView skip sorting altogether.
    /// </summary>
    private EquipSortType _equipSortType;
    private bool _isEquipSortDescending = false;
    /// <summary>
    /// Only RANK has its own keys in SortAvatar; any other value falls through to the fixed
    /// tie-breakers.
    /// </summary>
    private AvatarSortType _avatarSortType;
    private bool _isAvatarSortDescending = false;

    // grid list
    private GameObject _listViewGameObject;
    /// <summary>
    /// GridListView component added at runtime to the Scroll View object. SetListView destroys and
    /// recreates it on every rebuild, so row callbacks are re-bound each time.
    /// </summary>
    private GridListView _listView = null;
    /// <summary>
    /// Shared with each new GridListView through CreateList, and reset to the top by SetListView
    /// before a rebuild.
    /// </summary>
    private UIScrollBar _scrollbar = null;

    /// <summary>
    /// Record of one character's equip changes: set index mapped to a part index and an item guid.
    /// NewInfo creates the dictionary, so AddSetIndex needs it to have run first.
    /// </summary>
    private struct stOtherCharacterEquipChangeInfo
    {
        public long GUID;
        public Dictionary<int, stPartsInfo> equipItemSetData;
        public struct stPartsInfo
        {
            public int EquipPartIndex;
            public long EquipItemGUID;
        }
        /// <summary>
        /// Resets the GUID and replaces the dictionary with a new one holding a single entry for
        /// equipSetIndex.
        /// </summary>
        public void NewInfo(long inGUID, int equipSetIndex, int equipPartIndex, long equipItemGUID)
        {
            GUID = inGUID;
            equipItemSetData = new Dictionary<int, stPartsInfo>();
            stPartsInfo partInfo;
            partInfo.EquipPartIndex = equipPartIndex;
            partInfo.EquipItemGUID = equipItemGUID;
            equipItemSetData.Add(equipSetIndex, partInfo);
        }
        // NewInfo 가 먼저 불린후에 사용해야함.
        public void AddSetIndex(int equipSetIndex, int equipPartIndex, long equipItemGUID)
        {
            stPartsInfo partInfo;
            if (equipItemSetData.TryGetValue(equipSetIndex, out partInfo) == false)
            {
                equipItemSetData.Add(equipSetIndex, partInfo);
            }
            partInfo.EquipPartIndex = equipPartIndex;
            partInfo.EquipItemGUID = equipItemGUID;
        }
    }
    private List<stOtherCharacterEquipChangeInfo> _otherCharacterEquipChangeInfo = new List<stOtherCharacterEquipChangeInfo>();

    private SetEquipInventoryProperty _setEquipInventoryProperty = new SetEquipInventoryProperty();
    /// <summary>
    /// Returns the live object, so a caller reading it sees, and can change, the state that the
    /// filter and sort code read.
    /// </summary>
    public SetEquipInventoryProperty setEquipInventoryProperty { get { return _setEquipInventoryProperty; } }

    private SetAvatarInventoryProperty _setAvatarInventoryProperty = new SetAvatarInventoryProperty();
    public SetAvatarInventoryProperty setAvatarInventoryProperty { get { return _setAvatarInventoryProperty; } }

    private List<stOtherCharacterEquipChangeInfo> _otherCharacterAvatarChangeInfo = new List<stOtherCharacterEquipChangeInfo>();

    /// <summary>
    /// Caches child objects and wires the popup buttons to this component's handlers by method name
    /// through NGUI EventDelegate. Each button is wired only when its onClick list is empty, so
    /// handlers already set on the prefab or by an earlier run are not added twice. The handler
    /// names used here must keep matching the public methods below.
    /// </summary>
    void Awake()
    {
        // The Scroll View child hosts both the list's UIPanel and the GridListView added later. If
        // the child is missing, Find returns null and this line throws.
        _listViewGameObject = this.transform.Find("Scroll View").gameObject;
        _listViewPanel = _listViewGameObject.GetComponent<UIPanel>();

        // Empty-list message objects are collected from this GameObject by the shared helper.
        _emptyMessageObjectDic = StaticFunction.GetEmptyMessageObjectForListView(this.gameObject);

        _scrollbar = transform.Find("ScrollBar").GetComponent<UIScrollBar>();

        // The info popup is optional. Without a PopEquipInfoR child, none of its buttons are
        // wired.
        if (_itemInfoPopupWindow == null)
        {
            Transform popupTransform = this.transform.Find("PopEquipInfoR");
            if (popupTransform != null)
            {
                _itemInfoPopupWindow = popupTransform.GetComponent<InventoryItemInfoPopupWindow>();

                // Equip, clear, level-up, grade-up, socket and sell buttons of the info popup all
                // route to handlers in this class.
                if (_itemInfoPopupWindow.uiButtonEquip.onClick.Count == 0)
                    _itemInfoPopupWindow.uiButtonEquip.onClick.Add(new EventDelegate(this, "OnSetEquipItem"));

                if (_itemInfoPopupWindow.uiButtonEquipClear.onClick.Count == 0)
                    _itemInfoPopupWindow.uiButtonEquipClear.onClick.Add(new EventDelegate(this, "OnClearEquipItem"));

                if (_itemInfoPopupWindow.uiLevelUpButton.onClick.Count == 0)
                    _itemInfoPopupWindow.uiLevelUpButton.onClick.Add(new EventDelegate(this, "OnItemLevelUp"));

                if (_itemInfoPopupWindow.uiGradeButton.onClick.Count == 0)
                    _itemInfoPopupWindow.uiGradeButton.onClick.Add(new EventDelegate(this, "OnItemGradeUp"));

                if (_itemInfoPopupWindow.uiSocketButton.onClick.Count == 0)
                    _itemInfoPopupWindow.uiSocketButton.onClick.Add(new EventDelegate(this, "OnItemSocketUp"));

                if (_itemInfoPopupWindow.uiSellButton.onClick.Count == 0)
                    _itemInfoPopupWindow.uiSellButton.onClick.Add(new EventDelegate(this, "SellItem"));
            }
        }

        // The diff popup has a before side (the worn item) and an after side (the candidate). Only
        // the after side gets an Equip button handler.
        if (_itemDiffPopupWindow == null)
        {
            Transform diffPopupWindow = this.transform.Find("PopEquipChangeInfoR");

            if (diffPopupWindow != null)
            {
                _itemDiffPopupWindow = diffPopupWindow.GetComponent<InventoryItemDiffPopupWindow>();

                if (_itemDiffPopupWindow.beforePopupWindow.uiButtonEquipClear.onClick.Count == 0)
                    _itemDiffPopupWindow.beforePopupWindow.uiButtonEquipClear.onClick.Add(new EventDelegate(this, "OnClearEquipItem"));

                // The accessory slot radio group is optional. Its UpdateState callback re-targets
                // the before item when the player switches accessory slot.
                if (_itemDiffPopupWindow.beforePopupWindow.uiAccSlotRadioBoxGroup != null)
                    _itemDiffPopupWindow.beforePopupWindow.uiAccSlotRadioBoxGroup.UpdateState = ChangeAccessorySlotInfo;

                if (_itemDiffPopupWindow.beforePopupWindow.uiSellButton.onClick.Count == 0)
                    _itemDiffPopupWindow.beforePopupWindow.uiSellButton.onClick.Add(new EventDelegate(this, "SellItem"));

                if (_itemDiffPopupWindow.beforePopupWindow.uiLevelUpButton.onClick.Count == 0)
                    _itemDiffPopupWindow.beforePopupWindow.uiLevelUpButton.onClick.Add(new EventDelegate(this, "OnItemLevelUp"));

                if (_itemDiffPopupWindow.beforePopupWindow.uiGradeButton.onClick.Count == 0)
                    _itemDiffPopupWindow.beforePopupWindow.uiGradeButton.onClick.Add(new EventDelegate(this, "OnItemGradeUp"));

                if (_itemDiffPopupWindow.beforePopupWindow.uiSocketButton.onClick.Count == 0)
                    _itemDiffPopupWindow.beforePopupWindow.uiSocketButton.onClick.Add(new EventDelegate(this, "OnItemSocketUp"));

                if (_itemDiffPopupWindow.afterPopupWindow.uiButtonEquipClear.onClick.Count == 0)
                    _itemDiffPopupWindow.afterPopupWindow.uiButtonEquipClear.onClick.Add(new EventDelegate(this, "OnClearEquipItem"));

                // The after side equips through OnSetAfterItem, which honours the accessory slot
                // chosen on the radio group.
                if (_itemDiffPopupWindow.afterPopupWindow.uiButtonEquip.onClick.Count == 0)
                    _itemDiffPopupWindow.afterPopupWindow.uiButtonEquip.onClick.Add(new EventDelegate(this, "OnSetAfterItem"));

                if (_itemDiffPopupWindow.afterPopupWindow.uiSellButton.onClick.Count == 0)
                    _itemDiffPopupWindow.afterPopupWindow.uiSellButton.onClick.Add(new EventDelegate(this, "SellItem"));

                if (_itemDiffPopupWindow.afterPopupWindow.uiLevelUpButton.onClick.Count == 0)
                    _itemDiffPopupWindow.afterPopupWindow.uiLevelUpButton.onClick.Add(new EventDelegate(this, "OnItemLevelUp"));

                if (_itemDiffPopupWindow.afterPopupWindow.uiGradeButton.onClick.Count == 0)
                    _itemDiffPopupWindow.afterPopupWindow.uiGradeButton.onClick.Add(new EventDelegate(this, "OnItemGradeUp"));

                if (_itemDiffPopupWindow.afterPopupWindow.uiSocketButton.onClick.Count == 0)
                    _itemDiffPopupWindow.afterPopupWindow.uiSocketButton.onClick.Add(new EventDelegate(this, "OnItemSocketUp"));
            }
        }
    }

    /// <summary>
    /// Prepares the box for a new menu mode. It resets the selection, sets the selection cap and
    /// moves the base-item flag to selectedData, then empties the working sets. A Set*InventoryItem
    /// call is expected afterwards to reload the character and build the grid.
    /// </summary>
    public void Init(ItemMenuType type, EquipData selectedData = null)
    {
        _itemMenuType = type;
        _selectItemList.Clear();
        // The blind list is cleared in place, so a list the caller still holds is emptied as well.
        if (_blindList != null)
            _blindList.Clear();

        // Caps per mode: EQUIP and AVATAR_EQUIP 8, LEVELUP 1, SELECT_LEVELUP 10. All other modes
        // keep the previous cap.
        switch (type)
        {
            case ItemMenuType.EQUIP:
                _selectMaxCount = 8;
                break;

            case ItemMenuType.AVATAR_EQUIP:
                _selectMaxCount = 8;
                break;

            case ItemMenuType.LEVELUP:
                _selectMaxCount = 1;
                break;

            case ItemMenuType.SELECT_LEVELUP:
                _selectMaxCount = 10;
                break;
        }

        // The old base flag is cleared only when the base actually changes. Passing the same guid
        // again leaves the flag set, and the lines below set it once more.
        if (_selectedBaseEquipData != null)
        {
            if (selectedData == null || _selectedBaseEquipData.guid != selectedData.guid)
                _selectedBaseEquipData.isSelectBaseData = false;
        }

        // Passing null leaves no base item, and the flag on the previous one has already been
        // cleared above.
        _selectedBaseEquipData = selectedData;
        if (_selectedBaseEquipData != null)
            _selectedBaseEquipData.isSelectBaseData = true;

        // The avatar Set* methods append the character's set to these lists, so they have to start
        // empty here.
        _tempEquipItemSet.partsList.Clear();
        _tempAvatarItemSet.partsList.Clear();
        _prevAvatarItemSet.partsList.Clear();
    }

    void OnEnable()
    {
    }

    void OnDisable()
    {
    }

    CharacterData GetSelectedCharacterData()
    {
        // In simulation mode the nest character stands in for the normally selected one; otherwise
        // the player's selected character is returned.
        if (GameTestProperty.bSimulationMode)
            return GameManager.instance.playerData.GetSelectedNestCharacterData();

        return GameManager.instance.playerData.GetSelectedCharacterData();
    }

    /// <summary>
    /// [SelectBaseData]장비 강화, 등급, 접합 소재용 아이템 선택 해제
    /// </summary>
    public void ClearBaseEquipData()
    {
        // Only the flag is cleared. _selectedBaseEquipData keeps its reference until the next
        // Init.
        if (_selectedBaseEquipData != null && _selectedBaseEquipData.isSelectBaseData)
            _selectedBaseEquipData.isSelectBaseData = false;
    }
    /// <summary>
    /// [SelectData]장비 강화용 소재 선택 해제
    /// </summary>
    public void ClearSelectedEquipData()
    {
        // Returns early when there is no GameManager, when the mode is not SELECT_LEVELUP, or when
        // nothing is selected.
        if (GameManager.instance == null)
            return;

        if (_itemMenuType != ItemMenuType.SELECT_LEVELUP)
            return;

        if (_selectItemList.Count == 0)
            return;

        // Clears the material flag on each selected inventory item found by guid. _selectItemList
        // itself is left as it is, so callers that need it empty must clear it themselves.
        for (int i = 0; i < _selectItemList.Count; i++)
        {
            EquipData equipData = GameManager.instance.playerData.inventoryEquipItemList.Find(x => x.guid == _selectItemList[i]);

            if (equipData != null)
                equipData.isSelectedData = false;
        }
    }

    void Update()
    {
    }

    /// <summary>
    /// Cycles the icon label category one step and relabels the existing rows in place without
    /// rebuilding or re-sorting. Rows are cast to InventoryEquipListItem, so this applies to the
    /// equipment grid.
    /// </summary>
    public void ChangeIconDisplayType()
    {
        if (_listView == null)
            return;

        // Enum arithmetic moves to the next declared value; on reaching COUNT it wraps back to
        // RARITY.
        _iconDisplayType = _iconDisplayType + 1;

        if (_iconDisplayType == IconDisplayType.COUNT)
            _iconDisplayType = IconDisplayType.RARITY;

        _setEquipInventoryProperty.displayType = _iconDisplayType;

        // GetItems returns the pooled row objects, not the row data, so only the visible rows are
        // relabelled.
        List<ListItem> itemList = _listView.GetItems();

        for (int i = 0; i < itemList.Count; i++)
        {
            ((InventoryEquipListItem)itemList[i]).equipIcon.ChangeCategory(_iconDisplayType);
        }
    }

    /// <summary>
    /// Rebuilds the equipment grid from the whole inventory without calling IsFilteringEquipData.
    /// It stores class, display, part and element in the property set, but leaves the filter masks
    /// untouched.
    /// </summary>
    public void SetInventoryItem(List<string> blindList, CharacterEquipParts partsType, CharacterClassType classType, IconDisplayType displayType, ElementalType elementalType, bool showEquippedItem)
    {
        GLog.Debug.Log($"[[[SetInventoryItem]]]{_itemMenuType}   {showEquippedItem}");

        _blindList = blindList;

        // The current and the previous display type both reset to the caller's choice.
        _prevIconDisplayType = _iconDisplayType = displayType;
        _characterData = GetSelectedCharacterData();

        // A new list of the same item objects is built, so SetListView receives its own list
        // instance.
        List<EquipData> inventoryEquipList = new List<EquipData>();
        for (int i = 0; i < GameManager.instance.playerData.inventoryEquipItemList.Count; i++)
        {
            EquipData data = GameManager.instance.playerData.inventoryEquipItemList[i];

            inventoryEquipList.Add(data);
        }

        _setEquipInventoryProperty.classType = classType;
        _setEquipInventoryProperty.displayType = displayType;
        _setEquipInventoryProperty.partsType = partsType;
        _setEquipInventoryProperty.equipElementalType = elementalType;

        // false selects the inventory-style row callbacks, which give scaled icons and the
        // per-mode blind rules.
        SetListView(inventoryEquipList, false);

        // The flag is only stored here; it does not change which items this method lists.
        _lastShowEquippedItem = showEquippedItem;
    }

    /// <summary>
    /// Returns true when the item should be hidden. Selected materials and the base item are never
    /// hidden, and an item without base table data always is. Otherwise the class, part and element
    /// masks are checked in that order, each one only when its mask lacks some ALL bit.
    /// </summary>
    bool IsFilteringEquipData(EquipData equipData)
    {
        // 소재/베이스 장비는 필터의 영향을 받지 않무..
        if (equipData.isSelectedData || equipData.isSelectBaseData)
            return false;

        // Items without equipBaseTable are hidden before any mask test, since every later test
        // reads that table.
        if (equipData.equipBaseTable == null)
            return true;

        CharacterTable characterTable = TableManager.instance.GetTable<CharacterTable>();

        // (mask & ALL) != ALL means at least one class bit is off. Items usable by all classes, or
        // with class NONE, still pass.
        if ((_setEquipInventoryProperty.filter_ClassType & WindowSort.FilterCharacterClassType_ALL) != WindowSort.FilterCharacterClassType_ALL)
        {
            // 장비 착용 가능 클래서 아니면 리턴
            if (equipData.equipBaseTable.equipClass != CharacterClassType.ALL_CLASS &&
                equipData.equipBaseTable.equipClass != CharacterClassType.NONE &&
                !WindowSort.IsContainClassFilterValue(equipData.equipBaseTable.equipClass, _setEquipInventoryProperty.filter_ClassType))
                return true;
        }

        // The part test runs only when some part bit is cleared, so within this block the mask is
        // never ALL.
        if ((_setEquipInventoryProperty.filter_EquipPartsType & FilterCharacterEquipParts.ALL) != FilterCharacterEquipParts.ALL)
        {
            // 필터한 장비 타입과 일치 하지 않으면.
            FilterCharacterEquipParts equipSlotType = (FilterCharacterEquipParts)(1 << ((int)equipData.equipBaseTable.equipSlotType - 1));
            // Part values start at 1, so part n maps to bit n-1. For example, a slot value of 3
            // gives 1<<2 = 4, and the item stays only if bit 4 is set in the mask.
            if ((_setEquipInventoryProperty.filter_EquipPartsType & equipSlotType) != equipSlotType)
                return true;

            // Inside this block the mask is never ALL, so any active part filter also hides items
            // flagged isBurningOptionItem.
            if (_setEquipInventoryProperty.filter_EquipPartsType != FilterCharacterEquipParts.ALL && equipData.equipBaseTable.isBurningOptionItem)
                return true;
        }

        if ((_setEquipInventoryProperty.filter_ElementalType & FilterElementalType.ALL) != FilterElementalType.ALL)
        {
            // Elements use the same mapping: element value n maps to bit n-1, and the item is
            // hidden when that bit is off.
            FilterElementalType elementalType = (FilterElementalType)(1 << ((int)equipData.equipBaseTable.elementalType - 1));
            if ((_setEquipInventoryProperty.filter_ElementalType & elementalType) != elementalType)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Rebuilds the equipment grid from the inventory after dropping the items that
    /// IsFilteringEquipData rejects. The blind list argument replaces _blindList, so the default
    /// null clears any blinding.
    /// </summary>
    void SetFilterInventoryItem(bool showEquippedItem = true, List<string> blindList = null)
    {
        GLog.Debug.Log($"[[[SetFilterInventoryItem]]]{_itemMenuType}   {showEquippedItem}");

        _blindList = blindList;
        _characterData = GetSelectedCharacterData();

        List<EquipData> inventoryEquipList = new List<EquipData>();

        CharacterTable characterTable = TableManager.instance.GetTable<CharacterTable>();

        for (int i = 0; i < GameManager.instance.playerData.inventoryEquipItemList.Count; i++)
        {
            EquipData data = GameManager.instance.playerData.inventoryEquipItemList[i];

            // Filtering happens here, before SetListView pads the list to 25 rows and sorts it.
            if (IsFilteringEquipData(data))
                continue;

            inventoryEquipList.Add(data);
        }

        SetListView(inventoryEquipList, false);

        _lastShowEquippedItem = showEquippedItem;
    }

    public void SetEquipInventoryItem(int filterClassType, FilterCharacterEquipParts partsType = FilterCharacterEquipParts.ALL, FilterElementalType elementalType = FilterElementalType.ALL, IconDisplayType displayType = IconDisplayType.RARITY, long clickItemGuid = 0, bool isDescending = false)
    {
        _iconDisplayType = displayType;
        // Cleared and then refilled so that its slot indices line up with the character's active
        // set. In other modes it stays empty.
        _tempEquipItemSet.partsList.Clear();

        // The temp set is loaded only in the equip modes, where OpenEquipInfoWindow and
        // GetEquipSlotIndex index into it.
        if (_itemMenuType == ItemMenuType.EQUIP || _itemMenuType == ItemMenuType.AVATAR_EQUIP)
        {
            CharacterData characterData = GetSelectedCharacterData();
            EquipItemSet equipItemSet = characterData.GetSelectEquipItemSet();
            for (int i = 0; i < equipItemSet.partsList.Count; i++)
                _tempEquipItemSet.partsList.Add(equipItemSet.partsList[i]);

            // _selectedClassType changes only in these modes; otherwise the last stored value is
            // written to the property set below.
            _selectedClassType = characterData.classType;
        }

        // Each call to this method resets the sort to RANK, whatever sort type was chosen before.
        _equipSortType = EquipSortType.RANK;

        _setEquipInventoryProperty.classType = _selectedClassType;
        _setEquipInventoryProperty.displayType = _iconDisplayType;
        _setEquipInventoryProperty.equipElementalType = ElementalType.NONE;

        // Filter masks are stored before the rebuild because SetFilterInventoryItem reads them
        // through IsFilteringEquipData.
        _setEquipInventoryProperty.filter_ClassType = filterClassType;
        _setEquipInventoryProperty.filter_EquipPartsType = partsType;
        _setEquipInventoryProperty.filter_ElementalType = elementalType;

        _setEquipInventoryProperty.clickItemGuid = clickItemGuid;

        _isEquipSortDescending = isDescending;

        // No blind list is passed, so blinding from a previous call is dropped.
        SetFilterInventoryItem(_lastShowEquippedItem);

        // Registration runs after the list is built.
        RegisterGridUIObjects();
    }

    /// <summary>
    /// Toggles one equipment row in _selectItemList. Deselecting clears the row flag, mirrors it
    /// into isSelectedData in SELECT_LEVELUP, repaints the row and, in EQUIP_SELL, subtracts the
    /// item's prices from the sell window's total. Selecting does the reverse, but first refuses
    /// with a toast once the list holds _selectMaxCount entries. For example, with the cap at 10
    /// and 10 items selected, an 11th click only shows the max-select toast.
    /// </summary>
    void SelectItem(ListItem listItem)
    {
        InventoryEquipListItem drawItem = (InventoryEquipListItem)listItem;

        InventoryEquipItemData inventoryEquipItemData = (InventoryEquipItemData)drawItem.GetData();
        UIEquipIcon equipIcon = drawItem.equipIcon;
        EquipData equipData = equipIcon.GetEquipData();

        // The key is compared and stored in its string form, which is what _selectItemList holds.
        EquipmentKeyType guid = equipData.guid;
        if (_selectItemList.Contains(guid))
        {
            inventoryEquipItemData.isSelected = false;

            if (_itemMenuType == ItemMenuType.SELECT_LEVELUP)
                equipData.isSelectedData = inventoryEquipItemData.isSelected;

            // The deselect path repaints through the list's callback and the select path calls
            // OnListItemUpdatedInventory directly; both repaint the same row.
            _listView.onItemUpdated(listItem);
            _selectItemList.Remove(guid);

            if (_itemMenuType == ItemMenuType.EQUIP_SELL)
            {
                WindowCharacterEquip_New window = WindowManager.instance.GetWindow<WindowCharacterEquip_New>();
                window.UpdateSellPrice(-equipData.equipBaseTable.sellingPrice, -equipData.equipBaseTable.sellingCrystalPriceMin, -equipData.equipBaseTable.sellingCrystalPriceMax);
            }
        }
        else
        {
            // The cap is checked only when adding, so a deselect always succeeds.
            if (_selectItemList.Count >= _selectMaxCount)
            {
                string text = string.Format(TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_Common_ItemSelectMax"), selectMaxCount);
                Overlay.instance.ActivateToastMessage(text);
                return;
            }

            inventoryEquipItemData.isSelected = true;

            if (_itemMenuType == ItemMenuType.SELECT_LEVELUP)
                equipData.isSelectedData = inventoryEquipItemData.isSelected;

            OnListItemUpdatedInventory(listItem);
            _selectItemList.Add(guid);

            if (_itemMenuType == ItemMenuType.EQUIP_SELL)
            {
                WindowCharacterEquip_New window = WindowManager.instance.GetWindow<WindowCharacterEquip_New>();
                // Positive prices add this item to the running sell total; the deselect branch
                // passes the same values negated.
                window.UpdateSellPrice(equipData.equipBaseTable.sellingPrice, equipData.equipBaseTable.sellingCrystalPriceMin, equipData.equipBaseTable.sellingCrystalPriceMax);
            }
        }
    }

    /// <summary>
    /// Opens the equip decision popup for the item behind the clicked row.
    /// </summary>
    public void EquipItem(ListItem listItem)
    {
        UIEquipIcon equipIcon = ((InventoryEquipListItem)listItem).equipIcon;
        EquipData equipData = equipIcon.GetEquipData();

        OpenEquipInfoWindow(equipData);
    }

    /// <summary>
    /// Chooses between the single-item popup and the compare popup. The slot index is the part
    /// value minus one, and for accessories with the second slot open it moves to the next index
    /// when the first slot holds another item. An empty target slot gives the EQUIP popup, and an
    /// item already worn in that slot (or in either accessory slot) gives EQUIP_CLEAR. Otherwise
    /// the worn item is found among the grid rows and the diff popup opens with it as the before
    /// side.
    /// </summary>
    public void OpenEquipInfoWindow(EquipData equipData)
    {
        int partsIndex = (int)equipData.equipBaseTable.equipSlotType - 1;
        // The second accessory slot opens at openSlotAccessory 2 or more; a value of 1 leaves a
        // single accessory slot.
        bool isEnableAccessorySlot = 2 <= _characterData.GetPromotionData().openSlotAccessory;
        CharacterEquipParts selectedPart = CharacterEquipParts.None;
        // The item in the natural slot is looked up before any accessory adjustment. It is null
        // when the slot is empty or its guid is unknown.
        EquipData selectedEquipData = GameManager.instance.playerData.GetEquipData(_tempEquipItemSet.partsList[partsIndex]);
        // The accessory path first picks the target slot, then checks whether this item is already
        // worn in either accessory slot.
        if (equipData.equipBaseTable.equipSlotType == CharacterEquipParts.Accessory)
        {
            if (isEnableAccessorySlot)
            {
                // The item moves to the second slot only when the first holds a different valid
                // item; equipping the item already in slot one keeps index one.
                if (_tempEquipItemSet.partsList[partsIndex].IsValid() && equipData.guid != _tempEquipItemSet.partsList[partsIndex])
                    partsIndex++;
            }

            // If the item is found in either accessory slot, selectedPart records which one so the
            // clear popup can be offered.
            if (_tempEquipItemSet.partsList[(int)CharacterEquipParts.Accessory - 1] == equipData.guid)
            {
                selectedPart = CharacterEquipParts.Accessory;
                selectedEquipData = GameManager.instance.playerData.GetEquipData(equipData.guid);
            }
            else if (_tempEquipItemSet.partsList[(int)CharacterEquipParts.Accessory2 - 1] == equipData.guid)
            {
                selectedPart = CharacterEquipParts.Accessory2;
                selectedEquipData = GameManager.instance.playerData.GetEquipData(equipData.guid);
            }
        }

        // The plain equip popup opens when the target is empty and the item is not already worn,
        // or when no item is known for the natural slot.
        if ((!_tempEquipItemSet.partsList[partsIndex].IsValid() && (int)selectedPart == (int)CharacterEquipParts.None) || selectedEquipData == null)
        {
            _itemInfoPopupWindow.SetEquipData(InventoryItemInfoPopupWindow.INFO_TYPE.EQUIP, equipData);
            _itemInfoPopupWindow.gameObject.SetActive(true);
        }
        else
        {
            // 둘 중에 하나 선택이 되어 있는 경우
            if ((int)selectedPart == (int)CharacterEquipParts.None)
            {
                // 선택된 아이템 일 경우
                if (equipData.guid == _tempEquipItemSet.partsList[partsIndex])
                {
                    _itemInfoPopupWindow.SetEquipData(InventoryItemInfoPopupWindow.INFO_TYPE.EQUIP_CLEAR, equipData);
                    _itemInfoPopupWindow.gameObject.SetActive(true);
                    return;
                }
            }
            else
            {
                // 선택된 아이템 일 경우
                if (equipData.guid == _tempEquipItemSet.partsList[(int)CharacterEquipParts.Accessory - 1] ||
                    equipData.guid == _tempEquipItemSet.partsList[(int)CharacterEquipParts.Accessory2 - 1])
                {
                    _itemInfoPopupWindow.SetEquipData(InventoryItemInfoPopupWindow.INFO_TYPE.EQUIP_CLEAR, equipData);
                    _itemInfoPopupWindow.gameObject.SetActive(true);
                    return;
                }
            }

            // The compare popup always shows the first accessory slot's item as the before side,
            // so a target in the second slot steps back one index.
            if (partsIndex == (int)CharacterEquipParts.Accessory2 - 1)
                partsIndex--;

            // The worn item is searched among the grid's row data. If it is not in the grid, for
            // example because the filter hides it, no popup opens.
            if (_tempEquipItemSet.partsList[partsIndex].IsValid() || null != _listView)
            {
                List<ListItemData> itemList = _listView.GetItemDatas();
                for (int i = 0; i < itemList.Count; i++)
                {
                    EquipData otherEquipData = ((InventoryEquipItemData)itemList[i]).info;

                    if (otherEquipData == null)
                        continue;

                    if (otherEquipData.guid != _tempEquipItemSet.partsList[partsIndex])
                        continue;

                    _itemDiffPopupWindow.SetDiffEquipData(otherEquipData, equipData, isEnableAccessorySlot);
                    _itemDiffPopupWindow.gameObject.SetActive(true);
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Re-sorts the existing rows in place and redraws without rebuilding. Each row's index is
    /// rewritten to match its new position. EQUIP_BREAK only redraws, AVATAR_EQUIP uses the avatar
    /// comparer, and AVATAR_SELL and unlisted modes do nothing.
    /// </summary>
    public void RefreshInventory()
    {
        switch (_itemMenuType)
        {
            case ItemMenuType.GRADEUP:
            case ItemMenuType.RARITYUP:
            case ItemMenuType.GRADEUP_TIERUP:
            case ItemMenuType.SOCKET:
            case ItemMenuType.SELECT_RARITYUP:
            case ItemMenuType.SELECT_SOCKET1:
            case ItemMenuType.EQUIP:
            case ItemMenuType.PROMOTIONUP:
            case ItemMenuType.SELECT_PROMOTIONUP:
                if (null != _listView)
                {
                    // GetItemDatas returns the list the grid itself holds, so sorting it here
                    // reorders the grid directly.
                    List<ListItemData> itemList = _listView.GetItemDatas();
                    itemList.Sort(SortEquip);

                    for (int i = 0; i < itemList.Count; i++)
                        itemList[i].index = i;

                    _listView.Redraw();
                }
                break;
            case ItemMenuType.EQUIP_BREAK:
                if (null != _listView)
                {
                    _listView.Redraw();
                }
                break;
            case ItemMenuType.AVATAR_EQUIP:
                if (null != _listView)
                {
                    List<ListItemData> itemList = _listView.GetItemDatas();
                    itemList.Sort(SortAvatar);

                    for (int i = 0; i < itemList.Count; i++)
                        itemList[i].index = i;

                    _listView.Redraw();
                }
                break;
            case ItemMenuType.AVATAR_SELL:
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Routes an item to the level-up or rarity-up window according to its state, behind the
    /// level-up content gate. A fully maxed item (level, all burning options and rarity) gets a
    /// toast. Max level and max rarity with burning options left opens WindowLevelUp; max level
    /// alone opens WindowRarityUp after its own gate and rarity check; below max level opens
    /// WindowLevelUp.
    /// </summary>
    public void OnItemLevelUp(EquipData data)
    {
        if (data == null)
            return;

        // A locked content shows its unlock toast and stops before any window opens.
        if (!StaticFunction.OpenContentsInfo(OpenContentID.EQUIP_LEVELUP_QUEST))
        {
            StaticFunction.OpenContentsToastMessage(OpenContentID.EQUIP_LEVELUP_QUEST);
            return;
        }

        if (data.IsMaxLevel() && data.IsMaxBurningOptionAll() && data.IsMaxRarity())
        {
            Overlay.instance.ActivateToastMessageLocalized("GameUI_Popup_Toast_Cannot_LevelUp_RarityUp");
            return;
        }

        // With level and rarity maxed but burning options still open, the level-up window is used
        // rather than rarity-up.
        if (data.IsMaxLevel() && !data.IsMaxBurningOptionAll() && data.IsMaxRarity())
        {
            WindowLevelUp window = WindowManager.instance.PushWindow<WindowLevelUp>();
            // Each pushed window is given the equip window type as preActiveWindow.
            window.preActiveWindow = typeof(WindowCharacterEquip_New);
            window.Init(data);
        }
        else
        {
            // At max level with rarity not maxed, the rarity-up gate and checks run.
            if (data.IsMaxLevel())
            {
                if (!StaticFunction.OpenContentsInfo(OpenContentID.EQUIP_RARITYUP_QUEST))
                {
                    StaticFunction.OpenContentsToastMessage(OpenContentID.EQUIP_RARITYUP_QUEST);
                    return;
                }

                if (data.IsMaxRarity())
                {
                    Overlay.instance.ActivateToastMessage(TableManager.instance.GetStringData("GameUI_Popup_Toast_Rarity_Max"));
                    return;
                }

                if (!data.IsMaxLevel())
                {
                    Overlay.instance.ActivateToastMessage(TableManager.instance.GetStringData("GameUI_Popup_Toast_LevelUp_NotEnoughLevel"));
                    return;
                }

                WindowRarityUp window = WindowManager.instance.PushWindow<WindowRarityUp>();
                window.preActiveWindow = typeof(WindowCharacterEquip_New);
                window.Init(data);
            }
            else if (!data.IsMaxLevel())
            {
                WindowLevelUp window = WindowManager.instance.PushWindow<WindowLevelUp>();
                window.preActiveWindow = typeof(WindowCharacterEquip_New);
                window.Init(data);
            }
            else
            {
                Overlay.instance.ActivateToastMessage(TableManager.instance.GetStringData("GameUI_Popup_Toast_LevelUp_Max"));
            }
        }
    }

    /// <summary>
    /// Opens WindowGradeUp unless the content is locked, the item has no grade range (GetMaxGrade
    /// returns 0) or the item is already at max grade; each refusal shows its own toast.
    /// </summary>
    public void OnItemGradeUp(EquipData data)
    {
        if (data == null)
            return;

        if (!StaticFunction.OpenContentsInfo(OpenContentID.EQUIP_GRADEUP_QUEST))
        {
            StaticFunction.OpenContentsToastMessage(OpenContentID.EQUIP_GRADEUP_QUEST);
            return;
        }

        if (data.GetMaxGrade() == 0)
        {
            Overlay.instance.ActivateToastMessage(TableManager.instance.GetStringData("GameUI_Popup_Toast_GradeUP_NotEnoughGrade"));
            return;
        }

        if (!data.IsMaxGrade())
        {
            WindowGradeUp window = WindowManager.instance.PushWindow<WindowGradeUp>();
            window.preActiveWindow = typeof(WindowCharacterEquip_New);
            window.Init(data);
        }
        else
            Overlay.instance.ActivateToastMessage(TableManager.instance.GetStringData("GameUI_Popup_Toast_GradeUp_Max"));
    }

    /// <summary>
    /// Only the socket content gate is checked here. The window receives the item and then
    /// UpDateMeterCore(false).
    /// </summary>
    public void OnItemSocketUp(EquipData data)
    {
        if (data == null)
            return;

        if (!StaticFunction.OpenContentsInfo(OpenContentID.EQUIP_SOCKETUP_QUEST))
        {
            StaticFunction.OpenContentsToastMessage(OpenContentID.EQUIP_SOCKETUP_QUEST);
            return;
        }

        WindowSocketUp window = WindowManager.instance.PushWindow<WindowSocketUp>();
        window.Init(data);
        window.UpDateMeterCore(false);
    }

    /// <summary>
    /// Called by the diff popup's accessory radio group when the player switches slot. Index 0
    /// targets the first accessory slot and any other index the second. The item worn in that slot
    /// is found among the grid rows and set as the new before item. Nothing changes when the radio
    /// group is missing or hidden.
    /// </summary>
    public void ChangeAccessorySlotInfo()
    {
        if (_itemDiffPopupWindow.beforePopupWindow.uiAccSlotRadioBoxGroup == null)
            return;

        if (_itemDiffPopupWindow.beforePopupWindow.uiAccSlotRadioBoxGroup.gameObject.activeSelf == false)
            return;

        // The selected radio index decides which accessory slot's item becomes the before side.
        int selectIndex = _itemDiffPopupWindow.beforePopupWindow.uiAccSlotRadioBoxGroup.GetSelectCheckBoxIndex();

        int accPartsIndex = (int)CharacterEquipParts.Accessory - 1;

        bool isEnableAccessorySlot = false;
        if (selectIndex != 0)
        {
            isEnableAccessorySlot = 2 <= _characterData.GetPromotionData().openSlotAccessory;
            accPartsIndex = (int)CharacterEquipParts.Accessory2 - 1;
        }

        if (_tempEquipItemSet.partsList[accPartsIndex].IsValid() || null != _listView)
        {
            // Returns when the before item is already the one worn in the chosen slot.
            if (_itemDiffPopupWindow.beforePopupWindow.equipData.guid == _tempEquipItemSet.partsList[accPartsIndex])
                return;

            List<ListItemData> itemList = _listView.GetItemDatas();
            for (int i = 0; i < itemList.Count; i++)
            {
                EquipData otherEquipData = ((InventoryEquipItemData)itemList[i]).info;

                if (otherEquipData == null)
                    continue;

                if (otherEquipData.guid != _tempEquipItemSet.partsList[accPartsIndex])
                    continue;

                _itemDiffPopupWindow.SetUpdateBeforeEquipData(otherEquipData);
                break;
            }
        }
    }

    /// <summary>
    /// Maps an item to its index in _tempEquipItemSet, which is the part value minus one. An
    /// accessory instead takes the second accessory index when that slot is open and the first
    /// holds a different item. Example: with openSlotAccessory 2 and accessory X in the first slot,
    /// equipping accessory Y returns the next index, while equipping X again returns the first.
    /// </summary>
    int GetEquipSlotIndex(EquipData equipData)
    {
        int index = (int)equipData.equipBaseTable.equipSlotType - 1;

        if (equipData.equipBaseTable.equipSlotType == CharacterEquipParts.Accessory)
        {
            bool isEnableAccessorySlot = 2 <= _characterData.GetPromotionData().openSlotAccessory;
            if (isEnableAccessorySlot)
            {
                if (_tempEquipItemSet.partsList[index].IsValid() && equipData.guid != _tempEquipItemSet.partsList[index])
                    index++;
            }
        }

        return index;
    }

    // InventoryItemDiffPopupWindow, InventoryItemInfoPopupWindow
    public void CloseAllPopup()
    {
        // Hides the diff popup and the info popup, whichever is showing.
        if (_itemDiffPopupWindow.gameObject.activeSelf)
            _itemDiffPopupWindow.gameObject.SetActive(false);

        if (_itemInfoPopupWindow.gameObject.activeSelf)
            _itemInfoPopupWindow.gameObject.SetActive(false);
    }

    /// <summary>
    /// Closes at most one popup per call, diff first, and returns true if it closed one, so a
    /// caller can close popups one layer at a time.
    /// </summary>
    public bool ClosePopup()
    {
        if (_itemDiffPopupWindow.gameObject.activeSelf)
        {
            _itemDiffPopupWindow.gameObject.SetActive(false);
            return true;
        }

        if (_itemInfoPopupWindow.gameObject.activeSelf)
        {
            _itemInfoPopupWindow.gameObject.SetActive(false);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Equip button handler of the info popup. itemData may be equipment or an avatar and each
    /// branch runs after its own type test; both popups close afterwards. Accessories go through
    /// the owner confirmation with the slot from GetEquipSlotIndex, while other equipment is set at
    /// once through SetEquipItem without that confirmation.
    /// </summary>
    public void OnSetEquipItem(object itemData)
    {
        EquipData equipData = itemData as EquipData;
        if (equipData != null)
        {
            if (equipData.equipBaseTable.equipSlotType == CharacterEquipParts.Accessory)
            {
                SetEquipItemBeforeCheck(equipData, GetEquipSlotIndex(equipData));
            }
            else
                SetEquipItem(equipData);
        }

        // An avatar runs through its own owner confirmation before SetAfterAvatar.
        AvatarData avatarData = itemData as AvatarData;
        if (avatarData != null)
        {
            SetEquipAvatarItemBeforeCheck(avatarData);
        }

        // The popups close right away, even while a Yes/No confirmation is still open.
        CloseAllPopup();
    }

    /// <summary>
    /// Clear button handler: equipment clears by searching the temp set for its guid, and an avatar
    /// clears by its slot.
    /// </summary>
    public void OnClearEquipItem(object itemData)
    {
        EquipData equipData = itemData as EquipData;
        if (equipData != null)
        {
            ClearEquipItem(equipData);
        }

        AvatarData avatarData = itemData as AvatarData;
        if (avatarData != null)
        {
            ClearEquipAvatar(avatarData);
        }

        CloseAllPopup();
    }

    /// <summary>
    /// Writes the guid into the computed slot locally, then sends the change. The server reply
    /// later replaces the character's sets with the authoritative lists.
    /// </summary>
    void SetEquipItem(EquipData equipData)
    {
        int partsIndex = GetEquipSlotIndex(equipData);
        _tempEquipItemSet.partsList[partsIndex] = equipData.guid;

        OnEquipSet(equipData.guid, partsIndex);
    }

    /// <summary>
    /// Finds the slot holding the item, empties it locally and sends the default key for that slot.
    /// </summary>
    void ClearEquipItem(EquipData equipData)
    {
        int partsIndex = 0;

        for (int i = 0; i < _tempEquipItemSet.partsList.Count; i++)
        {
            if (_tempEquipItemSet.partsList[i] != equipData.guid)
                continue;

            partsIndex = i;
            break;
        }

        _tempEquipItemSet.partsList[partsIndex] = EquipmentKeyType.DefaultValue;

        OnEquipSet(EquipmentKeyType.DefaultValue, partsIndex);
    }

    /// <summary>
    /// Turns off the equip mark on the avatar's grid row at once, then empties the avatar slot
    /// locally and sends the change. Rows are cast to InventoryAvatarListItem, so this expects the
    /// avatar grid.
    /// </summary>
    void ClearEquipAvatar(AvatarData avatarData)
    {
        int partsIndex = (int)avatarData.avatarTable.equipSlotType - 1;

        if (_tempAvatarItemSet.partsList[partsIndex].IsValid() || null != _listView)
        {
            List<ListItem> itemList = _listView.GetItems();
            for (int i = 0; i < itemList.Count; i++)
            {
                UIAvatarIcon avatarIcon = ((InventoryAvatarListItem)itemList[i]).avatarIcon;

                if (avatarIcon.GetAvatarData() == null)
                    continue;

                if (avatarIcon.GetAvatarData().guid != avatarData.guid)
                    continue;

                avatarIcon.SetActiveEquipIcon(false, CharacterClassType.NONE);
                break;
            }
        }

        // The slot is the avatar part minus one, taken from the avatar's table.
        _tempAvatarItemSet.partsList[partsIndex] = AvatarKeyType.DefaultValue;
        OnAvatarSet(AvatarKeyType.DefaultValue, partsIndex);
    }

    /// <summary>
    /// Equip button on the after side of the diff popup. For accessories the slot is the first
    /// accessory index plus the radio group's selected index, so index 1 picks the next slot; a -1
    /// from the group keeps the first slot. Other equipment uses the part value minus one, and both
    /// paths go through the owner confirmation.
    /// </summary>
    public void OnSetAfterItem(object itemData)
    {
        EquipData equipData = itemData as EquipData;
        int partsIndex;
        if (equipData != null)
        {
            if (equipData.equipBaseTable.equipSlotType == CharacterEquipParts.Accessory)
            {
                partsIndex = (int)CharacterEquipParts.Accessory - 1;
                if (_itemDiffPopupWindow.beforePopupWindow.uiAccSlotRadioBoxGroup.GetSelectCheckBoxIndex() != -1)
                    partsIndex += _itemDiffPopupWindow.beforePopupWindow.uiAccSlotRadioBoxGroup.GetSelectCheckBoxIndex();

                SetEquipItemBeforeCheck(equipData, partsIndex);
            }
            else
                SetEquipItemBeforeCheck(equipData);
        }

        AvatarData avatarData = itemData as AvatarData;
        if (avatarData != null)
        {
            SetEquipAvatarItemBeforeCheck(avatarData);
        }

        CloseAllPopup();
    }

    /// <summary>
    /// If the item belongs to another character, asks Yes/No and equips only on Yes; otherwise it
    /// equips at once. A partIndex of -1 means the part value minus one.
    /// </summary>
    void SetEquipItemBeforeCheck(EquipData equipData, int partIndex = -1)
    {
        CharacterData selectCharacterData = GetSelectedCharacterData();
        if (partIndex == -1)
            partIndex = (int)equipData.equipBaseTable.equipSlotType - 1;

        // A valid characterGUID different from the selected character means another character
        // wears the item. The server reply then names that character so OnRecvEquipSet can update
        // its sets.
        if (equipData != null &&
                equipData.characterGUID.IsValid() &&
                equipData.characterGUID != selectCharacterData.guid)
        {
            PopupManager.instance.ShowTwobuttonPopup(
                TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_Popup_YesNo_EquipItem"),
                TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_Common_Yes"),
                delegate ()
                {
                    SetAfterItem(equipData, partIndex);
                },
                TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_Common_No"),
                null
            );
        }
        else
            SetAfterItem(equipData, partIndex);
    }

    void SetAfterItem(EquipData equipData, int partIndex)
    {
        // The local slot is written before sending, so the icons and popups here reflect the
        // choice while the request is pending.
        _tempEquipItemSet.partsList[partIndex] = equipData.guid;

        OnEquipSet(equipData.guid, partIndex);
    }

    void SetEquipAvatarItemBeforeCheck(AvatarData avatarData)
    {
        CharacterData selectCharacterData = GetSelectedCharacterData();

        if (avatarData != null &&
                avatarData.characterGUID.IsValid() &&
                avatarData.characterGUID != selectCharacterData.guid)
        {
            PopupManager.instance.ShowTwobuttonPopup(
                TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_Popup_YesNo_EquipItem"),
                TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_Common_Yes"),
                delegate ()
                {
                    SetAfterAvatar(avatarData);
                },
                TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_Common_No"),
                null
            );
        }
        else
            SetAfterAvatar(avatarData);
    }

    void SetAfterAvatar(AvatarData avatarData)
    {
        // Avatar slot index is the avatar part value minus one.
        int partsIndex = (int)avatarData.avatarTable.equipSlotType - 1;
        _tempAvatarItemSet.partsList[partsIndex] = avatarData.guid;
        OnAvatarSet(avatarData.guid, partsIndex);
    }

    public void OnEquipSet(EquipmentKeyType equipItemID, int equipPartIndex)
    {
        // Sends one slot change for the selected character's active equip set, with OnRecvEquipSet
        // as the reply handler. ClearEquipItem passes the default key here.
        MetaNetworkManager.SendEquipSet(new ApiClient.OnRecvHandler(OnRecvEquipSet), _characterData.GUID, _characterData.selectEquipItemSetIndex, equipItemID, equipPartIndex);
    }

    /// <summary>
    /// Applies the server's answer to an equip change. Every equip set of the selected character is
    /// replaced from the reply, and the new item is marked as part of the active set. If another
    /// character lost the item, its sets are replaced and it is notified. Owner fields are then
    /// updated, and the character window and the grid are refreshed.
    /// </summary>
    public void OnRecvEquipSet(object req, ApiClient client)
    {
        MetaNetworkManager.Log.Invoke(client.debugLogString);
        Overlay.instance.DeactivateLoadingIndicatorReq(req);

        // The request object also carries the response, so it is cast to PktEquipSet to read the
        // reply.
        PktEquipSet reply = ((PktEquipSet)req);

        PlayerData playerData = GameManager.instance.playerData;
        CharacterData characterData = GetSelectedCharacterData();

        // Both items are looked up before the sets change. Either may be null, for example when
        // the slot was empty before the change.
        EquipData curEquipData = playerData.GetEquipData(reply.response.EquipItemID);
        EquipData preEquipData = playerData.GetEquipData(reply.response.PreEquipItemID);

        // 장비 조각들의 guid가 바뀌어야 한다
        for (int i = 0; i < reply.response.EquipItemData.Count; i++)
        {
            // A new EquipItemSet wraps each reply list, and sets are stored by their index in the
            // reply.
            EquipItemSet equipItemSet = new EquipItemSet();
            equipItemSet.partsList = reply.response.EquipItemData[i];
            characterData.SetEquipItemSet(i, equipItemSet);

            // The membership flag is raised only for the active set index, and only when the new
            // item appears in it.
            if (_characterData.selectEquipItemSetIndex == i)
            {
                for (int j = 0; j < equipItemSet.partsList.Count; j++)
                {
                    if (curEquipData != null && equipItemSet.partsList[j] == reply.response.EquipItemID)
                        curEquipData.isEquipInSet[i] = true;
                }
            }
        }

        // UnequipCharacterGUID names the character the item was taken from; an unknown or empty
        // key gives null and this block is skipped.
        CharacterData otherCharacter = playerData.GetCharacterData(reply.response.UnequipCharacterGUID);
        if (otherCharacter != null)
        {
            for (int i = 0; i < reply.response.UnequipEquipmentSet.Count; i++)
            {
                EquipItemSet equipItemSet = new EquipItemSet();
                equipItemSet.partsList = reply.response.UnequipEquipmentSet[i];
                otherCharacter.SetEquipItemSet(i, equipItemSet);
            }

            otherCharacter.OnChangedEquip();
        }

        // The new item takes the replying GUID as owner and the selected character's class.
        if (curEquipData != null)
        {
            curEquipData.characterGUID = reply.response.GUID;
            curEquipData.characterClassType = _characterData.classType;
        }

        // The replaced item leaves the active set. It loses its owner only when no set index below
        // MaxCharacterEquipItemSet still holds it. Example: with three sets and the item still in
        // set 2 after leaving set 0, the owner is kept.
        if (preEquipData != null)
        {
            preEquipData.isEquipInSet[_characterData.selectEquipItemSetIndex] = false;

            bool isEquipCharacter = false;

            int maxEquipItemSetIndex = TableManager.instance.GetTable<GameSetupTable>().MaxCharacterEquipItemSet;
            for (int j = 0; j < maxEquipItemSetIndex; j++)
            {
                if (preEquipData.isEquipInSet[j])
                {
                    isEquipCharacter = true;
                    break;
                }
            }

            if (!isEquipCharacter)
                preEquipData.characterGUID = CharacterKeyType.DefaultValue;
        }

        // The character window is refreshed first, then the grid is re-sorted so equip marks and
        // the in-set ordering follow the new state.
        WindowCharacterEquip_New window = WindowManager.instance.GetWindow<WindowCharacterEquip_New>();
        window.RefreshCharacterWindow(INVENTORY_TYPE.EQUIP);

        if (null != _listView)
        {
            List<ListItemData> itemList = _listView.GetItemDatas();
            itemList.Sort(SortEquip);

            for (int i = 0; i < itemList.Count; i++)
                itemList[i].index = i;

            _listView.Redraw();
        }

        // In simulation mode the equip window is told that equipment changed.
        if (GameTestProperty.bSimulationMode)
            WindowCharacterEquip_New.IsEquipChanged = true;
    }

    /// <summary>
    /// Replaces only the set named by EquipmentSetIndex for the character in the reply, and returns
    /// quietly when that character is unknown.
    /// </summary>
    public void OnRecvOtherCharacterEquipSet(object req, ApiClient client)
    {
        MetaNetworkManager.Log.Invoke(client.debugLogString);
        Overlay.instance.DeactivateLoadingIndicatorReq(req);

        PktEquipSet reply = ((PktEquipSet)req);

        CharacterData characterData = GameManager.instance.playerData.GetCharacterData(reply.response.GUID);
        if (characterData == null)
            return;

        EquipItemSet equipItemSet = new EquipItemSet();
        equipItemSet.partsList = reply.response.EquipItemData[reply.response.EquipmentSetIndex];
        characterData.SetEquipItemSet(reply.response.EquipmentSetIndex, equipItemSet);
    }

    /// <summary>
    /// Replaces every equip set of the named character from the reply; unknown characters are
    /// ignored.
    /// </summary>
    public void OnRecvUnEquipSet(object req, ApiClient client)
    {
        MetaNetworkManager.Log.Invoke(client.debugLogString);
        Overlay.instance.DeactivateLoadingIndicatorReq(req);

        PktUnEquipSet reply = ((PktUnEquipSet)req);

        CharacterData characterData = GameManager.instance.playerData.GetCharacterData(reply.response.GUID);
        if (characterData == null)
            return;

        for (int i = 0; i < reply.response.EquipItemData.Count; i++)
        {
            EquipItemSet equipItemSet = new EquipItemSet();
            equipItemSet.partsList = reply.response.EquipItemData[i];
            characterData.SetEquipItemSet(i, equipItemSet);
        }
    }

    /// <summary>
    /// Stores the sort choice and rebuilds the unfiltered grid through SetInventoryItem, keeping
    /// the current blind list and shown-equipped flag.
    /// </summary>
    public void SortEquipInventory(CharacterEquipParts partsType, CharacterClassType classType, EquipSortType sortType, IconDisplayType displayType, ElementalType elementalType, bool isDescending)
    {
        _setEquipInventoryProperty.partsType = partsType;
        _setEquipInventoryProperty.sortType = sortType;
        _setEquipInventoryProperty.isDescending = isDescending;

        _equipSortType = sortType;
        _isEquipSortDescending = isDescending;

        SetInventoryItem(_blindList, partsType, classType, displayType, elementalType, _lastShowEquippedItem);
    }

    /// <summary>
    /// Stores the filter masks and sort choice, then rebuilds through the filtering path with the
    /// current blind list.
    /// </summary>
    public void FilterEquipInventory(int filterClassType, FilterCharacterEquipParts partsType, FilterElementalType elementalType, EquipSortType sortType, bool isDescending)
    {
        _setEquipInventoryProperty.isDescending = isDescending;

        _setEquipInventoryProperty.filter_ClassType = filterClassType;
        _setEquipInventoryProperty.filter_EquipPartsType = partsType;
        _setEquipInventoryProperty.filter_ElementalType = elementalType;
        _setEquipInventoryProperty.sortType = sortType;

        _equipSortType = sortType;
        _isEquipSortDescending = isDescending;

        SetFilterInventoryItem(_lastShowEquippedItem, _blindList);
    }

    /// <summary>
    /// Registers ten row paths with the window manager under fixed names. i = 0 gives
    /// CHAR_EQUIP_LIST_ITEM_01 for Scroll View/ListItem0, up to CHAR_EQUIP_LIST_ITEM_10 for
    /// ListItem9.
    /// </summary>
    void RegisterGridUIObjects()
    {
        for (int i = 0; i < 10; ++i)
        {
            WindowManager.instance.RegisterNewSceneUIObject(this.gameObject, string.Format("CHAR_EQUIP_LIST_ITEM_{0:D2}", (i + 1)), "Scroll View/ListItem" + i, false);
        }
    }

    /// <summary>
    /// Returns the row data at the given position of the current grid, so it needs a built list.
    /// </summary>
    public ListItemData GetListViewItemData(int _index){
        return _listView.GetItemData(_index);
    }
    /// <summary>
    /// Three-way compare used by every comparer here. It returns 0 when equal, otherwise -1 to put
    /// a first. Ascending (3,5) gives -1 and descending (3,5) gives 1. Flags are passed as 0 or 1,
    /// so descending puts the 1s, the true cases, first.
    /// </summary>
    int SortIndex(int a, int b, bool isDescending = false)
    {
        if (a == b) return 0;

        if (isDescending) return a >= b ? -1 : 1;

        return a <= b ? -1 : 1;
    }

    /// <summary>
    /// Slot order used as a late tie-breaker: main weapon 1 through boots 7, both accessory slots
    /// share 8, and parts not listed get 0, which sorts them before everything else.
    /// </summary>
    int SortEquipSlotTypeValue(CharacterEquipParts parts)
    {
        switch (parts)
        {
            case CharacterEquipParts.MainWeapon:
                return 1;
            case CharacterEquipParts.SubWeapon:
                return 2;
            case CharacterEquipParts.Helmet:
                return 3;
            case CharacterEquipParts.Armor:
                return 4;
            case CharacterEquipParts.Pants:
                return 5;
            case CharacterEquipParts.Glove:
                return 6;
            case CharacterEquipParts.Boots:
                return 7;
            case CharacterEquipParts.Accessory:
            case CharacterEquipParts.Accessory2:
                return 8;
        }
        return 0;
    }

    /// <summary>
    /// Groups classes into families 1 to 4, followed by all-class as 5 and none as 6. In EQUIP and
    /// AVATAR_EQUIP with a known character class, an all-class item counts as that class, so it
    /// sorts with the character's own family. Example: for a warrior character an ALL_CLASS item
    /// yields 1 instead of 5.
    /// </summary>
    int SortMainClassTypeValue(CharacterClassType classtype)
    {
        if (_itemMenuType == ItemMenuType.EQUIP || _itemMenuType == ItemMenuType.AVATAR_EQUIP)
        {
            if (_setEquipInventoryProperty.classType != CharacterClassType.NONE && classtype == CharacterClassType.ALL_CLASS)
                classtype = _setEquipInventoryProperty.classType;
        }

        // Each family's _ALL value and its three classes share one number, so they tie here and
        // are split later by SortClassTypeValue.
        switch (classtype)
        {
            case CharacterClassType.WARRIOR_ALL:
            case CharacterClassType.WARRIOR:
            case CharacterClassType.BERSERKER:
            case CharacterClassType.MERCENARY:
                return 1;
            case CharacterClassType.ARCHER_ALL:
            case CharacterClassType.ARCHER:
            case CharacterClassType.HUNTER:
            case CharacterClassType.SCOUT:
                return 2;
            case CharacterClassType.CLERIC_ALL:
            case CharacterClassType.CLERIC:
            case CharacterClassType.PRIEST:
            case CharacterClassType.INQUISITOR:
                return 3;
            case CharacterClassType.SORCERESS_ALL:
            case CharacterClassType.SORCERESS:
            case CharacterClassType.ELEMENTALIST:
            case CharacterClassType.CYPHER:
                return 4;
            case CharacterClassType.ALL_CLASS:
                return 5;
            case CharacterClassType.NONE:
                return 6;
        }
        return 0;
    }

    /// <summary>
    /// Fine class order: inside each family the three classes come before the family's _ALL value,
    /// and ALL_CLASS is 17. Values not listed give 0.
    /// </summary>
    int SortClassTypeValue(CharacterClassType classtype)
    {
        switch (classtype)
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
            case CharacterClassType.NONE: return 14;
        }
        return 0;
    }



    /// <summary>
    /// Comparer for SELECT_LEVELUP. Empty rows go last, then the base item, selected materials and
    /// new items come first. When neither item is the base, items whose burning options share an
    /// OptionId with the base come next, then unowned before owned items. Items with burning
    /// options come first if the base is at max level with burning options left, then those
    /// matching the base's slot and element, and CommonSortEquip decides the rest.
    /// _selectedBaseEquipData is read throughout, so a base item has to be set before this comparer
    /// runs.
    /// </summary>
    int SortSelectedEquipData(ListItemData itemDataA, ListItemData itemDataB)
    {
        EquipData equipData_A = ((InventoryEquipItemData)itemDataA).info;
        EquipData equipData_B = ((InventoryEquipItemData)itemDataB).info;
        int value = 0;

        if (equipData_A == null || equipData_B == null)
        {
            // For empty padding rows, real items map to 0 and null to 1, so ascending order puts
            // real items first.
            value = SortIndex(equipData_A != null ? 0 : 1, equipData_B != null ? 0 : 1);
            return value;
        }

        // Descending with 0/1 flags places the base item, then selected materials, then new items
        // at the top.
        value = SortIndex(equipData_A.isSelectBaseData ? 1 : 0, equipData_B.isSelectBaseData ? 1 : 0, true);
        if (value != 0)
            return value;

        value = SortIndex(equipData_A.isSelectedData ? 1 : 0, equipData_B.isSelectedData ? 1 : 0, true);
        if (value != 0)
            return value;

        value = SortIndex(equipData_A.isNewItem ? 1 : 0, equipData_B.isNewItem ? 1 : 0, true);
        if (value != 0)
            return value;

        // The burning-option match is skipped when either item is the base item.
        if (!equipData_A.isSelectBaseData && !equipData_B.isSelectBaseData)
        {
            bool isEquipIdA = false;
            // isEquipIdA becomes true if any burning option on A has the same OptionId as any
            // option on the base item.
            if (equipData_A.equipBaseTable.isBurningOptionItem)
            {
                for (int i = 0; i < equipData_A._equipOptions.Count; i++)
                {
                    if (equipData_A._equipOptions[i].Burning)
                    {
                        JsonEquipOptions findEquipOption = _selectedBaseEquipData._equipOptions.Find(x => x.OptionId == equipData_A._equipOptions[i].OptionId);
                        if (findEquipOption != null)
                        {
                            isEquipIdA = true;
                        }
                    }
                }
            }

            bool isEquipIdB = false;
            if (equipData_B.equipBaseTable.isBurningOptionItem)
            {
                for (int i = 0; i < equipData_B._equipOptions.Count; i++)
                {
                    if (equipData_B._equipOptions[i].Burning)
                    {
                        JsonEquipOptions findEquipOption = _selectedBaseEquipData._equipOptions.Find(x => x.OptionId == equipData_B._equipOptions[i].OptionId);
                        if (findEquipOption != null)
                        {
                            isEquipIdB = true;
                        }
                    }
                }
            }

            value = SortIndex(isEquipIdA ? 1 : 0, isEquipIdB ? 1 : 0, true);
            if (value != 0)
                return value;
        }

        // A valid owner maps to 1, so ascending order lists unowned items before worn ones.
        value = SortIndex(!equipData_A.characterGUID.IsValid() ? 0 : 1, !equipData_B.characterGUID.IsValid() ? 0 : 1);
        if (value != 0)
            return value;

        // 레벨업 인 경우
        if (_selectedBaseEquipData.IsMaxLevel() && !_selectedBaseEquipData.IsMaxBurningOptionAll())
        {
            // This key only applies while the base is at max level with burning options left; it
            // puts materials that have burning options first.
            int IsHaveBurningOption_A = equipData_A.IsHaveBurningOption() ? 1 : 0;
            int IsHaveBurningOption_B = equipData_B.IsHaveBurningOption() ? 1 : 0;
            value = SortIndex(IsHaveBurningOption_A, IsHaveBurningOption_B, true);
            if (value != 0)
                return value;
        }

        // Same-slot and then same-element materials as the base come first, each as a 0/1 flag in
        // descending order.
        int equipSlot_A = equipData_A.equipBaseTable.equipSlotType == _selectedBaseEquipData.equipBaseTable.equipSlotType ? 1 : 0;
        int equipSlot_B = equipData_B.equipBaseTable.equipSlotType == _selectedBaseEquipData.equipBaseTable.equipSlotType ? 1 : 0;
        value = SortIndex(equipSlot_A, equipSlot_B, true);
        if (value != 0)
            return value;

        int equipElement_A = equipData_A.equipBaseTable.elementalType == _selectedBaseEquipData.equipBaseTable.elementalType ? 1 : 0;
        int equipElement_B = equipData_B.equipBaseTable.elementalType == _selectedBaseEquipData.equipBaseTable.elementalType ? 1 : 0;
        value = SortIndex(equipElement_A, equipElement_B, true);
        if (value != 0)
            return value;

        return CommonSortEquip(equipData_A, equipData_B);
    }

    /// <summary>
    /// General comparer for equipment rows. Empty rows go last. In the material-pick modes the base
    /// item comes first, and then new items. A per-mode block of keys follows, and CommonSortEquip
    /// decides the remaining ties.
    /// </summary>
    int SortEquip(ListItemData itemDataA, ListItemData itemDataB)
    {
        EquipData equipData_A = ((InventoryEquipItemData)itemDataA).info;
        EquipData equipData_B = ((InventoryEquipItemData)itemDataB).info;
        int value = 0;

        if (equipData_A == null || equipData_B == null)
        {
            value = SortIndex(equipData_A != null ? 0 : 1, equipData_B != null ? 0 : 1);
            return value;
        }

        // The base-first rule applies in SELECT_RARITYUP, SELECT_SOCKET1, GRADEUP_TIERUP and
        // SELECT_PROMOTIONUP.
        if (_itemMenuType == ItemMenuType.SELECT_RARITYUP || _itemMenuType == ItemMenuType.SELECT_SOCKET1 || _itemMenuType == ItemMenuType.GRADEUP_TIERUP || _itemMenuType == ItemMenuType.SELECT_PROMOTIONUP) // 등급업소재 선택 
        {
            value = SortIndex(equipData_A.isSelectBaseData ? 1 : 0, equipData_B.isSelectBaseData ? 1 : 0, true);
            if (value != 0)
                return value;
        }

        value = SortIndex(equipData_A.isNewItem ? 1 : 0, equipData_B.isNewItem ? 1 : 0, true);
        if (value != 0)
            return value;

        switch (_itemMenuType)
        {
            // Socket modes: items with gem options first, accessories after everything else, then
            // worn items before unworn ones.
            case ItemMenuType.SOCKET:
            case ItemMenuType.SELECT_SOCKET1:
                {
                    value = SortIndex(equipData_A.gemOptions.Count > 0 ? 1 : 0, equipData_B.gemOptions.Count > 0 ? 1 : 0, true);
                    if (value != 0)
                        return value;

                    // 랜덤 소켓창이 리스트의 가장 하단으로 정렬
                    int index_A = (equipData_A.equipBaseTable.equipSlotType == CharacterEquipParts.Accessory) ? 1 : 0;
                    int index_B = (equipData_B.equipBaseTable.equipSlotType == CharacterEquipParts.Accessory) ? 1 : 0;
                    // An accessory maps to 1, and ascending order moves it below the other items.
                    value = SortIndex(index_A, index_B, false);
                    if (value != 0)
                        return value;

                    value = SortIndex(!equipData_A.characterGUID.IsValid() ? 0 : 1, !equipData_B.characterGUID.IsValid() ? 0 : 1, true);
                    if (value != 0)
                        return value;

                    break;
                }
            // Grade modes: maxed items (not at max grade 0) last, items that can still grade up
            // first, accessories after the rest, and items worn by a character before unworn ones.
            case ItemMenuType.GRADEUP:
            case ItemMenuType.GRADEUP_TIERUP:
                {
                    // 등급업 최대 등급이 아닌 아이템
                    value = SortIndex((equipData_A.GetMaxGrade() == 0 || !equipData_A.IsMaxGrade()) ? 0 : 1, (equipData_B.GetMaxGrade() == 0 || !equipData_B.IsMaxGrade()) ? 0 : 1);
                    if (value != 0)
                        return value;

                    // 등급 업이 가능한 아이템
                    value = SortIndex((equipData_A.GetMaxGrade() == 0 || equipData_A.IsMaxGrade()) ? 0 : 1, (equipData_B.GetMaxGrade() == 0 || equipData_B.IsMaxGrade()) ? 0 : 1, true);
                    if (value != 0)
                        return value;

                    // 랜덤 소켓창이 리스트의 가장 하단으로 정렬
                    int index_A = (equipData_A.equipBaseTable.equipSlotType == CharacterEquipParts.Accessory) ? 1 : 0;
                    int index_B = (equipData_B.equipBaseTable.equipSlotType == CharacterEquipParts.Accessory) ? 1 : 0;
                    value = SortIndex(index_A, index_B);
                    if (value != 0)
                        return value;

                    // 케릭터에 장착된 아이템 아래로 정렬
                    value = SortIndex(!equipData_A.characterGUID.IsValid() ? 0 : 1, !equipData_B.characterGUID.IsValid() ? 0 : 1, true);
                    if (value != 0)
                        return value;

                    break;
                }
            // Rarity modes: items at max rarity go last, items at max level that can still raise
            // rarity come first, then accessories sort below and worn items before unworn.
            case ItemMenuType.RARITYUP:
            case ItemMenuType.SELECT_RARITYUP:
                {
                    // 최대 등급 여부로 맨 아래로 정렬
                    value = SortIndex(!equipData_A.IsMaxRarity() ? 0 : 1, !equipData_B.IsMaxRarity() ? 0 : 1);
                    if (value != 0)
                        return value;

                    // 최대 등급이 아니고 등급업 가능한 것으로 정렬
                    value = SortIndex((!equipData_A.IsMaxLevel() || equipData_A.IsMaxRarity()) ? 0 : 1, (!equipData_B.IsMaxLevel() || equipData_B.IsMaxRarity()) ? 0 : 1, true);
                    if (value != 0)
                        return value;

                    // 랜덤 소켓창이 리스트의 가장 하단으로 정렬
                    int index_A = (equipData_A.equipBaseTable.equipSlotType == CharacterEquipParts.Accessory) ? 1 : 0;
                    int index_B = (equipData_B.equipBaseTable.equipSlotType == CharacterEquipParts.Accessory) ? 1 : 0;
                    value = SortIndex(index_A, index_B);
                    if (value != 0)
                        return value;

                    // 케릭터에 장착된 아이템 아래로 정렬
                    value = SortIndex(!equipData_A.characterGUID.IsValid() ? 0 : 1, !equipData_B.characterGUID.IsValid() ? 0 : 1, true);
                    if (value != 0)
                        return value;

                    break;
                }
            // LEVELUP: items with max level and all burning options maxed go last, accessories
            // next to last, and worn items before unworn.
            case ItemMenuType.LEVELUP:
                {
                    // 레벨업 불가능한 것으로 정렬
                    value = SortIndex((equipData_A.IsMaxLevel() && equipData_A.IsMaxBurningOptionAll()) ? 1 : 0, (equipData_B.IsMaxLevel() && equipData_B.IsMaxBurningOptionAll()) ? 1 : 0);
                    if (value != 0)
                        return value;

                    // 랜덤 소켓창이 리스트의 가장 하단으로 정렬
                    int index_A = (equipData_A.equipBaseTable.equipSlotType == CharacterEquipParts.Accessory) ? 1 : 0;
                    int index_B = (equipData_B.equipBaseTable.equipSlotType == CharacterEquipParts.Accessory) ? 1 : 0;
                    value = SortIndex(index_A, index_B);
                    if (value != 0)
                        return value;

                    // 케릭터에 장착된 아이템 아래로 정렬
                    value = SortIndex(!equipData_A.characterGUID.IsValid() ? 0 : 1, !equipData_B.characterGUID.IsValid() ? 0 : 1, true);
                    if (value != 0)
                        return value;

                    break;
                }
            // SELECT_LEVELUP through this comparer: base first, then unowned before owned.
            case ItemMenuType.SELECT_LEVELUP:
                {
                    value = SortIndex(equipData_A.isSelectBaseData ? 1 : 0, equipData_B.isSelectBaseData ? 1 : 0, true);
                    if (value != 0)
                        return value;

                    value = SortIndex(!equipData_A.characterGUID.IsValid() ? 0 : 1, !equipData_B.characterGUID.IsValid() ? 0 : 1);
                    if (value != 0)
                        return value;

                    break;
                }
            // EQUIP: with a known character class, items that class can wear, or all-class items,
            // come before items for other classes.
            case ItemMenuType.EQUIP:
                {
                    if (_setEquipInventoryProperty.classType != CharacterClassType.NONE)
                    {
                        int compareEquipClass_A = (equipData_A.equipBaseTable.equipClass != CharacterClassType.ALL_CLASS && !StaticFunction.CompareCharacterClassType(equipData_A.equipBaseTable.equipClass, _setEquipInventoryProperty.classType)) ? 0 : 1;
                        int compareEquipClass_B = (equipData_B.equipBaseTable.equipClass != CharacterClassType.ALL_CLASS && !StaticFunction.CompareCharacterClassType(equipData_B.equipBaseTable.equipClass, _setEquipInventoryProperty.classType)) ? 0 : 1;
                        value = SortIndex(compareEquipClass_A, compareEquipClass_B, true);
                        if (value != 0)
                            return value;
                    }
                }
                break;
            // EQUIP_SELL: unowned first, classed before classless, then lower rank first.
            case ItemMenuType.EQUIP_SELL:
                {
                    // 케릭터에 장착된 아이템 아래로 정렬
                    value = SortIndex(!equipData_A.characterGUID.IsValid() ? 0 : 1, !equipData_B.characterGUID.IsValid() ? 0 : 1);
                    if (value != 0)
                        return value;

                    value = SortIndex(equipData_A.equipBaseTable.equipClass != CharacterClassType.NONE ? 0 : 1, equipData_B.equipBaseTable.equipClass != CharacterClassType.NONE ? 0 : 1);
                    if (value != 0)
                        return value;

                    value = SortIndex(equipData_A.equipBaseTable.equipRank, equipData_B.equipBaseTable.equipRank);
                    if (value != 0)
                        return value;
                }
                break;
            // EQUIP_BREAK: breakable items first, then classed items, then unowned before owned.
            case ItemMenuType.EQUIP_BREAK:
                {
                    // 부수기 아이템 위로 정렬
                    value = SortIndex(WindowEquipBreak.CanBreakEquipment(equipData_A) ? 0 : 1, WindowEquipBreak.CanBreakEquipment(equipData_B) ? 0 : 1);
                    if (value != 0)
                        return value;

                    value = SortIndex(equipData_A.equipBaseTable.equipClass != CharacterClassType.NONE ? 0 : 1, equipData_B.equipBaseTable.equipClass != CharacterClassType.NONE ? 0 : 1);
                    if (value != 0)
                        return value;

                    // 케릭터에 장착된 아이템 아래로 정렬
                    value = SortIndex(!equipData_A.characterGUID.IsValid() ? 0 : 1, !equipData_B.characterGUID.IsValid() ? 0 : 1);
                    if (value != 0)
                        return value;
                }
                break;
            // Promotion modes: items with a promotion target first, and among those the ones at
            // max rarity and level first. Accessories go below, and classed items come before
            // classless ones.
            case ItemMenuType.PROMOTIONUP:
            case ItemMenuType.SELECT_PROMOTIONUP:
                {
                    // promotion 베이스 장비 아닌 것 아래로 정렬
                    value = SortIndex(equipData_A.equipBaseTable.promotionTargetID != 0 ? 0 : 1, equipData_B.equipBaseTable.promotionTargetID != 0 ? 0 : 1);
                    if (value != 0)
                        return value;

                    // promotion 재료 장비 MAX 레벨 위로 정렬
                    value = SortIndex((equipData_A.equipBaseTable.promotionTargetID == 0 || !equipData_A.IsMaxRarity() || !equipData_A.IsMaxLevel()) ? 0 : 1, (equipData_B.equipBaseTable.promotionTargetID == 0 || !equipData_B.IsMaxRarity() || !equipData_B.IsMaxLevel()) ? 0 : 1, true);
                    if (value != 0)
                        return value;

                    // 랜덤 소켓창 리스트의 가장 하단으로 정렬
                    int index_A = (equipData_A.equipBaseTable.equipSlotType == CharacterEquipParts.Accessory) ? 1 : 0;
                    int index_B = (equipData_B.equipBaseTable.equipSlotType == CharacterEquipParts.Accessory) ? 1 : 0;
                    value = SortIndex(index_A, index_B);
                    if (value != 0)
                        return value;

                    value = SortIndex(equipData_A.equipBaseTable.equipClass != CharacterClassType.NONE ? 0 : 1, equipData_B.equipBaseTable.equipClass != CharacterClassType.NONE ? 0 : 1);
                    if (value != 0)
                        return value;
                }
                break;
        }

        return CommonSortEquip(equipData_A, equipData_B);
    }

    /// <summary>
    /// Shared tie-breaker for equipment. It compares class family, then the wearer's class outside
    /// EQUIP and EQUIP_SELL, and puts accessories last in SOCKET. In EQUIP, items in the active set
    /// whose class matches the wearer come first. Then the user's sort keys apply, followed by slot
    /// order, fine class order, element, and the equipment id as the final key.
    /// </summary>
    int CommonSortEquip(EquipData equipData_A, EquipData equipData_B)
    {
        int value = 0;

        value = SortIndex(SortMainClassTypeValue(equipData_A.equipBaseTable.equipClass), SortMainClassTypeValue(equipData_B.equipBaseTable.equipClass));
        if (value != 0)
            return value;

        if (_itemMenuType != ItemMenuType.EQUIP && _itemMenuType != ItemMenuType.EQUIP_SELL)
        {
            // Compares the enum values of the class recorded on the item at equip time.
            value = SortIndex((int)equipData_A.characterClassType, (int)equipData_B.characterClassType);
            if (value != 0)
                return value;
        }

        if (_itemMenuType == ItemMenuType.SOCKET)
        {
            int index_A = (equipData_A.equipBaseTable.equipSlotType == CharacterEquipParts.Accessory) ? 1 : 0;
            int index_B = (equipData_B.equipBaseTable.equipSlotType == CharacterEquipParts.Accessory) ? 1 : 0;

            value = SortIndex(index_A, index_B);
        }

        if (value != 0)
            return value;


        // True only when the item sits in the character's active set and is owned by this
        // character; a null _characterData makes it false.
        bool equipSetIn_A = _characterData != null && equipData_A.isEquipInSet[_characterData.selectEquipItemSetIndex] && equipData_A.characterGUID == _characterData.guid ? true : false;
        bool equipSetIn_B = _characterData != null && equipData_B.isEquipInSet[_characterData.selectEquipItemSetIndex] && equipData_B.characterGUID == _characterData.guid ? true : false;

        // The wearer class is looked up only for items in the active set, and NONE is used
        // otherwise.
        CharacterClassType cm_A = equipSetIn_A ? GameManager.instance.playerData.GetCharacterClass(equipData_A.characterGUID) : CharacterClassType.NONE;
        CharacterClassType cm_B = equipSetIn_B ? GameManager.instance.playerData.GetCharacterClass(equipData_B.characterGUID) : CharacterClassType.NONE;

        if (_itemMenuType == ItemMenuType.EQUIP)
        {
            // Accessories take the character's class and other items their own class before the
            // match test against the wearer class.
            CharacterClassType itemClass_A = (equipData_A.equipBaseTable.equipSlotType != CharacterEquipParts.Accessory) ? equipData_A.equipBaseTable.equipClass : _setEquipInventoryProperty.classType;
            CharacterClassType itemClass_B = (equipData_B.equipBaseTable.equipSlotType != CharacterEquipParts.Accessory) ? equipData_B.equipBaseTable.equipClass : _setEquipInventoryProperty.classType;
            int sameCharacterClassCnt_A = StaticFunction.CompareCharacterClassType(itemClass_A, cm_A) ? 1 : 0;
            int sameCharacterClassCnt_B = StaticFunction.CompareCharacterClassType(itemClass_B, cm_B) ? 1 : 0;
            value = SortIndex(sameCharacterClassCnt_A, sameCharacterClassCnt_B, true);
        }

        if (value != 0)
            return value;

        // The chosen sort keys run unless the mode is EQUIP and A is worn in the active set; in
        // that case ties go straight to slot order.
        if ((_itemMenuType != ItemMenuType.EQUIP || _itemMenuType != ItemMenuType.EQUIP) || !equipSetIn_A)
        {
            // Each sort type uses its own key first and the other three as tie-breakers, all in
            // the chosen direction. Example: RANK descending with ranks 5 and 3 returns -1, so the
            // rank 5 item comes first.
            switch (_equipSortType)
            {
                case EquipSortType.RANK:
                    value = SortIndex(equipData_A.equipBaseTable.equipRank, equipData_B.equipBaseTable.equipRank, _isEquipSortDescending);
                    if (value != 0)
                        return value;

                    value = SortIndex(equipData_A.rarity, equipData_B.rarity, _isEquipSortDescending);
                    if (value != 0)
                        return value;

                    value = SortIndex(equipData_A.grade, equipData_B.grade, _isEquipSortDescending);
                    if (value != 0)
                        return value;

                    value = SortIndex(equipData_A.level, equipData_B.level, _isEquipSortDescending);
                    if (value != 0)
                        return value;
                    break;
                case EquipSortType.RARITY:
                    value = SortIndex(equipData_A.rarity, equipData_B.rarity, _isEquipSortDescending);
                    if (value != 0)
                        return value;

                    value = SortIndex(equipData_A.equipBaseTable.equipRank, equipData_B.equipBaseTable.equipRank, _isEquipSortDescending);
                    if (value != 0)
                        return value;

                    value = SortIndex(equipData_A.grade, equipData_B.grade, _isEquipSortDescending);
                    if (value != 0)
                        return value;

                    value = SortIndex(equipData_A.level, equipData_B.level, _isEquipSortDescending);
                    if (value != 0)
                        return value;
                    break;
                case EquipSortType.LEVEL:
                    value = SortIndex(equipData_A.level, equipData_B.level, _isEquipSortDescending);
                    if (value != 0)
                        return value;

                    value = SortIndex(equipData_A.equipBaseTable.equipRank, equipData_B.equipBaseTable.equipRank, _isEquipSortDescending);
                    if (value != 0)
                        return value;

                    value = SortIndex(equipData_A.rarity, equipData_B.rarity, _isEquipSortDescending);
                    if (value != 0)
                        return value;

                    value = SortIndex(equipData_A.grade, equipData_B.grade, _isEquipSortDescending);
                    if (value != 0)
                        return value;
                    break;
                case EquipSortType.GRADE:
                    value = SortIndex(equipData_A.grade, equipData_B.grade, _isEquipSortDescending);
                    if (value != 0)
                        return value;

                    value = SortIndex(equipData_A.equipBaseTable.equipRank, equipData_B.equipBaseTable.equipRank, _isEquipSortDescending);
                    if (value != 0)
                        return value;

                    value = SortIndex(equipData_A.rarity, equipData_B.rarity, _isEquipSortDescending);
                    if (value != 0)
                        return value;

                    value = SortIndex(equipData_A.level, equipData_B.level, _isEquipSortDescending);
                    if (value != 0)
                        return value;
                    break;
            }
        }

        // Both accessory parts share slot value 8 here.
        value = SortIndex(SortEquipSlotTypeValue(equipData_A.equipBaseTable.equipSlotType), SortEquipSlotTypeValue(equipData_B.equipBaseTable.equipSlotType));
        if (value != 0)
            return value;

        value = SortIndex(SortClassTypeValue(equipData_A.equipBaseTable.equipClass), SortClassTypeValue(equipData_B.equipBaseTable.equipClass));
        if (value != 0)
            return value;

        value = SortIndex((int)equipData_A.equipBaseTable.elementalType, (int)equipData_B.equipBaseTable.elementalType);
        if (value != 0)
            return value;

        // The equipment id is the last key, so items with distinct ids always come out in a fixed
        // order.
        return SortIndex(equipData_A._equipmentId, equipData_B._equipmentId);
    }





    public void OnAvatarSet(AvatarKeyType avatartGUID, int avatarPartIndex)
    {
        // Sends one avatar slot change for the selected character's active avatar set, with
        // OnRecvAvatarSet as the reply handler.
        MetaNetworkManager.SendAvatarSet(new ApiClient.OnRecvHandler(OnRecvAvatarSet), _characterData.GUID, _characterData.selectAvatarItemSetIndex, avatartGUID, avatarPartIndex);
    }

    /// <summary>
    /// Applies an avatar change. All avatar sets of the selected character are replaced, and
    /// membership and owner flags are updated as for equipment; a character that lost the avatar
    /// gets its sets replaced. Then every slot of the reply's set that now holds a different valid
    /// avatar than prevAvatarItemSet gets show flag 1. prevAvatarItemSet is replaced and the flags
    /// are sent, and the UI refresh waits for OnRecvAvatarShowFlags.
    /// </summary>
    public void OnRecvAvatarSet(object req, ApiClient client)
    {
        MetaNetworkManager.Log.Invoke(client.debugLogString);
        Overlay.instance.DeactivateLoadingIndicatorReq(req);

        PktAvatarSet reply = ((PktAvatarSet)req);

        PlayerData playerData = GameManager.instance.playerData;
        CharacterData characterData = GetSelectedCharacterData();
        // The show flag set for the reply's set index is read before anything changes; it is
        // edited in place below and then sent to the server.
        AvatarShowFlagSet showFlagSet = characterData.avatarShowFlagSetData[reply.response.AvatarSetIndex];
        AvatarData curAvatarData = playerData.GetAvatarData(reply.response.AvatarID);
        AvatarData preAvatarData = playerData.GetAvatarData(reply.response.PreAvatarID);

        // 장비 조각들의 guid가 바뀌어야 한다
        for (int i = 0; i < reply.response.AvatarData.Count; i++)
        {
            // Each reply list becomes the character's avatar set at the same index.
            AvatarItemSet avatarItemSet = new AvatarItemSet();
            avatarItemSet.partsList = reply.response.AvatarData[i];
            characterData.SetAvatarItemSet(i, avatarItemSet);

            // The membership flag is set only for the active set index.
            if (_characterData.selectAvatarItemSetIndex == i)
            {
                for (int j = 0; j < avatarItemSet.partsList.Count; j++)
                {
                    if (curAvatarData != null && avatarItemSet.partsList[j] == reply.response.AvatarID)
                        curAvatarData.isAvatarInSet[i] = true;
                }
            }
        }

        CharacterData otherCharacter = playerData.GetCharacterData(reply.response.UnavatarCharacterGUID);
        if (otherCharacter != null)
        {
            for (int i = 0; i < reply.response.UnavatarAvatarSet.Count; i++)
            {
                AvatarItemSet avatarItemSet = new AvatarItemSet();
                avatarItemSet.partsList = reply.response.UnavatarAvatarSet[i];
                otherCharacter.SetAvatarItemSet(i, avatarItemSet);
            }

            otherCharacter.OnChangedAvatar();
        }

        if (curAvatarData != null)
        {
            curAvatarData.characterGUID = reply.response.GUID;
        }

        if (preAvatarData != null)
        {
            preAvatarData.isAvatarInSet[_characterData.selectAvatarItemSetIndex] = false;

            bool isEquipCharacter = false;

            // The loop bound is the equip set maximum from GameSetupTable, which is also used for
            // avatar sets.
            int maxAvatarItemSetIndex = TableManager.instance.GetTable<GameSetupTable>().MaxCharacterEquipItemSet;
            for (int j = 0; j < maxAvatarItemSetIndex; j++)
            {
                if (preAvatarData.isAvatarInSet[j])
                {
                    isEquipCharacter = true;
                    break;
                }
            }

            if (!isEquipCharacter)
                preAvatarData.characterGUID = CharacterKeyType.DefaultValue;
        }

        // The reply's own set index picks the list compared against prevAvatarItemSet.
        AvatarItemSet avatarItemSet1 = new AvatarItemSet();
        avatarItemSet1.partsList = reply.response.AvatarData[reply.response.AvatarSetIndex];

        // Example: slot 2 was empty and now holds an avatar, so flag 2 becomes 1. A slot that was
        // emptied keeps its old flag.
        for (int i = 0; i < prevAvatarItemSet.partsList.Count; i++)
        {
            if (avatarItemSet1.partsList[i].IsValid() && avatarItemSet1.partsList[i] != prevAvatarItemSet.partsList[i])
            {
                showFlagSet.flagList[i] = 1;
            }
        }

        // prevAvatarItemSet becomes a copy of the new set, so the next change is compared against
        // it.
        prevAvatarItemSet.partsList.Clear();
        for (int i = 0; i < avatarItemSet1.partsList.Count; i++)
        {
            prevAvatarItemSet.partsList.Add(avatarItemSet1.partsList[i]);
        }

        // The reply to this send finishes the avatar flow in OnRecvAvatarShowFlags.
        MetaNetworkManager.SendAvatarShowFlags(new ApiClient.OnRecvHandler(OnRecvAvatarShowFlags), characterData.guid, characterData.selectAvatarItemSetIndex, showFlagSet);
    }

    /// <summary>
    /// Replaces every show flag set of the selected character, notifies it, refreshes the character
    /// window and re-sorts the avatar grid.
    /// </summary>
    public void OnRecvAvatarShowFlags(object req, ApiClient client)
    {
        MetaNetworkManager.Log.Invoke(client.debugLogString);
        Overlay.instance.DeactivateLoadingIndicatorReq(req);

        PktAvatarShowFlags reply = ((PktAvatarShowFlags)req);

        PlayerData playerData = GameManager.instance.playerData;
        CharacterData characterData = GetSelectedCharacterData();

        for (int i = 0; i < reply.response.ShowFlags.Count; i++)
        {
            int index = i;
            AvatarShowFlagSet showFlagSet = new AvatarShowFlagSet();
            showFlagSet.flagList = reply.response.ShowFlags[index];
            characterData.SetAvatarShowFlagSet(index, showFlagSet);
        }

        characterData.OnChangedAvatar();

        WindowCharacterEquip_New window = WindowManager.instance.GetWindow<WindowCharacterEquip_New>();
        window.RefreshCharacterWindow(INVENTORY_TYPE.AVATAR);

        if (null != _listView)
        {
            List<ListItemData> itemList = _listView.GetItemDatas();
            itemList.Sort(SortAvatar);

            for (int i = 0; i < itemList.Count; i++)
                itemList[i].index = i;

            _listView.Redraw();
        }

        if (GameTestProperty.bSimulationMode)
            WindowCharacterEquip_New.IsEquipChanged = true;
    }

    /// <summary>
    /// Updates the avatar set and show flags only at the reply's set index, for the character named
    /// in the reply.
    /// </summary>
    public void OnRecvOtherCharacterAvatarSet(object req, ApiClient client)
    {
        MetaNetworkManager.Log.Invoke(client.debugLogString);
        Overlay.instance.DeactivateLoadingIndicatorReq(req);

        PktAvatarSet reply = ((PktAvatarSet)req);

        CharacterData characterData = GameManager.instance.playerData.GetCharacterData(reply.response.GUID);
        if (characterData == null)
            return;

        int avatarSetIndex = reply.response.AvatarSetIndex;

        AvatarItemSet avatarItemSet = new AvatarItemSet();
        avatarItemSet.partsList = reply.response.AvatarData[avatarSetIndex];
        characterData.SetAvatarItemSet(avatarSetIndex, avatarItemSet);

        AvatarShowFlagSet showFlagSet = new AvatarShowFlagSet();
        showFlagSet.flagList = reply.response.ShowFlags[avatarSetIndex];
        characterData.SetAvatarShowFlagSet(avatarSetIndex, showFlagSet);
    }

    /// <summary>
    /// Same single-index update as OnRecvOtherCharacterAvatarSet, for an unequip reply.
    /// </summary>
    public void OnRecvUnAvatarSet(object req, ApiClient client)
    {
        MetaNetworkManager.Log.Invoke(client.debugLogString);
        Overlay.instance.DeactivateLoadingIndicatorReq(req);

        PktUnAvatar reply = ((PktUnAvatar)req);

        CharacterData characterData = GameManager.instance.playerData.GetCharacterData(reply.response.GUID);
        if (characterData == null)
            return;

        int avatarSetIndex = reply.response.AvatarSetIndex;

        AvatarItemSet avatarItemSet = new AvatarItemSet();
        avatarItemSet.partsList = reply.response.AvatarData[avatarSetIndex];
        characterData.SetAvatarItemSet(avatarSetIndex, avatarItemSet);

        AvatarShowFlagSet showFlagSet = new AvatarShowFlagSet();
        showFlagSet.flagList = reply.response.ShowFlags[avatarSetIndex];
        characterData.SetAvatarShowFlagSet(avatarSetIndex, showFlagSet);
    }

    /// <summary>
    /// Stores the avatar sort and rebuilds through the unfiltered avatar path with changeTempData
    /// false, so the temp and previous sets are not appended again. Grid rows are registered only
    /// when the sort type is not NEVER.
    /// </summary>
    public void SortAvatarInventory(CharacterAvatarParts partsType, CharacterClassType classType, AvatarSortType sortType, IconDisplayType displayType, bool isDescending)
    {
        _setAvatarInventoryProperty.sortType = sortType;
        _setAvatarInventoryProperty.isDescending = isDescending;

        _avatarSortType = sortType;
        _isAvatarSortDescending = isDescending;

        SetAvatarInventoryItem(_blindList, partsType, classType, displayType, _lastShowEquippedItem, false);

        if (sortType == AvatarSortType.NEVER)
            return;

        RegisterGridUIObjects();
    }

    /// <summary>
    /// Stores the avatar filter masks and sort, then rebuilds through the filtering path with the
    /// current blind list.
    /// </summary>
    public void FilterAvatarInventory(int filterClassType, FilterCharacterAvatarParts partsType, AvatarSortType sortType, bool isDescending)
    {
        _setAvatarInventoryProperty.sortType = sortType;
        _setAvatarInventoryProperty.isDescending = isDescending;

        _setAvatarInventoryProperty.filter_ClassType = filterClassType;
        _setAvatarInventoryProperty.filter_AvatarPartsType = partsType;

        _avatarSortType = sortType;
        _isAvatarSortDescending = isDescending;

        SetFilterInventoryAvatarItem(_lastShowEquippedItem, _blindList);
    }


    /// <summary>
    /// Avatar slot order for ties: decorative weapon, hat, dress, wing, tail; parts not listed give
    /// 0.
    /// </summary>
    int SortAvatarSlotTypeValue(CharacterAvatarParts parts)
    {
        switch (parts)
        {
            case CharacterAvatarParts.DecoWeapon:
                return 1;
            case CharacterAvatarParts.Hat:
                return 2;
            case CharacterAvatarParts.Dress:
                return 3;
            case CharacterAvatarParts.Wing:
                return 4;
            case CharacterAvatarParts.Tail:
                return 5;
        }
        return 0;
    }

    /// <summary>
    /// Avatar comparer. Empty rows go last and new avatars first. In AVATAR_SELL, unowned avatars
    /// come first, then lower rank. The class family is compared next. In AVATAR_EQUIP, worn
    /// avatars matching the wearer class come first. Rank applies under RANK sort, and fine class,
    /// slot and avatar id decide the rest.
    /// </summary>
    int SortAvatar(ListItemData itemDataA, ListItemData itemDataB)
    {
        AvatarData avatarData_A = ((InventoryAvatarItemData)itemDataA).info;
        AvatarData avatarData_B = ((InventoryAvatarItemData)itemDataB).info;

        int value = 0;

        if (avatarData_A == null || avatarData_B == null)
        {
            value = SortIndex(avatarData_A != null ? 0 : 1, avatarData_B != null ? 0 : 1);
            return value;
        }

        value = SortIndex(avatarData_A.isNewItem ? 1 : 0, avatarData_B.isNewItem ? 1 : 0, true);
        if (value != 0)
            return value;

        // Sell mode lists free avatars first, then lower ranks.
        if (_itemMenuType == ItemMenuType.AVATAR_SELL)
        {
            value = SortIndex(!avatarData_A.characterGUID.IsValid() ? 0 : 1, !avatarData_B.characterGUID.IsValid() ? 0 : 1);
            if (value != 0)
                return value;

            value = SortIndex(avatarData_A.avatarTable.equipRank, avatarData_B.avatarTable.equipRank);
            if (value != 0)
                return value;
        }

        value = SortIndex(SortMainClassTypeValue(avatarData_A.avatarTable.equipClass), SortMainClassTypeValue(avatarData_B.avatarTable.equipClass));
        if (value != 0)
            return value;

        // In the active set and owned by this character; a null _characterData makes it false.
        bool avatarSetIn_A = _characterData != null && avatarData_A.isAvatarInSet[_characterData.selectAvatarItemSetIndex] && avatarData_A.characterGUID == _characterData.guid ? true : false;
        bool avatarSetIn_B = _characterData != null && avatarData_B.isAvatarInSet[_characterData.selectAvatarItemSetIndex] && avatarData_B.characterGUID == _characterData.guid ? true : false;

        CharacterClassType cm_A = avatarSetIn_A ? GameManager.instance.playerData.GetCharacterClass(avatarData_A.characterGUID) : CharacterClassType.NONE;
        CharacterClassType cm_B = avatarSetIn_B ? GameManager.instance.playerData.GetCharacterClass(avatarData_B.characterGUID) : CharacterClassType.NONE;

        if (_itemMenuType == ItemMenuType.AVATAR_EQUIP)
        {
            // Wing and tail avatars take the class stored in the equipment property set; other
            // slots use their own class.
            CharacterClassType itemClass_A = (avatarData_A.avatarTable.equipSlotType != CharacterAvatarParts.Wing && avatarData_A.avatarTable.equipSlotType != CharacterAvatarParts.Tail) ? avatarData_A.avatarTable.equipClass : _setEquipInventoryProperty.classType;
            CharacterClassType itemClass_B = (avatarData_B.avatarTable.equipSlotType != CharacterAvatarParts.Wing && avatarData_B.avatarTable.equipSlotType != CharacterAvatarParts.Tail) ? avatarData_B.avatarTable.equipClass : _setEquipInventoryProperty.classType;
            int sameCharacterClassCnt_A = StaticFunction.CompareCharacterClassType(itemClass_A, cm_A) ? 1 : 0;
            int sameCharacterClassCnt_B = StaticFunction.CompareCharacterClassType(itemClass_B, cm_B) ? 1 : 0;
            value = SortIndex(sameCharacterClassCnt_A, sameCharacterClassCnt_B, true);
            if (value != 0)
                return value;
        }

        // As in CommonSortEquip, the rank key is skipped only in AVATAR_EQUIP when A is in the
        // active set.
        if ((_itemMenuType != ItemMenuType.AVATAR_EQUIP || _itemMenuType != ItemMenuType.AVATAR_EQUIP) || !avatarSetIn_A)
        {
            switch (_avatarSortType)
            {
                case AvatarSortType.RANK:
                    value = SortIndex(avatarData_A.avatarTable.equipRank, avatarData_B.avatarTable.equipRank, _isAvatarSortDescending);
                    if (value != 0)
                        return value;
                    break;
            }
        }

        value = SortIndex(SortClassTypeValue(avatarData_A.avatarTable.equipClass), SortClassTypeValue(avatarData_B.avatarTable.equipClass));
        if (value != 0)
            return value;

        value = SortIndex(SortAvatarSlotTypeValue(avatarData_A.avatarTable.equipSlotType), SortAvatarSlotTypeValue(avatarData_B.avatarTable.equipSlotType));
        if (value != 0)
            return value;

        return SortIndex(avatarData_A.avatartId, avatarData_B.avatartId);
    }

    /// <summary>
    /// Builds a fresh GridListView on the Scroll View object. It binds the row callbacks, sets the
    /// grid geometry by menu mode and orientation, and loads the EquipIcon prefab. Each item is
    /// wrapped in row data with its selection restored, and the list is padded with empty rows to
    /// 25 and sorted unless the sort type is NEVER. Everything is then handed to CreateList.
    /// </summary>
    void SetListView(List<EquipData> equipDataList, bool isEquipInventory)
    {
        // Tears down the current grid, removing its children and the component, and resets the
        // scrollbar to the top with full bar size before the new grid is built.
        if (null != _listView)
        {
            _listView.RemoveAllChild();
            Destroy(_listView);
            _listView = null;

            _scrollbar.value = 0;
            _scrollbar.barSize = 1;
        }

        if (null != _listView)
        {
            List<ListItemData> itemDatas = _listView.GetItemDatas();

            itemDatas.Clear();
            itemDatas.Capacity = equipDataList.Count;

            for (int i = 0; i < equipDataList.Count; i++)
            {
                InventoryEquipItemData inventoryEquipItemData = new InventoryEquipItemData(i, equipDataList[i]);
                inventoryEquipItemData.isSelected = _selectItemList.Contains(equipDataList[i].guid);
                itemDatas.Add(inventoryEquipItemData);
            }

            _listView.RefreshDatas(itemDatas);

            return;
        }

        // A new component is added on every build, so callbacks and properties below are always
        // set from scratch.
        _listView = _listViewGameObject.AddComponent<GridListView>();

        if (isEquipInventory)
        {
            _listView.onItemAdded = OnListItemAddedEquip;
            _listView.onItemUpdated = OnListItemUpdatedEquip;
        }
        else
        {
            _listView.onItemAdded = OnListItemAddedInventory;
            _listView.onItemUpdated = OnListItemUpdatedInventory;
        }

        // Move and press handlers only hide the touch loader effect; clicks go to
        // OnListItemClicked.
        _listView.onMoveStart = OnListMoveStart;
        _listView.onItemPressed = OnListItemPressed;

        _listView.onItemClicked = OnListItemClicked;

        ListProperties listProperty = new ListProperties();
        listProperty.isVertical = true;
        listProperty.max_lineCount = 5;	// 형제 Grid의 개수라고 보면 된다
        listProperty.max_gridCount = 5;	// 한 줄의 Grid Change Count; 풀링 될 아이템 개수를 지정해야 한다

        // Upgrade, select and break modes use landscape top 180, height 485 and background 600, or
        // portrait 80, 276 and 390; the other modes use 193, 510 and 600, or 186, 353 and 435.
        if (_itemMenuType == ItemMenuType.LEVELUP || _itemMenuType == ItemMenuType.RARITYUP ||
            _itemMenuType == ItemMenuType.GRADEUP || _itemMenuType == ItemMenuType.SOCKET ||
            _itemMenuType == ItemMenuType.SELECT_LEVELUP || _itemMenuType == ItemMenuType.SELECT_RARITYUP ||
            _itemMenuType == ItemMenuType.GRADEUP_TIERUP || _itemMenuType == ItemMenuType.SELECT_SOCKET1 ||
            _itemMenuType == ItemMenuType.PROMOTIONUP || _itemMenuType == ItemMenuType.SELECT_PROMOTIONUP ||
            _itemMenuType == ItemMenuType.EQUIP_BREAK)
        {
            if (RotationManager.Instance.isLandscape)
            {
                listProperty.itemTopPosition = 180.0f;
                listProperty.listHeight = 485.0f;
                backGround.height = 600;
            }
            else
            {
                listProperty.itemTopPosition = 80.0f;
                listProperty.listHeight = 276.0f;
                backGround.height = 390;
            }
        }
        else
        {
            if (RotationManager.Instance.isLandscape)
            {
                listProperty.itemTopPosition = 193.0f;
                listProperty.listHeight = 510.0f;
                backGround.height = 600;
            }
            else
            {
                listProperty.itemTopPosition = 186.0f;
                listProperty.listHeight = 353.0f;
                backGround.height = 435;
            }
        }

        // Deactivating and reactivating the object runs OnDisable and OnEnable on its components
        // and children before the list is created.
        this.gameObject.SetActive(false);
        this.gameObject.SetActive(true);

        listProperty.listWidth = 630.0f;
        listProperty.itemWidth = 123.0f;
        listProperty.itemHeight = 123.0f;
        listProperty.itemPosZ = 0.0f;
        // The offset centres the first column at the left edge: -(630 × 0.5) + 123 × 0.5 = -253.5.
        listProperty.offset_gridPosition = -(listProperty.listWidth * 0.5f) + listProperty.itemWidth * 0.5f;

        // The row prefab is loaded by resource path; its drag-scroll component is removed with the
        // allow-assets flag set to true.
        GameObject originalItem = jRes.LoadData<GameObject>("UI/M4_UI/ItemUI/EquipIcon", "None");

        if (null != originalItem.GetComponent<UIDragScrollView>())
        {
            DestroyImmediate(originalItem.GetComponent<UIDragScrollView>(), true);
        }

        // Capacity is 25 or the item count, whichever is larger.
        int itemCountPerPage = (equipDataList.Count <= 25) ? 25 : equipDataList.Count;

        List<ListItemData> itemList = new List<ListItemData>(itemCountPerPage);

        for (int i = 0; i < equipDataList.Count; i++)
        {
            InventoryEquipItemData inventoryEquipItemData = new InventoryEquipItemData(i, equipDataList[i]);
            inventoryEquipItemData.isSelected = _selectItemList.Contains(equipDataList[i].guid);
            itemList.Add(inventoryEquipItemData);
        }

        // 비어있는 아이템 생성
        int addCount = 25 - (equipDataList.Count);
        // Padding fills the grid to 25 rows: 10 items add 15 empty rows, while 30 items give a
        // negative count and no padding.
        for (int i = 0; i < addCount; i++)
        {
            InventoryEquipItemData inventoryEquipItemData = new InventoryEquipItemData(i, null);
            inventoryEquipItemData.isSelected = false;
            itemList.Add(inventoryEquipItemData);
        }

        // With NEVER the list keeps inventory order followed by the padding rows.
        if (_equipSortType != EquipSortType.NEVER)
        {
            if (_itemMenuType == ItemMenuType.SELECT_LEVELUP)
                itemList.Sort(SortSelectedEquipData);
            else
                itemList.Sort(SortEquip);

            for (int i = 0; i < itemList.Count; i++)
                itemList[i].index = i;
        }

        // CreateList receives the row type, prefab, geometry, row data and the shared scrollbar.
        _listView.CreateList<InventoryEquipListItem>(originalItem, listProperty, itemList, _scrollbar);
    }

    void OnListItemAddedInventory(ListItem listItem)
    {
        // Rows are scaled to 0.8 and the collider is widened to 153, so the touch area stays close
        // to the item size on screen: 153 × 0.8 = 122.4.
        listItem.transform.localScale = Vector3.one * 0.8f;
        listItem.GetComponent<BoxCollider>().size = new Vector3(153.0f, 153.0f, 1.0f);

        OnListItemUpdatedInventory(listItem);
    }

    void OnListItemAddedEquip(ListItem listItem)
    {
        // Equip-style rows keep full scale, with a collider sized to the list's item width and
        // height.
        listItem.GetComponent<BoxCollider>().size = new Vector3(_listView.GetListProperty().itemWidth, _listView.GetListProperty().itemHeight, 1.0f);

        OnListItemUpdatedEquip(listItem);
    }

    /// <summary>
    /// Repaints one equipment row. The blind overlay is reset first; the equip mark, the blind list
    /// and the per-mode blind rules follow. After them come the base and selection marks, the
    /// overrides for classless items and the lock rule, and finally the exp bonus. Later steps can
    /// turn the blind on, and only the classless override can turn it back off.
    /// </summary>
    void OnListItemUpdatedInventory(ListItem listItem)
    {
        InventoryEquipListItem drawItem = (InventoryEquipListItem)listItem;
        UIEquipIcon itemIcon = drawItem.equipIcon;
        GameObject blindTexture = drawItem.blindGameObject;

        blindTexture.gameObject.SetActive(false);

        InventoryEquipItemData inventoryEquipItemData = (InventoryEquipItemData)drawItem.GetData();

        // The texture is cleared before the update so a pooled row does not show the previous
        // item's image.
        itemIcon.itemTexture.mainTexture = null;

        // Empty padding rows only reset the icon and stop here.
        if (inventoryEquipItemData == null || (inventoryEquipItemData != null && inventoryEquipItemData.info == null))
        {
            itemIcon.UpdateEquipData(null, _iconDisplayType);
            return;
        }

        EquipData equipData = inventoryEquipItemData.info;
        itemIcon.UpdateEquipData(equipData, _iconDisplayType);

        // The new-item marker follows isNewItem.
        NavigatorManager.Instance.SetVisiableNavigatorObj(NavigatorManager.NAVIGATOR_VIEW_TYPE.MARK, itemIcon.gameObject, equipData.isNewItem);

        switch (_itemMenuType)
        {
            case ItemMenuType.EQUIP:
                {
                    itemIcon.SetActiveEquipIcon(false, CharacterClassType.NONE);

                    // In EQUIP, items owned by another character show that character's class mark.
                    // Items owned by this character show the mark only when they are in the active
                    // set.
                    if (equipData.characterGUID != _characterData.guid)
                    {
                        CharacterData characterData = GameManager.instance.playerData.GetCharacterData(equipData.characterGUID);
                        if (characterData != null)
                        {
                            itemIcon.SetActiveEquipIcon(true, characterData.classType);
                        }
                    }
                    else if (equipData.isEquipInSet[_characterData.selectEquipItemSetIndex])
                    {
                        itemIcon.SetActiveEquipIcon(true, _characterData.classType);
                    }
                }
                break;
            default:
                {
                    // Outside EQUIP any owner shows a mark, without checking set membership.
                    if ((string)equipData.characterGUID != AvatarKeyType.DefaultValue)
                    {
                        if (equipData.characterGUID != _characterData.guid)
                        {
                            CharacterData characterData = GameManager.instance.playerData.GetCharacterData(equipData.characterGUID);
                            if (characterData != null)
                            {
                                itemIcon.SetActiveEquipIcon(true, characterData.classType);
                            }
                        }
                        else
                        {
                            itemIcon.SetActiveEquipIcon(true, _characterData.classType);
                        }
                    }
                }
                break;
        }

        // Membership in the blind list sets the initial state; the rules below can still turn the
        // blind on.
        if (_blindList != null)
            blindTexture.gameObject.SetActive(_blindList.Contains(equipData.guid));

        switch (_itemMenuType)
        {
            case ItemMenuType.EQUIP:
                {
                    // EQUIP blinds items that the selected class cannot wear; all-class items are
                    // never blinded by this rule.
                    if (equipData.equipBaseTable.equipClass != CharacterClassType.ALL_CLASS && !StaticFunction.CompareCharacterClassType(equipData.equipBaseTable.equipClass, _setEquipInventoryProperty.classType))
                        blindTexture.gameObject.SetActive(true);
                }
                break;
            case ItemMenuType.LEVELUP:
                {
                    // LEVELUP blinds fully maxed items and all accessories.
                    if ((equipData.IsMaxLevel() && equipData.IsMaxBurningOptionAll()) || equipData.equipBaseTable.equipSlotType == CharacterEquipParts.Accessory)
                        blindTexture.gameObject.SetActive(true);
                }
                break;
            case ItemMenuType.SELECT_LEVELUP:
                {
                    // SELECT_LEVELUP: with the base at max level, materials that have no burning
                    // option are blinded.
                    if (!equipData.isSelectBaseData && _selectedBaseEquipData != null && _selectedBaseEquipData.IsMaxLevel() && !equipData.IsHaveBurningOption())
                        blindTexture.gameObject.SetActive(true);

                    if (!equipData.isSelectBaseData && !equipData.isSelectedData)
                    {
                        // Once the level-up result reaches max level, an unpicked material stays
                        // usable only if one of its burning options shares an OptionId with an
                        // option on the base. If all the base's burning options are maxed, every
                        // unpicked material is blinded.
                        WindowLevelUp windowLevelUp = WindowManager.instance.PeekWindow<WindowLevelUp>();
                        if (windowLevelUp.levelResultBox.isMaxLevel)
                        {
                            EquipData baseEquipData = windowLevelUp.baseEquipData;
                            if (!baseEquipData.IsMaxBurningOptionAll() && equipData.IsHaveBurningOption())
                            {
                                bool isEquipId = false;
                                for (int i = 0; i < baseEquipData._equipOptions.Count; i++)
                                {
                                    if (baseEquipData._equipOptions[i].OptionId == 0)
                                        continue;

                                    for (int j = 0; j < equipData._equipOptions.Count; j++)
                                    {
                                        if (equipData._equipOptions[j].OptionId == 0 || !equipData._equipOptions[j].Burning)
                                            continue;

                                        if (baseEquipData._equipOptions[i].OptionId == equipData._equipOptions[j].OptionId)
                                        {
                                            isEquipId = true;
                                            break;
                                        }
                                    }

                                    blindTexture.gameObject.SetActive(!isEquipId);
                                }
                            }
                            else
                            {
                                blindTexture.gameObject.SetActive(true);
                            }
                        }
                    }

                    // Materials worn by a character and locked materials are blinded, except for
                    // the base item itself.
                    if (!equipData.isSelectBaseData && equipData.characterGUID != AvatarKeyType.DefaultValue)
                        blindTexture.gameObject.SetActive(true);

                    if (!equipData.isSelectBaseData && equipData.IsLock)
                        blindTexture.gameObject.SetActive(true);
                }
                break;
            case ItemMenuType.GRADEUP:
            case ItemMenuType.GRADEUP_TIERUP:
                // Grade modes blind maxed-grade items and accessories.
                if (equipData.IsMaxGrade() || equipData.equipBaseTable.equipSlotType == CharacterEquipParts.Accessory)
                    blindTexture.gameObject.SetActive(true);
                break;
            case ItemMenuType.RARITYUP:
            case ItemMenuType.SELECT_RARITYUP:
                // Rarity modes blind items at max rarity, items below max level, and accessories.
                if (equipData.IsMaxRarity() || !equipData.IsMaxLevel() || equipData.equipBaseTable.equipSlotType == CharacterEquipParts.Accessory)
                    blindTexture.gameObject.SetActive(true);
                break;
            case ItemMenuType.SOCKET:
            case ItemMenuType.SELECT_SOCKET1:
                // Socket modes blind items without gem options and accessories.
                if (equipData.gemOptions.Count == 0 || equipData.equipBaseTable.equipSlotType == CharacterEquipParts.Accessory)
                    blindTexture.gameObject.SetActive(true);
                break;
            case ItemMenuType.EQUIP_SELL:
                // EQUIP_SELL blinds only locked items.
                if (equipData.IsLock)
                {
                    blindTexture.gameObject.SetActive(true);
                }
                break;
            case ItemMenuType.EQUIP_BREAK:
                // EQUIP_BREAK blinds what WindowEquipBreak reports as unbreakable.
                if (!WindowEquipBreak.CanBreakEquipment(equipData))
                    blindTexture.gameObject.SetActive(true);
                break;
            case ItemMenuType.PROMOTIONUP:
            case ItemMenuType.SELECT_PROMOTIONUP:
                // Promotion modes blind items without a promotion target, items not at max rarity
                // and level, and accessories.
                if (equipData.equipBaseTable.promotionTargetID == 0 || !equipData.IsMaxRarity() || !equipData.IsMaxLevel() || equipData.equipBaseTable.equipSlotType == CharacterEquipParts.Accessory)
                    blindTexture.gameObject.SetActive(true);
                break;
        }

        switch (_itemMenuType)
        {
            case ItemMenuType.GRADEUP:
            case ItemMenuType.RARITYUP:
            case ItemMenuType.GRADEUP_TIERUP:
            case ItemMenuType.SOCKET:
            case ItemMenuType.SELECT_LEVELUP:
            case ItemMenuType.SELECT_RARITYUP:
            case ItemMenuType.SELECT_SOCKET1:
            case ItemMenuType.EQUIP_BREAK:
            case ItemMenuType.PROMOTIONUP:
            case ItemMenuType.SELECT_PROMOTIONUP:
                // The base marker follows isSelectBaseData in the upgrade, select and break modes.
                drawItem.IconSelectBaseObject.SetActive(equipData.isSelectBaseData);
                break;
            case ItemMenuType.AVATAR_EQUIP:
            case ItemMenuType.AVATAR_SELL:
                break;
        }

        switch (_itemMenuType)
        {
            case ItemMenuType.SELECT_LEVELUP:
                // SELECT_LEVELUP reads the item's isSelectedData, while the sell and select modes
                // below read the row's isSelected flag.
                drawItem.iconSelectObject.SetActive(equipData.isSelectedData);
                break;
            case ItemMenuType.EQUIP_SELL:
            case ItemMenuType.ETC_SELL:
            case ItemMenuType.SELECT_RARITYUP:
            case ItemMenuType.SELECT_PROMOTIONUP:
                drawItem.iconSelectObject.SetActive(inventoryEquipItemData.isSelected);
                break;
        }

        // Items with class NONE get their own rules: they are shown in EQUIP_SELL, checked by
        // burning options or level state in SELECT_LEVELUP, and blinded in every other mode.
        // Afterwards, locked ones are blinded unless they are the base.
        if (equipData.equipBaseTable.equipClass == CharacterClassType.NONE)
        {
            switch (_itemMenuType)
            {
                case ItemMenuType.EQUIP_SELL:
                    blindTexture.gameObject.SetActive(false);
                    break;
                case ItemMenuType.SELECT_LEVELUP:
                    WindowLevelUp window = WindowManager.instance.PeekWindow<WindowLevelUp>();
                    if (equipData.equipBaseTable.isBurningOptionItem)
                    {
                        if (!equipData.isSelectBaseData && !equipData.isSelectedData)
                        {
                            EquipData baseEquipData = window.baseEquipData;
                            if (!baseEquipData.IsMaxBurningOptionAll())
                            {
                                bool isEquipId = false;
                                for (int i = 0; i < baseEquipData._equipOptions.Count; i++)
                                {
                                    if (baseEquipData._equipOptions[i].OptionId == 0)
                                        continue;

                                    for (int j = 0; j < equipData._equipOptions.Count; j++)
                                    {
                                        if (equipData._equipOptions[j].OptionId == 0 || !equipData._equipOptions[j].Burning)
                                            continue;

                                        if (baseEquipData._equipOptions[i].OptionId == equipData._equipOptions[j].OptionId)
                                        {
                                            isEquipId = true;
                                            break;
                                        }
                                    }

                                    blindTexture.gameObject.SetActive(!isEquipId);
                                }
                            }
                            else
                            {
                                blindTexture.gameObject.SetActive(true);
                            }
                        }
                    }
                    else if (!equipData.isSelectBaseData && !equipData.isSelectedData && window.levelResultBox.isMaxLevel)
                    {
                        blindTexture.gameObject.SetActive(true);
                    }
                    else if (_selectedBaseEquipData != null && _selectedBaseEquipData.IsMaxLevel())
                    {
                        blindTexture.gameObject.SetActive(true);
                    }
                    else
                    {
                        blindTexture.gameObject.SetActive(false);
                    }
                    break;
                default:
                    blindTexture.gameObject.SetActive(true);
                    break;
            }

            if (!equipData.isSelectBaseData && equipData.IsLock)
                blindTexture.gameObject.SetActive(true);
        }

        // The bonus is reset first because rows are reused for different items.
        itemIcon.SetExpBonus(0f);

        // The exp bonus is shown only in SELECT_LEVELUP, for unowned materials other than the
        // base, while the base is below max level. Its ratio comes from comparing the two items'
        // base tables.
        if (_itemMenuType == ItemMenuType.SELECT_LEVELUP &&
            equipData != null &&
            _selectedBaseEquipData != null &&
            !_selectedBaseEquipData.IsMaxLevel() &&
            _selectedBaseEquipData._guid != equipData.guid &&
            equipData.characterGUID == CharacterKeyType.DefaultValue
        )
        {
            itemIcon.SetExpBonus(LevelResultBox.GetExpBonusRatio(_selectedBaseEquipData.equipBaseTable, equipData.equipBaseTable));
        }
    }

    /// <summary>
    /// Simpler painter for equip-style rows: icon, an equip mark for any valid owner, and the blind
    /// always off.
    /// </summary>
    void OnListItemUpdatedEquip(ListItem listItem)
    {
        UIEquipIcon itemIcon = ((InventoryEquipListItem)listItem).equipIcon;
        GameObject blindTexture = ((InventoryEquipListItem)listItem).blindGameObject;
        EquipData equipData = ((InventoryEquipItemData)listItem.GetData()).info;

        // Clears the old texture before the icon update, as in the inventory painter.
        itemIcon.itemTexture.mainTexture = null;

        itemIcon.UpdateEquipData(equipData, _iconDisplayType);

        // 장착 아이콘 표시
        if (equipData.characterGUID.IsValid())
            itemIcon.SetActiveEquipIcon(true, CharacterClassType.NONE);
        else
            itemIcon.SetActiveEquipIcon(false, CharacterClassType.NONE);

        blindTexture.gameObject.SetActive(false);
    }

    void OnListMoveStart(float moveDistance)
    {
        // Starting to scroll hides the long-press loader effect.
        if (null != ScreenTouchEffect.Instance)
            ScreenTouchEffect.Instance.HideLoaderEffect();
    }

    void OnListItemPressed(bool isPress, ListItem listItem)
    {
        // Releasing a press hides the loader effect.
        if (!isPress && null != ScreenTouchEffect.Instance)
        {
            ScreenTouchEffect.Instance.HideLoaderEffect();
        }
    }

    void OnListItemLongPressStart(ListItem listItem)
    {
        // Shows a loader effect at the row, at scale 0.8, unless a tutorial widget is active.
        if (GameManager.instance.IsTutorialWidgetActive(false))
            return;

        if (null != ScreenTouchEffect.Instance)
        {
            // The loader appears at the row's world position.
            ScreenTouchEffect.Instance.ShowLoaderEffect(listItem.transform.position, 0.8f);
        }
    }

    /// <summary>
    /// Hides the loader and hands the hold to the icon's OnHoldBtn, unless a tutorial widget is
    /// active.
    /// </summary>
    void OnListItemLongPressed(ListItem listItem)
    {
        if (GameManager.instance.IsTutorialWidgetActive(false))
            return;

        if (null != ScreenTouchEffect.Instance)
        {
            ScreenTouchEffect.Instance.HideLoaderEffect();
        }

        ((InventoryEquipListItem)listItem).equipIcon.OnHoldBtn(listItem.gameObject);
    }

    /// <summary>
    /// Click dispatcher for equipment rows. Empty rows and the blind list's first entry stop early.
    /// After that, each mode sets or clears the base item of its upgrade window, toggles a
    /// selection, or opens the equip popup. Blinded rows mostly answer with a toast.
    /// </summary>
    void OnListItemClicked(ListItem listItem)
    {
        UIEquipIcon itemIcon = ((InventoryEquipListItem)listItem).equipIcon;
        GameObject blindTexture = ((InventoryEquipListItem)listItem).blindGameObject;

        EquipData equipData = itemIcon.GetEquipData();

        if (equipData == null)
            return;

        // The first blind-list entry is treated as the base item, and clicking it only shows the
        // base-select toast.
        if (_blindList != null && _blindList.Count > 0 && (EquipmentKeyType)_blindList[0] == equipData.guid)
        {
            Overlay.instance.ActivateToastMessage(TableManager.instance.GetStringData("GameUI_Popup_Toast_EquipGrade_BaseSelect"));
            return;
        }

        bool isItemInfoPopup = false;

        switch (_itemMenuType)
        {
            case ItemMenuType.LEVELUP:
                if (blindTexture.activeSelf)
                {
                    Overlay.instance.ActivateToastMessage(TableManager.instance.GetStringData("GameUI_Popup_Toast_CannotLevelUp"));
                    return;
                }

                // LEVELUP accepts items below max level, or at max level with burning options
                // left, as the level-up base.
                if (!itemIcon.GetEquipData().IsMaxLevel() || (itemIcon.GetEquipData().IsMaxLevel() && !itemIcon.GetEquipData().IsMaxBurningOptionAll()))
                {
                    WindowLevelUp window = WindowManager.instance.PeekWindow<WindowLevelUp>();
                    window.SetBaseItem(itemIcon.GetEquipData());
                    isItemInfoPopup = true;
                }
                else
                    Overlay.instance.ActivateToastMessage(TableManager.instance.GetStringData("GameUI_Popup_Toast_LevelUp_Max"));
                break;
            case ItemMenuType.RARITYUP:
            case ItemMenuType.SELECT_RARITYUP:
                // Clicking the current base clears it from the rarity window.
                if (equipData.isSelectBaseData == true)
                {
                    WindowRarityUp window = WindowManager.instance.PeekWindow<WindowRarityUp>();
                    window.SetBaseItem(null);
                    return;
                }

                // Items with class value 0 and accessories are refused for rarity-up.
                if ((int)equipData.equipBaseTable.equipClass == 0 || equipData.equipBaseTable.equipSlotType == CharacterEquipParts.Accessory)
                {
                    Overlay.instance.ActivateToastMessage(TableManager.instance.GetStringData("GameUI_Popup_Toast_CannotRarityUp"));
                    return;
                }

                if (itemIcon.GetEquipData().IsMaxRarity())
                {
                    Overlay.instance.ActivateToastMessage(TableManager.instance.GetStringData("GameUI_Popup_Toast_Rarity_Max"));
                    return;
                }

                if (!itemIcon.GetEquipData().IsMaxLevel())
                {
                    Overlay.instance.ActivateToastMessage(TableManager.instance.GetStringData("GameUI_Popup_Toast_LevelUp_NotEnoughLevel"));
                    return;
                }

                {
                    WindowRarityUp window = WindowManager.instance.PeekWindow<WindowRarityUp>();
                    window.SetBaseItem(equipData);
                }
                break;
            case ItemMenuType.GRADEUP:
            case ItemMenuType.GRADEUP_TIERUP:
                if (equipData.isSelectBaseData == true)
                {
                    WindowGradeUp window = WindowManager.instance.PeekWindow<WindowGradeUp>();
                    window.SetBaseItem(null);
                    return;
                }

                if ((int)equipData.equipBaseTable.equipClass == 0 || equipData.equipBaseTable.equipSlotType == CharacterEquipParts.Accessory)
                {
                    Overlay.instance.ActivateToastMessage(TableManager.instance.GetStringData("GameUI_Popup_Toast_CannotGradeUp"));
                    return;
                }

                if (itemIcon.GetEquipData().GetMaxGrade() == 0)
                {
                    Overlay.instance.ActivateToastMessage(TableManager.instance.GetStringData("GameUI_Popup_Toast_GradeUP_NotEnoughGrade"));
                    return;
                }

                if (!itemIcon.GetEquipData().IsMaxGrade()
                )
                {
                    WindowGradeUp window = WindowManager.instance.PeekWindow<WindowGradeUp>();
                    window.SetBaseItem(equipData);
                    isItemInfoPopup = true;
                }
                else
                    Overlay.instance.ActivateToastMessage(TableManager.instance.GetStringData("GameUI_Popup_Toast_GradeUp_Max"));
                break;
            case ItemMenuType.PROMOTIONUP:
            case ItemMenuType.SELECT_PROMOTIONUP:
                {
                    // Logs the item's id, name, rarity, level and promotion ids.
                    GLog.Debug.Log($"{equipData.equipBaseTable.equipmentId}   {TableManager.instance.GetTable<String2Table>().GetItemStringData(equipData.equipBaseTable.nameStringId)[0]}   R.{equipData.rarity}   Lv.{equipData.level}   {equipData.equipBaseTable.promotionTargetID}   {equipData.equipBaseTable.equipPromotionID}");

                    if (equipData.isSelectBaseData == true)
                    {
                        WindowPromotionUp window = WindowManager.instance.PeekWindow<WindowPromotionUp>();
                        window.SetBaseItem(null);
                        return;
                    }

                    if ((int)equipData.equipBaseTable.equipClass == 0 || equipData.equipBaseTable.equipSlotType == CharacterEquipParts.Accessory)
                    {
                        Overlay.instance.ActivateToastMessage(TableManager.instance.GetStringData("GameUI_Popup_Toast_CannotPromotionUp"));
                        return;
                    }

                    // An item without a promotion target cannot be a promotion base.
                    if (equipData.equipBaseTable.promotionTargetID == 0)
                    {
                        Overlay.instance.ActivateToastMessage(TableManager.instance.GetStringData("GameUI_Popup_Toast_CannotPromotionUp"));
                        return;
                    }

                    // A promotion base must be at max rarity and max level.
                    if (equipData.IsMaxRarity() == false || equipData.IsMaxLevel() == false)
                    {
                        Overlay.instance.ActivateToastMessage(TableManager.instance.GetStringData("GameUI_Popup_Toast_PromotionUp_NotEnoughLevel"));
                        return;
                    }

                    {
                        WindowPromotionUp window = WindowManager.instance.PeekWindow<WindowPromotionUp>();
                        window.SetBaseItem(equipData);
                    }
                }
                break;
            case ItemMenuType.SOCKET:
            case ItemMenuType.SELECT_SOCKET1:
                // Socket modes refuse blinded rows. Clicking the base clears it; any other row
                // becomes the base.
                if (blindTexture.activeSelf)
                {
                    Overlay.instance.ActivateToastMessage(TableManager.instance.GetStringData("GameUI_Popup_Toast_CannotSocket"));
                    return;
                }
                else
                {
                    WindowSocketUp window = WindowManager.instance.PeekWindow<WindowSocketUp>();
                    if (equipData.isSelectBaseData == true)
                        window.SetBaseItem(null);
                    else
                        window.SetBaseItem(itemIcon.GetEquipData());

                    isItemInfoPopup = true;
                }
                break;
            case ItemMenuType.EQUIP_SELL:
                // Locked items ignore the click in EQUIP_SELL; other items toggle their selection.
                if (equipData.IsLock)
                    return;

                SelectItem(listItem);
                break;
            case ItemMenuType.SELECT_LEVELUP:
                {
                    // A blinded material is refused with the level-up toast.
                    if (blindTexture.activeSelf)
                    {
                        Overlay.instance.ActivateToastMessage(TableManager.instance.GetStringData("GameUI_Popup_Toast_CannotLevelUp"));
                        return;
                    }

                    WindowLevelUp window = WindowManager.instance.PeekWindow<WindowLevelUp>();

                    // Clicking the base clears every material flag and the base. Any other row
                    // toggles its selection and is passed to AddMeterialItem either way.
                    if (equipData.isSelectBaseData)
                    {
                        ClearSelectedEquipData();
                        window.SetBaseItem(null);
                        return;
                    }

                    {
                        SelectItem(listItem);
                        window.AddMeterialItem(itemIcon.GetEquipData());     // 장비 강화용 소재 리스트
                    }
                }

                break;
            case ItemMenuType.ETC_SELL:
                // ETC_SELL refuses accessories and worn items with toasts; other items toggle
                // their selection.
                if (equipData.equipBaseTable.equipSlotType == CharacterEquipParts.Accessory)
                {
                    Overlay.instance.ActivateToastMessage(TableManager.instance.GetStringData("GameUI_Popup_Toast_CannotUseMaterial"));
                }
                else
                {
                    if (!equipData.characterGUID.IsValid())
                        SelectItem(listItem);
                    else
                        Overlay.instance.ActivateToastMessage(TableManager.instance.GetStringData("GameUI_Popup_Toast_LevelUp_EquipItemChack"));
                }
                return;
            case ItemMenuType.EQUIP:
                // A blinded row only opens the info popup; an unblinded row goes through the equip
                // decision in EquipItem.
                if (blindTexture.gameObject.activeSelf)
                {
                    _itemInfoPopupWindow.SetEquipData(InventoryItemInfoPopupWindow.INFO_TYPE.INFO, itemIcon.GetEquipData());
                    _itemInfoPopupWindow.gameObject.SetActive(true);
                }
                else
                {
                    EquipItem(listItem);
                    isItemInfoPopup = true;
                }
                return;
            case ItemMenuType.EQUIP_BREAK:
                // Break mode refuses blinded rows. Clicking the base clears it; any other row
                // becomes the base.
                if (blindTexture.activeSelf)
                {
                    Overlay.instance.ActivateToastMessage(TableManager.instance.GetStringData("GameUI_Popup_Toast_CannotEquipBreak"));
                }
                else
                {
                    WindowEquipBreak windowEquipBreak = WindowManager.instance.PeekWindow<WindowEquipBreak>();
                    if (equipData.isSelectBaseData == true)
                        windowEquipBreak.SetBaseItem(null);
                    else
                        windowEquipBreak.SetBaseItem(itemIcon.GetEquipData());

                    isItemInfoPopup = true;
                }
                break;
        }
    }


    /// <summary>
    /// Rebuilds the avatar grid from the avatar inventory after applying the class and part masks
    /// of the avatar property set. The blind list argument replaces _blindList.
    /// </summary>
    void SetFilterInventoryAvatarItem(bool showEquippedItem = true, List<string> blindList = null)
    {
        GLog.Debug.Log($"[[[SetFilterInventoryAvatarItem]]]{_itemMenuType}   {showEquippedItem}");

        _blindList = blindList;
        _characterData = GetSelectedCharacterData();

        List<AvatarData> inventoryAvatarList = new List<AvatarData>();

        for (int i = 0; i < GameManager.instance.playerData.inventoryAvatarItemList.Count; i++)
        {
            AvatarData data = GameManager.instance.playerData.inventoryAvatarItemList[i];

            // Same class mask rule as for equipment; avatars for all classes or none pass.
            if ((_setAvatarInventoryProperty.filter_ClassType & WindowSort.FilterCharacterClassType_ALL) != WindowSort.FilterCharacterClassType_ALL)
            {
                // 장비 착용 가능 클래서 아니면 리턴
                if (data.avatarTable.equipClass != CharacterClassType.ALL_CLASS &&
                    data.avatarTable.equipClass != CharacterClassType.NONE &&
                    !WindowSort.IsContainClassFilterValue(data.avatarTable.equipClass, _setAvatarInventoryProperty.filter_ClassType))
                    continue;
            }

            if ((_setAvatarInventoryProperty.filter_AvatarPartsType & FilterCharacterAvatarParts.ALL) != FilterCharacterAvatarParts.ALL)
            {
                // 필터한 장비 타입과 일치 하지 않으면.
                FilterCharacterAvatarParts equipSlotType = (FilterCharacterAvatarParts)(1 << ((int)data.avatarTable.equipSlotType - 1));
                // Avatar part n maps to bit n-1, and the avatar stays only when that bit is set in
                // the mask.
                if ((_setAvatarInventoryProperty.filter_AvatarPartsType & equipSlotType) != equipSlotType)
                    continue;
            }

            inventoryAvatarList.Add(data);
        }

        // This call resolves to the avatar overload of SetListView.
        SetListView(inventoryAvatarList, false);
        _lastShowEquippedItem = showEquippedItem;
    }

    /// <summary>
    /// Avatar counterpart of SetEquipInventoryItem. In AVATAR_EQUIP, when changeTempData is true,
    /// it appends the selected character's avatar set to both the temp and previous sets. It then
    /// stores the class, display and filter masks, rebuilds through the filtering path and
    /// registers the grid rows.
    /// </summary>
    public void SetAvatarInventoryItem(int filterClassType, FilterCharacterAvatarParts partsType, IconDisplayType displayType, bool showEquippedItem, bool changeTempData = true, List<string> blindList = null)
    {
        GLog.Debug.Log($"[[[SetAvatarInventoryItem]]]{_itemMenuType}   {partsType}   {filterClassType}   {showEquippedItem}");

        switch (_itemMenuType)
        {
            case ItemMenuType.AVATAR_EQUIP:
                {
                    CharacterData characterData = GetSelectedCharacterData();
                    // The lists are appended to rather than replaced, so Init has to have cleared
                    // them before this runs with changeTempData true.
                    if (changeTempData)
                    {
                        AvatarItemSet avatarItemSet = characterData.GetSelectAvatarItemSet();
                        for (int i = 0; i < avatarItemSet.partsList.Count; i++)
                        {
                            _tempAvatarItemSet.partsList.Add(avatarItemSet.partsList[i]);
                            _prevAvatarItemSet.partsList.Add(avatarItemSet.partsList[i]);
                        }
                    }

                    _selectedClassType = characterData.classType;
                }
                break;
        }

        _prevIconDisplayType = _iconDisplayType = displayType;

        _setAvatarInventoryProperty.classType = _selectedClassType;
        _setAvatarInventoryProperty.displayType = displayType;
        // The part type is reset to None; filtering by part uses the mask instead.
        _setAvatarInventoryProperty.partsType = CharacterAvatarParts.None;

        _setAvatarInventoryProperty.filter_ClassType = filterClassType;
        _setAvatarInventoryProperty.filter_AvatarPartsType = partsType;

        SetFilterInventoryAvatarItem(showEquippedItem, blindList);

        RegisterGridUIObjects();
    }

    /// <summary>
    /// Older avatar entry that filters by a single class instead of masks. In AVATAR_EQUIP it loads
    /// the temp and previous sets the same way and then rebuilds the avatar grid.
    /// </summary>
    public void SetAvatarInventoryItem(List<string> blindList, CharacterAvatarParts partsType, CharacterClassType classType, IconDisplayType displayType, bool showEquippedItem, bool changeTempData = true)
    {
        GLog.Debug.Log($"[[[SetAvatarInventoryItem]]]{_itemMenuType}   {partsType}   {classType}   {showEquippedItem}");

        switch (_itemMenuType)
        {
            case ItemMenuType.AVATAR_EQUIP:
                {
                    CharacterData characterData = GetSelectedCharacterData();
                    if (changeTempData)
                    {
                        AvatarItemSet avatarItemSet = characterData.GetSelectAvatarItemSet();
                        for (int i = 0; i < avatarItemSet.partsList.Count; i++)
                        {
                            _tempAvatarItemSet.partsList.Add(avatarItemSet.partsList[i]);
                            _prevAvatarItemSet.partsList.Add(avatarItemSet.partsList[i]);
                        }
                    }

                    _selectedClassType = characterData.classType;
                }
                break;
        }

        _blindList = blindList;

        _prevIconDisplayType = _iconDisplayType = displayType;
        _characterData = GetSelectedCharacterData();

        List<AvatarData> avatarDataList = new List<AvatarData>();
        for (int i = 0; i < GameManager.instance.playerData.inventoryAvatarItemList.Count; i++)
        {
            AvatarData avatarData = GameManager.instance.playerData.inventoryAvatarItemList[i];

            switch (_itemMenuType)
            {
                case ItemMenuType.AVATAR_EQUIP:
                case ItemMenuType.AVATAR_SELL:
                    break;
                default:
                    // Outside the equip and sell modes, avatars that do not match classType are
                    // skipped; NONE keeps them all.
                    if (classType != CharacterClassType.NONE && !StaticFunction.CompareCharacterClassType(avatarData.avatarTable.equipClass, classType))
                        continue;
                    break;
            }

            avatarDataList.Add(avatarData);
        }

        // The shown-equipped flag and the display choices are stored before the rebuild.
        _lastShowEquippedItem = showEquippedItem;
        _setAvatarInventoryProperty.classType = classType;
        _setAvatarInventoryProperty.displayType = displayType;
        _setAvatarInventoryProperty.partsType = partsType;

        SetListView(avatarDataList, false);
    }





    /// <summary>
    /// Avatar version of SelectItem: toggles the guid within the selection cap and, in AVATAR_SELL,
    /// adds or subtracts the avatar's prices from the sell window's total.
    /// </summary>
    void SelectItemAvatar(ListItem listItem)
    {
        InventoryAvatarListItem drawItem = (InventoryAvatarListItem)listItem;

        InventoryAvatarItemData inventoryAvatarItemData = (InventoryAvatarItemData)drawItem.GetData();
        UIAvatarIcon avatarIcon = drawItem.avatarIcon;
        AvatarData avatarData = avatarIcon.GetAvatarData();

        AvatarKeyType guid = avatarData.guid;
        if (_selectItemList.Contains(guid))
        {
            inventoryAvatarItemData.isSelected = false;
            OnListItemUpdatedInventoryAvatar(listItem);
            _selectItemList.Remove(guid);

            if (_itemMenuType == ItemMenuType.AVATAR_SELL)
            {
                WindowCharacterEquip_New window = WindowManager.instance.GetWindow<WindowCharacterEquip_New>();
                window.UpdateSellPrice(-avatarData.avatarTable.sellingPrice, -avatarData.avatarTable.sellingCrystalPriceMin, -avatarData.avatarTable.sellingCrystalPriceMax);
            }
        }
        else
        {
            // The cap is checked only when adding, and a full list refuses with a toast.
            if (_selectItemList.Count >= _selectMaxCount)
            {
                string text = string.Format(TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_Common_ItemSelectMax"), selectMaxCount);
                Overlay.instance.ActivateToastMessage(text);
                return;
            }

            inventoryAvatarItemData.isSelected = true;
            OnListItemUpdatedInventoryAvatar(listItem);
            _selectItemList.Add(guid);

            if (_itemMenuType == ItemMenuType.AVATAR_SELL)
            {
                WindowCharacterEquip_New window = WindowManager.instance.GetWindow<WindowCharacterEquip_New>();
                window.UpdateSellPrice(avatarData.avatarTable.sellingPrice, avatarData.avatarTable.sellingCrystalPriceMin, avatarData.avatarTable.sellingCrystalPriceMax);
            }
        }
    }

    public void EquipItemAvatar(ListItem listItem)
    {
        UIAvatarIcon avatarIcon = ((InventoryAvatarListItem)listItem).avatarIcon;
        AvatarData avatarData = avatarIcon.GetAvatarData();

        OpenAvatarInfoWindow(avatarData);
    }

    /// <summary>
    /// Avatar version of OpenEquipInfoWindow, without accessory handling. An empty slot shows
    /// EQUIP, the avatar already in the slot shows EQUIP_CLEAR, and otherwise the worn avatar is
    /// found among the grid rows and the diff popup compares the two.
    /// </summary>
    public void OpenAvatarInfoWindow(AvatarData avatarData)
    {
        int partsIndex = (int)avatarData.avatarTable.equipSlotType - 1;

        // The worn avatar's key is read from the temp set at the avatar's slot index.
        AvatarKeyType compareGUID = _tempAvatarItemSet.partsList[partsIndex];

        if (!compareGUID.IsValid())
        {
            _itemInfoPopupWindow.SetAvatarData(InventoryItemInfoPopupWindow.INFO_TYPE.EQUIP, avatarData);
            _itemInfoPopupWindow.gameObject.SetActive(true);
        }
        else
        {
            // 선택된 아이템 일 경우
            if (avatarData.guid == _tempAvatarItemSet.partsList[partsIndex])
            {
                _itemInfoPopupWindow.SetAvatarData(InventoryItemInfoPopupWindow.INFO_TYPE.EQUIP_CLEAR, avatarData);
                _itemInfoPopupWindow.gameObject.SetActive(true);
                return;
            }

            // If the worn avatar is not among the grid rows, no popup opens.
            if (_tempAvatarItemSet.partsList[partsIndex].IsValid() || null != _listView)
            {
                List<ListItemData> itemList = _listView.GetItemDatas();
                for (int i = 0; i < itemList.Count; i++)
                {
                    AvatarData otherAvatarData = ((InventoryAvatarItemData)itemList[i]).info;

                    if (otherAvatarData == null)
                        continue;

                    if (otherAvatarData.guid != _tempAvatarItemSet.partsList[partsIndex])
                        continue;

                    _itemDiffPopupWindow.SetDiffAvatarData(otherAvatarData, avatarData);
                    _itemDiffPopupWindow.gameObject.SetActive(true);
                    return;
                }
            }
        }
    }

    void SetListView(List<AvatarData> avatarDataList, bool isEquipInventory)
    {
        // Same teardown as the equipment version before a new grid is built.
        if (null != _listView)
        {
            _listView.RemoveAllChild();
            Destroy(_listView);
            _listView = null;

            _scrollbar.value = 0;
            _scrollbar.barSize = 1;
        }

        if (null != _listView)
        {
            List<ListItemData> itemDatas = _listView.GetItemDatas();

            itemDatas.Clear();
            itemDatas.Capacity = avatarDataList.Count;

            for (int i = 0; i < avatarDataList.Count; i++)
            {
                InventoryAvatarItemData inventoryAvatarItemData = new InventoryAvatarItemData(i, avatarDataList[i]);
                inventoryAvatarItemData.isSelected = _selectItemList.Contains(avatarDataList[i].guid);
                itemDatas.Add(inventoryAvatarItemData);
            }

            _listView.RefreshDatas(itemDatas);

            return;
        }

        _listView = _listViewGameObject.AddComponent<GridListView>();

        if (isEquipInventory)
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

        _listView.onItemClicked = OnListItemClickedAvatar;

        ListProperties listProperty = new ListProperties();
        listProperty.isVertical = true;
        listProperty.max_lineCount = 5;	// 형제 Grid의 개수라고 보면 된다
        listProperty.max_gridCount = 5;	// 한 줄의 Grid Change Count; 풀링 될 아이템 개수를 지정해야 한다

        // The avatar grid uses only the general heights and leaves the background size unchanged.
        if (RotationManager.Instance.isLandscape)
        {
            listProperty.itemTopPosition = 193.0f;
            listProperty.listHeight = 510.0f;
        }
        else
        {
            listProperty.itemTopPosition = 186.0f;
            listProperty.listHeight = 353.0f;
        }

        listProperty.listWidth = 630.0f;
        listProperty.itemWidth = 123.0f;
        listProperty.itemHeight = 123.0f;
        listProperty.itemPosZ = 0.0f;
        listProperty.offset_gridPosition = -(listProperty.listWidth * 0.5f) + listProperty.itemWidth * 0.5f;

        // Rows are built from the AvatarIcon prefab, and its drag-scroll component is removed the
        // same way as for equipment.
        GameObject originalItem = jRes.LoadData<GameObject>("UI/M4_UI/ItemUI/AvatarIcon", "None");

        if (null != originalItem.GetComponent<UIDragScrollView>())
        {
            DestroyImmediate(originalItem.GetComponent<UIDragScrollView>(), true);
        }

        int itemCountPerPage = (avatarDataList.Count <= 25) ? 25 : avatarDataList.Count;

        List<ListItemData> itemList = new List<ListItemData>(itemCountPerPage);

        for (int i = 0; i < avatarDataList.Count; i++)
        {
            InventoryAvatarItemData inventoryAvatarItemData = new InventoryAvatarItemData(i, avatarDataList[i]);
            inventoryAvatarItemData.isSelected = _selectItemList.Contains(avatarDataList[i].guid);
            itemList.Add(inventoryAvatarItemData);
        }

        // 비어있는 아이템 생성
        int addCount = 25 - (avatarDataList.Count);
        for (int i = 0; i < addCount; i++)
        {
            InventoryAvatarItemData inventoryAvatarItemData = new InventoryAvatarItemData(i, null);
            inventoryAvatarItemData.isSelected = false;
            itemList.Add(inventoryAvatarItemData);
        }

        // Avatar rows are always sorted; there is no NEVER check here.
        itemList.Sort(SortAvatar);

        for (int i = 0; i < itemList.Count; i++)
            itemList[i].index = i;

        _listView.CreateList<InventoryAvatarListItem>(originalItem, listProperty, itemList, _scrollbar);
    }

    void OnListItemAddedInventoryAvatar(ListItem listItem)
    {
        // Same 0.8 scale and 153 collider as inventory equipment rows.
        listItem.GetComponent<BoxCollider>().size = new Vector3(153.0f, 153.0f, 1.0f);
        listItem.transform.localScale = Vector3.one * 0.8f;

        OnListItemUpdatedInventoryAvatar(listItem);
    }

    void OnListItemAddedEquipAvatar(ListItem listItem)
    {
        listItem.GetComponent<BoxCollider>().size = new Vector3(_listView.GetListProperty().itemWidth, _listView.GetListProperty().itemHeight, 1.0f);

        OnListItemUpdatedEquipAvatar(listItem);
    }

    /// <summary>
    /// Repaints one avatar row. In AVATAR_EQUIP it sets the owner mark and blinds avatars the
    /// selected class cannot wear. In AVATAR_SELL the blind overlay also shades selected and locked
    /// avatars, and a plain owner mark shows for worn ones.
    /// </summary>
    void OnListItemUpdatedInventoryAvatar(ListItem listItem)
    {
        InventoryAvatarListItem drawItem = (InventoryAvatarListItem)listItem;
        UIAvatarIcon itemIcon = drawItem.avatarIcon;
        GameObject blindTexture = drawItem.blindGameObject;

        InventoryAvatarItemData inventoryAvatarItemData = (InventoryAvatarItemData)drawItem.GetData();

        // The texture is cleared before the update so a reused row does not show the previous
        // avatar.
        itemIcon.itemTexture.mainTexture = null;

        AvatarData avatarData = inventoryAvatarItemData.info;
        itemIcon.UpdateAvatarData(avatarData);

        // An empty padding row only gets the icon update.
        if (avatarData == null)
            return;

        NavigatorManager.Instance.SetVisiableNavigatorObj(NavigatorManager.NAVIGATOR_VIEW_TYPE.MARK, itemIcon.gameObject, avatarData.isNewItem);

        switch (_itemMenuType)
        {
            case ItemMenuType.AVATAR_EQUIP:
                {
                    itemIcon.SetActiveEquipIcon(false, CharacterClassType.NONE);

                    if (avatarData.characterGUID != _characterData.guid)
                    {
                        CharacterData characterData = GameManager.instance.playerData.GetCharacterData(avatarData.characterGUID);
                        if (characterData != null)
                        {
                            itemIcon.SetActiveEquipIcon(true, characterData.classType);
                        }
                    }
                    else if (avatarData.isAvatarInSet[_characterData.selectAvatarItemSetIndex])
                    {
                        itemIcon.SetActiveEquipIcon(true, _characterData.classType);
                    }

                    // All-class avatars and avatars matching the stored class stay unblinded.
                    if (avatarData.avatarTable.equipClass != CharacterClassType.ALL_CLASS && !StaticFunction.CompareCharacterClassType(avatarData.avatarTable.equipClass, _setAvatarInventoryProperty.classType))
                        blindTexture.gameObject.SetActive(true);
                    else
                        blindTexture.gameObject.SetActive(false);
                }
                break;
            case ItemMenuType.AVATAR_SELL:
                {
                    // The selection mark and the blind shade both follow the row's isSelected
                    // flag.
                    drawItem.iconSelectObject.SetActive(inventoryAvatarItemData.isSelected);
                    blindTexture.gameObject.SetActive(inventoryAvatarItemData.isSelected);

                    // 선택 불가 판매 아이템이면 판매 제외 바인드
                    if (avatarData.IsLock)
                    {
                        blindTexture.gameObject.SetActive(true);
                    }

                    // 캐릭 체크 아이템이면
                    if (avatarData.characterGUID != CharacterKeyType.DefaultValue)
                    {
                        // 캐릭 체크 이미지 켜기
                        itemIcon.SetActiveEquipIcon(true, CharacterClassType.NONE);
                    }
                    else
                    {
                        itemIcon.SetActiveEquipIcon(false, CharacterClassType.NONE);
                    }
                }
                break;
        }
    }

    void OnListItemUpdatedEquipAvatar(ListItem listItem)
    {
        UIAvatarIcon itemIcon = ((InventoryAvatarListItem)listItem).avatarIcon;
        GameObject blindTexture = ((InventoryAvatarListItem)listItem).blindGameObject;
        AvatarData avatarData = ((InventoryAvatarItemData)listItem.GetData()).info;

        itemIcon.itemTexture.mainTexture = null;

        // Simpler painter for equip-style avatar rows: icon, a mark for any valid owner, and the
        // blind always off.
        itemIcon.UpdateAvatarData(avatarData);

        // 장착 아이콘 표시
        if (avatarData.characterGUID.IsValid())
            itemIcon.SetActiveEquipIcon(true, CharacterClassType.NONE);
        else
            itemIcon.SetActiveEquipIcon(false, CharacterClassType.NONE);

        blindTexture.gameObject.SetActive(false);
    }

    void OnListMoveStartAvatar(float moveDistance)
    {
        if (null != ScreenTouchEffect.Instance)
            ScreenTouchEffect.Instance.HideLoaderEffect();
    }

    void OnListItemPressedAvatar(bool isPress, ListItem listItem)
    {
        if (!isPress && null != ScreenTouchEffect.Instance)
        {
            ScreenTouchEffect.Instance.HideLoaderEffect();
        }
    }

    void OnListItemLongPressStartAvatar(ListItem listItem)
    {
        if (GameManager.instance.IsTutorialWidgetActive(false))
            return;

        if (null != ScreenTouchEffect.Instance)
        {
            ScreenTouchEffect.Instance.ShowLoaderEffect(listItem.transform.position, 0.8f);
        }
    }

    void OnListItemLongPressedAvatar(ListItem listItem)
    {
        if (GameManager.instance.IsTutorialWidgetActive(false))
            return;

        if (null != ScreenTouchEffect.Instance)
        {
            ScreenTouchEffect.Instance.HideLoaderEffect();
        }

        ((InventoryAvatarListItem)listItem).avatarIcon.OnHoldBtn(listItem.gameObject);
    }

    void OnListItemClickedAvatar(ListItem listItem)
    {
        UIAvatarIcon itemIcon = ((InventoryAvatarListItem)listItem).avatarIcon;
        GameObject blindTexture = ((InventoryAvatarListItem)listItem).blindGameObject;

        AvatarData avatarData = itemIcon.GetAvatarData();

        // Empty padding rows ignore the click.
        if (avatarData == null)
            return;

        switch (_itemMenuType)
        {
            case ItemMenuType.AVATAR_SELL:
                // Locked avatars ignore the click in AVATAR_SELL; other avatars toggle their
                // selection.
                if (avatarData.IsLock)
                    return;

                SelectItemAvatar(listItem);
                break;
            case ItemMenuType.AVATAR_EQUIP:
                // A blinded avatar only opens the info popup; any other goes through
                // OpenAvatarInfoWindow.
                if (blindTexture.gameObject.activeSelf)
                {
                    _itemInfoPopupWindow.SetAvatarData(InventoryItemInfoPopupWindow.INFO_TYPE.INFO, avatarData);
                    _itemInfoPopupWindow.gameObject.SetActive(true);
                }
                else
                {
                    EquipItemAvatar(listItem);
                }
                return;
        }
    }

    /// <summary>
    /// Returns the stronger of two items of the same slot, or null for different slots or parts not
    /// listed. Weapons compare the sum of physical, magical and universal attack. Armour pieces
    /// compare physical plus magical defence, and accessories compare rank. Ties go to B; for
    /// example, two weapons with 120 attack each return B.
    /// </summary>
    EquipData CheckBetterThanEquipData(EquipData equipDataA, EquipData equipDataB)
    {
        if (equipDataA.equipBaseTable.equipSlotType != equipDataB.equipBaseTable.equipSlotType)
            return null;

        switch (equipDataA.equipBaseTable.equipSlotType)
        {
            case CharacterEquipParts.MainWeapon:
            case CharacterEquipParts.SubWeapon:
                int equipPower_A = equipDataA.GetIntStat(IntStatType.Attack_Physical) + equipDataA.GetIntStat(IntStatType.Attack_Magical) + equipDataA.GetIntStat(IntStatType.Universal_Attack);
                int equipPower_B = equipDataB.GetIntStat(IntStatType.Attack_Physical) + equipDataB.GetIntStat(IntStatType.Attack_Magical) + equipDataB.GetIntStat(IntStatType.Universal_Attack);
                return equipPower_A <= equipPower_B ? equipDataB : equipDataA;

            case CharacterEquipParts.Helmet:
            case CharacterEquipParts.Armor:
            case CharacterEquipParts.Pants:
            case CharacterEquipParts.Glove:
            case CharacterEquipParts.Boots:
                int defensePower_A = equipDataA.GetIntStat(IntStatType.Defense_Physical) + equipDataA.GetIntStat(IntStatType.Defense_Magical);
                int defensePower_B = equipDataB.GetIntStat(IntStatType.Defense_Physical) + equipDataB.GetIntStat(IntStatType.Defense_Magical);
                return defensePower_A <= defensePower_B ? equipDataB : equipDataA;

            case CharacterEquipParts.Accessory:
                return equipDataA.equipBaseTable.equipRank <= equipDataB.equipBaseTable.equipRank ? equipDataB : equipDataA;
        }

        return null;
    }

    /// <summary>
    /// Chooses the best wearable item per slot from unowned items and items this character already
    /// owns. Any improvements are written into tempEquipItemSet, and the whole set goes out in one
    /// request when something changed. When the second accessory slot is open, a new best accessory
    /// pushes the old best into it, and a runner-up competes for it.
    /// </summary>
    public void OnAutoEquipItem()
    {
        EquipData[] bestEquipItemList = new EquipData[9];

        // The second accessory slot counts only when openSlotAccessory is at least 2.
        bool isEnableAccessorySlot = 2 <= _characterData.GetPromotionData().openSlotAccessory;

        Dictionary<CharacterEquipParts, List<EquipData>> equipDataDic = new Dictionary<CharacterEquipParts, List<EquipData>>();

        for (int i = 0; i < GameManager.instance.playerData.inventoryEquipItemList.Count; i++)
        {
            EquipData equipData = GameManager.instance.playerData.inventoryEquipItemList[i];

            if (equipData.equipBaseTable == null)
                continue;

            // Items worn by another character are skipped, so auto-equip never takes them away.
            if (equipData._characterGUID != CharacterKeyType.DefaultValue && equipData._characterGUID != _characterData.guid)
                continue;

            // Items the character's class cannot use are skipped.
            if (!_characterData.CheckClassType(equipData.equipBaseTable.equipClass))
                continue;

            int partsIndex = (int)equipData.equipBaseTable.equipSlotType - 1;
            // The first candidate for a slot is taken without comparison.
            if (bestEquipItemList[partsIndex] == null)
            {
                bestEquipItemList[partsIndex] = equipData;
                continue;
            }

            // 현재 파츠에 선택된 장비가 있을 경우
            EquipData betterEquipData = CheckBetterThanEquipData(bestEquipItemList[partsIndex], equipData);
            // Null means the comparison did not apply, and the candidate is dropped.
            if (betterEquipData == null)
                continue;

            if (betterEquipData != bestEquipItemList[partsIndex])
            {
                // Example: if accessory A holds the first slot and a stronger accessory B arrives,
                // A moves to the next index and B takes the first.
                if (isEnableAccessorySlot && equipData.equipBaseTable.equipSlotType == CharacterEquipParts.Accessory)
                    bestEquipItemList[partsIndex + 1] = bestEquipItemList[partsIndex];

                bestEquipItemList[partsIndex] = betterEquipData;
            }
            else
            {
                // A weaker accessory gets a second chance at the next index: it fills that slot if
                // empty, or replaces its holder if stronger.
                if (isEnableAccessorySlot && equipData.equipBaseTable.equipSlotType == CharacterEquipParts.Accessory)
                {
                    partsIndex++;
                    if (bestEquipItemList[partsIndex] == null)
                    {
                        bestEquipItemList[partsIndex] = equipData;
                        continue;
                    }

                    betterEquipData = CheckBetterThanEquipData(bestEquipItemList[partsIndex], equipData);
                    if (betterEquipData == null)
                        continue;

                    bestEquipItemList[partsIndex] = betterEquipData;
                }
            }
        }

        // 장착할만한 아이템이 있는지 체크
        bool isEquipSet = false;
        // Only slots whose candidate differs from the current guid are changed; slots without a
        // candidate keep their item.
        for (int i = 0, count = 9; i < count; i++)
        {
            if (bestEquipItemList[i] == null)
                continue;

            if (tempEquipItemSet.partsList[i] == bestEquipItemList[i].guid)
                continue;

            tempEquipItemSet.partsList[i] = bestEquipItemList[i].guid;
            isEquipSet = true;
        }

        // 장착체이인지 서버전송
        if (isEquipSet)
            MetaNetworkManager.SendEquipSetAll(new ApiClient.OnRecvHandler(OnRecvEquipSetAll), _characterData.GUID, _characterData.selectEquipItemSetIndex, tempEquipItemSet.partsList);
    }

    /// <summary>
    /// Applies the reply to an auto-equip. For each of the nine slots that differ between the
    /// reply's active set and the old one, the incoming item takes this character as owner and
    /// joins the active set. The outgoing item leaves the set and loses its owner when no set holds
    /// it any more. The grid is refreshed as after a single equip.
    /// </summary>
    public void OnRecvEquipSetAll(object req, ApiClient client)
    {
        MetaNetworkManager.Log.Invoke(client.debugLogString);
        Overlay.instance.DeactivateLoadingIndicatorReq(req);

        PktEquipSetAll reply = ((PktEquipSetAll)req);

        PlayerData playerData = GameManager.instance.playerData;

        EquipItemSet equipItemSet = new EquipItemSet();
        // The reply list is taken at the character's active set index.
        equipItemSet.partsList = reply.response.EquipItemData[_characterData.selectEquipItemSetIndex];

        EquipItemSet prevEquipItemSet = _characterData.GetSelectEquipItemSet();

        EquipData curEquipData = null;
        EquipData preEquipData = null;
        bool isEquipCharacter = false;
        int maxEquipItemSetIndex = TableManager.instance.GetTable<GameSetupTable>().MaxCharacterEquipItemSet;

        for (int j = 0, jCount = 9; j < jCount; j++)
        {
            if (equipItemSet.partsList[j] == prevEquipItemSet.partsList[j])
                continue;

            // Here curEquipData holds the item that left the slot and preEquipData the one that
            // entered it.
            curEquipData = playerData.GetEquipData(prevEquipItemSet.partsList[j]);
            preEquipData = playerData.GetEquipData(equipItemSet.partsList[j]);

            // The incoming item is assigned to this character and flagged as part of the active
            // set.
            preEquipData.characterGUID = _characterData.guid;
            preEquipData.characterClassType = _characterData.classType;
            preEquipData.isEquipInSet[_characterData.selectEquipItemSetIndex] = true;
            // The outgoing item's owner is kept while any other set still holds it.
            if (curEquipData != null)
            {
                curEquipData.isEquipInSet[_characterData.selectEquipItemSetIndex] = false;

                isEquipCharacter = false;

                for (int k = 0; k < maxEquipItemSetIndex; k++)
                {
                    if (curEquipData.isEquipInSet[k])
                    {
                        isEquipCharacter = true;
                        break;
                    }
                }

                if (!isEquipCharacter)
                    curEquipData.characterGUID = CharacterKeyType.DefaultValue;
            }
        }

        // The active set is replaced only after the loop, because the loop compares against the
        // old set.
        _characterData.SetEquipItemSet(_characterData.selectEquipItemSetIndex, equipItemSet);

        WindowCharacterEquip_New window = WindowManager.instance.GetWindow<WindowCharacterEquip_New>();
        window.RefreshCharacterWindow(INVENTORY_TYPE.EQUIP);

        if (null != _listView)
        {
            List<ListItemData> itemList = _listView.GetItemDatas();
            itemList.Sort(SortEquip);

            for (int i = 0; i < itemList.Count; i++)
                itemList[i].index = i;

            _listView.Redraw();
        }

        if (GameTestProperty.bSimulationMode)
            WindowCharacterEquip_New.IsEquipChanged = true;
    }

    public void SellOrBreak(object Data)
    {
        // The action wraps BreakItem; selling is not part of this path.
        System.Action<object> func = (objData) =>
        {
            BreakItem(objData);
        };

        EquipData equipData = Data as EquipData;
        // Unbreakable items get a toast, and breakable ones go to BreakItem.
        if (WindowEquipBreak.CanBreakEquipment(equipData))
        {
            func(Data);
        }
        else
            Overlay.instance.ActivateToastMessage(TableManager.instance.GetStringData("GameUI_Popup_Toast_CannotEquipBreak"));
    }

    /// <summary>
    /// Sells one item through the equip window's bulk sell path. The shared selection list is
    /// cleared and then holds only this item; the window's price total is reset to this item's
    /// prices, and OnEquipAllSellOk runs. A locked item stops with a toast after the selection list
    /// has already been cleared.
    /// </summary>
    public void SellItem(object Data)
    {
        selectItemList.Clear();

        int sellPrice = 0;
        int crystalPriceMin = 0;
        int crystalPriceMax = 0;

        // Equipment and avatars each fill the selection and prices after their own type test.
        EquipData equipData = Data as EquipData;
        if (equipData != null)
        {
            if (equipData.IsLock)
            {
                Overlay.instance.ActivateToastMessageLocalized("GameUI_Popup_Toast_IsSellable_False");
                return;
            }

            selectItemList.Add(equipData.guid);
            sellPrice = equipData.equipBaseTable.sellingPrice;
            crystalPriceMin = equipData.equipBaseTable.sellingCrystalPriceMin;
            crystalPriceMax = equipData.equipBaseTable.sellingCrystalPriceMax;
        }

        AvatarData avatarData = Data as AvatarData;
        if (avatarData != null)
        {
            if (avatarData.IsLock)
            {
                Overlay.instance.ActivateToastMessageLocalized("GameUI_Popup_Toast_IsSellable_False");
                return;
            }

            selectItemList.Add(avatarData.guid);
            sellPrice = avatarData.avatarTable.sellingPrice;
            crystalPriceMin = avatarData.avatarTable.sellingCrystalPriceMin;
            crystalPriceMax = avatarData.avatarTable.sellingCrystalPriceMax;
        }

        // Any other object type stops here, with the selection list left empty.
        if (equipData == null && avatarData == null)
            return;

        WindowCharacterEquip_New window = WindowManager.instance.GetWindow<WindowCharacterEquip_New>();
        window.InitSellPrice();
        window.UpdateSellPrice(sellPrice, crystalPriceMin, crystalPriceMax);

        window.OnEquipAllSellOk();
    }

    public void BreakItem(object Data)
    {
        // Locked items stop with the not-sellable toast before the break reward lookup.
        EquipData equipData = Data as EquipData;
        if (equipData != null)
        {
            if (equipData.IsLock)
            {
                Overlay.instance.ActivateToastMessageLocalized("GameUI_Popup_Toast_IsSellable_False");
                return;
            }
        }

        // 부수기 소재 받아오기
        if (equipData == null)
            return;

        // The reward comes from the item's break reward group, and the break runs by the item's
        // guid.
        EquipBreakRewardData equipBreakRewardData = TableManager.instance.GetTable<EquipBreakRewardTable>().GetEquipBreakReward(equipData.equipBaseTable.breakRewardGroup);

        WindowEquipBreak.DoEquipBreak(equipBreakRewardData, equipData.guid);
    }

    /// <summary>
    /// Swaps in a new data object for the first row with the same guid; no repaint happens here, so
    /// the next redraw shows it.
    /// </summary>
    public void UpdateListItem(EquipData data)
    {
        if (_listView == null)
            return;

        List<ListItemData> itemList = _listView.GetItemDatas();

        for (int i = 0; i < itemList.Count; i++)
        {
            InventoryEquipItemData itemData = ((InventoryEquipItemData)itemList[i]);

            EquipData equipData = itemData.info;
            if (itemData.info == null) continue;
            if (itemData.info.guid != data.guid) continue;

            itemData.info = data;
            break;
        }
    }

    public void UpdateListItemForBlind(bool blind)
    {
        if (_listView == null)
            return;

        // Rows come from the pooled row objects, so only rows currently built are repainted.
        List<ListItem> itemList = _listView.GetItems();

        for (int i = 0; i < itemList.Count; i++)
        {
            InventoryEquipListItem drawItem = (InventoryEquipListItem)itemList[i];

            UIEquipIcon equipIcon = ((InventoryEquipListItem)itemList[i]).equipIcon;
            EquipData equipData = equipIcon.GetEquipData();

            // Rows in the selection list keep their current look; every other row is repainted.
            if (equipData != null && selectItemList.Contains(equipData.guid))
                continue;

            OnListItemUpdatedInventory(itemList[i]);
        }
    }

    /// <summary>
    /// 리스트 데이터중 하나를 제거
    /// </summary>
    /// <param name="sortFunction">null일경우는 재배치 하지 않는다.</param>
    public void RemoveItem(EquipData data, System.Comparison<ListItemData> sortFunction = null)
    {
        if (_listView == null)
            return;

        bool isSuccessfullyRemove = false;

        // GetItemDatas returns the grid's own list, so RemoveAt changes the grid directly.
        List<ListItemData> itemList = _listView.GetItemDatas();

        for (int i = 0; i < itemList.Count; i++)
        {
            InventoryEquipItemData itemData = ((InventoryEquipItemData)itemList[i]);

            EquipData equipData = itemData.info;
            if (equipData == null) continue;
            if (equipData.guid != data.guid) continue;

            // Only the first matching row is removed. If none matches, the method returns without
            // redrawing.
            itemList.RemoveAt(i);
            isSuccessfullyRemove = true;
            break;
        }

        if (!isSuccessfullyRemove)
            return;

        if (sortFunction != null)
            itemList.Sort(sortFunction);

        // Indices are renumbered whether or not a sort function was given, then the grid redraws.
        for (int i = 0; i < itemList.Count; i++)
            itemList[i].index = i;

        _listView.Redraw();
    }

    /// <summary>
    /// Drops a material from the SELECT_LEVELUP selection. The material flag is cleared first so
    /// that IsFilteringEquipData judges the item as an ordinary inventory item. If the current
    /// filter now hides it, its row data is removed. Otherwise its row is toggled through
    /// SelectItem, or, if no row shows it, its data is unflagged. Both paths drop the guid, re-sort
    /// with SortSelectedEquipData and redraw.
    /// </summary>
    public void RemoveSelectedItem(EquipData data)
    {
        if (_itemMenuType != ItemMenuType.SELECT_LEVELUP)
            return;
        // Nothing happens when there is no grid or the guid is not selected.
        if (_listView == null || !selectItemList.Contains(data.guid))
            return;

        bool removeOnlyListData = false;

        // 보여줄 필터의 조건이 아이템의 어느 변경에 영향이 있는지 체크한다.
        data.isSelectedData = false; // 변경으로 영향이 있는지 조건 체크 전에 해줘야지 view 개체가 아닌 데이터 체크에 영항이 가나봐..
        // True means the filter would hide the item now that it is no longer a material.
        if (IsFilteringEquipData(data))
        {
            // filter로 리스트에서 눈에 보이지 아이템이니 ListItem 에서도 제거한다.
            List<ListItemData> itemList = _listView.GetItemDatas();

            // Removes the matching row data so the item disappears from the list.
            for (int i = 0; i < itemList.Count; i++)
            {
                InventoryEquipItemData itemData = ((InventoryEquipItemData)itemList[i]);
                EquipData equipData = itemData.info;
                if (equipData == null)
                    continue;

                if (equipData.guid != data.guid)
                    continue;

                itemData.isSelected = false;
                equipData.isSelectedData = false;
                itemList.RemoveAt(i);
                break;
            }

            // The guid leaves the selection before re-sorting.
            selectItemList.Remove(data.guid);

            // 정렬 다시 해준다.
            itemList.Sort(SortSelectedEquipData);

            for (int i = 0; i < itemList.Count; i++)
                itemList[i].index = i;

            _listView.Redraw();
        }
        else // 기존 리스트 아이템 체크만 뺀다.
        {
            // Searches the built rows; an item scrolled out of view may not be among them.
            List<ListItem> itemList = _listView.GetItems();
            for (int i = 0; i < itemList.Count; i++)
            {
                UIEquipIcon icon = ((InventoryEquipListItem)itemList[i]).equipIcon;
                EquipData equipData = icon.GetEquipData();
                if (equipData == null)
                    continue;

                if (equipData.guid != data.guid)
                    continue;

                // 개체 업데이트를 위해 SelectItem를 이용해 유예주어 동기화간 이벤트호출 
                SelectItem(itemList[i]);
                // SelectItem above still found the guid in the selection, so it took its deselect
                // branch; the flag is cleared again for certainty.
                equipData.isSelectedData = false;
                removeOnlyListData = true;

                break;
            }

            List<ListItemData> dataList = _listView.GetItemDatas();
            // When no built row showed the item, its row data is unflagged directly.
            if (!removeOnlyListData)
            {
                for (int i = 0; i < dataList.Count; i++)
                {
                    InventoryEquipItemData itemData = ((InventoryEquipItemData)dataList[i]);
                    EquipData equipData = itemData.info;
                    if (equipData == null) continue;
                    if (equipData.guid != data.guid) continue;

                    itemData.isSelected = false;
                    equipData.isSelectedData = false;
                    break;
                }
            }

            // 정렬 다시 해준다.
            dataList.Sort(SortSelectedEquipData);

            // Indices follow the new order so the redraw places rows correctly.
            for (int i = 0; i < dataList.Count; i++)
                dataList[i].index = i;

            _listView.Redraw();

            // The guid is removed at the end, after SelectItem may already have removed it.
            selectItemList.Remove(data.guid);
        }
    }

    /// <summary>
    /// Reapplies the heights SetListView uses for the current orientation to the live list
    /// properties and to the background, then redraws. Both popups are given the box's position to
    /// realign. Without a grid, only the background and the popups change.
    /// </summary>
    public void OnOrientationChanged()
    {
        ListProperties listProperty = null;

        if (null != _listView)
        {
            listProperty = _listView.GetListProperty();
        }

        // In landscape the background is 600 tall in every mode; only the list top and height
        // differ by mode.
        if (RotationManager.Instance.isLandscape)
        {
            if (_itemMenuType == ItemMenuType.LEVELUP || _itemMenuType == ItemMenuType.RARITYUP ||
                _itemMenuType == ItemMenuType.GRADEUP || _itemMenuType == ItemMenuType.SOCKET ||
                _itemMenuType == ItemMenuType.SELECT_LEVELUP || _itemMenuType == ItemMenuType.SELECT_RARITYUP ||
                _itemMenuType == ItemMenuType.GRADEUP_TIERUP || _itemMenuType == ItemMenuType.SELECT_SOCKET1 ||
                _itemMenuType == ItemMenuType.PROMOTIONUP || _itemMenuType == ItemMenuType.SELECT_PROMOTIONUP ||
                _itemMenuType == ItemMenuType.EQUIP_BREAK)
            {
                if (listProperty != null)
                {
                    listProperty.itemTopPosition = 180.0f;
                    listProperty.listHeight = 485.0f;
                }
            }
            else
            {
                if (listProperty != null)
                {
                    listProperty.itemTopPosition = 193.0f;
                    listProperty.listHeight = 510.0f;
                }
            }

            backGround.height = 600;
        }
        else
        {
            if (_itemMenuType == ItemMenuType.LEVELUP || _itemMenuType == ItemMenuType.RARITYUP ||
                _itemMenuType == ItemMenuType.GRADEUP || _itemMenuType == ItemMenuType.SOCKET ||
                _itemMenuType == ItemMenuType.SELECT_LEVELUP || _itemMenuType == ItemMenuType.SELECT_RARITYUP ||
                _itemMenuType == ItemMenuType.GRADEUP_TIERUP || _itemMenuType == ItemMenuType.SELECT_SOCKET1 ||
                _itemMenuType == ItemMenuType.PROMOTIONUP || _itemMenuType == ItemMenuType.SELECT_PROMOTIONUP ||
                _itemMenuType == ItemMenuType.EQUIP_BREAK)
            {
                if (listProperty != null)
                {
                    listProperty.itemTopPosition = 80.0f;
                    listProperty.listHeight = 276.0f;
                }

                backGround.height = 390;
            }
            else
            {
                if (listProperty != null)
                {
                    listProperty.itemTopPosition = 186.0f;
                    listProperty.listHeight = 353.0f;
                }

                backGround.height = 435;
            }
        }

        // The redraw applies the edited list properties to the existing rows without rebuilding
        // them.
        if (null != _listView)
        {
            _listView.Redraw();
        }

        // Each popup realigns to this box's local position.
        if (_itemDiffPopupWindow != null)
            _itemDiffPopupWindow.OnOrientationChanged(this.transform.localPosition);
        if (_itemInfoPopupWindow != null)
            _itemInfoPopupWindow.OnOrientationChanged(this.transform.localPosition);
    }
}
