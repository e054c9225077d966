/*
 * Runs the miscellaneous-item inventory window. Awake caches child UI objects, and then
 * SetInventory or a category tab change goes through ResetInventory, which stores the menu mode,
 * use-type filter and material flag, zeroes the sale totals and reloads the EtcInventoryBox. The
 * box's selectItemList maps each ItemData to a chosen count, and the sell, socket-selection and
 * battle-potion paths in OnOkButton all read it. SellSelectItem and SellSelecteItemCancel change
 * that map and then recompute the gold total. A sale runs through OnMultiSellStorageItem, a
 * confirmation popup, SendMultiSellStorageItem and RecvMultiSellStorageItem, which applies the
 * server result and reloads the list.
 */
using System.Collections.Generic;
using UnityEngine;

[WindowPrefab(WindowPrefabPath.M4_UI__WindowUI__WindowEtcInventory_New)]
public class WindowEtcInventory : BaseUtilWindow
{
    void Start()
    {
    }

    //내부 변수
    UILabel _sellGoldLabel;
    UILabel _sellCrystalLabel;
    /// <summary>
    /// Running sale totals. ResetInventory zeroes them, UpdateSellPrice writes each value and its
    /// label together, and OnMultiSellStorageItem hands them to the confirmation popup.
    /// </summary>
    int _sellGold = 0;
    int _sellCrystal = 0;

    /// <summary>
    /// Mode, filter and material flag from the last ResetInventory call. The sell-mode toggles and
    /// the post-sale reload reuse them, so switching modes keeps the active filter.
    /// </summary>
    ItemMenuType _itemMenuType;
    EtcItemUseType _itemUseType;
    bool _isMaterialInven;

    EtcInventoryBox _etcInventoryBox;

    UI_CheckBoxGroup _etcItemGroup;

    /// <summary>
    /// Two bottom bars. Index 0 is Type01, with the sell-all button, buy-slot button and slot
    /// count; index 1 is Type02, with the sale gold and crystal counts. SetBottomBoxTypeObj shows
    /// exactly one of them.
    /// </summary>
    GameObject[] _bottomBoxTypeObjList;

    GameObject _characterIllustObj;
    GameObject _ButtonAllSellObj;
    GameObject _priceButtonObj;

    /// <summary>
    /// Index of the category tab last applied. UpdateItemGroup compares the group's current
    /// selection with it, so clicking the same tab again does not reload the list.
    /// </summary>
    int _etcItemGroupIndex = 0;

    //팝업
    PopupEtcItemInfo _popupEtcItemInfo;
    PopupChangeTicket _popupChangeTicket;
    PopupChangeAccountName _popupChangeAccountName;
    GameObject _popupSellItem;

    /// <summary>
    /// Controller of the sell-count popup under PopSellItem. It supplies the item and the count
    /// that SellSelectItem and SellSelecteItemCancel act on.
    /// </summary>
    ComposeReward _composeReward;

    ItemTableList _itemTableList = null;
    
    GameObject _buyInventoryObj;
    UILabel _invenCountLabel;

    // 레이아웃 수정을 위한 변수
    TweenPosition _npcTweenPos;
    GameObject _titleObj;
    UITexture _backGroundTexture;    
    GameObject _windowObj;

    public override string GetTutorialWindowName()
    {
        return "WINDOW_ETC_ITEM_INVENTORY";
    }

    void Update()
    {
    }

