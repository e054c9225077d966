/*
 * Runs the equipment rarity-up screen: the player picks a base item, sees the item before and
 * after the upgrade with its material and gold cost, and sends the request. Awake caches child UI
 * by hierarchy path and creates two material slots, and Init then selects the first base item.
 * SetBaseItem refreshes the icons, the inventory box mode, the stat preview (SetResultBox) and the
 * material counts (SetMeterialItemList) from the shared _equipData. OnRarityUp checks materials
 * and gold locally, then sends the request. OnRecvRarityUp applies the response to player data and
 * starts the smith directing; FinishRarityUpDirecting then shows the result window and selects the
 * upgraded item again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

[WindowPrefab(WindowPrefabPath.M4_UI__WindowUI__WindowRarityUp)]
public class WindowRarityUp : BaseMainWindow
{
    /// <summary>
    /// Render target for the smith directing. PlayRarityUpDirecting hands it to the smith's
    /// DirectingTexture and parents the equip card under it. Init hides it and each directing shows
    /// it.
    /// </summary>
    public UITexture		directingTextureUi;
    /// <summary>
    /// Initialised with this window and the result item at each directing. Its OpenCard method is
    /// passed as the callback argument to SmithDirecting.Init.
    /// </summary>
    public RarityUpResult	rarityUpResult;

	/// <summary>
	/// Taken from villageController in Init. If it is still null when a directing starts,
	/// PlayRarityUpDirectinggAsync loads it first.
	/// </summary>
	private GameObject			_smithPrefab;
	/// <summary>
	/// Card instance made under directingTextureUi for each directing. It stays hidden until
	/// OpenCardDirecting and is destroyed in FinishRarityUpDirecting.
	/// </summary>
	private GameObject			_equipCardGo;
    /// <summary>
    /// The selected base item. Null means nothing is selected: SetBaseItem disables the button, and
    /// SetResultBox, SetMeterialItemList and OnRarityUp all return early.
    /// </summary>
    private EquipData			_equipData;
    private GameObject			_baseMsgBoxObj;
    private GameObject			_baseStatBoxObj;
    private UIEquipIcon			_beforeEquipIcon;
    private UIEquipIcon			_afterEquipIcon;
    private int					_extraCardCount;

    /// <summary>
    /// Paired by index with _meterialList: index 0 is the Dranium slot and index 1 the Mether slot.
    /// </summary>
    private UILabel[] _meterialCountLabel;
    private UILabel _rarityGoldCostLabel;

    private bool					_isActiveInventoryWindow;

    private EquipInventoryBox		_equipInventoryBox;
    private UIButton				_rarityUpBtn;
    private UILabel					_rarityUpLabel;
    private GameObject				_titleObj;
    private GameObject				_baseObj;
    private UISprite				_baseBackGroundSprite;
    private GameObject				_skipBtnObj;
    private GameObject				_bottomBoxObj;
    private UITexture				_backGroundTexture;
    private UILabel					_invenCountLabel;
    private UIButton				_buyInventoryBtn;
    private ItemTableList			_itemTableList;
    /// <summary>
    /// Holds the reference _equipData had when a successful response arrived.
    /// FinishRarityUpDirecting passes it as the "before" item to the result window.
    /// </summary>
    private EquipData				_prevEquipData;
	/// <summary>
	/// Component on the smith object made for the current directing. OnSkip sets its finished flag,
	/// and FinishRarityUpDirecting destroys its game object.
	/// </summary>
	public SmithDirecting			smithDirecting { get; private set; }
	private StringBuilder			cachedString					= new StringBuilder();

	private List<UIEtcItemIcon>		_meterialList					= new List<UIEtcItemIcon>();


	public override E_MAIN_WINDOW_ID GetMainWindowID()
    {
        return E_MAIN_WINDOW_ID.MW_ITEM_RARITY_UP;
    }

    public override E_MAIN_WINDOW_GROUP GetMainWindowGroup()
    {
        return E_MAIN_WINDOW_GROUP.WG_ITEM;
    }
    
    #region METHOD : UNITY EVENT

    /// <summary>
    /// Each lookup is guarded by a null check, so references assigned beforehand are kept. A path
    /// missing from the hierarchy makes Find return null, and the member access after it throws.
    /// </summary>
    private void Awake()
    {
        if (_titleObj == null)
        {
            _titleObj = transform.Find("TitleBox").gameObject;
        }

        if (_baseObj == null)
        {
            _baseObj = transform.Find("BaseBox").gameObject;
        }

        if (_backGroundTexture == null)
        {
            _backGroundTexture = transform.Find("BackGround").GetComponent<UITexture>();
        }

        if (_baseBackGroundSprite == null)
        {
            _baseBackGroundSprite = transform.Find("BaseBox/BackGround").GetComponent<UISprite>();
        }

        if (_bottomBoxObj == null)
        {
            _bottomBoxObj = transform.Find("BottomBox").gameObject;
        }

        if (_baseMsgBoxObj == null)
        {
            _baseMsgBoxObj = transform.Find("BaseBox/MsgBox").gameObject;
        }

        if (_baseStatBoxObj == null)
        {
            _baseStatBoxObj = transform.Find("BaseBox/StatBox").gameObject;
        }

        if (_skipBtnObj == null)
        {
            _skipBtnObj = transform.Find("Directing/Texture/BtnSkip").gameObject;
        }

        if (_beforeEquipIcon == null)
        {
            _beforeEquipIcon = transform.Find("BaseBox/BaseSlot/BeforeSlot/EquipIcon").GetComponent<UIEquipIcon>();
            // Both the before and after icons route clicks to OnBaseItemClick, so clicking either
            // one clears the selection.
            _beforeEquipIcon.AddClickEvent(new EventDelegate(this, "OnBaseItemClick"));
        }

        if (_afterEquipIcon == null)
        {
            _afterEquipIcon = transform.Find("BaseBox/BaseSlot/AfterSlot/EquipIcon").GetComponent<UIEquipIcon>();
            _afterEquipIcon.AddClickEvent(new EventDelegate(this, "OnBaseItemClick"));
        }

        // Builds Slot1 and Slot2 hidden. SetMeterialItemList fills index 0 with the Dranium item
        // and index 1 with the Mether item, and shows them only when the item can still be
        // upgraded.
        if (_meterialList.Count == 0)
        {
            for (int i = 0; i < 2; i++)
            {
                GameObject obj = StaticFunction.AddEtcIcon(transform.Find(string.Format("BaseBox/MaterialBox/MeterialSlotBox/Slot{0}", (i + 1))).gameObject, null, IconDisplayType.RARITY);
                obj.SetActive(false);

                UIEtcItemIcon icon = obj.GetComponent<UIEtcItemIcon>();
                icon.AddHoldEvent(null);
                _meterialList.Add(icon);
            }
        }

        if (_meterialCountLabel == null)
        {
            _meterialCountLabel = new UILabel[2];

            for (int i = 0; i < _meterialCountLabel.Length; i++)
            {
                _meterialCountLabel[i] = transform.Find(string.Format("BaseBox/MaterialBox/MeterialSlotBox/Slot{0}/CountBox/Count", (i + 1))).GetComponent<UILabel>();
            }
        }

        if (_rarityGoldCostLabel == null)
        {
            _rarityGoldCostLabel = transform.Find("BaseBox/GoldCostBox/LabelNeedGold").GetComponent<UILabel>();
        }

        if (_equipInventoryBox == null)
        {
            _equipInventoryBox = transform.Find("InventoryBox").GetComponent<EquipInventoryBox>();
        }

        if (_rarityUpBtn == null)
        {
            _rarityUpBtn = transform.Find("BottomBox/ButtonRarityUp").GetComponent<UIButton>();
        }

        if (_rarityUpLabel == null)
        {
            _rarityUpLabel = transform.Find("BottomBox/ButtonRarityUp/LabelRarityUp").GetComponent<UILabel>();
        }
        
        if (_invenCountLabel == null)
        {
            _invenCountLabel = transform.Find("BottomBox/InvenCountBox/Count").GetComponent<UILabel>();
        }

        if (_buyInventoryBtn == null)
        {
            _buyInventoryBtn = transform.Find("BottomBox/ButtonBuyInven").GetComponent<UIButton>();
            // Clearing first leaves OnBuyInventory as the only click handler, whatever the prefab
            // had assigned.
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
        // RefreshInventoryCount is passed as the popup's callback so the count label and buy
        // button can update after a purchase.
        UIHelper.instance.ShowPopupBuyInventory(INVENTORY_TYPE.EQUIP, RefreshInventoryCount);
    }

    void RefreshInventoryCount()
    {
        // Shows used over maximum equip slots; for example, 45 items with a maximum of 50 reads
        // "45/50".
        _invenCountLabel.text = string.Format( "{0}/{1}", GameManager.instance.playerData.inventoryEquipItemList.Count, GameManager.instance.playerData.GetMaxEquipInventoryCnt() );

        // Looks up the next shop entry from how many inventory purchases were made so far. A
        // result of -1 hides the buy button, since there is no further step to buy.
        int nextID = _itemTableList.GetInventoryNextShopID( INVENTORY_TYPE.EQUIP, GameManager.instance.playerData.buyInventoryData.GetData(INVENTORY_TYPE.EQUIP).buycnt );
        _buyInventoryBtn.gameObject.SetActive( nextID != -1 );
    }
    
    public override void Close()
    {
    }

	/// <summary>
	/// Subscribes and applies the layout for the current orientation at once. OnDisable removes the
	/// same handler, so repeated enable and disable cycles never stack subscriptions.
	/// </summary>
	private void OnEnable()
	{
		RotationManager.Instance.OnOrientationChanged += OnOrientationChanged;
		OnOrientationChanged();
    }

	private void OnDisable()
    {
		// Clears the new-item markers and the inventory box's base item whenever the window is
		// hidden.
		NavigatorManager.Instance.DeleteNewEquipItem();
		NavigatorManager.Instance.DeleteNewAvatarItem();
		RotationManager.Instance.OnOrientationChanged -= OnOrientationChanged;
		_equipInventoryBox.ClearBaseEquipData();
    }

    #endregion

    #region METHOD : PUBLIC

    /// <summary>
    /// Passing isInit true resets the inventory filters to ALL. _smithPrefab may still be null
    /// after this; the directing coroutine loads it on demand.
    /// </summary>
    public void Init(EquipData data)
    {
        SetBaseItem(data, true);

        _smithPrefab = GameManager.instance.villageController.GetSmithDirecting();

        directingTextureUi.gameObject.SetActive(false);

        RefreshInventoryCount();
    }

    /// <summary>
    /// The gold label is reset to "0" first, and SetResultBox overwrites it only when data is not
    /// null. The inventory box switches to RARITYUP mode with no item, or to SELECT_RARITYUP mode
    /// with the chosen item.
    /// </summary>
    public void SetBaseItem(EquipData data, bool isInit = false)
    {
        _equipData = data;

        _rarityGoldCostLabel.text = "0";

        if (data == null)
        {
            _rarityUpBtn.isEnabled = false;
            _rarityUpLabel.color = Color.gray;

            _beforeEquipIcon.gameObject.SetActive(false);
            _afterEquipIcon.gameObject.SetActive(false);

            _baseMsgBoxObj.gameObject.SetActive(true);
            _baseStatBoxObj.gameObject.SetActive(false);

            _equipInventoryBox.Init(ItemMenuType.RARITYUP, null);
        }
        else
        {
            _rarityUpBtn.isEnabled = true;
            _rarityUpLabel.color = Color.white;

            _beforeEquipIcon.UpdateEquipData(data, IconDisplayType.RARITY);
            _afterEquipIcon.UpdateEquipData(data, IconDisplayType.RARITY);
            // At max rarity the after icon keeps the same rarity as the before icon. Otherwise,
            // for example, rarity 3 of 5 previews as 4 of 5.
            if (data.IsMaxRarity() == false)
            {
                _afterEquipIcon.SetRarityData( data.rarity + 1, data.GetMaxRarity() );
            }	

            _beforeEquipIcon.gameObject.SetActive(true);
            _afterEquipIcon.gameObject.SetActive(true);

            _baseMsgBoxObj.gameObject.SetActive(false);
            _baseStatBoxObj.gameObject.SetActive(true);

            _equipInventoryBox.Init(ItemMenuType.SELECT_RARITYUP, data);
        }

		// A first open starts with every filter at ALL. Later calls reuse the filters the
		// inventory box already holds, so choosing another item keeps the player's filter.
		if (isInit) {
            _equipInventoryBox.SetEquipInventoryItem(WindowSort.FilterCharacterClassType_ALL, FilterCharacterEquipParts.ALL, FilterElementalType.ALL, IconDisplayType.RARITY);
        } else {
			_equipInventoryBox.SetEquipInventoryItem(_equipInventoryBox.setEquipInventoryProperty.filter_ClassType, _equipInventoryBox.setEquipInventoryProperty.filter_EquipPartsType, _equipInventoryBox.setEquipInventoryProperty.filter_ElementalType, IconDisplayType.RARITY);
        }

		// Both helpers handle a null _equipData themselves: SetResultBox returns early, and
		// SetMeterialItemList hides the slots.
		SetResultBox();
        SetMeterialItemList();
    }

    public void OnBaseItemClick(GameObject obj)
    {
        UIEquipIcon icon = obj.GetComponent<UIEquipIcon>();
        // Clicks on an icon with no equipment are ignored; any other click deselects the base
        // item.
        if( icon == null || icon.GetEquipData() == null )
        {
            return;
        }

        SetBaseItem( null );
    }

    public void OnShowOptionMsgBox(GameObject obj)
    {
        if (obj == null)
        {
            return;
        }

        obj.SetActive(true);
    }

    public void OnShowSortWindow()
    {
        WindowSort sortWindow = WindowManager.instance.GetWindow<WindowSort>();
        // Binds the sort window to this inventory box before showing it, so sort choices apply to
        // this list.
        sortWindow.SetCheckBoxGroupIndex( _equipInventoryBox );
        sortWindow.SetWindowActive(true);
    }

    void SetResultBox()
    {
		if (_equipData == null)
			return;

		// Builds a preview of the upgraded item: same equipment and grade, rarity plus one (kept
		// as is at max rarity), level reset to 1.
		EquipData resultEquip			= new EquipData(_equipData.equipmentId);
		resultEquip.grade				= _equipData.grade;
		resultEquip.level				= 1;
		resultEquip.rarity				= _equipData.IsMaxRarity() ? _equipData.rarity : _equipData.rarity + 1;
		resultEquip._equipOptions		= new List<JsonEquipOptions>();


		// Each option is copied into a new object, so the preview never shares option instances
		// with the real item. Null entries are kept as null, so option slots line up by index
		// between the two items.
		for (int i = 0; i < _equipData._equipOptions.Count; i++)
		{
			if (_equipData._equipOptions[i] != null)
			{
				JsonEquipOptions nextOption	= new JsonEquipOptions();
				nextOption.OptionId			= _equipData._equipOptions[i].OptionId;
				nextOption.OptionValue		= _equipData._equipOptions[i].OptionValue;
				nextOption.Burning			= _equipData._equipOptions[i].Burning;
				nextOption.BurningValue		= _equipData._equipOptions[i].BurningValue;
				resultEquip._equipOptions.Add(nextOption);
			}
			else
			{
				resultEquip._equipOptions.Add(null);
			}

		}

		// The legendary option is assigned by reference, not copied like the regular options.
		resultEquip._legendaryOption		= _equipData._legendaryOption;
		// The stat box compares the current item with the preview.
		UIHelper.instance.UpdateEquipStatInfo(_baseStatBoxObj, _equipData, resultEquip);
		// The cost is keyed by the current rarity, the same key OnRarityUp checks. N0 adds group
		// separators, so 12000 shows as "12,000" under an en-US culture.
		_rarityGoldCostLabel.text			= string.Format("{0:N0}", TableManager.instance.GetTable<GoldCostTable>().GetRarityUpGoldCost(_equipData.rarity));
    }

    public void SetMeterialItemList()
    {
        // Labels are reset before any early return, so a deselected item leaves " 0 / 0 " in both
        // slots.
        for (int i = 0; i < _meterialCountLabel.Length; i++)
        {
            _meterialCountLabel[i].text = " 0 / 0 ";
        }

        if (_equipData == null)
        {
            for (int i = 0; i < _meterialList.Count; ++i)
            {
                _meterialList[i].gameObject.SetActive(false);
            }

            return;
        }

        for (int i = 0; i < _meterialList.Count; ++i)
        {            
            // Slots are hidden at max rarity, or when _rarity equals the base table's equipRank.
            if (_equipData.IsMaxRarity() == true || _equipData._rarity == _equipData.equipBaseTable.equipRank)
            {
                _meterialList[i].gameObject.SetActive(false);
            }
            else
            {
                // Requirements are looked up by the target rarity (rarity + 1) and the equipment
                // rank, matching the lookups OnRarityUp repeats before sending.
                var ingredientInfo  = TableManager.instance.GetTable<ItemTableList>().GetRarityIngredientCount( _equipData.rarity + 1, _equipData.equipBaseTable.equipRank );
				EtcItemTable etcItemTable;
				int needCount		= 0;
				
				if (i == 0)
				{
					etcItemTable	= TableManager.instance.GetTable<ItemTableList>().GetEtcItem(EtcItemUseType.Dranium, _equipData.rarity + 1);
					needCount		= ingredientInfo.draniumCount;
				}
                else
                {
                    etcItemTable	= TableManager.instance.GetTable<ItemTableList>().GetMetherItem(_equipData.equipBaseTable.elementalType, _equipData.rarity + 1);
					needCount		= ingredientInfo.metherCount;
				}

				// With no item row for this slot, the slot is hidden and its label keeps " 0 / 0
				// ".
				if (etcItemTable == null)
				{
					_meterialList[i].gameObject.SetActive(false);
					continue;
				}

				var etcItemData     = GameManager.instance.playerData.GetEtcItemData(etcItemTable.itemId);

                int haveCount = etcItemData != null ? etcItemData.itemCount : 0;
                // The icon's own count label is hidden because the owned and needed counts are
                // shown in the separate slot label.
                _meterialList[i].UpdateItemData( etcItemTable.itemId, 0 );
                _meterialList[i].GetItemCountLabel().gameObject.SetActive(false);
                _meterialList[i].gameObject.SetActive(true);
                // The NGUI color tag turns red when the player has too few and blue otherwise, and
                // [-] ends it. For example, owning 3 of 5 needed gives "( [ff4242]3[-] / 5 )",
                // with 3 formatted by ItemCountString.
                string countColor = haveCount < needCount ? "[ff4242]" : "[4690ff]";
                _meterialCountLabel[i].text = string.Format("( {0}{1}[-] / {2} )", countColor, StaticFunction.ItemCountString(haveCount), needCount);
            }
        }
    }

    /// <summary>
    /// The loading indicator is cleared in both branches. On error the player data is left
    /// untouched and only a popup is shown.
    /// </summary>
    public void OnRecvRarityUp(object req, ApiClient client)
    {
        MetaNetworkManager.Log(client.debugLogString);

        RarityUP requestData = (RarityUP)req;

        if (requestData.IsError() == false)
        {
            // Keeps the reference from before UpdateEquipData so the result window can show a
            // "before" item.
            _prevEquipData = _equipData;
            GameManager.instance.playerData.UpdateEquipData( requestData.response.EquipmentData );
            // Applies each changed material stack the server returns, then sets the returned gold
            // total.
            for( int i = 0; i < requestData.response.UpdateItemList.Count; i++ )
            {
                GameManager.instance.playerData.AddEtcItemData( requestData.response.UpdateItemList[i] );
            }
            GameManager.instance.playerData.UpdateGold( requestData.response.Gold );
            GameManager.instance.playerData.needToUpdate = true;
            // Fetches the item by guid from player data, so the directing and result use the
            // stored copy after the update.
            var targetEquipData = GameManager.instance.playerData.GetEquipData(_equipData.guid);

            StartCoroutine(PlayRarityUpDirectinggAsync(targetEquipData));

			// Each successful upgrade adds 1 to the equipment-evolution daily mission. The HUD
			// badge refreshes only when a VillageHud exists.
			GameManager.instance.playerData.UpdatePlayerDailyMissionDataOfType(DailyMissionType.Equipment_Evolution, 1);
			if (VillageHud.instance != null)
			{
				VillageHud.instance.RefreshNewItemCountOnButton_DailyMission();
			}
		}
        else
        {
            PopupManager.instance.ShowOnebuttonPopupLocalized( string.Empty, "GameUI_Popup_Error_Cannot_RarityUp", "GameUI_Common_Ok");
        }

        Overlay.instance.DeactivateLoadingIndicatorReq( req );
    }

    /// <summary>
    /// Checks run in order: selection, max rarity, Dranium, Mether, then gold. The first failure
    /// shows a toast and returns without sending. A material with no table row skips its check.
    /// </summary>
    public void OnRarityUp()
    {
        if( _equipData == null )
        {
            return;
        }

        if( _equipData.IsMaxRarity() == true )
        {
            Overlay.instance.ActivateToastMessage(TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_Popup_Toast_RarityUp_Max"));
            return;
        }

        List<int> meterialItemList = new List<int>();

        // Uses the same target-rarity and rank lookup as SetMeterialItemList, so the shown and
        // checked counts agree.
        var ingredientInfo = TableManager.instance.GetTable<ItemTableList>().GetRarityIngredientCount( _equipData.rarity + 1, _equipData.equipBaseTable.equipRank );
        int count		= 0;
        int haveCount	= 0;

        EtcItemTable etcItemTable;
		etcItemTable = TableManager.instance.GetTable<ItemTableList>().GetEtcItem(EtcItemUseType.Dranium, _equipData.rarity + 1);
		if (etcItemTable != null)
        {
			count	= ingredientInfo.draniumCount;
			var itemData = GameManager.instance.playerData.GetEtcItemData(etcItemTable.itemId);
			haveCount = itemData != null ? itemData.itemCount : 0;

			if (haveCount < count)
			{
				Overlay.instance.ActivateToastMessage(TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_Popup_Toast_NotEnoughMaterial"));
				return;
			}
		}

		etcItemTable = TableManager.instance.GetTable<ItemTableList>().GetMetherItem(_equipData.equipBaseTable.elementalType, _equipData.rarity + 1);
		if (etcItemTable != null)
		{
			count	= ingredientInfo.metherCount;
			var itemData = GameManager.instance.playerData.GetEtcItemData(etcItemTable.itemId);
			haveCount = itemData != null ? itemData.itemCount : 0;

			if (haveCount < count)
			{
				Overlay.instance.ActivateToastMessage(TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_Popup_Toast_NotEnoughMaterial"));
				return;
			}
		}

        // Gold is checked against the cost keyed by the current rarity, the same value
        // SetResultBox displays.
        if( StaticFunction.CheckGold( TableManager.instance.GetTable<GoldCostTable>().GetRarityUpGoldCost( _equipData.rarity ) ) == false )
        {
            Overlay.instance.ActivateToastMessage(TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_Popup_Toast_NotEnoughGold"));
            return;
        }

        // The item is identified by guid, and OnRecvRarityUp handles the reply.
        MetaNetworkManager.SendRarityUp(new ApiClient.OnRecvHandler(OnRecvRarityUp), _equipData.guid, meterialItemList);
    }

    #endregion
        
    #region METHOD : OVERRIDE 

    public override void ResetUtilWindowOpenState()
    {
        _isActiveInventoryWindow = false;
    }

    /// <summary>
    /// Hides WindowInventory first, then WindowEtcInventory. With hideOnlyFirst it returns true
    /// right after the first window it hides. It returns true if anything was hidden.
    /// </summary>
    public override bool HideUtilWindows(bool saveState, bool hideOnlyFirst)
    {
        bool hasHide = false;

        if (IsActiveWindow<WindowInventory>())
        {
            HideActiveWindow<WindowInventory>();
            hasHide = true;

            if (saveState)
            {
                _isActiveInventoryWindow = false;
            }

            if ( hideOnlyFirst )
            {
                return true;
            }
        }

        if (IsActiveWindow<WindowEtcInventory>())
        {
            HideActiveWindow<WindowEtcInventory>();
            hasHide = true;

            if (hideOnlyFirst)
            {
                return true;
            }
        }

        return hasHide;
    }

    public override void OnEnterWindow(E_MAIN_WINDOW_ID prevWindowID)
    {
        ResetUtilWindowOpenState();
        // Clearing the flag on enter and exit keeps a directing flag left set from blocking the
        // back button later.
        UIHelper.instance.isPlayingDirecting = false;
    }

    public override void OnExitWindow()
    {
        HideUtilWindowsForExit();
        UIHelper.instance.isPlayingDirecting = false;
    }

    public override void OnPauseWindow()
    {
        HideUtilWindowsForPause();
    }

    public override void OnResumeWindow(E_MAIN_WINDOW_ID prevWindowID)
    {
        if( _isActiveInventoryWindow == true )
        {
        }
    }

    /// <summary>
    /// Back is ignored during the directing. Otherwise one open utility window is closed and this
    /// window stays. Only when none is open does this window pop.
    /// </summary>
    public override void OnClickBackButton()
    {
        if( UIHelper.instance.isPlayingDirecting == true )
        {
            return;
        }

        if( HideUtilWindows(true, true) )
        {
            SetWindowActive( true );
            return;
        }

        TryToPopWindow();
    }

	#endregion

	#region METHOD : PRIVATE

	/// <summary>
	/// When the prefab was not loaded at Init, the coroutine yields on the village controller's
	/// load and fetches it again before playing.
	/// </summary>
	private IEnumerator PlayRarityUpDirectinggAsync(EquipData resultEquipData)
	{
		if (_smithPrefab == null)
		{
			yield return GameManager.instance.villageController.LoadSmithDirecting();
			_smithPrefab = GameManager.instance.villageController.GetSmithDirecting();
		}
		PlayRarityUpDirecting(resultEquipData);		
	}

	/// <summary>
	/// Setting isPlayingDirecting blocks the back button until FinishRarityUpDirecting clears it.
	/// The background music is paused for the same span.
	/// </summary>
	void PlayRarityUpDirecting( EquipData resultEquipData )
    {
        UIHelper.instance.isPlayingDirecting = true;
		SoundManager.instance.PauseBgm(true);

        GameObject backDropPrefab = jRes.LoadData<GameObject>("UI/M4_UI/ItemUI/EquipCard", "None");

        if (backDropPrefab != null)
        {
            // The card is parented under the directing texture and filled with the upgraded item.
            // It stays hidden until OpenCardDirecting shows it.
            _equipCardGo = NGUITools.AddChild(directingTextureUi.gameObject, backDropPrefab);
            if( _equipCardGo != null )
            {
                UIEquipCard equipCard = _equipCardGo.GetComponent<UIEquipCard>();
                if (equipCard != null)
                {
                    equipCard.UpdateEquipData(resultEquipData);
                }

                equipCard.ActivateItemUiRenderer( false );

                _equipCardGo.SetActive(false);
            }            
        }

		// Color takes 0 to 1 channels, so the 0 to 255 values are divided by 255.
		// FinishRarityUpDirecting sets its own ambient values afterwards.
		RenderSettings.ambientLight = new Color(58.0f / 255.0f, 36.0f / 255.0f, 42.0f / 255.0f);//58, 36, 42
		RenderSettings.ambientIntensity = 1.0f;

		rarityUpResult.Init( this, resultEquipData );

        // The smith is placed at y = -100; its DirectingTexture draws into directingTextureUi.
        GameObject smith = (GameObject)GameObject.Instantiate( _smithPrefab, new Vector3( 0.0f, -100.0f, 0.0f ), Quaternion.identity );
        if( smith != null )
        {
            DirectingTexture directingTexture = smith.GetComponent<DirectingTexture>();
            if( directingTexture != null )
            {
                directingTexture.SetTextureTo( directingTextureUi );
            }

            smithDirecting = smith.GetComponent<SmithDirecting>();
            if (smithDirecting != null)
            {
                // Passes rarityUpResult.OpenCard as the callback argument along with the result
                // item.
                smithDirecting.Init(resultEquipData, _extraCardCount, 0, SmithDirecting.Result.NONE, null, rarityUpResult.OpenCard);
            }
        }

        // The inventory list entry is updated to the upgraded item before the directing texture is
        // shown.
        _equipInventoryBox.UpdateListItem( resultEquipData );

        directingTextureUi.gameObject.SetActive(true);
    }

    /// <summary>
    /// Assumes a directing has created _equipCardGo and not yet destroyed it.
    /// </summary>
    public void OpenCardDirecting()
    {
        _equipCardGo.SetActive(true);
    }

    /// <summary>
    /// Tears down the card and smith, restores ambient light and music, and clears the directing
    /// flag. It opens WindowEquipInfo with the before and after items, then selects the upgraded
    /// item again.
    /// </summary>
    public void FinishRarityUpDirecting( EquipData equipData )
    {
        if( _equipCardGo != null )
        {
            GameObject.Destroy( _equipCardGo );
        }

		if( smithDirecting != null )
		{
			GameObject.Destroy(smithDirecting.gameObject);
		}

		RenderSettings.ambientLight = new Color(135.0f / 255.0f, 106.0f / 255.0f, 106.0f / 255.0f);
		RenderSettings.ambientIntensity = 0.7f;

		WindowEquipInfo window	= WindowManager.instance.GetWindow<WindowEquipInfo>();
		window.ShowResultInfo( _prevEquipData, equipData );
		// ResetBaseItem is assigned as the info window's onCloseAction, which clears the
		// selection.
		window.onCloseAction	= ResetBaseItem;
		window.SetWindowActive(true);

		string prefabPath		= "FX/FX_Prefab/UI/FX_rarity_success";
		GameObject EffectPrefab = jRes.LoadData_FX<GameObject>(prefabPath);
		GameObject effectObj	= GameObject.Instantiate<GameObject>(EffectPrefab);
		
		// The success effect is parented to this window's parent with its transform reset. Its
		// render queue follows the info window's background texture with 50 added depth.
		effectObj.transform.parent				= this.transform.parent;
		effectObj.transform.localPosition		= Vector3.zero;
		effectObj.transform.localScale			= Vector3.one;
		effectObj.transform.localRotation		= Quaternion.identity;
		UI_EffectRenderQueue effectRenderQueue	= effectObj.AddComponent<UI_EffectRenderQueue>();
		effectRenderQueue.targetWidget			= window.transform.Find("BackGround").GetComponentInChildren<UITexture>();
		effectRenderQueue.addDepth				= 50;

		SoundManager.instance.PauseBgm(false);
        UIHelper.instance.isPlayingDirecting = false;

        SetBaseItem(equipData);
    }

    private void ResetBaseItem()
    {
        SetBaseItem(null);
    }

    public void OnSkip()
    {
		// Unity's overloaded equality treats a destroyed component as null, so skips after
		// FinishRarityUpDirecting are ignored.
		if (smithDirecting == null)
		{
			return;
		}

		smithDirecting.finished = true;
    }

    public override void OnWindowNeedToUnload()
    {
        // Releases the smith directing held by the village controller. The check skips this when
        // no controller exists.
        if (GameManager.instance.villageController != null)
        {
            GameManager.instance.villageController.ClearSmithDirecting();
        }
    }

    public void OnOrientationChanged()
    {
        // Landscape sizes the background to the UI root and shows no portrait background. Portrait
        // uses a fixed 1280x720 background, shows the portrait background and stretches it to the
        // UI root width.
        if (RotationManager.Instance.isLandscape)
        {
			_backGroundTexture.width = RotationManager.Instance.uirootWidth;
            _backGroundTexture.height = RotationManager.Instance.uirootHeight;

            _titleObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio( -405, 327);
            _equipInventoryBox.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio( 183, 0);
            _skipBtnObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio( 566, 325);
            _baseObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio( -392, 0);
            _baseBackGroundSprite.width = 472;

            // Background
            _backGroundTexture.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0f, 0);
            _backGroundTexture.transform.Find("BackGroundPortrait").gameObject.SetActive(false);
        }
        else
        {
            _backGroundTexture.width = 1280;
            _backGroundTexture.height = 720;

            _titleObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio( -112, 605);
            _equipInventoryBox.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio( 0, -275);
            _skipBtnObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio( 278, 593);
            _baseObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio( 0, 235);
            _baseBackGroundSprite.width = 664;

            // Background
            _backGroundTexture.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0f, 278);
            _backGroundTexture.transform.Find("BackGroundPortrait").gameObject.SetActive(true);
            _backGroundTexture.transform.Find("BackGroundPortrait").GetComponent<UITexture>().width = RotationManager.Instance.uirootWidth;
        }

        _equipInventoryBox.OnOrientationChanged();

        // Deactivating and reactivating each container runs its children's OnDisable and OnEnable
        // again after the layout change.
        _equipInventoryBox.gameObject.SetActive(false);
        _equipInventoryBox.gameObject.SetActive(true);

        _baseObj.SetActive(false);
        _baseObj.SetActive(true);

        _bottomBoxObj.gameObject.SetActive(false);
        _bottomBoxObj.gameObject.SetActive(true);

		// The stat box is repositioned last, after the base box has moved for the new orientation.
		UIHelper.instance.UpdateEquipStatPos( _baseStatBoxObj );
	}

    #endregion   
}
