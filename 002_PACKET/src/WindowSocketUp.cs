/*
 * A Unity/NGUI window where the player picks one equipment item, chooses etc items (filtered as
 * Jewel) for its empty gem sockets, and sends set-stone or remove-stone requests. Awake caches
 * child objects by hierarchy path. Init calls SetBaseItem, which clears the per-socket picks,
 * rebuilds the equip inventory and, when an item is set, redraws the option rows and socket slots.
 * A slot click goes through FindMeterCore, which records the socket in _lastMeterCoreType and
 * opens the material box. OnSetMeterCore or OnSetMeterCoreCancel close that box, and
 * SetSelectMeterCoreList keeps item selection counts and the gold label in step. Server callbacks
 * write the response into player data and call SetBaseItem again, and OnOrientationChanged lays
 * the panels out for landscape or portrait while the window is enabled.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

[WindowPrefabAttribute(WindowPrefabPath.M4_UI__WindowUI__WindowSocketUpR)]
public class WindowSocketUp : BaseMainWindow
{
    #region .. Initialize Variables ..
    #region .. Inspector Serializable ..
    private UILabel _goldCostLabel = null;
    private UIEquipIcon _baseEquipIcon = null;

    /// <summary>
    /// The equipment being socketed, or null when no base item is chosen. SetMeterCore,
    /// SetOptionList, SetRemoveBtnObjectActive, FindMeterCore and OnSetStone read
    /// _equipData.gemOptions or guid without a null check, so they expect a base item to be set.
    /// </summary>
    private EquipData _equipData = null;
    private GameObject _baseMsgBoxObj = null;
    private GameObject _baseOptionBoxObj = null;

    // option slot
    private GameObject[] _meterCoreObj = null;
    private GameObject[] _meterCoreSelectIconObj = null;
    private GameObject[] _meterCoreRemoveBtnObj = null;
    /// <summary>
    /// Per-slot effect objects. The array is allocated in Awake with null entries, and
    /// PlayerSlotEffect fills each entry the first time that slot plays.
    /// </summary>
    private GameObject[] _slotFX = null;

    /// <summary>
    /// Read by OnResumeWindow to decide whether to reopen the material box.
    /// ResetUtilWindowOpenState and HideUtilWindows set it to false.
    /// </summary>
    private bool _isActiveEtcInventory = false;
    /// <summary>
    /// The socket whose material box is open. FindMeterCore sets it, and OnSetMeterCore and
    /// OnSetMeterCoreCancel map it back to a slot index. NONE maps to index 0.
    /// </summary>
    private ItemMenuType _lastMeterCoreType = ItemMenuType.NONE;

    private EquipInventoryBox _equipInventoryBox = null;
    private EtcInventoryBox _etcInventoryBox = null;

    private UIButton _socketUpBtn = null;
    private UILabel _socketUpLabel = null;

    private GameObject _titleObj = null;
    private GameObject _baseObj = null;
    private UISprite _baseBackGroundSprite = null;
    private GameObject _bottomBoxObj = null;

    private UITexture _backGroundTexture = null;

    private UILabel _invenCountLabel = null;
    private UIButton _buyInventoryBtn = null;
    #endregion

    private ItemTableList _itemTableList = null;

    private List<GameObject> _optionList = new List<GameObject>();
    /// <summary>
    /// The picked etc item guid for each socket, with DefaultValue (IsValid false) meaning no pick.
    /// Index i lines up with gemOptions[i], _optionList[i] and slot i, and OnSetStone sends the
    /// three entries in order.
    /// </summary>
    private ItemKeyType[] _selectMeterCore = new ItemKeyType[3];
    /// <summary>
    /// A reused buffer for SocketItemSelectState. FindMeterCore refills it with only the current
    /// slot's pick.
    /// </summary>
    private List<ItemKeyType> _selectList = new List<ItemKeyType>();
    #endregion

    #region .. Override Method ..
    /// <summary>
    /// Identifies this window to the main window system, together with the group returned below.
    /// </summary>
    public override E_MAIN_WINDOW_ID GetMainWindowID()
    {
        return E_MAIN_WINDOW_ID.MW_ITEM_SOCKET_UP;
    }

    public override E_MAIN_WINDOW_GROUP GetMainWindowGroup()
    {
        return E_MAIN_WINDOW_GROUP.WG_ITEM;
    }
    #endregion


    #region .. Unity Methods ..
    void Start()
    {
    }

    void Update()
    {
    }

    /// <summary>
    /// Subscribing and then calling the handler at once makes the layout match the current
    /// orientation as soon as the window shows, not only after the next rotation.
    /// </summary>
    void OnEnable()
    {
        RotationManager.Instance.OnOrientationChanged += OnOrientationChanged;
        OnOrientationChanged();
    }

    void OnDisable()
    {
        // Hides any slot effect left active so it is not visible the next time the window opens.
        // PlayerSlotEffect restarts an effect when it is needed again.
        if (_slotFX != null)
        {
            for (int i = 0; i < _slotFX.Length; ++i)
            {
                if (_slotFX[i] != null)
                {
                    _slotFX[i].SetActive(false);
                }
            }
        }

        NavigatorManager.Instance.DeleteNewEquipItem();
        NavigatorManager.Instance.DeleteNewAvatarItem();

        // Unsubscribing here pairs with OnEnable, so a disabled window does not relayout on
        // rotation.
        RotationManager.Instance.OnOrientationChanged -= OnOrientationChanged;
        _equipInventoryBox.ClearBaseEquipData();
    }

    /// <summary>
    /// Each lookup runs only while its field is still unset. The paths must match the prefab
    /// hierarchy: Transform.Find returns null for a wrong path, and the chained .gameObject or
    /// GetComponent call then throws.
    /// </summary>
    void Awake()
    {
        if (_backGroundTexture == null)
        {
            _backGroundTexture = transform.Find("BackGround").GetComponent<UITexture>();
        }

        if (_titleObj == null)
        {
            _titleObj = transform.Find("TitleBox").gameObject;
        }

        if (_baseObj == null)
        {
            _baseObj = transform.Find("BaseBox").gameObject;
        }

        if (_baseBackGroundSprite == null)
        {
            _baseBackGroundSprite = transform.Find("BaseBox/BackGround").GetComponent<UISprite>();
        }

        if (_bottomBoxObj == null)
        {
            _bottomBoxObj = transform.Find("BottomBox").gameObject;
        }

        // initialize base item
        if (_baseEquipIcon == null)
        {
            _baseEquipIcon = transform.Find("BaseBox/BaseSlot/Slot/EquipIcon").GetComponent<UIEquipIcon>();
            // NGUI resolves this delegate by method name, so renaming OnBaseItemClick breaks the
            // base icon click.
            _baseEquipIcon.AddClickEvent(new EventDelegate(this, "OnBaseItemClick"));
        }

        if (_baseMsgBoxObj == null)
        {
            _baseMsgBoxObj = transform.Find("BaseBox/MsgBox").gameObject;
        }

        if (_baseOptionBoxObj == null)
        {
            _baseOptionBoxObj = transform.Find("BaseBox/OptionBox").gameObject;
        }

        // initialize inventory box
        if (_equipInventoryBox == null)
        {
            _equipInventoryBox = transform.Find("InventoryBox").GetComponent<EquipInventoryBox>();
        }

        if (_etcInventoryBox == null)
        {
            _etcInventoryBox = transform.Find("MaterialInventoryBox").GetComponent<EtcInventoryBox>();
        }

        // initalize option list
        if (_optionList.Count == 0)
        {
            // Builds rows Option1 to Option3 in order, so row i shows gem option i.
            for (int i = 0; i < 3; i++)
            {
                _optionList.Add(transform.Find(string.Format("BaseBox/OptionBox/Option/Option{0}", i + 1)).gameObject);
            }
        }

        if (_goldCostLabel == null)
        {
            _goldCostLabel = transform.Find("BaseBox/GoldCostBox/LabelNeedGold").GetComponent<UILabel>();
        }

        // initialize meter core
        if (_meterCoreObj == null)
        {
            _meterCoreObj = new GameObject[3];
            for (int i = 0; i < 3; ++i)
            {
                _meterCoreObj[i] = transform.Find(string.Format("BaseBox/MaterialBox/MeterialSlotBox/Slot{0}", i + 1)).gameObject;
                // Each slot gets its own EtcIcon instance. The rename to MeterCore1 to MeterCore3
                // is what RefreshMeterCoreItem, SetMeterCore and SetOption later look up, and the
                // count label is hidden because a socket holds one item.
                GameObject meterCoreObj = NGUITools.AddChild(_meterCoreObj[i], jRes.LoadData<GameObject>("UI/M4_UI/ItemUI/EtcIcon", "None"));
                meterCoreObj.name = string.Format("MeterCore{0}", i + 1);
                meterCoreObj.transform.Find("LabelItemCount").gameObject.SetActive(false);
            }
        }

        if (_meterCoreSelectIconObj == null)
        {
            _meterCoreSelectIconObj = new GameObject[3];
            for (int i = 0; i < 3; ++i)
            {
                _meterCoreSelectIconObj[i] = transform.Find(string.Format("BaseBox/MaterialBox/MeterialSlotBox/Slot{0}/SelectIcon", i + 1)).gameObject;
            }
        }

        if (_meterCoreRemoveBtnObj == null)
        {
            _meterCoreRemoveBtnObj = new GameObject[3];
            for (int i = 0; i < 3; ++i)
            {
                // The format uses {0} twice, so slot 2 resolves to "Slot2/ButtonRemove2".
                // OnRemoveStone maps these button names back to slot indexes.
                _meterCoreRemoveBtnObj[i] = transform.Find(string.Format("BaseBox/MaterialBox/MeterialSlotBox/Slot{0}/ButtonRemove{0}", i + 1)).gameObject;
            }
        }


        if (_slotFX == null)
        {
            _slotFX = new GameObject[3];
        }

        // initalize socket up button
        if (_socketUpBtn == null)
        {
            _socketUpBtn = transform.Find("BottomBox/ButtonSocketUp").GetComponent<UIButton>();
        }

        if (_socketUpLabel == null)
        {
            _socketUpLabel = transform.Find("BottomBox/ButtonSocketUp/LabelSocketUp").GetComponent<UILabel>();
        }

        //Initialize Inven Expend Box
        if (_invenCountLabel == null)
        {
            _invenCountLabel = transform.Find("BottomBox/InvenCountBox/Count").GetComponent<UILabel>();
        }
        if (_buyInventoryBtn == null)
        {
            _buyInventoryBtn = transform.Find("BottomBox/ButtonBuyInven").GetComponent<UIButton>();
            // Clearing first keeps one handler, so a purchase popup does not open twice per click.
            _buyInventoryBtn.onClick.Clear();
            _buyInventoryBtn.onClick.Add(new EventDelegate(this, "OnBuyInventory"));
        }





        if (_itemTableList == null)
        {
            _itemTableList = TableManager.instance.GetTable<ItemTableList>();
        }
    }

    void OnBuyInventory()
    {
        // RefreshInventoryCount is the completion callback, so the count label and buy button
        // update after a purchase.
        UIHelper.instance.ShowPopupBuyInventory(INVENTORY_TYPE.EQUIP, RefreshInventoryCount);
    }

    void RefreshInventoryCount()
    {
        // Shows used over max equip slots; for example 47 items with a maximum of 50 gives
        // "47/50".
        _invenCountLabel.text = string.Format("{0}/{1}", GameManager.instance.playerData.inventoryEquipItemList.Count, GameManager.instance.playerData.GetMaxEquipInventoryCnt());

        int nextShopID = _itemTableList.GetInventoryNextShopID(INVENTORY_TYPE.EQUIP, GameManager.instance.playerData.buyInventoryData.GetData(INVENTORY_TYPE.EQUIP).buycnt);
        // The next shop id comes from the number of purchases so far. -1 means no further
        // expansion is offered, so the buy button is hidden.
        _buyInventoryBtn.gameObject.SetActive(nextShopID == -1 ? false : true);
    }

    /// <summary>
    /// Creates the slot effect lazily as a child of the slot and points its render-queue helper at
    /// the slot sprite. Turning an already active effect off and then on restarts it, so each call
    /// plays it from the start.
    /// </summary>
    void PlayerSlotEffect(int index)
    {
        if (_slotFX[index] == null)
        {
            GameObject slotObj = transform.Find(string.Format("BaseBox/MaterialBox/MeterialSlotBox/Slot{0}", index + 1)).gameObject;

            _slotFX[index] = NGUITools.AddChild(slotObj, jRes.LoadData_FX<GameObject>("FX/FX_Prefab/UI/Item_get_UI"));
            UI_EffectRenderQueue renderQueue = _slotFX[index].GetComponent<UI_EffectRenderQueue>();
            renderQueue.targetWidget = slotObj.GetComponent<UISprite>();
        }

        if (_slotFX[index].activeSelf == true)
        {
            _slotFX[index].SetActive(false);
        }

        _slotFX[index].SetActive(true);
    }
    #endregion




    #region .. Base Window Override ..
    public override void Close()
    {
    }
    #endregion




    #region .. Socket Up Insert Process ..
    /// <summary>
    /// Passing isInit true makes SetBaseItem reset the inventory filters to ALL. The inventory
    /// count is refreshed afterwards.
    /// </summary>
    public void Init(EquipData data)
    {
        SetBaseItem(data, true);

        //Init Inven Count
        RefreshInventoryCount();
    }

    // base item equip
    public void SetBaseItem(EquipData data, bool isInit = false)
    {
        // Every call discards the pending socket picks and sets the cost to 0, including calls
        // after server responses. A null item disables the socket button, shows the message box,
        // hides the options and material box and lists the inventory in SOCKET mode. A non-null
        // item shows its icon and options, lists the inventory in SELECT_SOCKET1 mode with the
        // item, and redraws the slots.
        _equipData = data;

        _goldCostLabel.text = "0";

        // Clearing the picks before UpDateMeterCore makes the redraw below show every open socket
        // as empty.
        RefreshMeterCoreItem();

        if (data == null)
        {
            _socketUpBtn.isEnabled = false;
            _socketUpLabel.color = Color.gray;

            _baseEquipIcon.gameObject.SetActive(false);
            _baseMsgBoxObj.gameObject.SetActive(true);
            _baseOptionBoxObj.gameObject.SetActive(false);
            _etcInventoryBox.gameObject.SetActive(false);

            _equipInventoryBox.Init(ItemMenuType.SOCKET, null);
        }
        else
        {
            _socketUpBtn.isEnabled = true;
            _socketUpLabel.color = Color.white;

            _baseEquipIcon.UpdateEquipData(data, IconDisplayType.SOCKET);
            _baseEquipIcon.gameObject.SetActive(true);

            _baseMsgBoxObj.gameObject.SetActive(false);
            _baseOptionBoxObj.gameObject.SetActive(true);

            _equipInventoryBox.Init(ItemMenuType.SELECT_SOCKET1, data);

            UpDateMeterCore();
        }

        // On first open every filter is reset to ALL. Later calls reuse the filters stored in the
        // inventory box, so the player's sort choice survives a base item change.
        if (isInit)
        {
            _equipInventoryBox.SetEquipInventoryItem(
                                                    WindowSort.FilterCharacterClassType_ALL,
                                                    FilterCharacterEquipParts.ALL,
                                                    FilterElementalType.ALL,
                                                    IconDisplayType.SOCKET,
                                                    0L,
                                                    false);
        }
        else
        {
            _equipInventoryBox.SetEquipInventoryItem(
                                                     _equipInventoryBox.setEquipInventoryProperty.filter_ClassType,
                                                     _equipInventoryBox.setEquipInventoryProperty.filter_EquipPartsType,
                                                     _equipInventoryBox.setEquipInventoryProperty.filter_ElementalType,
                                                     IconDisplayType.SOCKET,
                                                     0L,
                                                     false);
        }

        // This pairs with the pick reset above. The selection counts raised in
        // SetSelectMeterCoreList would otherwise stay marked on items no longer picked.
        ResetItemSelectedCount();
    }

    /// <summary>
    /// Clears every pick and shows all three slots as locked, empty and without a remove button. It
    /// also hides every select marker. SetMeterCore later unlocks the sockets the item has.
    /// </summary>
    private void RefreshMeterCoreItem()
    {
        for (int i = 0; i < _selectMeterCore.Length; ++i)
        {
            _selectMeterCore[i] = ItemKeyType.DefaultValue;
        }

        for (int i = 0; i < 3; ++i)
        {
            _meterCoreObj[i].transform.Find("LockSlot").gameObject.SetActive(true);
            _meterCoreObj[i].transform.Find(string.Format("MeterCore{0}", i + 1)).gameObject.SetActive(false);
            _meterCoreRemoveBtnObj[i].SetActive(false);
        }

        RefreshMeterCoreSelectIcon();
    }

    private void RefreshMeterCoreSelectIcon()
    {
        for (int i = 0; i < _meterCoreSelectIconObj.Length; ++i)
        {
            _meterCoreSelectIconObj[i].SetActive(false);
        }
    }

    /// <summary>
    /// Clicking a base icon that holds an item removes it from the base slot. A click without an
    /// icon or without equip data is ignored.
    /// </summary>
    public void OnBaseItemClick(GameObject obj)
    {
        UIEquipIcon icon = obj.GetComponent<UIEquipIcon>();
        if (icon == null || icon.GetEquipData() == null)
        {
            return;
        }

        SetBaseItem(null);
    }
    #endregion

    private void ResetItemSelectedCount()
    {
        // Zeroes the count on every item in the player's list, not only the items picked in this
        // window.
        for (int i = 0; i < GameManager.instance.playerData.itemDataList.Count; ++i)
        {
            GameManager.instance.playerData.itemDataList[i].itemSelectedCount = 0;
        }
    }

    public void OnShowSortWindow()
    {
        // The sort window receives the equip inventory box so it can read and apply that box's
        // filter state.
        WindowSort window = WindowManager.instance.GetWindow<WindowSort>();
        window.SetCheckBoxGroupIndex(_equipInventoryBox);
        window.SetWindowActive(true);
    }

    public void UpDateMeterCore(bool slotFX = false)
    {
        // Option rows are drawn before the slots. Both read _equipData.gemOptions and
        // _selectMeterCore.
        SetOptionList();
        SetMeterCore(slotFX);
    }

    public void UpdateGoldCost(int price)
    {
        // N0 adds group separators and no decimals; under a comma-grouping culture, 12500 shows as
        // "12,500".
        _goldCostLabel.text = string.Format("{0:N0}", price);
    }

    /// <summary>
    /// Closes the material box without changing the pick. FindMeterCore hid all remove buttons, so
    /// they are restored here from the stones and picks.
    /// </summary>
    public void OnSetMeterCoreCancel()
    {
        int index = GetSocketIndex(_lastMeterCoreType);

        _meterCoreSelectIconObj[index].SetActive(false);

        SetRemoveBtnObjectActive(true);

        _etcInventoryBox.gameObject.SetActive(false);
    }

    /// <summary>
    /// An empty box selection clears an existing pick and closes the box. When there is no pick
    /// either, the method returns with the box still open. Otherwise only the first selected entry
    /// is used, and SetSelectMeterCoreList redraws the slots, including their remove buttons.
    /// </summary>
    public void OnSetMeterCore()
    {
        int index = GetSocketIndex(_lastMeterCoreType);

        if (_etcInventoryBox.selectItemList.Count == 0)
        {
            if (_selectMeterCore[index].IsValid() == true)
            {
                SetSelectMeterCoreList(_lastMeterCoreType, ItemKeyType.DefaultValue);
                _meterCoreSelectIconObj[index].SetActive(false);
                _etcInventoryBox.gameObject.SetActive(false);
            }

            return;
        }

        foreach (var data in _etcInventoryBox.selectItemList)
        {
            ItemData item = data.Key;

            SetSelectMeterCoreList(_lastMeterCoreType, item.guid);
            _meterCoreSelectIconObj[index].SetActive(false);
            _etcInventoryBox.gameObject.SetActive(false);
            break;
        }
    }

    /// <summary>
    /// Every slot is first locked and emptied, and then only sockets the item has are unlocked.
    /// OptionId 0 is an open socket: a pick shows its icon with a Cancel label and disables the
    /// slot button; no pick leaves it empty and clickable. OptionId above 0 is a set stone, shown
    /// blinded with a Del label. A negative id relocks the slot, and slots past gemOptions.Count
    /// stay locked.
    /// </summary>
    private void SetMeterCore(bool slotFX = false)
    {
        for (int i = 0; i < 3; ++i)
        {
            _meterCoreObj[i].transform.Find("LockSlot").gameObject.SetActive(true);
            _meterCoreObj[i].transform.Find(string.Format("MeterCore{0}", i + 1)).gameObject.SetActive(false);
            _meterCoreRemoveBtnObj[i].SetActive(false);
        }
        for (int i = 0; i < _equipData.gemOptions.Count; ++i)
        {
            _meterCoreObj[i].transform.Find("LockSlot").gameObject.SetActive(false);

            if (_equipData.gemOptions[i].OptionId == 0)
            {
                UIButton button_meterCore = _meterCoreObj[i].GetComponent<UIButton>();
                if (_selectMeterCore[i].IsValid() == true)
                {
                    UIEtcItemIcon icon = _meterCoreObj[i].transform.Find(string.Format("MeterCore{0}", i + 1)).GetComponent<UIEtcItemIcon>();
                    icon.gameObject.SetActive(true);

                    ItemData itemData = GameManager.instance.playerData.GetEtcItemData(_selectMeterCore[i]);
                    icon.UpdateItemData(itemData);
                    icon.transform.Find("Blind").gameObject.SetActive(false);
                    _meterCoreRemoveBtnObj[i].SetActive(true);
                    _meterCoreRemoveBtnObj[i].transform.Find("LabelRemove").GetComponent<UILabel>().SetTextByLocalizedString("GameUI_Common_Cancel");
                    // While a pick is shown, its slot cannot reopen the box; the Cancel remove
                    // button clears it instead.
                    button_meterCore.isEnabled = false;
                }
                else
                {
                    _meterCoreObj[i].transform.Find(string.Format("MeterCore{0}", i + 1)).gameObject.SetActive(false);
                    button_meterCore.isEnabled = true;
                }
            }
            else if(_equipData.gemOptions[i].OptionId > 0)
            {
                UIEtcItemIcon icon = _meterCoreObj[i].transform.Find(string.Format("MeterCore{0}", i + 1)).GetComponent<UIEtcItemIcon>();
                // The stone icon is built from an ItemData that uses the option id as the item id,
                // with a count of 1.
                icon.UpdateItemData(new ItemData(_equipData.gemOptions[i].OptionId, 1));
                icon.transform.Find("Blind").gameObject.SetActive(true);
                _meterCoreObj[i].transform.Find(string.Format("MeterCore{0}", i + 1)).gameObject.SetActive(true);
                _meterCoreRemoveBtnObj[i].SetActive(true);
                _meterCoreRemoveBtnObj[i].transform.Find("LabelRemove").GetComponent<UILabel>().SetTextByLocalizedString("GameUI_Common_Del");
            }
            else
            {
                _meterCoreObj[i].transform.Find("LockSlot").gameObject.SetActive(true);
            }
        }
    }

    private int GetSocketIndex(ItemMenuType type)
    {
        // Any other type, including NONE, falls to index 0.
        if(type == ItemMenuType.SELECT_SOCKET1)
        {
            return 0;
        }
        else if(type == ItemMenuType.SELECT_SOCKET2)
        {
            return 1;
        }
        else if (type == ItemMenuType.SELECT_SOCKET3)
        {
            return 2;
        }
        else if (type == ItemMenuType.SELECT_SOCKET4)
        {
            return 3;
        }

        return 0;
    }

    private ItemMenuType GetSocketIndex(int index)
    {
        // This relies on SELECT_SOCKET1 to SELECT_SOCKET4 being consecutive enum values; index 1
        // gives SELECT_SOCKET1 + 1, which is SELECT_SOCKET2.
        return (ItemMenuType)((int)ItemMenuType.SELECT_SOCKET1 + index);
    }

    /// <summary>
    /// false hides every remove button. true shows a button where the socket holds a stone or a
    /// pending pick. The Count check skips sockets the item does not have.
    /// </summary>
    public void SetRemoveBtnObjectActive(bool isActive)
    {
        for (int i = 0; i < _meterCoreRemoveBtnObj.Length; ++i)
        {
            if (isActive == false)
            {
                _meterCoreRemoveBtnObj[i].SetActive(false);
                continue;
            }

            bool isExistSelectMeterCore = (_equipData.gemOptions.Count > i && _equipData.gemOptions[i].OptionId > 0) || _selectMeterCore[i].IsValid() == true;
            _meterCoreRemoveBtnObj[i].SetActive(isExistSelectMeterCore);
        }
    }

    public void SetSelectMeterCoreList(ItemMenuType type, ItemKeyType itemGUID)
    {
        // Keeps itemSelectedCount on the player's items in step with the picks. For example, if
        // slot 0 held guid A and guid B is chosen, A goes down by 1 and B up by 1, each clamped to
        // 0..itemCount. Choosing the guid already held changes nothing, and clearing passes
        // DefaultValue.
        int index = GetSocketIndex(type);

        if (_selectMeterCore[index].IsValid() == true)
        {
            if (_selectMeterCore[index] != itemGUID)
            {
                for (int i = 0; i < GameManager.instance.playerData.itemDataList.Count; ++i)
                {
                    ItemData data = GameManager.instance.playerData.itemDataList[i];
                    if (data.guid == _selectMeterCore[index])
                    {
                        data.itemSelectedCount = Mathf.Clamp(data.itemSelectedCount - 1, 0, data.itemCount);
                    }
                    else if (data.guid == itemGUID)
                    {
                        data.itemSelectedCount = Mathf.Clamp(data.itemSelectedCount + 1, 0, data.itemCount);
                    }
                }

                _selectMeterCore[index] = itemGUID;
            }
        }
        else
        {
            for (int i = 0; i < GameManager.instance.playerData.itemDataList.Count; ++i)
            {
                ItemData data = GameManager.instance.playerData.itemDataList[i];
                if (data.guid == itemGUID)
                {
                    data.itemSelectedCount = Mathf.Clamp(data.itemSelectedCount + 1, 0, data.itemCount);
                }
            }

            _selectMeterCore[index] = itemGUID;
        }        

        // The slots are redrawn before the cost, so the icon, Cancel button and gold label all
        // reflect the new pick.
        UpDateMeterCore();

        // The cost is rebuilt from scratch over all slots: picks whose socketGoldCost is 500 and
        // 300 give 800.
        int cost = 0;
        for (int i = 0; i < _selectMeterCore.Length; ++i)
        {
            if (_selectMeterCore[i].IsValid() == false)
            {
                continue;
            }

            ItemData item = GameManager.instance.playerData.GetEtcItemData(_selectMeterCore[i]);
            EtcItemTable itemTable = item.GetItemTable();
            cost += itemTable.socketGoldCost;
        }

        UpdateGoldCost(cost);
    }

    /// <summary>
    /// These are slot button handlers. Each passes its socket type, and FindMeterCore turns the
    /// type into an index.
    /// </summary>
    public void OnMeterCore1()
    {
        FindMeterCore(ItemMenuType.SELECT_SOCKET1);
    }

    public void OnMeterCore2()
    {
        FindMeterCore(ItemMenuType.SELECT_SOCKET2);
    }

    public void OnMeterCore3()
    {
        FindMeterCore(ItemMenuType.SELECT_SOCKET3);
    }

    public void OnMeterCore4()
    {
        FindMeterCore(ItemMenuType.SELECT_SOCKET4);
    }

    private void FindMeterCore(ItemMenuType type)
    {
        // Returns when the item has no socket at this index or the socket already holds a stone
        // (OptionId above 0).
        int index = GetSocketIndex(type);

        if (_equipData.gemOptions.Count <= index)
        {
            return;
        }

        if (_equipData.gemOptions[index].OptionId > 0)
        {
            return;
        }

        _lastMeterCoreType = type;

        RefreshMeterCoreSelectIcon();

        // The loop stops at the current index, so _selectList holds only this slot's pick, which
        // may be DefaultValue.
        _selectList.Clear();
        for (int i = 0; i < _selectMeterCore.Length; ++i)
        {
            if (i != index)
            {
                continue;
            }
            _selectList.Add(_selectMeterCore[i]);
            break;
        }

        // Remove buttons stay hidden while the box is open. OnSetMeterCoreCancel or the redraw
        // after a pick shows them again.
        SetRemoveBtnObjectActive(false);
        _meterCoreSelectIconObj[index].SetActive(true);
        _etcInventoryBox.gameObject.SetActive(true);
        // The box is always started with SELECT_SOCKET1 and the Jewel filter, whatever slot was
        // clicked. The slot itself is kept in _lastMeterCoreType.
        _etcInventoryBox.Init(ItemMenuType.SELECT_SOCKET1, EtcItemUseType.Jewel, false);
        _etcInventoryBox.SocketItemSelectState(_selectList, _selectMeterCore[index]);
    }


    /// <summary>
    /// Runs on window entry, so no earlier material box state carries into a fresh visit.
    /// </summary>
    public override void ResetUtilWindowOpenState()
    {
        _isActiveEtcInventory = false;
        _lastMeterCoreType = ItemMenuType.NONE;
    }

    /// <summary>
    /// Hides an active WindowEtcInventory and reports whether anything was hidden. saveState clears
    /// the reopen flag. hideOnlyFirst returns right after the first window is hidden.
    /// </summary>
    public override bool HideUtilWindows(bool saveState, bool hideOnlyFirst)
    {
        bool isSomeWindowHided = false;

        if (this.IsActiveWindow<WindowEtcInventory>() == true)
        {
            this.HideActiveWindow<WindowEtcInventory>();
            isSomeWindowHided = true;

            if (saveState == true)
            {
                _isActiveEtcInventory = false;
            }

            if (hideOnlyFirst == true)
            {
                return true;
            }
        }

        return isSomeWindowHided;
    }

    public override void OnEnterWindow(E_MAIN_WINDOW_ID prevWindowID)
    {
        ResetUtilWindowOpenState();
    }

    public override void OnExitWindow()
    {
        HideUtilWindowsForExit();
    }

    public override void OnPauseWindow()
    {
        HideUtilWindowsForPause();
    }

    public override void OnResumeWindow(E_MAIN_WINDOW_ID prevWindowID)
    {
        // Reopens the material box for the socket that was open before the pause, through the same
        // checks as a slot click.
        if (_isActiveEtcInventory == true)
        {
            FindMeterCore(_lastMeterCoreType);
        }
    }

    public override void OnClickBackButton()
    {
        // When a helper window was hidden, the back press is used up and this window stays active.
        // Otherwise the window is popped.
        if (HideUtilWindows(true, true) == true)
        {
            SetWindowActive(true);
        }
        else
        {
            TryToPopWindow();
        }
    }


    #region .. Option ..

    #region .. Option List Setting ..
    /// <summary>
    /// Hides all three rows and then shows one row per gem option, so an item with two sockets
    /// shows rows 1 and 2.
    /// </summary>
    private void SetOptionList()
    {
        for (int i = 0; i < 3; i++)
        {
            _optionList[i].SetActive(false);
        }

        for (int i = 0; i < _equipData.gemOptions.Count; ++i)
        {
            _optionList[i].SetActive(true);

            SetOption(i);
        }
    }
    #endregion

    #region .. Option ..
    /// <summary>
    /// Reused by GetOptionString for each row.
    /// </summary>
    private StringBuilder cachedString = new StringBuilder();
    private void SetOption(int index, int optionId = 0, string optionValue = "")
    {
        // A stone (id above 0) is looked up by option id, and an open socket with a pick is looked
        // up by the picked item's itemId. An open socket without a pick shows the "Option_Socket"
        // text followed by NGUI's "[-]" color reset, with no icon. A negative id hides the icon
        // and leaves the value empty.
        int _optionID = _equipData.gemOptions[index].OptionId;
        string _optionValue = string.Empty;

        UISprite sprite = _optionList[index].transform.Find("IconBox/Rune").GetComponent<UISprite>();

        if (_optionID >= 0)
        {
            ItemKeyType selkey = _selectMeterCore[index];

            if ((_optionID == 0 && selkey.IsValid()) || (_optionID > 0))
            {
                // The fetched item is only read when the option id is 0, which is the case that
                // checked the pick is valid.
                ItemData item = GameManager.instance.playerData.GetEtcItemData(selkey);
                RuneOptionData runeInfo = TableManager.instance.GetTable<RuneOptionTable>().GetRuneOptionData(_optionID > 0 ? _optionID : item.itemId);
                if (runeInfo != null)
                {
                    string strName = string.Empty;

                    ItemOptionTable itemOption = null;
                    // Weapon slots (main or sub) take the rune's weapon option and every other
                    // slot takes its armor option. When that option is missing, the method returns
                    // before the label is written, so the row keeps its earlier text.
                    if (_equipData.equipBaseTable.equipSlotType == CharacterEquipParts.MainWeapon || _equipData.equipBaseTable.equipSlotType == CharacterEquipParts.SubWeapon)
                    {
                        itemOption = TableManager.instance.GetTable<ItemTableList>().GetItemOption(runeInfo.weaponOptionId);
                        if (itemOption == null)
                        {
                            return ;
                        }
                    }
                    else
                    {
                        itemOption = TableManager.instance.GetTable<ItemTableList>().GetItemOption(runeInfo.armorOptionId);
                        if (itemOption == null)
                        {
                            return;
                        }
                    }

                    strName = TableManager.instance.GetStringData(itemOption.optionNameId);

                    // The table keeps minValue as text. The invariant culture makes "1.5" parse
                    // the same on any device locale.
                    _optionValue = StaticFunction.GetOptionString(cachedString, itemOption.optionId, float.Parse(itemOption.minValue, System.Globalization.CultureInfo.InvariantCulture), _equipData.equipBaseTable.equipClass, false, 0, false, false);

                    // The icon sprite name comes from the rune's item id; for example, item id 5
                    // selects "icon_socket_5".
                    sprite.spriteName = string.Format("icon_socket_{0}", runeInfo.itemId);
                    sprite.gameObject.SetActive(true);
                }
            }
            else
            {
                string _strName = TableManager.instance.GetTable<String2Table>().GetStringData("Option_Socket");
                _optionValue = string.Format("{0}[-]", _strName);
                sprite.gameObject.SetActive(false);
            }
        }
        else
        {
            sprite.gameObject.SetActive(false);
        }

        _optionList[index].transform.Find("OptionCount1/LabelOptionName1").GetComponent<UILabel>().SetTextTag("multiple combined: socketOption", _optionValue);
    }

    private void SetRandomOption(int index)
    {
        // Fills the row with fixed placeholder text and shows it.
        _optionList[index].transform.Find("LabelOptionName").GetComponent<UILabel>().text = "??????????";
        _optionList[index].SetActive(true);
    }
    #endregion
    #endregion




    #region .. Socket Stone Process ..        
    /// <summary>
    /// Handles the set-stone reply: it hides this request's loading indicator, then writes the
    /// updated equipment, each returned etc item and the gold into player data and flags the data
    /// for update.
    /// </summary>
    public void OnRecvSetStone(object req, ApiClient client)
    {
        MetaNetworkManager.Log(client.debugLogString);
        Overlay.instance.DeactivateLoadingIndicatorReq(req);

        PktSetStone response = (PktSetStone)req;

        GameManager.instance.playerData.UpdateEquipData(response.response.EquipmentData);

        for (int i = 0; i < response.response.UpdateItemList.Count; i++)
        {
            GameManager.instance.playerData.AddEtcItemData(response.response.UpdateItemList[i]);
        }

        GameManager.instance.playerData.UpdateGold(response.response.Gold);

        GameManager.instance.playerData.needToUpdate = true;

        // Effects play before SetBaseItem, because that call clears _selectMeterCore and this loop
        // reads which slots were just filled.
        for (int i = 0; i < _selectMeterCore.Length; ++i)
        {
            if (_selectMeterCore[i].IsValid() == true)
            {
                PlayerSlotEffect(i);
            }
        }

        // The equipment is fetched again by guid so the list entry and the base slot use the data
        // just written from the response.
        EquipData data = GameManager.instance.playerData.GetEquipData(_equipData.guid);
        _equipInventoryBox.UpdateListItem(data);

        SetBaseItem(data);
        UpDateMeterCore(true);

        // Each successful request adds 1 to the Gem_Enchant daily mission.
        GameManager.instance.playerData.UpdatePlayerDailyMissionDataOfType(DailyMissionType.Gem_Enchant, 1, false);

        //-------------------------------------------------------------------------------
        //빌리지 환경정비 최신화
        if (VillageHud.instance != null)
        {
            VillageHud.instance.RefreshNewItemCountOnButton_DailyMission();
        }
    }

    public void OnSetStone()
    {
        // Sums socketGoldCost over the valid picks. With no pick, nothing is sent, and when
        // CheckGold fails the request is skipped.
        int goldCost = 0;
        bool isValidCore = false;
        for (int i = 0; i < _selectMeterCore.Length; ++i)
        {
            if (_selectMeterCore[i].IsValid() == true)
            {
                isValidCore = true;
                ItemData item = GameManager.instance.playerData.GetEtcItemData(_selectMeterCore[i]);
                EtcItemTable etcItemTable = item.GetItemTable();
                goldCost += etcItemTable.socketGoldCost;
            }
        }

        if (isValidCore == true)
        {
            if (StaticFunction.CheckGold(goldCost) == false)
            {
                 return;
            }

            // The three picks go in slot order, with DefaultValue for any empty slot, and the
            // fourth argument is always DefaultValue.
            MetaNetworkManager.SendSetStone(OnRecvSetStone, _equipData.guid, _selectMeterCore[0], _selectMeterCore[1], _selectMeterCore[2], ItemKeyType.DefaultValue);
        }
    }

    /// <summary>
    /// Handles the remove-stone reply like the set-stone reply, but without gold, effects or
    /// mission progress.
    /// </summary>
    public void OnRecvRemoveStone(object req, ApiClient client)
    {
        MetaNetworkManager.Log(client.debugLogString);
        Overlay.instance.DeactivateLoadingIndicatorReq(req);

        PktRemoveStone response = (PktRemoveStone)req;

        GameManager.instance.playerData.UpdateEquipData(response.response.EquipmentData);

        for (int i = 0; i < response.response.UpdateItemList.Count; i++)
        {
            GameManager.instance.playerData.AddEtcItemData(response.response.UpdateItemList[i]);
        }

        EquipData data = GameManager.instance.playerData.GetEquipData(_equipData.guid);
        _equipInventoryBox.UpdateListItem(data);

        SetBaseItem(data);
        UpDateMeterCore();
    }

    public void OnRemoveStone(GameObject obj)
    {
        int index = 0;
        // Maps the button name back to a slot index; any unrecognised name leaves index 0.
        switch (obj.name)
        {
            case "ButtonRemove1":
            {
                index = 0;
                break;
            }
            case "ButtonRemove2":
            {
                index = 1;
                break;
            }
            case "ButtonRemove3":
            {
                index = 2;
                break;
            }
            case "ButtonRemove4":
            {
                index = 3;
                break;
            }
        }

        // A pending pick means this button shows Cancel, so it only clears the pick locally with
        // no request. Otherwise the button shows Del for a set stone, which needs the etc item
        // with id 11001 and a confirmation before removal is sent.
        if (_selectMeterCore[index].IsValid() == true)
        {
            SetSelectMeterCoreList(GetSocketIndex(index), ItemKeyType.DefaultValue);
        }
        else
        {
            //Check Has Removal ItemData
            if (GameManager.instance.playerData.GetEtcItemData(11001) == null)
            {
                Overlay.instance.ActivateToastMessage(TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_Popup_Toast_NotEnoughRemoval"));
            }
            else
            {
                //Check Need Use Removal Item
                PopupManager.instance.ShowTwobuttonPopup(TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_Popup_YesNo_SocketRemoval"),
                                                        TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_Common_Yes"),
                                                        () =>
                                                        {
                                                            // The lambda captures the slot index, so confirming
                                                            // removes the socket whose button was pressed.
                                                            SendRemoveStone(index);
                                                        },
                                                        TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_Common_No"));
            }
        }
    }

    private void SendRemoveStone(int index)
    {
        // Sends the equipment guid and socket index; OnRecvRemoveStone applies the reply.
        MetaNetworkManager.SendRemoveStone(OnRecvRemoveStone, _equipData.guid, index);
    }
    #endregion

    public void OnOrientationChanged()
    {
        // Landscape stretches the background to the UI root, puts the inventory boxes on the right
        // and the base panel on the left at width 472. Portrait uses a 1280x720 background plus a
        // root-width portrait overlay, stacks the base panel above the inventory and widens it to
        // 664.
        if (RotationManager.Instance.isLandscape)
        {
            _backGroundTexture.width = RotationManager.Instance.uirootWidth;
            _backGroundTexture.height = RotationManager.Instance.uirootHeight;
            _titleObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-405, 327f);
            _equipInventoryBox.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(183f, 0f);
            _etcInventoryBox.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(183f, 0f);
            _baseObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-392f, 0f);
            _baseBackGroundSprite.width = 472;
            _backGroundTexture.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0, 0);
            _backGroundTexture.transform.Find("BackGroundPortrait").gameObject.SetActive(false);
        }
        else
        {
            _backGroundTexture.width = 1280;
            _backGroundTexture.height = 720;
            _titleObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-112f, 605f);
            _equipInventoryBox.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0f, -275f);
            _etcInventoryBox.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0f, -275f);
            _baseObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0f, 235f);
            _baseBackGroundSprite.width = 664;
            _backGroundTexture.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0, 278);
            _backGroundTexture.transform.Find("BackGroundPortrait").gameObject.SetActive(true);
            _backGroundTexture.transform.Find("BackGroundPortrait").GetComponent<UITexture>().width = RotationManager.Instance.uirootWidth;
        }
        _equipInventoryBox.OnOrientationChanged();
        _etcInventoryBox.OnOrientationChanged();

        // Turning each panel off and on makes its disable and enable handlers run again after the
        // move.
        _equipInventoryBox.gameObject.SetActive(false);
        _equipInventoryBox.gameObject.SetActive(true);

        // The material box is restored to its previous state, so a closed box stays closed after
        // rotation.
        var flag = _etcInventoryBox.gameObject.activeSelf;
        _etcInventoryBox.gameObject.SetActive(false);
        _etcInventoryBox.gameObject.SetActive(flag);

        _bottomBoxObj.gameObject.SetActive(false);
        _bottomBoxObj.gameObject.SetActive(true);

        _baseObj.SetActive(false);
        _baseObj.SetActive(true);
    }
}