    /// <summary>
    /// Each lookup runs only while its field is still null. The prefab must contain every path used
    /// here: Find returns null for a missing child, and the chained GetComponent or gameObject
    /// access would then throw.
    /// </summary>
    void Awake()
    {
        if (_npcTweenPos == null)
            _npcTweenPos = transform.Find(@"Npc").GetComponent<TweenPosition>();

        if (_titleObj == null)
            _titleObj = transform.Find(@"TopTitleBox").gameObject;

        if (_backGroundTexture == null)
            _backGroundTexture = transform.Find(@"BackGround").GetComponent<UITexture>();

        if (_windowObj == null)
            _windowObj = transform.Find(@"Window").gameObject;
       
        if (_characterIllustObj == null)
            _characterIllustObj = transform.Find(@"Npc/CharacterIllust").gameObject;

        if (_sellGoldLabel == null)
            _sellGoldLabel = transform.Find(@"Window/BottomBox/Type02/SellGoldCount/Count").GetComponent<UILabel>();
        if (_sellCrystalLabel == null)
            _sellCrystalLabel = transform.Find(@"Window/BottomBox/Type02/SellCrystalCount/Count").GetComponent<UILabel>();

        if (_ButtonAllSellObj == null)
            _ButtonAllSellObj = transform.Find(@"Window/BottomBox/Type01/ButtonAllSell").gameObject;

        if (_etcItemGroup == null)
        {            
            _etcItemGroup = transform.Find(@"Window/InventoryBox/Category").GetComponent<UI_CheckBoxGroup>();
            // Tab clicks on the category group call UpdateItemGroup, which is the only route by
            // which a tab change reloads the list.
            _etcItemGroup.UpdateState = UpdateItemGroup;
        }

        if (_buyInventoryObj == null)
            _buyInventoryObj = transform.Find(@"Window/BottomBox/Type01/ButtonBuyInven").gameObject;

        if (_invenCountLabel == null)
            _invenCountLabel = transform.Find(@"Window/BottomBox/Type01/InvenCountBox/Count").GetComponent<UILabel>();

        if (_bottomBoxTypeObjList == null)
        {
            _bottomBoxTypeObjList = new GameObject[2];
            for (int i = 0; i < _bottomBoxTypeObjList.Length; ++i)
            {
                // The path is built from i + 1, so array index 0 holds Type01 and index 1 holds
                // Type02.
                _bottomBoxTypeObjList[i] = transform.Find(string.Format(@"Window/BottomBox/Type0{0}", i + 1)).gameObject;
            }
        }

        if (_etcInventoryBox == null)
            _etcInventoryBox = transform.Find("Window/InventoryBox").GetComponent<EtcInventoryBox>();

        if (_popupEtcItemInfo == null)
            _popupEtcItemInfo = transform.Find(@"PopEtcItemInfo").GetComponent<PopupEtcItemInfo>();

        if (_popupChangeTicket == null)
            _popupChangeTicket = transform.Find(@"PopChangeTicket").GetComponent<PopupChangeTicket>();

        if (_popupChangeAccountName == null)
            _popupChangeAccountName = transform.Find(@"PopChangeAccountName").GetComponent<PopupChangeAccountName>();

        if (_popupSellItem == null)
            _popupSellItem = transform.Find(@"PopSellItem").gameObject;

        if (_composeReward == null)
        {
            _composeReward = transform.Find("PopSellItem/Window").GetComponent<ComposeReward>();
            _composeReward.goldCostLabel = transform.Find("PopSellItem/Window/GoldCostBox/LabelGold").GetComponent<UILabel>();   
        }

        if (_itemTableList == null)
        {
            _itemTableList = TableManager.instance.GetTable<ItemTableList>();
        }

        // Sale totals and the tab index start at zero, which matches the All tab.
        _sellGold = 0;
        _sellCrystal = 0;
        _etcItemGroupIndex = 0;
    }

    /// <summary>
    /// Selects the tab that matches the requested filter. ALL selects tab 0 and leaves every tab
    /// clickable. BattlePotion selects tab 1, and any other use type selects tab 2; both lock every
    /// tab so the list stays on that filter. _etcItemGroupIndex is left unchanged here.
    /// </summary>
    void SetItemGroupBtn(EtcItemUseType useType)
    {
        switch (useType)
        {
            case EtcItemUseType.ALL:
                {
                    _etcItemGroup.SetStartingState(0);
                    _etcItemGroup.SetCheckBoxState(0, false);
                    for (int i = 0; i < _etcItemGroup.checkBoxGroupList.Count; ++i)
                        _etcItemGroup.checkBoxGroupList[i].bClickPossible = true;
                }
                break;
            case EtcItemUseType.BattlePotion:
                {
                    _etcItemGroup.SetStartingState(1);
                    _etcItemGroup.SetCheckBoxState(1, false);
                    for (int i = 0; i < _etcItemGroup.checkBoxGroupList.Count; ++i)
                        _etcItemGroup.checkBoxGroupList[i].bClickPossible = false;
                }
                break;
            default:
                {
                    _etcItemGroup.SetStartingState(2);
                    _etcItemGroup.SetCheckBoxState(2, false);
                    for (int i = 0; i < _etcItemGroup.checkBoxGroupList.Count; ++i)
                        _etcItemGroup.checkBoxGroupList[i].bClickPossible = false;
                }
                break;
        }
    }

    /// <summary>
    /// Only plain ETC mode shows the sell-all button; every other mode hides it.
    /// </summary>
    void SetItemMenuTypeBtn(ItemMenuType type)
    {
        switch (type)
        {
            case ItemMenuType.ETC:
                {
                    _ButtonAllSellObj.SetActive(true);
                }
                break;
            default:
                {
                    _ButtonAllSellObj.SetActive(false);
                }
                break;
        }
    }

