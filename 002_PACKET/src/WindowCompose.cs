/*
 * Runs the item-combining screen. Category check boxes pick an etc-item use type, UpdateGridItem
 * lays that type's composable items into pooled rows of five, and a click selects one base item
 * whose result the ComposeReward panel previews. OnComposeItem checks cost, materials and
 * inventory, asks for confirmation and sends the request. OnRecvComposeItem then applies the
 * server's item and gold totals, shows the gained amount in a popup and advances daily missions.
 * _selectEtcItem and _resultItemID carry state between these steps, and InitCompose resets both
 * whenever the window is entered or resumed.
 */
using System.Collections.Generic;
using UnityEngine;

[WindowPrefab(WindowPrefabPath.M4_UI__WindowUI__WindowCompose)]
public class WindowCompose : BaseMainWindow {
	/// <summary>
	/// Pool of row objects, reused by index across rebuilds; rows are added to it and never
	/// removed.
	/// </summary>
	List<WindowComposeListItem> _composeItemlist = new List<WindowComposeListItem>();
	UIScrollView _composeItemScrollView;
	UIGrid _composeItemGrid;
	ComposeReward _composeReward;

	GameObject _rewardPopupObj;
	UIEtcItemIcon _rewardEtcItem;

	UI_CheckBoxGroup _checkBoxGroup;

	/// <summary>
	/// Icon currently selected as the base item, or null when nothing is selected; its presence
	/// decides whether the compose button is enabled.
	/// </summary>
	UIEtcItemIcon _selectEtcItem;


	/// <summary>
	/// Result item id of the last confirmed request, read back in OnRecvComposeItem to work out the
	/// gained amount.
	/// </summary>
	int _resultItemID = 0;

	UILabel _composeRewardTitleLabel;

	UIButton _composeBtn;
	UILabel _composeLabel;

	GameObject _titleObj;
	GameObject _composeListBox;
	UISprite _composeListBG;
	UISprite _composeRewardBG;
	GameObject _bottomBoxObj;

	UITexture _backGroundTexture;

	public override E_MAIN_WINDOW_ID GetMainWindowID() {
		return E_MAIN_WINDOW_ID.MW_ITEM_COMPOSE;
	}

	public override E_MAIN_WINDOW_GROUP GetMainWindowGroup() {
		return E_MAIN_WINDOW_GROUP.WG_ITEM;
	}

	void Start () {
	
	}

	void Update () {
	
	}
	/// <summary>
	/// Resolves each child by path once. The paths must match the prefab, because a failed Find
	/// makes the following GetComponent throw. The reward panel's gold label lives under BottomBox,
	/// so it is wired into ComposeReward here.
	/// </summary>
	void Awake() {
		if (_backGroundTexture == null) {
			_backGroundTexture = transform.Find("BackGround").GetComponent<UITexture>();
		}
		if (_titleObj == null) {
			_titleObj = transform.Find("TopTitleBox").gameObject;
		}
		if (_composeListBox == null) {
			_composeListBox = transform.Find("ComposeListBox").gameObject;
		}
		if (_composeItemScrollView == null) {
			_composeItemScrollView = transform.Find("ComposeListBox/Scroll View").GetComponent<UIScrollView>();
		}
		if (_composeItemGrid == null) {
			_composeItemGrid = transform.Find("ComposeListBox/Scroll View/Grid").GetComponent<UIGrid>();
		}
		if (_composeReward == null) {
			_composeReward = transform.Find("ComposeReward").GetComponent<ComposeReward>();
			_composeReward.goldCostLabel = transform.Find("BottomBox/GoldCostBox/LabelNeedGold").GetComponent<UILabel>();
		}
		if (_composeRewardTitleLabel == null) {
			_composeRewardTitleLabel = transform.Find("ComposeReward/LabelTitleBox/LabelTitle").GetComponent<UILabel>();
		}
		if (_composeListBG == null) {
			_composeListBG = transform.Find("ComposeListBox/BackGround").GetComponent<UISprite>();
		}
		if (_composeRewardBG == null) {
			_composeRewardBG = transform.Find("ComposeReward/BackGround").GetComponent<UISprite>();
		}
		if (_bottomBoxObj == null) {
			_bottomBoxObj = transform.Find("BottomBox").gameObject;
		}
		if (_rewardPopupObj == null) {
			_rewardPopupObj = transform.Find("PopupReward").gameObject;
		}
		if(_rewardEtcItem == null) {
			// Clears the slot before adding a fresh icon, so the slot holds one reward icon;
			// passing null switches off hold events.
			NGUITools.DestroyChildren(this.transform.Find("PopupReward/Window/ItemSlot"));
			GameObject obj = StaticFunction.AddEtcIcon(transform.Find("PopupReward/Window/ItemSlot").gameObject, null);
			_rewardEtcItem = obj.GetComponent<UIEtcItemIcon>();
			_rewardEtcItem.AddHoldEvent(null);
		}
		if(_checkBoxGroup == null) {
			_checkBoxGroup = transform.Find("ComposeListBox/CategoryBox").GetComponent<UI_CheckBoxGroup>();
			// A category change calls back into UpdateCheckBox.
			_checkBoxGroup.UpdateState = UpdateCheckBox;
		}
		if (_composeBtn == null) {
			_composeBtn = transform.Find("BottomBox/ButtonCompose").GetComponent<UIButton>();
		}
		if (_composeLabel == null) {
			_composeLabel = transform.Find("BottomBox/ButtonCompose/LabelCompose").GetComponent<UILabel>();
		}


	}


