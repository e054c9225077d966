/*
 * Keeps one GameManager alive across scene loads and owns the client's global startup, mode and
 * resource state. Awake claims the static instance and destroys any duplicate. Start either runs
 * InitGameManager itself or leaves it to the title flow, then enters initGameMode through
 * ChangeMode, which swaps the single BaseModeController component. InitGameManager brings up the
 * managers, font, FX bundles, ABDownloader and tutorial UI, then starts LoadTablesAsync; other
 * code polls that coroutine's flags through the WaitFor… coroutines. LoadAssetBundleSetup and the
 * CDN-config callbacks decide bundle use, and Update and LateUpdate drive timers, the
 * tutorial-widget hold window, deferred unloading of unused assets, and handling after the app
 * resumes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

public class GameManager : MonoBehaviour
{

	/// <summary>
	/// Stored in the static assetBundleServer. NOT_USING is the first member, so it is the value in
	/// effect when LoadAssetBundleSetup finds no AssetBundleSetup component.
	/// </summary>
	public enum AssetBundleServer
	{
		NOT_USING,	// 자원을 유니티 내부적으로 들고 있는 경우
		LOCAL,		// 로컬 서버에서 라이트 버전으로
		SERVER		//서버에서 풀버전으로
	}

	/// <summary>
	/// Every member except NONE is mapped to a controller type in GetGameModeType, and NONE maps to
	/// NoneModeController; ChangeMode adds that type as a component.
	/// </summary>
	public enum GameMode
	{
		NONE,							// undefined
		TITLE,							// title screen
		LOGIN,							// login screen
		CREATE_CHARACTER,

		VILLAGE,						// village

		MISSION_CLEAR_QUEST,			// stage (mission, arena, 도전의 탑, ...)
		STORY_QUEST,					// 스토리퀘스트
		NEST_WAITTING_ROOM,				// 레이드 대기실
		DRAGON_TUTORIAL_IS_DEPRECATED,	// tutorial

		GUILD_ROOM,						// 길드 ROOM
		SALON,                          // 살롱
	}

	/// <summary>
	/// The table is fetched on the first access that finds the cache empty and then kept; if
	/// TableManager returns null, the lookup is tried again on the next access.
	/// </summary>
	public GameSetupTable gameSetupTable
	{
		get
		{
			if (_gameSetupTable == null) {
				_gameSetupTable = TableManager.instance.GetTable<GameSetupTable>();
			}
			return _gameSetupTable;
		}
	}

	/// <summary>
	/// Set by the first GameManager to run Awake and cleared in OnApplicationQuit; any later
	/// GameManager destroys its own GameObject.
	/// </summary>
	public static GameManager instance;
	private GameSetupTable _gameSetupTable;

	/// <summary>
	/// Created only on the first InitGameManager pass, as an inactive child of this object, so
	/// windows parented to it survive scene loads without being shown.
	/// </summary>
	public Transform dontDestroyWindowList { get; private set; }		// don't destroy on load UI의 윈도우에 대한 참조테이블, UIHelper에서 쓰임

	public Transform dontDestroyActorsParent;
	public Transform actorsParent;

	[HideInInspector]
	public int ultimateHP = 0;

	/// <summary>
	/// Chooses between the full first-time setup in InitGameManager and the lighter reload path on
	/// later calls.
	/// </summary>
	private bool _bInitialized = false;

	public bool loadedTables { get; private set; }
	/// <summary>
	/// Each of these three flags is cleared when LoadTablesAsync starts. The string flag is set
	/// first, then the GeneralSetting flag, and the all-tables flag only after the last table
	/// loads.
	/// </summary>
	public bool loadedTablesAsync { get; private set; }
	public bool loadedStringAsync { get; private set; }
	public bool loadedGeneralSettingAsync { get; private set; }
	public bool sentCreateCharacterPacket { get; set; }
	public bool isCharacterSelectionMode { get; set; }
	public GameObject selectedCharacterGo { get; set; }

	/// <summary>
	/// Set on the first InitializeABDownloader call and cleared by ReleaseABDownloader.
	/// InitGameManager checks it to avoid starting the downloader twice.
	/// </summary>
	private bool _bABDownloaderInit = false;
	/// <summary>
	/// Set only when InternalInitializeABDownloader gets a manifest, or when bundles are not used
	/// at all.
	/// </summary>
	private bool _bABDownloaderInitDone = false;

	/// <summary>
	/// Captured in Awake before any rotation change, and used as the reference size for the
	/// screen-ratio getters.
	/// </summary>
	private int m_OriginalScreenWidth;
	private int m_OriginalScreenHeight;

	private Preloader _preloader = new Preloader();
	public Preloader preloader { get { return _preloader; } }

	[HeaderAttribute("초기 Game mode")]
	public GameMode initGameMode = GameMode.TITLE;

	public float characterDamageMultiply = 1.0f;
	[HideInInspector]
	public float ultimateMoveSpeed = 1.0f;

	[HideInInspector]
	public float monsterDamageMultiply = 1.0f;

	/// <summary>
	/// Seconds left in the hold window of IsTutorialWidgetActive. Update counts it down with
	/// unscaled time.
	/// </summary>
	private float m_timeSinceLastCheckTutorialWidgets = 0.0f;

	/// <summary>
	/// Cleared when the tutorial hold window runs out in Update.
	/// </summary>
	private string m_cachedLastBlockingTargetName = "";

	public bool prevControllerDestroyed { get; set; }

	public GameMode prevGameMode { get; private set; }

	public int originalScreenWidth { get { return m_OriginalScreenWidth; } }
	public int originalScreenHeight { get { return m_OriginalScreenHeight; } }

	// 업적을 가져오면 업데이트 시간을 남긴다. 업적 시작창의 갱신 주기에 활용.
	public float lastRankingUpdateTime { get; set; }

	/// <summary>
	/// Static so StartUpdateLoadingIndicator can switch it on without an instance. Nothing in this
	/// class switches it off again.
	/// </summary>
	private static bool s_bUpdateLoadingIndicator = false;

	public static bool isShuttingDown = false;
	/// <summary>
	/// Set when the app returns from pause and consumed once by the next LateUpdate.
	/// </summary>
	public static bool isApplicationResumed = false;

	// 길드 매니저(나중에 따로 분리해야함)
	public Guild guild;

	/// <summary>
	/// Together these fields gate Update's deferred unloading of unused assets: it needs enable and
	/// need to be true, no unload in progress, and more than 5 unscaled seconds since the last one.
	/// </summary>
	private float m_timeSinceLastUnloadUnusedAssets = 0.0f;
	private bool m_isUnloadingUnusedAssets = false;
	private bool m_needToUnloadUnusedAssets = false;
	private bool m_enableUnloadUnusedAssets = false;


	/// <summary>
	/// The singleton check must come first so a duplicate returns before it overwrites instance,
	/// screen size or player data.
	/// </summary>
	private void Awake()
	{

		if (instance != null)
		{
			GameObject.Destroy(this.gameObject);
			return;
		}

		instance = this;

		GameObject.DontDestroyOnLoad(this.gameObject);

		// Screen size is read here, before InitializeRotationManager runs in Start.
		m_OriginalScreenWidth = Screen.width;
		m_OriginalScreenHeight = Screen.height;

		// initialPlayerData points to the same PlayerData object as _playerData, not to a copy.
		initialPlayerData = _playerData;

		Screen.sleepTimeout = SleepTimeout.NeverSleep;

		transform.position = Vector3.zero;
		transform.rotation = Quaternion.identity;

		// pref 새로 불러오기
		GamePlayProperty.LoadPrefVersion();

		PlatformManager.Instance.GetInstance();

		SocialApiManager.Instance.InitSocialApiManager();

		prevControllerDestroyed = true;

		StatTypeHelper.Init();


		// The saved ChapterMapMoveSave preference is discarded on every launch.
		if (PlayerPrefs.HasKey("ChapterMapMoveSave"))
		{
			PlayerPrefs.DeleteKey("ChapterMapMoveSave");
		}

		// Both components are added only when they are missing, so a prefab that already contains
		// them is left unchanged; the first one lives on a child placed at the local origin.
		if (GetComponentInChildren<MetapsAnalyticsScript>(true) == null)
		{
			GameObject metaoAnalyticsTmp = new GameObject("MetapsAnalytics", typeof(MetapsAnalyticsScript));
			metaoAnalyticsTmp.transform.parent = transform;
			metaoAnalyticsTmp.transform.localPosition = Vector3.zero;
		}

		if (transform.GetComponent<SmartBeat.SmartBeatBehaviour>() == null)
		{
			transform.gameObject.AddComponent<SmartBeat.SmartBeatBehaviour>();
		}
	}

	/// <summary>
	/// Rotation and option setup always run before any mode is entered. For TITLE, initialization
	/// is skipped here and ChangeMode runs at once.
	/// </summary>
	private IEnumerator Start()
	{
		InitializeRotationManager();

		OptionManager.instance.GetInstance();

		// 기본으로 타이틀에서 GameManager를 초기화함..
		if (initGameMode != GameMode.TITLE)
		{
			yield return InitGameManager();
		}

		ChangeMode(initGameMode);
	}

	private void OnApplicationQuit()
	{
		// Clearing instance on quit marks the singleton as gone while objects are torn down;
		// isShuttingDown is left set for other code to check.
		instance = null;
		isShuttingDown = true;
	}

	/// <summary>
	/// Runs on both pause and resume. Whenever a mode controller exists, a live player actor is
	/// forced to idle and stops running, whichever way the pause went.
	/// </summary>
	private void OnApplicationPause(bool pauseState)
	{
		if (pauseState == false)
		{
			// Only a resume raises this flag; LateUpdate handles it once on the next frame.
			isApplicationResumed = true;
		}

		if (instance.currentGameModeController != null)
		{
			PlayerActor playerActor = instance.currentGameModeController.teamManager.GetPlayerControllerActor();
			if (playerActor != null)
			{
				if (!playerActor.dead)
				{
					playerActor.actorController.SetAnimation(ActionKind.IDLE, 0, 0, 0, 0, null, null, true, true);
					playerActor.actorController.RunEnd();
				}

				// 시뮬중인 호스트라면 어플리케이션이 멈추었다고 다른 유져한테 동기화 신호를 보낸다.
				if (GameTestProperty.bSimulationMode && SimulationManager.instance.bHost)
				{
					SimulationManager.instance.SendApplicationPause(pauseState);
				}
			}
		}
	}

	private void OnDestroy()
	{
		// A duplicate destroyed in Awake is not the instance, so only the real singleton disposes
		// the shared timer and table managers.
		if (GameManager.instance == this)
		{
			TimerManager.instance.Dispose();
			TableManager.instance.Dispose();
		}
	}

	/// <summary>
	/// Timers and battle potions advance every frame here; potions use scaled Time.deltaTime.
	/// </summary>
	private void LateUpdate()
	{
		TimerManager.instance.Update();

		battlePotionManager.Update(Time.deltaTime);

		// The hide-component manager is updated only while the 3D camera is playing a cutscene.
		if (CameraController.camera3d != null && CameraController.camera3d.IsPlayingCutScene())
			CameraController.camera3d.hideCompManager.Update();

		if (isApplicationResumed == true)
		{
			// The flag is cleared before the checks run, so each resume is handled once even if no
			// mission HUD exists.
			isApplicationResumed = false;

			// 게임이 일시정지되고 다시 돌아왔을 때 아직 미션이 끝나지 않았다면.
			if (null != MissionClearQuestHud.instance && false == QuestManager.instance.IsClearMission())
			{
				// PVE 일 때.
				// 한번의 애니메이션 Auto를 끝내고 Hud가 다시 활성화 되면 바로 Auto를 진행할 수 있도록 남.
				// PVP 일 때. PVP가 시작되었을 때 원상복구 시킴.
				if (QuestManager.instance.GetMissionMode() != QuestManager.EMissionMode.UserPVP
					|| GameManager.instance.missionController.IsPVPStarted())
				{
					MissionClearQuestHud.instance.RestoreActivateAuto();
				}
			}
		}
	}

    #region Assetbundle 사용여부 관리

	/// <summary>
	/// Static, so one bundle-server choice is shared by every call site, including the static
	/// IsUsingBundle.
	/// </summary>
	private static AssetBundleServer assetBundleServer;
	private bool m_useDataBundle;
	private bool m_useMapBundle;
	private bool m_useEquipBundle;
	private bool m_useMonsterBundle;
	private bool m_useUiBundle;
	private bool m_useFXBundle;
	private bool m_useSoundBundle;
	private bool m_useFontBundle;

    public static bool IsUsingBundle()
	{
		if (GameManager.AssetBundleServer.NOT_USING != assetBundleServer)
			return true;
		return false;
	}

	public static AssetBundleServer GetAssetBundleServerType()
	{
		return assetBundleServer;
	}

	/// <summary>
	/// -1 means not yet decided, 0 not ready, 1 ready. The first read decides from the active
	/// scene: in M4_Title it starts as not ready, anywhere else as ready.
	/// </summary>
	private static int s_isFontReady = -1;

	public static bool isFontReady
	{
		get
		{
			if (s_isFontReady == -1)
			{
				if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "M4_Title")
					s_isFontReady = 0;
				else
					s_isFontReady = 1;
			}
			return s_isFontReady == 1;
		}
		set
		{
			if (value == true) s_isFontReady = 1;
			else s_isFontReady = 0;
		}
	}

	public bool userBundle
	{
		get
		{
			return AssetBundleServer.NOT_USING != assetBundleServer;
		}
	}

	/// <summary>
	/// This getter and the category getters below return their stored flag only while a bundle
	/// server is in use. With NOT_USING they are false no matter what OverrideUseBundleData or
	/// LoadAssetBundleSetup stored.
	/// </summary>
	public bool useBundleData
	{
		get
		{
			return (assetBundleServer != AssetBundleServer.NOT_USING) ? m_useDataBundle : false;
		}
	}

	/// <summary>
	/// Changes only the stored data flag. useBundleData still reports false while assetBundleServer
	/// is NOT_USING.
	/// </summary>
	public void OverrideUseBundleData(bool use)
	{
		m_useDataBundle = use;
	}

	public bool useBundleMap
	{
		get
		{
			return (assetBundleServer != AssetBundleServer.NOT_USING) ? m_useMapBundle : false;
		}
	}

	public bool useBundleEquip
	{
		get
		{
			return (assetBundleServer != AssetBundleServer.NOT_USING) ? m_useEquipBundle : false;
		}
	}

	public bool useBundleMonster
	{
		get
		{
			return (assetBundleServer != AssetBundleServer.NOT_USING) ? m_useMonsterBundle : false;
		}
	}

	public bool useBundleUi
	{
		get
		{
			return (assetBundleServer != AssetBundleServer.NOT_USING) ? m_useUiBundle : false;
		}
	}

	public bool useBundleFX
	{
		get
		{
			return (assetBundleServer != AssetBundleServer.NOT_USING) ? m_useFXBundle : false;
		}
	}

	public bool useBundleSound
	{
		get
		{
			return (assetBundleServer != AssetBundleServer.NOT_USING) ? m_useSoundBundle : false;
		}
	}

	public bool useBundleFont
	{
		get
		{
			// 인게임 폰트는 번들에서 사용하지 않는다.
			return false;
		}
	}

	/// <summary>
	/// Copies the server choice and per-category flags from an AssetBundleSetup on this object.
	/// Without that component nothing changes.
	/// </summary>
	public void LoadAssetBundleSetup()
	{
		AssetBundleSetup ab = GetComponent<AssetBundleSetup>();
		if (ab != null)
		{
			// The Android server setting is read on every platform.
			assetBundleServer = ab.m_ServerAndroid;
			m_useDataBundle = ab.m_Data;
			m_useMapBundle = ab.m_Map;
			m_useEquipBundle = ab.m_Equip;
			m_useMonsterBundle = ab.m_Monster;
			m_useUiBundle = ab.m_Ui;
			m_useFXBundle = ab.m_FX;
			m_useSoundBundle = ab.m_Sound;
			m_useFontBundle = ab.m_Font;

			// 번들 강제 재 다운로드가 체크되어 있는 경우 기존에 다운로드한 모든 번들을 지운다
			if (IsUsingBundle() && ab.m_ForceDownload == true)
			{
				PlayerPrefs.DeleteKey("FullDownload");
				Caching.CleanCache();
			}
		}
	}

	#endregion

	#region CDN 세팅 관련

	private BuildSettings _buildSetting = null;
	public BuildSettings buildSettings
	{
		// Resources.Load runs until a non-null asset is cached; the `as` cast gives null for a
		// wrong asset type, so the next access loads again.
		get { if (_buildSetting == null) _buildSetting = Resources.Load("Settings/BuildSettings") as BuildSettings; return _buildSetting; }
	}

	private CDNSettings _cdnSetting = null;
	public CDNSettings cdnSetting
	{
		get { if (_cdnSetting == null) _cdnSetting = Resources.Load("Settings/CDNSettings") as CDNSettings; return _cdnSetting; }
	}

	/// <summary>
	/// Clears the init flags so InitializeABDownloader and InternalInitializeABDownloader can run
	/// again later, then swaps in a fresh ABDownloader component after unloading every bundle.
	/// Without a bundle server it does nothing.
	/// </summary>
	public void ReleaseABDownloader()
	{
		if (IsUsingBundle())
		{
			_bABDownloaderInitDone = false;
			_bABDownloaderInit = false;
			jRes.allowUseBundle = false;
			m_bGetCDNConfig = false;

			if (ABDownloader.Instance != null)
			{
				ABDownloader.Instance.ForceUnloadAllAssetBundle();

				Destroy(ABDownloader.Instance);
				ABDownloader.ClearInstance();

				this.gameObject.AddComponent<ABDownloader>();
			}
		}
	}

	/// <summary>
	/// Runs once until ReleaseABDownloader clears the guard. The version request to PatchManager
	/// goes out only for the SERVER bundle type.
	/// </summary>
	public void InitializeABDownloader()
	{
		if (_bABDownloaderInit)
			return;

		_bABDownloaderInit = true;

		if (null == gameObject.GetComponent<ABDownloader>())
		{
			this.gameObject.AddComponent<ABDownloader>();
		}

		if (IsUsingBundle() && assetBundleServer == AssetBundleServer.SERVER)
		{
			// The try counter is reset only here, at the first request; SendVersionInfo adds one
			// for each request it sends.
			versionInfoTryCount = 0;
			SendVersionInfo();
		}
	}

	public int versionInfoTryCount = 0;

	/// <summary>
	/// Each call adds one to versionInfoTryCount, so the counter holds the number of version
	/// requests since the last reset in InitializeABDownloader.
	/// </summary>
	public void SendVersionInfo()
	{
		versionInfoTryCount++;
		PatchManager.Instance.SendVersionInfo(buildSettings.baseHost, cdnSetting.GetConnectServerType());
	}

	/// <summary>
	/// With bundles in use, it waits for the cache, loads the manifest and sizes the cache. If the
	/// manifest is missing it reports the error to the title controller and stops, leaving
	/// init-done and allowUseBundle unset while still releasing WaitForGetCDNConfigAsync. Without
	/// bundles it goes straight to the done state and starts login.
	/// </summary>
	IEnumerator InternalInitializeABDownloader()
	{
		if (IsUsingBundle())
		{
			yield return CachingPreference();

			GLog.Debug.Log("rootUrl : " + ABDownloader.Instance.rootUrl);

			// Check and Download Bundle Manifest
			yield return ABDownloader.Instance.Initialize();

			//캐시 사이즈를 계산한다.
			if (ABDownloader.Instance.manifest != null)
			{
				// All bundles are marked as used before the total size is read, and the cache
				// limit is then sized from that total.
				ABDownloader.Instance.MarkBundleAsUsed_All();

				long totalBundleSize = ABDownloader.Instance.GetTotalBundleSize();
				long maxCacheSize = WindowDownload.CalcCacheSize(totalBundleSize);
				SetMaxAssetBundleCacheSize(maxCacheSize);
			}

			// RefreshState runs whether or not a manifest was loaded.
			ABDownloader.Instance.RefreshState();

			if (ABDownloader.Instance.manifest == null)
			{
				TitleModeController gameMode = instance.currentGameModeController as TitleModeController;
				if (gameMode != null)
					gameMode.OnNoCDNConfigError();
				m_bGetCDNConfig = true;
				yield break;
			}
		}

		GLog.Debug.Log("InitializeABDownloader done");
		_bABDownloaderInitDone = true;
		jRes.allowUseBundle = true;
		m_bGetCDNConfig = true;

		// CDN 파일 로드 후에 로그인 진행하도록 다시 세팅
		SocialApiManager.Instance.StartLogin(null);
	}

	/// <summary>
	/// Acts only when the current controller is a TitleModeController; in any other mode nothing
	/// happens. The two helpers below follow the same rule.
	/// </summary>
	private void ProcessGotoStore()
	{
		TitleModeController gameMode = instance.currentGameModeController as TitleModeController;
		if (gameMode != null)
			gameMode.OnCDNConfingGotoStore();
	}

	private void ProcessServerDown()
	{
		TitleModeController gameMode = instance.currentGameModeController as TitleModeController;
		if (gameMode != null)
			gameMode.OnCDNConfigServerDown(PatchManager.Instance.GetServerMessage());
	}

	/// <summary>
	/// Releases WaitForGetCDNConfigAsync. Store redirects, server-down, the closing of the
	/// downloader coroutine and a failed manifest all set it; the -1 state and the Closed state
	/// leave it false.
	/// </summary>
	private bool m_bGetCDNConfig = false;

	public IEnumerator WaitForGetCDNConfigAsync()
	{
		yield return new WaitUntil(() => m_bGetCDNConfig);
	}

	/// <summary>
	/// The "Yes" action of the update-notice popup. It sends the player to the store and releases
	/// anyone waiting on the CDN config.
	/// </summary>
	private void PostUpdateNoticeGotoStore()
	{
		TitleModeController gameMode = instance.currentGameModeController as TitleModeController;
		if (gameMode != null)
			gameMode.OnPostUpdateNoticeGotoStore();

		m_bGetCDNConfig = true;
	}

	/// <summary>
	/// The "No" action of the update-notice popup. It replays the state that OnGetCDNConfigFile
	/// saved, in the same order as that method, but has no Closed branch, so a Closed state starts
	/// the downloader like any other unlisted state.
	/// </summary>
	private void PostUpdateNoticeCDNConfigFile()
	{
		ABDownloader.Instance.rootUrl = _patchURL;

		if (_state == 0)
		{
			ProcessServerDown();
			m_bGetCDNConfig = true;
		}
		else if (_state == -1)
		{
			TitleModeController gameMode = instance.currentGameModeController as TitleModeController;
			if (gameMode != null)
				gameMode.OnNoCDNConfigError();
		}
		else
		{
			StartCoroutine(InternalInitializeABDownloader());

			TitleModeController gameMode = instance.currentGameModeController as TitleModeController;
			if (gameMode != null)
				gameMode.OnCDNConfigPlayGame();
		}
	}

	/// <summary>
	/// _state and _patchURL hold the CDN answer while the update-notice popup is open.
	/// _isPreloading becomes true only after PreloadJsonFiles has finished all its loads.
	/// </summary>
	private int _state;
	private bool _isPreloading = false;
	private string _patchURL = string.Empty;
	/// <summary>
	/// Handles the CDN config in priority order: a forced update goes to the store, a suggested
	/// update asks the player first, then State picks server-down (0), config error (-1), service
	/// closed, or a normal start of the downloader.
	/// </summary>
	public void OnGetCDNConfigFile(int State, string Message, string PatchURL, int VersionMin, PatchManager.ELogInServerType GotoServerType, bool removeIndicator = true)
	{
		GLog.Debug.Log("OnGetCDNConfigFile  [" + GotoServerType + "] [" + PatchURL + "] ");

		// Callers pass removeIndicator false to keep the loading indicator up across this
		// callback.
		if (removeIndicator)
			Overlay.instance.ActivateLoadingIndicator(false, "GetCDNConfigFile");

		if (GotoServerType == PatchManager.ELogInServerType.NeedUpdate)
		{
			ProcessGotoStore();
			m_bGetCDNConfig = true;
			return;
		}

		if (GotoServerType == PatchManager.ELogInServerType.NoticeUpdate)
		{
			_state = State;
			_patchURL = PatchURL;
			// The decision is deferred: the root URL is not set here; the popup's "No" action sets
			// it from the saved _patchURL.
			PopupManager.instance.ShowTwobuttonPopupLocalized("GameUI_Popup_YesNo_Need_Update_App", "GameUI_Common_Yes", PostUpdateNoticeGotoStore, "GameUI_Common_No", PostUpdateNoticeCDNConfigFile);
			return;
		}

		// The root URL is set before any State branch, so it is in place even for server-down and
		// error states.
		ABDownloader.Instance.rootUrl = PatchURL;

		if (State == 0)
		{
			ProcessServerDown();
			m_bGetCDNConfig = true;
		}
		else if (State == -1)
		{
			TitleModeController gameMode = instance.currentGameModeController as TitleModeController;
			if (gameMode != null)
				gameMode.OnNoCDNConfigError();
		}
		else if (State == (int)EServerState.Closed)
		{
			// The service has ended: the closing notice, and no sign-in (the CDN-config flag stays unset).
			PlatformManager.Instance.closeValtevik = true;
			PopupManager.instance.ShowPopupCloseValtevik();
		}
		else
		{
			// The downloader coroutine runs alongside the title controller's play notification; it
			// is not awaited here.
			StartCoroutine(InternalInitializeABDownloader());

			TitleModeController gameMode = instance.currentGameModeController as TitleModeController;
			if (gameMode != null)
				gameMode.OnCDNConfigPlayGame();
		}
	}

	public bool IsDoneInitializeABDownloader()
	{
		return _bABDownloaderInitDone;
	}

	private long m_MaxAssetBundleCacheSize = DEFAULT_AB_CACHE_SIZE;
	/// <summary>
	/// Zero or negative sizes keep the previous limit. The cache details are logged on every call,
	/// including ignored ones.
	/// </summary>
	public void SetMaxAssetBundleCacheSize(long newCacheSize)
	{
		if (newCacheSize > 0)
		{
			m_MaxAssetBundleCacheSize = newCacheSize;
			Caching.maximumAvailableDiskSpace = m_MaxAssetBundleCacheSize;
		}

		GLog.Debug.Log(String.Format("### Caching detail: max = {0}, occupied = {1}, space left = {2}", Caching.maximumAvailableDiskSpace, Caching.spaceOccupied, Caching.spaceFree));
	}

	public const long DEFAULT_AB_CACHE_SIZE = 3221225472; // 3.0 GB

	/// <summary>
	/// Waits for Caching.ready before touching settings. The expiry delay is 10 × 24 × 60 × 60 =
	/// 864000 seconds.
	/// </summary>
	private IEnumerator CachingPreference()
	{
		yield return new WaitUntil(() => Caching.ready);

		Caching.compressionEnabled = true;		// Enable data compression on caches (UNITY >= 5.3.3)
		Caching.expirationDelay = 10 * 24 * 60 * 60; // 10일 뒤 파일 삭제
	}

	#endregion

	#region 화면 터치 이펙트 초기화
	/// <summary>
	/// Adds ScreenTouchEffect only if missing, then waits for its Initialize coroutine.
	/// </summary>
	IEnumerator InitializeScreenTouchEffect()
	{
		if (null == gameObject.GetComponent<ScreenTouchEffect>())
		{
			gameObject.AddComponent<ScreenTouchEffect>();
		}

		yield return ScreenTouchEffect.Instance.Initialize();
	}
	#endregion

	#region 프리로딩

	public bool isPreloading { get { return _isPreloading; } }

	/// <summary>
	/// Raises the shared counter before the load and lowers it after, so a loading screen that
	/// shares loadCount sees how many loads are still pending. CallAddTableAsync below does the
	/// same for tables.
	/// </summary>
	IEnumerator CallLoadJsonAsync<T>(string jsonPath, UILoadingBase.ParamLoadCount loadCount) where T : class, ISerializable, new()
	{
		loadCount.count++;
		yield return _preloader.LoadJsonAsync<T>(jsonPath);
		loadCount.count--;
	}

	/// <summary>
	/// For each of the four class types it loads two names, the base name and the base name plus
	/// "Normal", and for each name first the actor JSON and then its "_FX" JSON: 4 × 2 × 2 = 16
	/// loads, run one after another. The path is ACTOR_PATH_NAME + name + "/" + name.
	/// </summary>
	public IEnumerator PreloadJsonFiles()
	{
		if (!_isPreloading)
		{
			CharacterClassType[] loadClasses = { CharacterClassType.WARRIOR_ALL, CharacterClassType.ARCHER_ALL, CharacterClassType.CLERIC_ALL, CharacterClassType.SORCERESS_ALL };
			for (int i = 0; i < loadClasses.Length; ++i)
			{
				string[] classJsonArry = new string[2];
				classJsonArry[0] = CharacterData.GetCharacterJsonName(loadClasses[i]);
				classJsonArry[1] = classJsonArry[0] + "Normal";

				for (int j = 0; j < classJsonArry.Length; ++j)
				{
					string classJson = classJsonArry[j];
					string classJsonPath = string.Format("{0}{1}/{2}", PathUtility.ACTOR_PATH_NAME, classJson, classJson);
					string fxJsonPath = classJsonPath + "_FX";
					yield return _preloader.LoadJsonAsync<ActorObject>(classJsonPath);
					GLog.Debug.Log(classJsonPath);
					yield return _preloader.LoadJsonAsync<FXObject>(fxJsonPath);
					GLog.Debug.Log(fxJsonPath);
				}
			}

			// Set only after all loads finish, so a second call does nothing and
			// WaitForLoadTablesAsync can wait on it.
			_isPreloading = true;
		}
	}
	#endregion

	#region Game mode related...
	private BattlePotionManager _battlePotionManager = new BattlePotionManager();
	private SuperArmorProperty _superArmorProperty = new SuperArmorProperty();
	private StunProperty _stunProperty = new StunProperty();
	private QuestManager _questManager = null;
	private PVPProperty _pvpProperty = null;

	public GameMode currentGameMode { get; private set; }
	public BaseModeController currentGameModeController { get; private set; }

	/// <summary>
	/// Non-null only while the mode is MISSION_CLEAR_QUEST; villageController follows the same rule
	/// for VILLAGE.
	/// </summary>
	public MissionClearQuestModeController missionController
	{
		get
		{
			if (currentGameMode == GameMode.MISSION_CLEAR_QUEST)
				return currentGameModeController as MissionClearQuestModeController;
			else
				return null;
		}
	}

	public VillageModeController villageController
	{
		get
		{
			if (currentGameMode == GameMode.VILLAGE)
				return currentGameModeController as VillageModeController;
			else
				return null;
		}
	}

	/// <summary>
	/// Destroys the old controller, clears timers and open tooltips, then adds the controller type
	/// for gameMode as a new component. prevControllerDestroyed ends up true only when there was no
	/// previous controller, since Unity's Destroy takes effect at the end of the frame.
	/// </summary>
	public void ChangeMode(GameMode gameMode)
	{
		prevControllerDestroyed = true;
		if (currentGameModeController != null)
		{
			GameObject.Destroy(currentGameModeController);
			prevControllerDestroyed = false;
		}

		TimerManager.instance.ClearTimer();

		ClearAllTooltipActivator();

		// A mode without a mapped type only does the teardown above and adds no new controller.
		Type gameModeType = GetGameModeType(gameMode);
		if (gameModeType != null)
		{
			currentGameModeController = gameObject.AddComponent(gameModeType) as BaseModeController;
			// If the added component is not a BaseModeController, the cast gives null, an error is
			// logged, and prevGameMode and currentGameMode stay unchanged.
			if (currentGameModeController == null)
			{
				GLog.Debug.LogError("gameModeType does not inherited by BaseGameModeController!");
			}
			else
			{
				// prevGameMode is written only on a successful switch; IsModeChanged compares
				// these two values.
				prevGameMode = currentGameMode;
				currentGameMode = gameMode;
			}
		}
	}

	private Type GetGameModeType(GameMode gameMode)
	{
		switch (gameMode)
		{
			case GameMode.NONE:
				return typeof(NoneModeController);
			case GameMode.TITLE:
				return typeof(TitleModeController);
			case GameMode.LOGIN:
				return typeof(LoginModeController);
			case GameMode.CREATE_CHARACTER:
				return typeof(CreateCharacterModeController);
			case GameMode.VILLAGE:
				return typeof(VillageModeController);
			case GameMode.DRAGON_TUTORIAL_IS_DEPRECATED:
				// 튜토리얼은 별도로 처리하도록 함
				return typeof(TutorialBattleModeController);
			case GameMode.MISSION_CLEAR_QUEST:
				return typeof(MissionClearQuestModeController);
			case GameMode.STORY_QUEST:
				return typeof(StoryQuestModeController);
			case GameMode.NEST_WAITTING_ROOM:
				return typeof(NestWaittingRoomModeController);
			case GameMode.GUILD_ROOM:
				return typeof(GuildRoomModeController);
			case GameMode.SALON:
				return typeof(SalonModeController);
		}

		return null;
	}

	#endregion

	#region RotationManager

	/// <summary>
	/// PlatformManager.debugString "1" skips this method entirely, "2" adds RotationManager but
	/// leaves rotation unlocked, and any other value also locks rotation.
	/// </summary>
	public void InitializeRotationManager()
	{
		switch (PlatformManager.debugString)
		{
			case "1":
				return;
		}

		if (null == gameObject.GetComponent<RotationManager>())
		{
			gameObject.AddComponent<RotationManager>();
		}

		switch (PlatformManager.debugString)
		{
			case "2":
				return;
		}
		RotationManager.Instance.SetLockRotation(true, false);
	}

	#endregion

	#region Player Key / GUID

	public PlayerKeyType playerGUID { get; set; }

	#endregion

	#region Player, Mission related data... (holder, in-game)

	// player data
	private PlayerData _playerData = new PlayerData();
	public PlayerData playerData
	{
		get { return _playerData; }
	}
	public PlayerData initialPlayerData { get; set; }
	/// <summary>
	/// Replaces the player data object but leaves initialPlayerData pointing to whatever it held
	/// before.
	/// </summary>
	public void SetPlayerData(PlayerData pdata)
	{
		_playerData = pdata;
	}

    #endregion

    #region Quest 관리

    /// <summary>
    /// Adds QuestManager as a component on the first access after _questManager is cleared;
    /// RunLogOutAndGotoLoginOrTitle relies on this to rebuild it.
    /// </summary>
    public QuestManager questManager
	{
		get
		{
			if (_questManager == null)
			{
				_questManager = gameObject.AddComponent<QuestManager>();
			}
			return _questManager;
		}
	}

	QuestManager GetQuestManager()
	{
		return questManager;
	}

    #endregion

    #region 기타 프로퍼티

    // battle potion manager
    public BattlePotionManager battlePotionManager
	{
		get
		{
			return _battlePotionManager;
		}
	}

	public SuperArmorProperty superArmorProperty
	{
		get
		{
			return _superArmorProperty;
		}
	}

	public StunProperty stunProperty
	{
		get
		{
			return _stunProperty;
		}
	}

	public PVPProperty pvpProperty
	{
		get
		{
			// Cached after the first non-null lookup and kept even if the table manager is later
			// cleared.
			if (_pvpProperty == null)
			{
				_pvpProperty = TableManager.instance.GetTable<PVPProperty>();
			}
			return _pvpProperty;
		}
	}

	// 배틀 튜토리얼을 플레이 중인지 여부 (배틀 튜토리얼은 둥둥 떠다니는 튜토리얼이라 서버에 세이브하지 않고 클라에서만 보관한다)
	public bool isPlayingBattleTutorial { get; set; }
	#endregion

	#region Init Game Manager
	/// <summary>
	/// The first call does full setup in a fixed order: timers first, then UI, Lua and overlay,
	/// then font, FX bundles, tutorial UI, downloader and touch effect. It then starts the table
	/// load and sets up windows, popups, quests and Lua-driven delays. Later calls only clear
	/// cached data, start the table load again, re-initialize Lua and rebuild quests and guild.
	/// </summary>
	public IEnumerator InitGameManager()
	{
		if (_bInitialized == false)
		{
			GLog.Debug.Log("InitGameManager _bInitialized : " + _bInitialized);
			_bInitialized = true;

			// When closeValtevik is set and the data bundle is not cached yet, data tables fall back
			// to local data for this session.
			if (PlatformManager.Instance.closeValtevik && ABDownloader.Instance.IsBundleInCache("data_tables.unity3d") == false)
			{
				m_useDataBundle = false;
			}

			// The window-list parent is created inactive under this persistent object.
			GameObject windowListGO = new GameObject("DontDestroyWindowList");
			dontDestroyWindowList = windowListGO.transform;
			dontDestroyWindowList.parent = transform;
			dontDestroyWindowList.localPosition = Vector3.zero;
			dontDestroyWindowList.localScale = Vector3.one;
			windowListGO.SetActive(false);

			// 타이머매니저 초기화..
			TimerManager.instance.Init();
			// init cheat manager - 가장 처음에
			CheatManager.Instance.GetInstance();

			UIHelper.instance.Initialize();
			LuaScriptManager.Instance.Initialize();

			// Init overlay...
			Overlay.instance.GetInstance();

			yield return LoadFont();

			// FX 리소스는 1 프레임에 모두 로딩하려는 경우가 많아서 
			// 초기 로딩시 하나 더 먼저 로딩하고 이후엔 필요에 따라
			// 따로 언로딩 하기로 함. FX 로딩시부터는 언로드도 엄격히 관리함.
			_fxGameBundleRefCount = 2;
			if (GameManager.instance.useBundleFX)
			{
				yield return ABDownloader.Instance.LoadBundleAsync("fx_game.unity3d");
				yield return ABDownloader.Instance.LoadBundleAsync("fx_ui.unity3d");
			}

			// LoadTutorialUI uses RotationManager, which Start has already set up.
			LoadTutorialUI();

			// The downloader coroutine runs here only if InitializeABDownloader has not already
			// started the server version check. When closeValtevik is set it never runs here at all.
			if (!_bABDownloaderInit)
			{
				if (!PlatformManager.Instance.closeValtevik)
				{
					yield return InternalInitializeABDownloader();
				}
			}

			yield return InitializeScreenTouchEffect();

			DecreaseFXGameBundleRef();

			if (GameTestProperty.bEnableExceptionViewer)
			{
				gameObject.AddComponent<ExceptionViewer>();
			}

			EventManager.Instance.GetInstance();
			// Table loading is started, not awaited; code after this line runs while tables are
			// still loading, and dependents must use WaitForLoadTablesAsync.
			StartCoroutine(LoadTablesAsync());

			// Initialize windows...
			WindowManager.instance.Initialize();

			// Initialize popups...
			PopupManager.instance.Init();

			// 젤 밑으로 주의.
			GetQuestManager();

			// lua subtable 초기화
			UITutorialDialog.CLOSE_DELAY = LuaScriptManager.Instance.GetValueFloat("TUTORIAL_DIALOG_DELAY");
			// These Lua values are read only on the first pass, after LuaScriptManager.Initialize;
			// ScenarioUIMgr's active-delay frame is fixed to 0.
			ScenarioUIMgr.SCENARIO_CLOSE_DELAY_FRAME = LuaScriptManager.Instance.GetValueInt("SCENARIO_CLOSE_DELAY_FRAME");
			ScenarioUIMgr.SCENARIO_SET_ACTIVE_DELAY_FRAME = 0;
			BlockingUIObject.REMOVE_BLOCK_DELAY_FRAME = LuaScriptManager.Instance.GetValueInt("REMOVE_BLOCK_DELAY_FRAME");

			FBManager.Instance.InitFacebook();

			// init Twitter
			TwitterManager.Instance.GetInstance();

			// 길드 생성 (길드 정보는 나중에 서버로부터 따로 받아서 처리함)
			guild = new Guild();
		}
		else
		{
			GLog.Debug.Log("InitGameManager _bInitialized : " + _bInitialized);
			// Cached data and tables are cleared before the reload starts so stale tables are not
			// served.
			jRes.ClearData();
			jRes.ClearJson(true);
			TableManager.instance.ClearTable();

			StartCoroutine(LoadTablesAsync());
			LuaScriptManager.Instance.Initialize(true);
			GetQuestManager();

			guild = new Guild();
		}
	}
	#endregion

	#region FX 번들 레퍼런스 관리

	// FX game 번들을 카운트하는 변수. (로딩시 +1, 모든 작업 완료후 -1)
	// 모두 소진 시 FX game 번들을 언로딩 함
	private int _fxGameBundleRefCount = 0;

	/// <summary>
	/// A call at 0 does nothing. At 1 → 0 both FX bundles are unloaded, if FX bundles are in use.
	/// Example: InitGameManager sets 2; its own call makes 1; the next call from elsewhere makes 0
	/// and unloads.
	/// </summary>
	public void DecreaseFXGameBundleRef()
	{
		if (_fxGameBundleRefCount > 0)
		{
			_fxGameBundleRefCount--;
			if (_fxGameBundleRefCount <= 0)
			{
				_fxGameBundleRefCount = 0;
				if (GameManager.instance.useBundleFX)
				{
					ABDownloader.Instance.UnloadAssetBundle("fx_game.unity3d");
					ABDownloader.Instance.UnloadAssetBundle("fx_ui.unity3d");
				}
			}
		}
	}
	#endregion

	#region Font Setting

	/// <summary>
	/// With the font bundle, it waits for the cached bundle, loads the locale font from it, unloads
	/// the bundle and reloads the overlay font. useBundleFont returns false, so this call only sets
	/// isFontReady.
	/// </summary>
	public IEnumerator LoadFont()
	{
		//로컬 폰트 번들을 사용할 것인가? => 사용하지 않음 (글로벌 인게임 폰트팩 이슈로 인해)
		if (useBundleFont)
		{
			yield return ABDownloader.Instance.CheckCachedBundleAsync("font_data.unity3d", true);

			isFontReady = true;

			string fontName = UIProperty.GetLocalFontName();

			jRes.LoadData_Font<Font>(fontName);
			ABDownloader.Instance.UnloadAssetBundle("font_data.unity3d");

			if (Overlay.instance != null)
				Overlay.instance.ReloadFont();
		}
		else
		{
			isFontReady = true;
		}
	}

	#endregion

	#region Preparing Table
	public bool IsInitialized()
	{
		return this._bInitialized;
	}

	/// <summary>
	/// Polls every 0.1 s. With bundles in use it also waits for PreloadJsonFiles, which
	/// LoadTablesAsync runs after setting loadedTablesAsync.
	/// </summary>
	public IEnumerator WaitForLoadTablesAsync()
	{
		while (!loadedTablesAsync || (IsUsingBundle() && !_isPreloading))
		{
			yield return new WaitForSeconds(0.1f);
		}
	}

	public IEnumerator WaitForGeneralSettingTablesAsync()
	{
		yield return new WaitUntil(() => loadedGeneralSettingAsync == true);
	}

	IEnumerator CallAddTableAsync<T>(UILoadingBase.ParamLoadCount loadCount) where T : Table, new()
	{
		loadCount.count++;
		yield return TableManager.instance.AddTableAsync<T>();
		loadCount.count--;
	}

	public IEnumerator WaitForStringTablesAsync()
	{
		yield return new WaitWhile(() => loadedStringAsync == false);
	}

	/// <summary>
	/// Resets all load flags, including the preload flag, and clears tables, the manifest and
	/// cached data, so the next LoadTablesAsync starts from nothing.
	/// </summary>
	public void ResetLoadTablesAsync()
	{
		loadedTablesAsync = false;
		loadedStringAsync = false;
		loadedGeneralSettingAsync = false;
		_isPreloading = false;

		TableManager.instance.ClearManifest();
		TableManager.instance.ClearTable();
		jRes.ClearData();
		jRes.ClearJson(true);
	}

	/// <summary>
	/// Loads tables one after another. The data bundle is loaded first when used, strings next so
	/// string waiters unblock early, GeneralSetting partway through, and the data bundle is
	/// unloaded only after all tables and any JSON preloads have finished.
	/// </summary>
	public IEnumerator LoadTablesAsync()
	{
		loadedTablesAsync = false;
		loadedStringAsync = false;
		loadedGeneralSettingAsync = false;

		if (useBundleData)
			yield return ABDownloader.Instance.LoadBundleAsync("data_tables.unity3d");

		// The manifest is cleared and reloaded on every run.
		TableManager.instance.ClearManifest();
		TableManager.instance.LoadManifest(false);

		CharacterData.LoadArmyResInfo();

		// An existing string table is reloaded in place instead of being added again.
		if (TableManager.instance.GetTable<String2Table>() == null)
			yield return TableManager.instance.AddTableAsync<String2Table>();
		else
			yield return TableManager.instance.GetTable<String2Table>().LoadTableAsync();

		loadedStringAsync = true;

		CheckIntroFontCharacters();

		// ErrorCodeTable is deleted before it is added, so every run rebuilds it.
		TableManager.instance.DeleteTable<ErrorCodeTable>();
		yield return TableManager.instance.AddTableAsync<ErrorCodeTable>();
		yield return TableManager.instance.AddTableAsync<GameSetupTable>();
		yield return TableManager.instance.AddTableAsync<CharacterTable>();
		yield return TableManager.instance.AddTableAsync<CharacterCustomizingTable>();
		yield return TableManager.instance.AddTableAsync<QuestTable>();
		yield return TableManager.instance.AddTableAsync<DailyMissionTable>();
		yield return TableManager.instance.AddTableAsync<AccountLvTable>();
		yield return TableManager.instance.AddTableAsync<LoadingTipTable>();
		yield return TableManager.instance.AddTableAsync<GeneralSetting>();
		loadedGeneralSettingAsync = true;
		yield return TableManager.instance.AddTableAsync<RewardTable>();
		yield return TableManager.instance.AddTableAsync<RandomRewardTable>();
		yield return TableManager.instance.AddTableAsync<RandomBoxInfoTable>();
		yield return TableManager.instance.AddTableAsync<OpenContentsInfoTable>();
		yield return TableManager.instance.AddTableAsync<ItemTableList>();
		yield return TableManager.instance.AddTableAsync<ActorStatTable>();
		yield return TableManager.instance.AddTableAsync<HitActionTable>(); //Hit and chain table
		yield return TableManager.instance.AddTableAsync<BossPartsTable>();
		yield return TableManager.instance.AddTableAsync<SPClassWeightTable>();
		yield return TableManager.instance.AddTableAsync<StatusEffectTable>();
		yield return TableManager.instance.AddTableAsync<SkillTable>();
		yield return TableManager.instance.AddTableAsync<MinimapTable>();
		yield return TableManager.instance.AddTableAsync<MonsterAppearTable>();
		yield return TableManager.instance.AddTableAsync<PromotionTable>();
		// 경매장에 필요 jewel 테이블
		yield return TableManager.instance.AddTableAsync<JewelOptionTable>();
		yield return TableManager.instance.AddTableAsync<RuneOptionTable>();
		yield return TableManager.instance.AddTableAsync<JewelMixTable>();
		yield return TableManager.instance.AddTableAsync<DailyRewardTable>();
		yield return TableManager.instance.AddTableAsync<NpcTable>();
		yield return TableManager.instance.AddTableAsync<DarkLairTable>();
		yield return TableManager.instance.AddTableAsync<SkillOptionTable>();
		yield return TableManager.instance.AddTableAsync<TrustOptionTable>();
		yield return TableManager.instance.AddTableAsync<ConditionTable>();
		yield return TableManager.instance.AddTableAsync<LegendaryOptionGroupTable>();
		yield return TableManager.instance.AddTableAsync<ShopTable>();
		yield return TableManager.instance.AddTableAsync<TutorialDialogTable>();
		yield return TableManager.instance.AddTableAsync<TutorialPopupTable>();
		yield return TableManager.instance.AddTableAsync<EmoticonTable>();
		yield return TableManager.instance.AddTableAsync<AchievementTable>();
		yield return TableManager.instance.AddTableAsync<DailyFinalMissionTable>();
		yield return TableManager.instance.AddTableAsync<EquipGrowTable>();
		yield return TableManager.instance.AddTableAsync<GoldCostTable>();
		yield return TableManager.instance.AddTableAsync<EquipMakeTable>();
		yield return TableManager.instance.AddTableAsync<ItemTraceTable>();
		yield return TableManager.instance.AddTableAsync<StarRewardTable>();
		yield return TableManager.instance.AddTableAsync<SetOptionTable>();
		yield return TableManager.instance.AddTableAsync<EventBuffTable>();
		yield return TableManager.instance.AddTableAsync<EquipGradeUpTable>();
		yield return TableManager.instance.AddTableAsync<EquipGradeEffectTable>();
		yield return TableManager.instance.AddTableAsync<GuildTable>();
		yield return TableManager.instance.AddTableAsync<ShopBannerTable>();
		yield return TableManager.instance.AddTableAsync<SocialTable>();
		yield return TableManager.instance.AddTableAsync<AdvertisementTable>();

        yield return TableManager.instance.AddTableAsync<ColosseumTable>();
        yield return TableManager.instance.AddTableAsync<PvpRankTable>();
        yield return TableManager.instance.AddTableAsync<PvpRewardTable>();
        yield return TableManager.instance.AddTableAsync<PvpBotTable>();
		yield return TableManager.instance.AddTableAsync<PVPProperty>();
		yield return TableManager.instance.AddTableAsync<SkillTrainingTable>();
		yield return TableManager.instance.AddTableAsync<PickUpTicketInfoTable>();

		yield return TableManager.instance.AddTableAsync<EventMonsterTable>();

		yield return TableManager.instance.AddTableAsync<EquipBreakRewardTable>();

		yield return TableManager.instance.AddTableAsync<DressRoomTable>();

		yield return TableManager.instance.AddTableAsync<CountdownRewardTable>();

		GLog.Debug.Log("LoadTablesAsync done");
		// Set before the JSON preload, so WaitForLoadTablesAsync also checks _isPreloading when
		// bundles are used.
		loadedTablesAsync = true;

		if (IsUsingBundle())

		{
			yield return PreloadJsonFiles();
			GLog.Debug.Log("PreloadJsons done");
		}

		// data_table assetbundle unload
		if (useBundleData)
		{
			// The data bundle is unloaded only after every table and preload that reads it has
			// finished.
			ABDownloader.Instance.UnloadAssetBundle("data_tables.unity3d", true);
			GLog.Debug.Log("unload bundle : data_tables");
		}

		OnFinishedLoadTables();
	}

	/// <summary>
	/// Loads a small set of six tables without coroutines, calling LoadManifest with true instead
	/// of false as LoadTablesAsync does.
	/// </summary>
	public void LoadTablesForDownload()
	{
		StatTypeHelper.Init();

		TableManager.instance.LoadManifest(true);

		TableManager.instance.AddTable<GameSetupTable>();
		TableManager.instance.AddTable<CharacterTable>();
		TableManager.instance.AddTable<QuestTable>();
		TableManager.instance.AddTable<GeneralSetting>();
		TableManager.instance.AddTable<ActorStatTable>();
		TableManager.instance.AddTable<SkillTable>();
	}

	/// <summary>
	/// Clears cached data and every table except the string table.
	/// </summary>
	public void ClearTablesForDownload()
	{
		jRes.ClearData();
		jRes.ClearJson(true);

		TableManager.instance.ClearTableExceptStringTable();
	}

	/// <summary>
	/// Finds Screen2D/WindowList or creates it under Screen2D on the UI layer. Returns null when no
	/// Screen2D object exists. CreatePopupListObj does the same for PopupList.
	/// </summary>
	public GameObject CreateWindowListObj()
	{
		GameObject screen2D = GameObject.Find("Screen2D");
		if (screen2D != null)
		{
			GameObject windowListObj = GameObject.Find("Screen2D/WindowList");
			if (windowListObj == null)
			{
				windowListObj = new GameObject("WindowList");
				windowListObj.transform.parent = screen2D.transform;
				windowListObj.transform.localPosition = Vector3.zero;
				windowListObj.transform.localScale = Vector3.one;
				windowListObj.gameObject.layer = LayerMask.NameToLayer("UI");
			}

			return windowListObj;
		}

		return null;
	}

	public GameObject CreatePopupListObj()
	{
		GameObject screen2D = GameObject.Find("Screen2D");
		if (screen2D != null)
		{
			GameObject popupListObj = GameObject.Find("Screen2D/PopupList");
			if (popupListObj == null)
			{
				popupListObj = new GameObject("PopupList");
				popupListObj.transform.parent = screen2D.transform;
				popupListObj.transform.localPosition = Vector3.zero;
				popupListObj.transform.localScale = Vector3.one;
				popupListObj.gameObject.layer = LayerMask.NameToLayer("UI");
			}

			return popupListObj;
		}

		return null;
	}

	/// <summary>
	/// Returns true whenever unloading is enabled, even if an unload is already in progress and the
	/// request is dropped. Returns false when disabled.
	/// </summary>
	public bool RequestToUnloadUnusedAssets()
	{
		if (m_enableUnloadUnusedAssets)
		{
			if (false == m_isUnloadingUnusedAssets)
			{
				m_needToUnloadUnusedAssets = true;
			}
			return true;
		}

		return false;
	}

	/// <summary>
	/// Disabling also drops any pending request and resets the 5-second timer.
	/// </summary>
	public void SetEnableUnloadUnusedAssets(bool bEnable)
	{
		m_enableUnloadUnusedAssets = bEnable;
		if (!bEnable)
		{
			ClearUnloadUnusedAssets();
		}
	}

	public void ClearUnloadUnusedAssets()
	{
		m_needToUnloadUnusedAssets = false;
		m_timeSinceLastUnloadUnusedAssets = 0.0f;
	}

	/// <summary>
	/// Waits 1 s and checks the enable flag before and after, so a disable during the wait skips
	/// the unload. The flags are always cleared at the end, so a request made during the unload is
	/// dropped.
	/// </summary>
	IEnumerator StartUnloadUnusedAssetsAsync()
	{
		if (m_enableUnloadUnusedAssets)
		{
			yield return new WaitForSeconds(1.0f);
		}

		if (m_enableUnloadUnusedAssets)
		{
			yield return Resources.UnloadUnusedAssets();
		}

		m_isUnloadingUnusedAssets = false;
		m_needToUnloadUnusedAssets = false;
	}

	/// <summary>
	/// Each frame it counts down the tutorial hold window, runs a full tutorial-widget check,
	/// refreshes the loading indicator if asked, and may start a deferred unload of unused assets.
	/// </summary>
	private void Update()
	{
		if (m_timeSinceLastCheckTutorialWidgets > 0.0f)
		{
			m_timeSinceLastCheckTutorialWidgets -= TimerManager.instance.GetUnscaledDeltaTime();
			// When the hold window runs out, the cached blocking target name is cleared with it.
			if (m_timeSinceLastCheckTutorialWidgets < 0.0f)
			{
				m_timeSinceLastCheckTutorialWidgets = 0.0f;
				m_cachedLastBlockingTargetName = string.Empty;
			}
		}

		// The full check ignores the hold window and sets it back to 1 s while a widget is still
		// showing, so the window expires about 1 unscaled second after the last widget closes.
		IsTutorialWidgetActive(true);

		if (s_bUpdateLoadingIndicator)
		{
			Overlay.instance.UpdatePushedLoadingIndicator();
		}

		float delta = TimerManager.instance.GetUnscaledDeltaTime();
		// This timer grows every frame, even while unloading is disabled. Example: a request 2 s
		// after the last unload waits until the timer passes 5 s, then the coroutine adds another
		// 1 s.
		m_timeSinceLastUnloadUnusedAssets += delta;

		// Immediate 로딩 상황을 체크하다가 필요한 경우 언로드
		if (m_enableUnloadUnusedAssets && m_needToUnloadUnusedAssets && !m_isUnloadingUnusedAssets && m_timeSinceLastUnloadUnusedAssets > 5.0f)
		{
			// Marking the unload in progress before starting the coroutine keeps the next frames
			// from starting a second one.
			m_isUnloadingUnusedAssets = true;
			StartCoroutine(StartUnloadUnusedAssetsAsync());
			m_timeSinceLastUnloadUnusedAssets = 0.0f;
		}
	}

	public void SetLastBlockingTargetName(string NameUI)
	{
		m_cachedLastBlockingTargetName = NameUI;
	}

	public string GetLastBlockingTargetName()
	{
		return m_cachedLastBlockingTargetName;
	}

	public static void StartUpdateLoadingIndicator()
	{
		s_bUpdateLoadingIndicator = true;
	}
	#endregion

	#region 화면 해상도 처리 관련

	void AdjustEditorScreenResolution()
	{

	}

	/// <summary>
	/// Runs at the end of LoadTablesAsync; ScreenTouchEffect must already exist, which
	/// InitGameManager ensures before starting the table load.
	/// </summary>
	void OnFinishedLoadTables()
	{
		AdjustEditorScreenResolution();
		ScreenTouchEffect.Instance.SetResolutionFactor();
	}

	/// <summary>
	/// Only Android and iPhone players are mapped; the editor and other platforms give OSType.None.
	/// </summary>
	public OSType GetOSType()
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			return OSType.android;
		}
		else if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			return OSType.ios;
		}
		else
		{
			return OSType.None;
		}
	}
	#endregion

	#region Tutorial
	/// <summary>
	/// Clears the tutorial UI first, marks the intro tutorial complete, resets the event and Lua
	/// tutorial state, then saves locally before trying the server save.
	/// </summary>
	public void ForceEndTutorial()
	{
		ResetTutorialUI();

		EventManager.SetCompleteIntroTutorial(true);
		EventManager.Instance.ClearEventState();
		LuaScriptManager.Instance.OnResetTuto();

		EventManager.Instance.SaveEventState();
		EventManager.Instance.TryToSaveToServer();
	}

	/// <summary>
	/// Every UI singleton is null-checked, so this is safe to call before tutorial UI exists.
	/// Character control is restarted only in mission mode.
	/// </summary>
	public void ResetTutorialUI()
	{
		if (null != UITutorial.Instance)
		{
			UITutorial.Instance.HideCircleIndicator();
			UITutorial.Instance.HideCircleIndicator2();
			UITutorial.Instance.HideCircleIndicatorFX();
			UITutorial.Instance.HideBoxIndicator();
			UITutorial.Instance.HideDimBox();
			UITutorial.Instance.HideDimScreen();
			UITutorial.Instance.ClearTutorialFX();
			UITutorial.Instance.RemoveSkipButton();
		}

		if (null != UITutorialDialog.Instance)
		{
			UITutorialDialog.Instance.ClearTutorialDialog();
		}

		if (GameManager.instance.missionController != null)
		{
			LuaScriptInterface.StartCharacterControl(null);
		}

		if (null != BlockingUIObject.Instance)
		{
			BlockingUIObject.Instance.RemoveAllBlocking();
		}
	}

	/// <summary>
	/// Creates the tutorial screen only once; later calls return while UITutorial.Instance exists.
	/// </summary>
	public void LoadTutorialUI()
	{
		if (UITutorial.Instance != null)
			return;

		GameObject templateObj = Resources.Load("UI/TutorialUI/ScreenTutorial") as GameObject;
		GameObject screenTutorial = UnityEngine.Object.Instantiate(templateObj);
		// Renaming drops the "(Clone)" suffix that Instantiate adds, so the object keeps the
		// prefab's name.
		screenTutorial.name = templateObj.name;
		DontDestroyOnLoad(screenTutorial);

		RotationManager.Instance.SetUIRootPropertiesLandscape(screenTutorial.GetComponent<UIRoot>());
	}

	/// <summary>
	/// Calls the Lua lock only when rotation is not already locked.
	/// </summary>
	void ForceLockRotation()
	{
		if (!RotationManager.Instance.isLockRotation)
		{
			LuaScriptInterface.DoLockRotation();
		}
	}

	/// <summary>
	/// 해당 컴포넌트 (Indicator, DimBox, DimScreen, RedBox, TutorialFX)는 컴포넌트가 뜨는 순간부터
	/// 뜨지 않고 보이지 않고 소멸될 때까지 1초간 대기한 다음 Item Navigation 을 진행해야 함.
	/// (AddCover 불가능하기 때문 - DismissKeyboard 때문임)
	/// </summary>
	public bool IsTutorialWidgetActive(bool fullyCheck = false)
	{
		// A quick check inside the 1 s hold window reports active without querying any widget.
		// Only Update's full checks refresh the window.
		if (m_timeSinceLastCheckTutorialWidgets > 0.0f && false == fullyCheck)
		{
			return true;
		}

		// Active if any of these hold: blocking UI, a tutorial indicator, a dim box or tutorial
		// FX, or a playing tutorial dialog.
		bool result = (null != BlockingUIObject.Instance && BlockingUIObject.Instance.IsBlockingActive()
			|| (null != UITutorial.Instance && (UITutorial.Instance.IsIndicatorActive()
			|| UITutorial.Instance.IsDimBoxActive() || UITutorial.Instance.IsTutorialFXActive()))
			|| (null != UITutorialDialog.Instance && UITutorialDialog.Instance.IsPlayingTutorialDialog()));

		// ScenarioUI type = 2 (Story Quest) 인 경우 튜토리얼 UI와 같은 효과를 가짐 (카메라 회전 금지, Async 모드 금지)
		if (currentGameMode != GameManager.GameMode.GUILD_ROOM &&
			currentGameMode != GameManager.GameMode.SALON &&
			false == result &&
			null != ScenarioUIMgr.Instance &&
			true == ScenarioUIMgr.Instance.IsActiveScenario() &&
			false == ScenarioUIMgr.Instance.IsStoryQuestScenario())
		{
			result = true;
		}

		// A running "Tutorial" event script also counts as active.
		if (false == result && EventManager.Instance.IsExistActiveEventScript("Tutorial"))
		{
			result = true;
		}

		if (result)
		{
			// Every active result restarts the 1 s window and locks rotation.
			m_timeSinceLastCheckTutorialWidgets = 1.0f;
			ForceLockRotation();
		}

		return result;
	}

	#endregion

	#region 로그아웃, 타이틀로 돌아가기
	/// <summary>
	/// When the data bundle is used, logout goes to TITLE instead of LOGIN.
	/// </summary>
	public void LogOutAndGotoLogin(bool fadeOut = true)
	{
		Overlay.instance.ActivateLoadingIndicator(true, "MoveToLoginGameMode");
		if (useBundleData)
		{
			StartCoroutine(RunLogOutAndGotoLoginOrTitle(GameMode.TITLE, fadeOut));
		}
		else
		{
			StartCoroutine(RunLogOutAndGotoLoginOrTitle(GameMode.LOGIN, fadeOut));
		}
	}

	/// <summary>
	/// Also clears playerGUID and the access token; initialPlayerData ends up sharing the new
	/// PlayerData object.
	/// </summary>
	public void ResetPrevLogin()
	{
		ApiClient.instance.loggedIn = false;
		PlatformManager.Instance.SetAccessToken(string.Empty);
		playerGUID = default(PlayerKeyType);
		_playerData = new PlayerData();
		initialPlayerData = _playerData;
	}

	/// <summary>
	/// Resets login, tutorial and UI state, swaps in new ChatManager and QuestManager components,
	/// reloads QuestTable (through the data bundle when used), clears the simulation session, then
	/// fades out and changes mode. Fade-in happens only for TITLE.
	/// </summary>
	private IEnumerator RunLogOutAndGotoLoginOrTitle(GameMode targetMode, bool fadeOut)
	{
		ResetPrevLogin();
		EventManager.Instance.ClearEventState();
		LuaScriptManager.Instance.OnResetTuto();

		VillageHud.ResetForLogout();

		ResetTutorialUI();

		WindowStage.OverrideFocusLastArea = -1;
		WindowFullScreenAd.needShowAd = true;

		UISprite.ClearAtlasBundleSetup();

		// The old ChatManager is destroyed and its static reference cleared before a fresh
		// component is added.
		GameObject.Destroy(ChatManager.instance);
		ChatManager.instance = null;
		instance.gameObject.AddComponent<ChatManager>();

		ScenarioControlMgr.Instance.ResetScenario();

		// QuestManager.instance and the cached _questManager are both cleared, so GetQuestManager
		// adds a new component.
		GameObject.Destroy(QuestManager.instance);
		QuestManager.instance = null;
		_questManager = null;

		GetQuestManager();

		// 게스트 모드에서도 재로그인 시에는 퀘스트 초기화
		TableManager.instance.DeleteTable<QuestTable>();
		// QuestTable is deleted before this bundle load and re-added after it, so it is rebuilt
		// from the loaded data.
		if (useBundleData)
			yield return ABDownloader.Instance.LoadBundleAsync("data_tables.unity3d");

		yield return TableManager.instance.AddTableAsync<QuestTable>();

		SimulationManager.instance.ClearSession();
		SimulationManager.instance.RegisterChatHandler();

		if (fadeOut)
			yield return Overlay.instance.FadeOut(0.5f);

		// Rotation is locked before the mode switch, whichever mode is the target.
		RotationManager.Instance.SetLockRotation(true, false);
		ChangeMode(targetMode);

		if (targetMode == GameMode.TITLE)
		{
			if (fadeOut)
				yield return Overlay.instance.FadeIn(0.5f);
		}
	}

	/// <summary>
	/// Always goes to TITLE, unlike LogOutAndGotoLogin.
	/// </summary>
	public void LogOutAndGotoTitle(bool fadeOut = true)
	{
		Overlay.instance.ActivateLoadingIndicator(true, "MoveToLoginGameMode");
		StartCoroutine(RunLogOutAndGotoLoginOrTitle(GameMode.TITLE, fadeOut));
	}
	#endregion

	#region 기타
	/// <summary>
	/// True when the last successful ChangeMode changed the mode. Example: TITLE → LOGIN gives
	/// true; switching to LOGIN again sets both values to LOGIN and gives false.
	/// </summary>
	public bool IsModeChanged()
	{
		if (prevGameMode == currentGameMode)
			return false;

		return true;
	}

	/// <summary>
	/// Only TITLE and LOGIN controllers handle this; in other modes nothing happens.
	/// </summary>
	public void ShowPopupBlock()
	{
		switch (currentGameMode)
		{
			case GameMode.TITLE:
				(currentGameModeController as TitleModeController).ProcessBlock();
				break;
			case GameMode.LOGIN:
				(currentGameModeController as LoginModeController).ShowPopupBlock();
				break;
		}
	}

	/// <summary>
	/// In landscape it compares the original width with the current width, otherwise the original
	/// height. Example: 1920 captured in Awake, landscape, current width 1280 → 1.5. The height
	/// getter below mirrors this.
	/// </summary>
	public float GetCurrentScreenRatio_Width()
	{
		int orgWidth = (RotationManager.Instance.isLandscape) ? m_OriginalScreenWidth : m_OriginalScreenHeight;
		return (float)(orgWidth) / (float)(Screen.width);
	}

	public float GetCurrentScreenRatio_Height()
	{
		int orgHeight = (RotationManager.Instance.isLandscape) ? m_OriginalScreenHeight : m_OriginalScreenWidth;
		return (float)(orgHeight) / (float)(Screen.height);
	}

	/// <summary>
	/// curChars is a sorted set of unique characters from a fixed symbol/digit/letter set, extra
	/// kana for JPN, and the localized intro strings with spaces removed. lastChars is the second
	/// column of the row in Font/intro_chars whose first column is the locale name, or empty if no
	/// row matches.
	/// </summary>
	public static void GetIntroFontCharacters(out string curChars, out string lastChars)
	{
		curChars = string.Empty;
		lastChars = string.Empty;

		List<string> introStrArr = new List<string>();
		// The XML path is built from the folder above Application.dataPath.
		int pos = Application.dataPath.LastIndexOf("/");
		string csvFolder = Application.dataPath.Substring(0, pos);
		XmlDocument xml = new XmlDocument();
		xml.Load(csvFolder + "/BuildProjects/intro_strings.xml");
		XmlElement root = xml.LastChild as XmlElement;
		if (root != null)
		{
			// Each <string> element's text is used as a string-table key below.
			XmlNodeList nodeAll = root.SelectNodes("//string");
			for (int i = 0; i < nodeAll.Count; ++i)
			{
				XmlElement node = nodeAll.Item(i) as XmlElement;
				introStrArr.Add(node.InnerText);
			}
		}

		string langName = UIProperty.LocaleType.ToString();
		byte[] csvBytes = Resources.Load<TextAsset>("Font/intro_chars").bytes;
		var reader = new ByteReader(csvBytes);

		string line = string.Empty;
		// Reads tab-separated rows until the locale row is found, an empty line is read, or the
		// data runs out.
		do
		{
			line = reader.ReadLine();
			if (string.IsNullOrEmpty(line))
			{
				break;
			}
			var parsedText = line.Split('\t');
			if (parsedText[0] == langName)
			{
				lastChars = parsedText[1];
				break;
			}
		}
		while (reader.canRead);

		string curStr = "!\"#$%&'()*+,-./0123456789:;<=>?@ABCDEFGHIJKLMNOPQRSTUVWXYZ[\\]^_`abcdefghijklmnopqrstuvwxyz{|}~";

		if (UIProperty.LocaleType == LocaleType.JPN)
		{
			curStr += "ーぁあぃいぅうぇえぉおかがきぎくぐけげこごさざしじすずせぜそぞただちぢっつづてでとどなにぬねのはばぱひびぴふぶぷへべぺほぼぽまみむめもゃやゅゆょよらりるれろゎわゐゑをんァアィイゥウェエォオカガキギクグケゲコゴサザシジスズセゼソゾタダチヂッツヅテデトドナニヌネノハバパヒビピフブプヘベペホボポマミムメモャヤュユョヨラリルレロヮワヰヱヲンヴヵヶ゛゜";
		}

		// Localized text has its spaces removed before it is added.
		for (int i = 0; i < introStrArr.Count; ++i)
		{
			string localizedString = TableManager.instance.GetStringData(introStrArr[i]);
			localizedString = localizedString.Replace(" ", string.Empty);
			curStr += localizedString;
		}

		// Duplicates are dropped, keeping each character's first occurrence; "aba" yields 'a','b'.
		char[] splits = curStr.ToCharArray();
		List<char> curCharList = new List<char>();
		for (int i = 0; i < splits.Length; ++i)
		{
			if (!curCharList.Contains(splits[i]))
			{
				curCharList.Add(splits[i]);
			}
		}

		// Sorts by char code, so the result is in UTF-16 code unit order.
		curCharList.Sort(
			delegate(char c1, char c2)
			{
				if (c1 > c2)
				{
					return 1;
				}
				else if (c1 < c2)
				{
					return -1;
				}
				else
				{
					return 0;
				}
			}
		);

		char[] curChar = curCharList.ToArray();
		curChars = new string(curChar);
	}

	public void CheckIntroFontCharacters()
	{
	}

	#region For Garbage Collect Resources
	/// <summary>
	/// Empty lists are ignored. Otherwise the unload runs later in a coroutine and empties the list
	/// the caller passed in.
	/// </summary>
	public void UnloadAssets(List<UnityEngine.Object> unloadAssets)
	{
		if (unloadAssets.Count > 0)
		{
			StartCoroutine(UnloadAssetsAsync(unloadAssets));
		}
	}

	/// <summary>
	/// Waits five frames before unloading and skips null entries.
	/// </summary>
	IEnumerator UnloadAssetsAsync(List<UnityEngine.Object> unloadAssets)
	{
		yield return null;
		yield return null;
		yield return null;
		yield return null;
		yield return null;

		if (unloadAssets.Count > 0)
		{
			for (int i = 0; i < unloadAssets.Count; ++i)
			{
				if (unloadAssets[i] != null)
				{
					Resources.UnloadAsset(unloadAssets[i]);
				}
			}

			unloadAssets.Clear();
		}
	}
	#endregion

	/// <summary>
	/// Ordered oldest to newest; the last entry is the most recently activated tooltip.
	/// </summary>
	public List<PopupItemToolTipActivator> tooltipActivators = new List<PopupItemToolTipActivator>();

	/// <summary>
	/// Runs on every ChangeMode, so no tooltip stays open across modes.
	/// </summary>
	private void ClearAllTooltipActivator()
	{
		for (int i = 0; i < tooltipActivators.Count; ++i)
		{
			if (tooltipActivators[i] != null)
			{
				tooltipActivators[i].SetActive(false);
			}
		}

		tooltipActivators.Clear();
	}

	/// <summary>
	/// Moves an already listed activator to the end, so each activator appears at most once and
	/// GetItemTooltipActivator returns the latest.
	/// </summary>
	public void ActivateItemTooltip(PopupItemToolTipActivator activator)
	{
		activator.SetActive(true);

		if( tooltipActivators.Contains(activator))
			tooltipActivators.Remove(activator);

		tooltipActivators.Add(activator);
	}

	public void DeActivateItemTooltip(PopupItemToolTipActivator activator)
	{
		activator.SetActive(false);

		if (tooltipActivators.Contains(activator))
			tooltipActivators.Remove(activator);
	}

	/// <summary>
	/// Returns null when no tooltip is listed.
	/// </summary>
	public PopupItemToolTipActivator GetItemTooltipActivator()
	{
		PopupItemToolTipActivator result = null;
		if (tooltipActivators.Count > 0)
			result = tooltipActivators[tooltipActivators.Count - 1];

		return result;
	}
	#endregion
}