    /// <summary>
    /// Public entry point. It sets the sell-all button and the category tabs for the mode before
    /// ResetInventory loads the list.
    /// </summary>
    public void SetInventory(ItemMenuType type, EtcItemUseType useType = EtcItemUseType.ALL, bool isMaterialInven = false)
    {
        SetItemMenuTypeBtn(type);
        SetItemGroupBtn(useType);

        SetButtonType();

        ResetInventory(type, useType, isMaterialInven);
    }
    void ResetInventory(ItemMenuType type, EtcItemUseType useType = EtcItemUseType.ALL, bool isMaterialInven = false)
    {
        // The parameters are stored so that the mode toggles, tab reloads and the post-sale reload
        // can repeat the same query.
        _itemMenuType = type;
        _itemUseType = useType;
        _isMaterialInven = isMaterialInven;

        // Zeroing the totals and labels before Init keeps a previous selection's price from
        // showing over the fresh list. RefreshInventoryCount then updates the slot counter and the
        // buy button.
        _sellGold = 0;
        _sellCrystal = 0;
        UpdateSellPrice(0);

        _etcInventoryBox.Init(_itemMenuType, useType, isMaterialInven);

        RefreshInventoryCount();
    }

    public override void Close()
    {
    }

    void OnEnable()
    {
        // The handler is subscribed and then called once, so the window is laid out for the
        // current orientation at once rather than only at the next rotation.
        RotationManager.Instance.OnOrientationChanged += OnOrientationChanged;
        OnOrientationChanged();
    }

    void OnDisable()
    {
        // Unsubscribing stops the rotation manager from calling into this window while it is
        // disabled.
        RotationManager.Instance.OnOrientationChanged -= OnOrientationChanged;
    }

    public EtcInventoryBox GetEtcInventoryBox() { return _etcInventoryBox; }

    public void OnDisplayType()
    {
    }

    void SetBottomBoxTypeObj(bool isSellType)
    {
        // Sell mode shows Type02 with the running totals; any other mode shows Type01 with the
        // normal buttons.
        if (isSellType)
        {
            _bottomBoxTypeObjList[0].SetActive(false);
            _bottomBoxTypeObjList[1].SetActive(true);
        }
        else
        {
            _bottomBoxTypeObjList[0].SetActive(true);
            _bottomBoxTypeObjList[1].SetActive(false);
        }
    }

    public void UpdateItemGroup()
    {
        int checkIndex = _etcItemGroup.GetSelectCheckBoxIndex();
        // Re-clicking the active tab returns here without a reload.
        if (checkIndex == _etcItemGroupIndex)
            return;

        _etcItemGroupIndex = checkIndex;
        _etcItemGroup.SetStartingState(_etcItemGroupIndex);
        // Maps each tab index to a filter: 0 is all, 1 is BattlePotion, 2 is BattlePotion with the
        // material flag set, and 3 is EquipTicket. Any other index updates the stored index but
        // reloads nothing. Every reload keeps the current menu mode.
        switch (_etcItemGroupIndex)
        {
            case 0: // 전체
                {
                    ResetInventory(_itemMenuType);
                }
                break;
            case 1: // 물약
                {
                    ResetInventory(_itemMenuType, EtcItemUseType.BattlePotion);
                }
                break;
            case 2: // 던파석
                {
                    ResetInventory(_itemMenuType, EtcItemUseType.BattlePotion, true);
                }
                break;
            case 3: // 티켓
                {
                    ResetInventory(_itemMenuType, EtcItemUseType.EquipTicket);
                }
                break;
        }
    }

    /// <summary>
    /// Reloads the list with the current tab's filter. It uses the same index mapping as
    /// UpdateItemGroup but has no same-tab shortcut, so it can follow inventory changes made
    /// elsewhere.
    /// </summary>
    public void UpdateInventory()
    {
        switch (_etcItemGroupIndex)
        {
            case 0: // 전체
                {
                    ResetInventory(_itemMenuType);                    
                }
                break;
            case 1: // 물약
                {
                    ResetInventory(_itemMenuType, EtcItemUseType.BattlePotion);                    
                }
                break;
            case 2: // 던파석
                {
                    ResetInventory(_itemMenuType, EtcItemUseType.BattlePotion, true);                    
                }
                break;
            case 3: // 티켓
                {
                    ResetInventory(_itemMenuType, EtcItemUseType.EquipTicket);                    
                }
                break;
        }

        RefreshInventoryCount();
    }

    public void OnEquipAllSell()
    {
        // Switches to ETC_SELL with the current filter and shows the price bar in place of the
        // normal buttons.
        SetBottomBoxTypeObj(true);
        ResetInventory(ItemMenuType.ETC_SELL, _itemUseType, _isMaterialInven);
    }

    public void OnEquipAllSellCancel()
    {
        // Returns to plain ETC mode with the same filter. ResetInventory also clears the sale
        // totals built up in sell mode.
        SetBottomBoxTypeObj(false);
        ResetInventory(ItemMenuType.ETC, _itemUseType, _isMaterialInven);
    }
    
    public void OnCategoryBtn()
    {
        WindowSort window = WindowManager.instance.GetWindow<WindowSort>();
        window.SetWindowActive(true);
    }

    public void ApplyCategory(CharacterEquipParts partsType, EquipSortType sortType)
    {
    }

