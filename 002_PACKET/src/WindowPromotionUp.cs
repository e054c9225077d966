/*
 * Runs the equipment promotion screen: the player picks a base item from the inventory box, and
 * the window shows a before/after preview, a stat comparison, the gold cost and up to four
 * material slots with owned/needed counts. The promotion button is enabled only when every
 * requirement is met. OnPromotionUp checks the same requirements again and sends the request.
 * OnRecvPromotionUp swaps the old item for the returned one in player data, then starts the smith
 * directing coroutine. FinishPromotionUpDirecting tears the scene down, opens the result window
 * and clears the base slot, while UIHelper.instance.isPlayingDirecting blocks the back button the
 * whole time.
 */
using System.Collections;
using System.Text;
using System.Collections.Generic;
using UnityEngine;

[WindowPrefab(WindowPrefabPath.M4_UI__WindowUI__WindowPromotionUp)]
public class WindowPromotionUp : BaseMainWindow
{
	/// <summary>
	/// Render target for the smith directing. Init hides it, PlayPromotionUpDirecting shows it, and
	/// the equip card is parented under it.
	/// </summary>
	public UITexture directingTextureUi;
	/// <summary>
	/// Initialised with this window and the result item just before the directing starts; its
	/// OpenCard method is handed to SmithDirecting as the card callback.
	/// </summary>
	public PromotionUpResult promotionUpResult;

	/// <summary>
	/// Fetched from the village controller in Init; when that returns null,
	/// PlayPromotionUpDirectingAsync loads it first.
	/// </summary>
	private	GameObject _smithPrefab;
	/// <summary>
	/// Card instance created for each directing, kept hidden until OpenCardDirecting and destroyed
	/// in FinishPromotionUpDirecting.
	/// </summary>
	private	GameObject _equipCardGo;

	/// <summary>
	/// Component on the instantiated smith clone; OnSkip sets its finished flag and
	/// FinishPromotionUpDirecting destroys its GameObject.
	/// </summary>
	public SmithDirecting smithDirecting { get; private set; }

	/// <summary>
	/// Currently selected base item, where null means an empty slot; after a successful promotion
	/// it holds the newly returned item.
	/// </summary>
	private EquipData _equipData;

	private	GameObject	_baseMsgBoxObj;
	private	GameObject	_baseStatBoxObj;

	private StringBuilder cachedString = new StringBuilder();

	private UIEquipIcon _beforeEquipIcon;
	private UIEquipIcon _afterEquipIcon;

	private int _extraCardCount = 0;

	/// <summary>
	/// Four icons built once in Awake; index i corresponds to materialID_{i+1} and to
	/// _materialCountLabel[i].
	/// </summary>
	private	List<UIEtcItemIcon>	_materialList = new List<UIEtcItemIcon>();
	private	UILabel[]			_materialCountLabel;
	private UILabel				_promotionGoldCostLabel;

	private bool	_isActiveInventoryWindow = false;

	private EquipInventoryBox _equipInventoryBox;

	private UIButton _promotionUpBtn;
	private UILabel _promotionUpLabel;

	GameObject _titleObj;
	GameObject _baseObj;
	UISprite _baseBackGroundSprite;
	GameObject _skipBtnObj;

	GameObject _bottomBoxObj;

	UITexture _backGroundTexture;

	private UILabel _invenCountLabel;

