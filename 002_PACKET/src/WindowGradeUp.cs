/*
 * Runs the equipment grade-up screen. The player picks a base item from the inventory box, and the
 * window shows the gold cost, success rate, material count, optional immune-item count and a stat
 * preview for the next grade. It then sends a grade-up request and plays a smithing sequence.
 * SetBaseItem is the central refresh: it rebinds the slot and the inventory box, then refreshes
 * every label through SetResultBox, SetDranium and UpdateImmuneItemCount. OnGradeUp checks gold
 * and item counts before sending; OnRecvGradeUp applies the server data and starts the sequence,
 * which ends in FinishGradeUpDirecting. UIHelper.instance.isPlayingDirecting is shared state that
 * blocks the back button from when the sequence starts until 0.5 s after it ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using CodeStage.AntiCheat.ObscuredTypes;

[WindowPrefab(WindowPrefabPath.M4_UI__WindowUI__WindowGradeUp)]
public class WindowGradeUp : BaseMainWindow
{
    private System.Text.StringBuilder cachedString = new System.Text.StringBuilder();

    /// <summary>
    /// Target UI texture the smithing scene is rendered into. It is hidden in Init and only shown
    /// once PlayGradeUpDirecting has spawned the scene.
    /// </summary>
    public UITexture directingTextureUi;
    /// <summary>
    /// Receives the window and the upgraded equipment in PlayGradeUpDirecting. Its OpenCard method
    /// is handed to SmithDirecting as the callback of the sequence.
    /// </summary>
    public GradeUpResult gradeUpResult;

    /// <summary>
    /// Component on the spawned smithing scene. It is set in PlayGradeUpDirecting, read by OnSkip,
    /// and its object is destroyed in FinishGradeUpDirecting.
    /// </summary>
    public SmithDirecting smithDirecting { get; private set; }
    /// <summary>
    /// Cached smithing prefab from the village controller. It may still be null after Init, in
    /// which case PlayGradeUpDirectingAsync loads it on demand.
    /// </summary>
    private GameObject _smithPrefab;

    /// <summary>
    /// Equipment card shown during the sequence. It is created hidden and shown by
    /// OpenCardDirecting.
    /// </summary>
    private GameObject _equipCardGo;

    UIEquipIcon _baseEquipIcon = null;
    /// <summary>
    /// Base equipment currently in the slot; null means the slot is empty. Every cost, rate and
    /// preview method reads its rank and grade, and most of them return early or disable the button
    /// when it is null.
    /// </summary>
    EquipData _equipData = null;

    private GameObject _baseMsgBoxObj;
    private GameObject _baseStatBoxObj;
    private GameObject _gradeBoxObj;
    private GameObject _meterialItemParent;
    private UIEtcItemIcon _meterialItem;
    private UILabel _meterialCountLabel;
    private UILabel _successRatioLabel;
    private UILabel _currentGradeLabel;
    private UILabel _nextGradeLabel;
    private UILabel _gradeGoldCostLabel;

    private GameObject _immuneItemObj;
    private UILabel _ImmuneItemItemCountLabel;
    /// <summary>
    /// Whether the player wants to spend the immune item. SetUseImmuneItem, OnClickImmuneItem and
    /// UpdateImmuneItem may force it back to false, and OnGradeUp turns it into the useJelly flag
    /// of the request.
    /// </summary>
    private bool useImmuneItem = false;

    private EquipInventoryBox _equipInventoryBox = null;
    /// <summary>
    /// Set when FindRatioBoost opens the etc-item inventory, so OnResumeWindow can reopen it. It is
    /// cleared on enter and when HideUtilWindows hides that window with saveState.
    /// </summary>
    private bool _isActiveWindowEtcInventory = false;

    #region resource
    private UIButton _gradeUpBtn;
    private UILabel _gradeUpLabel;
    private GameObject _titleObj;
    private GameObject _baseObj;
    private GameObject _skipBtnObj;
    private UISprite _baseBackGroundSprite;
    private GameObject _bottomBoxObj;
    private UITexture _backGroundTexture;

    #endregion

    /// <summary>
    /// Equipment reference taken before the server result is applied. FinishGradeUpDirecting
    /// subtracts its grade from the result grade to get the change shown in the info window.
    /// </summary>
    private EquipData _prevEquipData = null;

    private UILabel _invenCountLabel;
    private UIButton _buyInventoryBtn;
    private ItemTableList _itemTableList;
    /// <summary>
    /// Outcome passed to SmithDirecting. NONE stands for success and FAIL for failure, and
    /// FinishGradeUpDirecting picks the effect prefab from it.
    /// </summary>
    private SmithDirecting.Result _result = SmithDirecting.Result.NONE;

    public override E_MAIN_WINDOW_ID GetMainWindowID()
    {
        return E_MAIN_WINDOW_ID.MW_ITEM_GRADE_UP;
    }

    public override E_MAIN_WINDOW_GROUP GetMainWindowGroup()
    {
        return E_MAIN_WINDOW_GROUP.WG_ITEM;
    }

    private void Start()
    {
    }

    /// <summary>
    /// Resolves every child reference by hierarchy path. Each lookup is guarded by a null check, so
    /// a reference already set in the inspector is kept. A renamed child makes Find return null and
    /// the following GetComponent or gameObject access throw.
    /// </summary>
    private void Awake()
    {
        if (_backGroundTexture == null)
        {
            _backGroundTexture = transform.Find("BackGround").GetComponent<UITexture>();
        }

        if(_titleObj == null) 
        {
            _titleObj = transform.Find("TitleBox").gameObject;
        }
        if(_baseObj == null) 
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
        if (_skipBtnObj == null) 
        {
            _skipBtnObj = transform.Find("Directing/Texture/BtnSkip").gameObject;
        }

        if (_baseEquipIcon == null)
        {
            _baseEquipIcon = transform.Find("BaseBox/BaseSlot/Slot/EquipIcon").GetComponent<UIEquipIcon>();
            // Clicking the filled base icon calls OnBaseItemClick, which empties the slot.
            _baseEquipIcon.AddClickEvent(new EventDelegate(this, "OnBaseItemClick"));
        }

        if (_baseMsgBoxObj == null)
        {
            _baseMsgBoxObj = transform.Find("BaseBox/MsgBox").gameObject;
        }

        if (_baseStatBoxObj == null)
        {
            _baseStatBoxObj = transform.Find("BaseBox/StatBox").gameObject;
        }

        if (_gradeBoxObj == null)
        {
            _gradeBoxObj = transform.Find("BaseBox/GradeBox").gameObject;
        }

        if (_gradeGoldCostLabel == null)
        {
            _gradeGoldCostLabel = transform.Find("BaseBox/GoldCostBox/LabelNeedGold").GetComponent<UILabel>();
        }

        if (_currentGradeLabel == null)
        {
            _currentGradeLabel = transform.Find("BaseBox/GradeBox/Grade").GetComponent<UILabel>();
        }

        if (_nextGradeLabel == null)
        {
            _nextGradeLabel = transform.Find("BaseBox/GradeBox/NextGrade").GetComponent<UILabel>();
        }

        if (_successRatioLabel == null)
        {
            _successRatioLabel = transform.Find("BaseBox/MaterialBox/Ratio").GetComponent<UILabel>();
        }

        if (_meterialItemParent == null)
        {
            _meterialItemParent = transform.Find("BaseBox/MaterialBox/MeterialSlotBox/Slot").gameObject;
        }

        if (_meterialItem == null)
        {
            // The material icon is created at runtime under the slot and kept hidden until
            // SetDranium fills it. A null hold event is registered so the icon has no hold action.
            GameObject newObj = StaticFunction.AddEtcIcon(_meterialItemParent, null, IconDisplayType.RARITY);
            newObj.SetActive(false);
            _meterialItem = newObj.GetComponent<UIEtcItemIcon>();
            _meterialItem.AddHoldEvent(null);
        }

        if (_meterialCountLabel == null)
        {
            _meterialCountLabel = transform.Find("BaseBox/MaterialBox/MeterialSlotBox/Slot/CountBox/Count").GetComponent<UILabel>();
        }

        if(_immuneItemObj == null)
        {
            _immuneItemObj = transform.Find("BaseBox/MaterialBox/ProtectionSlotBox/NeedImmuneItem").gameObject;
        }

        if(_ImmuneItemItemCountLabel == null)
        {
            _ImmuneItemItemCountLabel = transform.Find("BaseBox/MaterialBox/ProtectionSlotBox/ItemCountLabel").GetComponent<UILabel>();
        }

        if (_equipInventoryBox == null)
        {
            _equipInventoryBox = transform.Find("InventoryBox").GetComponent<EquipInventoryBox>();
        }

        if (_gradeUpBtn == null)
        {
            _gradeUpBtn = transform.Find("BottomBox/ButtonGradeUp").GetComponent<UIButton>();
        }

        if (_gradeUpLabel == null)
        {
            _gradeUpLabel = transform.Find("BottomBox/ButtonGradeUp/LabelGradeUp").GetComponent<UILabel>();
        }
        if (_invenCountLabel == null) 
        {
            _invenCountLabel = transform.Find("BottomBox/InvenCountBox/Count").GetComponent<UILabel>();
        }
        if (_buyInventoryBtn == null)
        {
            _buyInventoryBtn = transform.Find("BottomBox/ButtonBuyInven").GetComponent<UIButton>();
            // The click list is cleared first so only OnBuyInventory runs on a click.
            _buyInventoryBtn.onClick.Clear();
            _buyInventoryBtn.onClick.Add(new EventDelegate(this,"OnBuyInventory"));
        }
        if (_itemTableList == null) 
        {
            _itemTableList = TableManager.instance.GetTable<ItemTableList>();
        }
    }

    void OnBuyInventory()
    {
        UIHelper.instance.ShowPopupBuyInventory(INVENTORY_TYPE.EQUIP,new EventDelegate.Callback(RefreshInventoryCount));
    }

    /// <summary>
    /// Writes "owned/max" for the equipment inventory, for example "87/100". The buy button is
    /// hidden once the item table returns -1, meaning no further inventory purchase exists for the
    /// current buy count. It is also passed as the callback of the buy popup, so the label updates
    /// after a purchase.
    /// </summary>
    void RefreshInventoryCount() 
    {
        _invenCountLabel.text = string.Format("{0}/{1}", GameManager.instance.playerData.inventoryEquipItemList.Count, GameManager.instance.playerData.GetMaxEquipInventoryCnt());
        int nextShopID = _itemTableList.GetInventoryNextShopID(INVENTORY_TYPE.EQUIP, GameManager.instance.playerData.buyInventoryData.GetData(INVENTORY_TYPE.EQUIP).buycnt);
        _buyInventoryBtn.gameObject.SetActive(nextShopID != -1);
    }

    public override void Close()
    {

    }

    /// <summary>
    /// Subscribes to orientation changes and applies the current layout at once, because the
    /// orientation may have changed while the window was inactive.
    /// </summary>
    void OnEnable()
    {
        RotationManager.Instance.OnOrientationChanged += this.OnOrientationChanged;
        OnOrientationChanged();
    }

    /// <summary>
    /// Unsubscribes here, paired with OnEnable, so re-enabling never adds a second handler. It also
    /// clears the new-item markers and the inventory box's base item whenever the window hides.
    /// </summary>
    void OnDisable()
    {
        NavigatorManager.Instance.DeleteNewEquipItem();
        NavigatorManager.Instance.DeleteNewAvatarItem();

        RotationManager.Instance.OnOrientationChanged -= this.OnOrientationChanged;

        _equipInventoryBox.ClearBaseEquipData();
    }

    /// <summary>
    /// Entry point when the window opens. Passing isInit true resets the inventory filters to ALL.
    /// The smithing prefab is read here, but it may not be loaded yet.
    /// </summary>
    public void Init(EquipData data)
    {
        SetBaseItem(data,true);
        _smithPrefab = GameManager.instance.villageController.GetSmithDirecting();
        directingTextureUi.gameObject.SetActive(false);

        RefreshInventoryCount();
    }
    
    #region Menu   
    /// <summary>
    /// Writes "owned / needed" for item 11201 against the jellyCount of the current rank and grade,
    /// using one colour tag when owned is below needed and the other when enough. With none owned
    /// it shows just "0". It reads _equipData without a null check, so callers only reach it with a
    /// base item set.
    /// </summary>
    void UpdateImmuneItemCount()
    {
        ItemData itemData = GameManager.instance.playerData.GetEtcItemData(11201);
        if (itemData == null)
        {
            _ImmuneItemItemCountLabel.text = "0";
        }
        else
        {
            EquipGradeUpData gradeData = TableManager.instance.GetTable<EquipGradeUpTable>().GetGradeUpData(_equipData.equipBaseTable.equipRank, _equipData.grade);
            string color;
            if (itemData.itemCount < gradeData.jellyCount)
            {
                color = "[ff4242]";
            }
            else
            {
                color = "[4690ff]";
            }
            _ImmuneItemItemCountLabel.text = string.Format(" {0}{1}[-] / {2} ", color, StaticFunction.ItemCountString(itemData.itemCount, true), gradeData.jellyCount);
        }
    }

    /// <summary>
    /// Applies the immune-item toggle. It is forced off when there is no base item, the item is at
    /// max grade, or the table rate is already 100% (a ratio of 1000 divides to 100), since
    /// protection has nothing to add then. The protection slot object follows the final value.
    /// </summary>
    void SetUseImmuneItem(bool IsUse)
    {
        if (null == _equipData)
        {
            IsUse = false;
        }
        else if (IsUse)
        {
            if (_equipData.IsMaxGrade())
            {
                IsUse = false;
            }
            else
            {
                EquipGradeUpData data = TableManager.instance.GetTable<EquipGradeUpTable>().GetGradeUpData(_equipData.equipBaseTable.equipRank, _equipData.grade);
                if ((data.ratio / 10) == 100)
                {
                    IsUse = false;
                }
            }
        }

        useImmuneItem = IsUse;
        _immuneItemObj.SetActive(IsUse);
    }

    /// <summary>
    /// Central refresh for the base slot. Labels and the material icon are reset to empty values
    /// first, so a null item leaves nothing stale. The toggle is then re-checked against the new
    /// item, one of two layouts is chosen, and the inventory box is re-initialised and re-listed.
    /// </summary>
    public void SetBaseItem(EquipData data, bool isInit = false)
    {
        _equipData = data;

        _gradeGoldCostLabel.text = "0";
        _successRatioLabel.text = "0%";
        _meterialCountLabel.text = " 0 / 0 ";

        _meterialItem.UpdateItemData((ItemData)null);
        _meterialItem.gameObject.SetActive(false);

        SetUseImmuneItem(useImmuneItem);

        if (data == null)
        {
            _gradeUpBtn.isEnabled = false;
            _gradeUpLabel.color = Color.gray;

            _gradeBoxObj.gameObject.SetActive(false);
            _baseEquipIcon.gameObject.SetActive(false);
            _baseMsgBoxObj.gameObject.SetActive(true);
            _baseStatBoxObj.gameObject.SetActive(false);

            // With an empty slot the inventory box is opened in plain GRADEUP mode with no base
            // item.
            _equipInventoryBox.Init(ItemMenuType.GRADEUP, null);
        }
        else
        {
            _gradeUpBtn.isEnabled = true;
            _gradeUpLabel.color = Color.white;
            
            _baseEquipIcon.UpdateEquipData(data, IconDisplayType.GRADE);
            _baseEquipIcon.gameObject.SetActive(true);
            _baseMsgBoxObj.gameObject.SetActive(false);
            _baseStatBoxObj.gameObject.SetActive(true);
            _gradeBoxObj.gameObject.SetActive(true);

            // With an item chosen the box is opened in GRADEUP_TIERUP mode with that item as the
            // base.
            _equipInventoryBox.Init(ItemMenuType.GRADEUP_TIERUP, data);
        }
        
        if (isInit == true)
        {
            // 인벤토리에 표시되는 장비는 반드시 먼저 읽혀지는 장비이므로 정렬/필터를 ALL로 맞춘다
            _equipInventoryBox.SetEquipInventoryItem(WindowSort.FilterCharacterClassType_ALL, FilterCharacterEquipParts.ALL,
                FilterElementalType.ALL, IconDisplayType.GRADE, 0, false);
        }
        else
        {
            // Later refreshes keep whatever class, part and element filters the player set in the
            // inventory box.
            _equipInventoryBox.SetEquipInventoryItem(_equipInventoryBox.setEquipInventoryProperty.filter_ClassType, _equipInventoryBox.setEquipInventoryProperty.filter_EquipPartsType,
                _equipInventoryBox.setEquipInventoryProperty.filter_ElementalType, IconDisplayType.GRADE, 0, false);
        }

        // Runs last so it sees the final _equipData and the reset labels.
        SetResultBox();
    }

    /// <summary>
    /// Only a click on an icon that holds equipment empties the slot. Clicks on an empty icon are
    /// ignored.
    /// </summary>
    public void OnBaseItemClick(GameObject obj)
    {
        UIEquipIcon icon = obj.GetComponent<UIEquipIcon>();
        if (icon == null || icon.GetEquipData() == null) return;

        SetBaseItem(null, false);
    }

    public void OnShowSortWindow()
    {
        WindowSort window = WindowManager.instance.GetWindow<WindowSort>();
        window.SetCheckBoxGroupIndex(_equipInventoryBox);
        window.SetWindowActive(true);
    }

    public void OnShowOptionMsgBox(GameObject obj)
    {
        if (obj == null) return;

        obj.SetActive(true);
    }

    public override void ResetUtilWindowOpenState()
    {
        _isActiveWindowEtcInventory = false;
    }

    /// <summary>
    /// Returns true when the etc-item inventory was open and got hidden. With hideOnlyFirst the
    /// method returns at once after that first hide. With saveState the reopen flag is cleared, so
    /// OnResumeWindow will not reopen it.
    /// </summary>
    public override bool HideUtilWindows(bool saveState, bool hideOnlyFirst)
    {
        bool returnValue = false;
        if (IsActiveWindow<WindowEtcInventory>() == true)
        {
            HideActiveWindow<WindowEtcInventory>();
            returnValue = true;

            if (saveState == true) _isActiveWindowEtcInventory = false;
            if (hideOnlyFirst == true) return true;
        }
        return returnValue;
    }

    /// <summary>
    /// CancelInvoke drops a pending DelayedUnsetDirecting from an earlier sequence, and the
    /// directing flag is cleared right away so the back button works on entry.
    /// </summary>
    public override void OnEnterWindow(E_MAIN_WINDOW_ID prevWindowID)
    {
        ResetUtilWindowOpenState();
        UIHelper.instance.isPlayingDirecting = false;
        CancelInvoke();
    }

    public override void OnExitWindow()
    {
        // Turns protection off on exit and pause, so the toggle never carries over to the next
        // visit.
        SetUseImmuneItem(false);        
        HideUtilWindowsForExit();
        UIHelper.instance.isPlayingDirecting = false;
    }

    public override void OnPauseWindow()
    {
        HideUtilWindowsForPause();
        SetUseImmuneItem(false);        
    }

    public override void OnResumeWindow(E_MAIN_WINDOW_ID prevWindowID)
    {
        if (_isActiveWindowEtcInventory == true)
        {
            FindRatioBoost();
        }
    }

    public override void OnClickBackButton()
    {
        // Back input is ignored while the smithing sequence plays.
        if (UIHelper.instance.isPlayingDirecting == true) return;

        // If an etc-item inventory was open, the first back press only closes it and keeps this
        // window active; a later press leaves the window.
        if (HideUtilWindows(true, true) == true)
        {
            SetWindowActive(true);
            return;
        }

        TryToPopWindow();
    }
    #endregion

    /// <summary>
    /// Fills the cost, the current and next grade, and the stat preview for _equipData. The immune
    /// count label is blanked first so an empty slot shows nothing. When an item is set, SetDranium
    /// and UpdateImmuneItemCount finish the material and protection labels.
    /// </summary>
    void SetResultBox()
    {
        _ImmuneItemItemCountLabel.text = string.Empty;
        if (_equipData == null) return;
        
        EquipGradeUpData data = TableManager.instance.GetTable<EquipGradeUpTable>().GetGradeUpData(_equipData.equipBaseTable.equipRank, _equipData._grade);
        if (data != null)
        {
            _gradeGoldCostLabel.text = string.Format("{0:N0}", data.needGold);
        }

        StaticFunction.GradeToString(_currentGradeLabel, _equipData);

        // At max grade the next-grade label is hidden rather than showing a grade past the cap.
        if( _equipData.IsMaxGrade()) 
        {
            _nextGradeLabel.gameObject.SetActive(false);
        }
        else 
        {
            int maxGrade = _equipData.GetMaxGrade();
            // When the next grade is the cap, the localized max text is shown instead of a number.
            // For example grade 4 with max 5 shows the max string, while grade 2 shows "+3".
            if (_equipData.grade + 1 == maxGrade)
            {
                _nextGradeLabel.text = TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_Common_Max");
            }
            else
            {
                _nextGradeLabel.text = string.Format("+{0}", _equipData.grade + 1);
            }

            _nextGradeLabel.gameObject.SetActive(true);
        }

        EquipData tempCopiedEquipData = new EquipData(_equipData.equipmentId); // _equipData를 사용하지 않고 카피한다. 카피하지 않고 _equipData._grade를 바로 변경하면 원본데이터가 바뀌어야 하는데 바뀌지 않는다.(메모리에 카피되어 있는데 거기에 바인딩 되어 있다)
        tempCopiedEquipData.grade = _equipData.grade + 1;
        tempCopiedEquipData.level = _equipData.level;
        tempCopiedEquipData.rarity = _equipData.rarity;
        // The option list is rebuilt entry by entry with new JsonEquipOptions objects, so the
        // preview's options are separate from the base item's. Null slots are kept as null so
        // option positions stay aligned. The legendary option reference below is shared, not
        // rebuilt.
        tempCopiedEquipData._equipOptions = new List<JsonEquipOptions>();

        for (int loop = 0; loop < _equipData._equipOptions.Count; loop++)
        {            
            if (_equipData._equipOptions[loop] != null)
            {
                JsonEquipOptions changeOption = new JsonEquipOptions();
                changeOption.OptionId = _equipData._equipOptions[loop].OptionId;
                changeOption.OptionValue = _equipData._equipOptions[loop].OptionValue;
                changeOption.Burning = _equipData._equipOptions[loop].Burning;
                changeOption.BurningValue = _equipData._equipOptions[loop].BurningValue;
                tempCopiedEquipData._equipOptions.Add(changeOption);
            }
            else
            {
                tempCopiedEquipData._equipOptions.Add(null);
            }            
        }
        tempCopiedEquipData._legendaryOption = _equipData._legendaryOption;

        // Compares the current item with the grade+1 copy to fill the stat box with before and
        // after values.
        UIHelper.instance.UpdateEquipStatInfo(_baseStatBoxObj, _equipData, tempCopiedEquipData);
        SetDranium();  
        UpdateImmuneItemCount();
    }
     
    /// <summary>
    /// Opens the etc-item inventory filtered to grade-rate-up items, and records that it is open so
    /// OnResumeWindow can bring it back.
    /// </summary>
    public void FindRatioBoost()
    {
        WindowEtcInventory window = WindowManager.instance.GetWindow<WindowEtcInventory>();
        if (window != null)
        {
            window.Init(ItemMenuType.SELECT_ETC);
            window.SetInventory(ItemMenuType.SELECT_ETC, EtcItemUseType.GradeRatioUp, false);
            window.SetWindowActive(true);
            _isActiveWindowEtcInventory = true;
        }
    }

    /// <summary>
    /// Fills the material icon, success rate and material count for the next grade. This only
    /// happens while the grade is below max, but the icon is made visible in both cases.
    /// </summary>
    void SetDranium()
    {
        bool enableGradeUpDragonium = (_equipData.GetMaxGrade() > _equipData.grade);

        if (enableGradeUpDragonium)
        {
            EquipGradeUpData data = TableManager.instance.GetTable<EquipGradeUpTable>().GetGradeUpData(_equipData.equipBaseTable.equipRank, _equipData.grade);
            ItemData itemData = GameManager.instance.playerData.GetEtcItemData(data.materialItemId);            
            // A player with none of the material has no item record, so the count falls back to 0.
            int itemCount = (itemData != null) ? itemData.itemCount : 0;

            _meterialItem.UpdateItemData(data.materialItemId, 0);
            _meterialItem.GetItemCountLabel().gameObject.SetActive(false);

            // Table ratios are divided by 10 to give a percent, for example 750 becomes 75%.
            float ratio = data.ratio / 10f;            
            // Each open buff named EquipGrowRateUp replaces the rate with ratio × (1 + Rate) / 10,
            // for example 600 with Rate 0.5 gives 90%. Matches overwrite rather than compound, so
            // the last open match wins.
            for (int loopCount = 0; loopCount < GameManager.instance.playerData.eventBuffList.Count; loopCount++)
            {
                if (EventQuestOpenTime.IsEventBuffOpen(TimerManager.instance.GetServerTime(), GameManager.instance.playerData.eventBuffList[loopCount]))
                {
                    string name = TableManager.instance.GetTable<EventBuffTable>().GetEventBuffData(GameManager.instance.playerData.eventBuffList[loopCount].UniqueID).EventName;
                    if ("EquipGrowRateUp" == name)
                    {
                        ratio = data.ratio * (1f + GameManager.instance.playerData.eventBuffList[loopCount].Rate) / 10f;
                    }
                }
            }

            // The displayed rate is capped at 100%, for example 1200 with no buff would otherwise
            // show 120%.
            ratio = ratio > 100 ? 100 : ratio;
            _successRatioLabel.text = string.Format("{0:N0}%", ratio);

            string color;
            if (itemCount < data.materialItemCount)
            {
                color = "[ff4242]";
            }
            else
            {
                color = "[4690ff]";
            }
            _meterialCountLabel.text = string.Format(" {0}{1}[-] / {2} ", color, StaticFunction.ItemCountString(itemCount, true), data.materialItemCount);
        }

        _meterialItem.gameObject.SetActive(true);
    }

    /// <summary>
    /// Empties and hides the material icon.
    /// </summary>
    public void OnCancelBoostItem()
    {
        _meterialItem.UpdateItemData((ItemData)null);
        _meterialItem.gameObject.SetActive(false);
    }

    /// <summary>
    /// Server callback for the grade-up request. On success it updates gold, equipment and etc
    /// items, starts the sequence, and counts one Equipment_Upgrade daily mission step. On error it
    /// shows a popup. In both cases the loading indicator for the request is removed at the end.
    /// </summary>
    public void OnRecvGradeUp(object req,ApiClient client)
    {
        MetaNetworkManager.Log(client.debugLogString);
        GradeUP request = (GradeUP)req;
        if (request.IsError() == false)
        {
            GameManager.instance.playerData.UpdateGold(request.response.Gold);
            GameManager.instance.playerData.needToUpdate = true;

            // Kept for FinishGradeUpDirecting, which uses its grade to show how far the grade
            // moved.
            _prevEquipData = _equipData;
            bool success = false;
            // Success is decided by comparing the returned grade with the local grade. This must
            // happen before UpdateEquipData applies the server values.
            if (request.response.EquipmentData[0].grade > _equipData.grade) {
                success = true;
            }

            GameManager.instance.playerData.UpdateEquipData(request.response.EquipmentData);            

            for (int loop = 0; loop < request.response.UpdateItemList.Count; loop++)
            {
                GameManager.instance.playerData.AddEtcItemData(request.response.UpdateItemList[loop]);
            }
            // The result is looked up again by guid so the sequence and the inventory list use the
            // player data's current record.
            EquipData resultEquipData = GameManager.instance.playerData.GetEquipData(_equipData.guid);
            StartCoroutine(PlayGradeUpDirectingAsync(resultEquipData, success));

            GameManager.instance.playerData.UpdatePlayerDailyMissionDataOfType(DailyMissionType.Equipment_Upgrade, 1, false);
            if (VillageHud.instance != null)
            {
                VillageHud.instance.RefreshNewItemCountOnButton_DailyMission();
            }

            // Protection stays on only if the player still owns item 11201 after the server's item
            // updates. The count label is then redrawn from those updates.
            UpdateImmuneItem();
            UpdateImmuneItemCount();

            //MAIN_WEAPON이면서 캐릭터 부착상태인경우 장착하고 있는 4장비 여부를 확인해서 장착하고 있지 않다면 변경을 시켜줌.
            if (_prevEquipData.equipBaseTable.equipSlotType == CharacterEquipParts.MainWeapon &&
                _prevEquipData._characterGUID != (ObscuredString)(string)CharacterKeyType.DefaultValue)//장착되어있다면 guid가 빈값이 아니다.
            {
                // Looks up the character that carries the weapon by its GUID and refreshes its
                // body's main weapon part, so the model reflects the new grade.
                CharacterData cd = GameManager.instance.playerData.GetCharacterData(_prevEquipData._characterGUID);
                if (null != cd)
                {
                    cd.GetActorBody().OnChangeParts(cd, CharacterPrefabParts.MainWeapon, string.Empty);
                }
            }
        }
        else
        {
            PopupManager.instance.ShowOnebuttonPopupLocalized(string.Empty, "GameUI_Popup_Error_Cannot_GradeUp", "GameUI_Common_Ok", null);
        }

        Overlay.instance.DeactivateLoadingIndicatorReq(req);
    }

    /// <summary>
    /// Grade-up button handler. The checks run in order: an item is set, it is below max grade,
    /// there is enough gold, there are enough immune items when protection is on, and there is
    /// enough material. Each failed check shows a toast (the gold check is left to CheckGold) and
    /// stops before any request.
    /// </summary>
    public void OnGradeUp()
    {
        if (_equipData == null) return;

        if (_equipData.IsMaxGrade())
        {
            Overlay.instance.ActivateToastMessage(TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_Popup_Toast_GradeUp_Max"));
            return;
        }

        EquipGradeUpData data = TableManager.instance.GetTable<EquipGradeUpTable>().GetGradeUpData(_equipData.equipBaseTable.equipRank, _equipData._grade);
        if (data != null)
        {
            //필요 골드
            if (StaticFunction.CheckGold(data.needGold) == false) return;

            if (useImmuneItem == true)
            {
                ItemData itemData = GameManager.instance.playerData.GetEtcItemData(11201);
                int itemCount = (null == itemData) ? 0 : itemData.itemCount;
                // itemData can be null here when the count is 0, so the name lookup falls back to
                // an empty item 11201.
                if (itemCount < data.jellyCount)
                {
                    ItemData nameItemData = (null == itemData) ? new ItemData(11201, 0) : itemData;
                    string itemName = TableManager.instance.GetItemStringData(nameItemData.GetItemTable().nameStringID);
                    Overlay.instance.ActivateToastMessage(string.Format(TableManager.instance.GetStringData("GameUI_Popup_Toast_NotEnoughItem2"), itemName));
                    return;
                }
            }

            //아이템
            ItemData matItemData = GameManager.instance.playerData.GetEtcItemData(data.materialItemId);
            int matItemCount = (null == matItemData) ? 0 : matItemData.itemCount;
            if (matItemCount < data.materialItemCount)
            {
                Overlay.instance.ActivateToastMessage(TableManager.instance.GetStringData("GameUI_Popup_Toast_NotEnoughMaterial"));
                return;
            }

            // With protection on and the item owned, the request goes out at once with useJelly 1.
            // Without protection, any item above grade 0 first needs a yes in the upgrade-fail
            // warning popup. Grade 0 sends immediately.
            int useJelly = 0;
            if (useImmuneItem == true && GameManager.instance.playerData.GetEtcItemData(11201) != null)
            {
                useJelly = 1;
                MetaNetworkManager.SendGradeUp(OnRecvGradeUp, _equipData.guid, useJelly);
            }
            else
            {
                EquipGradeUpData nextGradeData = TableManager.instance.GetTable<EquipGradeUpTable>().GetGradeUpData(_equipData.equipBaseTable.equipRank, _equipData.grade);
                if (_equipData.grade > 0)
                {
                    if (nextGradeData.ratio > 0)
                    {
                        PopupManager.instance.ShowTwobuttonPopupLocalized("GameUI_Popup_YesNo_AlertUpgradeFail", "GameUI_Common_Yes", () =>
                        {
                            MetaNetworkManager.SendGradeUp(OnRecvGradeUp, _equipData.guid, useJelly);
                        }
                            , "GameUI_Common_No", null);
                    }
                }
                else
                {
                    MetaNetworkManager.SendGradeUp(OnRecvGradeUp, _equipData.guid, useJelly);
                }
            }
        }
    }

    /// <summary>
    /// Waits for the village controller to load the smithing prefab when it is not cached yet, for
    /// example after OnWindowNeedToUnload cleared it. It then starts the sequence.
    /// </summary>
    private IEnumerator PlayGradeUpDirectingAsync(EquipData resultEquipData, bool success)
    {
        if (_smithPrefab == null)
        {
            yield return GameManager.instance.villageController.LoadSmithDirecting();
            _smithPrefab = GameManager.instance.villageController.GetSmithDirecting();
        }
        PlayGradeUpDirecting(resultEquipData, success);
    }

    /// <summary>
    /// Builds the sequence. It sets the directing flag and pauses the background music, prepares a
    /// hidden equipment card, changes the scene ambient light, and spawns the smithing scene off to
    /// the side at y -100. That scene renders into directingTextureUi through DirectingTexture.
    /// Success or failure is passed to SmithDirecting, along with gradeUpResult.OpenCard as the
    /// callback.
    /// </summary>
    void PlayGradeUpDirecting(EquipData resultEquipData, bool success)
    {
        UIHelper.instance.isPlayingDirecting = true;        
        SoundManager.instance.PauseBgm(true);

        GameObject baseEquipCardPrefab = jRes.LoadData<GameObject>("UI/M4_UI/ItemUI/EquipCard", "None");
        if (baseEquipCardPrefab != null)
        {
            _equipCardGo = NGUITools.AddChild(directingTextureUi.gameObject, baseEquipCardPrefab);

            if (_equipCardGo != null)
            {
                UIEquipCard equipCard = _equipCardGo.GetComponent<UIEquipCard>();
                if (equipCard != null)
                {
                    equipCard.UpdateEquipData(resultEquipData);
                }

                equipCard.ActivateItemUiRenderer(false);
                _equipCardGo.SetActive(false);
            }
        }

        // Ambient light is changed for the sequence; FinishGradeUpDirecting sets its own values
        // afterwards.
        RenderSettings.ambientLight = new Color(0.2274509f, 0.1411765f, 0.1647059f);
        RenderSettings.ambientIntensity = 1;

        gradeUpResult.Init(this, resultEquipData);

        GameObject go = Object.Instantiate(_smithPrefab, new Vector3(0f, -100f, 0f), Quaternion.identity) as GameObject;
        if (go != null)
        {
            DirectingTexture directingTexture = go.GetComponent<DirectingTexture>();
            if(directingTexture != null) 
            {
                directingTexture.SetTextureTo(directingTextureUi);
            }
            smithDirecting = go.GetComponent<SmithDirecting>();
            if (smithDirecting != null)
            {
                _result = SmithDirecting.Result.NONE;
                if (success == false) _result = SmithDirecting.Result.FAIL;
                smithDirecting.Init(resultEquipData, 0, 0, _result, null, gradeUpResult.OpenCard);
            }
        }

        // The inventory box entry is refreshed now, before the sequence ends, so the list already
        // shows the new grade.
        _equipInventoryBox.UpdateListItem(resultEquipData);

        directingTextureUi.gameObject.SetActive(true);
    }

    public void OpenCardDirecting()
    {
        _equipCardGo.SetActive(true);
    }

    /// <summary>
    /// Ends the sequence. It destroys the card and the smithing scene, sets the ambient light, and
    /// opens the equipment info window with the grade change and the protection flag. It plays the
    /// success or failure effect over that window and rebinds the upgraded item.
    /// </summary>
    public void FinishGradeUpDirecting(EquipData equipData, bool success)
    {
        if (_equipCardGo != null)
        {
            Object.Destroy(_equipCardGo);
        }

        if (smithDirecting != null)
        {
            Object.Destroy(smithDirecting.gameObject);
        }

        RenderSettings.ambientLight = new Color(0.5294118f, 0.4156863f, 0.4156863f);
        RenderSettings.ambientIntensity = 0.7f;

        GameObject go = transform.gameObject;
        WindowEquipInfo window = WindowManager.instance.GetWindow<WindowEquipInfo>();
        window.ShowResultInfo(equipData, equipData.grade - _prevEquipData.grade, useImmuneItem);
        window.SetWindowActive(true);
        // After a successful grade-up to the cap, closing the info window empties the slot, since
        // the item cannot be graded further.
        if (success == true  && equipData.IsMaxGrade()) 
        {
            window.onCloseAction = ResetBaseItem;
        }

        go = window.gameObject;

        string fxPath = string.Empty;
        switch (_result)
        {
            case SmithDirecting.Result.NONE:
                fxPath = "FX/FX_Prefab/UI/FX_grade_success";
                break;
            case SmithDirecting.Result.FAIL:
                fxPath = "FX/FX_Prefab/UI/FX_grade_fail";
                break;
        }

        GameObject prefab = jRes.LoadData_FX<GameObject>(fxPath);
        GameObject fx = GameObject.Instantiate<GameObject>(prefab);
        fx.transform.parent = transform.parent;
        fx.transform.localPosition = Vector3.zero;
        fx.transform.localScale = Vector3.one;
        fx.transform.localRotation = Quaternion.identity;

        // The effect is attached to the info window's background texture with 50 added depth, so
        // it is sorted to draw above that window.
        UI_EffectRenderQueue script = fx.AddComponent<UI_EffectRenderQueue>();
        script.targetWidget = go.transform.Find("BackGround").GetComponentInChildren<UITexture>();
        script.addDepth = 50;

        SoundManager.instance.PauseBgm(false);
               
        SetBaseItem(equipData, false);
        // The directing flag stays set for another 0.5 s, so a back press right after the sequence
        // is still ignored.
        Invoke("DelayedUnsetDirecting", 0.5f);
    }

    void DelayedUnsetDirecting() 
    {
        UIHelper.instance.isPlayingDirecting = false;
    }

    void ResetBaseItem() 
    {
        SetBaseItem(null, false);
    }
    
    /// <summary>
    /// Toggles protection. A table rate of 100% shows a toast and leaves the toggle unchanged.
    /// Turning it on without owning item 11201 shows a not-enough toast naming the item and reverts
    /// to off.
    /// </summary>
    public void OnClickImmuneItem()
    {
        if (_equipData == null) return;

        EquipGradeUpData data = TableManager.instance.GetTable<EquipGradeUpTable>().GetGradeUpData(_equipData.equipBaseTable.equipRank, _equipData.grade);

        if ((data.ratio / 10) == 100)
        {
            Overlay.instance.ActivateToastMessage(TableManager.instance.GetStringData("GameUI_Popup_Toast_GradeRatioMax"));
            return;
        }

        useImmuneItem = !useImmuneItem;

        if (useImmuneItem == true && GameManager.instance.playerData.GetEtcItemData(11201) == null)
        {            
            ItemData itemData = new ItemData(11201, 0);            
            string stringFormat = string.Format(TableManager.instance.GetStringData("GameUI_Popup_Toast_NotEnoughItem2"), itemData.GetNameString());
            Overlay.instance.ActivateToastMessage(stringFormat);            

            useImmuneItem = false;
            return;
        }

        _immuneItemObj.SetActive(useImmuneItem);
    }

    void UpdateImmuneItem()
    {
        bool useImmune = GameManager.instance.playerData.GetEtcItemData(11201) != null && useImmuneItem;
        useImmuneItem = useImmune;
        _immuneItemObj.SetActive(useImmune);
    }

    /// <summary>
    /// Only sets SmithDirecting.finished; ending the scene is left to SmithDirecting itself.
    /// </summary>
    public void OnSkip()
    {
        if (smithDirecting == null) return;

        smithDirecting.finished = true;
    }

    /// <summary>
    /// Releases the village controller's smithing scene cache. The next grade-up reloads it through
    /// PlayGradeUpDirectingAsync.
    /// </summary>
    public override void OnWindowNeedToUnload()
    {        
        if (GameManager.instance.villageController != null)
        {
            GameManager.instance.villageController.ClearSmithDirecting();
        }
    }

    /// <summary>
    /// Lays out the window for the current orientation. In landscape the background fills the UI
    /// root and the inventory sits on the right; in portrait the base box sits above the inventory
    /// and the portrait background is shown.
    /// </summary>
    public void OnOrientationChanged()
    {
        if (RotationManager.Instance.isLandscape)
        {
            _backGroundTexture.width = RotationManager.Instance.uirootWidth;
            _backGroundTexture.height = RotationManager.Instance.uirootHeight;
            _titleObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-405f, 327f);
            _equipInventoryBox.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(183f, 0f);
            _skipBtnObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(566f, 325f);
            _baseObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-392f, 0f);
            _baseBackGroundSprite.width = 472;
            _backGroundTexture.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0f, 0f);
            _backGroundTexture.transform.Find("BackGroundPortrait").gameObject.SetActive(false);
        }
        else
        {
            _backGroundTexture.width = 1280;
            _backGroundTexture.height = 720;
            _titleObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-112f, 605f);
            _equipInventoryBox.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0f, -275f);
            _skipBtnObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(278f, 593f);
            _baseObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0f, 235f);
            _baseBackGroundSprite.width = 664;
            _backGroundTexture.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0f, 278f);
            _backGroundTexture.transform.Find("BackGroundPortrait").gameObject.SetActive(true);
            _backGroundTexture.transform.Find("BackGroundPortrait").GetComponent<UITexture>().width = RotationManager.Instance.uirootWidth;
        }
        _equipInventoryBox.OnOrientationChanged();
        // Toggling each container off and on runs OnDisable and OnEnable on its children, so they
        // lay out again for the new positions.
        _equipInventoryBox.gameObject.SetActive(false);
        _equipInventoryBox.gameObject.SetActive(true);
        _bottomBoxObj.gameObject.SetActive(false);
        _bottomBoxObj.gameObject.SetActive(true);
        _baseObj.SetActive(false);
        _baseObj.SetActive(true);
        // The stat box positions are updated after the base box has been re-enabled in its new
        // place.
        UIHelper.instance.UpdateEquipStatPos(_baseStatBoxObj);
    }
}