    public void SetButtonType()
    {
        switch (_itemMenuType)
        {
            case ItemMenuType.SELECT_SOCKET1:
                break;
            case ItemMenuType.SELECT_SOCKET2:
                break;
            case ItemMenuType.SELECT_SOCKET3:
                break;
            case ItemMenuType.SELECT_SOCKET4:
                break;
            case ItemMenuType.SELECT_ETC:
                break;
            case ItemMenuType.ETC_SELL:
                break;
            case ItemMenuType.SELECT_BATTLEPOTION:
                break;
            default:
                break;
        }
    }    

    public override void OnBack()
    {
        base.OnBack();

        // base.OnBack runs first. The edit, sell and potion-selection modes then hide this window,
        // while the two SELECT modes reactivate the level-up or rarity-up window. Any other mode
        // gets only the base behaviour.
        switch (_itemMenuType)
        {
            case ItemMenuType.LEVELUP:
            case ItemMenuType.RARITYUP:
            case ItemMenuType.GRADEUP_TIERUP:
            case ItemMenuType.SOCKET:
            case ItemMenuType.EQUIP_SELL:
            case ItemMenuType.ETC_SELL:
            case ItemMenuType.SELECT_BATTLEPOTION:
                SetWindowActive(false);
                break;
            case ItemMenuType.SELECT_LEVELUP:
                {
                    WindowLevelUp window = WindowManager.instance.GetWindow<WindowLevelUp>();
                    window.gameObject.SetActive(true);
                }
                break;
            case ItemMenuType.SELECT_RARITYUP:
                {
                    WindowRarityUp window = WindowManager.instance.GetWindow<WindowRarityUp>();
                    window.gameObject.SetActive(true);
                }
                break;
        }
    }

    public void OnOkButton()
    {
        switch (_itemMenuType)
        {
            case ItemMenuType.SELECT_ETC:
                break;
            case ItemMenuType.ETC_SELL:
                // Confirming a sale with nothing selected is ignored.
                if (_etcInventoryBox.selectItemList.Count == 0) return;

                OnMultiSellStorageItem();
                break;
            case ItemMenuType.SELECT_SOCKET1:
            case ItemMenuType.SELECT_SOCKET2:
            case ItemMenuType.SELECT_SOCKET3:
            case ItemMenuType.SELECT_SOCKET4:
                {
                    WindowSocketUp socketUpWindow = WindowManager.instance.GetWindow<WindowSocketUp>();
                    // 선택이 안되어 있으면 제거
                    if (_etcInventoryBox.selectItemList.Count == 0)
                    {
                        socketUpWindow.SetSelectMeterCoreList(_itemMenuType, ItemKeyType.DefaultValue);
                        socketUpWindow.ResetUtilWindowOpenState();
                        socketUpWindow.gameObject.SetActive(true);
                        SetWindowActive(false);
                        return;
                    }

                    // Only the first entry of the selection is used. The loop returns right after
                    // handing that entry's guid to the socket window, so at most one core is
                    // applied per confirmation.
                    foreach (var data in _etcInventoryBox.selectItemList)
                    {
                        ItemData selectData = data.Key;
                        socketUpWindow.SetSelectMeterCoreList(_itemMenuType, selectData.guid);
                        socketUpWindow.ResetUtilWindowOpenState();
                        socketUpWindow.gameObject.SetActive(true);
                        SetWindowActive(false);
                        return;
                    }
                }
                break;
            case ItemMenuType.SELECT_BATTLEPOTION:
                {
                    // Exactly one of three branches runs, depending on the current main window and
                    // whether a nest waiting-room HUD exists. In the third branch, OnQuestStart is
                    // called before the potions below are initialised.
                    if (WindowManager.instance.GetCurrentMainWindowID() == E_MAIN_WINDOW_ID.MW_DARK_LAIR_STAGE)
                    {
                        // 우선 리트라이 안되게 막음
                    }
                    else if (NestWaittingRoomHud.instance != null)
                    {
                        _etcInventoryBox.SaveSelectedBattlePotionItem();
                        SetWindowActive(false);
                        NestWaittingRoomHud.instance.ShowBackButton(true);
                    }
                    else
                    {
                        WindowTeamSelect teamSelectWindow;

                        teamSelectWindow = WindowManager.instance.GetWindow<WindowTeamSelect>();
                        teamSelectWindow.OnQuestStart();
                    }

                    // The first two entries in enumeration order fill the two potion slots. Later
                    // entries are ignored and a missing one stays null, so a single selected
                    // potion yields (potion, null). This runs after whichever branch above was
                    // taken, including the dark lair one.
                    ItemData firstData = null;
                    ItemData secondData = null;
                    foreach (var data in _etcInventoryBox.selectItemList)
                    {
                        ItemData selectData = data.Key;
                        if (firstData == null)
                        {
                            firstData = selectData;
                        }
                        else if (secondData == null)
                        {
                            secondData = selectData;
                        }
                    }

                    GameManager.instance.battlePotionManager.InitializeBattlePotion(firstData, secondData);
                }
                break;
        }
    }