	/// <summary>
	/// Every reference is resolved by a hierarchy path, so renaming or moving a child in the prefab
	/// makes these lookups throw a NullReferenceException.
	/// </summary>
	void Awake()
	{
		if (_titleObj == null) { _titleObj = transform.Find("TitleBox").gameObject; }
		if (_baseObj == null) { _baseObj = transform.Find("BaseBox").gameObject; }
		if (_backGroundTexture == null) { _backGroundTexture = transform.Find("BackGround").GetComponent<UITexture>(); }
		if (_baseBackGroundSprite == null) { _baseBackGroundSprite = transform.Find("BaseBox/BackGround").GetComponent<UISprite>(); }
		if (_bottomBoxObj == null) { _bottomBoxObj = transform.Find("BottomBox").gameObject; }

		if (_baseMsgBoxObj == null) { _baseMsgBoxObj = transform.Find("BaseBox/MsgBox").gameObject; }
		if (_baseStatBoxObj == null) { _baseStatBoxObj = transform.Find("BaseBox/StatBox").gameObject; }
		if (_skipBtnObj == null) { _skipBtnObj = transform.Find("Directing/Texture/BtnSkip").gameObject; }
		if (_beforeEquipIcon == null)
		{
			_beforeEquipIcon = transform.Find("BaseBox/BaseSlot/BeforeSlot/EquipIcon").GetComponent<UIEquipIcon>();
			// Both slot icons route to OnBaseItemClick, so tapping either one clears the current
			// selection.
			_beforeEquipIcon.AddClickEvent(new EventDelegate(this, "OnBaseItemClick"));
		}

		if (_afterEquipIcon == null)
		{
			_afterEquipIcon = transform.Find("BaseBox/BaseSlot/AfterSlot/EquipIcon").GetComponent<UIEquipIcon>();
			_afterEquipIcon.AddClickEvent(new EventDelegate(this, "OnBaseItemClick"));
		}

		if (_materialList.Count == 0)
		{
			for (int i=0; i<4; ++i)
			{
				// Slots are named Slot1 to Slot4, hence i+1.
				GameObject obj = StaticFunction.AddEtcIcon(transform.Find(string.Format("BaseBox/MaterialBox/MeterialSlotBox/Slot{0}", i+1)).gameObject, null, IconDisplayType.RARITY);
				// Icons start hidden; SetMaterialItemList shows only the slots that have a valid
				// material entry.
				obj.SetActive(false);
				UIEtcItemIcon assetIcon = obj.GetComponent<UIEtcItemIcon>();
				assetIcon.AddClickEvent(new EventDelegate(this, "OnMaterialInfo"));
				_materialList.Add(assetIcon);
			}
		}

		if (_materialCountLabel == null)
		{
			_materialCountLabel = new UILabel[4];
			for (int i=0; i<_materialCountLabel.Length; ++i)
			{
				_materialCountLabel[i] = transform.Find(string.Format("BaseBox/MaterialBox/MeterialSlotBox/Slot{0}/CountBox/Count", i+1)).GetComponent<UILabel>();
			}
		}

		if (_promotionGoldCostLabel == null)
		{
			_promotionGoldCostLabel = transform.Find("BaseBox/GoldCostBox/LabelNeedGold").GetComponent<UILabel>();
		}

		if (_equipInventoryBox == null)
		{
			_equipInventoryBox = transform.Find("InventoryBox").GetComponent<EquipInventoryBox>();
		}

		if (_promotionUpBtn == null)
		{
			_promotionUpBtn = transform.Find("BottomBox/ButtonPromotionUp").GetComponent<UIButton>();
		}

		if (_promotionUpLabel == null)
		{
			_promotionUpLabel = transform.Find("BottomBox/ButtonPromotionUp/LabelPromotionUp").GetComponent<UILabel>();
		}

		if( _invenCountLabel == null )
		{
			_invenCountLabel = transform.Find("BottomBox/InvenCountBox/Count").GetComponent<UILabel>();
		}	

		if( _buyInventoryBtn == null )
		{
			_buyInventoryBtn = transform.Find("BottomBox/ButtonBuyInven").GetComponent<UIButton>();
			// Clearing first leaves exactly one OnBuyInventory handler on the button.
			_buyInventoryBtn.onClick.Clear();
			_buyInventoryBtn.onClick.Add( new EventDelegate(this, "OnBuyInventory") );
		}	

		if( _itemTableList == null )
		{
			_itemTableList = TableManager.instance.GetTable<ItemTableList>();
		}

	}

	private void OnBuyInventory()
	{
		// RefreshInventoryCount is passed as the callback, so the count label and the buy button
		// can be refreshed from there.
		UIHelper.instance.ShowPopupBuyInventory( INVENTORY_TYPE.EQUIP, RefreshInventoryCount );
	}

	public override E_MAIN_WINDOW_ID GetMainWindowID()
	{
		return E_MAIN_WINDOW_ID.MW_EQUIP_PROMOTION_UP;
	}
	public override E_MAIN_WINDOW_GROUP GetMainWindowGroup()
	{
		return E_MAIN_WINDOW_GROUP.WG_ITEM;
	}

