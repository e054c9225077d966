/*
 * Runs the equipment break screen: a base slot with one chosen piece of equipment, four material
 * slots that preview its break rewards and gold cost, and an inventory box to choose from. Awake
 * caches child UI by path and builds the material icons; Init or SetBaseItem picks the equipment,
 * looks up its reward row and refreshes the preview and the inventory. The break button goes
 * through the static DoEquipBreak, which checks bag room, confirms with a popup and sends the
 * request. OnRecvBreakEquipment applies the reply to player data, refreshes affected characters
 * and open windows and shows the reward window. While enabled, the layout follows rotation events.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

[WindowPrefab(WindowPrefabPath.M4_UI__WindowUI__WindowEquipBreak)]
public class WindowEquipBreak : BaseMainWindow
{
	private UILabel _goldCostLabel;

	private UIEquipIcon _baseEquipIcon;
	private EquipData _equipData;
	/// <summary>
	/// Reward row of the current base equipment, looked up by its break reward group; null when
	/// there is no base or it has no base table.
	/// </summary>
	EquipBreakRewardData _equipBreakData;
	private GameObject _baseMsgBoxObj;
	private GameObject _baseStatObj;
	/// <summary>
	/// Material slot objects and their icons, indexed 0 to 3 for the scene's Slot1 to Slot4.
	/// </summary>
	private GameObject[] _rewardMeterialObj;
	private UIEtcItemIcon[] _rewardMeterialEtcItemIcon;
	/// <summary>
	/// Per-slot pickup effects, created on first use by PlaySlotEffect and hidden again in
	/// OnDisable.
	/// </summary>
	private GameObject[] _slotFX;
	private bool _isActiveEtcInventory;
	private ItemMenuType _lastMeterCoreType;

	private EquipInventoryBox _equipInventoryBox;

	private UIButton _equipBreakBtn;
	private UILabel _equipBreakLabel;
	private UIButton _sortBtn;

	private GameObject _titleObj;
	private GameObject _baseObj;
	private UISprite _baseBackGroundSprite;
	private GameObject _bottomBoxObj;
	UITexture _backGroundTexture;

	private UILabel _invenCountLabel;
	private UIButton _buyInventoryBtn;
	private ItemTableList _itemTableList;

	List<ItemKeyType> _selectList = new List<ItemKeyType>();
	System.Text.StringBuilder cachedString = new System.Text.StringBuilder();

	public override E_MAIN_WINDOW_ID GetMainWindowID()
	{
		return E_MAIN_WINDOW_ID.MW_EQUIP_BREAK;
	}

	public override E_MAIN_WINDOW_GROUP GetMainWindowGroup()
	{
		return E_MAIN_WINDOW_GROUP.WG_ITEM;
	}

	void Start()
	{
	}

	void Update()
	{
	}

	/// <summary>
	/// Subscribes to rotation and applies the current orientation at once, so the layout is right
	/// before any rotation event arrives; Awake has run by then, so the cached references exist.
	/// </summary>
	private void OnEnable()
	{
		RotationManager.Instance.OnOrientationChanged += OnOrientationChanged;

		OnOrientationChanged();
	}

	/// <summary>
	/// Undoes OnEnable: hides running slot effects, clears the new-item markers, unsubscribes from
	/// rotation so a later enable does not add a second handler, and drops the base selection from
	/// the inventory box.
	/// </summary>
	private void OnDisable()
	{
		if (_slotFX != null)
		{
			for (int i = 0; i < _slotFX.Length; i++)
			{
				if (_slotFX[i] != null)
				{
					_slotFX[i].SetActive(false);
				}
			}
		}

		NavigatorManager.Instance.DeleteNewEquipItem();
		NavigatorManager.Instance.DeleteNewAvatarItem();

		// 화면 회전 이벤트 제거
		RotationManager.Instance.OnOrientationChanged -= OnOrientationChanged;
		_equipInventoryBox.ClearBaseEquipData();

	}

	/// <summary>
	/// Every lookup is guarded by a null check, so cached references are kept and handlers are not
	/// bound a second time.
	/// </summary>
	void Awake()
	{
		if (_backGroundTexture == null)
		{
			_backGroundTexture = this.transform.Find("BackGround").GetComponent<UITexture>();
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
			_baseBackGroundSprite = this.transform.Find("BaseBox/BackGround").GetComponent<UISprite>();
		}

		if (_bottomBoxObj == null)
		{
			_bottomBoxObj = transform.Find("BottomBox").gameObject;
		}

		if (_baseEquipIcon == null)
		{
			_baseEquipIcon = transform.Find("BaseBox/BaseSlot/BaseSlot/EquipIcon").GetComponent<UIEquipIcon>();
			_baseEquipIcon.AddClickEvent(new EventDelegate(this, "OnBaseItemClick"));
		}

		if (_baseMsgBoxObj == null)
		{
			_baseMsgBoxObj = transform.Find("BaseBox/MsgBox").gameObject;
		}

		if (_baseStatObj == null)
		{
			_baseStatObj = transform.Find("BaseBox/StatBox").gameObject;
		}

		if (_equipInventoryBox == null)
		{
			_equipInventoryBox = transform.Find("InventoryBox").GetComponent<EquipInventoryBox>();
		}

		if (_goldCostLabel == null)
		{
			_goldCostLabel = transform.Find("BaseBox/GoldCostBox/LabelNeedGold").GetComponent<UILabel>();
		}

		if (_rewardMeterialObj == null)
		{
			// UpdateCurrentEquipBreakReward fills these in order, one per reward entry with a
			// nonzero ID and positive count, so a reward row may hold at most four such entries.
			_rewardMeterialObj = new GameObject[4];
			_rewardMeterialEtcItemIcon = new UIEtcItemIcon[4];

			for (int i = 0; i < _rewardMeterialObj.Length; i++)
			{
				// Slot names are 1-based, so index 0 finds Slot1.
				_rewardMeterialObj[i] = transform.Find(string.Format("BaseBox/MaterialBox/MeterialSlotBox/Slot{0}", i + 1)).gameObject;
				GameObject etcObj = NGUITools.AddChild(_rewardMeterialObj[i], jRes.LoadData<GameObject>("UI/M4_UI/ItemUI/EtcIcon", "None"));
				etcObj.name = string.Format("EtcReward{0}", i + 1);

				// The icon's own count label is hidden because the reward amount goes in the
				// slot's CountBox/Count label.
				etcObj.transform.Find("LabelItemCount").gameObject.SetActive(false);

				_rewardMeterialEtcItemIcon[i] = etcObj.GetComponent<UIEtcItemIcon>();
			}
		}

		if (_slotFX == null)
		{
			_slotFX = new GameObject[4];
		}

		if (_equipBreakBtn == null)
		{
			_equipBreakBtn = transform.Find("BottomBox/ButtonEquipBreak").GetComponent<UIButton>();
			// EventDelegate.Set replaces any handlers already on the button instead of adding to
			// them.
			EventDelegate.Set(_equipBreakBtn.onClick, new EventDelegate(OnEquipBreak));
		}


		if (_equipBreakLabel == null)
		{
			_equipBreakLabel = transform.Find("BottomBox/ButtonEquipBreak/Label").GetComponent<UILabel>();
		}

		if (_invenCountLabel == null)
		{
			_invenCountLabel = transform.Find("BottomBox/InvenCountBox/Count").GetComponent<UILabel>();
		}

		if (_buyInventoryBtn == null)
		{
			_buyInventoryBtn = transform.Find("BottomBox/ButtonBuyInven").GetComponent<UIButton>();
			EventDelegate.Set(_buyInventoryBtn.onClick, new EventDelegate(OnBuyInventory));
		}

		if (_sortBtn == null)
		{
			_sortBtn = transform.Find("BottomBox/ButtonSort").GetComponent<UIButton>();
			EventDelegate.Set(_sortBtn.onClick, new EventDelegate(OnShowSortWindow));
		}

		if (_itemTableList == null)
		{
			_itemTableList = TableManager.instance.GetTable<ItemTableList>();
		}

	}

	private void OnBuyInventory()
	{
		// 인벤토리 구매
		UIHelper.instance.ShowPopupBuyInventory(INVENTORY_TYPE.ETC, RefreshInventoryCount);
	}

	/// <summary>
	/// SetBaseItem only enables the button when equipment is set, so _equipData is expected to be
	/// non-null here.
	/// </summary>
	private void OnEquipBreak()
	{
		DoEquipBreak(_equipBreakData, _equipData.guid);
	}

	/// <summary>
	/// Static so other windows can start a break. A null reward row does nothing. Each reward entry
	/// with a nonzero ID and positive count whose item the player does not yet hold needs a new bag
	/// slot, so inventory room is checked once per such kind and the method returns on the first
	/// failure. For example, rewards of items A and B with only A held give one check, for B. The
	/// request is sent only from the popup's Yes callback.
	/// </summary>
	public static void DoEquipBreak(EquipBreakRewardData ebrd, EquipmentKeyType equipGUID)
	{
		if (ebrd != null)
		{
			// 가방에 같은 종류의 재료아이템 종류별로 인벤토리 공간이 필요하다.
			int i;
			for (i = 0; i < ebrd.m_EtcRewardIDs.Count; i++)
			{
				int etcItemID = ebrd.m_EtcRewardIDs[i];
				// Counts are read at the same index as IDs; the two lists are parallel.
				int rewardCnt = ebrd.m_EtcRewardCounts[i];

				if (etcItemID != 0 && rewardCnt > 0)
				{
					ItemData data = GameManager.instance.playerData.itemDataList.Find(x => x.itemId == etcItemID);

					if (data == null)
					{
						if (false == StaticFunction.CheckInventoryRemain(ItemType.Etc, 0, true))
						{
							return;
						}
					}
				}
			}

			EventDelegate.Callback ed = () =>
		   {
			   // The reply is handled by OnRecvBreakEquipment, which does not depend on this
			   // window still being open.
			   MetaNetworkManager.SendBreakEquipment(OnRecvBreakEquipment, equipGUID);
		   };

			PopupManager.instance.ShowTwobuttonPopupLocalized("GameUI_Popup_YesNo_EquipBreak", "GameUI_Common_Yes", ed, "GameUI_Common_No", null);
		}
	}

	/// <summary>
	/// Applies a break reply to local state. The loading indicator is cleared before the error
	/// check, so it also goes away on error; an error reply changes nothing else.
	/// </summary>
	public static void OnRecvBreakEquipment(object req, ApiClient client)
	{
		MetaNetworkManager.Log(client.debugLogString);

		Overlay.instance.DeactivateLoadingIndicatorReq(req);
		PktBreakEquipment pktBreakEquipment = (PktBreakEquipment)req;
		JsonBreakEquipment res = pktBreakEquipment.response;
		if (!pktBreakEquipment.IsError())
		{
			WindowEquipBreak windowEquipBreak = null;
			// The break window is only refreshed if it is the current main window when the reply
			// arrives.
			if (WindowManager.instance.GetCurrentMainWindowID() == E_MAIN_WINDOW_ID.MW_EQUIP_BREAK)
			{
				windowEquipBreak = WindowManager.instance.GetCurrentMainWindow() as WindowEquipBreak;
			}

			PlayerData pd = GameManager.instance.playerData;
			pd.UpdateGold(pktBreakEquipment.response.Gold);
			pd.needToUpdate = true;

			List<int> rewardEtcKeyList = new List<int>();
			List<int> rewardEtcCoundList = new List<int>();

			// Each reward amount is the server's new total minus the count held locally, taken
			// before AddEtcItemData stores the new total. Held 5 with a new total of 8 gives a
			// reward of 3; an item not held with a total of 4 gives 4. Totals that did not rise
			// are not listed as rewards.
			if (0 < res.UpdateItemList.Count)
			{
				for (int i = 0; i < res.UpdateItemList.Count; i++)
				{
					int etcItemID = res.UpdateItemList[i].ItemID;
					int currentCnt = res.UpdateItemList[i].ItemCount;
					ItemData itemData = GameManager.instance.playerData.GetEtcItemData(etcItemID);
					if (itemData != null)
					{
						currentCnt -= itemData.itemCount;
					}

					if (currentCnt > 0)
					{
						rewardEtcKeyList.Add(etcItemID);
						rewardEtcCoundList.Add(currentCnt);
					}

					GameManager.instance.playerData.AddEtcItemData(new ItemData(res.UpdateItemList[i]));
					NavigatorManager.Instance.AddNewEtcItem(res.UpdateItemList[i].ItemID);
				}
			}

			// Collects, without duplicates, the characters wearing any of the equipment named in
			// the reply, so each is refreshed only once below.
			bool needRefreshCharacterEquip = false;
			List<CharacterKeyType> changedCharacterList = new List<CharacterKeyType>();
			List<string> currequipKeyList = new List<string>();
			int idx;
			for (idx = 0; idx < pktBreakEquipment.response.EquipmentData.Count; idx++)
			{
				currequipKeyList.Add((string)pktBreakEquipment.response.EquipmentData[idx].guid);
			}

			if (GameManager.instance.playerData.HasCharacterEquipItem(currequipKeyList))
			{
				needRefreshCharacterEquip = true;

				for (idx = 0; idx < currequipKeyList.Count; idx++)
				{
					for (int j = 0; j < GameManager.instance.playerData.inventoryEquipItemList.Count; j++)
					{
						if (GameManager.instance.playerData.inventoryEquipItemList[j].guid == (EquipmentKeyType)currequipKeyList[idx] &&
							GameManager.instance.playerData.inventoryEquipItemList[j].characterGUID != CharacterKeyType.DefaultValue)
						{
							// 착용된 장비이면서, 추후에 갱신이 필요한 캐릭터 인 경우
							if (changedCharacterList.Contains(GameManager.instance.playerData.inventoryEquipItemList[j].characterGUID) == false)
							{
								changedCharacterList.Add(GameManager.instance.playerData.inventoryEquipItemList[j].characterGUID);
							}
						}
					}
				}
			}

			// Each piece is unequipped using the local data before AddEquipData replaces it with
			// the server's entry.
			for (int i = 0; i < pktBreakEquipment.response.EquipmentData.Count; i++)
			{
				WindowCharacterEquip_New.UnEquipItem(GameManager.instance.playerData.GetEquipData(pktBreakEquipment.response.EquipmentData[i]._guid));

				GameManager.instance.playerData.AddEquipData(pktBreakEquipment.response.EquipmentData[i]);
			}

			if (needRefreshCharacterEquip == true)
			{
				CharacterData currentSelCharData = null;
				CharacterData currentMainCharData = null;
				// Simulation mode uses the selected nest character and has no main character to
				// refresh.
				if (GameTestProperty.bSimulationMode)
				{
					currentSelCharData = GameManager.instance.playerData.GetSelectedNestCharacterData();
				}
				else
				{
					currentSelCharData = GameManager.instance.playerData.GetSelectedCharacterData();
					currentMainCharData = GameManager.instance.playerData.GetCharacterData(GameManager.instance.playerData.mainCharacterGUID);
				}

				for (int i = 0; i < changedCharacterList.Count; i++)
				{
					if (currentSelCharData != null && currentSelCharData.GUID == changedCharacterList[i])
					{
						currentSelCharData.OnChangedEquip();
					}

					// The main character is only notified when it differs from the selected one,
					// so one character never gets OnChangedEquip twice.
					if (currentMainCharData != null && (currentSelCharData == null || currentMainCharData.GUID != currentSelCharData.GUID) && currentMainCharData.GUID == changedCharacterList[i])
					{
						currentMainCharData.OnChangedEquip();
					}

					if (GameTestProperty.bSimulationMode && currentSelCharData != null && currentSelCharData.GUID == changedCharacterList[i])
					{
						WindowCharacterEquip_New.IsEquipChanged = true;
					}
				}
			}

			if (windowEquipBreak != null)
			{
				windowEquipBreak.RemoveCurrentBase();
				windowEquipBreak.RefreshInventoryCount();
			}

			if (WindowManager.instance.GetCurrentMainWindowID() == E_MAIN_WINDOW_ID.MW_CHARACTER_EQUIP)
			{
				WindowCharacterEquip_New windowCharEquip = WindowManager.instance.GetCurrentMainWindow() as WindowCharacterEquip_New;
				windowCharEquip.OnEquipBreakSuccess();
			}

			// The reward window is shown even when no reward amount rose, with empty lists.
			WindowReward windowReward = WindowManager.instance.GetWindow<WindowReward>();
			windowReward.SetEquipBreakReward(rewardEtcKeyList, rewardEtcCoundList);
			windowReward.SetWindowActive(true);
		}
	}

	/// <summary>
	/// Removes the broken equipment from the inventory list, then clears the base slot, which also
	/// disables the break button.
	/// </summary>
	private void RemoveCurrentBase()
	{
		_equipInventoryBox.RemoveItem(_equipData, null);
		SetBaseItem(null);
	}

	/// <summary>
	/// Shows the equipment count against the maximum, e.g. "37/100", and hides the buy button when
	/// the item table returns -1 for the next purchase after the number already bought.
	/// </summary>
	public void RefreshInventoryCount()
	{
		_invenCountLabel.text = string.Format("{0}/{1}", GameManager.instance.playerData.inventoryEquipItemList.Count, GameManager.instance.playerData.GetMaxEquipInventoryCnt());

		int buyNextId = _itemTableList.GetInventoryNextShopID(INVENTORY_TYPE.EQUIP, GameManager.instance.playerData.buyInventoryData.GetData(INVENTORY_TYPE.EQUIP).buycnt);

		_buyInventoryBtn.gameObject.SetActive(buyNextId != -1);
	}


	/// <summary>
	/// Creates the slot's effect on first use, parented to the slot and drawn relative to the
	/// slot's sprite.
	/// </summary>
	private void PlaySlotEffect(int index)
	{
		if (_slotFX[index] == null)
		{
			GameObject slotObj = transform.Find(string.Format("BaseBox/MaterialBox/MeterialSlotBox/Slot{0}", index + 1)).gameObject;
			_slotFX[index] = NGUITools.AddChild(slotObj, jRes.LoadData_FX<GameObject>("FX/FX_Prefab/UI/Item_get_UI"));
			UI_EffectRenderQueue rq = _slotFX[index].GetComponent<UI_EffectRenderQueue>();
			rq.targetWidget = slotObj.GetComponent<UISprite>();
		}

		// Turning an active effect off first makes the SetActive(true) below enable it again, so a
		// repeated call replays the effect.
		if (_slotFX[index].activeSelf)
		{
			_slotFX[index].SetActive(false);
		}

		_slotFX[index].SetActive(true);
	}

	public override void Close()
	{
	}



	/// <summary>
	/// Opens the screen with the given equipment (or null) and does the full inventory load instead
	/// of a refresh.
	/// </summary>
	public void Init(EquipData data)
	{
		SetBaseItem(data, true);
		RefreshInventoryCount();
	}

	/// <summary>
	/// Central update for the base selection: sets the reward row, button state, base icon or
	/// empty-slot message, stats and the inventory box, then redraws the reward preview. The gold
	/// label set to "0" here is overwritten by UpdateCurrentEquipBreakReward.
	/// </summary>
	public void SetBaseItem(EquipData data, bool isInit = false)
	{
		_equipData = data;
		if (_equipData != null && _equipData.equipBaseTable != null)
		{
			_equipBreakData = TableManager.instance.GetTable<EquipBreakRewardTable>().GetEquipBreakReward(_equipData.equipBaseTable.breakRewardGroup);
		}
		else
		{
			_equipBreakData = null;
		}


		_goldCostLabel.text = "0";
		if (data == null)
		{
			_equipBreakBtn.isEnabled = false;
			_equipBreakLabel.color = Color.gray;
			_baseEquipIcon.gameObject.SetActive(false);
			_baseMsgBoxObj.gameObject.SetActive(true);
			_baseStatObj.gameObject.SetActive(false);
			_equipInventoryBox.Init(ItemMenuType.EQUIP_BREAK, null);
		}
		else
		{
			_equipBreakBtn.isEnabled = true;
			_equipBreakLabel.color = Color.white;
			_baseEquipIcon.UpdateEquipData(data, IconDisplayType.RARITY);
			_baseEquipIcon.gameObject.SetActive(true);
			_baseMsgBoxObj.gameObject.SetActive(false);
			_baseStatObj.gameObject.SetActive(true);
			_equipInventoryBox.Init(ItemMenuType.EQUIP_BREAK, data);
			UIHelper.instance.UpdateEquipStatInfo(_baseStatObj, _equipData, null);
		}
		UpdateCurrentEquipBreakReward();

		// On init the inventory is loaded with every filter set to all; otherwise the current list
		// is only refreshed.
		if (isInit)
		{
			_equipInventoryBox.SetEquipInventoryItem(
				WindowSort.FilterCharacterClassType_ALL, FilterCharacterEquipParts.ALL, FilterElementalType.ALL, IconDisplayType.RARITY, 0L, true);
		}
		else
		{
			_equipInventoryBox.RefreshInventory();
		}


	}

	/// <summary>
	/// Clicking a filled base slot clears the selection; an empty icon is ignored.
	/// </summary>
	public void OnBaseItemClick(GameObject obj)
	{
		UIEquipIcon item = obj.GetComponent<UIEquipIcon>();

		if (item == null) return;
		if (item.GetEquipData() == null) return;

		SetBaseItem(null);
	}

	public void OnShowSortWindow()
	{
		// 정렬 필터 창 활성화
		var windowSort = WindowManager.instance.GetWindow<WindowSort>();
		windowSort.SetCheckBoxGroupIndex(_equipInventoryBox);
		windowSort.SetWindowActive(true);
	}

	/// <summary>
	/// The N0 format adds group separators for the current culture, e.g. 12345 becomes "12,345" in
	/// en-US.
	/// </summary>
	public void UpdateGoldCost(int price)
	{
		_goldCostLabel.text = string.Format("{0:N0}", price);
	}

	/// <summary>
	/// First empties all four slots, then fills them in order, skipping entries with a zero ID or a
	/// count of zero or less, so filled slots stay packed at the front. IDs [0, 7, 9] with counts
	/// [0, 2, 1] put item 7 ×2 in Slot1 and item 9 ×1 in Slot2, leaving Slot3 and Slot4 empty.
	/// Items not held are shown with a zero-count ItemData so the icon can still draw.
	/// </summary>
	public void UpdateCurrentEquipBreakReward()
	{
		// 재료 아이템 셋팅
		// 기본정보 비움.
		int i;
		for (i = 0; i < _rewardMeterialObj.Length; i++)
		{
			_rewardMeterialEtcItemIcon[i].UpdateItemData((ItemData)null);
			_rewardMeterialObj[i].transform.Find("CountBox/Count").GetComponent<UILabel>().text = "0";
		}

		int goldCost = 0;
		if (_equipBreakData != null)
		{
			int j = 0;
			for (i = 0; i < _equipBreakData.m_EtcRewardIDs.Count; i++)
			{
				int etcItemID = _equipBreakData.m_EtcRewardIDs[i];
				int rewardCnt = _equipBreakData.m_EtcRewardCounts[i];

				if (etcItemID != 0 && rewardCnt > 0)
				{
					ItemData etcData = GameManager.instance.playerData.GetEtcItemData(etcItemID);
					if (etcData == null)
					{
						etcData = new ItemData(etcItemID, 0);
					}

					_rewardMeterialEtcItemIcon[j].UpdateItemData(etcData);
					_rewardMeterialObj[j].transform.Find("CountBox/Count").GetComponent<UILabel>().text = rewardCnt.ToString("N0");
					j++;
				}
			}

			// With no reward row the cost stays 0.
			goldCost = _equipBreakData.m_GoldCost;
		}

		SetBreakCostLabel(goldCost);
	}

	private void SetBreakCostLabel(int cost)
	{
		_goldCostLabel.text = cost.ToString("N0");
	}

	/// <summary>
	/// 해당장비가 파괴 가능한지 체크
	/// 파괴 보상 그룹이 없는 장비
	/// 착용중인 장비
	/// 잠금 장비
	/// 에 대해 제한을 건다
	/// </summary>
	public static bool CanBreakEquipment(EquipData data)
	{
		// The "NONE" group is compared after ToUpper, so "none" or "None" also blocks the break; a
		// null or empty group blocks it too.
		if (data == null)
		{
			return false;
		}

		if (data.equipBaseTable == null || string.IsNullOrEmpty(data.equipBaseTable.breakRewardGroup) || data.equipBaseTable.breakRewardGroup.ToUpper() == "NONE")
		{
			return false;
		}

		// 착용중 확인
		if (data.characterGUID.IsValid() || data.IsLock)
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// Clears the remembered state of the helper window when this screen is entered.
	/// </summary>
	public override void ResetUtilWindowOpenState()
	{
		_isActiveEtcInventory = false;
		_lastMeterCoreType = ItemMenuType.NONE;
	}

	/// <summary>
	/// Only WindowEtcInventory is handled; the result tells whether anything was hidden, and
	/// saveState clears the remembered open flag.
	/// </summary>
	public override bool HideUtilWindows(bool saveState, bool hideOnlyFirst)
	{
		// 창이 여러개 열려 있을 수 있기 때문에 hideOnlyFirst 이 false 인 경우를 대비해서
		// 숨기기의 대상과 조건에 유의할 것.
		bool ret = false;
		if (IsActiveWindow<WindowEtcInventory>())
		{
			HideActiveWindow<WindowEtcInventory>();
			ret = true;
			if (saveState)
			{
				_isActiveEtcInventory = false;
			}
			if (hideOnlyFirst)
			{
				return true;
			}
		}

		return ret;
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
	}

	/// <summary>
	/// A back press first closes an open helper window and keeps this screen active; only when none
	/// was open does it leave the screen.
	/// </summary>
	public override void OnClickBackButton()
	{
		if (HideUtilWindows(true, true))
		{
			SetWindowActive(true);
			return;
		}
		TryToPopWindow();
	}

	/// <summary>
	/// Landscape sizes the background to the UI root; portrait uses a fixed 1280×720 background
	/// plus a portrait overlay stretched to the root width. Offsets go through CalcPosScreenRatio,
	/// so they follow the screen ratio rather than fixed pixels.
	/// </summary>
	public void OnOrientationChanged()
	{
		if (RotationManager.Instance.isLandscape)
		{
			_backGroundTexture.width = RotationManager.Instance.uirootWidth;
			_backGroundTexture.height = RotationManager.Instance.uirootHeight;

			// TitleBox
			_titleObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-405f, 327f);

			//InventoryBox
			_equipInventoryBox.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(183f, 0f);

			// BaseBox
			_baseObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-392f, 0f);
			_baseBackGroundSprite.width = 472;

			// BackGround
			_backGroundTexture.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0f, 0f);
			_backGroundTexture.transform.Find("BackGroundPortrait").gameObject.SetActive(false);

		}
		else
		{
			_backGroundTexture.width = 1280;
			_backGroundTexture.height = 720;

			// TitleBox
			_titleObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-112f, 605f);

			//InventoryBox
			_equipInventoryBox.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0f, -275f);

			// BaseBox
			_baseObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0f, 235f);
			_baseBackGroundSprite.width = 664;

			// BackGround
			_backGroundTexture.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0f, 278f);
			_backGroundTexture.transform.Find("BackGroundPortrait").gameObject.SetActive(true);
			_backGroundTexture.transform.Find("BackGroundPortrait").GetComponent<UITexture>().width = RotationManager.Instance.uirootWidth;
		}

		_equipInventoryBox.OnOrientationChanged();

		// Turning each box off and on makes components under it run OnDisable and OnEnable again,
		// re-applying what they set up there for the new layout.
		_equipInventoryBox.gameObject.SetActive(false);
		_equipInventoryBox.gameObject.SetActive(true);

		_bottomBoxObj.gameObject.SetActive(false);
		_bottomBoxObj.gameObject.SetActive(true);

		_baseObj.SetActive(false);
		_baseObj.SetActive(true);

		// Stat positions are updated after the boxes are active again.
		UIHelper.instance.UpdateEquipStatPos(_baseStatObj);

	}
}