    /// <summary>
    /// 판매가격 label update
    /// </summary>
    /// <param name="gold"></param>
    /// <param name="crystal"></param>
    public void UpdateSellPrice(int gold, int crystal=0)
    {
        // N0 formatting adds group separators and drops decimals under the current culture; for
        // example, 12345 becomes "12,345" in an English culture. Because crystal defaults to 0,
        // callers that pass only gold also clear the crystal label.
        _sellGold = gold;
        _sellGoldLabel.text = string.Format("{0:N0}", _sellGold);

        _sellCrystal = crystal;
        _sellCrystalLabel.text = string.Format("{0:N0}", _sellCrystal);
    }    

    string GetInventoryTypeString(ItemMenuType type)
    {
        // The three selection and sell modes map to localized strings from String2Table. Any other
        // mode falls back to its enum name, so ETC yields "ETC".
        switch (type)
        {
            case ItemMenuType.SELECT_ETC:
                return TableManager.instance.GetTable<String2Table>().GetStringData(@"GameUI_Popup_Toast_SelectMaterial");
            case ItemMenuType.SELECT_BATTLEPOTION:
                return TableManager.instance.GetTable<String2Table>().GetStringData(@"GameUI_Select_BattlePotion");
            case ItemMenuType.ETC_SELL:
                return TableManager.instance.GetTable<String2Table>().GetStringData(@"GameUI_M4_Inventory_ETC_SELL");
        }

        return type.ToString();
    }

    /// <summary>
    /// Returns true when card directing is still playing or when the info or change-ticket popup is
    /// open; an open popup is closed as a side effect. At most one popup closes per call, and the
    /// info popup is checked first.
    /// </summary>
    public bool IsActivePopupWindow()
    {
        if (UIHelper.instance.isPlayingDirecting == true)
            return true;
        
        if (_popupEtcItemInfo.gameObject.activeSelf)
        {
            _popupEtcItemInfo.gameObject.SetActive(false);
            return true;
        }

        if (_popupChangeTicket.gameObject.activeSelf)
        {
            _popupChangeTicket.gameObject.SetActive(false);
            return true;
        }

        return false;
    }

    public override void SetWindowActive(bool _active)
    {
        base.SetWindowActive(_active);

        // The table id comes from Lua by window name and is used by both the enter event and the
        // exit event below.
        int TableId = LuaScriptManager.Instance.GetLuaConstValue("WINDOW_ETC_ITEM_INVENTORY");
        if (_active)
        {
            // On open, only EQUIP_SELL starts with the sell price bar. Every other mode, ETC_SELL
            // included, shows the normal bar.
            SetBottomBoxTypeObj(_itemMenuType == ItemMenuType.EQUIP_SELL);

            // 버튼 초기화 해준다.
            _etcItemGroupIndex = 0;
            _etcItemGroup.SetCheckBoxState(0, false);
            CharacterData data = null;
            // In simulation mode the selected nest character is read instead of the normal one,
            // and its class name picks the NPC illustration.
            if (GameTestProperty.bSimulationMode)
                data = GameManager.instance.playerData.GetSelectedNestCharacterData();
            else
                data = GameManager.instance.playerData.GetSelectedCharacterData();
                
            // Existing illustration children are destroyed before the new one is added, so
            // reopening never stacks illustrations. For a class name X, the prefab path is
            // UI/M4_UI/CharacterUI/Npc_X.
            NGUITools.DestroyChildren(_characterIllustObj.transform);
            string str = string.Format(@"UI/M4_UI/CharacterUI/Npc_{0}", data.className);

            var resNpc = jRes.LoadData_UI<GameObject>(str);
            NGUITools.AddChild(_characterIllustObj, resNpc);            
            // The grid slots are registered before the Lua UI initialisation and before the
            // window-enter event is queued.
            RegisterGridUIObjects();
            LuaScriptManager.Instance.OnInitializeUI("WINDOW_ETC_ITEM_INVENTORY");

            EventManager.Instance.LateTriggerWindowEnter(TableId);

            // The category tabs are shown only while a village HUD exists. Elsewhere the list
            // keeps the filter that SetInventory applied.
            if (VillageHud.instance != null)
            {
                _etcItemGroup.gameObject.SetActive(true);
            }
            else
            {
                _etcItemGroup.gameObject.SetActive(false);
            }
        }
        else
        {
            // An open item-info popup is closed through its own close routine before the window
            // goes away.
            if (_popupEtcItemInfo.gameObject.activeSelf)
            {
                _popupEtcItemInfo.OnClosePopup();
            }

            // Under memory pressure with bundled UI, the illustration instance is destroyed and
            // its resource is freed by the same path it was loaded from. The next open then loads
            // it again.
            if (PlatformManager.Instance.GetLowMemoryLevel() > 0 && GameManager.instance.useBundleUi == true)
            {
                CharacterData data = null;
                if (GameTestProperty.bSimulationMode)
                    data = GameManager.instance.playerData.GetSelectedNestCharacterData();
                else
                    data = GameManager.instance.playerData.GetSelectedCharacterData();

                NGUITools.DestroyChildren(_characterIllustObj.transform);

                string str = string.Format(@"UI/M4_UI/CharacterUI/Npc_{0}", data.className);
                jRes.FreeData(str, "UI");
            }

            EventManager.Instance.LatentTriggerEvent(E_EVENT_TYPE.WINDOW_EXIT, TableId);
        }
    }

