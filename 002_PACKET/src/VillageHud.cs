/*
 * Builds and drives the village screen's HUD: Awake claims the singleton, finds the 2D camera and
 * the VillageHudUI child, attaches a scenario UI root, creates the movement and name UI, and on
 * the first village entry loads the tutorial event state. OnBeginVillageHud then subscribes to
 * orientation changes, applies the rotation lock, shows pending popups and may show the event menu
 * once a day; OnDestroy removes the subscription and the name labels. Each frame Update moves
 * floating name labels, kept in a dictionary keyed by actor, and on its first run restores the
 * last main window or goes home. The static first-entry flag and saved tutorial text outlive any
 * one HUD: SaveTutorialSaveText fills the text that LoadEventState later hands to EventManager,
 * and ResetForLogout restores both. Most other public methods forward to VillageHudUI when it is
 * present.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class VillageHud : BattleHud
{
	/// <summary>
	/// Stays true until LoadEventState runs with isGoingTutorial false; it gates
	/// SaveTutorialSaveText and the first-entry branch in Awake, and ResetForLogout sets it back to
	/// true.
	/// </summary>
	public static bool isFirstEnterVillage = true;
	public const string TUTORIAL_NAME_FIX = "TutorialInputNameFix";

	/// <summary>
	/// Assigned only by an Awake that finds it null, and cleared in OnDestroy unless the game is
	/// shutting down.
	/// </summary>
	public static VillageHud instance;

	/// <summary>
	/// Resolved on first access by finding the child named "PlayerName", then cached; the container
	/// that screenPlayerName creates has that same name and parent, so Find can return it.
	/// </summary>
	public GameObject playerNameObject
	{
		get
		{
			if (_playerNameObject == null) {
				_playerNameObject = transform.Find("PlayerName").gameObject;
			}
			return _playerNameObject;
		}
	}

	#region PlayerName
	Transform _screenPlayerName = null;
	/// <summary>
	/// Created on first access and placed at the bottom-left corner of the UI root, so viewport
	/// rates times root size land on screen: with a 720×1280 root the container sits at
	/// (-360,-640), and viewport (0.5,0.5) maps to (360,640) inside it, the screen centre.
	/// </summary>
	public Transform screenPlayerName
	{
		get
		{
			if (_screenPlayerName == null)
			{
				GameObject go = new GameObject("PlayerName");
				go.layer = LayerMask.NameToLayer("UI");
				_screenPlayerName = go.transform;
				_screenPlayerName.parent = this.transform;
				_screenPlayerName.localPosition = new Vector3(-RotationManager.Instance.uirootWidth * 0.5f, -RotationManager.Instance.uirootHeight * 0.5f, 0f);
				_screenPlayerName.localRotation = Quaternion.identity;
				_screenPlayerName.localScale = Vector3.one;
			}
			return _screenPlayerName;
		}
	}
	#endregion

	/// <summary>
	/// False until the first Update has restored the last main window or gone home; this makes that
	/// block run once per HUD instance.
	/// </summary>
	bool m_bRestoreLastMainWindow = false;
	private GameObject _playerNameObject;
	private UICamera _uiCamera;
	private VillageHudUI _hudUI;
	private UIButton _btnNestWaitingRoom;
	private List<Transform> _hideTransformList;

	/// <summary>
	/// Captured by SaveTutorialSaveText only during the first entry, and passed to EventManager by
	/// LoadEventState.
	/// </summary>
	private static string s_initialTutorialSaveText;

	void Awake()
	{
		// A later HUD that wakes while another still holds the singleton keeps the older
		// reference.
		if (instance == null)
		{
			instance = this;
		}

		_uiCamera = transform.Find("Camera2D").GetComponent<UICamera>();

		_hudUI = transform.Find("VillageHud").GetComponent<VillageHudUI>();

		// Runs before CreateVillageUI, which first touches screenPlayerName and so reads
		// RotationManager's UI root width and height.
		RotationManager.Instance.SetUIRootProperties(GetComponent<UIRoot>());

		// When the scenario root prefab fails to load, no scenario camera is set up and Awake
		// continues.
		GameObject ui_root = jRes.LoadData<GameObject>("UI/UIScenarioRoot");
		if (ui_root != null)
		{
			GameObject go = (GameObject)GameObject.Instantiate(ui_root);
			if (go != null)
			{
				go.name = ui_root.name;
				go.transform.parent = this.transform;
				go.transform.localPosition = Vector3.zero;
				go.transform.localScale = Vector3.one;

				Camera scenarioCamera = _uiCamera.GetComponent<Camera>();

				ScenarioUIMgr.Instance.InitCamera(scenarioCamera);
			}
		}

		LuaScriptManager.Instance.OnInitializeUI("HUD_VILLAGE");

		CreateVillageUI();

		// Only on the first entry: LoadEventState(false) also clears isFirstEnterVillage, so later
		// Awakes skip this branch.
		if (isFirstEnterVillage)
		{
			LoadEventState(false);

			GameManager.instance.villageController.SetFirstEnterVillage();

			WindowChat windowChat = WindowManager.instance.GetWindow<WindowChat>();
			windowChat.SetWindowActive(true);
		}

		if (null != CameraController.camera3d)
		{
			CameraController.camera3d.CameraMoveStyle = CameraMoveStyle.Position;
		}
	}

	public static void ResetForLogout()
	{
		// Returns to first-entry state, so the next login goes through SaveTutorialSaveText and
		// the first-entry branch in Awake again.
		isFirstEnterVillage = true;
		s_initialTutorialSaveText = string.Empty;

		// not to trigger events

		EventManager.SetLastServerSaveText(string.Empty);
		EventManager.SetCompleteIntroTutorial(true);
	}

	public static void SaveTutorialSaveText(string saveText)
	{
		// Ignored once the first entry has finished, so later saves never overwrite the text that
		// LoadEventState uses.
		if (isFirstEnterVillage)
		{
			s_initialTutorialSaveText = saveText;

			// LoadEventState보다 이전에 로딩할 때를 대비해서...

			EventManager.SetLastServerSaveText(saveText);

			// Only isFinished is used from the parsed header; chapter, step, state and isSkipped
			// are discarded.
			int chapter, step;
			string state;
			bool isFinished, isSkipped;

			EventManager.ParseServerSaveHeader(saveText, out chapter, out step, out state, out isFinished, out isSkipped);

			EventManager.SetCompleteIntroTutorial(isFinished);
		}
	}

	public static void LoadEventState(bool isGoingTutorial)
	{
		EventManager.Instance.LoadEventState(s_initialTutorialSaveText);

		// When the account still needs a name and main quest 10101010 is cleared, the name-fix
		// script is pushed so the player must enter a nickname.
		if (LoginModeController.NeedToEnterAccountName() 
		    && TableManager.instance.GetTable<QuestTable>().GetMainQuestProcess(10101010) == QuestProcess.CLEARED)
		{
			// 강제로 닉네임을 입력하도록 하는 이벤트 스크립트를 진행하도록 한다
			EventManager.Instance.PushEventScript(TUTORIAL_NAME_FIX, true);
		}

		// While going into the tutorial the first-entry flag stays true, so state loaded later
		// still counts as a first entry.
		if (!isGoingTutorial)
		{
			isFirstEnterVillage = false;
		}
	}

	void Start()
	{
	}

	public void OnBeginVillageHud()
	{
		RefreshNewItemCountOnButtonsAll();

		RotationManager.Instance.OnOrientationChanged += new RotationManager.OrientationChangedListener(OnOrientationChanged);

		// 튜토리얼 회전은 이벤트 대사가 나오면 회전 가능 하도록 변경
		if (GameManager.instance.IsTutorialWidgetActive ()
		    && RotationManager.Instance.isLockRotation
		    && RotationManager.Instance.GetPrefLockRotation() == 0)
		{
			// The current lock is written to prefs only when the tutorial widget is up, rotation
			// is locked and the stored pref reads 0; the restore call below then reads prefs.
			RotationManager.Instance.SavePrefLockRotation();
		}

		RotationManager.Instance.RestoreLockRotationByPref();

		RotationManager.Instance.OrientationChanged();

		_hudUI.SetRotationLockButton();

		_hudUI.SetCloseBtn();

		// Fades the movement control sprite toward alpha 0.4 through HideControlMoveUi's 0.3
		// second tween.
		HideControlMoveUi(0.4f);

		WindowChat windowChat = WindowManager.instance.PeekWindow<WindowChat>();

		if (windowChat != null)
		{
			windowChat.SetActiveChattingWindow(true);
		}

		// 던전, 요정 시련, 원탁의 기사, 인연 시련 모두 실패시 마을에서 Alert 창 + 던전 진입창이 뜹니다.

		if (!GameManager.instance.IsTutorialWidgetActive () 
		    && QuestManager.instance.missionCloseTypeForVillage == QuestManager.MissionCloseType.FAILED)
		{
			// The failure flag is cleared before the popup, so each failure shows the
			// recommendation only once.
			QuestManager.instance.missionCloseTypeForVillage = QuestManager.MissionCloseType.NONE;

			PopupManager.instance.ShowPopupMissionFailedRecommend();
		}

		if (UIHelper.instance.IsShowIOSAppAppraisal)
		{
			// 아이폰에서 리뷰 요청
			PlatformManager.Instance.RequestAppReview();
			// After the review request, the current app version code is recorded with state DONE.
			UIHelper.instance.SetAppAppraisalInfo(PlatformManager.Instance.GetAppVersionCode(), UIHelper.AppAppraisalState.DONE);
		}

		SetShowEventMenuScrollViewItem();
	}

	void OnDestroy()
	{
		// During shutdown all cleanup is skipped, including the handler removal and the singleton
		// reset.
		if (GameManager.isShuttingDown) return;

		// Pairs with the subscription made in OnBeginVillageHud.
		RotationManager.Instance.OnOrientationChanged -= new RotationManager.OrientationChangedListener(OnOrientationChanged);

		ClearAllPlayerName();

		instance = null;
	}

	void Update()
	{
		UpdatePlayerNameScreenPos();

		if (!m_bRestoreLastMainWindow )
		{
			GameManager.instance.villageController.SetDarkLairPreviewActive (false);

			// With no window to restore the HUD goes home; otherwise the restored window covers
			// the village, so the 3D camera, movement control and name labels are turned off.
			if (!WindowManager.instance.RestoreLastMainWindow())
			{
				WindowManager.instance.GotoHome();
			}
			else
			{
				Hide3dCamera(true);
				ShowControlMoveUI(false);
				ShowScreenPlayerNames(false);
			}

			m_bRestoreLastMainWindow = true;
		}
	}

	public VillageHudUI GetVillageHudUI()
	{
		return _hudUI;
	}

	#region Downside button action

	public void UpdateHomeUI(bool isHome)
	{
		VillageHudUI vUI = GetVillageHudUI();

		if( vUI != null )
		{
			vUI.UpdateHomeUI( isHome );
		}
	}

	public void OnHome()
	{
		VillageHudUI vUI = GetVillageHudUI();

		if( vUI != null )
		{
			vUI.OnHome();
		}
	}

	Camera _3dCamera = null;
	public void Hide3dCamera(bool hide = true)
	{
		// Does nothing when the state is unchanged, so the remembered camera is never overwritten
		// by a second hide.
		if (hide == _hide3dCamera)
			return;

		// The audio listener moves with the view: the 3D camera's listener is on while shown, and
		// the HUD's own listener is on while hidden.
		if( CameraController.camera3d != null && CameraController.camera3d.audioListenerTransfrom != null )
			CameraController.camera3d.audioListenerTransfrom.GetComponent<AudioListener>().enabled = !hide;

		Enable2DCameraAudioListener( hide );

		if (hide)
		{
			// Camera.main at the time of hiding is remembered so the show branch re-enables that
			// same camera, then the reference is released.
			_3dCamera = Camera.main;
			_3dCamera.enabled = false;
		}
		else
		{
			_3dCamera.enabled = true;
			_3dCamera = null;
		}
		_hide3dCamera = hide;
	}

	public void Enable2DCameraAudioListener( bool isEnable  )
	{
		// Adds a listener to the HUD object on first use and reuses it afterwards.
		AudioListener albefore = this.gameObject.GetComponent<AudioListener>();
		if( null == albefore )
		{
			albefore = this.gameObject.AddComponent<AudioListener>();
		}
		albefore.enabled = isEnable;
	}

	bool _hide3dCamera = false;
	public bool IsHide3dCamera()
	{
		return _hide3dCamera;
	}

	public void OnChallenge()
	{
		WindowManager.instance.PushWindow<WindowChallenge>();
	}

	/// <summary>
	/// True only until the first OnQuestMenu call that reaches VillageHudUI; every later call
	/// passes false.
	/// </summary>
	private bool _needToOpenPrevQuest = true;

	public void OnQuestMenu( bool ignorePreviousQuest )
	{
		VillageHudUI vUI = GetVillageHudUI();

		if( vUI != null )
		{
			vUI.OnQuestMenu( ignorePreviousQuest, _needToOpenPrevQuest );

			_needToOpenPrevQuest = false;
		}
	}

	public void MainMenuUpdateButtonState()
	{
		if (_hudUI != null)
		{
			_hudUI.MainMenuUpdateButtonState();
		}
	}

	public void OnToggleLogView()
	{
		// print log view

		// exception viewer

		GameTestProperty.bEnableExceptionViewer = !GameTestProperty.bEnableExceptionViewer;

		// The flag is flipped first, then the ExceptionViewer on the GameManager object is added
		// or destroyed to match it, and a toast shows the new value.
		ExceptionViewer exceptionViewer = GameManager.instance.gameObject.GetComponent<ExceptionViewer>();

		if( GameTestProperty.bEnableExceptionViewer == true )
		{
			if( exceptionViewer == null )
			{
				GameManager.instance.gameObject.AddComponent< ExceptionViewer >();
			}
		}
		else
		{
			if( exceptionViewer != null )
			{
				Destroy( exceptionViewer );
			}
		}

		GLog.Debug.Log(string.Empty + GameTestProperty.bEnableExceptionViewer);

		Overlay.instance.ActivateToastMessage("Log View = " + GameTestProperty.bEnableExceptionViewer);
	}

	public void OnShowNotice()
	{
		Overlay.instance.WebView_OpenURL(PatchManager.Instance.GetNoticeURL(), "GameUI_WebView_Title_Notice");
		Overlay.instance.SetOpenDailyWebView();
	}

#region OnService

	public void OnFBShareScreenShot()
	{
	}

	public void OnTWShareScreenShot()
	{
	}

	public void OnCashShop()
	{
		WindowCashShop windowCashShop = WindowManager.instance.GetWindow<WindowCashShop>();
		windowCashShop.ShowDiaPopup(); 
	}

#endregion
	#endregion

	#region create/delete
	void CreateVillageUI()
	{
		// The screenPlayerName getter creates the container on first access, so that check always
		// passes.
		if (controlMoveUi != null)
		{
			controlMoveUi.gameObject.SetActive(true);
		}
		if (screenPlayerName != null)
		{
			screenPlayerName.gameObject.SetActive(true);
		}
		if (NavigatorManager.Instance != null)
		{
			NavigatorManager.Instance.CheckEtcItemList();
		}

		UIHelper.instance.CheckAllReceiveLevelupPackage();
	}
	#endregion


	public void UpdateAccountInfo()
	{
		VillageHudUI vUI = GetVillageHudUI();

		if( vUI != null )
		{
			vUI.UpdateAccountInfo();
		}
	}

	public void UpdateMailList()
	{
		MetaNetworkManager.SendMailList(new ApiClient.OnRecvHandler(OnRecvMailList));
	}

	void OnRecvMailList(object req, ApiClient client)
	{
		MetaNetworkManager.Log(client.debugLogString);
		// The mail list and total count are stored first, then the gift marker is shown only when
		// the stored list is non-empty.
		PktMailList mailRes = (PktMailList)req;

		GameManager.instance.playerData.SetMailDataList(mailRes.response.MailData, mailRes.response.MailTotalCount);
		SetNavigatorGift(GameManager.instance.playerData.mailDataList.Count > 0);
	}

	public void HideMainMenu( bool hide )
	{
		// Outside the home window the request is ignored.
		if (WindowManager.instance.IsHome())
		{
			VillageHudUI vUI = GetVillageHudUI();
			if (vUI != null) 
			{
				vUI.HideMainMenu(hide);
			}
		}
	}

	UISprite _hideControlMoveSprite;
	public void HideControlMoveUi( float alpha )
	{
		if( _hideControlMoveSprite == null )
		{
			// Found once, inactive children included, then cached for later fades.
			_hideControlMoveSprite = controlMoveUi.GetComponentInChildren<UISprite>(true);
		}

		TweenAlpha ta = _hideControlMoveSprite.GetComponent<TweenAlpha>();

		if( ta == null )
		{
			ta = _hideControlMoveSprite.gameObject.AddComponent<TweenAlpha>();
		}

		ta.duration = 0.3f;
		// Starting from the sprite's current alpha lets a new fade continue from an interrupted
		// one: from 1.0 toward 0.4 the value changes over 0.3 seconds.
		ta.from = _hideControlMoveSprite.alpha;
		ta.to = alpha;
		ta.ResetToBeginning();
		ta.enabled = true;
	}

	UISprite _hideControlMoveSpriteSecond;

	public void ShowUI( bool show )
	{
		VillageHudUI vUI = GetVillageHudUI();

		if( vUI != null )
		{
			vUI.ShowUI( show );
		}

		// VillageHudUI gets the requested value, but while the 3D camera is hidden the movement
		// control and name labels stay off even if show is true.
		if (show == true && _hide3dCamera == true)
		{
			show = false;
		}

		ShowControlMoveUI(show);

		ShowScreenPlayerNames(show);
	}

	public void ShowControlMoveUI( bool show )
	{
		if( controlMoveUi != null )
		{
			controlMoveUi.gameObject.SetActive(show);
		}
		if( controlMoveUiSecond != null )
		{
			controlMoveUiSecond.gameObject.SetActive(show);
		}
	}

	public void ShowScreenPlayerNames(bool show)
	{
		if (screenPlayerName != null)
		{
			screenPlayerName.gameObject.SetActive(show);
		}
	}

	public void ShowUIWithoutTop( bool show )
	{
		VillageHudUI vUI = GetVillageHudUI();

		if( vUI != null )
		{
			vUI.ShowUIWithoutTop( show );
		}

		// Name labels are hidden whatever value show has.
		ShowScreenPlayerNames(false);
	}

	public void ShowUIWithoutTopAndBottomMenu( bool show )
	{
		VillageHudUI vUI = GetVillageHudUI();

		if( vUI != null )
		{
			vUI.ShowUIWithoutTopAndBottomMenu( show );
		}

		ShowScreenPlayerNames(false);
	}

	public void SetActiveVillageUIObject(bool active)
	{
		VillageHudUI vUI = GetVillageHudUI();

		if( vUI != null )
		{
			vUI.SetActiveVillageUIObject( active );
		}
	}

	#region player name
	/// <summary>
	/// One label transform per actor, each parented under screenPlayerName; it is filled by
	/// AddPlayerName and emptied by RemovePlayerName and ClearAllPlayerName.
	/// </summary>
	Dictionary<PlayerActor, Transform> _playerNameList = new Dictionary<PlayerActor, Transform>();
	public void AddPlayerName(PlayerActor playerActor)
	{
		if (playerActor == null)
			return;

		GameObject playerNamePrefab = (GameObject)jRes.LoadData<GameObject>("UI/ShowUI/Show_UserName");
		GameObject playerNameObject = null;
		if ((playerNameObject = (GameObject)GameObject.Instantiate(playerNamePrefab)) == null)
		{
			GLog.Debug.LogError("Player Name Prefab Instantiate Failed");
			return;
		}

		// nickname and charactername
		if(GameManager.instance.playerData.GetCharacterData(playerActor.characterData.guid) != null)
		{
			// When the actor's character guid is in the local player's data, child 1 shows the
			// account name and child 0 is hidden; for other players child 0 shows the character
			// name.
			playerNameObject.transform.GetChild(0).gameObject.SetActive(false);
			playerNameObject.transform.GetChild(1).GetComponentInChildren<UILabel>().text = GameManager.instance.playerData.accountName;
		}
		else
		{
			playerNameObject.transform.GetChild(1).gameObject.SetActive(false);
			playerNameObject.transform.GetChild(0).GetComponentInChildren<UILabel>().text = playerActor.characterData.name;
		}

		// Child 2 is the blacklist icon, shown when the actor's user is blacklisted;
		// UpdatePlayerNameScreenPos refreshes it each frame.
		playerNameObject.transform.GetChild(2).gameObject.SetActive(FriendManager.instance.GetIsBlackList(playerActor.user_guid));
		playerNameObject.transform.parent = screenPlayerName;
		playerNameObject.transform.localScale = playerNamePrefab.transform.localScale;

		// Each actor can be registered once; Dictionary.Add throws for a key already present.
		_playerNameList.Add(playerActor, playerNameObject.transform);
	}

	public void RemovePlayerName(PlayerActor playerActor)
	{
		// The indexer throws KeyNotFoundException for an actor that was never added.
		Transform nameTransform = _playerNameList[playerActor];
		_playerNameList.Remove(playerActor);
		Destroy(nameTransform.gameObject);
	}

	public void ClearAllPlayerName()
	{
		Dictionary<PlayerActor, Transform>.Enumerator etor = _playerNameList.GetEnumerator();
		while (etor.MoveNext())
		{
			// Every label object is destroyed before the dictionary is emptied.
			Destroy(etor.Current.Value.gameObject);
		}

		_playerNameList.Clear();
	}

	public void UpdatePlayerNameScreenPos()
	{
		// Labels are only placed when a game mode exists and has a local player actor with a
		// controller, since distances are measured from that actor.
		if (GameManager.instance.currentGameModeController == null)
			return; ;

		if (GameManager.instance.currentGameModeController.teamManager.GetPlayerControllerActor() == null)
			return;

		if (GameManager.instance.currentGameModeController.teamManager.GetPlayerControllerActor().actorController == null)
			return;

		Dictionary<PlayerActor, Transform>.Enumerator etor = _playerNameList.GetEnumerator();
		while (etor.MoveNext())
		{
			KeyValuePair<PlayerActor, Transform> keyValuePair = etor.Current;
			PlayerActor target = keyValuePair.Key;
			Transform playerName = etor.Current.Value;

			// Actors without an active controller object keep their label hidden.
			if (target.actorController == null || !target.actorController.gameObject.activeSelf)
			{
				playerName.gameObject.SetActive(false);
				continue;
			}

			Vector3 currentPlayerPos = GameManager.instance.currentGameModeController.teamManager.GetPlayerControllerActor().transform.position;
			Vector3 targetPlayerPos = target.actorController.transform.position;

			// 225 is 15 squared, so labels are hidden beyond 15 world units: an offset of (9,0,12)
			// gives 81+144=225 and stays shown, while (10,0,12) gives 244 and is hidden.
			if ((targetPlayerPos - currentPlayerPos).sqrMagnitude > 225)
			{
				playerName.gameObject.SetActive(false);
				continue;
			}

			// Without a 3D camera the rate stays zero; IsInsideScreen accepts zero, so the label
			// goes to the container origin at the bottom-left corner.
			Vector3 rate = Vector3.zero;
			if (CameraController.camera3d != null)
			{
				// The label anchor is 0.5 units above the actor's head dummy, in viewport
				// coordinates where z is depth from the camera.
				rate = CameraController.camera3d.valtevikCamera.WorldToViewportPoint(target.actorController.actorDummyHead.transform.position + new Vector3(0f, 0.5f, 0f));
			}

			if (IsInsideScreen(rate))
			{
				playerName.gameObject.SetActive(true);
				//Black icon
				playerName.GetChild(2).gameObject.SetActive(FriendManager.instance.GetIsBlackList(target.user_guid));
				// Viewport rates become UI units relative to the bottom-left container:
				// (0.25,0.75) on a 720×1280 root gives (180,960).
				rate.x = rate.x * RotationManager.Instance.uirootWidth;
				rate.y = rate.y * RotationManager.Instance.uirootHeight;
				playerName.localPosition = new Vector3(rate.x, rate.y);
			}
			else
			{
				playerName.gameObject.SetActive(false);
			}
		}
	}

	bool IsInsideScreen(Vector3 position)
	{
		// Allows a 10% margin past each edge so labels near the border stay visible; a negative z
		// means the point is behind the camera.
		if (position.x < -0.1f || position.x > 1.1f || position.y < -0.1f || position.y > 1.1f || position.z < 0.0f)
			return false;

		return true;
	}

	public void ShowUserInfo(ActorController actorController)
	{
		if (GameManager.instance.IsTutorialWidgetActive ())
		{
			return;
		}

		VillageModeController controller = GameManager.instance.currentGameModeController as VillageModeController;

		Vector3 currentPlayerPos = GameManager.instance.currentGameModeController.teamManager.GetPlayerControllerActor().transform.position;
		Vector3 targetPlayerPos = actorController.transform.position;

		// Uses the same 15-unit radius as the name labels, so only players whose label can show
		// open the info view.
		if ((targetPlayerPos - currentPlayerPos).sqrMagnitude > 225)
		{
			return;
		}

		// The HUD, chat and other users are hidden, and the camera is focused on the target,
		// before the info window is filled and shown.
		ShowUI(false);

		WindowChat windowChat = WindowManager.instance.PeekWindow<WindowChat>();
		if (windowChat != null)
		{
			windowChat.SetActiveChattingWindow(false);
		}

		controller.HideOtherUser(true, actorController, true);

		CameraController.camera3d.SetUserInfoOn(actorController);

		WindowUserInfo windowUserInfo = WindowManager.instance.GetWindow<WindowUserInfo>();
		windowUserInfo.SetUserInfo(actorController);
		windowUserInfo.gameObject.SetActive(true);
	}

	#endregion

	#region New item count
	public void RefreshNewItemCountOnButtonsAll()
	{
		RefreshNewItemCountOnButton_DailyMission();
		RefreshNewItemCountOnButton_Gift();
	}

	public void RefreshNewItemCountOnButton_DailyMission()
	{
		VillageHudUI vUI = GetVillageHudUI();

		if( vUI != null )
		{
			vUI.RefreshNewItemCountOnButton_DailyMission();
		}
	}

	public void RefreshNewItemCountOnButton_AchievementMission()
	{
		VillageHudUI vUI = GetVillageHudUI();

		if( vUI != null )
		{
			vUI.RefreshNewItemCountOnButton_AchievementMission();
		}
	}

	public void RefreshNewItemCountOnButton_Gift()
	{
		VillageHudUI vUI = GetVillageHudUI();

		if( vUI != null )
		{
			vUI.RefreshNewItemCountOnButton_Gift();
		}
	}
	#endregion

	public void UpdateNavigatorIcon()
	{
		VillageHudUI vUI = GetVillageHudUI();

		if( vUI != null )
		{
			vUI.UpdateNavigatorIcon();
		}
	}

	public void SetNavigatorGift( bool isActive )
	{
		VillageHudUI vUI = GetVillageHudUI();

		if( vUI != null )
		{
			vUI.SetNavigatorGift( isActive );
		}
	}

	public void SetMainMenuOnOff(bool openState)
	{
		VillageHudUI vUI = GetVillageHudUI();

		if( vUI != null )
		{
			vUI.SetMainMenuOnOff( openState );
		}
	}

	#region 마을 트리거 연동

	public enum VillageTriggerType : int 
	{
		Gate_Challenge = 1001,
		Gate_Quest = 1002,
	}

	public void ShowUIByNpcID(int npcID)
	{
		// Menus open only while NPC interaction is enabled; NPC 103 opens nothing, and any id not
		// listed opens nothing.
		if (m_EnableShowUIByNpcID)
		{
			MainMenuButtonGroup group = WindowManager.instance.GetWindow<MainMenuButtonGroup>();

			switch (npcID)
			{
				case 101:
					group.OnItemMenu();
					break;
				case 102:
					group.OnGachaMenu();
					break;
				case 103:
					break;
				case 105:
					_hudUI.OnShowPeriodShop();
					break;
				case 106:
					_hudUI.OnShowRequestJob();
					break;
			}
		}

		// The interaction event fires for every id, even while menu opening is disabled.
		EventManager.Instance.TriggerEvent(E_EVENT_TYPE.NPC_INTERACTION, npcID);
	}

	public void ShowUIByTrigger(int triggerId)
	{
		switch (triggerId)
		{
			// Both gates behave the same: character control stops first, and the yes/no popup
			// opens only when no message popup is already up; Yes reopens the main menu and the
			// quest menu, ignoring the previous quest.
			case (int)VillageTriggerType.Gate_Challenge:
				if (IsGateTriggerEnabled((int)VillageTriggerType.Gate_Challenge))
				{
					LuaScriptInterface.StopCharacterControl(null);
					if (PopupManager.instance.IsMsgPopupActive())
					{
						return;
					}
					PopupManager.instance.ShowTwobuttonPopupLocalized("GameUI_Popup_YesNo_EnterWolrdMap", "GameUI_Common_Yes",
                    () =>
                    {
						HideMainMenu(false);
						OnQuestMenu(true);
                    }, "GameUI_Common_No", null);
				}
				break;
			case (int)VillageTriggerType.Gate_Quest:
				if (IsGateTriggerEnabled((int)VillageTriggerType.Gate_Quest))
				{
					LuaScriptInterface.StopCharacterControl(null);
					if (PopupManager.instance.IsMsgPopupActive())
					{
						return;
					}
					PopupManager.instance.ShowTwobuttonPopupLocalized("GameUI_Popup_YesNo_EnterWolrdMap", "GameUI_Common_Yes",
                    () =>
                    {
						HideMainMenu(false);
						OnQuestMenu(true);
                    }, "GameUI_Common_No", null);
				}
				break;
		}

	}

	/// <summary>
	/// Set through SetNpcInteraction; ShowUIByNpcID reads it.
	/// </summary>
	bool m_EnableShowUIByNpcID = true;
	public void SetNpcInteraction(bool bSet)
	{
		m_EnableShowUIByNpcID = bSet;
	}

	/// <summary>
	/// Holds each disabled gate id at most once; a gate is enabled whenever its id is absent.
	/// </summary>
	List<int> m_DisabledGateIDs = new List<int>();
	public void SetEnableGateTrigger(int gateID, bool bSet)
	{
		if (bSet)
		{
			if (m_DisabledGateIDs.Contains(gateID))
				m_DisabledGateIDs.Remove(gateID);
		}
		else
		{
			if (m_DisabledGateIDs.Contains(gateID) == false)
				m_DisabledGateIDs.Add(gateID);
		}
	}

	bool IsGateTriggerEnabled(int gateID)
	{
		// While the screenshot window is active, every gate counts as disabled whatever the list
		// holds.
		if (WindowManager.instance.IsActiveWindow<WindowScreenShot>())
		{
			return false;
		}

		if (m_DisabledGateIDs.Contains(gateID))
			return false;

		return true;
	}
	#endregion

	public bool IsAblePortraitWindow()
	{
		if (RotationManager.Instance.isLandscape)
			return false;

		return true;
	}

	public void OnOrientationChanged()
	{
		// Runs first so the layout below uses the recalculated screen size.
		CalcScreenSize();		// 가로-세로 변경에 따른 스크린 사이즈 자동변경

		{
			// Every Button2D under Screen2D recalculates its own size for the new orientation.
			GameObject obj = GameObject.Find("Screen2D");
			if (obj !=null)
			{
				foreach (Button2D button in obj.transform.GetComponentsInChildren<Button2D>())
				{
					button.CalcScreenSize();
				}
			}
		}
		{
			{
				BoxCollider moveCollider = controlMoveUi.GetComponent<BoxCollider>();
				{
					Transform direct = controlMoveUi.Find("BackDirect");

					// Portrait centres the movement pad horizontally at y 470 with scale 0.8: for
					// a 720-wide screen the centre is (360,470), and the 650×200 collider is
					// centred 100 units to the right at (460,470).
					if (IsAblePortraitWindow())
					{
						controlMoveUi.localPosition = RotationManager.Instance.CalcPosScreenRatio(-360f, -640f);
						controlMoveInitialCenterPos = new Vector3(_screenWidth*0.5f, 470f, 0f);
						direct.localScale = Vector3.one*0.8f;
						direct.localPosition = controlMoveInitialCenterPos;
						moveCollider.center = controlMoveInitialCenterPos;
						moveCollider.center = new Vector3(controlMoveInitialCenterPos.x + 100, controlMoveInitialCenterPos.y, controlMoveInitialCenterPos.z);
						moveCollider.size = new Vector3(650f, 200f, 1f);
					}
					else
					{
						// Landscape uses a fixed (200,200) centre, full scale and a 265 square
						// collider.
						controlMoveUi.localPosition = RotationManager.Instance.CalcPosScreenRatio(-640f, -360f);
						controlMoveInitialCenterPos = new Vector3(200, 200f, 0f);
						direct.localScale = Vector3.one;
						direct.localPosition = controlMoveInitialCenterPos;
						moveCollider.center = controlMoveInitialCenterPos;
						moveCollider.size = new Vector3(265f, 265f, 1f);
					}

					_hudUI.OnOrientationChanged();

					// Keeps the name container at the bottom-left corner of the new screen size,
					// as screenPlayerName does at creation.
					playerNameObject.transform.localPosition = new Vector3(-_screenWidth * 0.5f, -_screenHeight * 0.5f, 0f);

					// A screenshot window keeps the main menu hidden after the layout change.
					if (WindowManager.instance.IsActiveWindow<WindowScreenShot>())
					{
						HideMainMenu(true);
					}
				}
			}
		}
	}

	public void ShowMenuScrollViewItem(int itemIndex)
	{
		VillageHudUI vUI = GetVillageHudUI();

		if (vUI != null)
		{
			vUI.ShowMenuScrollViewItem(itemIndex);
		}
	}

	private void SetShowEventMenuScrollViewItem()
	{
		// Skipped during the tutorial and when the event quest content is not open.
		if (GameManager.instance.IsTutorialWidgetActive())
		{
			return;
		}

		bool isShowOpenContents = StaticFunction.OpenContentsInfo(OpenContentID.EVENT_QUEST);
		if (isShowOpenContents == false)
		{
			return;
		}

		DateTime now = TimerManager.instance.GetServerTime();
		bool canOpenEventMenu = false;
		if (GameManager.instance.playerData.eventQuestList != null)
		{
			// DayOfWeek counts from Sunday as 0; it is shifted so Monday is 0 and Sunday 6, to
			// index WeekDays: Sunday 0 becomes 6, Wednesday 3 becomes 2.
			int day = (int)now.DayOfWeek;

			day = (day == 0 ? 6 : day - 1);

			for (int i = 0; i < GameManager.instance.playerData.eventQuestList.Count; i++)
			{
				JsonEventQuest info = GameManager.instance.playerData.eventQuestList[i];
				//Day filter
				if (info.WeekDays[day] == 0)
				{
					continue;
				}

				//Playcount condition
				if (info.PlayMax != 0 && info.PlayCount >= info.PlayMax)
				{
					continue;
				}

				//Table master data information
				QuestTable.ChapterData data = TableManager.instance.GetTable<QuestTable>().GetEventChapterData(info.ChapterID);
				if (data == null)
				{
					continue;
				}

				bool isQuestReady = data.IsHaveQuestInfo(QuestType.EVENTNEST);
				if (isQuestReady == false)
				{
					continue;
				}

				// Missing start or end text means the quest has no season limit, so the menu opens
				// and the search stops.
				if (info.Start.IsNoneOrEmpty() || info.End.IsNoneOrEmpty())
				{
					canOpenEventMenu = true;
					break;
				}

				// DateTime.Parse uses the current culture and throws FormatException on text it
				// cannot read.
				DateTime start = DateTime.Parse(info.Start);
				DateTime end = DateTime.Parse(info.End);

				//Season condition
				if (now.Ticks < start.Ticks || now.Ticks > end.Ticks)
				{
					continue;
				}

				// Both checks use strict bounds, so a time exactly at start or end passes the
				// season check above but opens nothing here.
				if (info.OpenCondition.Count == 0 && now.Ticks > start.Ticks && now.Ticks < end.Ticks)
				{
					canOpenEventMenu = true;
				}
				//Open day condition	
				else if (info.OpenCondition.Count != 0 && now.Ticks > start.Ticks && now.Ticks < end.Ticks)
				{
					// Any open window that contains the current time is enough to open the menu.
					for (int j = 0; j < info.OpenCondition.Count; j++)
					{
						JsonOpened condition = info.OpenCondition[j];

						DateTime open = DateTime.Parse(condition.Start);
						DateTime close = DateTime.Parse(condition.End);
						if (now.Ticks > open.Ticks && now.Ticks < close.Ticks)
						{
							canOpenEventMenu = true;
							break;
						}
					}
				}

				if (canOpenEventMenu)
				{
					break;
				}
			}
		}

		if (!canOpenEventMenu)
		{
			return;
		}

		string guid = GameManager.instance.playerData.guid;
		// The last display time is stored per player guid, so each account on the device is
		// tracked apart.
		string keyName = string.Format("PREFS_EVENTMENU_SHOWTIME_{0}", guid);

		string timeText = PlayerPrefs.GetString(keyName, string.Empty);
		if (!timeText.IsNoneOrEmpty())
		{
			DateTime prevShowTime = DateTime.Parse(timeText);

			// Fields are compared one by one: same year and month with a day difference below 1
			// returns early; last shown on the 31st and now the 1st of the next month gives
			// monthCount 1, so the menu shows.
			int yearCount = now.Year - prevShowTime.Year;
			int monthCount = now.Month - prevShowTime.Month;
			int dayCount = now.Day - prevShowTime.Day;

			//Only the first time a day
			if (yearCount == 0 && monthCount == 0 && dayCount < 1)
			{
				return;
			}
		}

		ShowMenuScrollViewItem(1);

		// Written as a long date string, which DateTime.Parse reads back above; it is saved only
		// when the menu was actually shown.
		PlayerPrefs.SetString(keyName, now.ToLongDateString());
	}
}