	/// <summary>
	/// Subscribes and applies the current layout at once, since the orientation may have changed
	/// while the window was disabled. OnDisable removes the handler, so re-enabling does not
	/// register it twice.
	/// </summary>
	private void OnEnable() {
		RotationManager.Instance.OnOrientationChanged += OnOrientationChanged;
		OnOrientationChanged();
	}

	private void OnDisable() {
		RotationManager.Instance.OnOrientationChanged -= OnOrientationChanged;
	}

	public override void Init( object init ) {
	}

	/// <summary>
	/// Shared reset for entering and resuming. It clears the selection and the pending result,
	/// hides the reward popup, greys out the compose button, rebuilds the grid and passes -1 so the
	/// reward panel shows no item.
	/// </summary>
	void InitCompose() {
		_selectEtcItem = null;
		_resultItemID = 0;

		_rewardPopupObj.gameObject.SetActive(false);
		_composeBtn.isEnabled = false;
		_composeLabel.color = Color.gray;

		UpdateGridItem();
		_composeReward.UpdateItem( -1 );
	}

	public override void OnClickBackButton() {
		TryToPopWindow();
	}

	public override void OnEnterWindow( E_MAIN_WINDOW_ID prevWindowID ) {
		InitCompose();
	}

	public override void OnResumeWindow( E_MAIN_WINDOW_ID prevWindowID ) {
		InitCompose();
	}

	void UpdateGridItem() {
		// Reapplies the current check-box index as the starting state before that index is read
		// below.
		_checkBoxGroup.SetStartingState(_checkBoxGroup.GetSelectCheckBoxIndex());
		
		// The selected check-box index is offset by 4 to form the use type. Only Jewel, Mether and
		// Dranium change the title, so any other value keeps the previous text.
		EtcItemUseType type = (EtcItemUseType)( 4 + _checkBoxGroup.GetSelectCheckBoxIndex() );
		switch(type) {
			case EtcItemUseType.Jewel:
			_composeRewardTitleLabel.SetTextByLocalizedString("GameUI_WindowCompose_JewelMix");
			break;
			case EtcItemUseType.Mether:
			_composeRewardTitleLabel.SetTextByLocalizedString("GameUI_WindowCompose_MetherMix");
			break;
			case EtcItemUseType.Dranium:
			_composeRewardTitleLabel.SetTextByLocalizedString("GameUI_WindowCompose_DraniumMix");
			break;
		}

		// Hides every pooled row first, so rows left over from a longer list in another category
		// do not stay visible.
		for(int i = 0; i < _composeItemlist.Count; ++i)
		{
			_composeItemlist[i].gameObject.SetActive(false);
		}

		var composeList = TableManager.instance.GetTable<ItemTableList>().composetableList.GetEnumerator();

		int ListMax = 5;
		WindowComposeListItem setItem = null;
		List<int> Items = new List<int>();
		int count = 0;
		// Collects matching item ids and fills a row each time five have gathered, then clears the
		// buffer for the next row. For example, 10 matching ids fill rows 0 and 1. If a row cannot
		// be created, the loop stops.
		while(composeList.MoveNext()) 
		{
			if(composeList.Current.Value.useType != type) { continue; }

			Items.Add(composeList.Current.Key);
			if(Items.Count == ListMax)
			{
				GetWindowComposeListItem(count, out setItem);
				if(setItem == null) { break; }
				else 
				{
					setItem.SetComposeListItem(Items);
					setItem.gameObject.SetActive(true);
					Items.Clear();
					count++;
				}
			}
		}
		
		// Reposition lays out the newly activated rows, and ResetPosition scrolls back to the
		// start.
		_composeItemGrid.Reposition();
		_composeItemScrollView.ResetPosition();
	}