    void RegisterGridUIObjects()
    {
        for (int i = 0; i < 9; ++i)
        {
            // D2 pads to two digits. For example, i = 0 registers ETC_INVEN_ITEM_01 for
            // InventoryBox/Scroll View/ListItem0, and i = 8 registers ETC_INVEN_ITEM_09 for
            // ListItem8.
            WindowManager.instance.RegisterNewSceneUIObject(gameObject, string.Format(@"ETC_INVEN_ITEM_{0:D2}", i + 1), string.Format(@"InventoryBox/Scroll View/ListItem{0}", i));
        }
    }

    public void RecvMultiSellStorageItem(object req, ApiClient client)
    {
        MetaNetworkManager.Log(client.debugLogString);

        Overlay.instance.DeactivateLoadingIndicatorReq(req);

        PktMultiSellStorageItem val = (PktMultiSellStorageItem)req;

        // Each item entry returned by the server is passed to AddEtcItemData, which updates the
        // local stock after the sale.
        for (int i = 0; i < val.response.UpdateItemList.Count; ++i)
        {
            GameManager.instance.playerData.AddEtcItemData(new ItemData(val.response.UpdateItemList[i]));
        }
        // The gold gained must be computed before UpdateGold overwrites the local value. With
        // 1,000 held and a response total of 1,550, sellAmount is 550; computed after the update,
        // it would be 0.
        int sellAmount = val.response.Gold - GameManager.instance.playerData.gold;
        GameManager.instance.playerData.UpdateGold(val.response.Gold);
        GameManager.instance.playerData.needToUpdate = true;

        // The list reloads with the stored mode and filter, which also zeroes the sale totals and
        // labels.
        ResetInventory(_itemMenuType, _itemUseType, _isMaterialInven);

        DailyMissionRewardType type = DailyMissionRewardType.Etc;
        int count = 1;

        WindowRewardOne windowRewardOne = WindowManager.instance.GetWindow<WindowRewardOne>();
        // The reward window receives type Etc, a count of 1 and the gold just gained.
        windowRewardOne.InitReward(type, count, sellAmount);
        windowRewardOne.SetWindowActive(true);
    }

    public void OnMultiSellStorageItem()
    {
        // Without a selection nothing happens. Otherwise the current totals go to a yes/no popup
        // that is given SendMultiSellStorageItem as its callback.
        if (_etcInventoryBox.selectItemList.Count == 0) return;

        if (_itemMenuType == ItemMenuType.EQUIP_SELL)
        {
             GLog.Debug.Log(string.Empty);
        }

        PopupManager.instance.ShowPopupEquipSellInfo("GameUI_Popup_YesNo_SellInfo",new PopupSellInfo.SellInfo(_sellGold,_sellCrystal,_sellCrystal),SendMultiSellStorageItem);
    }

    void SendMultiSellStorageItem()
    {
        // Both lists are filled in the same enumeration pass, so itemKeyList[i] and countList[i]
        // always describe the same entry. For example, a selection {A:3, B:1} sends [A.guid,
        // B.guid] and [3, 1]. RecvMultiSellStorageItem handles the reply.
        List<ItemKeyType> itemKeyList = new List<ItemKeyType>();
        List<int> countList = new List<int>();

        foreach (var item in _etcInventoryBox.selectItemList)
        {
            ItemData data = item.Key;
            itemKeyList.Add(data.guid);
            countList.Add(item.Value);
        }

        MetaNetworkManager.SendMultiSellStorageItem(RecvMultiSellStorageItem, itemKeyList, countList);
    }

    public void ShowItemInfoPopUp(ItemData itemdata)
    {
        // Routes by the item table's use type. Material, ExpUpTicket and PickUpTicket open
        // PopupManager popups with the item, AccountReNameTicket opens the rename popup without
        // it, and every other type opens the generic info popup.
        if (itemdata.GetItemTable().useType == EtcItemUseType.Material)
        {
            PopupManager.instance.ShowPopupMaterialIteminfo(itemdata);
        }
        else if (itemdata.GetItemTable().useType == EtcItemUseType.AccountReNameTicket)
        {
            _popupChangeAccountName.ShowPopup(true);
        }
        else if (itemdata.GetItemTable().useType == EtcItemUseType.ExpUpTicket)
        {
            PopupManager.instance.ShowPopupUseExpBook(itemdata);
        }
        else if (itemdata.GetItemTable().useType == EtcItemUseType.PickUpTicket)
        {
            PopupManager.instance.ShowPopupSelectItem(itemdata);
        }
        else
        {
            _popupEtcItemInfo.ShowPopUp(itemdata);
        }
    }

