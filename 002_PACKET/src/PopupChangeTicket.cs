/*
 * Shows a popup that exchanges one etc item for a single default gacha ticket, whose id comes from
 * the GeneralSetting table. Awake connects the buttons and fills in the target ticket's icon and
 * description. The caller must call SetChangeTicketInfo before the change button is used, because
 * OnChangeTicket sends the item id held by the "before" icon. When the server responds,
 * OnRecvChangeTicket grants the returned items, refreshes the inventory, closes the popup and
 * opens a reward window.
 */
using UnityEngine;
using System.Collections.Generic;

public class PopupChangeTicket : MonoBehaviour
{
	private UIEtcItemIcon _beforeEtcItemIcon;
	public	UIEtcItemIcon beforeEtcItemIcon
	{
		get
		{
			if(null == _beforeEtcItemIcon)
			{
				// The lookup happens on first access only, and the result is cached for later
				// calls.
				_beforeEtcItemIcon = transform.Find("Window/ItemBoxBefore/EtcIcon").GetComponent<UIEtcItemIcon>();
			}
			return _beforeEtcItemIcon;
		}
	}

	private UIEtcItemIcon _afterEtcItemIcon;
	public	UIEtcItemIcon afterEtcItemIcon
	{
		get
		{
			if(null == _afterEtcItemIcon)
			{
				_afterEtcItemIcon = transform.Find("Window/ItemBoxAfter/EtcIcon").GetComponent<UIEtcItemIcon>();
			}
			return _afterEtcItemIcon;
		}
	}

	private ItemData _afterItemData;
	private ItemData afterItemData
	{
		get
		{
			if(null == _afterItemData)
			{
				// The target ticket is built once with a count of 1 and then reused for the label,
				// the icon and the reward window.
				_afterItemData = new ItemData(TableManager.instance.GetTable<GeneralSetting>().default_gacha_ticket_id, 1);
			}
			return _afterItemData;
		}
	}

	private UILabel _itemInfoLabel;
	private UILabel itemInfoLabel
	{
		get
		{
			if(_itemInfoLabel == null)
			{
				_itemInfoLabel = transform.Find("Window/LabelItemInfo").GetComponent<UILabel>();
			}
			return _itemInfoLabel;
		}
	}

	private void Awake()
	{
		UIButton changeButton = transform.Find("Window/BottomBtnBox/BtnChange").GetComponent<UIButton>();
		changeButton.onClick.Add(new EventDelegate(this, "OnChangeTicket"));

		UIButton closeButton = transform.Find("BtnClose").GetComponent<UIButton>();
		closeButton.onClick.Add(new EventDelegate(this, "OnClose"));

		itemInfoLabel.text = string.Format(TableManager.instance.GetStringData("GameUI_ChangeTicketInfo"), afterItemData.GetNameString());

		afterEtcItemIcon.UpdateItemData(afterItemData);
		// The count label is hidden because an exchange always involves exactly one item on each
		// side.
		afterEtcItemIcon.GetItemCountLabel().gameObject.SetActive(false);
	}

	public void SetChangeTicketInfo(ItemData beforeItem)
	{
		beforeEtcItemIcon.UpdateItemData(beforeItem);
		beforeEtcItemIcon.GetItemCountLabel().gameObject.SetActive(false);
	}

	public void OnClose()
	{
		gameObject.SetActive(false);
	}

	public void OnChangeTicket()
	{
		// The request asks to exchange quantity 1 of the item currently shown in the "before"
		// icon.
		MetaNetworkManager.SendExchangeTicketGacha(OnRecvChangeTicket, beforeEtcItemIcon.GetItemData().itemId, 1);
	}

	private void OnRecvChangeTicket(System.Object req, ApiClient client)
	{
		MetaNetworkManager.Log(client.debugLogString);

		PktExchangeTicketGacha pkt = (PktExchangeTicketGacha)req;

		List<JsonItem> itemList = pkt.response.ItemData;
		for(int i = 0 ; i < itemList.Count ; ++i)
		{
			GameManager.instance.playerData.AddEtcItemData(new ItemData(itemList[i]));
			// Each granted item is also flagged as new in the navigator.
			NavigatorManager.Instance.AddNewEtcItem(itemList[i].ItemID);
		}

		WindowEtcInventory windowEtcInventory = WindowManager.instance.GetWindow<WindowEtcInventory>();
		windowEtcInventory.UpdateInventory();

		gameObject.SetActive(false);

		WindowRewardOne windowReward = WindowManager.instance.GetWindow<WindowRewardOne>();
		// The reward window shows the configured ticket with a count of 1, not the item list from
		// the response.
		windowReward.InitReward(DailyMissionRewardType.EtcItem, afterItemData.itemId, 1);
		windowReward.SetWindowActive(true);
			
		Overlay.instance.DeactivateLoadingIndicatorReq(req);
	}
}
