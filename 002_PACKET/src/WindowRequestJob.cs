/*
 * Drives a two-tab NGUI window of request jobs: tab 0 lists jobs that can be accepted and tab 1
 * lists jobs the player has accepted. Init clears both grids and asks the server for the list.
 * Each server reply handler stores the response in _requestJobList and _nextRenewDate, copies the
 * accepted list and renew date into GameManager's player data, and rebuilds a grid through
 * UpdateRequestJobList. A one-second coroutine compares server time with _nextRenewDate to show
 * either a countdown or the refresh button. Accept, cancel, clear and refresh each send a request
 * whose reply lands in the matching OnRecv method, and rotation changes re-lay the window.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

#region Window

[WindowPrefab(WindowPrefabPath.M4_UI__WindowUI__WindowRequestJob)]
public class WindowRequestJob : BaseMainWindow
{
	//----------------------------------------------------------------------------------------------------


	//------------------------------------------------------------
	private UIGrid _requestJobBoxgrid;
	/// <summary>
	/// Grid for the accepted-jobs tab; _requestJobBoxgrid holds the available jobs, and both are
	/// filled from the same row prefab.
	/// </summary>
	private UIGrid _receivedJobBoxgrid;
	private GameObject _requestJobPrefab;
	private GameObject _effectPrefab;
	private UIScrollView _requestJobScrollView;
	private GameObject _requestJobBoxObj;
	private GameObject _ReceivedJobBoxObj;
	private GameObject _refreshObj;
	private GameObject _timeBoxObj;
	private UILabel _remainTimeLabel;
	private GameObject _emptyListObj;
	/// <summary>
	/// Server renew timestamp kept as text and parsed with DateTime.Parse each time it is compared
	/// with server time; empty until the first reply sets it.
	/// </summary>
	private string _nextRenewDate = string.Empty;

	//lastCheckIndex = 0 => requestListCategory, lastCheckIndex = 1 => receivedListCategory
	private UI_CheckBoxGroup _checkBoxGroup;
	/// <summary>
	/// Lets the category handlers return early when their tab is already shown, so repeat taps do
	/// not rebuild the grid.
	/// </summary>
	private int _lastCheckIndex = 0;

	/// <summary>
	/// Last list response from the server; the tab handlers rebuild from its two lists, so a list
	/// reply must arrive before a tab switch.
	/// </summary>
	private JsonRequestJobList _requestJobList;
	private GameObject _requestJobListTabObj;
	private GameObject _progressJobListTabObj;

	private TweenPosition _npcTweenPos;
	private GameObject _titleObj;
	private GameObject _windowObj;
	private UITexture _backGroundTexture;
	private UISprite _windowBackgroundSprite;

	//--------------------------------------------------------------------------------
	private Vector3 _startLocalPosition = new Vector3();
	/// <summary>
	/// Set by OnClear so OnRecvRequestJobClear can find the cleared job's rewards in player data;
	/// reset to empty after that reply and in Init.
	/// </summary>
	private string _currentRequestJobClearID = string.Empty;

	//------------------------------------------------------------

	#region Basic Interface

	public override E_MAIN_WINDOW_ID GetMainWindowID()
	{
		return E_MAIN_WINDOW_ID.MW_REQUESTJOB;
	}

	public override E_MAIN_WINDOW_GROUP GetMainWindowGroup()
	{
		return E_MAIN_WINDOW_GROUP.WG_NONE;
	}

	/// <summary>
	/// Each reference is looked up only if still unassigned, using fixed child paths, so these
	/// paths must match the window prefab's hierarchy.
	/// </summary>
	private void Awake()
	{
		if (_requestJobBoxgrid == null)
		{
			_requestJobBoxgrid = base.transform.Find("Window/RequestBox/Scroll View/Grid").GetComponent<UIGrid>();
		}

		if (_receivedJobBoxgrid == null)
		{
			_receivedJobBoxgrid = base.transform.Find("Window/QuestBox/Grid").GetComponent<UIGrid>();
		}

		if (_requestJobPrefab == null)
		{
			_requestJobPrefab = jRes.LoadData<GameObject>("UI/M4_UI/ScrollViewItem/RequestJobList", "None");
		}

		if (_effectPrefab == null)
		{
			_effectPrefab = jRes.LoadData_FX<GameObject>("FX/FX_Prefab/UI/FX_UI_Request_on");
		}
		if (_requestJobScrollView == null)
		{
			_requestJobScrollView = base.transform.Find("Window/RequestBox/Scroll View").GetComponent<UIScrollView>();
		}

		if (_refreshObj == null)
		{
			_refreshObj = base.transform.Find("Window/RequestBox/BtnRefresh").gameObject;
		}

		if (_timeBoxObj == null)
		{
			_timeBoxObj = base.transform.Find("Window/RequestBox/TimeBox").gameObject;
		}

		if (_requestJobBoxObj == null)
		{
			_requestJobBoxObj = base.transform.Find("Window/RequestBox").gameObject;
		}

		if (_ReceivedJobBoxObj == null)
		{
			_ReceivedJobBoxObj = base.transform.Find("Window/QuestBox").gameObject;
		}

		if (_remainTimeLabel == null)
		{
			_remainTimeLabel = base.transform.Find("Window/RequestBox/TimeBox/Label").GetComponent<UILabel>();
		}

		if (_emptyListObj == null)
		{
			_emptyListObj = base.transform.Find("Window/RequestBox/Empty Message").gameObject;
		}

		if (_checkBoxGroup == null)
		{
			_checkBoxGroup = base.transform.Find("Window/Category").GetComponent<UI_CheckBoxGroup>();
		}

		if (_npcTweenPos == null)
		{
			_npcTweenPos = base.transform.Find("Npc").GetComponent<TweenPosition>();
		}

		if (_titleObj == null)
		{
			_titleObj = base.transform.Find("TopTitleBox").gameObject;
		}

		if (_windowObj == null)
		{
			_windowObj = base.transform.Find("Window").gameObject;
		}

		if (_backGroundTexture == null)
		{
			_backGroundTexture = base.transform.Find("BackGround").GetComponent<UITexture>();
		}

		if (_windowBackgroundSprite == null)
		{
			_windowBackgroundSprite = base.transform.Find("Window/BackGround").GetComponent<UISprite>();
		}

		if (_requestJobListTabObj == null)
		{
			_requestJobListTabObj = base.transform.Find("Window/Category/Tab01").gameObject;
		}

		if (_progressJobListTabObj == null)
		{
			_progressJobListTabObj = base.transform.Find("Window/Category/Tab02").gameObject;
		}
	}

	private void Start()
	{
	}

	/// <summary>
	/// Refreshes the navigator mark on the available-jobs tab every frame; the accepted tab's mark
	/// is only refreshed by the isUpdate false path.
	/// </summary>
	private void Update()
	{
		UpdateNavigatorIcon(true);
	}

	/// <summary>
	/// Subscribes and then applies the current orientation at once, so the layout is right even if
	/// no rotation event follows; OnDisable removes the same handler.
	/// </summary>
	private void OnEnable()
	{
		RotationManager.Instance.OnOrientationChanged += OnOrientationChanged;
		OnOrientationChanged();
	}

	private void OnDisable()
	{
		RotationManager.Instance.OnOrientationChanged -= OnOrientationChanged;
	}
	#endregion //Basic Interface

	public override void OnEnterWindow(E_MAIN_WINDOW_ID prevWindowID)
	{
	}

	public override void OnResumeWindow(E_MAIN_WINDOW_ID prevWindowID)
	{
	}

	//--------------------------------------------------------------------------------
	#region WindowInit
	//--------------------------------------------------------------------------------
	//--------------------------------------------------------------------------------
	public void Init()
	{
		_lastCheckIndex = 0;
		_currentRequestJobClearID = string.Empty;
		_requestJobBoxgrid.DeleteAllChild();
		_receivedJobBoxgrid.DeleteAllChild();
		_refreshObj.SetActive(false);
		_timeBoxObj.SetActive(false);
		_checkBoxGroup.SetCheckBoxState(0, false);
		_requestJobBoxObj.SetActive(true);
		_ReceivedJobBoxObj.SetActive(false);
		UpdateNavigatorIcon();
		MetaNetworkManager.SendRequestJobList(OnRecvRequestJobList);
	}

	public override void Close()
	{
	}
	#endregion // WindowInit

	//--------------------------------------------------------------------------------
	#region Button Click
	//--------------------------------------------------------------------------------
	public override void OnClickBackButton()
	{
		// If TryToPopWindow returns true the back press is consumed; otherwise the player is sent
		// home.
		if (TryToPopWindow())
		{
			return;
		}

		WindowManager.instance.GotoHome();
	}

	/// <summary>
	/// Rebuilds the available-jobs grid from the cached response rather than asking the server
	/// again.
	/// </summary>
	public void OnRequestJobCategory()
	{
		if (_lastCheckIndex == 0)
			return;

		_lastCheckIndex = 0;
		UpdateRequestJobList(_requestJobList.RequestJobData);
		_requestJobBoxObj.SetActive(true);
		_ReceivedJobBoxObj.SetActive(false);
	}

	public void OnReceivedJobCategory()
	{
		if (_lastCheckIndex == 1)
			return;

		_lastCheckIndex = 1;
		UpdateRequestJobList(_requestJobList.ReceivedJobData, true);
		_requestJobBoxObj.SetActive(false);
		_ReceivedJobBoxObj.SetActive(true);
	}

	public void OnClickRequestJobTrace(JsonRequestJobData requestJobData)
	{
		// ContentsType text is parsed case-insensitively; NONE means the job has no place to trace
		// to, so no popup is shown.
		ContentsTraceType traceType = (ContentsTraceType)Enum.Parse(typeof(ContentsTraceType), requestJobData.ContentsType, true);
		if (traceType == ContentsTraceType.NONE)
			return;

		PopupManager.instance.ShowTwobuttonPopupLocalized("GameUI_Popup_YesNo_RecheckTrace"
			, "GameUI_Common_Yes", delegate {
				// The window is hidden only when GotoContents reports that it moved to the target
				// content.
				if (ContentsTraceManager.Instance.GotoContents(traceType, requestJobData.ChaseChapterID, requestJobData.ChaseQuestID))
				{
					SetWindowActive(false);
				}
			}
			, "GameUI_Common_No", null
		);
	}
	#endregion //Button Click

	//--------------------------------------------------------------------------------
	#region Body
	//--------------------------------------------------------------------------------
	private void UpdateRefreshBtn(bool isRefresh)
	{
		_refreshObj.SetActive(isRefresh);
		_timeBoxObj.SetActive(!isRefresh);
	}

	/// <summary>
	/// Rebuilds one grid from scratch: isMyRequestJob picks the accepted grid, otherwise the
	/// available grid, and every row is a fresh copy of _requestJobPrefab filled by
	/// UIRequestJobItem.
	/// </summary>
	public void UpdateRequestJobList(List<JsonRequestJobData> requestJobDataList, bool isMyRequestJob = false)
	{
		UIGrid usingGrid = isMyRequestJob ? this._receivedJobBoxgrid : this._requestJobBoxgrid;
		usingGrid.DeleteAllChild();

		for (int i = 0; i < requestJobDataList.Count; ++i)
		{
			JsonRequestJobData requestJobData = requestJobDataList[i];
			GameObject requestJobObj = NGUITools.AddChild(usingGrid.gameObject, this._requestJobPrefab);
			requestJobObj.GetComponent<UIRequestJobItem>().SetRequestJobItem(requestJobData, isMyRequestJob);

			UIButton btt = requestJobObj.GetComponent<UIButton>();
			if (btt == null)
				btt = requestJobObj.AddComponent<UIButton>();

			// Click handlers are cleared on every row; only accepted jobs still short of their
			// target get the trace handler, e.g. TermsValue 5 and Count 3 is clickable, 5 and 5 is
			// not.
			btt.onClick.Clear();
			if (isMyRequestJob && requestJobData.TermsValue > requestJobData.Count)
			{
				// The handler is bound by method name, so OnClickRequestJobTrace must keep this
				// name and its single parameter.
				EventDelegate callback_ = new EventDelegate(this, "OnClickRequestJobTrace");
				callback_.parameters[0] = new EventDelegate.Parameter(requestJobData);
				btt.onClick.Add(callback_);
			}
		}

		usingGrid.Reposition();
		if (isMyRequestJob == false)
		{
			// Scrolls back to the top only for the available list; the accepted grid has no scroll
			// view.
			_requestJobScrollView.SetDragAmount(0, 0, false);
		}
		// All three indicators are hidden first; only the available tab turns one of the refresh
		// controls back on, so they stay hidden on the accepted tab.
		this._refreshObj.SetActive(false);
		this._timeBoxObj.SetActive(false);
		this._emptyListObj.SetActive(false);

		if (isMyRequestJob == false)
		{
			DateTime _serverTime = TimerManager.instance.GetServerTime();
			DateTime _nextRenewDate = DateTime.Parse(this._nextRenewDate);

			// Before the renew time the countdown box is shown, at or after it the refresh button
			// is shown.
			if (_serverTime.Ticks < _nextRenewDate.Ticks)
			{
				this._refreshObj.SetActive(false);
				this._timeBoxObj.SetActive(true);
			}
			else
			{
				this._refreshObj.SetActive(true);
				this._timeBoxObj.SetActive(false);
			}

			if (requestJobDataList.Count == 0)
			{
				this._emptyListObj.SetActive(true);
			}
		}
	}

	/// <summary>
	/// Polls once a second for as long as it runs; it only ever turns the refresh button on, and
	/// RefreshState keeps the countdown text current meanwhile.
	/// </summary>
	IEnumerator CrtRefreshState()
	{
		while (true)
		{
			if (RefreshState())
			{
				UpdateRefreshBtn(true);
			}
			yield return new WaitForSeconds(1f);
		}
	}

	/// <summary>
	/// Computes renew time minus server time and treats it as zero when its hours, minutes and
	/// seconds are all zero or below; e.g. 1h 2m 3s left writes "01:02:03" into the label, while 5
	/// seconds past returns true and leaves the label as it was.
	/// </summary>
	bool RefreshState()
	{
		bool isRemainTimeZero = false;
		DateTime _serverTime = TimerManager.instance.GetServerTime();
		DateTime _nextRenewDate = DateTime.Parse(this._nextRenewDate);

		TimeSpan timeSpan = _nextRenewDate - _serverTime;

		if (timeSpan.Hours <= 0 && timeSpan.Minutes <= 0 && timeSpan.Seconds <= 0)
		{
			isRemainTimeZero = true;
		}

		if (isRemainTimeZero == false)
		{
			string remainTimeStr = string.Format("{0:00}:{1:00}:{2:00}",
					timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);

			_remainTimeLabel.SetTextByLocalizedString("GameUI_WindowRequest_RemainCooltime", remainTimeStr);
		}
		return isRemainTimeZero;
	}

	/// <summary>
	/// At most three accepted jobs are allowed, counted from player data; at that limit only a
	/// popup is shown and nothing is sent.
	/// </summary>
	public void OnAccept(Transform trans, string requestJobID)
	{
		if (GameManager.instance.playerData.requestJobDataList.Count >= 3)
		{
			PopupManager.instance.ShowOnebuttonPopupLocalized(string.Empty, "GameUI_Popup_Ok_MaxRequestNow", "GameUI_Common_Ok", null);
			return;
		}
		_startLocalPosition = StaticFunction.TouchPosition(0);
		MetaNetworkManager.SendRequestJobStart(OnRecvRequestJobStart, requestJobID);

		// The row is removed at once, before the server replies; OnRecvRequestJobStart then checks
		// the grid's child count to show the empty message.
		this._requestJobBoxgrid.RemoveChild(trans);
		GameObject.Destroy(trans.gameObject);
	}

	/// <summary>
	/// The cancel request is sent only if the player confirms with Yes.
	/// </summary>
	public void OnCancel(string requestJobID)
	{
		PopupManager.instance.ShowTwobuttonPopupLocalized("GameUI_Popup_YesNo_RecheckDropRequest", "GameUI_Common_Yes", delegate
		{
			MetaNetworkManager.SendRequestJobCancel(OnRecvRequestJobCancel, requestJobID);
		}
		, "GameUI_Common_No", null);
	}

	public void OnClear(string requestJobID)
	{
		// The ID has to be stored before sending, since the reply handler uses it to find the
		// job's rewards.
		_currentRequestJobClearID = requestJobID;
		MetaNetworkManager.SendRequestJobClear(OnRecvRequestJobClear, requestJobID);
	}

	public void OnRefresh()
	{
		// The renew request is sent only on Yes; its reply goes to OnRecvRequestJobRenew.
		PopupManager.instance.ShowTwobuttonPopupLocalized("GameUI_Popup_YesNo_RecheckResetRequest"
			, "GameUI_Common_Yes", delegate
			{
				MetaNetworkManager.SendRequestJobListRenew(OnRecvRequestJobRenew);
			}
			, "GameUI_Common_No", null
		);
	}

	#endregion //Body

	//--------------------------------------------------------------------------------
	#region Recv
	public void OnRecvRequestJobList(object req, ApiClient client)
	{
		// Every reply handler first logs and removes the loading indicator for this request, then
		// casts req to the packet type it expects.
		MetaNetworkManager.Log(client.debugLogString);
		Overlay.instance.DeactivateLoadingIndicatorReq(req);

		PktRequestJobList packet = (PktRequestJobList)req;
		_requestJobList = packet.response;
		_nextRenewDate = packet.response.NextRenewDate;
		this.UpdateRequestJobList(packet.response.RequestJobData);

		// Starts the countdown; later renew replies only change _nextRenewDate, which this running
		// coroutine reads each second.
		StartCoroutine(CrtRefreshState());

		GameManager.instance.playerData.requestJobNextRenewDate = packet.response.NextRenewDate;
		GameManager.instance.playerData.requestJobDataList.Clear();
		// The player's accepted-job list is replaced by the server's, which OnAccept's limit of
		// three is checked against.
		GameManager.instance.playerData.requestJobDataList = packet.response.ReceivedJobData;
	}

	public void OnRecvRequestJobRenew(object req, ApiClient client)
	{
		MetaNetworkManager.Log(client.debugLogString);
		Overlay.instance.DeactivateLoadingIndicatorReq(req);

		PktRequestJobListRenew packet = (PktRequestJobListRenew)req;
		_requestJobList = packet.response;
		_nextRenewDate = packet.response.NextRenewDate;
		this.UpdateRequestJobList(packet.response.RequestJobData);

		GameManager.instance.playerData.requestJobNextRenewDate = packet.response.NextRenewDate;
		// The renew reply's accepted list is replaced with the player's current list, so the
		// accepted tab keeps showing the jobs already held.
		_requestJobList.ReceivedJobData = GameManager.instance.playerData.requestJobDataList;
	}
	/// <summary>
	/// Does not rebuild the available grid, because OnAccept already removed the accepted row; it
	/// updates data and marks and plays the fly-to-tab effect.
	/// </summary>
	public void OnRecvRequestJobStart(object req, ApiClient client)
	{
		MetaNetworkManager.Log(client.debugLogString);
		Overlay.instance.DeactivateLoadingIndicatorReq(req);

		PktRequestJobStart packet = (PktRequestJobStart)req;
		_requestJobList = packet.response;
		_nextRenewDate = packet.response.NextRenewDate;

		GameManager.instance.playerData.requestJobDataList.Clear();
		GameManager.instance.playerData.requestJobDataList = packet.response.ReceivedJobData;
		GameManager.instance.playerData.requestJobNextRenewDate = packet.response.NextRenewDate;

		UpdateNavigatorIcon();

		ShowRequestJobEffect();

		if (this._requestJobBoxgrid.transform.childCount == 0)
		{
			_emptyListObj.SetActive(true);
		}
	}

	public void OnRecvRequestJobCancel(object req, ApiClient client)
	{
		MetaNetworkManager.Log(client.debugLogString);
		Overlay.instance.DeactivateLoadingIndicatorReq(req);

		PktRequestJobCancel packet = (PktRequestJobCancel)req;
		_requestJobList = packet.response;
		_nextRenewDate = packet.response.NextRenewDate;

		GameManager.instance.playerData.requestJobDataList.Clear();
		GameManager.instance.playerData.requestJobDataList = packet.response.ReceivedJobData;
		GameManager.instance.playerData.requestJobNextRenewDate = packet.response.NextRenewDate;
		// Rebuilds the accepted tab from the new list, since cancel happens from that tab.
		UpdateRequestJobList(GameManager.instance.playerData.requestJobDataList, true);
	}

	public void OnRecvRequestJobClear(object req, ApiClient client)
	{
		MetaNetworkManager.Log(client.debugLogString);
		Overlay.instance.DeactivateLoadingIndicatorReq(req);

		PktRequestJobClear packet = (PktRequestJobClear)req;

		//from request job data
		JsonRequestJobData currentRequestJobData = GameManager.instance.playerData.FindRequestJobData(_currentRequestJobClearID);
		if (currentRequestJobData != null)
		{
			SumRewardType firstReward = new SumRewardType();
			firstReward.rewardType = (DailyMissionRewardType)Enum.Parse(typeof(DailyMissionRewardType), currentRequestJobData.RewardType1, true);
			firstReward.rewardId = currentRequestJobData.RewardID1;
			firstReward.rewardCount = currentRequestJobData.RewardCount1;

			SumRewardType secondReward = new SumRewardType();
			secondReward.rewardType = (DailyMissionRewardType)Enum.Parse(typeof(DailyMissionRewardType), currentRequestJobData.RewardType2, true);
			secondReward.rewardId = currentRequestJobData.RewardID2;
			secondReward.rewardCount = currentRequestJobData.RewardCount2;

			List<SumRewardType> sumReward = new List<SumRewardType>();
			// Both rewards go through AddRewardInfo into one list, which is handed to WindowReward
			// for display.
			StaticFunction.AddRewardInfo(sumReward, firstReward.rewardType, firstReward.rewardId, firstReward.rewardCount);
			StaticFunction.AddRewardInfo(sumReward, secondReward.rewardType, secondReward.rewardId, secondReward.rewardCount);

			var windowReward = WindowManager.instance.GetWindow<WindowReward>();
			windowReward.SetRewardItem(sumReward);
		}

		// The cached response is updated field by field rather than replaced, so both tabs rebuild
		// from the post-clear lists.
		_requestJobList.RequestJobData = packet.response.RequestJobData;
		_requestJobList.ReceivedJobData = packet.response.ReceivedJobData;
		_nextRenewDate = packet.response.NextRenewDate;

		GameManager.instance.playerData.UpdateAchievementData(packet.response);

		//미션 갱신
		GameManager.instance.playerData.UpdatePlayerDailyMissionDataOfType(DailyMissionType.Request_Job_Clear, 1, false);
		List<EquipData> tempEquip = packet.response.EquipmentData;
		// Each equipment item and avatar in the reply is added to player data and flagged as new
		// for the navigator.
		for (int i = 0; i < tempEquip.Count; ++i)
		{
			GameManager.instance.playerData.AddEquipData(tempEquip[i]);
			NavigatorManager.Instance.AddNewEquipItem(tempEquip[i].guid);
		}

		List<AvatarData> tempAvatar = packet.response.AvatarData;
		for (int i = 0; i < tempAvatar.Count; ++i)
		{
			GameManager.instance.playerData.AddAvatarData(tempAvatar[i]);
			NavigatorManager.Instance.AddNewAvatarItem(tempAvatar[i].guid);
		}

		GameManager.instance.playerData.requestJobNextRenewDate = packet.response.NextRenewDate;
		GameManager.instance.playerData.requestJobDataList.Clear();
		GameManager.instance.playerData.requestJobDataList = packet.response.ReceivedJobData;
		UpdateRequestJobList(GameManager.instance.playerData.requestJobDataList, true);
		_currentRequestJobClearID = string.Empty;
		UpdateNavigatorIcon();

		// The analytics event uses the job name looked up in String2Table, and is sent only when
		// the reply reports success.
		if (packet.baseRecvData.success && currentRequestJobData != null)
		{
			string requestJobName = TableManager.instance.GetTable<String2Table>().GetStringData(currentRequestJobData.RequestJobName);
			MetapsAnalyticsScript.TrackEvent("Request_Job", requestJobName);
		}
	}


	#endregion //Recv


	#region OrnientationChanged
	/// <summary>
	/// Landscape stretches the background to the UI root size and hides the portrait background;
	/// portrait uses a fixed 1280x720 background plus a portrait layer as wide as the UI root.
	/// Positions pass through CalcPosScreenRatio.
	/// </summary>
	public void OnOrientationChanged()
	{
		if (RotationManager.Instance.isLandscape) //랜드스케이프
		{
			_backGroundTexture.width = RotationManager.Instance.uirootWidth;
			_backGroundTexture.height = RotationManager.Instance.uirootHeight;

			_titleObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-405, 327);
			_windowObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(184, 0);
			_backGroundTexture.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0, 0);

			_npcTweenPos.transform.localScale = new Vector3(1, 1, 1);
			_npcTweenPos.from = RotationManager.Instance.CalcPosScreenRatio(-1000, 0);
			_npcTweenPos.to = RotationManager.Instance.CalcPosScreenRatio(-400, 0);

			_backGroundTexture.transform.Find("BackGroundPortrait").gameObject.SetActive(false);
			_windowBackgroundSprite.height = 594;
		}
		else //하프사이즈 포트레이트
		{
			_backGroundTexture.width = 1280;
			_backGroundTexture.height = 720;

			_titleObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-112, 605);
			_windowObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0, -195);
			_backGroundTexture.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0, 278);

			_npcTweenPos.transform.localScale = new Vector3(0.8f, 0.8f, 1);
			_npcTweenPos.from = RotationManager.Instance.CalcPosScreenRatio(-580, 341);
			_npcTweenPos.to = RotationManager.Instance.CalcPosScreenRatio(-182, 341);

			_backGroundTexture.transform.Find("BackGroundPortrait").gameObject.SetActive(true);
			_backGroundTexture.transform.Find("BackGroundPortrait").GetComponent<UITexture>().width = RotationManager.Instance.uirootWidth;
			_windowBackgroundSprite.height = 575;
		}

		// Toggling each object off and on makes its components run OnDisable and OnEnable again
		// with the new positions and tween ends.
		_npcTweenPos.gameObject.SetActive(false); _npcTweenPos.gameObject.SetActive(true);
		_windowObj.gameObject.SetActive(false); _windowObj.gameObject.SetActive(true);
	}

	#endregion OnrnientationChanged

	#region NavigatorIcon
	/// <summary>
	/// isUpdate true updates only the available tab's mark with index 0; false also updates the
	/// accepted tab with index 1.
	/// </summary>
	private void UpdateNavigatorIcon(bool isUpdate = false)
	{
		if (isUpdate == true)
		{//초기화
			NavigatorManager.Instance.UpdateNavigatorObj(NavigatorManager.NAVIGATOR_TYPE.REQUEST_JOB, NavigatorManager.NAVIGATOR_VIEW_TYPE.MARK,
				_requestJobListTabObj, 0);
		}
		else
		{//엄데이트 하기
			NavigatorManager.Instance.UpdateNavigatorObj(NavigatorManager.NAVIGATOR_TYPE.REQUEST_JOB, NavigatorManager.NAVIGATOR_VIEW_TYPE.MARK,
				_requestJobListTabObj, 0);

			NavigatorManager.Instance.UpdateNavigatorObj(NavigatorManager.NAVIGATOR_TYPE.REQUEST_JOB, NavigatorManager.NAVIGATOR_VIEW_TYPE.MARK,
				_progressJobListTabObj, 1);
		}
	}
	#endregion NavigatorIcon

	#region Animation

	/// <summary>
	/// Does nothing if the effect prefab failed to load; it needs a UI_EffectRenderQueue and at
	/// least one TweenPosition on the prefab.
	/// </summary>
	private void ShowRequestJobEffect()
	{

		if (_effectPrefab != null)
		{
			GameObject effect = Instantiate(_effectPrefab) as GameObject;
			effect.transform.parent = this.transform;

			effect.transform.localScale = Vector3.one;
			effect.transform.localPosition = Vector3.zero; ;

			UI_EffectRenderQueue uiEffRenderQ = effect.GetComponent<UI_EffectRenderQueue>();
			// Ties the effect's render order to the accepted tab's label, the tab the effect flies
			// toward.
			uiEffRenderQ.targetWidget = _progressJobListTabObj.transform.Find("Off/Label").GetComponent<UILabel>(); ;


			// Converts the touch from screen pixels to UI units, with the letterbox viewport
			// height in the y scale, then shifts it so the origin is the screen centre; e.g. UI
			// width 1280 on a 2560 pixel screen gives factor 0.5 and offset -640, so touch x 2000
			// becomes 360.
			float factorLetterBox = LetterBox.instance.viewportRect.height;
			float factorX = (RotationManager.Instance.uirootWidth / (float)Screen.width);
			float factorY = (RotationManager.Instance.uirootHeight / (Screen.height * factorLetterBox));
			float clampedXPos = -((float)Screen.width * factorX) * 0.5f;
			float clampedYPos = -((float)Screen.height * factorY) * 0.5f;

			_startLocalPosition.x = _startLocalPosition.x * factorX + clampedXPos;
			_startLocalPosition.y = _startLocalPosition.y * factorY + clampedYPos;
			_startLocalPosition.z = -300f;


			// Only the converted y is used: the first tween runs from (posX, touch y) to (posX +
			// 150, posY), with posX and posY of 190 and 250 in landscape and 0 and 60 in portrait.
			float posX = RotationManager.Instance.isLandscape ? 190 : 0;
			float posY = RotationManager.Instance.isLandscape ? 250 : 60;

			var tps = effect.GetComponents<TweenPosition>();
			tps[0].from = new Vector3(posX, _startLocalPosition.y, 0);
			tps[0].to = new Vector3(posX + 150, posY, 0);

			effect.SetActive(true);

		}
	}

	#endregion
}
#endregion //Window