    /// <summary>
    /// 장비 변경권 윈도우 보여줌.
    /// </summary>
    public void ShowChangeTicket()
    {
        // If the info popup is open while card directing plays, it is ended through
        // FinishCardDirecting rather than simply hidden.
        if (_popupEtcItemInfo.gameObject.activeSelf)
        {
            if (UIHelper.instance.isPlayingDirecting == true)
                _popupEtcItemInfo.FinishCardDirecting(null, true);
            else
                _popupEtcItemInfo.gameObject.SetActive(false);
        }
        // The ticket popup takes its item from the info popup's current item.
        _popupChangeTicket.SetChangeTicketInfo(_popupEtcItemInfo.ItemData);
        _popupChangeTicket.gameObject.SetActive(true);
    }

    void UpdateSellPrice()
    {
        // Recomputes the gold total from scratch over the whole selection as table sell price
        // times chosen count. With A priced 150 picked 3 times and B priced 20 picked 5 times, the
        // total is 450 + 100 = 550. Crystal drops to 0 through the default argument.
        var selectEtcItemDictionary = _etcInventoryBox.selectItemList;
        var enumerator = selectEtcItemDictionary.GetEnumerator();

        int totalPrice = 0;
        while (enumerator.MoveNext())
        {
            totalPrice += enumerator.Current.Key.GetItemTable().sellPrice_Gold * enumerator.Current.Value;
        }
        UpdateSellPrice(totalPrice);
    }

    public void ShowPopupSellItem(ItemData data)
    {
        // Loads the item into the sell-count popup and shows it; SellSelectItem or
        // SellSelecteItemCancel later closes it.
        _composeReward.UpdateSellItem(data);
        _popupSellItem.SetActive(true);
    }

    public void SellSelecteItemCancel()
    {
        ItemData item = _composeReward.GetBaseEtcItemData();
        item.itemSelectedCount = 0; // 다시 0으로 한다.
        // A selected item is removed from the selection, its slot is redrawn and the total is
        // recomputed. An unselected item only has the popup closed.
        if (_etcInventoryBox.selectItemList.ContainsKey(item))
        {
            _etcInventoryBox.selectItemList.Remove(item);
            _etcInventoryBox.UpdateListItem(item);
            UpdateSellPrice();
        }

        _popupSellItem.SetActive(false);
    }

    public void SellSelectItem()
    {
        ItemData item = _composeReward.GetBaseEtcItemData();

        // The popup's count replaces any earlier count for this item, and the total is recomputed
        // before the slot is redrawn.
        if(_etcInventoryBox.selectItemList.ContainsKey(item))
        {
            _etcInventoryBox.selectItemList[item] = _composeReward.GetMakeCount();
        }
        else
        {
            _etcInventoryBox.selectItemList.Add(item, _composeReward.GetMakeCount());
        }
        UpdateSellPrice();
        _etcInventoryBox.UpdateListItem(item);
        _popupSellItem.SetActive(false);
    }

    /// <summary>
    /// The label shows owned items over capacity, so 37 owned with capacity 100 reads "37/100". The
    /// buy button stays visible until the item table returns -1 for the next expansion after the
    /// current purchase count.
    /// </summary>
    public void RefreshInventoryCount()
    {
        //UI Update 
        _invenCountLabel.text = string.Format("{0}/{1}", GameManager.instance.playerData.itemDataList.Count, GameManager.instance.playerData.GetMaxEtcInventoryCnt());

        int nextInvenShopID = _itemTableList.GetInventoryNextShopID(INVENTORY_TYPE.ETC, GameManager.instance.playerData.buyInventoryData.GetData(INVENTORY_TYPE.ETC).buycnt);
        _buyInventoryObj.SetActive(!(nextInvenShopID == -1));
    }

    public void ShowPopupBuyInventory()
    {
        BuyinventoryData data = GameManager.instance.playerData.buyInventoryData.GetData(INVENTORY_TYPE.ETC);

        // 티켓이 있다면 보여줌
        ItemData itemData = GameManager.instance.playerData.GetEtcItemData(11022);
           
        if (itemData != null && itemData.itemCount > 0)
        {
            // ticketType is set on the shared BuyinventoryData before the popup opens. The confirm
            // delegate passes the same flag on to OnBuyInventory.
            data.ticketType = true;
            PopupManager.instance.ShowPopupBuyInventory(string.Empty, data, delegate ()
            {
                OnBuyInventory(true);
            });
        }
        else
        {
            data.ticketType = false;
            PopupManager.instance.ShowPopupBuyInventory(string.Empty, data, delegate ()
            {
                OnBuyInventory(false);
            });
        }
    }