	/// <summary>
	/// Returns the pooled row at nIndex. Past the pool's end, it instantiates the list-row prefab
	/// under the grid, adds the row component and appends it to the pool. It yields null when the
	/// prefab fails to load, which UpdateGridItem uses to stop.
	/// </summary>
	void GetWindowComposeListItem(int nIndex, out WindowComposeListItem listItem) {
		if(nIndex < _composeItemlist.Count) { listItem = _composeItemlist[nIndex]; return; }

		GameObject obj = jRes.LoadData<GameObject>("UI/M4_UI/ScrollViewItem/ComposItemList");
		if(obj) {
			GameObject newObj = NGUITools.AddChild(_composeItemGrid.gameObject, obj);
			listItem = newObj.AddComponent<WindowComposeListItem>();
			_composeItemlist.Add(listItem);

		}
		else { listItem = null; }
	}


	/// <summary>
	/// A category switch rebuilds the rows, so any selection is dropped and the reward panel is
	/// cleared with -1.
	/// </summary>
	public void UpdateCheckBox() {
		UpdateGridItem();
		if(_selectEtcItem != null) {
			_selectEtcItem.SetActiveSelectIcon(false);
			_selectEtcItem = null;
			_composeReward.UpdateItem(-1);
		}
	}

	
	/// <summary>
	/// Toggles selection in three cases. With no selection, the clicked icon is selected. Clicking
	/// the selected icon deselects it and passes -1 to the reward panel. Clicking another icon
	/// moves the mark to it. The compose button is enabled, with a white label, exactly when an
	/// icon ends up selected.
	/// </summary>
	public void OnClickItem(GameObject ob) {
		
		UIEtcItemIcon iconItem = ob.GetComponent<UIEtcItemIcon>();
		
		// Items whose id ends in the digit 5 are refused with a toast before the selection
		// changes; id 2045 gives 5 and is rejected, while 2044 passes.
		int itemrarity = iconItem.GetItemData().itemId % 10;

		if(itemrarity == 5) {
			Overlay.instance.ActivateToastMessage(TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_Popup_Toast_ComposMax"));
		return;

		}
		
		int itemId = iconItem.GetItemData().itemId;

		if(_selectEtcItem == null) {
			_composeBtn.isEnabled = true;
			_composeLabel.color = Color.white;
			iconItem.SetActiveSelectIcon(true);
			_selectEtcItem = iconItem;
			itemId = iconItem.GetItemData().itemId;
		}
		else if(_selectEtcItem != null && _selectEtcItem == iconItem) {
			_composeBtn.isEnabled = false;
			_composeLabel.color = Color.gray;
			_selectEtcItem.SetActiveSelectIcon(false);
			_selectEtcItem = null;
			itemId = -1;
		}
		else {
			_composeBtn.isEnabled = true;
			_composeLabel.color = Color.white;
			
			_selectEtcItem.SetActiveSelectIcon(false);
			iconItem.SetActiveSelectIcon(true);
			
			_selectEtcItem = iconItem;
			itemId = iconItem.GetItemData().itemId;
		}

		_composeReward.UpdateItem(itemId);
		
	}


	/// <summary>
	/// Checks run in order, and each failure stops the call with a toast: no selection, base item
	/// rarity 5, a make count of zero or less, then gold. The confirmation is shown only after the
	/// inventory check also passes.
	/// </summary>
	public void OnComposeItem() {

		if ( _selectEtcItem == null ) {
			return;
		}

		ItemData baseItemData = _composeReward.GetBaseEtcItemData();
		
		if(baseItemData.GetItemTable().rarity == 5) {
			Overlay.instance.ActivateToastMessage(TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_Popup_Toast_ComposeMax"));
			return;
		}
		
		if(_composeReward.GetMakeCount() <= 0 ) {
			Overlay.instance.ActivateToastMessage(TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_Popup_Toast_NotEnoughMaterial"));
			return;
		}

		ComposeTable currCompose = TableManager.instance.GetTable<ItemTableList>().GetComposeTable(baseItemData.itemId);
		
		// Total cost scales with the batch: a goldCost of 100 and a make count of 3 fail when 300
		// exceeds the player's gold.
		if( currCompose.goldCost * _composeReward.GetMakeCount() > GameManager.instance.playerData.gold )
		{
			Overlay.instance.ActivateToastMessage(TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_Popup_Toast_NotEnoughGold"));
			return;
		}
		
		
		if(!StaticFunction.CheckInventoryRemain(ItemType.Etc, 0, true)) {
			return; 
		}


		string[] baseItemName = TableManager.instance.GetTable<String2Table>().GetItemStringData(baseItemData.GetItemTable().nameStringID);

		
		EtcItemTable resultItemInfo = TableManager.instance.GetTable<ItemTableList>().GetEtcItem(currCompose.resultItemID);
		string[] resultItemName = TableManager.instance.GetTable<String2Table>().GetItemStringData(resultItemInfo.nameStringID);

		// The localized template takes the base name, the material total, the result name and the
		// result total. With materialItemCount 3, resultItemCount 1 and a make count of 2, it
		// names 6 materials for 2 results.
		string msg = TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_Popup_YesNo_Compose");

		msg = string.Format(msg, baseItemName[0], currCompose.materialItemCount * _composeReward.GetMakeCount(),
		                    resultItemName[0], currCompose.resultItemCount * _composeReward.GetMakeCount());

		// Stored before the request so the callback knows which item to measure.
		_resultItemID = currCompose.resultItemID;

		PopupManager.instance.ShowTwobuttonPopup(msg, TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_Common_Yes"),
		                                         delegate() {
			MetaNetworkManager.SendComposeItem(OnRecvComposeItem, baseItemData.itemId, _composeReward.GetMakeCount());
			return;
		},
		                                         TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_Common_No"),null);
		
	}
	
	public void OnRecvComposeItem(object req, ApiClient client) {

		MetaNetworkManager.Log( client.debugLogString );

		Overlay.instance.DeactivateLoadingIndicatorReq(req);
		
		// The request object is cast to PktComposeItem to reach the server's response.
		PktComposeItem compose = (PktComposeItem)req;

		// The previous count must be read before the update loop below writes the server's totals
		// into player data. The popup shows the difference, so a prior 3 and a reported 7 shows 4.
		// A result item missing from the inventory counts as 0. If the result id is absent from
		// the response list, itemCount is left unassigned.
		ItemData composeItem = GameManager.instance.playerData.GetEtcItemData(_resultItemID);
		int prevItemCount = composeItem != null ? composeItem.itemCount : 0;

		ItemData resultItemData = new ItemData();
		resultItemData.itemId = _resultItemID;

		for(int i = 0; i < compose.response.UpdateItemList.Count; ++i) {
			if(compose.response.UpdateItemList[i].itemId == _resultItemID) {
				resultItemData.itemCount = compose.response.UpdateItemList[i].itemCount - prevItemCount;
				break;
			}
		}

		// Server values replace local state: each updated item, then the gold total, then a flag
		// asking player data to refresh.
		for(int i = 0; i < compose.response.UpdateItemList.Count; ++i) {
			GameManager.instance.playerData.AddEtcItemData( compose.response.UpdateItemList[i] );
		}
		GameManager.instance.playerData.UpdateGold(compose.response.Gold);
		GameManager.instance.playerData.needToUpdate = true;
		
		// Rebuilding the grid shows the new counts. The reward panel is refreshed for the same
		// base item, so its make count reflects the spent materials.
		UpdateGridItem();
		ShowRewardPopup(resultItemData);

		_composeReward.UpdateItem(_composeReward.GetBaseEtcItemData().itemId);
		if(_selectEtcItem != null) {
			// Only the selection marker is hidden. _selectEtcItem keeps its reference, so the
			// compose button stays enabled for the same base item.
			_selectEtcItem.gameObject.transform.Find("IconSelect").gameObject.SetActive(false);
		}



		EtcItemTable etcItemInfo = TableManager.instance.GetTable<ItemTableList>().GetEtcItem(resultItemData.itemId);
		// Story_Clear here means no matching compose mission. A Jewel, Mether or Dranium result
		// advances its own mission and the general Item_Compose mission by 1 each, and the hud
		// badge is refreshed after each when the hud exists.
		DailyMissionType dailyMissionType = DailyMissionType.Story_Clear;

		switch(etcItemInfo.useType) {
		case EtcItemUseType.Jewel:
			dailyMissionType = DailyMissionType.Gem_Compose;
			break;
		case EtcItemUseType.Mether:
			dailyMissionType = DailyMissionType.Mether_Compose;
			break;
		case EtcItemUseType.Dranium:
			dailyMissionType = DailyMissionType.Dranium_Compose;
			break;
		}

		
		if(dailyMissionType != DailyMissionType.Story_Clear) {
			GameManager.instance.playerData.UpdatePlayerDailyMissionDataOfType(dailyMissionType, 1);
			
			if(VillageHud.instance != null)
			{
				VillageHud.instance.RefreshNewItemCountOnButton_DailyMission();
			}
			
			GameManager.instance.playerData.UpdatePlayerDailyMissionDataOfType(DailyMissionType.Item_Compose, 1);
			if(VillageHud.instance != null)
			{
				VillageHud.instance.RefreshNewItemCountOnButton_DailyMission();
			}
			
		}
	}
	
	/// <summary>
	/// The icon's own count label is hidden because the popup's separate count label shows the
	/// gained amount instead of the inventory total.
	/// </summary>
	void ShowRewardPopup(ItemData data) {
		_rewardEtcItem.GetItemCountLabel().gameObject.SetActive(false);
		_rewardEtcItem.UpdateItemData(data);
		string[] rewardStringName = TableManager.instance.GetTable<String2Table>().GetItemStringData(data.GetItemTable().nameStringID);
		_rewardPopupObj.transform.Find("Window/RewardItemName").GetComponent<UILabel>().SetTextTag(data.GetItemTable().nameStringID + "(name)", rewardStringName[0]);
		_rewardPopupObj.transform.Find("Window/RewardItemCount").GetComponent<UILabel>().SetTextByLocalizedString("GameUI_Common_Count", data.itemCount);
		_rewardPopupObj.gameObject.SetActive(true);
	}

	/// <summary>
	/// Switches between the landscape and portrait layouts. Positions go through
	/// CalcPosScreenRatio, while the sizes are set directly. The portrait branch also shows an
	/// extra background sized to the UI root width.
	/// </summary>
	public void OnOrientationChanged() {
		if(RotationManager.Instance.isLandscape) {
			_backGroundTexture.width = RotationManager.Instance.uirootWidth;
			_backGroundTexture.height = RotationManager.Instance.uirootHeight;			
			_titleObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-405f, 327f);
			_composeListBox.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(185f, 0f);
			_composeReward.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-391.6f, 0f);
			_composeListBG.height = 595;
			_composeRewardBG.width = 475;
			_backGroundTexture.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0f, 0f);
			_backGroundTexture.transform.Find("BackGroundPortrait").gameObject.SetActive(false);
		}
		else {
			_backGroundTexture.width = 1280;
			_backGroundTexture.height = 720;			
			_titleObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-112,605);
			_composeListBox.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0, -390);
			_composeReward.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0, 230);
			_composeListBG.height = 380;
			_composeRewardBG.width = 664;
			_backGroundTexture.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0f, 278f);
			_backGroundTexture.transform.Find("BackGroundPortrait").gameObject.SetActive(true);
			_backGroundTexture.transform.Find("BackGroundPortrait").GetComponent<UITexture>().width = RotationManager.Instance.uirootWidth;
		}
		// Deactivating and then reactivating each container re-runs OnDisable and OnEnable on the
		// components beneath it after the layout change.
		_composeListBox.gameObject.SetActive(false);
		_composeListBox.gameObject.SetActive(true);

		_composeReward.gameObject.SetActive(false);
		_composeReward.gameObject.SetActive(true);

		_bottomBoxObj.gameObject.SetActive(false);
		_bottomBoxObj.gameObject.SetActive(true);

	}
}
