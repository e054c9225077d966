/*
 * Drives an equipment level-up screen: a base item is chosen, up to ten material items are added
 * into slots, and a request is sent whose reply plays a smith animation and then shows the result.
 * Awake caches child UI objects by hierarchy path. Init loads the smith prefab and calls
 * SetBaseItem, which resets the materials and sets up the inventory box. AddMeterialItem toggles a
 * material and rebuilds the slot icons, OnLevelUp checks preconditions, and DoLevelUp sends the
 * request. OnRecvLevelUp updates player data and starts the animation, and FinishLevelUpDirecting
 * tears it down, shows the result and resets the screen.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

[WindowPrefabAttribute(WindowPrefabPath.M4_UI__WindowUI__WindowLevelUp)]
public class WindowLevelUp : BaseMainWindow {

	/// <summary>
	/// Texture the smith animation renders into; Init hides it and PlayLevelUpDirecting shows it
	/// once the animation is set up.
	/// </summary>
	public UITexture directingTextureUi;
	/// <summary>
	/// Initialized with each result's equip data; its OpenCard method is passed to
	/// SmithDirecting.Init as the animation's callback.
	/// </summary>
	public LevelUpResult levelUpResult;
    /// <summary>
    /// Component of the instantiated smith object; an earlier one is destroyed before a new one is
    /// made and again in FinishLevelUpDirecting, and OnSkip sets its finished flag.
    /// </summary>
    public SmithDirecting smithDirecting { get; private set; }

    public LevelResultBox levelResultBox
    {
        get {
            return _levelResultBox;
        }
    }
    public EquipInventoryBox equipInventoryBox
    {
        get {
            return _equipInventoryBox;
        }
    }
    public EquipData baseEquipData
    {
        get {
            return _baseEquipData;
        }
    }

	/// <summary>
	/// Upper bound on chosen materials; AddMeterialItem refuses additions past it and walks this
	/// many slots when syncing icons.
	/// </summary>
	private const int MATERIAL_SLOT_MAX = 10;

	private GameObject		_smithPrefab;
	private GameObject		_equipCardGo;
	/// <summary>
	/// Material count recorded in DoLevelUp and handed to SmithDirecting.Init when the animation
	/// starts.
	/// </summary>
	private int				_extraCardCount;
	private GameObject		_baseMsgBoxObject = null;
	private UIEquipIcon		_baseEquipIcon = null;
	private GameObject		_expCardPrafab = null;
	/// <summary>
	/// Chosen materials in selection order; entry i is shown by the icon object at index i of
	/// _expCardObjList.
	/// </summary>
	private List<EquipData> _expCardList = new List<EquipData>();
	/// <summary>
	/// Slot icon objects, created on demand and reused; SetBaseItem only hides them and never
	/// destroys them.
	/// </summary>
	private List<GameObject> _expCardObjList = new List<GameObject>();
	private LevelResultBox		_levelResultBox = null;
	private EquipInventoryBox	_equipInventoryBox = null;
	private EquipData	_baseEquipData = null;
	private bool		_isActiveInventoryWindow = false;
	private bool		_isPlayingDirecting = false;
    private UIButton	_levelUpBtn = null;
    private UILabel		_levelUpLabel = null;
	/// <summary>
	/// Animation result picked in PlayLevelUpDirecting and read again in FinishLevelUpDirecting to
	/// choose the effect prefab.
	/// </summary>
	private SmithDirecting.Result _result;
	/// <summary>
	/// Reference to the base item's data taken before the response is applied to player data, used
	/// for the before/after view in FinishLevelUpDirecting.
	/// </summary>
	private EquipData	_prevEquipData = null;

    public override E_MAIN_WINDOW_ID GetMainWindowID()
    {
        return E_MAIN_WINDOW_ID.MW_ITEM_LEVEL_UP;
    }

	public override E_MAIN_WINDOW_GROUP GetMainWindowGroup()
	{
		return E_MAIN_WINDOW_GROUP.WG_ITEM;
	}

	/// <summary>
	/// Each lookup sits behind a null check, so references assigned beforehand are kept. The paths
	/// must match the prefab hierarchy, or Find returns null and the chained GetComponent throws.
	/// </summary>
	private void Awake()
	{
		if (_backGroundTexture == null)
		{
			_backGroundTexture = transform.Find("BackGround").GetComponent<UITexture>();
		}

		if (_baseEquipIcon == null)
		{
			_baseEquipIcon = transform.Find("BaseBox/BaseSlot/Slot/EquipIcon").GetComponent<UIEquipIcon>();
			// Clicking the base icon goes to OnBaseItemClick, which clears the base item.
			_baseEquipIcon.AddClickEvent(new EventDelegate(this, "OnBaseItemClick"));			
		}

		if (_expCardPrafab == null)
		{
			_expCardPrafab = jRes.LoadData<GameObject>("UI/M4_UI/ItemUI/EquipIcon");
		}
		if (_levelResultBox == null) {
			_levelResultBox = new LevelResultBox ();
			_levelResultBox.Init (transform.Find("ResultBox").gameObject);
			// The gold cost label lives under BaseBox rather than ResultBox, so it is attached to
			// the result box separately after Init.
			_levelResultBox.goldCostLabel = transform.Find ("BaseBox/GoldCostBox/LabelNeedGold").GetComponent<UILabel>();
		}

		if (_baseMsgBoxObject == null) {
			_baseMsgBoxObject = transform.Find ("BaseBox/MsgBox").gameObject;
		}

		if (_equipInventoryBox == null) {
			_equipInventoryBox = transform.Find("InventoryBox").GetComponent<EquipInventoryBox>();
		}
		if (_titleBoxObj == null) {
			_titleBoxObj = transform.Find ("TitleBox").gameObject;
		}
		if (_baseBoxObj == null) {
			_baseBoxObj = transform.Find ("BaseBox").gameObject;
		}
		if (_resultBoxObj == null) {
			_resultBoxObj = transform.Find ("ResultBox").gameObject;
		}
		if (_bottomBoxObj == null) {
			_bottomBoxObj = transform.Find ("BottomBox").gameObject;
		}
		if (_baseBG == null) {
			_baseBG = transform.Find ("BaseBox/BackGround").GetComponent<UISprite>();
		}
		if (_inventoryBG == null) {
			_inventoryBG = transform.Find ("InventoryBox/BackGround").GetComponent<UISprite>();
		}
		if (_skipBtnObj == null) {
			_skipBtnObj = transform.Find ("Directing/Texture/BtnSkip").gameObject;
		}
        if (_levelUpBtn == null) {
            _levelUpBtn = transform.Find("BottomBox/ButtonLevelUp").GetComponent<UIButton>();
        }
        if (_levelUpLabel == null) {
            _levelUpLabel = transform.Find("BottomBox/ButtonLevelUp/LabelLevelUp").GetComponent<UILabel>();
        }
		if (_invenCountLabel == null) {
			_invenCountLabel = transform.Find ("BottomBox/InvenCountBox/Count").GetComponent<UILabel> ();
		}
		if (_buyInventoryBtn == null) {
			_buyInventoryBtn = transform.Find ("BottomBox/ButtonBuyInven").GetComponent<UIButton> ();
			// Clearing first leaves exactly one OnBuyInventory handler on the button.
			_buyInventoryBtn.onClick.Clear ();
			_buyInventoryBtn.onClick.Add (new EventDelegate (this, "OnBuyInventory"));
		}
		if (_itemTableList == null) {
			_itemTableList = TableManager.instance.GetTable<ItemTableList> ();
		}
	}

	void OnBuyInventory()
	{
		// RefreshInventoryCount is passed as the callback so the count label and buy button
		// reflect a purchase.
		UIHelper.instance.ShowPopupBuyInventory (INVENTORY_TYPE.EQUIP, new EventDelegate.Callback (RefreshInventoryCount));
	}

	void RefreshInventoryCount()
	{
		// Shows used over maximum equipment slots, for example 45/60.
		_invenCountLabel.text = string.Format ("{0}/{1}", GameManager.instance.playerData.inventoryEquipItemList.Count, GameManager.instance.playerData.GetMaxEquipInventoryCnt ());
		// The next shop entry depends on how many expansions were already bought; a result of -1
		// hides the buy button.
		int shopId = _itemTableList.GetInventoryNextShopID (INVENTORY_TYPE.EQUIP, GameManager.instance.playerData.buyInventoryData.GetData (INVENTORY_TYPE.EQUIP).buycnt);

		_buyInventoryBtn.gameObject.SetActive (shopId != -1);
	}

	private void OnEnable ()
	{
		// Subscribing and then applying the layout once makes the window match the current
		// orientation at once; OnDisable removes the handler again.
		RotationManager.Instance.OnOrientationChanged += OnOrientationChanged;
		OnOrientationChanged ();
	}

	private void OnDisable ()
	{
		// Leaving the window runs the navigator's cleanup for equip and avatar items, unsubscribes
		// from rotation, and clears the base and selected data in the inventory box.
		NavigatorManager.Instance.DeleteNewEquipItem();
		NavigatorManager.Instance.DeleteNewAvatarItem();
		RotationManager.Instance.OnOrientationChanged -= OnOrientationChanged;
		_equipInventoryBox.ClearBaseEquipData ();
		_equipInventoryBox.ClearSelectedEquipData ();
	}

	/// <summary>
	/// Must run before any level-up. The smith prefab fetched here may still be null, in which case
	/// PlayLevelUpDirectingAsync loads it. The first SetBaseItem uses all-pass filters.
	/// </summary>
	public void Init(EquipData data)
	{
		_smithPrefab = GameManager.instance.villageController.GetSmithDirecting();
		directingTextureUi.gameObject.SetActive(false);

		SetBaseItem (data, true);
		RefreshInventoryCount ();
	}
	public void OnShowOptionMsgBox(GameObject obj)
	{
		if (obj == null)
			return;
		obj.SetActive(true);
	}
	/// <summary>
	/// Changing the base always drops the chosen materials, since bonus ratios and costs depend on
	/// the base. A null base disables the level-up button, shows the prompt box and puts the
	/// inventory in plain level-up mode. A set base puts it in material selection for that base.
	/// isInit applies all-pass filters; otherwise the inventory box's current filters are kept.
	/// </summary>
	public void SetBaseItem(EquipData data, bool isInit = false)
	{
		_expCardList.Clear ();
		for (int i = 0; i < _expCardObjList.Count; i++) {
			_expCardObjList [i].SetActive (false);
		}

        _baseEquipData = data;
        _baseEquipIcon.UpdateEquipData(_baseEquipData, IconDisplayType.LEVEL);

		// The result box is reset and then given only the new base, with no materials.
		_levelResultBox.Init ();
		_levelResultBox.SetData (_baseEquipData);

		if (data == null) {
            _levelUpBtn.isEnabled = false;
            _levelUpLabel.color = Color.gray;

			_baseMsgBoxObject.SetActive(true);

			_equipInventoryBox.Init (ItemMenuType.LEVELUP);
		} else {
            _levelUpBtn.isEnabled = true;
            _levelUpLabel.color = Color.white;

			_baseMsgBoxObject.SetActive(false);

			_equipInventoryBox.Init(ItemMenuType.SELECT_LEVELUP, _baseEquipData);
		}

		if (isInit) {
			_equipInventoryBox.SetEquipInventoryItem (WindowSort.FilterCharacterClassType_ALL,
				FilterCharacterEquipParts.ALL, FilterElementalType.ALL, IconDisplayType.LEVEL);
		} else {
			_equipInventoryBox.SetEquipInventoryItem (_equipInventoryBox.setEquipInventoryProperty.filter_ClassType,
				_equipInventoryBox.setEquipInventoryProperty.filter_EquipPartsType,
				_equipInventoryBox.setEquipInventoryProperty.filter_ElementalType, IconDisplayType.LEVEL);
		}
	}

	public override void Close()
	{
	}

	/// <summary>
	/// Acts as a toggle: an item already in the list is removed; otherwise it is appended unless
	/// ten are already chosen, in which case the call returns with nothing changed, not even the
	/// display. The loop then syncs slots to the list. Example: with three slot objects and the
	/// list shrinking from three to two, slot 2 is hidden and slots 0 and 1 are rebound to the
	/// remaining items.
	/// </summary>
	public void AddMeterialItem(EquipData equipData)
	{
		if (!_expCardList.Remove (equipData)) {
			if (_expCardList.Count >= MATERIAL_SLOT_MAX)
				return;
			_expCardList.Add (equipData);
		}

		for (int i=0; i<MATERIAL_SLOT_MAX; i++) {
			if (_expCardList.Count <= i && _expCardObjList.Count > i) {
				_expCardObjList [i].SetActive (false);
			} else {
				// Past the end of the list with no object at that index there is nothing to hide
				// or show.
				if (_expCardList.Count <= i) {
					continue;
				}

				UIEquipIcon icon = null;
				if (_expCardObjList.Count > i) {
					icon = _expCardObjList [i].GetComponent<UIEquipIcon> ();
					icon.UpdateEquipData (_expCardList [i], IconDisplayType.RARITY);
					// Each material's bonus ratio compares the base item's table entry with the
					// material's, so a base item must be set before materials are added.
					icon.SetExpBonus (LevelResultBox.GetExpBonusRatio (_baseEquipIcon.GetEquipData ().equipBaseTable, _expCardList [i].equipBaseTable));
				} else {
					GameObject go = NGUITools.AddChild (transform.Find (string.Format("BaseBox/MaterialBox/MeterialSlotBox/Slot{0}", this._expCardList.Count)).gameObject, this._expCardPrafab);
					// An icon is created only when the list grows past the existing objects, and
					// it gets its click handler once, here.
					icon = go.GetComponent<UIEquipIcon> ();
					icon.AddClickEvent (new EventDelegate (this, "OnItemClick"));
					icon.AddHoldEvent (null);
					icon.UpdateEquipData (_expCardList [i], IconDisplayType.RARITY);
					icon.SetExpBonus (LevelResultBox.GetExpBonusRatio (_baseEquipIcon.GetEquipData ().equipBaseTable, _expCardList [i].equipBaseTable));
					_expCardObjList.Add (go);
				}

				_expCardObjList [i].SetActive (true);
			}
		}

		// Recomputes the preview from the base and the current materials after every toggle.
		_levelResultBox.SetData (_baseEquipIcon.GetEquipData (), _expCardList);
	}

	/// <summary>
	/// Clicking a slot icon deselects that item in the inventory and, because AddMeterialItem
	/// toggles, removes it from the materials.
	/// </summary>
	void OnItemClick(GameObject obj)
	{
		UIEquipIcon icon = obj.GetComponent<UIEquipIcon> ();
		if (icon == null)
			return;
		_equipInventoryBox.RemoveSelectedItem (icon.GetEquipData());
		AddMeterialItem(icon.GetEquipData());
	}

	/// <summary>
	/// Clicking a filled base icon clears the inventory selections and the base; an empty base icon
	/// is ignored.
	/// </summary>
	public void OnBaseItemClick(GameObject obj)
	{
		UIEquipIcon icon = obj.GetComponent<UIEquipIcon> ();
		if (icon == null || icon.GetEquipData () == null)
			return;
		_equipInventoryBox.ClearSelectedEquipData ();
		SetBaseItem (null);
	}

	/// <summary>
	/// Handles the level-up reply. On success the old base data is saved before player data is
	/// overwritten. The updated item is then looked up by the same guid so the animation shows its
	/// new state. Daily mission and quest counters are bumped. On error a popup is shown. Either
	/// way the loading indicator is turned off.
	/// </summary>
	public void OnRecvLevelUp(object req, ApiClient client)
	{
		MetaNetworkManager.Log (client.debugLogString);

		LevelUP request = (LevelUP)req;

		if (false == request.IsError()) {
			_prevEquipData = _baseEquipIcon.GetEquipData ();
            
			GameManager.instance.playerData.UpdateEquipData (request.response.EquipmentData);
			GameManager.instance.playerData.UpdateGold(request.response.Gold);
			GameManager.instance.playerData.needToUpdate = true;

			EquipData resultEquipData = GameManager.instance.playerData.GetEquipData (_baseEquipIcon.GetEquipData().guid);

			StartCoroutine(PlayLevelUpDirectingAsync(resultEquipData, request.response.SuccessType));

			//데일리 미션 - [장비 합성]
			GameManager.instance.playerData.UpdatePlayerDailyMissionDataOfType(DailyMissionType.Equipment_Compose, 1);
            if (VillageHud.instance != null) {
                VillageHud.instance.RefreshNewItemCountOnButton_DailyMission();
            }

            // 퀘스트 달성 조건 - [장비 한방 초월 합성 성공하기]
            if (request.response.SuccessType == 2)
            {
                // Success type 2 is the value PlayLevelUpDirecting maps to the PERFECT result.
                GameManager.instance.playerData.UpdatePlayerRequestJobTermsType(RequestJobTermsType.Equipment_Compose_UltraSuccess, "NONE", 1);
            }

		} else {          
            PopupManager.instance.ShowOnebuttonPopupLocalized (string.Empty, "GameUI_Popup_Error_Cannot_LevelUp", "GameUI_Common_Ok", null);
		}

		Overlay.instance.DeactivateLoadingIndicatorReq(req);
	}

	/// <summary>
	/// When Init found no smith prefab, waits for it to load and fetches it before starting the
	/// animation.
	/// </summary>
	IEnumerator PlayLevelUpDirectingAsync(EquipData resultEquipData, int successType)
	{
		if (_smithPrefab == null) {
			yield return GameManager.instance.villageController.LoadSmithDirecting ();
			_smithPrefab = GameManager.instance.villageController.GetSmithDirecting ();
		}

		PlayLevelUpDirecting (resultEquipData, successType);
	}

	/// <summary>
	/// Guards run in order: a base must be set; it must not be at max level with all burning
	/// options maxed; at least one material must be chosen; and gold must cover the result box's
	/// cost. Each failure shows a toast or returns. If HasOverRankItem with argument 4 is true for
	/// the materials, a yes/no warning gates DoLevelUp.
	/// </summary>
	public void OnLevelUp()
	{
        if (_baseEquipIcon == null || (_baseEquipIcon != null && _baseEquipIcon.GetEquipData() == null))
            return;

        if(_baseEquipIcon.GetEquipData().IsMaxLevel() && _baseEquipIcon.GetEquipData().IsMaxBurningOptionAll())
        {
            Overlay.instance.ActivateToastMessage(TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_Popup_Toast_LevelUp_Max"));
            return;
        }

        if (_expCardList.Count == 0)
        {
            Overlay.instance.ActivateToastMessage(TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_Popup_Toast_SelectMaterial"));
            return;
        }

		if (!StaticFunction.CheckGold(levelResultBox.goldCost))
			return;

		// Guids are cast to string only for the rank check; DoLevelUp rebuilds the list with the
		// key type the request takes.
		List<string> guidList = new List<string>();
		for(int i = 0; i < _expCardList.Count; ++i)
		{
			guidList.Add((string)_expCardList[i].guid);
		}

		if(GameManager.instance.playerData.HasOverRankItem(guidList, 4))
		{
			PopupManager.instance.ShowTwobuttonPopup(TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_Popup_YesNo_RankS_Warning"), TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_Common_Yes"), new EventDelegate.Callback(DoLevelUp)
            , TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_Common_No"), null);
		}
		else
		{
			DoLevelUp();
		}
	}

	/// <summary>
	/// Records the material count for the animation and sends the request, whose reply arrives in
	/// OnRecvLevelUp. The material list is left as it is here.
	/// </summary>
	void DoLevelUp()
	{
        List<EquipmentKeyType> guidList = new List<EquipmentKeyType>();
        for (int i = 0; i < _expCardList.Count; ++i)
        {
            guidList.Add(_expCardList[i].guid);
        }

		_extraCardCount = _expCardList.Count;
		MetaNetworkManager.SendLevelUp(new ApiClient.OnRecvHandler(OnRecvLevelUp), _baseEquipIcon.GetEquipData().guid, guidList);
	}
	public void OnShowSortWindow()
	{
		// Passes the inventory box to the sort window before showing it.
		WindowSort sortWindow = WindowManager.instance.GetWindow<WindowSort>();

		sortWindow.SetCheckBoxGroupIndex (_equipInventoryBox);
		sortWindow.SetWindowActive (true);
	}

	public override void ResetUtilWindowOpenState()
	{
		_isActiveInventoryWindow = false;
	}

	/// <summary>
	/// Hides the inventory util window, then the etc inventory window, and returns whether any was
	/// hidden. With hideOnlyFirst it stops after the first one found. saveState only affects the
	/// inventory flag.
	/// </summary>
	public override bool HideUtilWindows(bool saveState, bool hideOnlyFirst)
	{
		bool isWindowChanged = false;

		if(IsActiveWindow<WindowInventory>())
		{
			HideActiveWindow<WindowInventory>();
			isWindowChanged = true;
			if(saveState) _isActiveInventoryWindow = false;

			if(hideOnlyFirst)
				return true;
		}

		if(IsActiveWindow<WindowEtcInventory>())
		{
			HideActiveWindow<WindowEtcInventory>();
			isWindowChanged = true;

			if(hideOnlyFirst)
				return true;
		}


		return isWindowChanged;
	}

	public override void OnEnterWindow(E_MAIN_WINDOW_ID prevWindowID)
	{
		ResetUtilWindowOpenState();
		// Clears the global animation flag so a leftover true value cannot block the back button.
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

	}

	public override void OnClickBackButton()
	{
		// Back is ignored while the animation plays; otherwise an open util window is closed
		// first, and the window is popped only when none was open.
		if(UIHelper.instance.isPlayingDirecting) return;
		if(HideUtilWindows(true, true))
		{
			SetWindowActive(true);
			return;
		}
		TryToPopWindow();
	}

	/// <summary>
	/// Sets the global animation flag, pauses BGM, prepares a hidden equip card under the animation
	/// texture, switches ambient lighting, replaces any earlier smith object with a new instance
	/// routed into directingTextureUi, and shows the texture. Success types 0, 1 and 2 map to
	/// SUCCESS, GREAT and PERFECT; any other value stays NONE.
	/// </summary>
	public void PlayLevelUpDirecting(EquipData resultEquipData, int successType)
	{
		UIHelper.instance.isPlayingDirecting = true;

		SoundManager.instance.PauseBgm(true);

		{
			GameObject cardTemplate = jRes.LoadData<GameObject>("UI/M4_UI/ItemUI/EquipCard");
			if(cardTemplate != null)
			{
				_equipCardGo = NGUITools.AddChild(directingTextureUi.gameObject, cardTemplate);
				if (_equipCardGo != null)
				{
					UIEquipCard equipCard = _equipCardGo.GetComponent<UIEquipCard>();
					if (equipCard != null)
						equipCard.UpdateEquipData(resultEquipData);
					equipCard.ActivateItemUiRenderer(false);
					// The card stays hidden until OpenCardDirecting turns it on.
					_equipCardGo.SetActive(false);
				}
			}
		}

        // Ambient lighting is changed for the animation and set to other fixed values in
        // FinishLevelUpDirecting.
        RenderSettings.ambientLight = new Color(58.0f / 255, 36.0f / 255, 42.0f / 255);
        RenderSettings.ambientIntensity = 1;

		levelUpResult.Init(this, resultEquipData);

		// Destroying a leftover smith object first keeps only one instance alive.
		if (smithDirecting != null)
			Destroy(smithDirecting.gameObject);

		GameObject smithObj = GameObject.Instantiate(_smithPrefab, new Vector3(0, -100, 0), Quaternion.identity) as GameObject;
		if (smithObj != null)
		{
			DirectingTexture smithDirectingTexture = smithObj.GetComponent<DirectingTexture>();
			if (smithDirectingTexture != null)
			{
				smithDirectingTexture.SetTextureTo(directingTextureUi);
			}

			smithDirecting = smithObj.GetComponent<SmithDirecting>();

			if (smithDirecting != null)
			{
                _result = SmithDirecting.Result.NONE;
                switch (successType) {
                    case 0:
                        _result = SmithDirecting.Result.SUCCESS;
                        break;
                    case 1:
                        _result = SmithDirecting.Result.GREAT;
                        break;
                    case 2:
                        _result = SmithDirecting.Result.PERFECT;
                        break;
                }

                smithDirecting.Init(resultEquipData, _extraCardCount, 0, _result, null, levelUpResult.OpenCard);
			}
		}

		// The inventory entry is refreshed with the new data while the animation plays.
		_equipInventoryBox.UpdateListItem (resultEquipData);

		directingTextureUi.gameObject.SetActive(true);
	}

	/// <summary>
	/// Shows the card made in PlayLevelUpDirecting; it must run before FinishLevelUpDirecting
	/// destroys that card.
	/// </summary>
	public void OpenCardDirecting()
	{
		_equipCardGo.SetActive(true);
	}

	/// <summary>
	/// Undoes the animation setup (card, smith object, lighting, flag, BGM), opens the equip info
	/// window comparing _prevEquipData with the new data, spawns a result effect, and refreshes the
	/// screen with the leveled item still as base. When the item reached max level, closing the
	/// info window clears the base through ResetBaseItem.
	/// </summary>
	public void FinishLevelUpDirecting(EquipData equipData)
	{
		if (_equipCardGo != null)
			Destroy(_equipCardGo);

		if (smithDirecting != null)
			Destroy(smithDirecting.gameObject);

        RenderSettings.ambientLight = new Color(135.0f / 255, 106.0f / 255, 106.0f / 255);
        RenderSettings.ambientIntensity = 0.7f;

		UIHelper.instance.isPlayingDirecting = false;

		WindowEquipInfo window = WindowManager.instance.GetWindow<WindowEquipInfo>();
		if (equipData.IsMaxLevel ()) {
			window.onCloseAction = ResetBaseItem;
			window.SetWindowActive (true);
			window.ShowResultInfo (_prevEquipData, equipData, false);
		} else {
			window.SetWindowActive (true);
			window.ShowResultInfo (_prevEquipData, equipData, false);
		}

		// The effect path follows the _result set in PlayLevelUpDirecting; NONE leaves the path
		// empty.
		string path = string.Empty;
		switch (_result) {
		case SmithDirecting.Result.SUCCESS:
			path = "FX/FX_Prefab/UI/FX_levelup_success";
			break;
		case SmithDirecting.Result.GREAT:
			path = "FX/FX_Prefab/UI/FX_levelup_great";
			break;
		case SmithDirecting.Result.PERFECT:
			path = "FX/FX_Prefab/UI/FX_levelup_perfect";
			break;
		}

		GameObject par = jRes.LoadData_FX<GameObject>(path);
		GameObject go = GameObject.Instantiate<GameObject>(par);

		// The effect is parented next to this window and given a unit local transform.
		go.transform.parent = this.transform.parent;
		go.transform.localPosition = Vector3.zero;
		go.transform.localScale = Vector3.one;
		go.transform.localRotation = Quaternion.identity;

		UI_EffectRenderQueue effect = go.AddComponent<UI_EffectRenderQueue> ();
		// The render-queue helper targets the info window's background texture with an added depth
		// of 50.
		effect.targetWidget = window.transform.Find ("BackGround").GetComponentInChildren<UITexture> ();
		effect.addDepth = 50;

		SoundManager.instance.PauseBgm(false);

		RefreshInventoryCount ();
		// SetBaseItem with the updated item also clears the materials that were used up.
		SetBaseItem (equipData);
	}

	void ResetBaseItem()
	{
		SetBaseItem (null);
	}

	/// <summary>
	/// Skipping only sets the smith's finished flag, and does nothing when no smith object exists.
	/// </summary>
	public void OnSkip()
	{
		if (smithDirecting == null)
			return;

		smithDirecting.finished = true;
	}

	public override void OnWindowNeedToUnload()
	{
		// On unload, the village controller is asked to clear its smith directing.
		if (GameManager.instance.villageController != null)
			GameManager.instance.villageController.ClearSmithDirecting();
	}

	// orientation
	private GameObject	_titleBoxObj = null;
	/// <summary>
	/// Layout objects cached in Awake and repositioned or resized by OnOrientationChanged.
	/// </summary>
	private GameObject	_baseBoxObj = null;
	private GameObject	_resultBoxObj = null;
	private GameObject	_bottomBoxObj = null;
	private GameObject	_skipBtnObj = null;
	private UITexture	_backGroundTexture = null;
	private UIScrollBar	_scrollbar = null;
	private UISprite	_baseBG = null;
	private UISprite	_inventoryBG = null;
	/// <summary>
	/// Inventory count label, buy button and item table used by RefreshInventoryCount.
	/// </summary>
	private UILabel		_invenCountLabel = null;
	private UIButton	_buyInventoryBtn = null;
	private ItemTableList _itemTableList = null;

	/// <summary>
	/// Landscape stretches the background to the UI root and places the boxes side by side.
	/// Portrait uses a fixed 1280 by 720 background with a full-width portrait backdrop and stacks
	/// the boxes vertically. Positions go through CalcPosScreenRatio. Afterwards several boxes are
	/// switched off and on, which fires their OnDisable and OnEnable callbacks again, and the stat
	/// box position is updated.
	/// </summary>
	public void OnOrientationChanged()
	{
		if (RotationManager.Instance.isLandscape)
		{
			_backGroundTexture.width = RotationManager.Instance.uirootWidth;
			_backGroundTexture.height = RotationManager.Instance.uirootHeight;

			_titleBoxObj.transform.localPosition	= RotationManager.Instance.CalcPosScreenRatio(-405f, 327f);
			_baseBoxObj.transform.localPosition		= RotationManager.Instance.CalcPosScreenRatio(-392f, 0f);
			_resultBoxObj.transform.localPosition	= RotationManager.Instance.CalcPosScreenRatio(0f, 0f);
			_equipInventoryBox.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(183f, 0f);
			_skipBtnObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(566f, 325f);

			_baseBG.width = 472;
			_inventoryBG.height = 600;

			_backGroundTexture.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0f, 0f);
			_backGroundTexture.transform.Find ("BackGroundPortrait").gameObject.SetActive (false);
		}
		else
		{
			_backGroundTexture.width = 1280;
			_backGroundTexture.height = 720;

			_titleBoxObj.transform.localPosition	= RotationManager.Instance.CalcPosScreenRatio(-112f, 605f);
			_baseBoxObj.transform.localPosition		= RotationManager.Instance.CalcPosScreenRatio(0f, 235f);
			_resultBoxObj.transform.localPosition	= RotationManager.Instance.CalcPosScreenRatio(392f, 240f);
			_equipInventoryBox.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0f, -275f);
			_skipBtnObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(278f, 593f);

			_baseBG.width = 664;
			_inventoryBG.height = 390;

			_backGroundTexture.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0f, 278f);
			_backGroundTexture.transform.Find ("BackGroundPortrait").gameObject.SetActive (true);
			_backGroundTexture.transform.Find ("BackGroundPortrait").GetComponent<UITexture>().width = RotationManager.Instance.uirootWidth;
		}

        _equipInventoryBox.OnOrientationChanged();
        _equipInventoryBox.gameObject.SetActive (false);
        _equipInventoryBox.gameObject.SetActive (true);
		_bottomBoxObj.SetActive (false);
        _bottomBoxObj.SetActive (true);
		_resultBoxObj.SetActive(false);
		_resultBoxObj.SetActive (true);

		if (_levelResultBox != null) {
			UIHelper.instance.UpdateEquipStatPos (_levelResultBox.statBoxObject);
		}
        _baseBoxObj.SetActive(false);
        _baseBoxObj.SetActive(true);
    }
}
