/*
 * Shows the player's gift mailbox as a scrolling list and claims gifts from it, either one at a
 * time or all together, through server requests. Opening the window checks the local mail list and
 * may ask the server for a fresh one. The Update loop rebuilds the list only when the isUpdateGift
 * flag is set. Claim responses credit currencies and items to the shared player data, then open a
 * reward popup and request the mail list again. That response sets the flag, so the list is
 * rebuilt on the next frame.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[WindowPrefab(WindowPrefabPath.M4_UI__WindowUI__WindowGift)]
public class WindowGift : BaseSubWindow
{
	public Transform windowTransform;
	public GameObject giftItemPrefab;
	public GameObject listViewGameObject;
	public UIScrollBar scrollbar;

	/// <summary>
	/// Dirty flag polled every frame by Update. Starting true means the list is built on the first
	/// frame after the window becomes active.
	/// </summary>
	private bool isUpdateGift = true;

	/// <summary>
	/// "-1" means no single-gift claim is pending. While it holds a GUID, further OnGiftOK calls
	/// send nothing until OnRecvMailReceive resets it.
	/// </summary>
	private string _receiveGUID = "-1";
	/// <summary>
	/// Mails being claimed, kept so showReceiveInfo can choose and fill a reward popup once the
	/// server answers.
	/// </summary>
	private List<MailData> _receiveMailDataList = new List<MailData>();

	private UIButton _btnAllReceive;
	private Dictionary<string, GameObject> _emptyMessageObjectDic;

	private UILabel _giftCountLabel;
	private ListView _listView;

	public void SetUpdateGift(bool state)
	{
		isUpdateGift = state;
	}

	void Awake()
	{
		// The click handler is bound by method name through EventDelegate, so renaming
		// OnAllGiftReceive would silently detach the button.
		_btnAllReceive = transform.Find("Window/BtnAllReceive").GetComponent<UIButton>();
		if (_btnAllReceive != null) {
			_btnAllReceive.onClick.Add( new EventDelegate(this, "OnAllGiftReceive") );
		}
		
		if (_giftCountLabel == null) {
			_giftCountLabel = transform.Find("Window/CountBox/Label").GetComponent<UILabel>();
		}
		
		_emptyMessageObjectDic = StaticFunction.GetEmptyMessageObjectForListView(gameObject);
	}

	void OnEnable() {
		if(VillageHud.instance != null && VillageHud.instance.GetVillageHudUI() != null)
		{
			VillageHud.instance.GetVillageHudUI().SetMainMenuButtonGroupState(WindowPrefabPath.M4_UI__WindowUI__WindowGift, true);
		}

		_giftCountLabel.text = string.Empty;

		// Clears any claim left pending from an earlier session so a new OnGiftOK can send its
		// request.
		_receiveGUID = "-1";
		List<MailData> mailDataList = GameManager.instance.playerData.mailDataList;
		DateTime curDate = DateTime.Now;
		// If any unopened mail is past its EndTime, the local list is stale. The method asks the
		// server for a fresh list and returns early. OnRecvMailList then sets the label, the
		// button and the rebuild flag instead of the code below.
		for(int i = 0;i< mailDataList.Count;i++)
		{
			if (mailDataList[i].Opened == 0 && curDate > DateTime.Parse(mailDataList[i].EndTime))
			{
				MetaNetworkManager.SendMailList(OnRecvMailList);
				return;
			}
		}

		if ( _btnAllReceive != null ) {
			_btnAllReceive.isEnabled = (GameManager.instance.playerData.mailDataList.Count == 0) ? false : true;
		}

		// A guest with an empty local list also fetches from the server rather than showing an
		// empty box.
		if((MetaNetworkManager.E_AuthType)PlatformManager.Instance.GetAuthType() == MetaNetworkManager.E_AuthType.GUEST &&  mailDataList.Count == 0)
		{
			MetaNetworkManager.SendMailList(OnRecvMailList);
			return;
		}


		UILabelExtensions.SetTextByLocalizedString(_giftCountLabel, "GameUI_GiftBox_Count", GameManager.instance.playerData.mailTotalCount);
		isUpdateGift = true;
	}

	void OnDisable()
	{
		if(VillageHud.instance != null && VillageHud.instance.GetVillageHudUI() != null)
		{
			VillageHud.instance.GetVillageHudUI().SetMainMenuButtonGroupState(WindowPrefabPath.M4_UI__WindowUI__WindowGift, false);
		}
		
	}

	void Update()
	{
		// Checked every frame. SetListView clears the flag, so the rebuild runs once per request.
		if(isUpdateGift)
		{
			SetListView(GameManager.instance.playerData.mailDataList);
		}
	}

	public override void Close()
	{
		
	}

	public void UpdateGiftList()
	{
		isUpdateGift = true;
	}

	public void UpdateMailList()
	{
		MetaNetworkManager.SendMailList(OnRecvMailList);
	}

	public void OnCloseButton()
	{
		isUpdateGift = true;
		SetWindowActive(false);
	}

	/// <summary>
	/// Before claiming, the method checks that the inventory has room for each kind of reward the
	/// mail carries. If a check fails, the whole window is deactivated and nothing is sent. For etc
	/// items, room is checked only for an ItemID the player does not already own.
	/// </summary>
	public void OnGiftOK(GiftItemData data)
	{
		// Cleared first, so a claim refused for lack of room leaves no entries that a later
		// showReceiveInfo would display.
		_receiveMailDataList.Clear();
		if(data.info.Equipments.Count > 0)
		{
			if(StaticFunction.CheckInventoryRemain(ItemType.Equip,0,true) == false)
			{
				gameObject.SetActive(false);
				return;
			}
		}
		if(data.info.Avatars.Count > 0)
		{
			if( StaticFunction.CheckInventoryRemain(ItemType.Avatar,0,true) == false)
			{
				gameObject.SetActive(false);
				return;
			}
		}
		if(data.info.Items.Count > 0)
		{
			for(int i = 0 ; i < data.info.Items.Count ; ++i)
			{
				if((GameManager.instance.playerData.itemDataList.Find(x => x.itemId == data.info.Items[i].ItemID) == null) &&
				   (StaticFunction.CheckInventoryRemain(ItemType.Etc,0,true) == false))
				{
					gameObject.SetActive(false);
					return;
				}
			}
		}

		GLog.Debug.Log("OnGiftOK : " + data.info.GUID);
		// Only the first click is sent while a claim is in flight. Example: the GUID changes from
		// "-1" to the mail's GUID, and the request is sent. Later clicks see a non-"-1" value and
		// are dropped until the response resets it.
		if(_receiveGUID == "-1")
		{
			_receiveGUID = data.info.GUID;
			_receiveMailDataList.Add(data.info);
			MetaNetworkManager.SendMailReceive(OnRecvMailReceive, data.info.GUID);
		}
	}

	public void OnAllGiftReceive()
	{
		// The local list is copied before the request, because OnRecvMailAllReceive deletes all
		// local mail before showReceiveInfo reads this copy.
		_receiveMailDataList.Clear();

		if(GameManager.instance.playerData.mailDataList.Count == 0)
		{
			return;
		}

		for(int i = 0 ; i < GameManager.instance.playerData.mailDataList.Count; i ++)
		{
			_receiveMailDataList.Add( GameManager.instance.playerData.mailDataList[i] );
		}

		MetaNetworkManager.SendMailAllReceive(OnRecvMailAllReceive);
	}

	/// <summary>
	/// Applies a single-claim response. Each currency is added only when its amount is positive.
	/// Each granted item, equipment piece or avatar is stored and also flagged as new for the
	/// navigator. Then the claimed mail is removed locally, the reward popup opens, and the mail
	/// list is fetched again.
	/// </summary>
	private void OnRecvMailReceive(System.Object req, ApiClient client)
	{
		MetaNetworkManager.Log ( client.debugLogString );
		Overlay.instance.DeactivateLoadingIndicatorReq (req);

		PktMailReceive pkt = (PktMailReceive)req;
		JsonMailReceive product = pkt.response;

		PlayerData playerData = GameManager.instance.playerData;
		if(0 < product.Gold)
		{
			playerData.UpdateGold(product.Gold);
		}

		if(0 < product.Cash)
		{
			playerData.UpdatePayCash(product.Cash);
        }

        if(0 < product.Free_cash)
        {
            playerData.UpdateFreeCash(product.Free_cash);
        }

		if(0 < product.AdventurePoint)
		{
			playerData.UpdateAdventurePoint(product.AdventurePoint);
		}

		if(0 < product.Crystal)
		{
			playerData.UpdateCrystal(product.Crystal);
		}

		if(0 < product.HonorMedal)
		{
			playerData.UpdateHonorMetal(product.HonorMedal);
		}

		if(0 < product.ItemData.Count)
		{
            for(int i = 0;i < product.ItemData.Count;i++)
            {
				GameManager.instance.playerData.AddEtcItemData(new ItemData(product.ItemData[i]));
				NavigatorManager.Instance.AddNewEtcItem(product.ItemData[i].ItemID);
            }
		}

		if(0 < product.EquipmentData.Count)
		{
			for(int i = 0;i < product.EquipmentData.Count;i++)
			{
				GameManager.instance.playerData.AddEquipData(product.EquipmentData[i]);
				NavigatorManager.Instance.AddNewEquipItem(product.EquipmentData[i].guid);
			}
		}

		if(0 < product.AvatarData.Count)
		{
			for(int i = 0;i < product.AvatarData.Count;i++)
			{
				GameManager.instance.playerData.AddAvatarData(product.AvatarData[i]);
				NavigatorManager.Instance.AddNewAvatarItem(product.AvatarData[i].guid);
			}
		}

		// Removes the claimed mail locally and reopens the window to new single claims.
		if( _receiveGUID != "-1" )
		{
			playerData.DeleteMailData( _receiveGUID );
			_receiveGUID = "-1";
		}
		
		playerData.needToUpdate = true;

		// 장비 or 에바타가 들어온 경우 버튼 알림이 갱신되어야 한다.
		if(0 < product.EquipmentData.Count || 0 < product.AvatarData.Count)
		{
			MainMenuButtonGroup mbg = WindowManager.instance.GetWindow<MainMenuButtonGroup>();
			if (mbg != null)
			{
				mbg.UpdateNavigatorIcon();
			}
		}

		showReceiveInfo();

		UpdateMailList();
	}

	/// <summary>
	/// Same crediting steps as OnRecvMailReceive. The difference is that all local mail is deleted
	/// at once rather than a single GUID.
	/// </summary>
	private void OnRecvMailAllReceive(System.Object req, ApiClient client)
	{
		MetaNetworkManager.Log ( client.debugLogString );
		Overlay.instance.DeactivateLoadingIndicatorReq (req);

		PktMailAllReceive pkt = (PktMailAllReceive)req;
		JsonMailAllReceive product = pkt.response;

		PlayerData playerData = GameManager.instance.playerData;
		if(0 < product.Gold)
		{
			playerData.UpdateGold(product.Gold);
		}
		
		if(0 < product.Cash)
		{
			playerData.UpdatePayCash(product.Cash);
		}

        if(0 < product.Free_cash)
        {
            playerData.UpdateFreeCash(product.Free_cash);
        }

		if(0 < product.AdventurePoint)
		{
			playerData.UpdateAdventurePoint(product.AdventurePoint);
		}

		if(0 < product.Crystal)
		{
			playerData.UpdateCrystal(product.Crystal);
		}

		if(0 < product.HonorMedal)
		{
			playerData.UpdateHonorMetal(product.HonorMedal);
		}

		if(0 < product.ItemData.Count)
		{
            for(int i = 0;i < product.ItemData.Count;i++)
            {
				GameManager.instance.playerData.AddEtcItemData(new ItemData(product.ItemData[i]));
				NavigatorManager.Instance.AddNewEtcItem(product.ItemData[i].ItemID);
            }
		}
		
		if(0 < product.EquipmentData.Count)
		{
			for(int i = 0;i < product.EquipmentData.Count;i++)
			{
				GameManager.instance.playerData.AddEquipData(product.EquipmentData[i]);
				NavigatorManager.Instance.AddNewEquipItem(product.EquipmentData[i].guid);
			}
		}
		
		if(0 < product.AvatarData.Count)
		{
			for(int i = 0;i < product.AvatarData.Count;i++)
			{
				GameManager.instance.playerData.AddAvatarData(product.AvatarData[i]);
				NavigatorManager.Instance.AddNewAvatarItem(product.AvatarData[i].guid);
			}
		}

		playerData.DeleteMailDataAll();
		
		playerData.needToUpdate = true;

		if(0 < product.EquipmentData.Count || 0 < product.AvatarData.Count)
		{
			MainMenuButtonGroup mbg = WindowManager.instance.GetWindow<MainMenuButtonGroup>();
			if (mbg != null)
			{
				mbg.UpdateNavigatorIcon();
			}
		}
		
		showReceiveInfo();

		UpdateMailList();
	}

	/// <summary>
	/// Replaces the local mail list and total count with the server's and marks the list for a
	/// rebuild. It also refreshes the HUD badge, the count label and the claim-all button, which is
	/// disabled when the list is empty.
	/// </summary>
	private void OnRecvMailList(System.Object req, ApiClient client)
	{
		MetaNetworkManager.Log ( client.debugLogString );
		Overlay.instance.DeactivateLoadingIndicatorReq (req);

		PktMailList pkt = (PktMailList)req;
		GameManager.instance.playerData.SetMailDataList(pkt.response.MailData, pkt.response.MailTotalCount);
		VillageHud.instance.SetNavigatorGift( (GameManager.instance.playerData.mailDataList.Count > 0) ? true : false );	// 알림 수가 0이면 뱃지 숨기기

		isUpdateGift = true;

		UILabelExtensions.SetTextByLocalizedString(_giftCountLabel, "GameUI_GiftBox_Count", GameManager.instance.playerData.mailTotalCount);

		if ( _btnAllReceive != null )
		{
			_btnAllReceive.isEnabled = (GameManager.instance.playerData.mailDataList.Count == 0) ? false : true;
		}
	}

	/// <summary>
	/// With exactly one claimed mail, its reward type, goods index and count are extracted and
	/// shown in WindowRewardOne. With two or more, the whole list goes to WindowReward. With none,
	/// nothing opens.
	/// </summary>
	private void showReceiveInfo()
	{
		if( _receiveMailDataList.Count == 0 )
		{
			return;
		}

		DailyMissionRewardType type = DailyMissionRewardType.None;
		int goodsIndex = 0;
		int count = 0;

		if( _receiveMailDataList.Count == 1)
		{
			StaticFunction.GetReceiveMailDataInfo( _receiveMailDataList[0] , out type , out goodsIndex , out count );

			WindowRewardOne window = WindowManager.instance.GetWindow<WindowRewardOne>();
			window.InitReward(type, goodsIndex, count);
			window.SetWindowActive(true);
		}
		else
		{
			WindowReward window = WindowManager.instance.GetWindow<WindowReward>();
			window.SetGiftReceiveInfo(_receiveMailDataList);
			window.SetWindowActive(true);
		}
	}

	private void SetListView(List<MailData> mailDataList)
	{
		// Cleared first, so Update does not rebuild again on the next frame.
		isUpdateGift = false;
		
		// The empty-message object is looked up by the name of the list view's parent and hidden
		// until the list is known to be empty.
		StaticFunction.SetEmptyMessageObjectActive(_emptyMessageObjectDic, listViewGameObject.transform.parent.name, false);
		
		#region 리스트뷰 초기화
		// Any previous ListView component is torn down, and the scrollbar size is reset before a
		// new one is created.
		if (null != _listView)
		{
			_listView.RemoveAllChild();
			DestroyObject(_listView);
			_listView = null;
			scrollbar.barSize = 1.0f;
		}
		#endregion 리스트뷰 초기화
		
		var selMailItemData = mailDataList;
		// An empty list shows the empty message and leaves no ListView component attached.
		if (0 >= selMailItemData.Count)
		{
			StaticFunction.SetEmptyMessageObjectActive(_emptyMessageObjectDic, listViewGameObject.transform.parent.name, true);
			return;
		}
		
		_listView = listViewGameObject.AddComponent<ListView>();
		_listView.onItemAdded = OnListItemAdded;
		_listView.onItemUpdated = OnListItemUpdated;
		_listView.onItemClicked = OnListItemClicked;
		ListProperties lp = new ListProperties();
		lp.isVertical = true;
		lp.max_lineCount = 5;
		lp.listWidth = 740;
		lp.listHeight = 500;
		lp.itemWidth = 740;
		lp.itemHeight = 130;
		lp.itemPosZ = 0;
		lp.itemTopPosition = 185;
		
		List<ListItemData> itemDataList = new List<ListItemData>(selMailItemData.Count);
		for (int i = 0; i < selMailItemData.Count; i++)
		{
			GiftItemData itemData = new GiftItemData(i, selMailItemData[i]);
			itemDataList.Add(itemData);
		}
		// Sorted by EndTime. Indices are then rewritten so that each item's index matches its
		// displayed position rather than its position in the mail list.
		itemDataList.Sort(SortMailData);
		
		for (int i = 0; i < itemDataList.Count; i++)
		{
			itemDataList[i].index = i;
		}
		_listView.CreateList<GiftListItem>(giftItemPrefab, lp, itemDataList, scrollbar);
	}
	
	
	
	private void OnListItemAdded(ListItem listItem)
	{
		((GiftListItem)listItem).OnGiftOK = OnGiftOK;
	}
	
	private void OnListItemUpdated(ListItem listItem)
	{
		
	}
	
	private void OnListItemClicked(ListItem listItem)
	{
		
	}

	/// <summary>
	/// Orders mails by ascending EndTime, parsed from strings on every comparison. Example: if A
	/// ends later than B, the result is 1, so B is listed first. Equal end times return 0.
	/// </summary>
	private int SortMailData(ListItemData itemDataA, ListItemData itemDataB)
	{
		MailData mailDataA = ((GiftItemData)itemDataA).info;
		MailData mailDataB = ((GiftItemData)itemDataB).info;
		DateTime endDateA = DateTime.Parse(mailDataA.EndTime);
		DateTime endDateB = DateTime.Parse(mailDataB.EndTime);

		if (endDateA == endDateB) return 0;
		return (endDateA > endDateB) ? 1 : -1;
	}
}
