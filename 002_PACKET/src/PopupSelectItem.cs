/*
 * A popup that lets the player pick one reward from a pickup ticket's list and then spend the
 * ticket on it. Show builds one grid icon per table row and records each row with its selection
 * highlight in _pickupDataList. onClickSelectItem toggles the choice by UniqueID and mirrors the
 * chosen reward into one of three preview slots. OnBuyItem sends a use-ticket request for the
 * chosen UniqueID. OnRecvUseTicket adds the returned items to the player's inventory and refreshes
 * the related UI. Show and onClickSelectItem use the components that Awake finds by path.
 */
using System.Collections.Generic;
using UnityEngine;

[PopupPrefab(PopupPrefabPath.M4_UI__PopupUI__PopSelectItem)]
public class PopupSelectItem : BasePopup
{
	private UIScrollView _scrollView;
	private UIGrid _grid;
	private UIEquipIcon _equipIcon;
	private UIAvatarIcon _avatarIcon;
	private UIEtcItemIcon _etcItemIcon;
	private int _itemID;
	/// <summary>
	/// 0 means nothing is selected, and OnBuyItem does nothing while it is 0.
	/// </summary>
	private int _selectedUniqueID;
	/// <summary>
	/// Holds one entry per table row in table order, pairing the row with the highlight object of
	/// its grid icon.
	/// </summary>
	private List<PickupData> _pickupDataList = new List<PickupData>();

	public override void Init(object init)
	{
	}

	public override void Close()
	{
	}

	private void Awake()
	{
		// Children are found by fixed paths in the prefab, so renaming or moving a child makes
		// GetComponent run on a null Transform and throw.
		if (_scrollView == null)
		{
			_scrollView = transform.Find("Window/Scroll View").GetComponent<UIScrollView>();
		}
		if (_grid == null)
		{
			_grid = transform.Find("Window/Scroll View/Grid").GetComponent<UIGrid>();
		}
		if (_equipIcon == null)
		{
			_equipIcon = transform.Find("Window/ItemSlot/EquipIcon").GetComponent<UIEquipIcon>();
		}
		if (_avatarIcon == null)
		{
			_avatarIcon = transform.Find("Window/ItemSlot/AvatarIcon").GetComponent<UIAvatarIcon>();
		}
		if (_etcItemIcon == null)
		{
			_etcItemIcon = transform.Find("Window/ItemSlot/EtcIcon").GetComponent<UIEtcItemIcon>();
		}
		UIButton uIButton = transform.Find("Window/BtnBuy").GetComponent<UIButton>();
		// A handler is added only when the button has none, so a handler already set on the prefab
		// is kept and the delegate is not doubled.
		if (uIButton != null && uIButton.onClick.Count == 0)
		{
			// NGUI's EventDelegate binds the method by name, so renaming OnBuyItem breaks this
			// binding without a compile error.
			uIButton.onClick.Add(new EventDelegate(this, "OnBuyItem"));
		}
		UIButton uIButton2 = transform.Find("Window/BtnCancel").GetComponent<UIButton>();
		if (uIButton2 != null && uIButton2.onClick.Count == 0)
		{
			uIButton2.onClick.Add(new EventDelegate(this, "OnClose"));
		}
	}

	private void OnClose()
	{
		PopupManager.instance.OnClickCancelButton();
	}

	private void IconDisable()
	{
		_equipIcon.gameObject.SetActive(false);
		_avatarIcon.gameObject.SetActive(false);
		_etcItemIcon.gameObject.SetActive(false);
	}

