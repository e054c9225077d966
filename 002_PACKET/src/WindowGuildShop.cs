/*
 * Guild shop window. On enable it shows the player's hero points and checks the shop's next reset
 * time against server time. It then either rebuilds the item grid from cached shop data or hides
 * the main panel and requests a fresh list, and a coroutine repeats that check every second.
 * Clicking an item validates it and opens the buy popup, whose onBuy calls OnBuyItem; the purchase
 * response credits the rewards, marks the item bought and tracks an analytics event. Renewal
 * spends hero points for a new list, and orientation changes reposition the layout.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[WindowPrefab(WindowPrefabPath.M4_UI__WindowUI__WindowGuildShop)]
public class WindowGuildShop : BaseSubWindow
{
	private GameObject itemPrefab;

	private UIGrid _grid;

	private UILabel _heroPointBoxLabel;

	private UILabel _renewPointBoxLabel;

	private UILabel _remainTimeLabel;

	private string _remainTimeString;

	private GuildShopItem _selectItemInfo;

	private PopupGuildItemBuyInfo _popupGuildItemBuyInfo;

	private GameObject _mainWindowObj;

	private TweenPosition _npcTweenPos;

	private GameObject _titleObj;

	private GameObject _btnRenewalObj;

	private UITexture _backGroundTexture;

	/// <summary>
	/// Guards SendGuildShopList so only one list request is outstanding. It is cleared on enable
	/// and whenever a list or renewal response arrives.
	/// </summary>
	private bool _sendRefreshShop;

	/// <summary>
	/// Caches child references by fixed hierarchy paths, each only if not already assigned, so
	/// every path must exist under this window. The point labels are then filled from player data.
	/// </summary>
	private void Awake()
	{
		if (this.itemPrefab == null)
		{
			this.itemPrefab = jRes.LoadData<GameObject>("UI/M4_UI/ScrollViewItem/GuildShopItem", "None");
		}
		if (this._mainWindowObj == null)
		{
			this._mainWindowObj = base.transform.Find("Window").gameObject;
		}
		if (this._titleObj == null)
		{
			this._titleObj = base.transform.Find("TitleBox").gameObject;
		}
		if (this._npcTweenPos == null)
		{
			this._npcTweenPos = base.transform.Find("Npc").GetComponent<TweenPosition>();
		}
		if (this._btnRenewalObj == null)
		{
			this._btnRenewalObj = base.transform.Find("Window/BtnRenewal").gameObject;
		}
		if (this._backGroundTexture == null)
		{
			this._backGroundTexture = base.transform.Find("BackGround").GetComponent<UITexture>();
		}
		if (this._grid == null)
		{
			this._grid = base.transform.Find("Window/Scroll View/Grid").GetComponent<UIGrid>();
		}
		if (this._heroPointBoxLabel == null)
		{
			this._heroPointBoxLabel = base.transform.Find("Window/HeroPointBox/Point").GetComponent<UILabel>();
		}
		if (this._renewPointBoxLabel == null)
		{
			this._renewPointBoxLabel = base.transform.Find("Window/BtnRenewal/Point").GetComponent<UILabel>();
		}
		if (this._remainTimeLabel == null)
		{
			this._remainTimeLabel = base.transform.Find("Window/TimeRenewalBox/Time").GetComponent<UILabel>();
		}
		if (this._popupGuildItemBuyInfo == null)
		{
			this._popupGuildItemBuyInfo = base.transform.Find("PopupBuyInfo").GetComponent<PopupGuildItemBuyInfo>();
			// EventDelegate binds OnBuyItem by name, so renaming that method disconnects the
			// popup's buy button.
			this._popupGuildItemBuyInfo.onBuy = new EventDelegate(this, "OnBuyItem");
		}
		// Localization key for the remaining-time text, which RefreshState fills with an hh:mm:ss
		// argument.
		this._remainTimeString = "GameUI_Common_Time";
		this._sendRefreshShop = false;
		this._heroPointBoxLabel.text = string.Format("{0:N0}", GameManager.instance.playerData.HeroPoint);
		this._renewPointBoxLabel.text = string.Format("{0:N0}", GameManager.instance.playerData.guildShopList.RenewHeroPoint);
	}

	public override string GetTutorialWindowName()
	{
		return "WINDOW_GUILD_SHOP";
	}

	/// <summary>
	/// The Lua constant for WINDOW_GUILD_SHOP is passed to the enter trigger when the window is
	/// shown and to the exit event when it is hidden.
	/// </summary>
	public override void SetWindowActive(bool _active)
	{
		base.SetWindowActive(_active);
		int luaConstValue = LuaScriptManager.Instance.GetLuaConstValue("WINDOW_GUILD_SHOP", false);
		if (_active)
		{
			LuaScriptManager.Instance.OnInitializeUI("WINDOW_GUILD_SHOP");
			EventManager.Instance.LateTriggerWindowEnter(luaConstValue);
		}
		else
		{
			EventManager.Instance.LatentTriggerEvent(E_EVENT_TYPE.WINDOW_EXIT, luaConstValue);
		}
	}

	/// <summary>
	/// Runs on every reopen. If the reset time has passed, the main panel stays hidden until
	/// OnRecvGetGuildShopList shows it; otherwise the grid is built from cached data at once.
	/// </summary>
	private void OnEnable()
	{
		this._sendRefreshShop = false;
		this._heroPointBoxLabel.text = string.Format("{0:N0}", GameManager.instance.playerData.HeroPoint);
		if (this.RefreshState())
		{
			this._mainWindowObj.SetActive(false);
			this.SendGuildShopList();
		}
		else
		{
			this.UpdateGuildShopItem();
			this._mainWindowObj.SetActive(true);
		}
		base.StartCoroutine(this.CrtRefreshState());
		// Paired with the removal in OnDisable. The immediate call after it applies the current
		// orientation layout.
		RotationManager.Instance.OnOrientationChanged += new RotationManager.OrientationChangedListener(this.OnOrientationChanged);
		this.OnOrientationChanged();
	}

	private void OnDisable()
	{
		RotationManager.Instance.OnOrientationChanged -= new RotationManager.OrientationChangedListener(this.OnOrientationChanged);
	}

	/// <summary>
	/// Polls once per second for the shop reset. The _sendRefreshShop guard stops repeated true
	/// results from sending more requests until a response arrives.
	/// </summary>
	private IEnumerator CrtRefreshState()
	{
		for (;;)
		{
			if (this.RefreshState())
			{
				this.SendGuildShopList();
			}
			yield return new WaitForSeconds(1f);
		}
	}

	private void SendGuildShopList()
	{
		if (this._sendRefreshShop)
		{
			return;
		}
		this._sendRefreshShop = true;
		MetaNetworkManager.SendGetGuildShopList(new ApiClient.OnRecvHandler(this.OnRecvGetGuildShopList), GameManager.instance.guild.guildInfo.guildGUID);
	}

	/// <summary>
	/// Returns true when the hour, minute and second parts of the time left are all zero or below,
	/// and updates the remaining-time label as a side effect. Example: NextResetTime 18:00:00 and
	/// server time 17:58:30 give 00:01:30 and false.
	/// </summary>
	private bool RefreshState()
	{
		bool result = false;
		DateTime serverTime = TimerManager.instance.GetServerTime();
		DateTime t = DateTime.Parse(GameManager.instance.playerData.guildShopList.NextResetTime);
		TimeSpan timeSpan = t - serverTime;
		if (timeSpan.Hours <= 0 && timeSpan.Minutes <= 0 && timeSpan.Seconds <= 0)
		{
			result = true;
		}
		string arg = string.Format("{0:00}:{1:00}:{2:00}", timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
		this._remainTimeLabel.SetTextByLocalizedString(this._remainTimeString, new object[]
		{
			arg
		});
		return result;
	}

	/// <summary>
	/// Rebuilds the grid from scratch with the first ShowItemCount entries of ShopList, so ShopList
	/// must hold at least that many entries.
	/// </summary>
	private void UpdateGuildShopItem()
	{
		this._grid.DeleteAllChild();
		for (int i = 0; i < GameManager.instance.playerData.guildShopList.ShowItemCount; i++)
		{
			GuildShopData guildShopData = GameManager.instance.playerData.guildShopList.ShopList[i];
			GameObject gameObject = NGUITools.AddChild(this._grid.gameObject, this.itemPrefab);
			// Each name ends with the zero-based index, and the object paths registered in
			// RegisterGridUIObjects depend on that naming.
			gameObject.name = this.itemPrefab.name + i.ToString();
			GuildShopItem component = gameObject.GetComponent<GuildShopItem>();
			component.UpdateData(guildShopData);
			UIButton component2 = gameObject.GetComponent<UIButton>();
			if (!(component2 == null))
			{
				if (component2.onClick == null)
				{
					component2.onClick = new List<EventDelegate>();
				}
				if (component2.onClick.Count == 0)
				{
					component2.onClick.Add(new EventDelegate(this, "OnGuildShopItemClick"));
				}
				// Points the first parameter of the click delegate at this item's component so
				// OnGuildShopItemClick receives the clicked item. If the prefab already carries a
				// click delegate, it is kept and only its parameter is replaced.
				component2.onClick[0].parameters[0].value = component;
			}
		}
		this._grid.Reposition();
		this.RegisterGridUIObjects();
	}

	private void RegisterGridUIObjects()
	{
		// Registers nine fixed ids regardless of ShowItemCount. The ids count from 01 while the
		// paths count from 0, so GUILD_SHOP_ITEM_LIST_01 maps to GuildShopItem0.
		for (int i = 0; i < 9; i++)
		{
			WindowManager.instance.RegisterNewSceneUIObject(base.gameObject, string.Format("GUILD_SHOP_ITEM_LIST_{0:D2}", i + 1), string.Concat(new object[]
			{
				"Window/Scroll View/Grid/GuildShopItem",
				i
			}), false);
		}
	}

	/// <summary>
	/// Items whose CanBuy is false, or whose price exceeds the player's hero points, get a
	/// one-button popup. Otherwise the item is remembered for OnRecvBuyGuildShopItem and the buy
	/// popup opens.
	/// </summary>
	public void OnGuildShopItemClick(GuildShopItem data)
	{
		if (!data.GetGuildShopData().CanBuy)
		{
			PopupManager.instance.ShowOnebuttonPopup(string.Empty, TableManager.instance.GetStringData("GameUI_Popup_YesNo_GuildShop_NotEnoughCount"), TableManager.instance.GetStringData("GameUI_Common_Ok"), null);
			return;
		}
		if (GameManager.instance.playerData.HeroPoint < data.GetGuildShopData().BuyPrice)
		{
			PopupManager.instance.ShowOnebuttonPopup(string.Empty, TableManager.instance.GetStringData("GameUI_Popup_YesNo_GuildShop_NotEnoughPoint"), TableManager.instance.GetStringData("GameUI_Common_Ok"), null);
			return;
		}
		this._selectItemInfo = data;
		this._popupGuildItemBuyInfo.UpdateItem(data.GetGuildShopData());
	}

	/// <summary>
	/// Only checks hero points locally; the new list and balance come from
	/// OnRecvRenewGuildShopList.
	/// </summary>
	public void OnRenewGuildShopList()
	{
		if (GameManager.instance.playerData.HeroPoint < GameManager.instance.playerData.guildShopList.RenewHeroPoint)
		{
			PopupManager.instance.ShowOnebuttonPopup(string.Empty, TableManager.instance.GetStringData("GameUI_Popup_YesNo_GuildShop_NotEnoughPoint"), TableManager.instance.GetStringData("GameUI_Common_Ok"), null);
			return;
		}
		MetaNetworkManager.SendRenewGuildShopList(new ApiClient.OnRecvHandler(this.OnRecvRenewGuildShopList), GameManager.instance.guild.guildInfo.guildGUID);
	}

	/// <summary>
	/// Updates ShopList, LastResetTime and HeroPoint from the response. NextResetTime is left as it
	/// was, so the reset countdown is unchanged.
	/// </summary>
	public void OnRecvRenewGuildShopList(object req, ApiClient client)
	{
		MetaNetworkManager.Log(client.debugLogString);
		Overlay.instance.DeactivateLoadingIndicatorReq(req);
		PktRenewGuildShopList pktRenewGuildShopList = (PktRenewGuildShopList)req;
		if (!pktRenewGuildShopList.response.success)
		{
			return;
		}
		GameManager.instance.playerData.guildShopList.ShopList = pktRenewGuildShopList.response.ShopList;
		GameManager.instance.playerData.guildShopList.LastResetTime = pktRenewGuildShopList.response.LastResetTime;
		GameManager.instance.playerData.HeroPoint = pktRenewGuildShopList.response.HeroPoint;
		this._heroPointBoxLabel.text = string.Format("{0:N0}", GameManager.instance.playerData.HeroPoint);
		this.UpdateGuildShopItem();
		this._sendRefreshShop = false;
	}

	/// <summary>
	/// Unlike the renewal handler, this one rebuilds the grid and shows the main panel even when
	/// the request failed, using whatever shop data is cached.
	/// </summary>
	public void OnRecvGetGuildShopList(object req, ApiClient client)
	{
		MetaNetworkManager.Log(client.debugLogString);
		Overlay.instance.DeactivateLoadingIndicatorReq(req);
		PktGetGuildShopList pktGetGuildShopList = (PktGetGuildShopList)req;
		if (pktGetGuildShopList.response.success)
		{
			GameManager.instance.playerData.guildShopList = pktGetGuildShopList.response;
		}
		this.UpdateGuildShopItem();
		this._mainWindowObj.SetActive(true);
		this._sendRefreshShop = false;
	}

	public void OnBuyItem()
	{
		// Buys the item shown in the popup, identified by its UniqueID.
		MetaNetworkManager.SendBuyGuildShopItem(new ApiClient.OnRecvHandler(this.OnRecvBuyGuildShopItem), GameManager.instance.guild.guildInfo.guildGUID, this._popupGuildItemBuyInfo.guildShopItem.GetGuildShopData().UniqueID);
	}

	public void OnRecvBuyGuildShopItem(object req, ApiClient client)
	{
		MetaNetworkManager.Log(client.debugLogString);
		Overlay.instance.DeactivateLoadingIndicatorReq(req);
		PktBuyGuildShopItem pktBuyGuildShopItem = (PktBuyGuildShopItem)req;
		if (!pktBuyGuildShopItem.response.success)
		{
			return;
		}
		this._popupGuildItemBuyInfo.gameObject.SetActive(false);
		// The response is read as a reward bundle, and each positive currency amount or non-empty
		// list is added to player data.
		AchievementData response = pktBuyGuildShopItem.response;
		// eventAction ends up describing the last reward processed in this order. With both Gold
		// and an item, the item's name is reported.
		string eventAction = string.Empty;
		GameManager.instance.playerData.HeroPoint = pktBuyGuildShopItem.response.HeroPoint;
		this._heroPointBoxLabel.text = string.Format("{0:N0}", GameManager.instance.playerData.HeroPoint);
		if (0 < response.AdventurePoint)
		{
			GameManager.instance.playerData.UpdateAdventurePoint(response.AdventurePoint);
			eventAction = "AdventurePoint";
		}
		if (0 < response.Gold)
		{
			GameManager.instance.playerData.UpdateGold(response.Gold);
			eventAction = "Gold";
		}
		if (0 < response.Cash)
		{
			GameManager.instance.playerData.UpdatePayCash(response.Cash);
			eventAction = "Cash";
		}
		if (0 < response.Free_cash)
		{
			GameManager.instance.playerData.UpdateFreeCash(response.Free_cash);
			eventAction = "Free_cash";
		}
		if (0 < response.ItemData.Count)
		{
			for (int i = 0; i < response.ItemData.Count; i++)
			{
				ItemData itemData = new ItemData(response.ItemData[i]);
				GameManager.instance.playerData.AddEtcItemData(itemData);
				NavigatorManager.Instance.AddNewEtcItem(response.ItemData[i].ItemID);
				if (itemData.GetNameString() != null)
				{
					eventAction = string.Format("{0}", itemData.GetNameString());
				}
			}
		}
		if (0 < response.EquipmentData.Count)
		{
			for (int j = 0; j < response.EquipmentData.Count; j++)
			{
				GameManager.instance.playerData.AddEquipData(response.EquipmentData[j]);
				NavigatorManager.Instance.AddNewEquipItem(response.EquipmentData[j].guid);
				eventAction = string.Format("{0}", response.EquipmentData[j].GetNameString());
			}
		}
		if (0 < response.AvatarData.Count)
		{
			for (int k = 0; k < response.AvatarData.Count; k++)
			{
				GameManager.instance.playerData.AddAvatarData(response.AvatarData[k]);
				NavigatorManager.Instance.AddNewAvatarItem(response.AvatarData[k].guid);
				eventAction = string.Format("{0}", response.AvatarData[k].GetNameString());
			}
		}
		// Marks the selected entry as bought locally and redraws it, so a further click is refused
		// without another list request.
		this._selectItemInfo.GetGuildShopData().CanBuy = false;
		this._selectItemInfo.UpdateData(this._selectItemInfo.GetGuildShopData());
		if (GuildRoomHud.instance != null)
		{
			GuildRoomHud.instance.UpdateUserInfo();
		}
		// The analytics event is tracked only when baseRecvData also reports success.
		if (pktBuyGuildShopItem.baseRecvData.success)
		{
			MetapsAnalyticsScript.TrackEvent("GuildShop", eventAction);
		}
	}

	/// <summary>
	/// Hides the window and, if the guild room HUD exists, its back button.
	/// </summary>
	public override void OnClickBackButton()
	{
		this.SetWindowActive(false);
		if (GuildRoomHud.instance != null)
		{
			GuildRoomHud.instance.SetActiveBackButton(false);
		}
	}

	/// <summary>
	/// All positions are scaled through CalcPosScreenRatio except the renewal button, which uses
	/// fixed local coordinates. Landscape stretches the background to the UI root size, while
	/// portrait fixes it at 1280 by 720 and shows the portrait overlay at UI root width.
	/// </summary>
	public new void OnOrientationChanged()
	{
		if (RotationManager.Instance.isLandscape)
		{
			this._titleObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-405f, 327f);
			this._backGroundTexture.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0f, 0f);
			this._backGroundTexture.transform.Find("BackGroundPortrait").gameObject.SetActive(false);
			this._backGroundTexture.width = RotationManager.Instance.uirootWidth;
			this._backGroundTexture.height = RotationManager.Instance.uirootHeight;
			this._npcTweenPos.transform.localScale = new Vector3(1.2f, 1.2f, 1f);
			this._npcTweenPos.from = RotationManager.Instance.CalcPosScreenRatio(-1000f, 0f);
			this._npcTweenPos.to = RotationManager.Instance.CalcPosScreenRatio(-350f, 0f);
			this._mainWindowObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(183f, 0f);
			this._btnRenewalObj.transform.localPosition = new Vector3(395f, -117.6f);
		}
		else
		{
			this._backGroundTexture.width = 1280;
			this._backGroundTexture.height = 720;
			this._titleObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-112f, 605f);
			this._backGroundTexture.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0f, 278f);
			this._backGroundTexture.transform.Find("BackGroundPortrait").gameObject.SetActive(true);
			this._backGroundTexture.transform.Find("BackGroundPortrait").GetComponent<UITexture>().width = RotationManager.Instance.uirootWidth;
			this._npcTweenPos.transform.localScale = new Vector3(1.1f, 1.1f, 1f);
			this._npcTweenPos.from = RotationManager.Instance.CalcPosScreenRatio(-580f, 285f);
			this._npcTweenPos.to = RotationManager.Instance.CalcPosScreenRatio(-115f, 285f);
			this._mainWindowObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0f, -274f);
			this._btnRenewalObj.transform.localPosition = new Vector3(270f, 325f);
		}
		// Turning the NPC off and on again makes its tween go through disable and enable after the
		// new from and to values are set.
		this._npcTweenPos.gameObject.SetActive(false);
		this._npcTweenPos.gameObject.SetActive(true);
	}
}