	private void RefreshInventoryCount()
	{
		// Shows owned/maximum equipment slots, e.g. 37 items with a cap of 120 gives "37/120".
		_invenCountLabel.text = string.Format( "{0}/{1}", GameManager.instance.playerData.inventoryEquipItemList.Count, GameManager.instance.playerData.GetMaxEquipInventoryCnt() );
		// The next shop id is looked up from how many times the inventory has already been bought;
		// the buy button is shown only when that id is not -1.
		int shopId =  _itemTableList.GetInventoryNextShopID( INVENTORY_TYPE.EQUIP, GameManager.instance.playerData.buyInventoryData.GetData(INVENTORY_TYPE.EQUIP).buycnt);
		var go = _buyInventoryBtn.gameObject;
		go.SetActive( shopId != -1 );
	}
	public override void Close() 
	{

	}

	void OnEnable()
	{
		// Layout is applied immediately on enable, so the window matches the current orientation
		// before the first change event arrives.
		RotationManager.Instance.OnOrientationChanged += OnOrientationChanged;
		OnOrientationChanged();
	}

	void OnDisable()
	{
		// Clears the new-item markers and the inventory's base selection each time the window is
		// disabled; the unsubscribe pairs with the subscription in OnEnable.
		NavigatorManager.Instance.DeleteNewEquipItem();
		NavigatorManager.Instance.DeleteNewAvatarItem();

		RotationManager.Instance.OnOrientationChanged -= OnOrientationChanged;

		_equipInventoryBox.ClearBaseEquipData();
	}

	/// <summary>
	/// Needs the references resolved in Awake. Passing isInit true resets the inventory filters to
	/// ALL, and the directing texture starts hidden.
	/// </summary>
	public void Init(EquipData data)
	{
		SetBaseItem(data, true);

		_smithPrefab = GameManager.instance.villageController.GetSmithDirecting();

		directingTextureUi.gameObject.SetActive(false);

		RefreshInventoryCount();
	}

	/// <summary>
	/// A null item shows the message box and puts the inventory in PROMOTIONUP mode; a non-null
	/// item shows the before/after icons and puts the inventory in SELECT_PROMOTIONUP mode with
	/// that item as its base.
	/// </summary>
	public void SetBaseItem(EquipData data, bool isInit = false)
	{
		_equipData = data;

		// Cost is reset to "0" first because SetResultBox only overwrites it when an item is
		// selected.
		_promotionGoldCostLabel.text = "0";

		if (data == null)
		{
			_beforeEquipIcon.gameObject.SetActive(false);
			_afterEquipIcon.gameObject.SetActive(false);
			_baseMsgBoxObj.gameObject.SetActive(true);
			_baseStatBoxObj.gameObject.SetActive(false);
			_equipInventoryBox.Init(ItemMenuType.PROMOTIONUP, null);
		}
		else
		{
			EquipData afterData = GetAfterEquipData(_equipData);
			_beforeEquipIcon.UpdateEquipData(data, IconDisplayType.PROMOTION);
			_afterEquipIcon.UpdateEquipData(afterData, IconDisplayType.PROMOTION);
			// The preview icon shows rarity stepping from the current rarity up to the target
			// item's maximum.
			_afterEquipIcon.SetRarityData(data.rarity, afterData.GetMaxRarity());
			_beforeEquipIcon.gameObject.SetActive(true);
			_afterEquipIcon.gameObject.SetActive(true);
			_baseMsgBoxObj.gameObject.SetActive(false);
			_baseStatBoxObj.gameObject.SetActive(true);
			_equipInventoryBox.Init(ItemMenuType.SELECT_PROMOTIONUP, data);
		}
        
        // On init the filters reset to ALL; otherwise the filters the user last picked in the
        // inventory box are kept.
        if (isInit)
        {
            _equipInventoryBox.SetEquipInventoryItem(WindowSort.FilterCharacterClassType_ALL, FilterCharacterEquipParts.ALL, FilterElementalType.ALL, IconDisplayType.PROMOTION, 0, true);
        }
        else
        {
            _equipInventoryBox.SetEquipInventoryItem(_equipInventoryBox.setEquipInventoryProperty.filter_ClassType, _equipInventoryBox.setEquipInventoryProperty.filter_EquipPartsType, _equipInventoryBox.setEquipInventoryProperty.filter_ElementalType, IconDisplayType.PROMOTION, 0, false);
        }

		// Both calls read _equipData, so they must run after it has been assigned above.
		SetResultBox();
		SetMaterialItemList();
	}