	public void Show(ItemData itemData)
	{
		// Stored so that OnBuyItem can send this ticket's id.
		_itemID = itemData.itemId;
		// The popup is reused, so the old selection, preview icons, entries and grid children are
		// cleared before the new list is built.
		_selectedUniqueID = 0;
		IconDisable();
		_pickupDataList.Clear();
		_grid.DeleteAllChild();
		// The rows come from the pickup table, looked up by the ticket item's gachaTable.
		List<PickupTicketData> pickupTicketInfoList = TableManager.instance.GetTable<PickUpTicketInfoTable>().GetPickupTicketInfoList(itemData.GetItemTable().gachaTable);
		for (int i = 0; i < pickupTicketInfoList.Count; i++)
		{
			PickupData pickupData = new PickupData();
			pickupData.info = pickupTicketInfoList[i];
			// A row of any other reward type still gets a list entry, but no icon and no highlight
			// object.
			switch (pickupTicketInfoList[i].RewardType)
			{
			case DailyMissionRewardType.EquipItem:
			{
				EquipData equipData = new EquipData(pickupTicketInfoList[i].RewardID);
				equipData.count = pickupTicketInfoList[i].RewardCount;
				UIEquipIcon component = StaticFunction.AddEquipIcon(_grid.gameObject, equipData, IconDisplayType.RARITY).GetComponent<UIEquipIcon>();
				// Each click passes the row's UniqueID to onClickSelectItem, which is also bound
				// by name.
				component.AddClickEvent(new EventDelegate(this, "onClickSelectItem"), pickupTicketInfoList[i].UniqueID);
				pickupData.SelectIconObj = component.selectObj;
				// Adding UIDragScrollView lets a drag that starts on an icon scroll the view.
				UIDragScrollView component4 = component.GetComponent<UIDragScrollView>();
				if (component4 == null)
				{
					component.gameObject.AddComponent<UIDragScrollView>();
				}
				break;
			}
			case DailyMissionRewardType.AvatarItem:
			{
				AvatarData avatarData = new AvatarData(pickupTicketInfoList[i].RewardID);
				avatarData.count = pickupTicketInfoList[i].RewardCount;
				UIAvatarIcon component2 = StaticFunction.AddAvatarIcon(_grid.gameObject, avatarData, IconDisplayType.RARITY).GetComponent<UIAvatarIcon>();
				component2.AddClickEvent(new EventDelegate(this, "onClickSelectItem"), pickupTicketInfoList[i].UniqueID);
				pickupData.SelectIconObj = component2.selectObj;
				UIDragScrollView component5 = component2.GetComponent<UIDragScrollView>();
				if (component5 == null)
				{
					component2.gameObject.AddComponent<UIDragScrollView>();
				}
				break;
			}
			case DailyMissionRewardType.EtcItem:
			{
				ItemData itemData2 = new ItemData(pickupTicketInfoList[i].RewardID, pickupTicketInfoList[i].RewardCount);
				UIEtcItemIcon component3 = StaticFunction.AddEtcIcon(_grid.gameObject, itemData2, IconDisplayType.RARITY).GetComponent<UIEtcItemIcon>();
				component3.AddClickEvent(new EventDelegate(this, "onClickSelectItem"), pickupTicketInfoList[i].UniqueID);
				// The highlight for etc icons is found by the child name "IconSelect", not through
				// a selectObj field.
				pickupData.SelectIconObj = component3.transform.Find("IconSelect").gameObject;
				UIDragScrollView component6 = component3.GetComponent<UIDragScrollView>();
				if (component6 == null)
				{
					component3.gameObject.AddComponent<UIDragScrollView>();
				}
				break;
			}
			}
			_pickupDataList.Add(pickupData);
		}
		// The grid is laid out once after every child is added, and then the scroll view goes back
		// to its start.
		_grid.Reposition();
		_scrollView.ResetPosition();
		base.gameObject.SetActive(true);
	}

