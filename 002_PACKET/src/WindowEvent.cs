/*
 * Builds the event window: it lists the events that are running at server time, shows the selected
 * event's banner, description and clear conditions with their rewards, and claims a reward over
 * the network. InitEvent calls RefreshEventList, which creates one list item per active event and
 * wires each item to OnClickEventItem. OnClickEventItem clears the old reward rows and runs
 * CrtRefreshEventList. That method adds one row per clear condition through SetRewardEventItem. A
 * reward button calls OnClickRewardButton, which keeps the clicked condition and row in fields
 * until OnRecvEventClearReward handles the server reply. OnOrientationChanged resizes and moves
 * the layout whenever the device rotates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[WindowPrefabAttribute(WindowPrefabPath.M4_UI__WindowUI__WindowEvent)]
public class WindowEvent : BaseSubWindow
{
	private NavigatorManager.CheckAchievementData checkAchievement = new NavigatorManager.CheckAchievementData();

	private GameObject m_EventListItemPrefab;

	private UIScrollView m_EventScrollView;

	private UIGrid m_EventGrid;

	private UITexture m_TitleImgTexture;

	private GameObject m_InfoBoxObject;

	private UILabel m_InfoTextLabel;

	private GameObject m_EventRewardListItemPrefab;

	private UIScrollView m_EventRewardScrollView;

	private UITable m_EventRewardTable;

	private GameObject m_AdventureCheckBoxObj;

	private GameObject m_CombatCheckBoxObj;

	private GameObject m_ItemCheckBoxObj;

	private GameObject m_WindowObj;

	private UISprite m_BackGroundSprite;

	private UISprite m_EventListBoxBGSprite;

	private Transform m_EventListBoxTransform;

	private GameObject m_NpcImgObj;

	/// <summary>
	/// Event shown in the detail pane. OnClickEventItem sets it, and the reward request and reply
	/// read it.
	/// </summary>
	private JsonEventData _currentEventInfo;

	/// <summary>
	/// List item of the shown event; its CountIcon is updated after a reward is claimed.
	/// </summary>
	private GameObject _currentEventObject;

	/// <summary>
	/// The claimed condition and its row are kept from OnClickRewardButton until the reply arrives.
	/// Both are reset to null after every reply, whether it succeeds or fails.
	/// </summary>
	private JsonEventClearData _lastEventClearData;

	private GameObject _lastListItemObject;

	private void Awake()
	{
		this.m_EventScrollView = base.transform.Find("Window/EventListBox/Scroll View").GetComponent<UIScrollView>();
		this.m_EventGrid = base.transform.Find("Window/EventListBox/Scroll View/Grid").GetComponent<UIGrid>();
		// The first child placed in the grid is used as the template for event list items.
		this.m_EventListItemPrefab = this.m_EventGrid.GetChild(0).gameObject;
		// The template is moved out of the grid so that DeleteAllChild in RefreshEventList does
		// not destroy it. It is also deactivated so it is never shown itself.
		this.m_EventListItemPrefab.transform.parent = base.transform;
		this.m_EventListItemPrefab.SetActive(false);
		this.m_TitleImgTexture = base.transform.Find("Window/TitleImg").GetComponent<UITexture>();
		this.m_InfoBoxObject = base.transform.Find("Window/InfoBox").gameObject;
		this.m_InfoTextLabel = base.transform.Find("Window/InfoBox/Scroll View/Grid/InfoText").GetComponent<UILabel>();
		// The reward row template sits in the reward table. It is moved out for the same reason,
		// because the destroy loop in OnClickEventItem removes every table child except InfoText.
		this.m_EventRewardListItemPrefab = base.transform.Find("Window/InfoBox/Scroll View/Grid/EventRewardItem").gameObject;
		this.m_EventRewardListItemPrefab.transform.parent = base.transform;
		this.m_EventRewardListItemPrefab.SetActive(false);
		this.m_EventRewardScrollView = base.transform.Find("Window/InfoBox/Scroll View").GetComponent<UIScrollView>();
		this.m_EventRewardTable = base.transform.Find("Window/InfoBox/Scroll View/Grid").GetComponent<UITable>();
		this.m_WindowObj = base.transform.Find("Window").gameObject;
		this.m_BackGroundSprite = base.transform.Find("Window/BackGround").GetComponent<UISprite>();
		this.m_EventListBoxBGSprite = base.transform.Find("Window/EventListBox/DragBox").GetComponent<UISprite>();
		this.m_EventListBoxTransform = base.transform.Find("Window/EventListBox");
		this.m_NpcImgObj = base.transform.Find("Window/EventListBox/NpcImg").gameObject;
	}

	public override void Close()
	{
	}

	private void OnEnable()
	{
		if (VillageHud.instance != null && VillageHud.instance.GetVillageHudUI() != null)
		{
			VillageHud.instance.GetVillageHudUI().SetMainMenuButtonGroupState(WindowPrefabPath.M4_UI__WindowUI__WindowEvent, true);
		}
		// The listener is added on every enable and removed in OnDisable. The layout is applied at
		// once so a rotation that happened while the window was hidden is picked up.
		RotationManager.Instance.OnOrientationChanged = (RotationManager.OrientationChangedListener)Delegate.Combine(RotationManager.Instance.OnOrientationChanged, new RotationManager.OrientationChangedListener(this.OnOrientationChanged));
		this.OnOrientationChanged();
	}

	private void OnDisable()
	{
		if (VillageHud.instance != null && VillageHud.instance.GetVillageHudUI() != null)
		{
			VillageHud.instance.GetVillageHudUI().SetMainMenuButtonGroupState(WindowPrefabPath.M4_UI__WindowUI__WindowEvent, false);
		}
		// Delegate.Remove matches delegates by target and method, so the new delegate built here
		// removes the one added in OnEnable.
		RotationManager.Instance.OnOrientationChanged = (RotationManager.OrientationChangedListener)Delegate.Remove(RotationManager.Instance.OnOrientationChanged, new RotationManager.OrientationChangedListener(this.OnOrientationChanged));
	}

	public void OnCloseButton()
	{
		base.gameObject.SetActive(false);
	}

	/// <summary>
	/// When showUniqueId is -1, the first active event is selected. Otherwise the event with that
	/// UniqueID is selected.
	/// </summary>
	public void InitEvent(int showUniqueId = -1)
	{
		this.RefreshEventList(showUniqueId);
	}

	private void RefreshEventList(int showUniqueId)
	{
		// The old list is cleared and the info box is hidden. If no event is active, the method
		// returns early and the box stays hidden.
		this.m_EventGrid.DeleteAllChild();
		this.m_InfoBoxObject.SetActive(false);
		List<JsonEventData> eventDataList = GameManager.instance.playerData.eventDataList;
		if (eventDataList == null)
		{
			return;
		}
		if (eventDataList.Count == 0)
		{
			return;
		}
		// A requested id that is not in the list falls back to -1, so the first active event gets
		// selected instead.
		if (showUniqueId != -1)
		{
			bool flag = false;
			for (int i = 0; i < eventDataList.Count; i++)
			{
				if (eventDataList[i].UniqueID == showUniqueId)
				{
					flag = true;
					break;
				}
			}
			if (!flag)
			{
				showUniqueId = -1;
			}
		}
		DateTime serverTime = TimerManager.instance.GetServerTime();
		bool flag2 = false;
		bool flag3 = false;
		for (int j = 0; j < eventDataList.Count; j++)
		{
			JsonEventData jsonEventData = eventDataList[j];
			// Start and End are parsed with DateTime.Parse, which throws on malformed text. Both
			// bounds are inclusive: an event ending at 12:00 is still listed at exactly 12:00.
			DateTime value = DateTime.Parse(jsonEventData.Start);
			DateTime value2 = DateTime.Parse(jsonEventData.End);
			if (serverTime >= value && serverTime <= value2)
			{
				GameObject gameObject = NGUITools.AddChild(this.m_EventGrid.gameObject, this.m_EventListItemPrefab);
				gameObject.SetActive(true);
				gameObject.GetComponentInChildren<UITexture>().mainTexture = jRes.LoadData_UI<Texture>(string.Format("Textures/M4_Textures/UITextures/EventImg/{0}", jsonEventData.BannerImg));
				UIButton uibutton = gameObject.AddComponent<UIButton>();
				// NGUI's EventDelegate binds the handler by method name and fills its two
				// parameters by index. OnClickEventItem must therefore keep that name and its
				// (JsonEventData, GameObject) parameters.
				EventDelegate eventDelegate = new EventDelegate(this, "OnClickEventItem");
				eventDelegate.parameters[0] = new EventDelegate.Parameter(jsonEventData);
				eventDelegate.parameters[1] = new EventDelegate.Parameter(gameObject);
				uibutton.onClick.Clear();
				uibutton.onClick.Add(eventDelegate);
				bool navigatorIconState = WindowEvent.GetNavigatorIconState(jsonEventData);
				// The CountIcon badge is shown when the event has at least one condition that is
				// complete but not yet rewarded.
				gameObject.transform.Find("CountIcon").gameObject.SetActive(navigatorIconState);
				// With no requested id, only the first active item in list order is selected,
				// which flag2 tracks.
				if (showUniqueId == -1)
				{
					if (!flag2)
					{
						this.OnClickEventItem(jsonEventData, gameObject);
						flag2 = true;
					}
				}
				else if (jsonEventData.UniqueID == showUniqueId)
				{
					this.OnClickEventItem(jsonEventData, gameObject);
				}
				// flag3 records that at least one event is active. Without one, the grid is not
				// repositioned and the info box stays hidden.
				flag3 = true;
			}
		}
		if (!flag3)
		{
			return;
		}
		this.m_EventGrid.Reposition();
		this.m_InfoBoxObject.SetActive(true);
	}

	/// <summary>
	/// Returns true if any clear condition has CurrentValue &gt;= Count and IsRewarded false. For
	/// example, 5/5 with no reward yet gives true, and 5/5 already rewarded gives false. An empty
	/// ClearData list gives false.
	/// </summary>
	public static bool GetNavigatorIconState(JsonEventData eventData)
	{
		bool result = false;
		for (int i = 0; i < eventData.ClearData.Count; i++)
		{
			JsonEventClearData jsonEventClearData = eventData.ClearData[i];
			bool flag = jsonEventClearData.CurrentValue >= jsonEventClearData.Count && !jsonEventClearData.IsRewarded;
			if (flag)
			{
				result = true;
			}
		}
		return result;
	}

	public void OnClickEventItem(JsonEventData eventData, GameObject eventObject)
	{
		this._currentEventInfo = eventData;
		this._currentEventObject = eventObject;
		this.m_TitleImgTexture.mainTexture = jRes.LoadData_UI<Texture>(string.Format("Textures/M4_Textures/UITextures/EventImg/{0}", eventData.BannerIllust));
		this.m_InfoTextLabel.text = TableManager.instance.GetStringData(eventData.Desc);
		// Every table child except the InfoText label, which shares this table, is destroyed.
		// Object.Destroy is deferred until later in the frame, so child indices stay valid while
		// this loop runs.
		for (int i = 0; i < this.m_EventRewardTable.transform.childCount; i++)
		{
			Transform child = this.m_EventRewardTable.transform.GetChild(i);
			if (!(child == this.m_InfoTextLabel.transform))
			{
				UnityEngine.Object.Destroy(child.gameObject);
			}
		}
		this.m_EventRewardScrollView.SetDragAmount(0f, 0f, false);
		this.m_EventRewardTable.Reposition();
		// Unity cannot start a coroutine on an inactive GameObject. When the window is hidden, the
		// enumerator is drained by hand instead. The yielded WaitForEndOfFrame is then only
		// returned, not waited on, so the rows are built at once.
		if (base.gameObject.activeSelf)
		{
			base.StartCoroutine(this.CrtRefreshEventList(eventData));
		}
		else
		{
			IEnumerator enumerator = this.CrtRefreshEventList(eventData);
			while (enumerator.MoveNext())
			{
			}
		}
	}

	private IEnumerator CrtRefreshEventList(JsonEventData eventData)
	{
		// Waiting for end of frame lets the rows destroyed in OnClickEventItem disappear before
		// new rows are added and the table is repositioned.
		yield return new WaitForEndOfFrame();
		int i;
		// Conditions are listed in two passes: the claimable ones first, then the rest, each in
		// ClearData order. For example, [A in progress, B claimable, C rewarded] gives the rows B,
		// A, C.
		for (i = 0; i < eventData.ClearData.Count; i++)
		{
			JsonEventClearData eventClearData = eventData.ClearData[i];
			int currentValue = 0;
			currentValue = eventClearData.CurrentValue;
			bool show = currentValue >= eventClearData.Count && !eventClearData.IsRewarded;
			if (show)
			{
				GameObject go = NGUITools.AddChild(this.m_EventRewardTable.gameObject, this.m_EventRewardListItemPrefab);
				go.SetActive(true);
				this.SetRewardEventItem(go, eventClearData, currentValue);
			}
		}
		for (i = 0; i < eventData.ClearData.Count; i++)
		{
			JsonEventClearData eventClearData = eventData.ClearData[i];
			int currentValue = 0;
			currentValue = eventClearData.CurrentValue;
			bool show = currentValue >= eventClearData.Count && !eventClearData.IsRewarded;
			if (!show)
			{
				GameObject go = NGUITools.AddChild(this.m_EventRewardTable.gameObject, this.m_EventRewardListItemPrefab);
				go.SetActive(true);
				this.SetRewardEventItem(go, eventClearData, currentValue);
			}
		}
		this.m_EventRewardScrollView.SetDragAmount(0f, 0f, false);
		this.m_EventRewardTable.Reposition();
		yield break;
	}

	/// <summary>
	/// Adds one reward icon to parent for the given type. EquipItem and AvatarItem ignore
	/// rewardCount. Container and any type not listed add nothing.
	/// </summary>
	private void SetRewardEventItem(GameObject parent, DailyMissionRewardType rewardType, int rewardID, int rewardCount)
	{
		switch (rewardType)
		{
		case DailyMissionRewardType.EquipItem:
		{
			EquipData item = new EquipData(rewardID);
			GameObject gameObject = StaticFunction.AddEquipIcon(parent, item, IconDisplayType.RARITY);
			return;
		}
		case DailyMissionRewardType.EtcItem:
		{
			ItemData item2 = new ItemData(rewardID, rewardCount);
			GameObject gameObject2 = StaticFunction.AddEtcIcon(parent, item2, IconDisplayType.RARITY);
			return;
		}
		case DailyMissionRewardType.Etc:
		{
			GameObject gameObject3 = StaticFunction.AddMoneyIcon(parent, rewardID, rewardCount, false);
			return;
		}
		case DailyMissionRewardType.Container:
			break;
		case DailyMissionRewardType.AvatarItem:
		{
			AvatarData item3 = new AvatarData(rewardID);
			GameObject gameObject4 = StaticFunction.AddAvatarIcon(parent, item3, IconDisplayType.RARITY);
			break;
		}
		default:
			return;
		}
	}

	private void SetRewardEventItem(GameObject go, JsonEventClearData eventClearData, int currentValue)
	{
		go.transform.Find("TitleBox/Title").GetComponent<UILabel>().text = TableManager.instance.GetStringData(eventClearData.Desc);
		// The progress count is capped at Count: a CurrentValue of 7 against a Count of 5 shows
		// "(5/5)".
		go.transform.Find("TitleBox/Count").GetComponent<UILabel>().text = string.Format("({0}/{1})", Mathf.Min(currentValue, eventClearData.Count), eventClearData.Count);
		UIGrid component = go.transform.Find("RewardItem/Grid").GetComponent<UIGrid>();
		component.DeleteAllChild();
		DailyMissionRewardType daillyRewardType = DailyMissionRewardType.None;
		// Each RewardTypeN string is parsed case-insensitively into DailyMissionRewardType.
		// Enum.Parse throws on a null or unknown name. Slots that parse to None are skipped, so a
		// row shows zero to three icons.
		daillyRewardType = (DailyMissionRewardType)Enum.Parse(typeof(DailyMissionRewardType), eventClearData.RewardType1, true);
		if (daillyRewardType != DailyMissionRewardType.None)
		{
			this.SetRewardEventItem(component.gameObject, daillyRewardType, eventClearData.RewardID1, eventClearData.RewardCount1);
		}
		daillyRewardType = (DailyMissionRewardType)Enum.Parse(typeof(DailyMissionRewardType), eventClearData.RewardType2, true);
		if (daillyRewardType != DailyMissionRewardType.None)
		{
			this.SetRewardEventItem(component.gameObject, daillyRewardType, eventClearData.RewardID2, eventClearData.RewardCount2);
		}
		daillyRewardType = (DailyMissionRewardType)Enum.Parse(typeof(DailyMissionRewardType), eventClearData.RewardType3, true);
		if (daillyRewardType != DailyMissionRewardType.None)
		{
			this.SetRewardEventItem(component.gameObject, daillyRewardType, eventClearData.RewardID3, eventClearData.RewardCount3);
		}
		component.Reposition();
		// While the condition is incomplete, only BtnProgress is shown. Once it is complete, BtnOk
		// is shown but disabled if the reward was already taken, and IconFinish marks that case.
		if (currentValue < eventClearData.Count)
		{
			go.transform.Find("BtnProgress").gameObject.SetActive(true);
			go.transform.Find("BtnOk").gameObject.SetActive(false);
			go.transform.Find("IconFinish").gameObject.SetActive(false);
		}
		else
		{
			go.transform.Find("BtnProgress").gameObject.SetActive(false);
			UIButton component2 = go.transform.Find("BtnOk").GetComponent<UIButton>();
			component2.gameObject.SetActive(true);
			component2.isEnabled = !eventClearData.IsRewarded;
			go.transform.Find("IconFinish").gameObject.SetActive(eventClearData.IsRewarded);
			// The click handler is attached only while the reward is unclaimed. It is bound by
			// name, like the list items, with the condition and its row as parameters.
			if (!eventClearData.IsRewarded)
			{
				EventDelegate eventDelegate = new EventDelegate(this, "OnClickRewardButton");
				eventDelegate.parameters[0] = new EventDelegate.Parameter(eventClearData);
				eventDelegate.parameters[1] = new EventDelegate.Parameter(go);
				component2.onClick.Clear();
				component2.onClick.Add(eventDelegate);
			}
		}
	}

	public void OnClickRewardButton(JsonEventClearData eventClearData, GameObject listItemObject)
	{
		this._lastEventClearData = eventClearData;
		this._lastListItemObject = listItemObject;
		// The request carries the shown event's UniqueID and the condition's UniqueID. The reply
		// comes back in OnRecvEventClearReward.
		MetaNetworkManager.SendEventReward(new ApiClient.OnRecvHandler(this.OnRecvEventClearReward), this._currentEventInfo.UniqueID, eventClearData.UniqueID);
	}

	public void OnRecvEventClearReward(object req, ApiClient client)
	{
		MetaNetworkManager.Log(client.debugLogString);
		PktEventInfoClear pktEventInfoClear = (PktEventInfoClear)req;
		Overlay.instance.DeactivateLoadingIndicatorReq(req);
		JsonMailReceive response = pktEventInfoClear.response;
		PlayerData playerData = GameManager.instance.playerData;
		// Each positive currency amount in the reply is applied to player data. Each returned
		// item, equipment piece and avatar is added and also registered with NavigatorManager as
		// new.
		if (0 < response.Gold)
		{
			playerData.UpdateGold(response.Gold);
		}
		if (0 < response.Cash)
		{
			playerData.UpdatePayCash(response.Cash);
		}
		if (0 < response.Free_cash)
		{
			playerData.UpdateFreeCash(response.Free_cash);
		}
		if (0 < response.AdventurePoint)
		{
			playerData.UpdateAdventurePoint(response.AdventurePoint);
		}
		if (0 < response.Crystal)
		{
			playerData.UpdateCrystal(response.Crystal);
		}
		if (0 < response.ItemData.Count)
		{
			for (int i = 0; i < response.ItemData.Count; i++)
			{
				GameManager.instance.playerData.AddEtcItemData(new ItemData(response.ItemData[i]));
				NavigatorManager.Instance.AddNewEtcItem(response.ItemData[i].ItemID);
			}
		}
		if (0 < response.EquipmentData.Count)
		{
			for (int j = 0; j < response.EquipmentData.Count; j++)
			{
				GameManager.instance.playerData.AddEquipData(response.EquipmentData[j]);
				NavigatorManager.Instance.AddNewEquipItem(response.EquipmentData[j].guid);
			}
		}
		if (0 < response.AvatarData.Count)
		{
			for (int k = 0; k < response.AvatarData.Count; k++)
			{
				GameManager.instance.playerData.AddAvatarData(response.AvatarData[k]);
				NavigatorManager.Instance.AddNewAvatarItem(response.AvatarData[k].guid);
			}
		}
		// If the server reports failure, the pending fields are cleared and the row keeps its
		// claimable state.
		if (!pktEventInfoClear.baseRecvData.success)
		{
			this._lastEventClearData = null;
			this._lastListItemObject = null;
			return;
		}
		// IsRewarded is set on the same JsonEventData object held in playerData. Later
		// GetNavigatorIconState calls and later reopenings of the window therefore see the claim.
		this._lastEventClearData.IsRewarded = true;
		UIButton component = this._lastListItemObject.transform.Find("BtnOk").GetComponent<UIButton>();
		component.isEnabled = false;
		this._lastListItemObject.transform.Find("IconFinish").gameObject.SetActive(true);
		WindowReward window = WindowManager.instance.GetWindow<WindowReward>();
		window.SetEventReward(this._lastEventClearData);
		window.SetWindowActive(true);
		playerData.needToUpdate = true;
		if (VillageHud.instance != null)
		{
			VillageHud.instance.UpdateNavigatorIcon();
		}
		if (this._currentEventObject != null && this._currentEventInfo != null)
		{
			// The event's badge is recomputed after the claim. The village banner is refreshed
			// only when the badge actually changes.
			bool navigatorIconState = WindowEvent.GetNavigatorIconState(this._currentEventInfo);
			GameObject gameObject = this._currentEventObject.transform.Find("CountIcon").gameObject;
			if (gameObject.activeSelf != navigatorIconState)
			{
				gameObject.SetActive(navigatorIconState);
				VillageHud.instance.GetVillageHudUI().RefreshBanner();
			}
		}
		if (pktEventInfoClear.baseRecvData.success)
		{
			// The analytics label is the event id, the condition id and the condition's
			// description, joined by underscores. For example, event 12 and condition 3 give
			// "12_3_" followed by the description text.
			string parameter2 = string.Concat(new object[]
			{
				this._currentEventInfo.UniqueID,
				"_",
				this._lastEventClearData.UniqueID,
				"_",
				TableManager.instance.GetStringData(this._lastEventClearData.Desc)
			});
			MetapsAnalyticsScript.TrackEvent("Event", parameter2);
		}
		this._lastEventClearData = null;
		this._lastListItemObject = null;
	}

	/// <summary>
	/// Back first closes an open WindowReward popup. This window is closed only when no popup is
	/// showing.
	/// </summary>
	public override void OnClickBackButton()
	{
		if (base.IsActiveWindow<WindowReward>())
		{
			WindowManager.instance.GetWindow<WindowReward>().SetWindowActive(false);
		}
		else
		{
			this.SetWindowActive(false);
		}
	}

	public void OnOrientationChanged()
	{
		// In landscape, the event list sits on the left and the title and info box on the right,
		// and the NPC image is hidden. In portrait, the list sits above the title and info box,
		// the grid is shifted 110 to the right, and the NPC image is shown. The grid keeps its
		// current y in both layouts.
		if (RotationManager.Instance.isLandscape == true)
		{
			this.m_BackGroundSprite.width = 1040;
			this.m_BackGroundSprite.height = 654;
			this.m_EventListBoxBGSprite.width = 390;
			this.m_EventListBoxBGSprite.height = 575;
			this.m_InfoBoxObject.transform.localPosition = new Vector3(202f, -130f);
			this.m_TitleImgTexture.transform.localPosition = new Vector3(204f, 162f);
			this.m_EventListBoxTransform.localPosition = new Vector3(-308f, 0f);
			this.m_EventGrid.transform.localPosition = new Vector3(0f, this.m_EventGrid.transform.localPosition.y);
			this.m_NpcImgObj.SetActive(false);
		}
		else
		{
			this.m_BackGroundSprite.width = 648;
			this.m_BackGroundSprite.height = 1030;
			this.m_EventListBoxBGSprite.width = 615;
			this.m_EventListBoxBGSprite.height = 385;
			this.m_InfoBoxObject.transform.localPosition = new Vector3(0f, -330f);
			this.m_TitleImgTexture.transform.localPosition = new Vector3(0f, -40f);
			this.m_EventListBoxTransform.localPosition = new Vector3(0f, 188f);
			this.m_EventGrid.transform.localPosition = new Vector3(110f, this.m_EventGrid.transform.localPosition.y);
			this.m_NpcImgObj.SetActive(true);
		}
		// Turning the Window object off and on again makes every component under it run OnDisable
		// and OnEnable after the new sizes and positions are set.
		this.m_WindowObj.SetActive(false);
		this.m_WindowObj.SetActive(true);
	}
}