	/// <summary>
	/// Builds a preview of the promotion target from data's promotionTargetID, copying grade, level
	/// and rarity. Each option is copied into a new JsonEquipOptions, and null entries stay null so
	/// option indices line up with the source.
	/// </summary>
	EquipData GetAfterEquipData(EquipData data)
	{
		EquipData afterData = new EquipData(data.equipBaseTable.promotionTargetID);
		afterData.grade = data.grade;
		afterData.level = data.level;
		afterData.rarity = data.rarity;
		afterData._equipOptions = new List<JsonEquipOptions>();
		for (int i=0; i<data._equipOptions.Count; ++i)
		{
			if (data._equipOptions[i] != null)
			{
				JsonEquipOptions newOption = new JsonEquipOptions();
				newOption.OptionId = data._equipOptions[i].OptionId;
				newOption.OptionValue = data._equipOptions[i].OptionValue;
				newOption.Burning = data._equipOptions[i].Burning;
				newOption.BurningValue = data._equipOptions[i].BurningValue;
				afterData._equipOptions.Add(newOption);
			}
			else
			{
				afterData._equipOptions.Add(null);
			}
		}
		
		// The legendary option id comes from the target's own table, not from the source item.
		afterData._legendaryOption.OptionId = afterData.equipBaseTable.legendaryOptionId;

		return afterData;
	}

	/// <summary>
	/// Clicks on icons that carry no equipment data are ignored; any other click empties the slot.
	/// </summary>
	public void OnBaseItemClick(GameObject obj)
	{
		UIEquipIcon iconSc = obj.GetComponent<UIEquipIcon>();
		if (iconSc == null || iconSc.GetEquipData() == null)
		{
			return;
		}

		SetBaseItem(null);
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
		sortWindow.SetCheckBoxGroupIndex(_equipInventoryBox);
		sortWindow.SetWindowActive(true);
	}

	/// <summary>
	/// The gold cost uses "N0", so 12500 becomes "12,500" with group separators from the current
	/// culture; a missing promotion table shows 0.
	/// </summary>
	void SetResultBox()
	{
		if (_equipData == null)
		{
			return;
		}

		EquipData afterData = GetAfterEquipData(_equipData);
		UIHelper.instance.UpdateEquipPromotionStatInfo(_baseStatBoxObj, _equipData, afterData);
		
		EquipPromotionTable tableData =  TableManager.instance.GetTable<ItemTableList>().GetPromotionUpTableData(_equipData.equipBaseTable.equipPromotionID);
		_promotionGoldCostLabel.text = string.Format("{0:N0}", (tableData != null ? tableData.promotionGoldCost : 0));
	}

	/// <summary>
	/// The button is disabled and the labels are reset first, so every early return below leaves
	/// promotion unavailable.
	/// </summary>
	public void SetMaterialItemList()
	{
		_promotionUpBtn.isEnabled = false;
		_promotionUpLabel.color = Color.gray;

		for (int i = 0; i < _materialCountLabel.Length; ++i)
			_materialCountLabel[i].text = " 0 / 0 ";
		
		if (_equipData == null)
		{
			for (int i = 0; i < _materialList.Count; ++i)
				_materialList[i].gameObject.SetActive(false);
			
			return;
		}

		// Starts as the eligibility check (a target exists, max rarity, max level); any material
		// shortfall below then turns it false.
		bool tooltipDisplay = _equipData.equipBaseTable.promotionTargetID != 0 && _equipData.IsMaxRarity() && _equipData.IsMaxLevel();
		
		EquipPromotionTable tableData =  TableManager.instance.GetTable<ItemTableList>().GetPromotionUpTableData(_equipData.equipBaseTable.equipPromotionID);
		if (tooltipDisplay == false || tableData == null)
		{
			for (int i = 0; i < _materialList.Count; ++i)
				_materialList[i].gameObject.SetActive(false);

			return;
		}

		int[] materialIDList = new int[]
		{
			tableData.materialID_1,
			tableData.materialID_2,
			tableData.materialID_3,
			tableData.materialID_4
		};

		int[] materialCountList = new int[]
		{
			tableData.materialCount_1,
			tableData.materialCount_2,
			tableData.materialCount_3,
			tableData.materialCount_4
		};
						
		for (int i = 0; i < _materialList.Count; ++i)
		{
			// A material id of 0 marks an unused slot, which stays hidden.
			if (materialIDList.Length <= i || materialIDList[i] == 0)
			{
				_materialList[i].gameObject.SetActive(false);
				continue;
			}

			EtcItemTable matTable = TableManager.instance.GetTable<ItemTableList>().GetEtcItem(materialIDList[i]);
			if (matTable == null)
			{
				_materialList[i].gameObject.SetActive(false);
				continue;
			}
				

			int needMatCount = materialCountList[i];
			ItemData itemData = GameManager.instance.playerData.GetEtcItemData(matTable.itemId);
			int itemCount = itemData != null ? itemData.itemCount : 0;
			// The icon's own count label is hidden because the slot's count label shows owned
			// versus needed instead.
			_materialList[i].UpdateItemData(matTable.itemId, 0);
			_materialList[i].GetItemCountLabel().gameObject.SetActive(false);
			_materialList[i].gameObject.SetActive(true);
			
			string textColor;
			// For example, needing 5 while owning 3 shows "( 3 / 5 )" with the 3 in red and
			// disables the button.
			if (itemCount < needMatCount)
			{
				textColor = "[ff4242]";
				tooltipDisplay = false;
			}
			else
			{
				textColor = "[4690ff]";
			}

			// The bracketed hex values are NGUI colour tags, and [-] ends the colour so " / need"
			// keeps the label's default colour.
			_materialCountLabel[i].text = string.Format("( {0}{1}[-] / {2} )", textColor, StaticFunction.ItemCountString(itemCount, true), needMatCount);
		}

		_promotionUpBtn.isEnabled = tooltipDisplay;
		_promotionUpLabel.color = (tooltipDisplay == false) ? Color.gray : Color.white;
	}