	/// <summary>
	/// Clears all preview slots first. If another entry is clicked, the old highlight is hidden and
	/// the new one is shown in a single pass. Example: with 5 selected, a click on 7 hides 5, shows
	/// 7 and previews 7's reward. A second click on 7 hides its highlight and resets the selection
	/// to 0, and the preview stays empty.
	/// </summary>
	private void onClickSelectItem(int uniqueID)
	{
		IconDisable();
		if (_selectedUniqueID != uniqueID)
		{
			PickupData pickupData = null;
			for (int i = 0; i < _pickupDataList.Count; i++)
			{
				PickupData pickupData2 = _pickupDataList[i];
				if (_selectedUniqueID == pickupData2.info.UniqueID)
				{
					pickupData2.SelectIconObj.SetActive(false);
				}
				else if (uniqueID == pickupData2.info.UniqueID)
				{
					pickupData2.SelectIconObj.SetActive(true);
					pickupData = pickupData2;
				}
			}
			_selectedUniqueID = uniqueID;
			// This assumes the clicked id matched an entry in the loop, which holds for the ids
			// bound in Show.
			switch (pickupData.info.RewardType)
			{
			case DailyMissionRewardType.EquipItem:
			{
				EquipData equipData = new EquipData(pickupData.info.RewardID);
				equipData.count = pickupData.info.RewardCount;
				_equipIcon.UpdateEquipData(equipData, IconDisplayType.RARITY);
				_equipIcon.gameObject.SetActive(true);
				break;
			}
			case DailyMissionRewardType.AvatarItem:
			{
				AvatarData avatarData = new AvatarData(pickupData.info.RewardID);
				avatarData.count = pickupData.info.RewardCount;
				_avatarIcon.UpdateAvatarData(avatarData);
				_avatarIcon.gameObject.SetActive(true);
				break;
			}
			case DailyMissionRewardType.EtcItem:
			{
				ItemData itemData = new ItemData(pickupData.info.RewardID, pickupData.info.RewardCount);
				_etcItemIcon.UpdateItemData(itemData);
				_etcItemIcon.gameObject.SetActive(true);
				break;
			}
			}
			return;
		}
		// The same entry was clicked again, so it is deselected.
		PickupData pickupData3 = _pickupDataList.Find((PickupData x) => x.info.UniqueID == uniqueID);
		if (pickupData3 != null)
		{
			pickupData3.SelectIconObj.SetActive(false);
		}
		_selectedUniqueID = 0;
	}

	private void OnBuyItem()
	{
		if (_selectedUniqueID != 0)
		{
			// The manager is told about the OK first, then one ticket is sent with the chosen
			// UniqueID.
			PopupManager.instance.OnClickOkButton();
			MetaNetworkManager.SendUseTicket(OnRecvUseTicket, _itemID, 1, _selectedUniqueID);
		}
	}

	/// <summary>
	/// Adds each returned item to the etc inventory and marks it as new. It refreshes the etc
	/// inventory window, clears the loading indicator tied to this request and updates the village
	/// mail list when the village HUD exists. Last, it shows a one-button notice.
	/// </summary>
	public void OnRecvUseTicket(object req, ApiClient client)
	{
		MetaNetworkManager.Log(client.debugLogString);
		PktUseTicket pktUseTicket = (PktUseTicket)req;
		List<JsonItem> itemData = pktUseTicket.response.ItemData;
		for (int i = 0; i < itemData.Count; i++)
		{
			GameManager.instance.playerData.AddEtcItemData(new ItemData(itemData[i]));
			NavigatorManager.Instance.AddNewEtcItem(itemData[i].ItemID);
		}
		WindowEtcInventory window = WindowManager.instance.GetWindow<WindowEtcInventory>();
		window.UpdateInventory();
		Overlay.instance.DeactivateLoadingIndicatorReq(req);
		if (VillageHud.instance != null)
		{
			VillageHud.instance.UpdateMailList();
		}
		PopupManager.instance.ShowOnebuttonPopupLocalized(string.Empty, "GameUI_Minigame_Msg_Take_Gift", "GameUI_Common_Ok", null);
	}

	/// <summary>
	/// Pairs a pickup table row with the highlight object of its icon, so selection can be toggled
	/// by UniqueID.
	/// </summary>
	private class PickupData
	{
		public PickupTicketData info;

		public UnityEngine.GameObject SelectIconObj;
	}
}