    public void OnBuyInventory(bool ticketType)
    {
        int nextInvenShopID = _itemTableList.GetInventoryNextShopID(INVENTORY_TYPE.ETC, GameManager.instance.playerData.buyInventoryData.GetData(INVENTORY_TYPE.ETC).buycnt);
        // The next expansion is looked up again at confirm time; -1 means none exists, so nothing
        // is sent.
        if (nextInvenShopID == -1)
        {
            return;
        }
        BuyinventoryData data = GameManager.instance.playerData.buyInventoryData.GetData(INVENTORY_TYPE.ETC);
        var shopInvenData = TableManager.instance.GetTable<ItemTableList>().GetInventoryNextShopInfo(data.type, data.buycnt);
        if (!ticketType)
        {
            // 티켓이 아니라면 돈이 있는지 확인한 뒤 보낸다.
            int cost = shopInvenData.CostAmount;

            // CostID selects which currency check runs. If the player lacks the amount, or the
            // cost id is not cash, gold or crystal, the purchase stops without sending.
            switch ((UIHelper.DailyMissionEtcRewardType)shopInvenData.CostID)
            {
                case UIHelper.DailyMissionEtcRewardType.CASH:
                    if (!StaticFunction.CheckCash(cost))
                        return;
                    break;
                case UIHelper.DailyMissionEtcRewardType.GOLD:
                    if (!StaticFunction.CheckGold(cost))
                        return;
                    break;
                case UIHelper.DailyMissionEtcRewardType.CRYSTAL:
                    if (!StaticFunction.CheckCrystal(cost))
                        return;
                    break;
                default:
                    return;
            }
        }
        // Ticket purchases skip the currency check. The reply goes to
        // StaticFunction.OnRecvBuyInventory, not to this window.
        MetaNetworkManager.SendBuyInventory(StaticFunction.OnRecvBuyInventory, _itemTableList.inventoryShopInfoType, nextInvenShopID, ticketType);
    }

    public void OnUpdateInventory(List<JsonItem> ItemDataList)
    {
        // The slot counter is updated first, then each returned JSON item redraws its slot. A null
        // list refreshes only the counter.
        RefreshInventoryCount();

        if (ItemDataList != null)
        {
            for (int i = 0; i < ItemDataList.Count; ++i)
            {
                ItemData _itemData = new ItemData(ItemDataList[i]);
                _etcInventoryBox.UpdateListItem(_itemData);
            }
        }
    }

	public void OnOrientationChanged()
    {
        // Landscape stretches the background to the UI root size and hides the portrait strip.
        // Every position goes through CalcPosScreenRatio, so the same design offsets scale with
        // the screen.
        if (RotationManager.Instance.isLandscape)
        {
            _backGroundTexture.width = RotationManager.Instance.uirootWidth;
            _backGroundTexture.height = RotationManager.Instance.uirootHeight;

            _titleObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-405f, 327);
            _backGroundTexture.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0f, 0f);   
            
            _backGroundTexture.transform.Find("BackGroundPortrait").gameObject.SetActive(false);

            _npcTweenPos.transform.localScale = new Vector3(1f, 1f, 1f);
            // The tween's start and end points are rewritten for each orientation, so the NPC
            // slide-in matches the current layout.
            _npcTweenPos.from = RotationManager.Instance.CalcPosScreenRatio(-1000f, 0f);
            _npcTweenPos.to = RotationManager.Instance.CalcPosScreenRatio(-400f, 0f);

            _windowObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(176f, 0f);
        }
        else
        {
            // Portrait uses a fixed background size, shows the portrait strip at full root width
            // and shrinks the NPC to 0.8 scale.
            _backGroundTexture.width = 1280;
            _backGroundTexture.height = 720;

            _titleObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-112f, 605);
            _backGroundTexture.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0f, 278f);
            _backGroundTexture.transform.Find("BackGroundPortrait").gameObject.SetActive(true);
            _backGroundTexture.transform.Find("BackGroundPortrait").GetComponent<UITexture>().width = RotationManager.Instance.uirootWidth;

            _npcTweenPos.transform.localScale = new Vector3(0.8f, 0.8f, 1f);
            _npcTweenPos.from = RotationManager.Instance.CalcPosScreenRatio(-580f, 341);
            _npcTweenPos.to = RotationManager.Instance.CalcPosScreenRatio(-182f, 341);

            _windowObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0f, -205);
        }

        // The inventory box lays itself out for the new orientation before the toggles below.
        _etcInventoryBox.OnOrientationChanged();

        // Deactivating and reactivating the NPC and window objects reruns their OnDisable and
        // OnEnable handlers under the new layout.
        _npcTweenPos.gameObject.SetActive(false);
        _npcTweenPos.gameObject.SetActive(true);

        _windowObj.SetActive(false);
        _windowObj.SetActive(true);
    }    
}