	/// <summary>
	/// On success, the new item is recorded, materials and gold are updated, and the directing
	/// starts; on error, a localized popup is shown. Either way the loading indicator for this
	/// request is turned off.
	/// </summary>
	public void OnRecvPromotionUp(object req, ApiClient client)
	{
		MetaNetworkManager.Log(client.debugLogString);
		PktEquipPromotionUP pktEquipPromotionUp = (PktEquipPromotionUP)req;
		if (pktEquipPromotionUp.IsError() == false)
		{
			// The old item must be saved before _equipData is overwritten, because
			// FinishPromotionUpDirecting shows it as the "before" side of the result.
			_prevEquipData = _equipData;
			
			GameManager.instance.playerData.DeleteEquipData(_equipData);

			for (int i = 0; i < pktEquipPromotionUp.response.EquipmentData.Count; ++i)
			{
				// Any returned entry that has the old guid is skipped, so the deleted item is not
				// added back; the last other entry becomes _equipData.
				if (_prevEquipData.guid != pktEquipPromotionUp.response.EquipmentData[i].guid)
				{
					GameManager.instance.playerData.AddEquipData(pktEquipPromotionUp.response.EquipmentData[i]);
					_equipData = pktEquipPromotionUp.response.EquipmentData[i];
					NavigatorManager.Instance.AddNewEquipItem(pktEquipPromotionUp.response.EquipmentData[i].guid);
				}
			}

			for (int i = 0; i < pktEquipPromotionUp.response.UpdateItemList.Count; ++i)
				GameManager.instance.playerData.AddEtcItemData(pktEquipPromotionUp.response.UpdateItemList[i]);

			GameManager.instance.playerData.UpdateGold(pktEquipPromotionUp.response.Gold);

			// Flags player data for refresh after the direct edits above.
			GameManager.instance.playerData.needToUpdate = true;

			StartCoroutine(PlayPromotionUpDirectingAsync(_equipData));
		}
		else
		{
			PopupManager.instance.ShowOnebuttonPopupLocalized(string.Empty, "GameUI_Popup_Error_Cannot_PromotionUp", "GameUI_Common_Ok", null);
		}

		Overlay.instance.DeactivateLoadingIndicatorReq(req);
	}

	/// <summary>
	/// Checks run in order: promotion target exists, max rarity and level, not equipped (a valid
	/// characterGUID), enough materials, enough gold. The first failure shows a toast and stops.
	/// </summary>
	public void OnPromotionUp()
	{
		if (_equipData == null)
		{
			return;
		}

		Overlay overlay = Overlay.instance;
		String2Table s2tTable = TableManager.instance.GetTable<String2Table>();

		if (_equipData.equipBaseTable.promotionTargetID == 0)
		{
			overlay.ActivateToastMessage(s2tTable.GetStringData("GameUI_Popup_Toast_CannotPromotionUp"));
			return;
		}
		
		if (_equipData.IsMaxRarity() == false || _equipData.IsMaxLevel() == false)
		{
			overlay.ActivateToastMessage(s2tTable.GetStringData("GameUI_Popup_Toast_PromotionUp_NotEnoughLevel"));
			return;
		}

		if (_equipData.characterGUID.IsValid())
		{
			overlay.ActivateToastMessage(s2tTable.GetStringData("GameUI_Popup_Toast_PromotionUp_CanPromotionAfterUpUnequip"));
			return;
		}

		EquipPromotionTable tableData =  TableManager.instance.GetTable<ItemTableList>().GetPromotionUpTableData(_equipData.equipBaseTable.equipPromotionID);
		int[] materialIDList;
		int[] materialCountList;

		materialIDList = new int[]
		{
			tableData.materialID_1,
			tableData.materialID_2,
			tableData.materialID_3,
			tableData.materialID_4
		};

		materialCountList = new int[]
		{
			tableData.materialCount_1,
			tableData.materialCount_2,
			tableData.materialCount_3,
			tableData.materialCount_4
		};
			
		// Same material walk as SetMaterialItemList, but it only checks counts and changes nothing
		// on screen.
		for (int i = 0; i < 4; ++i)
		{
			if (materialIDList.Length <= i || materialIDList[i] == 0)
				continue;

			EtcItemTable matTable = TableManager.instance.GetTable<ItemTableList>().GetEtcItem(materialIDList[i]);
			if (matTable == null)
				continue;
			
			int needMatCount = materialCountList[i];
			ItemData itemData = GameManager.instance.playerData.GetEtcItemData(matTable.itemId);
			int itemCount = itemData != null ? itemData.itemCount : 0;
			if (itemCount < needMatCount)
			{
				Overlay.instance.ActivateToastMessage(TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_Popup_Toast_NotEnoughMaterial"));
				return;
			}
		}

		if (StaticFunction.CheckGold(tableData.promotionGoldCost) == false)
		{
			Overlay.instance.ActivateToastMessage(TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_Popup_Toast_NotEnoughGold"));
			return;
		}

		// The server reply is handled by OnRecvPromotionUp.
		MetaNetworkManager.SendEquipPromotionUp(new ApiClient.OnRecvHandler(OnRecvPromotionUp), _equipData.guid);
	}

	public override void ResetUtilWindowOpenState()
	{
		_isActiveInventoryWindow = false;
	}
	/// <summary>
	/// Hides the equipment inventory, then the etc inventory. With hideOnlyFirst, it returns after
	/// the first one closed so a back press removes one layer at a time; it returns whether
	/// anything was hidden.
	/// </summary>
	public override bool HideUtilWindows(bool saveState, bool hideOnlyFirst)
	{
		bool hidden = false;
		if (IsActiveWindow<WindowInventory>() == true)
		{
			HideActiveWindow<WindowInventory>();
			hidden = true;
			if (saveState == true)
			{
				_isActiveInventoryWindow = false;
			}
			if (hideOnlyFirst == true)
			{
				return true;
			}
		}
		if (IsActiveWindow<WindowEtcInventory>() == true)
		{
			HideActiveWindow<WindowEtcInventory>();
			hidden = true;
			if (hideOnlyFirst == true)
			{
				return true;
			}
		}
		return hidden;
	}
	public override void OnEnterWindow(E_MAIN_WINDOW_ID prevWindowID)
	{
		ResetUtilWindowOpenState();
		// Clears the directing flag on entry and exit, so a leftover value cannot block the back
		// button on this or later windows.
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
		if (_isActiveInventoryWindow == true)
		{

		}
	}
	/// <summary>
	/// Ignored while directing plays. Otherwise one utility window is closed if any is open and
	/// this window stays active; if none is open, the window is popped.
	/// </summary>
	public override void OnClickBackButton()
	{
		if (UIHelper.instance.isPlayingDirecting == true)
		{
			return;
		}

		if (HideUtilWindows(true, true) == true)
		{
			SetWindowActive(true);
			return;
		}

		TryToPopWindow();
	}

	/// <summary>
	/// Loads the smith directing asset first when Init could not get it, then plays the scene.
	/// </summary>
	private IEnumerator PlayPromotionUpDirectingAsync(EquipData resultEquipData)
	{
		if (_smithPrefab == null)
		{
			yield return GameManager.instance.villageController.LoadSmithDirecting();
			_smithPrefab = GameManager.instance.villageController.GetSmithDirecting();
		}

		PlayPromotionUpDirecting(resultEquipData);
	}

	/// <summary>
	/// Sets the directing flag, pauses BGM and prepares a hidden equip card under the directing
	/// texture. It then spawns the smith scene rendering into directingTextureUi, with
	/// promotionUpResult.OpenCard as its card callback.
	/// </summary>
	private void PlayPromotionUpDirecting(EquipData resultEquipData)
	{
		UIHelper.instance.isPlayingDirecting = true;

		SoundManager.instance.PauseBgm(true);
		
		GameObject prefab = jRes.LoadData<GameObject>("UI/M4_UI/ItemUI/EquipCard", "None");
		if (prefab != null)
		{
			_equipCardGo = NGUITools.AddChild(directingTextureUi.gameObject, prefab);
			if (_equipCardGo != null)
			{
				UIEquipCard equipCard = _equipCardGo.GetComponent<UIEquipCard>();
				if (equipCard != null)
				{
					equipCard.UpdateEquipData(resultEquipData);
				}

				// The card's item UI renderer is switched off and the card hidden until
				// OpenCardDirecting reveals it.
				equipCard.ActivateItemUiRenderer(false);
				
				_equipCardGo.SetActive(false);
			}
		}
		
		// Ambient tone for the directing; FinishPromotionUpDirecting restores it to 135/106/106 at
		// intensity 0.7, so the two settings must be kept paired.
		RenderSettings.ambientLight = new Color(58.0f / 255.0f, 36.0f / 255.0f, 42.0f / 255.0f);
		RenderSettings.ambientIntensity = 1.0f;

		promotionUpResult.Init(this, resultEquipData);

		GameObject clone = Object.Instantiate(_smithPrefab, new Vector3(0.0f, -100.0f, 0.0f), Quaternion.identity) as GameObject;
		if (clone != null)
		{
			DirectingTexture dt = clone.GetComponent<DirectingTexture>();
			// Routes the smith scene's rendering into the UI texture.
			if (dt != null)
				dt.SetTextureTo(directingTextureUi);

			smithDirecting = clone.GetComponent<SmithDirecting>();
			if (smithDirecting != null) smithDirecting.Init(resultEquipData, _extraCardCount, 0, SmithDirecting.Result.NONE, null, promotionUpResult.OpenCard);
		}

		// Reloads the inventory with all filters set to ALL, so the deleted item disappears and
		// the new one is listed.
		_equipInventoryBox.SetEquipInventoryItem(WindowSort.FilterCharacterClassType_ALL, FilterCharacterEquipParts.ALL, FilterElementalType.ALL, IconDisplayType.PROMOTION, 0, false);

		directingTextureUi.gameObject.SetActive(true);
	}

	/// <summary>
	/// Reveals the card created hidden in PlayPromotionUpDirecting.
	/// </summary>
	public void OpenCardDirecting()
	{
		_equipCardGo.SetActive(true);
	}

	/// <summary>
	/// Destroys the card and the smith clone and restores ambient lighting. It shows old versus new
	/// in the equip info window, plays the success effect, resumes BGM, clears the directing flag
	/// and empties the base slot.
	/// </summary>
	public void FinishPromotionUpDirecting(EquipData equipData)
	{
		if (_equipCardGo != null)
		{
			Destroy(_equipCardGo);
		}
		if (smithDirecting != null)
		{
			Destroy(smithDirecting.gameObject);
		}

		RenderSettings.ambientLight = new Color(135.0f / 255.0f, 106.0f / 255.0f, 106.0f / 255.0f);
		RenderSettings.ambientIntensity = 0.7f;

		WindowEquipInfo windowEquipInfo = WindowManager.instance.GetWindow<WindowEquipInfo>();
		windowEquipInfo.ShowResultInfo(_prevEquipData, equipData);
		// Closing the result window clears the base slot again.
		windowEquipInfo.onCloseAction = ResetBaseItem;
		windowEquipInfo.SetWindowActive(true);

		string resVfx = "FX/FX_Prefab/UI/FX_rarity_success";			
		var asset = jRes.LoadData_FX<GameObject>(resVfx);
		var clone = GameObject.Instantiate<GameObject>(asset);
		// The effect is attached to this window's parent and reset to the local origin at unit
		// scale.
		clone.transform.parent = base.transform.parent;
		clone.transform.localPosition = Vector3.zero;
		clone.transform.localScale = Vector3.one;
		clone.transform.localRotation = Quaternion.identity;      
		UI_EffectRenderQueue effectRenderQueue = clone.AddComponent<UI_EffectRenderQueue>();
		// Ties the effect's render order to the result window's background texture, drawn 50 depth
		// units above it.
		effectRenderQueue.targetWidget = windowEquipInfo.transform.Find("BackGround").GetComponentInChildren<UITexture>();
		effectRenderQueue.addDepth = 50;

		SoundManager.instance.PauseBgm(false);

		UIHelper.instance.isPlayingDirecting = false;

		SetBaseItem(null);
	}

	private void ResetBaseItem() 
	{
		SetBaseItem(null);
	}

    /// <summary>
    /// Shows item info for whichever material icon was tapped.
    /// </summary>
    public void OnMaterialInfo(GameObject obj)
    {
        PopupManager.instance.ShowPopupMaterialIteminfo(obj.GetComponent<UIEtcItemIcon>().GetItemData());
    }

	/// <summary>
	/// Does nothing when no directing exists; otherwise it sets the finished flag on
	/// SmithDirecting.
	/// </summary>
	public void OnSkip()
	{
		if (smithDirecting == null)
		{
			return;
		}
		
		smithDirecting.finished = true;
	}
	
	/// <summary>
	/// Old item saved in OnRecvPromotionUp for the result comparison.
	/// </summary>
	private EquipData _prevEquipData;

    private ItemTableList _itemTableList;
    private UIButton _buyInventoryBtn;

    /// <summary>
    /// Asks the village controller to release the smith directing when the window is unloaded.
    /// </summary>
    public override void OnWindowNeedToUnload()
    {
		if (GameManager.instance.villageController != null)
			GameManager.instance.villageController.ClearSmithDirecting();
    }

	/// <summary>
	/// Landscape fills the background to the UI root and places the base box on the left and the
	/// inventory on the right. Portrait stacks them, uses a fixed 1280x720 background and stretches
	/// the portrait background to the root width. All positions pass through CalcPosScreenRatio.
	/// </summary>
	public void OnOrientationChanged()
	{
		if (RotationManager.Instance.isLandscape)
		{
			_backGroundTexture.width = RotationManager.Instance.uirootWidth;
			_backGroundTexture.height = RotationManager.Instance.uirootHeight;
			_titleObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-405f, 327f);
			_equipInventoryBox.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(183, 0);
			_skipBtnObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(566, 325);
			_baseObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-392, 0);
			_baseBackGroundSprite.width = 472;
			_backGroundTexture.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0, 0);
			_backGroundTexture.transform.Find("BackGroundPortrait").gameObject.SetActive(false);
		}
		else
		{
			_backGroundTexture.width = 1280;
			_backGroundTexture.height = 720;
			_titleObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-112f, 605f);
			_equipInventoryBox.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0, -275);
			_skipBtnObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(278, 593);
			_baseObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0, 235);
			_baseBackGroundSprite.width = 664;
			_backGroundTexture.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0, 278);
			_backGroundTexture.transform.Find("BackGroundPortrait").gameObject.SetActive(true);
			_backGroundTexture.transform.Find("BackGroundPortrait").GetComponent<UITexture>().width = RotationManager.Instance.uirootWidth;
		}

		_equipInventoryBox.OnOrientationChanged();
		// Turning these objects off and on runs their OnDisable/OnEnable again, so they refresh
		// against the new positions.
		_equipInventoryBox.gameObject.SetActive(false);
		_equipInventoryBox.gameObject.SetActive(true);

		_baseObj.SetActive(false);
		_baseObj.SetActive(true);

		_bottomBoxObj.gameObject.SetActive(false);
		_bottomBoxObj.gameObject.SetActive(true);

		// Stat box positions are updated last, after the base box has been re-enabled.
		UIHelper.instance.UpdateEquipStatPos(_baseStatBoxObj);
	}
}
