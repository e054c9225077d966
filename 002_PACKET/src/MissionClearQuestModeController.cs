/*
 * Runs one mission battle from loading to teardown, with special paths for the tutorial, user PVP
 * and training modes. Start queues the scene, sound and bundle assets with the loading UI and
 * waits for them. It then loads the scene, builds the HUD and calls InitLevel(true) to spawn
 * actors and dress the zone, binds input and sets _started. Update counts two frames after that
 * and calls OnBeginMission, which removes the loading screen, shows the game UI and starts AI.
 * LoadLevel repeats this cycle for later zones through InitLevel(false). The areas that
 * LoadZoneInfo collects drive spawning, gate placement, clear cameras and character switching.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Valtevik.GameInput;

public class MissionClearQuestModeController : BaseModeController
{
	#region Constants

	/// <summary>
	/// Public sound names that other code can read; AMB_NAME_INTRO_TUTORIAL is also the ambience
	/// that PvpZoneSettingData.InitDefault falls back to.
	/// </summary>
	public const string BGM_NAME_INTRO_TUTORIAL	= "BGM_Lair";
	public const string BGM_NAME_BOSS			= "BGM_Boss";
	public const string AMB_NAME_INTRO_TUTORIAL	= "Sound_AMB_001";
	public const string AMB_NAME_INTRO_TUTORIAL_DRAGON = "Sound_AMB_Dragon";

	/// <summary>
	/// Seconds each preloaded FX instance lives before Object.Destroy removes it, and also how long
	/// CrtRestoreOnSfx keeps sound effects muted after StartPreloadFX.
	/// </summary>
	const float PRELOAD_FX_DURATION = 2.0f;

	#endregion

	#region Members

	/// <summary>
	/// Assigned from GameManager in Start, so methods that read it (InitLevel, OnBackButton,
	/// LoadZoneInfo) must not run before Start has reached that point.
	/// </summary>
	private QuestManager		_questManager		= null;
	/// <summary>
	/// Party source for spawning. In tutorial mode it is a TutorialPlayerData loaded from XML and
	/// pushed into GameManager. Otherwise it is GameManager.instance.initialPlayerData.
	/// </summary>
	private PlayerData			_playerData			= null;
	/// <summary>
	/// Written only through SetPlayerDead; while true, OnBackButton ignores the back button in
	/// quest modes.
	/// </summary>
	private bool				_isDead				= false;
	/// <summary>
	/// Incremented once per LoadLevel; Update passes isFirstLevel = true to OnBeginMission only
	/// while it is still 0, i.e. for the zone loaded by Start.
	/// </summary>
	private int					_currentLoadLevelNum= 0;
	/// <summary>
	/// Begin countdown. -1 means idle. Start and LoadLevel set 0 outside simulation, and Update
	/// adds one per frame once _started is true. On reaching 2 it calls OnBeginMission and returns
	/// to -1. Example: 0 -&gt; frame one gives 1 -&gt; frame two gives 2 -&gt; begin fires.
	/// </summary>
	private int					_updateCount		= 0;
	/// <summary>
	/// True from OnBeginBossAppearDirecting to OnEndBossAppearDirecting. While set, InitLevel stops
	/// BGM instead of playing it, OnBeginMission neither shows the game UI nor starts AI, and the
	/// back button is ignored.
	/// </summary>
	private bool				_isPlayingBossAppearDirecting = false;
	
	/// <summary>
	/// Owns the touch or keyboard inputs bound to actors. Update ticks it every frame after the
	/// level has started, and lockInput gates it.
	/// </summary>
	private GameInputManager	_gameInputManager	= new GameInputManager();
	/// <summary>
	/// Cached by the environment property on first successful lookup.
	/// </summary>
	private EnvironmentScript	_environment		= null;

	// Battle Restart
	private PlayerData			m_realPlayerData	= null;
	/// <summary>
	/// Copied into m_luaScriptName in Awake when the tutorial is running; ResetBattleTutorial
	/// clears it back to empty when restoring the real player data.
	/// </summary>
	private string				m_tutorialScriptFileName = string.Empty;

	/// <summary>
	/// Guids queued by RerservePartySpawn, with no duplicates. LoadLevel adds their character
	/// bundles to the load, and InitLevel(false) spawns each one at the gate and then empties the
	/// list.
	/// </summary>
	private List<CharacterKeyType> m_reservedPartySpawnGuidList = new List<CharacterKeyType>();

	/// <summary>
	/// Created in Start by InitHud after the scene has loaded; much of the code instead reaches the
	/// HUD through MissionClearQuestHud.instance.
	/// </summary>
	private MissionClearQuestHud _missionClearQuestHud	= null;
	private ActionAnalysisManager _actionAnalysisManager = new ActionAnalysisManager();
	private MonsterAppearDirecting _monsterAppearDirecting = new MonsterAppearDirecting();

	/// <summary>
	/// Bundle that holds the currently loaded scene, recorded by SaveLevelAssetBundleName;
	/// LoadLevel unloads it before loading the next scene and then clears it.
	/// </summary>
	private string				_levelAssetBundleName	= null;
	/// <summary>
	/// Monster prefab paths of the current zone, filled only on the low-memory bundle path in
	/// InitLevel. While it is null, UnloadMonsterAssetBundleIfNotUsing does nothing.
	/// </summary>
	private List<string>		m_curMonsterPrefabNames;

	/// <summary>
	/// Camera environment effect spawned by InitLevel; Update moves it along with the camera each
	/// frame while both exist.
	/// </summary>
	private Transform			m_EnvEffectTransform = null;

	/// <summary>
	/// One-shot pair set by SetDontRemoveLoadingSceneOnBegin. The next OnBeginMission calls the
	/// callback instead of removing the loading scene, then resets both.
	/// </summary>
	private System.Action		m_delegateOnBeginCallback;
	private bool				m_dontRemoveLoadingSceneOnBegin;

	/// <summary>
	/// Every GameArea of the current zone as found by LoadZoneInfo; looked up by ID (GetGameArea)
	/// or trigger type, and cleared on each LoadLevel.
	/// </summary>
	private List<GameArea>		_gameAreaList			= new List<GameArea>();
	/// <summary>
	/// Result-trigger areas kept by SetClearArea after dropping the camera types that belong to the
	/// other (nest or regular) mission kind.
	/// </summary>
	private List<GameArea>		_gameClearAreaList		= new List<GameArea>();

	/// <summary>
	/// Built by CreatePVPInfo during Start and consumed by SpawnPlayers_UserPVP and
	/// StartBattle_UserPVP.
	/// </summary>
	private PVPInfo				m_PVPInfo;
	/// <summary>
	/// Set by StartBattle_UserPVP; until then OnBackButton refuses to leave a user PVP match.
	/// </summary>
	bool						m_PVPStart = false;
    /// <summary>
    /// Reused by LoadZoneInfo to build resource and object paths without a new builder per call.
    /// </summary>
    private StringBuilder cachedString = new StringBuilder();
    /// <summary>
    /// Scratch buffer handed to UIHelper's attack and defence totals in GetQuestClearActionLog.
    /// </summary>
    private StringBuilder _cachedString = new StringBuilder();
    /// <summary>
    /// Static, so it outlives this controller. After the first StartPreloadFX in the process,
    /// ShouldPreloadFX returns false for every later zone and controller.
    /// </summary>
    private static bool s_DidPreloadFX;
	/// <summary>
	/// True while a zone-move deadline is running; CheckZoneMoveTime polls only then.
	/// </summary>
	private bool _isCheckZoneMoveTime = false;
	/// <summary>
	/// Guards CheckZoneMove so the 15-second forced-move timer is armed at most once per zone.
	/// </summary>
	private bool _isStartCheckZoneMoveTime = false;
	/// <summary>
	/// Guards CheckZoneMoveTimeComplete so it runs at most once per zone; CheckZoneMove also
	/// refuses to arm until this is true.
	/// </summary>
	private bool _isCheckZoneMoveTimeComplateTime = false;
	/// <summary>
	/// Server-time deadline of the running timer, compared with TimerManager's server time every
	/// half second.
	/// </summary>
	private System.DateTime		_checkTime;
	/// <summary>
	/// Selects what expiry does in CheckZoneMoveTime: 0 reports completion, 1 forces a zone move.
	/// </summary>
	private int					_checkType		= 0;
	/// <summary>
	/// Accumulates frame time so CheckZoneMoveTime does its work at most every 0.5 seconds.
	/// </summary>
	private float				_currTime		= 0;

	/// <summary>
	/// One-shot skip: the next InitLevel returns at once and clears it.
	/// </summary>
	public bool					ignoreInitLevel;

    #endregion

    #region Properties

    /// <summary>
    /// False while a zone is loading and set true by OnBeginMission. Update only turns a download
    /// error into the error state while this is false.
    /// </summary>
    public bool isReadyToPlay { get; set; }
	/// <summary>
	/// Once true, Update returns before any game logic, input or timer work.
	/// </summary>
	public bool isLoadingError {get;set;}
	/// <summary>
	/// Set by the OnSendFellowUpdate callback; SendFellowUpdate spins on it.
	/// </summary>
	private bool isFellowUpdated;

	public bool isPlayingBossAppearDirecting { get { return _isPlayingBossAppearDirecting; } }

	/// <summary>
	/// Searches the scene with FindObjectOfType only while no instance is cached, so a miss repeats
	/// the search on every access.
	/// </summary>
	public EnvironmentScript environment { 
		get 
		{
			if (_environment == null)
			{
				_environment = GameObject.FindObjectOfType(typeof(EnvironmentScript)) as EnvironmentScript;
			}
			return _environment;
		}
	}

	public ActionAnalysisManager actionAnalysisManager
	{
		get { return _actionAnalysisManager; }
	}

	public GameInputManager gameInputManager
	{
		get { return _gameInputManager; }
	}

    #endregion

    #region Helper methods

    /// <summary>
    /// Restarts the begin countdown, so OnBeginMission fires again two Update frames later.
    /// </summary>
    public void StartUpdateCount()
	{
		_updateCount = 0;
	}

	/// <summary>
	/// Sets the countdown directly; -1 disables OnBeginMission, 0 arms it two frames ahead.
	/// </summary>
	public void SetUpdateCount( int count )
	{
		_updateCount = count;
	}

    #endregion

    #region Unity methods

    /// <summary>
    /// Coroutine run by Unity at startup that performs the whole first load. An early yield break
    /// on a download error leaves _started false, so Update never begins the mission.
    /// </summary>
    IEnumerator Start()
	{ 
		// Unsubscribed again in OnDestroy.
		RotationManager.Instance.OnOrientationChanged += OnOrientationChanged;
		// Disarms any zone-move timer state for the first zone.
		InitNestZoneMove();
		isReadyToPlay = false;
		isLoadingError = false;

		// The tutorial swaps the real player data for a TutorialPlayerData inside GameManager so
		// that other systems read the tutorial party; ResetBattleTutorial puts the saved data
		// back.
		if (QuestManager.instance.IsTutorialMode())
		{
			m_realPlayerData = GameManager.instance.playerData;
			_playerData = new TutorialPlayerData();
			_playerData.LoadPlayerDataFromXML("Xmls/TutorialPlayerData");
			GameManager.instance.SetPlayerData(_playerData);
			StaticFunction.IgnoreBackButton = false;
		}
		else
		{
			_playerData = GameManager.instance.initialPlayerData;
		}
		
		_questManager = GameManager.instance.questManager;

        RotationManager.Instance.OrientationChanged();

		string sceneName = string.Empty;

		// Quest zones name their own scene and sounds. Without zone data, only PVP and training
		// read them from GeneralSetting strings. Any other mode leaves sceneName empty and no
		// scene is loaded later.
		if (_questManager.currentZoneData != null)
		{
			// The loading scene is prepared before any asset name is queued with UILoadingBase.
			yield return GameUtility.PrepareLoadingScene(true);

			sceneName = _questManager.currentZoneData.sceneName;

			// A scene is queued only when maps come from bundles and this scene is in one;
			// otherwise it is loaded later from the build through SceneManager.
			if (GameManager.instance.useBundleMap && ABDownloader.Instance.IsLevelExistInAssetBundle(sceneName))
			{
				UILoadingBase.Instance.AddAssetNameToLoad(sceneName);
			}

			// Music and ambience clips are queued for download only when bundles are in use.
			if (GameManager.IsUsingBundle())
			{
				string bgmPath = SoundManager.instance.GetBgmPath(_questManager.currentZoneData.bgm);
				UILoadingBase.Instance.AddAssetNameToLoad(bgmPath);

				string envPath = SoundManager.instance.GetAmbPath(_questManager.currentZoneData.amb);
				UILoadingBase.Instance.AddAssetNameToLoad_Sound(envPath, "");
			}
		}
		else
		{
			switch(_questManager.GetMissionMode())
			{
			case QuestManager.EMissionMode.UserPVP:
				{
					yield return GameUtility.PrepareLoadingScene(true);

					// Must run before the loading list is finished: it builds both teams'
					// character JSON into m_PVPInfo and queues their bundle names, and
					// SpawnPlayers_UserPVP later spawns from that data.
					CreatePVPInfo();

					PvpZoneSettingData pzsd = GetPvpZoneSettingData();
					sceneName = pzsd.m_LevelName;
					if (GameManager.instance.useBundleMap && ABDownloader.Instance.IsLevelExistInAssetBundle(sceneName))
					{
						UILoadingBase.Instance.AddAssetNameToLoad(sceneName);
					}

					if (GameManager.IsUsingBundle())
					{
						string bgmPath = SoundManager.instance.GetBgmPath(pzsd.m_BGMName);
						UILoadingBase.Instance.AddAssetNameToLoad(bgmPath);

						string envPath = SoundManager.instance.GetAmbPath(pzsd.m_AMBName);
						UILoadingBase.Instance.AddAssetNameToLoad_Sound(envPath, "");
					}
				}
				break;
			
			case QuestManager.EMissionMode.Training:
				{
					yield return GameUtility.PrepareLoadingScene(true);

					TrainingZoneSettingData tzsd = GetTrainingZoneSettingData();
					sceneName = tzsd.m_LevelName;
					if (GameManager.instance.useBundleMap && ABDownloader.Instance.IsLevelExistInAssetBundle(sceneName))
					{
						UILoadingBase.Instance.AddAssetNameToLoad(sceneName);
					}

					if (GameManager.IsUsingBundle())
					{
						string bgmPath = SoundManager.instance.GetBgmPath(tzsd.m_BGMName);
						UILoadingBase.Instance.AddAssetNameToLoad(bgmPath);

						string envPath = SoundManager.instance.GetAmbPath(tzsd.m_AMBName);
						UILoadingBase.Instance.AddAssetNameToLoad_Sound(envPath, "");

						// Training also needs the bundle of the monster named in the training
						// settings.
						UILoadingBase.Instance.GetAssetBundleName_Monster(tzsd.m_MonsterId, tzsd.m_MonsterLevel);
					}
				}
				break;
			}
		}

		// Records the quest being played for the stage window.
		if (_questManager.processQuestInfo != null)
		{
			WindowStage.FocusingQuestID = _questManager.processQuestInfo.questID;
		}

		if(null != UILoadingBase.Instance)
		{
			UILoadingBase.Instance.GetAssetBundleNames_MissionClearQuest (true);
		}

		// Shared bundles every battle needs, added only when running from bundles.
		if( GameManager.IsUsingBundle() )
		{
			UILoadingBase.Instance.AddBundleNameToLoad("monster_appear.unity3d", true);
			UILoadingBase.Instance.GetAssetBundleNames_HitSound();
			UILoadingBase.Instance.AddBundleNameToLoad("sky_box.unity3d");
			UILoadingBase.Instance.AddBundleNameToLoad("army_common.unity3d");
			UILoadingBase.Instance.AddUIBundles();
		}

		if(null != UILoadingBase.Instance)
		{
			UILoadingBase.Instance.GetAssetBundleNames_ZoneEffect();
			UILoadingBase.Instance.GetAssetBundleNames_HitEffect();
		}

		// Queues each drop FX path that MonsterDropManager reports under the "DropEffect" label.
		if (MonsterDropManager.instance != null)
		{
			List<string> fxPathList = MonsterDropManager.instance.GetUsedFXPathList();
			for (int i = 0; i < fxPathList.Count; ++i)
			{
				UILoadingBase.Instance.AddAssetNameToLoad_FX(fxPathList[i], "DropEffect");
			}
		}

		// Turns the loading indicator off; from here the loading UI shows the progress.
		Overlay.instance.ActivateLoadingIndicator(false,"MoveToQuestArea");

		if(null != UILoadingBase.Instance)
		{
			UILoadingBase.Instance.GetAssetBundleNames_Preload();
			// Starts the queued downloads and polls once a second until UILoadingBase reports
			// done.
			UILoadingBase.Instance.StartToLoad();
			while (!UILoadingBase.Instance.IsDone())
			{
				yield return new WaitForSeconds(1.0f);
			}
		}

		// A download error stops the coroutine. DownloadAborted selects the abort handler, any
		// other error the mission download error popup.
		if (GameManager.IsUsingBundle() && ABDownloader.Instance.HaveDownloadingError())
		{
			if (!ABDownloader.Instance.DownloadAborted())
			{
				UILoadingBase.Instance.ShowDownloadError_Mission();
			}
			else
			{
				UILoadingBase.Instance.OnErrorDownload_Mission();
			}
			yield break;
		}

		// Scene loading follows the same rule as queuing: from the bundle when it holds the scene,
		// else from the build.
		if (!string.IsNullOrEmpty(sceneName))
		{
			if (GameManager.instance.useBundleMap && ABDownloader.Instance.IsLevelExistInAssetBundle(sceneName))
			{
                yield return ABDownloader.Instance.LoadLevelAsync_Loaded(sceneName);
			}
			else
			{
				yield return UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(sceneName);
			}

			// Records the scene's bundle so LoadLevel can unload it before the next zone.
			SaveLevelAssetBundleName(sceneName);
		}

		if(null != UILoadingBase.Instance)
		{
			UILoadingBase.Instance.DisableAudioListener();
		}

		// The HUD is created only after the scene load; its position is set to (-100, -100, 0) and
		// it gets a back reference to this controller.
		_missionClearQuestHud = InitHud<MissionClearQuestHud>("UI/Hud/MissionClearQuestHud_TwoHandR");
		_missionClearQuestHud.transform.localPosition = new Vector3(-100f, -100f, 0f);
		_missionClearQuestHud.missionClearQuestModeController = this;

		RotationManager.Instance.SetUIRootResolution();
		
		// Training switches off stamina use and skill testing and turns on SP regeneration. Other
		// modes set the opposite values, which OnDestroy also restores.
		switch (_questManager.GetMissionMode())
		{
		case QuestManager.EMissionMode.Training:
			_missionClearQuestHud.screenTraining.SetTrainingZoneSettingData(GetTrainingZoneSettingData());
			GameTestProperty.bStaminaSpend	= false;
			GameTestProperty.bSPRegen		= true;
			GameTestProperty.bSkillTest		= false;
			break;
		default:
			GameTestProperty.bStaminaSpend	= true;
			GameTestProperty.bSPRegen		= false;
			GameTestProperty.bSkillTest		= true;
			break;
		}

		if (QuestManager.instance.processMissionInfo != null)
		{
			QuestManager.instance.processMissionInfo.ResetAllSpawnData();
		}
		
		// Outside simulation the event script always starts; in simulation only the host starts
		// it.
		if (!GameTestProperty.bSimulationMode || SimulationManager.instance.bHost)
		{
			_questManager.StartMissionEventScript();
		}
        
		
		// Waits up to 30 seconds for the 3D camera to appear. If it is still missing, the error is
		// logged, and a popup is shown only when the CDN server selection is Force_DEV or
		// Force_TB.
		if (CameraController.camera3d == null)
		{
			float startTime = Time.time;
			yield return new WaitUntil( ()=> CameraController.camera3d != null || Time.time - startTime > 30f );
			if(null==CameraController.camera3d)
			{
				string msg = string.Format("ERROR. Camera3d is NULL. Are you missing Unity Scene ({0})?", sceneName);
				if(GameManager.instance.cdnSetting.CDNConfigServerSelection == CDNConfigServerType.Force_DEV || GameManager.instance.cdnSetting.CDNConfigServerSelection == CDNConfigServerType.Force_TB)
				{
					PopupManager.instance.ShowOnebuttonPopup("error", msg , "ok", null);
				}
				GLog.Debug.LogError(msg);
			}
		}


		// Runs InitLevel as a nested coroutine with createPlayer = true, which spawns the party
		// and the mode's actors.
		yield return InitLevel(true);
		
		// 모드 초기화때 로드 된 필수 게임 오브젝트 리스트를 얻기 위해
		yield return null;
		yield return null;

		// LoadZoneInfo deactivated the zone areas while loading; they are switched back on here.
		ActivateGameArea(true);

		SetClearArea();

		// Polls every 0.2 seconds until the HUD reports its UI as loaded, before the HUD methods
		// below are called.
		while (!_missionClearQuestHud.uiLoaded)
		{
			yield return new WaitForSeconds(0.2f);
		}
		
		_missionClearQuestHud.SetArmyInfo();
		_missionClearQuestHud.InitZoneInfo();
		
		if (!GameTestProperty.bSimulationMode)
		{
			// Starts at 1 for the leader and adds one per ally found at party positions
			// 1..MaxComradeCount. Example: with MaxComradeCount 3 and comrades spawned at
			// positions 1 and 2, the recorded party count is 3.
			int partyCount = 1;
			
			for (int i = 0; i < GameManager.instance.gameSetupTable.MaxComradeCount; i++)
			{
				PlayerActor actor = GameManager.instance.currentGameModeController.teamManager.GetPlayerActor((int)TeamID.ALLY, _playerData.GetGuidByPartyPosition(i + 1));
				
				if (actor == null)
				{
					continue;
				}
				partyCount++;
			}
			
			actionAnalysisManager.OnEvent(ActionAnalysisManager.eBattleRecordType.PartyCount, partyCount);
		}
		
		_missionClearQuestHud.InitAiType();
		_missionClearQuestHud.SetFatalSkillUIEffect();

        _missionClearQuestHud.SetCurrentScreenZoneCount();

        if (null != ScreenTouchEffect.Instance)
        {
            ScreenTouchEffect.Instance.IsEnabled = false;
		}
		
		SoundManager.instance.Set3DSoundVariables(false);

		// Binds inputs to the spawned allies, then unlocks input.
		InitInput();
		_gameInputManager.lockInput = false;

		if (ShouldPreloadFX())
		{
			// Camera, UI 세팅이 끝난 뒤에 FX 프리로드를 시작하면, Camera, UI 가 한번 더 Refresh 되는 이슈로
			// FX 가 프리로드도 전에 소멸될 수 있으므로, FX 프리로드를 먼저 진행함
			if (null != UILoadingBase.Instance)
			{
				// The preload camera is active while the preload UI is placed at the dummy parent
				// (20 units below the spawn area) and the FX are spawned; after one second it is
				// turned off again.
				CameraController.camera3d.SetPreloadCamera(true);

				_missionClearQuestHud.StartPreloadUi(m_PreloadDummyParent.transform.position, true);

				StartPreloadFX();

				yield return new WaitForSeconds(1f);
			}

			CameraController.camera3d.SetPreloadCamera(false);
		}
		
		// Simulation ends loading through SimulationManager and disables the begin countdown.
		// Otherwise the countdown starts at 0 so OnBeginMission fires two frames after _started.
		if (GameTestProperty.bSimulationMode)
		{
			SimulationManager.instance.LoadingEnd();
			_updateCount = -1;
		}
		else
		{
			_updateCount = 0;
		}
		
		// Set last, so Update's begin countdown and input ticking only start once all setup above
		// is done.
		_started = true;

		if (MissionClearQuestHud.instance != null)
		{
			MissionClearQuestHud.instance.HideMissionWave();
		}
		
		RotationManager rm = RotationManager.Instance;

		if (QuestManager.instance.IsTutorialMode())
		{
			// The tutorial locks rotation and fires its battle-start event; other modes re-apply
			// the current orientation instead.
			rm.SetLockRotation(true, false);
			EventManager.Instance.TriggerCustomEvent("CUSTOMEVENT_START_BATTLE_TUTORIAL");
		}
		else
		{
			RotationManager.Instance.OrientationChanged();
		}

		if (MissionClearQuestHud.instance != null)
		{
			MissionClearQuestHud.instance.SetRotationLockButton();
		}
	}

	//=================

	bool ShouldPreloadFX()
	{
		// 메모리 유형에 따라 프리로드 여부 결정
		if (PlatformManager.Instance.GetTotalMemoryLevel() < 2)
		{
			// Devices with a total memory level below 2 never preload FX.
			return false;
		}

		// 최초 로딩 때만 FX 프리로드
		if (s_DidPreloadFX)
		{
			return false;
		}

		// Reached only with memory level 2 or higher and no earlier preload in this process.
		return true;
	}

	/// <summary>
	/// True for memory level below 2. That choice skips building the monster pool, clears the pools
	/// and caches on each LoadLevel, loads monster bundles one by one in InitLevel, and turns off
	/// resource caching on the first level.
	/// </summary>
	public bool ShouldMakeMoreMemoryOnLevelLoad()
	{
		// 메모리 유형에 따라 몬스터 프리팹 삭제 여부 결정
		if (PlatformManager.Instance.GetTotalMemoryLevel() < 2)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Drops monsterPrefabPath from the tracked list and unloads its bundle only if no other
	/// tracked prefab maps to the same bundle. Example: prefabs A and B share bundle X; unloading A
	/// keeps X, and a later call for B, now the only entry, unloads X.
	/// </summary>
	public void UnloadMonsterAssetBundleIfNotUsing(string monsterPrefabPath)
	{
		if (m_curMonsterPrefabNames == null)
		{
			return;
		}

		if (m_curMonsterPrefabNames.Contains(monsterPrefabPath) == true)
		{
			// 중복되지 않는 몬스터 번들임을 체크
			bool isUniqueMonsterBundle = true;

			string monsterBundleName = ABDownloader.Instance.GetAssetBundleNameOfAsset(monsterPrefabPath);
			for (int i = 0; i < m_curMonsterPrefabNames.Count; i++)
			{
				if (m_curMonsterPrefabNames[i] != monsterPrefabPath)
				{
					string checkBundleName = ABDownloader.Instance.GetAssetBundleNameOfAsset(m_curMonsterPrefabNames[i]);
					if (monsterBundleName == checkBundleName)
					{
						isUniqueMonsterBundle = false;
						break;
					}
				}
			}

			m_curMonsterPrefabNames.Remove(monsterPrefabPath);

			// 모듬번들 적용: 중복되지 않는 몬스터 번들만 삭제처리
			if (isUniqueMonsterBundle == true)
			{
				ABDownloader.Instance.UnloadAssetBundle(monsterBundleName, false);
			}
		}
	}

	//=================

	protected override void Awake()
	{
		// In the tutorial the lua script name and the joystick and evasion touch events are set
		// before base.Awake runs.
		if (GameManager.instance.questManager.IsTutorialMode())
		{
			m_luaScriptName = m_tutorialScriptFileName;

			TouchGameInput.InitJoystickEvent();
			TouchGameInput.InitEvasionEvent();
		}

		base.Awake();

		// Adds a MonsterSpawnManager if the object has none; CreateMonsterPool and
		// ClearMonsterPool go through MonsterSpawnManager.instance.
		if (GetComponent<MonsterSpawnManager>() == null)
		{
			gameObject.AddComponent<MonsterSpawnManager>();
		}
    }
	
	protected override void Update()
	{
		base.Update();

		// A download error seen before the level is ready unlocks touch, deactivates the 3D camera
		// and adds an AudioListener to the camera's parent. It then latches isLoadingError so this
		// runs only once.
		if (isReadyToPlay == false && GameManager.IsUsingBundle() && isLoadingError == false && ABDownloader.Instance.HaveDownloadingError())
		{
			GameUtility.LockTouch(false);
			if (CameraController.camera3d != null)
			{
				CameraController.camera3d.gameObject.SetActive(false);
				CameraController.camera3d.transform.parent.gameObject.AddComponent<AudioListener>();
			}
			isLoadingError = true;
		}
		if (isLoadingError)
		{
			return;
		}

		if (!_started)
		{
			return;
		}

		// Begin countdown; see _updateCount. Any error latched in the meantime skips
		// OnBeginMission but still returns the counter to -1.
		if (_updateCount >= 0)
		{
			_updateCount++;

			if (_updateCount == 2)
			{
				if (!isLoadingError)
				{
					bool isFirstLevel = _currentLoadLevelNum == 0 ? true : false;
					OnBeginMission(isFirstLevel);
				}
				_updateCount = -1;
			}
		}
		_gameInputManager.Update();
		_actionAnalysisManager.UpdateComboTime();


 		// Keeps the environment effect over the camera at a fixed height and pitch. Example: a
 		// camera at (10, 12, -3) with yaw 90 puts the effect at (10, 4.7, -3) with pitch 20, yaw
 		// 90, roll unchanged.
 		if (m_EnvEffectTransform != null && CameraController.camera3d != null)
 		{
 			Vector3 pos = CameraController.camera3d.transform.position;
 			pos.y = 4.7f;
 			m_EnvEffectTransform.position = pos;
 			Quaternion rot = CameraController.camera3d.transform.rotation;
 			Vector3 rotr = rot.eulerAngles;
 			rotr.x = 20.0f;
 			rot.eulerAngles = rotr;
 			m_EnvEffectTransform.rotation = rot;
 		}

		// Polled last each frame; it does nothing unless a zone-move timer is armed.
		CheckZoneMoveTime();
	}

	/// <summary>
	/// Disarms both zone-move timers and their once-per-zone guards; called from Start and
	/// LoadLevel so each zone starts clean.
	/// </summary>
	void InitNestZoneMove()
	{
		_isCheckZoneMoveTime = false;
		_isStartCheckZoneMoveTime = false;
		_isCheckZoneMoveTimeComplateTime = false;
		_checkType = 0;
		_currTime = 0.0f;
	}

	/// <summary>
	/// Runs once per zone. Every client records that it ran, which allows CheckZoneMove later, but
	/// only the host arms a 20-second type 0 deadline.
	/// </summary>
	public void CheckZoneMoveTimeComplete()
	{
		if (_isCheckZoneMoveTimeComplateTime)
			return;
		_isCheckZoneMoveTimeComplateTime = true;

		if (!SimulationManager.instance.bHost)
			return;

		_checkType = 0;
		_checkTime = TimerManager.instance.GetServerTime().AddSeconds(20);
		_isCheckZoneMoveTime = true;
	}

	/// <summary>
	/// Only after CheckZoneMoveTimeComplete and only once per zone. It arms a 15-second type 1
	/// deadline on every client, host or not, so all clients show the countdown.
	/// </summary>
	public void CheckZoneMove()
	{
		if(!_isCheckZoneMoveTimeComplateTime)
			return;
		if (_isStartCheckZoneMoveTime)
			return;
		_isStartCheckZoneMoveTime = true;

		_checkType = 1;
		_checkTime = TimerManager.instance.GetServerTime().AddSeconds(15);
		_isCheckZoneMoveTime = true;
	}

	/// <summary>
	/// Checks the armed deadline every 0.5 seconds. Type 0 has the host send a zone-move-complete
	/// message on expiry. Type 1 shows the remaining seconds until expiry, then has the host force
	/// a zone move. Non-hosts only stop the timer.
	/// </summary>
	void CheckZoneMoveTime()
	{
		if(!_isCheckZoneMoveTime)
			return;

		_currTime += Time.deltaTime;
		if (_currTime < 0.5f)
			return;
		_currTime = 0.0f;


		// Negative once server time has passed the deadline.
		System.TimeSpan ts = _checkTime - TimerManager.instance.GetServerTime();

		switch(_checkType)
		{
		case 0:
			if (ts.TotalSeconds < 0)
			{
				_isCheckZoneMoveTime = false;
				if (!SimulationManager.instance.bHost)
					return;
				SimulationManager.instance.SendZoneMoveTimeComplete();
			}
			break;
		case 1:
			if (ts.TotalSeconds < 0)
			{
				_isCheckZoneMoveTime = false;
				if (!SimulationManager.instance.bHost)
					return;

				if(QuestManager.instance != null && QuestManager.instance.processMissionInfo != null && QuestManager.instance.currentZoneData != null)
				{
					// The index is the current zone's position in the mission's zone list plus
					// one; for example, a current zone at list index 2 sends 3.
					int zoneIndex = QuestManager.instance.processMissionInfo.zoneDataList.IndexOf(QuestManager.instance.currentZoneData) + 1;
					SimulationManager.instance.SendZoneMoveForce(zoneIndex);
				}

			}
			else
			{
				// ToString("N0") rounds to a whole number, so 7.6 seconds left shows as 8.
				_missionClearQuestHud.ShowMissionTypeMsg("GameUI_Common_NextZoneMsg", false, 
					new object[]{ts.TotalSeconds.ToString("N0")} );
			}
			break;
		}
	}

	/// <summary>
	/// Skipped completely while the game is shutting down. Otherwise it removes actors, input, the
	/// HUD and the orientation handler, restores the tutorial swap, re-enables jRes caching and
	/// resets the test flags to their non-training values.
	/// </summary>
	protected override void OnDestroy()
	{
		if (GameManager.isShuttingDown)
		{
			return;
		}

		base.OnDestroy();

		_teamManager.RemoveAllActorObjects();

		_gameInputManager.Clear();

		if (MissionClearQuestHud.instance != null)
		{
			Destroy(MissionClearQuestHud.instance.gameObject);
		}

		RotationManager.Instance.OnOrientationChanged -= OnOrientationChanged;
		RotationManager.Instance.RestoreLockRotationByPref();

		ResetBattleTutorial();
		// OnBeginMission may have disabled caching for low memory; it is turned back on for
		// whatever runs next.
		jRes.allowCaching = true;

		SimulationManager.instance.ClearHeartBeat();

		GameTestProperty.bStaminaSpend	= true;
		GameTestProperty.bSPRegen		= false;
		GameTestProperty.bSkillTest		= true;
	}

	//=================

	public void ResetBattleTutorial()
	{
		// Restore PlayerData

		if (m_realPlayerData != null)
		{
			// Runs only while a tutorial swap is outstanding. Clearing m_realPlayerData at the end
			// makes later calls no-ops, so both OnDestroy and OnFirstTutorialCompelte can call it.
			m_tutorialScriptFileName = string.Empty;

			// The saved data goes back only if GameManager still holds this controller's tutorial
			// data and the saved data is not itself tutorial data.
			if (_playerData == GameManager.instance.playerData && !m_realPlayerData.IsTutorial())
			{
				GameManager.instance.SetPlayerData(m_realPlayerData);
			}

			m_realPlayerData = null;

			GLog.Debug.LogError("#### restored playerData!");
		}
	}
	//=================
	
	public override void OnBackButton()
	{
		// User PVP refuses to leave until StartBattle_UserPVP has run; after that it falls through
		// to the same checks as quest modes.
		if (_questManager.GetMissionMode() == QuestManager.EMissionMode.UserPVP)
		{
			if (m_PVPStart == false)
			{
				return; // 결과 도출 전에는 나가기 불가능 함
			}
		}
		else if (_questManager.GetMissionMode() == QuestManager.EMissionMode.Training)
		{
			// Training routes back to its own screen unless WindowTraining is open, and never
			// reaches the restart UI.
			if (MissionClearQuestHud.instance != null && WindowManager.instance.IsActiveWindow<WindowTraining>() == false)
			{
				MissionClearQuestHud.instance.screenTraining.OnClickBack();
			}

			return;
		}
		if (_isDead )
		{
			return;
		}
		// No restart UI during the boss appearance or while a fatal intro component exists.
		if (_isPlayingBossAppearDirecting || null != _fatalIntroDirecting)
		{
			return;
		}

		if (MissionClearQuestHud.instance != null)
		{
			MissionClearQuestHud.instance.ToggleRestartUI();
		}
	}

	//=================

	void InitInput()
	{
		// Rebuilds all bindings from scratch. The ally under PLAYER control gets the activated
		// input (touch on iOS or Android, keyboard elsewhere), and COMRADE allies get inputs
		// without that flag.
		gameInputManager.Clear();
				
		List<Actor> actorList = teamManager.GetTeamActorList((int)TeamID.ALLY);
		if (actorList != null)
		{
			for(int i=0; i<actorList.Count; i++){
				Actor actor = actorList[i];
				
				if (actor.actorType == ActorType.PLAYER)
				{
					if (actor.controllerType == CharacterControllerType.PLAYER)
					{
						if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
						{
							gameInputManager.AddInput<TouchGameInput>(actor, true);
						}
						else
						{
							gameInputManager.AddInput<KeyboardGameInput>(actor, true);
						}

						// A dead controlled character hands control to its ghost, if one exists:
						// the ghost also receives active input and becomes the team's player
						// controller actor.
						if (actor.dead)
						{
							PlayerActor ghostActor = GameManager.instance.currentGameModeController.teamManager.GetGhostActor(actor.GetGUID());
							if (ghostActor != null)
							{
								actor = ghostActor;
								
								if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
								{
									gameInputManager.AddInput<TouchGameInput>(actor, true);
								}
								else
								{
									gameInputManager.AddInput<KeyboardGameInput>(actor, true);
								}
							}
						}

						PlayerActor playerActor = actor as PlayerActor;
						if (playerActor != null)
						{
							teamManager.SetPlayerControllerActor(playerActor);
						}
					}
					else if (actor.controllerType == CharacterControllerType.COMRADE)
					{
						if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
						{
							gameInputManager.AddInput<TouchGameInput>(actor);
						}
						else
						{
							gameInputManager.AddInput<KeyboardGameInput>(actor);
						}
					}
				}
			}
		}
	}

	//=================

	public void InitKeyInput()
	{
		// Clears pending key input on every player actor and releases all inputs; InitLevel(false)
		// calls it right after InitInput.
		List<Actor> actorList = teamManager.allActorList;
		if (actorList != null)
		{
			for (int i = 0; i < actorList.Count; i++)
			{
				Actor actor = actorList[i];
				if (actor.actorType == ActorType.PLAYER)
				{
					actor.actorController.ClearKeyInput();
				}
			}
		}
		
		_gameInputManager.ReleaseAll();
	}

	//=================

	GameObject CreateEmptyGameObject(string strName, Transform tfParent = null)
	{
		// A null parent leaves the object at the scene root; the position is zeroed and the scale
		// reset to one in local space.
		GameObject go = new GameObject(strName);

		go.transform.parent = tfParent;
		go.transform.localPosition = Vector3.zero;
		go.transform.localScale = Vector3.one;

		return go;
	}
	//=================

	void CreatePreloadDummyParent()
	{
		// Picks the spawn area by mode: ID 1000001 (the first ally slot used by
		// SpawnPlayers_UserPVP) for PVP, 0 for training, otherwise the quest gate. The area must
		// already be in _gameAreaList.
		GameArea ga = null;
		switch (QuestManager.instance.GetMissionMode())
		{
			case QuestManager.EMissionMode.UserPVP:
				ga = GetGameArea(1000001);
				break;
			
			case QuestManager.EMissionMode.Training:
				ga = GetGameArea(0);
				break;

			default:
				ga = GetGameArea(GameManager.instance.questManager.gateId);
				break;
		}

		m_PreloadDummyParent = new GameObject("PreloadDummyParent");
		
		Vector3 spawnPos = ga.transform.position;
		// The preload parent sits 20 units below that area; an area at (5, 0, 8) gives (5, -20,
		// 8).
		spawnPos.y -= 20f;
		m_PreloadDummyParent.transform.position = spawnPos;
	}

	//=================
	IEnumerator SendFellowUpdate(string friendCode)
	{
		// Sends the update with OnSendFellowUpdate as the callback, waits each frame for it, then
		// yields one extra frame.
		FriendManager.instance.SendFellowUpdate(friendCode, OnSendFellowUpdate);
		while (!isFellowUpdated)
		{
			yield return null;
		}
		yield return null;
	}

	void OnSendFellowUpdate()
	{
		isFellowUpdated = true;
	}

	//=================
	
	IEnumerator InitLevel(bool createPlayer)
	{
		// Honours ignoreInitLevel once and clears it.
		if (ignoreInitLevel)
		{
			ignoreInitLevel = false;
			yield break;
		}

		LetterBox.instance.Refresh();

		// _questManager.currentZoneData might NULL, if use training mode
		LoadZoneInfo(); // must place this function top of the other functions.

		// Needs the areas LoadZoneInfo just collected, since it resolves the spawn area by ID.
		CreatePreloadDummyParent();

		jActorStat.InitActorMaxStat();
		
		Ai.AICommandVariable.ResetZoneStoredData();
		
		// A download error ends level setup here, before anything is spawned.
		if (GameManager.IsUsingBundle() && ABDownloader.Instance.HaveDownloadingError())
		{
			yield break;
		}
		
		// The monster pool is built only on the first load and only when memory allows.
		if (createPlayer && ShouldMakeMoreMemoryOnLevelLoad() == false)
		{
			CreateMonsterPool();
		}
		
		if (createPlayer)
		{
			switch(_questManager.GetMissionMode())
			{
			case QuestManager.EMissionMode.UserPVP:
				{
					// PVP spawns both teams from m_PVPInfo built in Start.
					SpawnPlayers_UserPVP();
				}
				break;

			case QuestManager.EMissionMode.Training:
				{
					TrainingZoneSettingData tzsd = GetTrainingZoneSettingData();
					// Training spawns the party at area 0 and one monster (team 2) at the first
					// area whose trigger type matches the training settings; with no such area, no
					// monster is created.
					PlayerActor actor = _playerData.CreateCharacters(1, GetGameArea(0).transform);
					
					List<GameArea> areaList = GetGameAreaByType(tzsd.m_MonsterTrigger);
					if (0 < areaList.Count)
					{
						MonsterActor monsterActor = MonsterActor.Create(2, tzsd.m_MonsterId, tzsd.m_MonsterLevel, true, tzsd.m_MonsterAI_Normal, string.Empty, areaList[0].TriggerType);
						Debug.Log ("===="+(null==monsterActor));
						if (monsterActor != null && monsterActor.actorController != null)
						{				
							monsterActor.transform.position			= areaList[0].transform.position;
							monsterActor.transform.rotation			= areaList[0].transform.rotation;
							monsterActor.spawnedTrigger				= areaList[0].transform;
						
							_missionClearQuestHud.screenTraining.SetMonsterActor(monsterActor);
						}
					}
				}
				break;

			default:
				{
					GameArea ignoreCameraArea = GetGameArea(GameManager.instance.questManager.gateId);
					if (ignoreCameraArea != null)
					{
						// A cut-scene mission resets party positions and forces the main character
						// into position 0 before spawning.
						if (_questManager.GetMissionMode() == QuestManager.EMissionMode.CutScene)
						{
							GameManager.instance.playerData.ResetPartyPosition();
							GameManager.instance.playerData.GetMainCharacterData().partyPosition = 0;
						}
						_playerData.CreateCharacters(1, ignoreCameraArea.transform);
						if (QuestManager.instance.processQuestInfo != null)
						{
							QuestType questType = QuestManager.instance.processQuestInfo.questType;
							if (questType == QuestType.CHAPTERNEST)
							{
								// In a CHAPTERNEST quest outside simulation, a friend created by
								// FriendManager is spawned at the gate, and loading waits until
								// the fellow update callback arrives.
								if (GameTestProperty.bSimulationMode==false && FriendManager.instance.CreateAccompanyFriend())
								{
									_playerData.CreateFriend(1, ignoreCameraArea.transform);
									yield return StartCoroutine(SendFellowUpdate(FriendManager.instance.accompanyFriendID));
								}
								else
								{
									FriendManager.instance.InitAccompanyFriend();
								}
							}
						}
					}
					else
					{
						GLog.Debug.LogError("Player Spawn Area is null [0]");
					}
				}
				break;
			}
			
			
			// The leader buff, permanent effects and hard-mode effects are applied only after the
			// first spawn.
			InitLeaderBuff();
			InitPermanenStatusEffect();
			QuestManager.instance.ApplyHardModeEffect();
		}
		else
		{
			// Later zones keep the existing actors. Reserved party members are spawned, the HUD is
			// refreshed, all player actors move to the gate, and input and status effects are
			// reset for the new zone.
			if( m_reservedPartySpawnGuidList.Count > 0 )
			{
				var enumerator = m_reservedPartySpawnGuidList.GetEnumerator();
				while( enumerator.MoveNext() )
				{
					CharacterKeyType guid = enumerator.Current;
					SpawnPartyCharacter( guid );
				}

				m_reservedPartySpawnGuidList.Clear();
			}
			
			MissionClearQuestHud.instance.SetArmyInfo();
			MissionClearQuestHud.instance.InitZoneInfo();
			
			SetGatePosition();
			InitInput();
			InitKeyInput();
			InitStatusEffectOnNextZone();
		}

		PlayerActor player = GameManager.instance.currentGameModeController.teamManager.GetPlayerControllerActor();
		
		player.actorAi.DeactiveAI();	// AI 를 바로 켜면 카메라의 위치를 못 잡는 문제가 생김. 따라서 꺼놓은 채로 업데이트. 
		player.actorAi.RemovePause();
		CameraController.camera3d.SetLockOff();
		// All AI stays stopped here; OnBeginMission or OnEndBossAppearDirecting restart it later.
		_teamManager.StopAllAi();
		
		if (_questManager.currentZoneData != null)
		{
			_questManager.currentZoneData.RecountSpawnData();
		}
		
		if (CameraController.camera3d != null)
		{
			CameraController.camera3d.InitCamera(CameraPropertyManager.CameraType.ARMY_FOCUS);
		}
		
		if (GameManager.instance.questManager.currentZoneData != null)
		{
			// The camera environment effect needs graphics above NORMAL and a non-China publish.
			// The Scene_Setting/Scene_Effect parents are created if the scene lacks them, and the
			// instance is kept for Update to follow the camera.
			if (!GameManager.instance.questManager.currentZoneData.envEffect.IsNoneOrEmpty())
			{
				// 일부 맵의 우박으로 인해 퍼포먼스가 저하되는 원인으로, 우박 사용 옵션을 표준으로 할 때만 사용
				if (OptionManager.instance.optionGraphics != OptionManager.GraphicsOption.LOW
					&& OptionManager.instance.optionGraphics != OptionManager.GraphicsOption.NORMAL)
				{
					if (CheckUtil.IsChinaPublish() == false)
					{
						GameObject sceneSetting = GameObject.Find("Scene_Setting");
						if (sceneSetting == null)
						{
							sceneSetting = CreateEmptyGameObject("Scene_Setting");
						}
						
						GameObject sceneEffect = GameObject.Find("Scene_Setting/Scene_Effect");
						if (sceneEffect == null)
						{
							sceneEffect = CreateEmptyGameObject("Scene_Effect", sceneSetting.transform);
						}
						
						GameObject effectPrefab = jRes.LoadData_FX<GameObject>("FX/FX_Prefab/Environment/Env_Cam_Effect/" + GameManager.instance.questManager.currentZoneData.envEffect);
						if (effectPrefab != null)
						{
							GameObject effect = NGUITools.AddChild(sceneEffect, effectPrefab);
							if (effect != null)
							{
								m_EnvEffectTransform = effect.transform;
							}
						}
					}
				}
			}
			
			// The zone-wide environment effect uses the same graphics gate but is not tracked
			// after creation.
			if (!GameManager.instance.questManager.currentZoneData.envEffectZone.IsNoneOrEmpty())
			{
				if (OptionManager.instance.optionGraphics != OptionManager.GraphicsOption.LOW
					&& OptionManager.instance.optionGraphics != OptionManager.GraphicsOption.NORMAL)
				{
					GameObject sceneSetting = GameObject.Find("Scene_Setting");
					if (sceneSetting == null)
					{
						sceneSetting = CreateEmptyGameObject("Scene_Setting");
					}
					
					GameObject sceneEffect = GameObject.Find("Scene_Setting/Scene_Effect");
					if (sceneEffect == null)
					{
						sceneEffect = CreateEmptyGameObject("Scene_Effect", sceneSetting.transform);
					}
					
					GameObject effectPrefab = jRes.LoadData_FX<GameObject>("FX/FX_Prefeb/Environment/Env_Effect/" + GameManager.instance.questManager.currentZoneData.envEffectZone);
					if (effectPrefab != null)
					{
						NGUITools.AddChild(sceneEffect, effectPrefab);
					}
				}
			}
			
			// Replaces the scene skybox with the zone's one. The first descendant of Sky whose
			// lowercase name contains "sky" but is not exactly "sky" is the old box; Sky itself is
			// skipped because GetComponentsInChildren includes the root.
			if (!GameManager.instance.questManager.currentZoneData.skyBoxName.IsNoneOrEmpty())
			{
				GameObject sceneAsset = GameObject.Find("Scene_Asset");
				if (sceneAsset == null)
				{
					sceneAsset = CreateEmptyGameObject("Scene_Asset");
				}
				
				GameObject sceneSky = GameObject.Find("Scene_Asset/Sky");
				if (sceneSky == null)
				{
					sceneSky = CreateEmptyGameObject("Sky", sceneAsset.transform.parent);
				}
				
				Transform existSkyBox = null;
				Transform[] transformList = sceneSky.transform.GetComponentsInChildren<Transform>();
				for (int i=0; i< transformList.Length; ++i)
				{
					if (transformList[i].name.ToLower().Equals("sky")){
						continue;
					}
					if (transformList[i].name.ToLower().Contains("sky")){
						existSkyBox = transformList[i];
						break;
					}
				}
				
				string skyBoxPath = "Sky_Prefeb/" + GameManager.instance.questManager.currentZoneData.skyBoxName;
				GameObject skyBoxPrefab = jRes.LoadData_Default<GameObject>(skyBoxPath);
				jRes.FreeData(skyBoxPath, "None");
				
				if(null != skyBoxPrefab)
				{
					GameObject newSkyBox = NGUITools.AddChild(sceneSky, skyBoxPrefab);
					
					// The new skybox takes the old one's local position, rotation and scale before
					// the old one is destroyed; with no old one, it keeps AddChild's placement.
					if (existSkyBox != null){
						newSkyBox.transform.localPosition		= existSkyBox.localPosition;
						newSkyBox.transform.localRotation		= existSkyBox.localRotation;
						newSkyBox.transform.localScale			= existSkyBox.localScale;
						
						Destroy(existSkyBox.gameObject);
					}
				}
			}
			
			if (!GameManager.instance.questManager.currentZoneData.fogColor.IsNoneOrEmpty())
			{
				// TryParseHtmlString accepts forms such as "#808080" or a colour name; on a parse
				// failure the fog colour is left unchanged.
				Color fogColor = Color.gray;
				if (ColorUtility.TryParseHtmlString(GameManager.instance.questManager.currentZoneData.fogColor, out fogColor))
				{
					RenderSettings.fogColor = fogColor;
				}
			}
			
			if (!GameManager.instance.questManager.currentZoneData.objectColor.IsNoneOrEmpty())
			{
				Color objectColor = Color.gray;
				if (ColorUtility.TryParseHtmlString(GameManager.instance.questManager.currentZoneData.objectColor, out objectColor))
				{
					EnvironmentScript.Instance.EnvironmentToColor(objectColor);
				}
			}
		}

		yield return new WaitForSeconds(0.5f);
				
		if (MissionClearQuestHud.instance != null)
		{
			MissionClearQuestHud.instance.ClearWaveProgressBar();
		}

		if (_missionClearQuestHud != null)
		{
			_missionClearQuestHud.HideMissionWave();
		}

		if (QuestManager.instance.GetMissionMode() != QuestManager.EMissionMode.CutScene)
		{
			// On low memory every bundle is unloaded and only the current zone's monster bundles
			// are reloaded. Names that are empty, already loaded or already listed are skipped, so
			// each bundle is requested once.
			if (GameManager.instance.useBundleMonster && ShouldMakeMoreMemoryOnLevelLoad() == true)
			{
				ABDownloader.Instance.UnloadAllAssetBundle(false);

				m_curMonsterPrefabNames = null;

				m_curMonsterPrefabNames = UILoadingBase.Instance.GetZoneMonserPrefabNames();
				if (m_curMonsterPrefabNames.Count > 0)
				{
					List<string> listMonsterBundleName = new List<string>();
					for (int i = 0; i < m_curMonsterPrefabNames.Count; i++)
					{
						string monsterbundleName = ABDownloader.Instance.GetAssetBundleNameOfAsset(m_curMonsterPrefabNames[i]);

						// monsterbundleName 가 empty 인 경우는 Monster_Empty_Spawn 와 같은 경우를 의미함
						// 이미 로드된 번들은 non-blocking 로드를 백그라운드에서 호출하지 않으며
						// "각자 다른 이름으로 로드" 하는 버그때문에 한 번에 로드하지 않고 모음으로써 방어함
						if (string.IsNullOrEmpty(monsterbundleName) == false &&
							ABDownloader.Instance.IsBundleLoaded(monsterbundleName) == false &&
							listMonsterBundleName.Contains(monsterbundleName) == false)
						{
							listMonsterBundleName.Add(monsterbundleName);
						}
					}

					UILoadingBase.ParamLoadCount countWrapper = new UILoadingBase.ParamLoadCount();

					for (int i = 0; i < listMonsterBundleName.Count; i++)
					{
						StartCoroutine(CallLoadMonsterAssetBundle(listMonsterBundleName[i], countWrapper));
					}

					// Each CallLoadMonsterAssetBundle increments the shared counter before its
					// first yield, because StartCoroutine runs a coroutine until then; with three
					// bundles the counter is already 3 here, and the wait ends when all have
					// finished.
					while (countWrapper.count > 0)
					{
						yield return new WaitWhile(() => countWrapper.count > 0);
					}
				}
			}

			TimerManager.instance.timeScale = 1.0f;
			
			GameTestProperty.bProtoCamera = true;

			// 보스 연출이 있는 경우, 몬스터 생성, 초기화 코드 순서 변경
			// (보스 연출 중 돌발행동의 연출 가능성에 대한 테스트 진행을 위함)
			if (ShouldPlayMonsterAppearDirecting())
			{
				if (!GameTestProperty.bSimulationMode)
				{
					MonsterActor appearMonster = GetMonsterAppearDirectingTarget();
					if (appearMonster != null)
					{
						PlayMonsterAppearDirecting(appearMonster);
					}
				}
			}
			else
			{
				GameUtility.LockTouch(false);
			}
		}

		_questManager.ZoneMoveCompleted();
		_actionAnalysisManager.ZoneMoveCompleted();
		
		bool playingBGM = false;
		string bgmName = string.Empty;
		string ambName = string.Empty;

		// Zone data supplies the music unless the boss appearance is playing, in which case BGM
		// stops and OnEndBossAppearDirecting starts it. PVP and training then override with their
		// setting strings.
		if (_questManager.currentZoneData != null)
		{
			SoundManager.instance.ApplyReverbZone(_questManager.currentZoneData.sceneName);
			
			if (_isPlayingBossAppearDirecting)
			{
				SoundManager.instance.StopBgm(true);
			}
			else
			{
				playingBGM = true;
				bgmName = _questManager.currentZoneData.bgm;
				ambName = _questManager.currentZoneData.amb;
			}
		}

		switch (_questManager.GetMissionMode())
		{
		case QuestManager.EMissionMode.UserPVP:
			{
				PvpZoneSettingData pzsd = GetPvpZoneSettingData();
				playingBGM = true;
				bgmName = pzsd.m_BGMName;
				ambName = pzsd.m_AMBName;
			}
			break;

		case QuestManager.EMissionMode.Training:
			{
				TrainingZoneSettingData tzsd = GetTrainingZoneSettingData();
				playingBGM = true;
				bgmName = tzsd.m_BGMName;
				ambName = tzsd.m_AMBName;
			}
			break;
		}

		if (playingBGM == true)
		{
			// Play 할 예정인 BGM 을 캐싱할 수 있도록 Casting Sound 호출
			string castedBgmName = SoundManager.instance.GetBgmPath(bgmName);
			string castedAmbName = SoundManager.instance.GetAmbPath(ambName);

			jRes.LoadData<AudioClip>(castedBgmName);
			jRes.LoadData<AudioClip>(castedAmbName);

			SoundManager.instance.PlayDefinedBgm(bgmName, ambName, true);
		}
	}

	/// <summary>
	/// Increments before its first yield and decrements after the bundle load, so the counter
	/// equals the number of loads in flight.
	/// </summary>
	private IEnumerator CallLoadMonsterAssetBundle(string assetBundleName, UILoadingBase.ParamLoadCount loadCount)
	{
		loadCount.count++;
		yield return ABDownloader.Instance.LoadBundleAsync(assetBundleName, false);
		loadCount.count--;
	}
	
	/// <summary>
	/// Never in cut-scene missions. An entry in the mission appear table is enough; otherwise the
	/// zone needs a boss monster id. In simulation that boss also needs a camera name in
	/// MonsterAppearTable.
	/// </summary>
	public bool ShouldPlayMonsterAppearDirecting()
	{
		if (_questManager.GetMissionMode() == QuestManager.EMissionMode.CutScene)
		{
			return false;
		}

		if (IsExistMissionMonsterAppearInfo())
		{
			return true;
		}

		if (_questManager.currentZoneData != null && !string.IsNullOrEmpty(_questManager.currentZoneData.bossMonsterId))
		{
			if (GameTestProperty.bSimulationMode)
			{
				// 보스연출이 없는 경우의 스테이지 진행 시, 데드락 방지
				string cameraName = TableManager.instance.GetTable<MonsterAppearTable>().GetCameraName(_questManager.currentZoneData.bossMonsterId);
				if (string.IsNullOrEmpty(cameraName))
				{
					return false;
				}
			}
			return true;
		}

		return false;
	}

	/// <summary>
	/// Removes the current leader actor, then makes guid the only party member in position and the
	/// leader. With isPlay it spawns a playable character with active input and training HUD
	/// updates; otherwise it spawns the training version without input. Input ends locked either
	/// way.
	/// </summary>
	public void CreateTrainingCharacter(CharacterKeyType guid, bool isPlay)
	{
		gameInputManager.Clear();

		PlayerActor currPlayerActor = GameManager.instance.currentGameModeController.teamManager.GetPlayerActor((int)TeamID.ALLY, GameManager.instance.playerData.leaderCharacterGuid);
		if (currPlayerActor != null && currPlayerActor.actorController != null)
		{
			GameManager.instance.currentGameModeController.teamManager.RemoveActor(currPlayerActor);
		}

		GameManager.instance.playerData.ResetPartyPosition();
		GameManager.instance.playerData.SetPartyPosition(guid, true);
		GameManager.instance.playerData.leaderCharacterGuid = guid;

		PlayerActor actor = null;
		if (isPlay)
		{
			actor = _playerData.CreateCharacters((int)TeamID.ALLY, GetGameArea(0).transform);
		}
		else
		{
			actor = _playerData.CreateTrainingCharacter((int)TeamID.ALLY, GetGameArea(0).transform);
		}

		if (isPlay)
		{
			if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
			{
				gameInputManager.AddInput<TouchGameInput>(actor, true);
			}
			else
			{
				gameInputManager.AddInput<KeyboardGameInput>(actor, true);
			}
			teamManager.SetPlayerControllerActor(actor);
			MissionClearQuestHud.instance.screenTraining.SetMonsterActive(true);
			MissionClearQuestHud.instance.SetArmyInfo();
		}

		SetLockInput(true);
	}
	
	/// <summary>
	/// Always false in simulation. Missing mission or zone data falls back to mission id 0 and an
	/// empty zone name in the table lookup.
	/// </summary>
	private bool IsExistMissionMonsterAppearInfo()
	{
		if (GameTestProperty.bSimulationMode)
		{
			return false;
		}

		int missionId = 0;
		if (_questManager.processMissionInfo != null)
		{
			missionId = _questManager.processMissionInfo.missionId;
		}

		string zoneInfoName = string.Empty;
		if (_questManager.currentZoneData != null)
		{
			zoneInfoName = _questManager.currentZoneData.zoneInfoName;
		}

		MonsterAppearTable.MonsterAppearInfo appearInfo = TableManager.instance.GetTable<MonsterAppearTable>().GetMissionMonsterAppearInfo(missionId, zoneInfoName);
		if (appearInfo != null)
		{
			return true;
		}

		return false;
	}
	
	/// <summary>
	/// Prefers the first mission-objective monster present in the team; otherwise the zone boss by
	/// id. Returns null when neither is spawned.
	/// </summary>
	public MonsterActor GetMonsterAppearDirectingTarget()
	{
		MonsterActor targetMonster = null;
		
		if (IsExistMissionMonsterAppearInfo()) // MonsterAppearTable.xml
		{
			List<string> missionMonsterIds = QuestManager.instance.GetProcessMissionObjectiveTargetMonsterIDs();
			for (int i = 0; i < missionMonsterIds.Count; i++)
			{
				string missionMonsterId = missionMonsterIds[i];
				targetMonster = GameManager.instance.currentGameModeController.teamManager.GetMonsterActor(missionMonsterId);
				if (targetMonster != null)
				{
					break;
				}
			}
		}
		
		if (targetMonster == null && _questManager.currentZoneData != null && !string.IsNullOrEmpty(_questManager.currentZoneData.bossMonsterId))
		{
			targetMonster = GameManager.instance.currentGameModeController.teamManager.GetMonsterActor(_questManager.currentZoneData.bossMonsterId);
		}

		return targetMonster;
	}
	
	public void PlayMonsterAppearDirecting(MonsterActor monsterActor)
	{
		if (monsterActor != null)
		{
			int missionId = 0;
			string zoneInfoName = string.Empty;

			// In simulation the directing is initialised with mission id 0 and an empty zone name.
			if (!GameTestProperty.bSimulationMode)
			{
				if (_questManager.processMissionInfo != null)
				{
					missionId = _questManager.processMissionInfo.missionId;
				}

				if (_questManager.currentZoneData != null)
				{
					zoneInfoName = _questManager.currentZoneData.zoneInfoName;
				}
			}
			
			_monsterAppearDirecting.Init(missionId, zoneInfoName, monsterActor);
			OnBeginBossAppearDirecting();
		}
	}
	
	/// <summary>
	/// Sets the boss flag before hiding the mission labels, and applies the current orientation to
	/// the directing right away.
	/// </summary>
	public void OnBeginBossAppearDirecting()
	{
		_isPlayingBossAppearDirecting = true;
		MissionClearQuestHud.instance.ShowMissionLabelGroup(false);

		_monsterAppearDirecting.OnOrientationChanged();
	}
	
	/// <summary>
	/// Clears the flag, restores the labels and plays the zone BGM (InitLevel stopped it while the
	/// appearance ran), then starts AI after the usual delay.
	/// </summary>
	public void OnEndBossAppearDirecting()
	{
		_isPlayingBossAppearDirecting = false;
		
		MissionClearQuestHud.instance.ShowMissionLabelGroup(true);
		MissionClearQuestHud.instance.OnOrientationChanged();
		
		// 몬스터가 출현하고, 배경에 대한 BGM 을 깔기 때문에, BGM 이 플레이되지 않은 것에 대한 보험 코드
		if (_questManager.currentZoneData != null)
		{
			SoundManager.instance.PlayDefinedBgm(_questManager.currentZoneData.bgm, _questManager.currentZoneData.amb, true);
		}

		StartDelayActiveAI();
	}
	
	/// <summary>
	/// Component added by PlayFatalIntroDirecting; while it is non-null, OnBackButton is ignored
	/// and orientation changes are forwarded to it.
	/// </summary>
	FatalIntroDirecting _fatalIntroDirecting = null;
	public FatalIntroDirecting FatalIntroDirecting
	{
		get { return _fatalIntroDirecting; }
	}
	
	/// <summary>
	/// Simulation skips the intro and fires the fatal skill at once. Otherwise a
	/// FatalIntroDirecting component is added and OnEndFatalIntroDirecting fires the skill later.
	/// </summary>
	public void PlayFatalIntroDirecting(PlayerActor playerActor)
	{
		if (GameTestProperty.bSimulationMode)
		{
			playerActor.ExecuteFatalSkill();
			return;
		}
		
		if (playerActor != null)
		{
			_fatalIntroDirecting = gameObject.AddComponent<FatalIntroDirecting>();
			_fatalIntroDirecting.Init(playerActor);
			
			MissionClearQuestHud.instance.ShowMissionLabelGroup(false);
		}
	}

	/// <summary>
	/// When the mission is already cleared, the skill is not executed and the mission labels stay
	/// hidden.
	/// </summary>
	public void OnEndFatalIntroDirecting(PlayerActor playerActor)
	{
		MissionClearQuestHud.instance.OnOrientationChanged();

		if (QuestManager.instance.IsClearMission() == true)
		{
			return;
		}

		MissionClearQuestHud.instance.ShowMissionLabelGroup(true);
		playerActor.ExecuteFatalSkill();
	}

	public void SpawnPartyCharacter(CharacterKeyType guid)
	{
		// Spawns at the quest gate; with no gate area nothing is spawned.
		GameArea ignoreCameraArea = GetGameArea(GameManager.instance.questManager.gateId);
		if (ignoreCameraArea != null)
		{
			_playerData.SpawnPartyCharacter((int)TeamID.ALLY, guid, ignoreCameraArea.transform);
		}
	}

	void SaveLevelAssetBundleName(string levelName)
	{
		// Records a bundle name only for bundle-hosted scenes; otherwise the field keeps its
		// previous value.
		if (GameManager.instance.useBundleMap && ABDownloader.Instance.IsLevelExistInAssetBundle(levelName))
		{
			_levelAssetBundleName = ABDownloader.Instance.GetAssetBundleNameOfAsset(levelName);
		}
	}

	//=================
    public void ClearMonsterMemoryPool()
	{
		// Empties the monster pool and the "Monster" tagged cache. When the low memory level is
		// above 0, the whole jRes cache is cleared too.
		ClearMonsterPool();

		jRes.ClearDataOfTag("Monster");

		// 설정 낮음 일 때, jResource 캐시 모두 삭제함
		if (PlatformManager.Instance.GetLowMemoryLevel() > 0)
		{
			jRes.ClearData();
		}
    }
	//=================
	
	public IEnumerator LoadLevel(string levelName)
	{
		// Loads the next zone scene and repeats the begin cycle. The restart UI is hidden and
		// ignored until OnBeginMission runs for this non-first level.
		InitNestZoneMove();
		
		if (MissionClearQuestHud.instance != null)
		{
			if (MissionClearQuestHud.instance.screenRestartUi.gameObject.activeSelf)
			{
				MissionClearQuestHud.instance.ShowRestartUI (false);
			}
			MissionClearQuestHud.instance.SetIgnoreRestartUI(true);
		}

		isReadyToPlay = false;
		isLoadingError = false;
		
		// This makes every later OnBeginMission see isFirstLevel = false.
		_currentLoadLevelNum++;

		ActorController controller = GameManager.instance.currentGameModeController.teamManager.GetPlayerControllerActor().actorController;
		if (controller != null)
		{
			controller.RunEnd();
		}
		
		_gameInputManager.StopControl();

		// Zone areas and HUD hit-point bars from the old scene are dropped before it unloads.
		ClearDataByLoadLevel();
		
		// Destroyable 객체 모두 삭제함
		_teamManager.RemoveAllDestroyableObjects();
		
		// 메모리 유형에 따라 몬스터 및 캐시된 데이터 삭제 여부 결정
		if (ShouldMakeMoreMemoryOnLevelLoad())
		{
			ClearMonsterMemoryPool();
		}

		yield return GameUtility.PrepareLoadingScene(false);

		if (GameManager.instance.useBundleMap && !string.IsNullOrEmpty(_levelAssetBundleName))
		{
			// Unloads the previous scene's bundle before the next one is requested.
			ABDownloader.Instance.UnloadAssetBundle(_levelAssetBundleName, true);
			_levelAssetBundleName = string.Empty;
		}
		
		if (GameManager.instance.useBundleMap && ABDownloader.Instance.IsLevelExistInAssetBundle(levelName))
		{
            UILoadingBase.Instance.AddAssetNameToLoad(levelName);
		}
		
		bool newPartyJoined = false;

		if (GameManager.IsUsingBundle())
		{
            UILoadingBase.Instance.AddBundleNameToLoad("sky_box.unity3d");

			// Reserved party members need their character bundles downloaded before InitLevel
			// spawns them; newPartyJoined is only set on this bundle path.
			if( m_reservedPartySpawnGuidList.Count > 0 )
			{
				var enumerator = m_reservedPartySpawnGuidList.GetEnumerator();
				while( enumerator.MoveNext() )
				{
					CharacterKeyType guid = enumerator.Current;
					
					for( int i = 0; i < _playerData.characterDataList.Count; i++ )
					{
						CharacterData cd = _playerData.characterDataList[i];
						if( cd.guid == guid )
						{
							UILoadingBase.Instance.GetAssetBundleName_CharacterData( cd );
						}
					}
				}

				newPartyJoined = true;
			}
		}

		UILoadingBase.Instance.StartToLoad();

		// Time scale is reset before the wait, so the polling runs at normal speed.
		Time.timeScale = 1.0f;

		while (!UILoadingBase.Instance.IsDone())
		{
			yield return new WaitForSeconds(1.0f);
		}

		// Same download error handling as Start; the coroutine stops and _updateCount is not
		// re-armed.
		if (GameManager.IsUsingBundle() && ABDownloader.Instance.HaveDownloadingError())
		{
			if (!ABDownloader.Instance.DownloadAborted())
			{
				UILoadingBase.Instance.ShowDownloadError_Mission();
			}
			else
			{
				UILoadingBase.Instance.OnErrorDownload_Mission();
			}

			yield break;
		}
		
		if (GameManager.instance.useBundleMap && ABDownloader.Instance.IsLevelExistInAssetBundle(levelName))
		{
            yield return ABDownloader.Instance.LoadLevelAsync_Loaded(levelName);
		}
		else
		{
			yield return UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(levelName);
		}

		SaveLevelAssetBundleName(levelName);

		UILoadingBase.Instance.DisableAudioListener();
		
		// InitLevel(false) keeps existing actors and spawns the reserved members.
		yield return InitLevel(false);
		
		yield return null;
		yield return null;
		
		ActivateGameArea(true);
		
		SetClearArea();
		
		_missionClearQuestHud.SetCurrentScreenZoneCount();
		
		// FX preload repeats only when new party members joined and no preload has happened yet in
		// this process.
		if (newPartyJoined && ShouldPreloadFX())
		{
			// Camera, UI 세팅이 끝난 뒤에 FX 프리로드를 시작하면, Camera, UI 가 한번 더 Refresh 되는 이슈로
			// FX 가 프리로드도 전에 소멸될 수 있으므로, FX 프리로드를 먼저 진행함
			if (null != UILoadingBase.Instance)
			{
				CameraController.camera3d.SetPreloadCamera(true);

				StartPreloadFX();

				yield return new WaitForSeconds(1f);
			}

			CameraController.camera3d.SetPreloadCamera(false);
		}
		
		GLog.Debug.Log("new party = " + newPartyJoined);
		

		if (GameTestProperty.bSimulationMode)
		{
			SimulationManager.instance.LoadingEnd();
			_updateCount = -1;
		}
		else
		{
			_updateCount = 0;
		}

		_missionClearQuestHud.HideMissionTypeMsg();
	}

	//=================

	public void ActorDead(Actor deadActor, Actor attacker = null)
	{
		// Monsters get their AI deactivated and their action stopped. In quest zones the quest is
		// notified, and a stage-clear zone with every monster dead opens a portal and points the
		// direction arrow at the opened area.
		_teamManager.SetTargetActorDead(deadActor);

		if (deadActor.actorType == ActorType.MONSTER)
		{
			deadActor.actorAi.DeactiveAI(true);			
			deadActor.actorAi.RemovePause();
			deadActor.actorController.RunEnd();

			if (teamManager.tutorialTargetMonster == deadActor)
			{
				teamManager.tutorialTargetMonster = null;
				EventManager.Instance.TriggerCustomEvent("CUSTOMEVENT_TARGET_MONSTER_DEAD");
			}

			if (_questManager.currentZoneData != null)
			{
				_questManager.MonsterDead((MonsterActor)deadActor, attacker);
				if (_questManager.currentZoneData.isStageClearType == true 
					&& _questManager.currentZoneData.isAllMonsterDead == true)
				{
					_questManager.currentZoneData.CreatePortal(true);
					if (null != _questManager.currentZoneData.openedGameArea)
					{
						if (null==_areaDirection)
						{
							// The arrow is created on first use under the camera's effect list and
							// starts hidden until Show is called.
							_areaDirection = (GameObject.Instantiate(jRes.LoadData_FX<GameObject>("FX/FX_Prefab/UI/Player_Direcrion")) as GameObject).AddComponent<GameAreaDirection>();
							_areaDirection.transform.parent = CameraController.camera3d.m_EffectList;
							_areaDirection.gameObject.SetActive(false);
						}
						_areaDirection.Show(GameManager.instance.currentGameModeController.teamManager.GetPlayerControllerActor().transform, _questManager.currentZoneData.openedGameArea.transform);
					}
				}
			}
		}
		else if (deadActor.actorType == ActorType.PLAYER)
		{
			_questManager.PlayerDead((PlayerActor)deadActor, attacker);
		}
	}

	GameAreaDirection _areaDirection=null;
	/// <summary>
	/// Points the arrow from the controlled character to area ID 1, creating the arrow on first
	/// use; nothing is shown when that area is missing.
	/// </summary>
	public void ShowAreaDirection()
	{
		if (null==_areaDirection)
		{
			_areaDirection = (GameObject.Instantiate(jRes.LoadData_FX<GameObject>("FX/FX_Prefab/UI/Player_Direcrion")) as GameObject).AddComponent<GameAreaDirection>();
			_areaDirection.transform.parent = CameraController.camera3d.m_EffectList;
			_areaDirection.gameObject.SetActive(false);
		}

		GameArea area = GetGameArea(1);
		if (null != area)
		{
			_areaDirection.Show (GameManager.instance.currentGameModeController.teamManager.GetPlayerControllerActor().transform, area.transform);
		}
	}

	public void HideAreaDirection()
	{
		if (null!=_areaDirection)
		{
			_areaDirection.gameObject.SetActive(false);
		}
	}
	//=================

	private void ClearDataByLoadLevel()
	{
		// Both area lists are cleared; the objects are not destroyed here.
		_gameAreaList.Clear();
		_gameClearAreaList.Clear();

		if (MissionClearQuestHud.instance != null)
		{
			MissionClearQuestHud.instance.ClearAllMonsterHp();
			MissionClearQuestHud.instance.ClearAllArmyHp();
		}
	}

	//=================

	void ActivateGameArea(bool active)
	{
		// Null entries are skipped.
		for (int i = 0; i < _gameAreaList.Count; ++i)
		{
			GameArea gameArea = _gameAreaList[i];
			
			if (gameArea != null)
			{
				gameArea.gameObject.SetActive(active);
			}
		}
	}

	//=================

	void SetClearArea()
	{
		// Rebuilds the list from the children of ResultTrigger/Trigger. Simulation counts as a
		// nest mission and drops the regular clear cameras; otherwise the nest clear cameras are
		// dropped. With no trigger object, the list stays empty.
		_gameClearAreaList.Clear();

		GameObject go = GameObject.Find("ResultTrigger/Trigger");
		bool isNestMission = GameTestProperty.bSimulationMode;

		if (GameTestProperty.bSimulationMode)
		{
			isNestMission = true;
		}

		if (go != null)
		{
			_gameClearAreaList = GameUtility.GetComponentsInChildren<GameArea>(go.transform);

			for( int i = 0; i < _gameClearAreaList.Count; i++ )
			{

				if( isNestMission )
				{
					if( _gameClearAreaList[i].TriggerType == TriggerType.CLEAR_CAMERA
						|| _gameClearAreaList[i].TriggerType == TriggerType.CLEAR_CHAR_4
						|| _gameClearAreaList[i].TriggerType == TriggerType.CLEAR_POT_CAMERA
						|| _gameClearAreaList[i].TriggerType == TriggerType.CLEAR_CHAR_POT_4 )
					{
						// Decrementing i after RemoveAt re-checks the entry that moved into this
						// index.
						_gameClearAreaList.RemoveAt(i);
						i--;
					}
				}
				else
				{
					if( _gameClearAreaList[i].TriggerType == TriggerType.NEST_CLEAR_CAMERA
						|| _gameClearAreaList[i].TriggerType == TriggerType.NEST_CLEAR_POT_CAMERA )
					{
						_gameClearAreaList.RemoveAt(i);
						i--;
					}
				}
			}
		}
	}

	public bool IsHaveClearArea()
	{
		if( _gameClearAreaList.Count <= 0 ){ return false;	}

		return true;
	}

	/// <summary>
	/// Returns the first kept clear area whose camera type matches the kind (nest in simulation,
	/// else regular) and orientation: the landscape type in landscape, the POT type otherwise. Null
	/// if none matches.
	/// </summary>
	public GameArea GetClearGameCamera()
	{
		bool isNestMission = GameTestProperty.bSimulationMode;

		if( GameTestProperty.bSimulationMode )
		{
			isNestMission = true;
		}

		for( int i = 0; i < _gameClearAreaList.Count; i++ )
		{
			if( isNestMission )
			{
				if(RotationManager.Instance.isLandscape)
				{
					if( _gameClearAreaList[i].TriggerType == TriggerType.NEST_CLEAR_CAMERA )
					{
						return _gameClearAreaList[i];
					}
				}
				else
				{
					if( _gameClearAreaList[i].TriggerType == TriggerType.NEST_CLEAR_POT_CAMERA )
					{
						return _gameClearAreaList[i];
					}
				}
			}
			else
			{
				if(RotationManager.Instance.isLandscape)
				{
					if( _gameClearAreaList[i].TriggerType == TriggerType.CLEAR_CAMERA )
					{
						return _gameClearAreaList[i];
					}
				}
				else
				{
					if( _gameClearAreaList[i].TriggerType == TriggerType.CLEAR_POT_CAMERA )
					{
						return _gameClearAreaList[i];
					}
				}
			}
		}

		return null;
	}

	/// <summary>
	/// Selects a base camera type by nest kind and orientation, then returns the first clear area
	/// whose trigger value minus that base equals pos. Nest here needs simulation plus a NEST
	/// mission or a chapter or event nest. Negative pos returns null.
	/// </summary>
	public GameArea GetClearArea(int pos)
	{
		if( pos < 0 )
		{
			return null;
		}

		bool isNestMission = false;
		if( QuestManager.instance.processMissionInfo != null && GameTestProperty.bSimulationMode )
		{
			if( QuestManager.instance.processMissionInfo.missionType == MissionType.NEST
				|| SimulationManager.instance.nestType == NEST_TYPE.CHAPTER_NEST
				|| SimulationManager.instance.nestType == NEST_TYPE.EVENT_NEST )
			{
				isNestMission = true;
			}
		}

		int clearType = (int)TriggerType.CLEAR_CAMERA;
		if( isNestMission )
		{
			clearType = (int)TriggerType.NEST_CLEAR_CAMERA;
		}

		if(!RotationManager.Instance.isLandscape)
		{
			if( isNestMission )
			{
				clearType = (int)TriggerType.NEST_CLEAR_POT_CAMERA;
			}
			else
			{
				clearType = (int)TriggerType.CLEAR_POT_CAMERA;
			}
		}

		for( int i = 0; i < _gameClearAreaList.Count; i++ )
		{
			if( (int)_gameClearAreaList[i].TriggerType - clearType == pos )
			{
				return _gameClearAreaList[i];
			}
		}

		return null;
	}

	//=================
	public GameArea GetGameArea(int id)
	{
		// Linear search returning the first non-null area with this ID, or null.
		for( int i = 0; i < _gameAreaList.Count; ++i )
		{
			if( _gameAreaList[i] != null && _gameAreaList[i].ID == id )
			{
				return _gameAreaList[i];
			}
		}
		
		return null;
	}
	
	//=================
	void SetGatePosition()
	{
		// Places player actors in front of the gate after a zone change; without a gate area it
		// only logs.
		GameArea gameArea = GetGameArea(GameManager.instance.questManager.gateId);
		if( gameArea == null )
		{
			GLog.Debug.LogError("Player Spawn Area is null [0]");
			return;
		}

		// The gate point is 5 units along the area's forward; an area at the origin facing +z
		// gives (0, 0, 5).
		Vector3 gatePos = gameArea.transform.position+gameArea.transform.forward*5;

		int monsterPosNumber			= 0;
		List<Actor> actorList			= teamManager.allActorList;
		
		if (actorList != null)
		{
			foreach (Actor actor in actorList)
			{
				if (actor.actorType == ActorType.PLAYER)
				{
					// Simulated characters take consecutive offsets from spawnCharacterPos in list
					// order. A dead one moves its ghost and sends the ghost's coordinates on.
					if (actor.controllerType == CharacterControllerType.SIMULATE)
					{
						if (actor.dead)
						{
							PlayerActor ghost = GameManager.instance.currentGameModeController.teamManager.GetGhostActor(actor.GetGUID());
							if (ghost != null)
							{
								ghost.transform.localPosition = gatePos + GamePlayProperty.spawnCharacterPos[monsterPosNumber];
								actor.transform.localRotation = gameArea.transform.rotation;
								ghost.OnReceiveCoord(ghost.transform.eulerAngles.y, ghost.transform.localPosition.x, ghost.transform.localPosition.z);
							}
						}
						else
						{
							actor.transform.position = gatePos + GamePlayProperty.spawnCharacterPos[monsterPosNumber];
							actor.transform.localRotation = gameArea.transform.rotation;
							actor.actorController.SetAnimation_Simulation(gameArea.transform.rotation.eulerAngles.y, ActionKind.IDLE, 0, 0f, 0f, 0f, 0, 0);
						}
						monsterPosNumber++;
					}
					else
					{
						if (actor.actorController != null)
						{
							Vector3 vPartyActorGap = Vector3.zero;
							PlayerActor pa = actor as PlayerActor;
							if( pa != null )
							{
								// Other characters are offset by their party slot: position p > 0
								// uses spawnCharacterPos[p - 1], and the leader at position 0
								// stands on the gate point. Any ghost follows its actor.
								if( pa.characterData.partyPosition > 0 )
								{
									vPartyActorGap = GamePlayProperty.spawnCharacterPos[pa.characterData.partyPosition-1];
								}
							}

							actor.transform.localPosition   = gatePos + vPartyActorGap;
							actor.transform.localRotation   = gameArea.transform.rotation;
							
							PlayerActor ghostActor = GameManager.instance.currentGameModeController.teamManager.GetGhostActor(pa.GetGUID());
							if (ghostActor != null)
							{
								ghostActor.transform.localPosition   = actor.transform.localPosition;
							}
						}
					}
				}
			}
		}		
	}

	public PvpZoneSettingData GetPvpZoneSettingData()
	{
		PvpZoneSettingData ret = new PvpZoneSettingData();

		// Needs at least five comma-separated fields; extra fields are ignored. Fewer fields fall
		// back to InitDefault. The cut-scene time is parsed with the invariant culture, so "6.5"
		// means six and a half on every locale.
		string[] dataArr = TableManager.instance.GetTable<GeneralSetting>().PvpZoneSetting.Split(','); // 형식: levelName, bgmName, ambName, zonInfoName, startCutSceneTime

		if (dataArr != null && dataArr.Length >= 5)
		{
			ret.m_LevelName = dataArr[0];
			ret.m_BGMName = dataArr[1];
			ret.m_AMBName = dataArr[2];
			ret.m_ZoneInfoName = dataArr[3];
			ret.m_StartCutSceneTime = float.Parse(dataArr[4], System.Globalization.CultureInfo.InvariantCulture);
		}
		else
		{
			ret.InitDefault();
		}

		return ret;
	}

	/// <summary>
	/// Reads the first four fields of the scene setting and five fields of the monster setting. The
	/// fifth is a TriggerType name, and int.Parse or Enum.Parse throw on a malformed level or an
	/// unknown name.
	/// </summary>
	public TrainingZoneSettingData GetTrainingZoneSettingData()
	{
		TrainingZoneSettingData ret = new TrainingZoneSettingData();
		
		string[] dataArr = TableManager.instance.GetTable<GeneralSetting>().TrainingSceneSetting.Split(','); // 형식: levelName, bgmName, ambName, zonInfoName
		ret.m_LevelName		= dataArr[0];
		ret.m_BGMName		= dataArr[1];
		ret.m_AMBName		= dataArr[2];
		ret.m_ZoneInfoName	= dataArr[3];
		
		dataArr = TableManager.instance.GetTable<GeneralSetting>().TrainingMonsterSetting.Split(','); // 형식: monsterid, 0, ai_normal, ai_attack
		ret.m_MonsterId		= dataArr[0];
		ret.m_MonsterLevel	= int.Parse(dataArr[1]);
		
		ret.m_MonsterAI_Normal = dataArr[2];
		ret.m_MonsterAI_Attack = dataArr[3];
		
		ret.m_MonsterTrigger = (TriggerType)System.Enum.Parse(typeof(TriggerType), dataArr[4]);
		return ret;
	}

	/// <summary>
	/// Fills _gameAreaList for the zone in three ways. The ZoneInfo/&lt;name&gt; prefab is
	/// instantiated with its areas deactivated. Failing that, the scene object Info_&lt;scene&gt;
	/// supplies them. Failing both, two NORMAL areas are built.
	/// </summary>
	void LoadZoneInfo()
	{
		string zoneInfoName = string.Empty;

		if (GameManager.instance.questManager.currentZoneData != null)
		{
			zoneInfoName = GameManager.instance.questManager.currentZoneData.zoneInfoName;
		}
		else
		{
			switch(_questManager.GetMissionMode())
			{
			case QuestManager.EMissionMode.UserPVP:
				zoneInfoName = GetPvpZoneSettingData().m_ZoneInfoName;
				break;
				
			case QuestManager.EMissionMode.Training:
				zoneInfoName = GetTrainingZoneSettingData().m_ZoneInfoName;
				break;
			}
		}


		// The zone info name comes from zone data or, without it, from the PVP or training
		// settings; an empty name skips the prefab step.
		if( string.Empty != zoneInfoName )
		{
            cachedString.Remove(0, cachedString.Length);
			cachedString.AppendFormat("ZoneInfo/{0}", zoneInfoName);
			GameObject infoData = jRes.LoadData<GameObject>(cachedString.ToString(), "None");
			jRes.FreeData(cachedString.ToString(), "None");

			if( infoData != null )
			{
				GameObject infoInstance = Instantiate(infoData) as GameObject;
				_gameAreaList = GameUtility.GetComponentsInChildren<GameArea>(infoInstance.transform);
				// The prefab's areas start inactive; Start and LoadLevel activate them after
				// InitLevel.
				ActivateGameArea(false);
				return;
			}
		}
		
        cachedString.Remove(0, cachedString.Length);
		cachedString.AppendFormat("Info_" + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
		GameObject go = GameObject.Find(cachedString.ToString());
		if (go != null)
		{
			_gameAreaList = GameUtility.GetComponentsInChildren<GameArea>(go.transform);
		}
		else
		{
			// Neither source exists, so a temporary "Start" area (ID 0) and a "Monster Spawn" area
			// are built. Both sit at the bounds centre of the scene's navigation mesh collider, or
			// at the origin without one.
			_gameAreaList.Clear();
			
			Vector3 zeroPos = Vector3.zero;

			// 튜토리얼과 PVP 좌표를 조정함: 예전 부모오브젝트 기준 교체(엄밀히는 상대 좌표 계산 후 이동)
            cachedString.Remove(0, cachedString.Length);
			cachedString.AppendFormat("Environment/" + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name + "_navigation");
            GameObject naviEnvObj = GameObject.Find(cachedString.ToString());

			// 튜토리얼과 PVP 좌표를 조정함 (같은 전장, 게이트 시작 Actor 위치)
			if (naviEnvObj != null)
			{
				MeshCollider mesh = naviEnvObj.GetComponent<MeshCollider>();
				if (mesh != null)
				{
					zeroPos = mesh.bounds.center;
				}
			}

			GameObject goTemp = new GameObject("Info_Temp");
			goTemp.transform.localPosition = zeroPos;

			GameObject goGate = new GameObject("Start");
			goGate.transform.parent = goTemp.transform;
			goGate.transform.localPosition = Vector3.zero; // 인포창 Start 오브젝트만 위치가 정해져있지 않음
			goGate.transform.localRotation = Quaternion.identity;
			goGate.transform.localScale = Vector3.one;
			
			GameArea ga = goGate.AddComponent<GameArea>();
			ga.ID = 0;
			ga.TriggerType = TriggerType.NORMAL;
			_gameAreaList.Add(ga);
			
			GameObject goMonster = new GameObject("Monster Spawn");
			goMonster.transform.parent = goTemp.transform;
			goMonster.transform.localPosition = Vector3.zero;
			goMonster.transform.localRotation = Quaternion.identity;
			goMonster.transform.localScale = Vector3.one;
			
			ga = goMonster.AddComponent<GameArea>();
			ga.TriggerType = TriggerType.NORMAL;
			_gameAreaList.Add(ga);
		}
	}

	//=================

	public List<int> GetTriggerIdsByType(TriggerType triggerType)
	{
		// IDs of all areas with the given trigger type, in list order; empty when none match.
		List<int> result = new List<int>();
		for (int i=0; i<_gameAreaList.Count; ++i)
		{
			if (_gameAreaList[i].TriggerType == triggerType)
			{
				result.Add(_gameAreaList[i].ID);
			}
		}
		
		return result;
	}

	//=================

	public List<GameArea> GetGameAreaByType(TriggerType triggerType)
	{
		// Same filter as GetTriggerIdsByType but returns the areas themselves; InitLevel uses the
		// first entry to place the training monster.
		List<GameArea> result = new List<GameArea>();
		for (int i=0; i<_gameAreaList.Count; ++i)
		{
			if (_gameAreaList[i].TriggerType == triggerType)
			{
				result.Add(_gameAreaList[i]);
			}
		}
		
		return result;
	}

	//=================

	public bool ChangePlayerCharacter(int clickId, bool IsDeadPlayer, bool ignoreConfuse = false)
	{
		// Convenience overload that discards the refusal flags and the resolved target.
		bool refusedTarget;
		bool refusedPlayer;
		PlayerActor outTargetActor;

		return ChangePlayerCharacter(clickId, IsDeadPlayer, out refusedTarget, out refusedPlayer, out outTargetActor, ignoreConfuse);
	}

	//=================
	
	public bool ChangeToNextPlayerCharacter(bool IsDeadPlayer)
	{
		// First pass: ignoreConfuse stays true only when every living, non-friend comrade is
		// confused, so a fully confused party can still switch. Second pass: every position from 1
		// is tried without stopping at the first success, and the result is true if any call
		// returned true.
		bool changed = false;
		bool ignoreConfuse = true;
		
		for (int i=1; i<GameManager.instance.gameSetupTable.MaxComradeCount; ++i)
		{
			CharacterKeyType guid = GameManager.instance.playerData.GetGuidByPartyPosition(i);
			PlayerActor actor = GameManager.instance.currentGameModeController.teamManager.GetPlayerActor((int)TeamID.ALLY, guid);
				
			if (actor != null)
			{
				if (actor == FriendManager.instance.accompanyFriend)
				{
					continue;
				}
				
				if (actor.dead)
				{
					continue;
				}
				
				if(!ET_Confuse.IsEnable(actor))
				{
					ignoreConfuse = false;
				}
			}
		}

		for (int i=1; i<GameManager.instance.gameSetupTable.MaxComradeCount; ++i)
		{
			CharacterKeyType guid = GameManager.instance.playerData.GetGuidByPartyPosition(i);
			PlayerActor actor = GameManager.instance.currentGameModeController.teamManager.GetPlayerActor((int)TeamID.ALLY, guid);
			
			if (actor != null && actor == FriendManager.instance.accompanyFriend)
			{
				continue;
			}
			
			if (ChangePlayerCharacter(i, IsDeadPlayer, ignoreConfuse))
			{
				changed = true;
			}
		}
		
		return changed;
	}
	
	//=================

	public bool ChangePlayerCharacter(int clickId, bool IsDeadPlayer, out bool refusedTarget, out bool refusedPlayer, out PlayerActor outTargetActor, bool ignoreConfuse = false)
	{
		// Returns false with refusedTarget when the slot is empty, dead or holds the accompanying
		// friend. Returns true without switching when the target is confused (unless ignored) or
		// the living leader is in a special action. Otherwise control moves to the target.
		refusedTarget = false;
		refusedPlayer = false;
		outTargetActor = null;

		CharacterKeyType targetGUID			= GameManager.instance.playerData.GetGuidByPartyPosition(clickId);
		PlayerActor targetActor			= GameManager.instance.currentGameModeController.teamManager.GetPlayerActor((int)TeamID.ALLY, targetGUID);
		outTargetActor = targetActor;

		PlayerActor currentPlayerActor	= GameManager.instance.currentGameModeController.teamManager.GetPlayerControllerActor();
		
		if (targetActor == null || targetActor.dead)
		{
			refusedTarget = true;
            return false;
		}

		if (targetActor != null && targetActor == FriendManager.instance.accompanyFriend)
		{
			refusedTarget = true;
			return false;
		}
		
		ActorController targetController	= targetActor.actorController;

		if (!ignoreConfuse && ET_Confuse.IsEnable(targetActor))
		{
			// 혼란의 경우는 시점 전환도 불가능 하도록 함
			return true;
		}

		if (IsDeadPlayer == false)
		{
			if (currentPlayerActor.dead)
			{
				// A dead current leader always takes the dead-character reordering below.
				IsDeadPlayer = true;
			}
			else if (currentPlayerActor.IsPlayingSpecialAction())
			{
				return true;
			}
		}
		
		ActorController currentController	= currentPlayerActor.actorController;

		// The old leader becomes an AI comrade: if alive, its action stops and its AI starts, and
		// it drops to IDLE when its action kind equals its action's nextAnimation.
		currentPlayerActor.controllerType	= CharacterControllerType.COMRADE;
		if (!currentPlayerActor.dead)
		{
			currentController.RunEnd();
			currentPlayerActor.actorAi.ActiveAI();
			
			if (currentController.GetAction() != null && currentController.actionKind == currentController.GetAction().actorBasic.nextAnimation)
			{
			    currentController.SetAnimation(ActionKind.IDLE);
			}

			if (currentPlayerActor.HaveTarget() && currentPlayerActor.DebugGetTarget().actorType == ActorType.PLAYER)
			{
				if (targetActor.SetTargetActor(null))
				{
					CameraController.camera3d.SetLockOff();
				}
			}
		}

		targetActor.controllerType		= CharacterControllerType.PLAYER;

		if (null!=_areaDirection)
		{
			_areaDirection.playerTransform = targetActor.transform;
		}

		// In auto mode the new leader keeps running on AI, executed at once if it sat in that same
		// nextAnimation state. In manual mode its AI is deactivated so input drives it.
		if (MissionClearQuestHud.instance.IsAutoActive())
		{
			if (targetController.actionKind == targetController.GetAction().actorBasic.nextAnimation)
			{
				targetController.SetAnimation(ActionKind.IDLE);
				targetController.RunEnd();
				targetActor.actorAi.Execute(0);
			}
		}
		else
		{
			targetController.RunEnd();
			targetActor.actorAi.DeactiveAI(true);
			targetActor.actorAi.RemovePause();
		}

		if (targetActor.HaveTarget())
		{
			Actor actorTarget = targetActor.DebugGetTarget();
			// 나의 타겟이 나의 팀에 있는 경우
			if (BattleUtility.CheckTeamType(actorTarget, TeamCheckType.SameTeam, targetActor.teamId))
			{
				targetActor.SetTargetActor(null, null, true);
				CameraController.camera3d.SetLockOff();
			}
			else
			{
				float nearestDistance = float.MaxValue;
				Transform nearestBone = null;

				for (int i = 0; i < actorTarget.actorController.m_SubLockOnBones.Length; i++)
				{
					float distToBone = Vector3.Distance(actorTarget.actorController.subLockOnBones[i].position, actorTarget.actorController.transform.position);
					if (distToBone < nearestDistance)
					{
						nearestDistance = distToBone;
						nearestBone = actorTarget.actorController.subLockOnBones[i];
					}
				}

				CameraController.camera3d.SetLockOn(targetActor.DebugGetTarget().actorController, nearestBone);
			}
		}
		else
		{
			CameraController.camera3d.SetLockOff();
		}
		
		// A dead leader is reordered by ArrangeDeadCharacter; a living one simply swaps party
		// position 0 with the clicked slot.
		if( IsDeadPlayer ){
			ArrangeDeadCharacter(currentPlayerActor, targetActor);
		}
		else{
			GameManager.instance.playerData.SwapPartyPosition(0, clickId);
		}
		
		GameManager.instance.playerData.leaderCharacterGuid = targetActor.id;

		CameraController.camera3d.ResetSpecialCameraProperty(Camera3DMove.ESpecialCam_Type.Skill);
		CameraController.camera3d.ChangePlayerCharacter();

		// Input moves from the old leader to the new one using the platform's input type.
		if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
		{
			_gameInputManager.ActivateInput<TouchGameInput>(currentPlayerActor, false);
			_gameInputManager.ActivateInput<TouchGameInput>(targetActor, true);
		}
		else
		{
			_gameInputManager.ActivateInput<KeyboardGameInput>(currentPlayerActor, false);
			_gameInputManager.ActivateInput<KeyboardGameInput>(targetActor, true);
		}
		
		GameManager.instance.currentGameModeController.teamManager.SetPlayerControllerActor(targetActor);

		CameraController.camera3d.PopSpeed(CameraSpeedType.SKILL_ARMY, currentPlayerActor.GetGUID());

		CheckItemLockByStatusEffect();

		return true;
	}

	/// <summary>
	/// Walks slots from MaxComradeCount down to 1, finding the dead actor's slot, nextActor's slot
	/// and the highest slot with a living actor. The dead slot and that living slot are swapped,
	/// then position 0 and nextActor's old slot when it differs from that living slot. Example: 0
	/// dead D, 1 A (next), 2 B, 3 C gives 0 A, 1 C, 2 B, 3 D.
	/// </summary>
	public void ArrangeDeadCharacter(Actor actor, Actor nextActor = null)
	{
		int swipeOriginNum = 0;
		int nextActorGUIDPosition = -1;
		int swipeDestinationNum = -1;
		int livePlayerNum = -1;

		for( int i = GameManager.instance.gameSetupTable.MaxComradeCount; i >= 1; --i )
		{
			CharacterKeyType guid = GameManager.instance.playerData.GetGuidByPartyPosition(i);
			Actor compActor = GameManager.instance.currentGameModeController.teamManager.GetPlayerActor((int)TeamID.ALLY, guid);
			
			if(livePlayerNum == -1)
			{
				if( compActor != null )
				{
					livePlayerNum = i;
				}
			}
			
			if( compActor == actor )
			{
				swipeOriginNum = i;
			}
			
			if( nextActor != null && compActor == nextActor )
			{
				nextActorGUIDPosition = i;
			}

			// Stops when the dead actor's slot is the highest occupied slot.
			if( swipeOriginNum == livePlayerNum )
			{
				break;
			}

			if (swipeDestinationNum > 0)
			{
				continue;
			}
			
			if( compActor == null || compActor.dead )
			{
				continue;
			}
			
			swipeDestinationNum = i;
		}
		
		if(swipeDestinationNum >= 0)
		{
			GameManager.instance.playerData.SwapPartyPosition(swipeOriginNum, swipeDestinationNum);
		}

		if(swipeDestinationNum != nextActorGUIDPosition && nextActorGUIDPosition >= 0)
		{
			GameManager.instance.playerData.SwapPartyPosition(0, nextActorGUIDPosition);
		}
	}
	
	//=================

	void InitLeaderBuff()
	{
		// Not applied in simulation, without a controlled leader, or when the leader has no
		// promotion data.
		if (GameTestProperty.bSimulationMode)
		{
			return;
		}

		PlayerActor gameModeActorLeader = _teamManager.GetPlayerControllerActor();
		if (gameModeActorLeader == null)
		{
			return;
		}
		
		PromotionData promotionData = gameModeActorLeader.characterData.GetPromotionData();
		
		if (promotionData == null)
		{
			return;
		}

		ActorStatusEffect.ApplyStatusEffectForSystem(promotionData.leaderStatusEffectID);
	}

	//=================
	
	void InitPermanenStatusEffect()
	{
		// Each ally applies its own permanent effects with itself as the source, and player actors
		// also apply their skill-granted permanent effects.
		List<Actor> actorList = _teamManager.GetTeamActorList((int)TeamID.ALLY);
		for (int i = 0; i < actorList.Count; ++i)
		{
			List<string> permanenStatusEffectList = actorList[i].GetPermanenStatusEffectList();
			if (permanenStatusEffectList != null)
			{
				for (int j = 0; j < permanenStatusEffectList.Count; ++j)
				{
					actorList[i].ApplyStatusEffect(permanenStatusEffectList[j], actorList[i]);
				}
			}
			
			if (actorList[i].actorType == ActorType.PLAYER)
			{
				PlayerActor pa = actorList[i] as PlayerActor;
				if (pa != null && pa.characterData.listPermanentStatusEffectListBySkill != null)
				{
					List<string> listBuyPermanenStatusEffect = pa.characterData.listPermanentStatusEffectListBySkill;
					
					for (int j = 0; j < listBuyPermanenStatusEffect.Count; ++j)
					{
						pa.ApplyStatusEffect(listBuyPermanenStatusEffect[j], pa);
					}
				}
			}
		}
	}

	//=================

	public void ConfuseStart(Actor actor)
	{
		// When the controlled ally becomes confused, the camera unlocks and control passes to the
		// first living, unconfused comrade from slot 1. The confused actor, if alive, then loses
		// its target and runs on AI.
		List<Actor> actorList = _teamManager.GetTeamActorList((int)TeamID.ALLY);
		if (actorList.Contains(actor))
		{
			PlayerActor playerController = _teamManager.GetPlayerControllerActor();
			if (playerController != null && actor == playerController)
			{
				CameraController.camera3d.SetLockOff();

				for (int i=1; i<GameManager.instance.gameSetupTable.MaxComradeCount; ++i)
				{
					CharacterKeyType guid = GameManager.instance.playerData.GetGuidByPartyPosition(i);
					PlayerActor actor1 = GameManager.instance.currentGameModeController.teamManager.GetPlayerActor((int)TeamID.ALLY, guid);
					if (actor1 != null && !actor1.dead)
					{
						if (!ET_Confuse.IsEnable(actor1))
						{
							ChangePlayerCharacter(i, false, false);
							break;
						}
					}
				}
			}
		}
		
		if (!actor.dead)
		{
			actor.SetTargetActor(null);
			actor.actorController.RunEnd();
			actor.actorAi.ActiveAI();
		}

		MissionClearQuestHud.instance.SetArmyInfo();
	}

	/// <summary>
	/// Acts only once no confuse effect remains. The living controlled character goes back to the
	/// HUD's auto setting; any other living actor restarts its AI with a cleared target.
	/// </summary>
	public void ConfuseEnd(Actor actor)
	{
		if (!ET_Confuse.IsEnable(actor))
		{
			bool bDidReturn = false;
			PlayerActor player = actor as PlayerActor;
			if (player != null)
			{
				PlayerActor playerController = _teamManager.GetPlayerControllerActor();
				if (playerController != null && player == playerController && !playerController.dead)
				{
					// 조작캐릭 = AI
					MissionClearQuestHud.instance.RestoreActivateAuto();
					bDidReturn = true;
				}
			}

			if (!bDidReturn && !actor.dead)
			{
				// AI = AI
				actor.SetTargetActor(null);
				actor.actorController.RunEnd();
				actor.actorAi.ActiveAI();
			}

			MissionClearQuestHud.instance.SetArmyInfo();
		}
	}
	
	/// <summary>
	/// Swaps in the temporary AI. For the living controlled character it only clears the target and
	/// unlocks the camera; other living actors also get the new AI started.
	/// </summary>
	public void ChangeAiByDurationStart(Actor actor, string changeAiId)
	{
		actor.actorAi.SetAI(actor, changeAiId);
		
		bool bNeedLockOff = false;
		PlayerActor player = actor as PlayerActor;
		if (player != null)
		{
			PlayerActor playerController = _teamManager.GetPlayerControllerActor();
			if (playerController != null && player == playerController && !playerController.dead)
			{
				bNeedLockOff = true;
			}
		}
		
		if (!actor.dead)
		{
			actor.SetTargetActor(null);
			actor.actorController.RunEnd();

			if (bNeedLockOff)
			{
				CameraController.camera3d.SetLockOff();
			}
			else
			{
				actor.actorAi.ActiveAI();
			}
		}
	}
	
	public void ChangeAiByDurationEnd(Actor actor, string originAiId)
	{
		// If another change-AI effect is still active, its AI id replaces originAiId.
		ET_ChangeAiByDuration changeAiByDuration = ET_ChangeAiByDuration.GetChangeAiByDuration(actor);
		if (changeAiByDuration != null)
		{
			actor.actorAi.SetAI(actor, changeAiByDuration.changeAiId);
		}
		else
		{
			actor.actorAi.SetAI(actor, originAiId);
		}
		
		bool bNeedLockOff = false;
		PlayerActor player = actor as PlayerActor;
		if (player != null)
		{
			PlayerActor playerController = _teamManager.GetPlayerControllerActor();
			if (playerController != null && player == playerController && !playerController.dead)
			{
				bNeedLockOff = true;
			}
		}
		
		if (!actor.dead)
		{
			actor.SetTargetActor(null);
			actor.actorController.RunEnd();
			
			// The controlled character gets the camera unlocked and auto restored when auto is on;
			// other living actors restart their AI.
			if (bNeedLockOff)
			{
				CameraController.camera3d.SetLockOff();
				
				if (MissionClearQuestHud.instance.IsAutoActive())
				{
					MissionClearQuestHud.instance.RestoreActivateAuto();
				}
			}
			else
			{
				actor.actorAi.ActiveAI();
			}
		}
	}
	
	/// <summary>
	/// A living provoked actor is forced to target the provoker, and the camera locks onto the
	/// provoker when that actor is the controlled ally. The HUD refreshes either way.
	/// </summary>
	public void ProvokeStart(Actor actor, Actor provokeActor)
	{
		List<Actor> actorList = _teamManager.GetTeamActorList((int)TeamID.ALLY);
		
		bool bNeedLockOn = false;
		if (actorList.Contains(actor))
		{
			PlayerActor playerController = _teamManager.GetPlayerControllerActor();
			if (playerController != null && actor == playerController)
			{
				bNeedLockOn = true;
			}
		}
		
		if (!actor.dead)
		{
			Actor prevTarget = null;
			if (actor.HaveTarget())
			{
				prevTarget = actor.DebugGetTarget();
			}
			
			actor.SetTargetActor(provokeActor, null, true);
			
			if (bNeedLockOn)
			{
				CameraController.camera3d.SetLockOn(provokeActor.actorController, null);
			}
		}

		MissionClearQuestHud.instance.SetArmyInfo();
	}
	
	/// <summary>
	/// Once no provoke effect remains, the living controlled character returns to the HUD's auto
	/// setting; the HUD refreshes in every such case.
	/// </summary>
	public void ProvokeEnd(Actor actor)
	{
		if( ET_Provoke.IsEnable(actor) == false )
		{
			PlayerActor player = actor as PlayerActor;
			if( player != null && ET_Provoke.IsEnable(player) == false )
			{
				PlayerActor playerController = _teamManager.GetPlayerControllerActor();
				if (playerController != null && player == playerController && !playerController.dead)
				{
					MissionClearQuestHud.instance.RestoreActivateAuto();
				}
			}
			
			MissionClearQuestHud.instance.SetArmyInfo();
		}
	}
	
	/// <summary>
	/// Attackability of every actor is recomputed when an actor starts ignoring hits.
	/// </summary>
	public void IgnoreHitStart(Actor actor)
	{
		BattleUtility.CheckAttackableAll( true );
	}

	/// <summary>
	/// Freezing changes attackability, so it is recomputed for every actor.
	/// </summary>
	public void FreezeStart(Actor actor)
	{
		CheckItemLockByStatusEffect();
		
		BattleUtility.CheckAttackableAll( true );
	}
	
	/// <summary>
	/// Once no freeze remains on a living actor, living actors on its own team that targeted it
	/// drop the target and restart their AI if active. The controlled one returns to the HUD's auto
	/// setting instead. The actor leaves its hit state for IDLE.
	/// </summary>
	public void FreezeEnd(Actor actor, Transform loopEffectTransform, Transform endEffectTransform)
	{
		if (ET_Freeze.IsEnable(actor) == false && !actor.dead)
		{
			PlayerActor ctrlActor = _teamManager.GetPlayerControllerActor();
			
			List<Actor> actorList = GameManager.instance.currentGameModeController.teamManager.allActorList;
			if (actorList != null)
			{
				for(int j=0; j<actorList.Count; j++)
				{
					Actor targetActor = actorList[j].DebugGetTarget();
					
					if (targetActor != null && actor == targetActor && !BattleUtility.CheckTeamType(actor, TeamCheckType.OtherTeam, actorList[j].teamId) && !actorList[j].dead)
					{
						actorList[j].SetTargetActor(null);

						if (actorList[j].actorAi.IsActive())
						{
							if (ctrlActor == actorList[j])
							{
								// AI = 조작캐릭
								MissionClearQuestHud.instance.RestoreActivateAuto();
							}
							else
							{
								// AI = AI
								actorList[j].actorController.RunEnd();
								actorList[j].actorAi.ActiveAI();
							}
						}
					}
				}
			}


			if (!actor.dead)
			{
				if (actor.actorAi.IsActive())
				{
					if (ctrlActor == actor)
					{
						// AI = 조작캐릭
						MissionClearQuestHud.instance.RestoreActivateAuto();
					}
					else
					{
						// AI = AI
						actor.actorAi.ActiveAI();
					}
				}
				
				actor.actorController.SetPlayingHitAction(false);
				actor.actorController.SetAnimation(ActionKind.IDLE);
			}
		}
		
		// The loop effect is destroyed and the end effect shown whether or not the freeze fully
		// ended.
		if (loopEffectTransform != null)
		{
			Destroy(loopEffectTransform.gameObject);
		}
		
		if (endEffectTransform != null)
		{
			endEffectTransform.gameObject.SetActive(true);
		}
		
		CheckItemLockByStatusEffect();
	}
	
	/// <summary>
	/// Like freezing, this changes attackability for every actor.
	/// </summary>
	public void ReviveByTounchCountStart(Actor actor)
	{
		CheckItemLockByStatusEffect();
		
		BattleUtility.CheckAttackableAll( true );
	}
	
	/// <summary>
	/// Same shape as FreezeEnd, except allies restart whether or not their AI was active, the
	/// controlled actor always returns to the auto setting, and no IDLE animation is forced.
	/// </summary>
	public void ReviveByTounchCountEnd(Actor actor, Transform loopEffectTransform, Transform endEffectTransform)
	{
		if (ET_ReviveByTouchCount.IsEnable(actor) == false && !actor.dead)
		{
			PlayerActor ctrlActor = _teamManager.GetPlayerControllerActor();
			
			List<Actor> actorList = GameManager.instance.currentGameModeController.teamManager.allActorList;
			if (actorList != null)
			{
				for(int j=0; j<actorList.Count; j++)
				{
					Actor targetActor = actorList[j].DebugGetTarget();
					
					if (targetActor != null && actor == targetActor && !BattleUtility.CheckTeamType(actor, TeamCheckType.OtherTeam, actorList[j].teamId) && !actorList[j].dead)
					{
						actorList[j].SetTargetActor(null);
						if (ctrlActor == actorList[j])
						{
							// AI = 조작캐릭
							MissionClearQuestHud.instance.RestoreActivateAuto();
						}
						else
						{
							// AI = AI
							actorList[j].actorController.RunEnd();
							actorList[j].actorAi.ActiveAI();
						}
					}
				}
			}
			
			
			if (!actor.dead)
			{
				if (ctrlActor == actor)
				{
					// AI = 조작캐릭
					MissionClearQuestHud.instance.RestoreActivateAuto();
				}
				else if (actor.actorAi.IsActive())
				{
					actor.actorAi.ActiveAI();
				}
				
				actor.actorController.SetPlayingHitAction(false);
			}
		}
		
		if (loopEffectTransform != null)
		{
			Destroy(loopEffectTransform.gameObject);
		}
		
		if (endEffectTransform != null)
		{
			endEffectTransform.gameObject.SetActive(true);
		}
		
		CheckItemLockByStatusEffect();
	}

	public void SleepStart(Actor actor)
	{
		CheckItemLockByStatusEffect();
	}

	public void SleepEnd(Actor actor)
	{
		CheckItemLockByStatusEffect();
	}

	private void CheckItemLockByStatusEffect()
	{
	}

	/// <summary>
	/// Both fatal-skill callbacks only refresh the army panel so the skill state is redrawn.
	/// </summary>
	public void DisableFatalSkillStart(Actor actor)
	{
		MissionClearQuestHud.instance.SetArmyInfo();
	}

	public void DisableFatalSkillEnd(Actor actor)
	{
		MissionClearQuestHud.instance.SetArmyInfo();
	}

	/// <summary>
	/// Read by IsPlayerDead and checked by OnBackButton.
	/// </summary>
	public void SetPlayerDead(bool dead)
	{
		_isDead = dead;
	}

	public bool IsPlayerDead()
	{
		return _isDead;
	}

	/// <summary>
	/// Affects only the next OnBeginMission, which runs the callback instead of removing the
	/// loading scene and then clears both fields.
	/// </summary>
	public void SetDontRemoveLoadingSceneOnBegin( System.Action onBeginCallback )
	{
		m_dontRemoveLoadingSceneOnBegin = true;
		m_delegateOnBeginCallback = onBeginCallback;
	}

	/// <summary>
	/// Called once per zone from Update two frames after loading. It finishes the loading screen,
	/// shows the UI, fires start events, starts or holds AI by mode, and applies first-level memory
	/// rules.
	/// </summary>
	private void OnBeginMission(bool isFirstLevel)
	{
		if (isFirstLevel)
		{
			// Only the first level preloads HUD UI, at the world origin.
			MissionClearQuestHud.instance.StartPreloadUi(Vector3.zero, false);
		}
		
		if (!m_dontRemoveLoadingSceneOnBegin)
		{
			if (UILoadingBase.Instance != null)
			{
				UILoadingBase.Instance.RemoveLoadingScene();
			}
		}
		else
		{
			if (m_delegateOnBeginCallback != null)
			{
				m_delegateOnBeginCallback();
			}
		}
		
		m_dontRemoveLoadingSceneOnBegin = false;
		m_delegateOnBeginCallback = null;
		
		bool cutScene = false;
		if (CameraController.camera3d != null && CameraController.camera3d.IsPlayingCutScene())
		{
			cutScene = true;
		}
		
		// The game UI is shown only without a boss appearance, movie or playing cut scene.
		// Training hides the game UI and opens its training window instead.
		if (!isPlayingBossAppearDirecting && MissionClearQuestHud.instance != null && !LuaScriptInterface.bPlayMovie && cutScene == false)
		{
			switch (_questManager.GetMissionMode())
			{
			case QuestManager.EMissionMode.Training:
				MissionClearQuestHud.instance.ShowGameUI(false,false);
				MissionClearQuestHud.instance.ShowTranningWindow();
				break;
			default:
				MissionClearQuestHud.instance.ShowGameUI(true,false); // 튜토리얼 맵에서 캐릭터 이동 전 상태에서 게이트가 보이는 문제 수정
				MissionClearQuestHud.instance.CheckGhostMode();
				break;
			}
		}

		isReadyToPlay = true;
		MissionClearQuestHud.instance.StartShowDirectionArrow();
		EventManager.Instance.TriggerCustomEvent("CUSTOMEVENT_START_LEVEL");

		// Entering a quest's start zone fires ENTER_QUEST_STAGE with the quest id.
		if(QuestManager.instance.GetMissionMode() == QuestManager.EMissionMode.Quest && QuestManager.instance.GetCurrentZoneID() == QuestManager.instance.processMissionInfo.GetStartZoneData().zoneId)
		{
			int questID = QuestManager.instance.processQuestInfo.questID;
			EventManager.Instance.TriggerEvent(E_EVENT_TYPE.ENTER_QUEST_STAGE, questID);
		}

		if (QuestManager.instance.IsTutorialMode())
		{	
			// The tutorial fades in here unless a cut scene plays on start.
			if (CutSceneStarter.instance == null || !CutSceneStarter.instance.playOnStart)
			{
				StartCoroutine( Overlay.instance.FadeIn(0) );
			}
		}
		
		// Auto play is switched on only for the first level and never in the tutorial.
		if (isFirstLevel && QuestManager.instance != null && QuestManager.instance.IsAutoPlayMode && !QuestManager.instance.IsTutorialMode())
		{
			MissionClearQuestHud.instance.ActivateAuto(true);
		}

		if (_isPlayingBossAppearDirecting == false)
		{
			// 컷씬이 있는 맵에서 컷씬의 자동 출현 몬스터가 컷씬 시작 전에 Spawn 되는 문제를 해결하기 위함
			if (CutSceneStarter.instance != null && CutSceneStarter.instance.playOnStart)
			{
				// With a start cut scene, ally AI stays stopped and, in auto mode, the player's
				// lock is removed.
				_teamManager.StopAllAiOfTeam((int)TeamID.ALLY);
				
				if (MissionClearQuestHud.instance.IsAutoActive())
				{
					PlayerRemoveLockOn();
					MissionClearQuestHud.instance.SetLockOff();
				}
			}
			else
			{
				switch(_questManager.GetMissionMode())
				{
				// PVP and training keep every AI stopped (StartBattle_UserPVP starts PVP AI);
				// other modes start AI after a delay.
				case QuestManager.EMissionMode.UserPVP:
					_teamManager.StopAllAi();
					break;
				
				case QuestManager.EMissionMode.Training:
					_teamManager.StopAllAi();
					break;
				
				default:
					StartDelayActiveAI();
					break;
				}
			}
		}

		if (isFirstLevel)
		{
			// 메니저의 MemoryLow 여부에 따라 Resource 캐싱 여부 결정
			bool cachedResource = (ShouldMakeMoreMemoryOnLevelLoad() ? false : true);
			// Low-memory devices clear the resource cache once the first map is up and stop
			// caching; OnDestroy switches caching back on.
			if (cachedResource == false)
			{
				// 메모리 관리를 위해 맵 최초 로딩 완료 시, 캐시된 리소스 모두 제거
				jRes.ClearData();
				jRes.allowCaching = false;

				GameManager.instance.SetEnableUnloadUnusedAssets(true);
			}
		}

		// UserPVP 모드에서는 지연될 수 있는 유료 FX 까지 포함하여 실행하지 않음. 이펙트 미리 만들기에 적합하지 않음.
		if (QuestManager.instance.GetMissionMode() != QuestManager.EMissionMode.UserPVP)
		{
			// PVP skips the unload here and does it in OnEndPvpCutScene instead.
			GameManager.instance.RequestToUnloadUnusedAssets();
		}

		if (isFirstLevel == false && MissionClearQuestHud.instance != null)
		{
			// Re-enables the restart UI that LoadLevel disabled for the zone change.
			MissionClearQuestHud.instance.SetIgnoreRestartUI(false);
		}

		if (QuestManager.instance.GetMissionMode() == QuestManager.EMissionMode.UserPVP)
		{
			// PVP drives the first CutScenePlayer found, whose end callback shows the time limit,
			// and starts the PVP count. Cut-scene missions hook the first CutSceneStarter to the
			// quest's end handler.
			CutScenePlayer[] cutScenePlayerList = Object.FindObjectsOfType(typeof(CutScenePlayer)) as CutScenePlayer[];
			
			if (cutScenePlayerList != null && cutScenePlayerList.Length > 0)
			{
				cutScenePlayerList[0].SetEndCallback(OnEndPvpCutScene);
				cutScenePlayerList[0].StartCutScene();
			}

			QuestManager.instance.StartPVPCount();

			MissionClearQuestHud.instance.screenPVP.gameObject.SetActive(true);
		}
		else if (QuestManager.instance.GetMissionMode() == QuestManager.EMissionMode.CutScene)
		{
			QuestManager.instance.StartCutSceneCount();
			CutSceneStarter[] cutSceneStarterList = Object.FindObjectsOfType(typeof(CutSceneStarter)) as CutSceneStarter[];
			if (cutSceneStarterList != null && cutSceneStarterList.Length > 0)
			{
				cutSceneStarterList[0].SetEndCallback(QuestManager.instance.OnEndStoryMissionCutScene);
			}
		}
	}

	/// <summary>
	/// After the PVP intro the time limit appears, and the unused-asset unload skipped in
	/// OnBeginMission runs.
	/// </summary>
	private void OnEndPvpCutScene()
	{
		GLog.Debug.Log("OnEndPvpCutScene");
		MissionClearQuestHud.instance.ShowMissionTimeLimit (true);
	
		GameManager.instance.RequestToUnloadUnusedAssets();
	}
	
	/// <summary>
	/// Stops all AI and restarts it after 1.65 seconds through Invoke. In auto mode the player's
	/// lock is removed and its own AI also restarts after 1.65 seconds.
	/// </summary>
	public void StartDelayActiveAI()
	{
		_teamManager.StopAllAi();

		if (MissionClearQuestHud.instance.IsAutoActive())
		{
			PlayerRemoveLockOn();
			MissionClearQuestHud.instance.SetLockOff();

			Invoke("DelayedStartPlayerAi", 1.65f);
		}

		Invoke("DelayedStartAllAi", 1.65f);
	}

	/// <summary>
	/// Starts every AI except the controlled character's, which stays under input or the separate
	/// delayed start.
	/// </summary>
	void DelayedStartAllAi()
	{
		PlayerActor playerActor	= GameManager.instance.currentGameModeController.teamManager.GetPlayerControllerActor();
		teamManager.StartAllAiExcept( playerActor );
	}

	/// <summary>
	/// Skipped when the controlled character is dead or its AI is paused by then.
	/// </summary>
	void DelayedStartPlayerAi()
	{
		PlayerActor playerActor	= GameManager.instance.currentGameModeController.teamManager.GetPlayerControllerActor();
		if (!playerActor.dead && !playerActor.actorAi.IsPaused())
		{
			playerActor.actorAi.ActiveAI();
		}
	}
	
	/// <summary>
	/// Both cancels work by method name, so they cancel every pending Invoke of that method.
	/// </summary>
	public void CancelDelayedStartPlayerAi()
	{
		CancelInvoke("DelayedStartPlayerAi");
	}
	
	public void CancelDelayedStartAllAi()
	{
		CancelInvoke("DelayedStartAllAi");
	}

	/// <summary>
	/// Clears the controlled character's target and unlocks the camera even when no controlled
	/// character is found.
	/// </summary>
	public void PlayerRemoveLockOn()
	{
		PlayerActor playerActor		= GameManager.instance.missionController.teamManager.GetPlayerControllerActor();
		if (playerActor != null)
		{
			playerActor.SetTargetActor(null);
		}

		CameraController.camera3d.SetLockOff();
	}

	/// <summary>
	/// Resets the spawn manager and, for a mission, runs each zone's spawn in simulation mode
	/// before DefaultCreate. The current wave number is saved before that pass and restored after
	/// it.
	/// </summary>
	public void CreateMonsterPool()
	{
		if (MonsterSpawnManager.instance != null)
		{
			MonsterSpawnManager.instance.Reset();
			
			if (_questManager.processMissionInfo != null)
			{
				int currentWave = QuestManager.instance.currentWave;
				
				QuestManager.instance.simulationMode = true;

				foreach(ZoneData zoneData in _questManager.processMissionInfo.zoneDataList)
				{
					zoneData.StartSimulateZoneSpawn();
				}
				
				QuestManager.instance.simulationMode = false;
				QuestManager.instance.RestoreWaveNumber(currentWave);
				
				MonsterSpawnManager.instance.DefaultCreate();
			}
		}
	}

	public void ClearMonsterPool()
	{
		MonsterSpawnManager.instance.ClearMonsterPool();
	}

	/// <summary>
	/// Duplicate guids are ignored; the list is consumed on the next LoadLevel and
	/// InitLevel(false).
	/// </summary>
	public void RerservePartySpawn(CharacterKeyType guid)
	{
		if (m_reservedPartySpawnGuidList.Contains(guid) == false)
		{
			m_reservedPartySpawnGuidList.Add(guid);
		}
	}

	/// <summary>
	/// Does nothing if the input manager is null.
	/// </summary>
	public override void SetLockInput (bool set)
	{
		if (_gameInputManager != null)
		{
			_gameInputManager.lockInput = set;
		}
	}
	
	/// <summary>
	/// For player actors with a controller, tick damage field timers are reset and any running
	/// special action is ended so it does not carry into the new zone.
	/// </summary>
	void InitStatusEffectOnNextZone()
	{
		List<Actor> actorList = teamManager.allActorList;
		if (actorList == null)
		{
			return;
		}
		
		for (int i = 0; i < actorList.Count; i++)
		{
			Actor actor = actorList[i];
			
			if (actor.actorType == ActorType.PLAYER)
			{
				if (actor.actorController != null)
				{
					// 다음 맵으로 이동하는 시기를 잘못 측정하여 이전 Wave 에 대한 효과가 남아있는 버그 수정
					// 사용 중단 상태인 StatusEffect 에 대해서만 갱신함 (공용이 아니면 ActorStatusEffect 를 포인터로 갖고 있어서 유지되고 있을 수도 있음)
					ET_SummonDamageFieldByTick.ResetTimer(actor);
					
					if (actor.IsPlayingSpecialAction())
					{
						ET_SpecialSkillEffect.CheckDestroy(actor);
						actor.SetPlayingSpecialAction(false);
					}
				}
			}
		}
	}

	/// <summary>
	/// Forwards rotation changes to the boss appearance only while it plays, and to the fatal intro
	/// while one exists.
	/// </summary>
	public void OnOrientationChanged()
	{
		GLog.Debug.Log("OnOrientationChanged isLandscape : " + RotationManager.Instance.isLandscape);

		if(_isPlayingBossAppearDirecting)
		{
			if (_monsterAppearDirecting != null)
			{
				_monsterAppearDirecting.OnOrientationChanged();
			}
		}

		if (null != _fatalIntroDirecting)
		{
			_fatalIntroDirecting.OnOrientationChanged();
		}
	}

	/// <summary>
	/// Mutes sound effects, spawns each preload FX under the dummy parent and destroys it after
	/// PRELOAD_FX_DURATION. The previous sound setting comes back after the same delay, and the
	/// static flag blocks further preloads. Example: sound on -&gt; off for 2 seconds -&gt; on
	/// again.
	/// </summary>
	void StartPreloadFX()
	{
        bool workaroundFlag = SoundManager.instance.onSfx;
        SoundManager.instance.onSfx = false;
        string[] fxPreloadList = UILoadingBase.Instance.GetPreloadFXList(false);
		for (int i = 0; i < fxPreloadList.Length; ++i)
		{
			GameObject tempFx = PreloadFX(fxPreloadList[i]);
			
			if (tempFx != null)
			{
				Object.Destroy(tempFx, PRELOAD_FX_DURATION);
			}
		}

        StartCoroutine(CrtRestoreOnSfx(workaroundFlag));
		s_DidPreloadFX = true;
    }

    // 리스폰 중에 사운드가 반복적으로 등록되는 현상을 피하기 위함
    private IEnumerator CrtRestoreOnSfx(bool restore)
    {
        // Restores the value captured before StartPreloadFX muted sound effects.
        yield return new WaitForSeconds(PRELOAD_FX_DURATION);
        SoundManager.instance.onSfx = restore;
    }

	/// <summary>
	/// Loads every listed sound through PreloadSound.
	/// </summary>
	void StartPreloadSound()
	{
		string[] soundPreloadList = UILoadingBase.Instance.GetPreloadSoundList();
		
		for (int i = 0; i < soundPreloadList.Length; ++i)
		{
			PreloadSound(soundPreloadList[i]);
		}
	}
	
	/// <summary>
	/// Spawns the FX under the preload dummy parent with zero offset and unit scale. It disables
	/// every AudioSource in it, including ones on inactive children, and returns the object, or
	/// null when the load or the spawn fails.
	/// </summary>
	public GameObject PreloadFX(string fxpath)
	{
		GameObject fxObj = jRes.LoadData_FX<GameObject>(fxpath);
		if (fxObj != null)
		{
			Transform tempFx	= CameraController.game3d.CreateEffectDetail(fxObj, m_PreloadDummyParent.transform, 0.0f, 0.0f, 0.0f, Vector3.zero, 1.0f, 0, EFFECT_DUMMY.None, 0, string.Empty);
			if (tempFx != null)
			{
				AudioSource[] audioSourceArray = tempFx.GetComponentsInChildren<AudioSource>(true);
				if (audioSourceArray != null)
				{
					for (int j = 0; j < audioSourceArray.Length; ++j)
					{
						audioSourceArray[j].enabled = false;
					}
				}

				return tempFx.gameObject;
			}
		}
		return null;
	}

	public void PreloadSound(string soundpath)
	{
		jRes.LoadData_Sound<AudioClip>(soundpath);
	}


	/// <summary>
	/// Set by SetSessionExpired; decides whether finishing the first tutorial logs out instead of
	/// entering the village.
	/// </summary>
	bool m_isSessionExpired = false;
	public void SetSessionExpired()
	{
		m_isSessionExpired = true;
	}

	/// <summary>
	/// The signal finish handler starts the end-of-tutorial sequence as a coroutine.
	/// </summary>
	public override void OnSignalFinish()
	{
		StartCoroutine(OnFirstTutorialCompelte());
	}

	/// <summary>
	/// Pops the tutorial event script, fades out over 0.5 seconds, then restores the real player
	/// data before resetting to default characters and leaving the mode.
	/// </summary>
	IEnumerator OnFirstTutorialCompelte()
	{
		EventManager.Instance.LatentPopEventScript("New_TutorialDefaultCombat");

		yield return Overlay.instance.FadeOut(0.5f);

		ResetBattleTutorial();

		GameManager.instance.playerData.InitDefaultCharacterDatas();

		if( !m_isSessionExpired )
		{
			UILoadingBase.ignoreAskDownloadOnce = true;
			GameManager.instance.ChangeMode(GameManager.GameMode.VILLAGE);
		}
		else
		{
			GameManager.instance.LogOutAndGotoLogin(false);
		}
	}

	/// <summary>
	/// Loops forever with a one-second pause. While playing with no boss appearance and no loading
	/// UI, it requests the used memory and waits for the platform callback before the next pause.
	/// </summary>
	IEnumerator MissionCheckMemoryAsync()
	{
		while (true)
		{
			if (isReadyToPlay && !_isPlayingBossAppearDirecting && UILoadingBase.Instance == null)
			{
				bool isDone = false;
				long curMemory = 0;
				PlatformManager.DelegateGetMemory listener = (memSize) =>
				{
					curMemory = memSize;
					isDone = true;
				};

				PlatformManager.Instance.GetUsedMemory(listener);

				yield return new WaitUntil(() => isDone);
			}

			yield return new WaitForSeconds(1f);
		}
	}
	#endregion

    /// <summary>
    /// Lists allied player characters, leaving out the accompanying friend, whose defence or attack
    /// total exceeds MAX_TOTAL_ATK_POINT, and serialises them to JSON. Returns an empty string when
    /// none qualify. Example: with a limit of 5000, attack 5200 and defence 3000 qualifies.
    /// </summary>
    public string GetQuestClearActionLog()
    {
		List<QuestClearRankingCharacterData> rankingDataList = new List<QuestClearRankingCharacterData>();

		List<Actor> actorList = _teamManager.GetTeamActorList((int)TeamID.ALLY);
		for (int i = 0; i < actorList.Count; i++)
		{
			if (actorList[i].actorType == ActorType.PLAYER)
			{
				PlayerActor player = actorList[i] as PlayerActor;
				
				if( player == null){ continue; }

				if (player.characterData == null) { continue; }

				if (player == FriendManager.instance.accompanyFriend) { continue; } // NOTE: 원정대원은 제외

				int totalDef = UIHelper.instance.RefreshTotalDef(player, null, null, _cachedString);
				int totalAtk = UIHelper.instance.RefreshTotalAtk(player, null, null, _cachedString);

				if (totalDef > GameManager.instance.gameSetupTable.MAX_TOTAL_ATK_POINT || totalAtk > GameManager.instance.gameSetupTable.MAX_TOTAL_ATK_POINT)
				{
					QuestClearRankingCharacterData data = new QuestClearRankingCharacterData();
					data.CharacterGUID = (string)player.characterData.GUID;
					data.DefensivePoint = totalDef;
					data.OffensivePoint = totalAtk;
					rankingDataList.Add(data);
				}
			}
		}

		if (rankingDataList.Count > 0)
		{
			return Newtonsoft.Json.JsonConvert.SerializeObject(rankingDataList);
		}
		
		return string.Empty;
    }
	
	/// <summary>
	/// Filled by GetTrainingZoneSettingData from two comma-separated GeneralSetting strings;
	/// m_MonsterTrigger selects the area type the training monster spawns on.
	/// </summary>
	public struct TrainingZoneSettingData 
	{
		public string m_LevelName; // 맵 이름
		public string m_BGMName; // 배틀 배경음
		public string m_AMBName; // 배틀 배경음
		public string m_ZoneInfoName; // 웨이브등 존 셋팅 값
		
		public string m_MonsterId; // 테스트할 몬스터 아이디
		public int m_MonsterLevel; // 몬스터 레벨
		
		public string m_MonsterAI_Normal; // 일반공격시 몬스터 AI
		public string m_MonsterAI_Attack; // 몬스터 지정시 몬스터 AI
		
		public TriggerType m_MonsterTrigger; // 몬스터 나오는 위치
	}

	/// <summary>
	/// Filled by GetPvpZoneSettingData; InitDefault supplies every field when the setting string is
	/// too short.
	/// </summary>
	public struct PvpZoneSettingData
	{
		public string m_LevelName; // 맵 이름
		public string m_BGMName; // 배틀 배경음
		public string m_AMBName; // 배틀 배경음
		public string m_ZoneInfoName; // 웨이브 존 셋팅 값
		public float m_StartCutSceneTime; // 컷신 플레이 시간

		/// <summary>
		/// Fallback values used when the PVP setting string has fewer than five fields.
		/// </summary>
		public void InitDefault()
		{
			this.m_LevelName = "Promotion_01";
			this.m_BGMName = "BGM_Village";
			this.m_AMBName = MissionClearQuestModeController.AMB_NAME_INTRO_TUTORIAL;
			this.m_ZoneInfoName = "Info_PVP";
			this.m_StartCutSceneTime = 6f;
		}
	}

	//-----------------

	void CreatePVPInfo()
	{
		// Builds neighbour JSON for every character of both selected players, collects it in a new
		// PVPInfo and queues its bundles. Ally party positions start as list indexes and take the
		// local player's partyPosition where the same guid exists; enemies keep their list
		// indexes.
		PVPInfo currentPvpInfo = new PVPInfo();

		List<JsonNeighbor> asyncLoadJsonData = new List<JsonNeighbor>();

		var pvpPlayerData = ColosseumManager.Instance.selectPlayerData;

		for (int i=0; i<pvpPlayerData.CharacterData.Count; ++i)
		{
			var jsonData = StaticFunction.MakeJsonNeighbor(pvpPlayerData.PlayerData,
				pvpPlayerData.CharacterData[i], pvpPlayerData.EquipmentData, pvpPlayerData.AvatarData);
			asyncLoadJsonData.Add(jsonData);
			
			currentPvpInfo.allyCharacterJsonList.Add(jsonData);
			pvpPlayerData.CharacterData[i].PartyPos = i;
			
			CharacterData characterData = GameManager.instance.playerData.characterDataList.Find(x => x.guid == pvpPlayerData.CharacterData[i].GUID);
			if (characterData != null)
			{
				pvpPlayerData.CharacterData[i].PartyPos = characterData.partyPosition;
			}
		}

		
		pvpPlayerData = ColosseumManager.Instance.selectTargetPlayerData;
		
		for (int i=0; i<pvpPlayerData.CharacterData.Count; ++i)
		{
			var jsonData = StaticFunction.MakeJsonNeighbor(pvpPlayerData.PlayerData,
				pvpPlayerData.CharacterData[i], pvpPlayerData.EquipmentData, pvpPlayerData.AvatarData);
			asyncLoadJsonData.Add(jsonData);
			
			currentPvpInfo.enemyCharacterJsonList.Add(jsonData);
			pvpPlayerData.CharacterData[i].PartyPos = i;
		}

		if(null != UILoadingBase.Instance)
		{
			UILoadingBase.Instance.GetAssetBundleNames_MissionClearQuest (currentPvpInfo);
		}

		m_PVPInfo = currentPvpInfo;
	}

	/// <summary>
	/// Uses ally spawn areas 1000001..1000003 and enemy areas 2000001..2000003, so the zone must
	/// define all six. After spawning, each actor's id becomes its character guid.
	/// </summary>
	public void SpawnPlayers_UserPVP ()
	{
		PVPInfo currentPvpInfo = m_PVPInfo;

		Transform[] allyTransforms = new Transform[3];
		Transform[] enemyTransforms = new Transform[3];
		for (var i = 0; i < allyTransforms.Length; ++i)
		{
			var clearArea = GetGameArea(1000001 + i);
			allyTransforms[i] = clearArea.transform;
		}
		
		for (var i = 0; i < enemyTransforms.Length; ++i)
		{
			var clearArea = GetGameArea(2000001 + i);
			enemyTransforms[i] = clearArea.transform;
		}
		
		currentPvpInfo.Spawn (allyTransforms, enemyTransforms);
		
		List<Actor> actorList = GameManager.instance.currentGameModeController.teamManager.GetTeam((int)TeamID.ENEMY).actorList;

		for (var i = 0; i < actorList.Count; ++i)
		{
			var pc = actorList[i] as PlayerActor;
			pc.id = pc.characterData.guid;
		}

		PlayerActor player = null;
		List<Actor> allyActorList = GameManager.instance.currentGameModeController.teamManager.GetTeam((int)TeamID.ALLY).actorList;
		for (var i = 0; i < allyActorList.Count; ++i)
		{
			var ally = allyActorList[i] as PlayerActor;
			ally.id = ally.characterData.guid;

			// The ally at party position 0 becomes the controlled character with keyboard input
			// and the leader guid; with none, nobody gets input here.
			if (ally.characterData.partyPosition == 0)
			{
				player = ally;
			}
		}

		if (player != null)
		{
			ActorController playerController = player.actorController;
			
			player.controllerType = CharacterControllerType.PLAYER;
			CameraController.camera3d.SetLockOff();
			
			GameManager.instance.playerData.leaderCharacterGuid = player.id;

			CameraController.camera3d.ResetSpecialCameraProperty(Camera3DMove.ESpecialCam_Type.Skill);
			CameraController.camera3d.ChangePlayerCharacter();

			gameInputManager.Clear();
			gameInputManager.AddInput<KeyboardGameInput>(player, true);
			teamManager.SetPlayerControllerActor(player);
			MissionClearQuestHud.instance.SetArmyInfo();
		}

		m_PVPInfo = currentPvpInfo;
	}

	/// <summary>
	/// Starts every PVP AI through m_PVPInfo with an argument of 1, unlocks touch and marks the
	/// match started, which also lets the back button work.
	/// </summary>
	public void StartBattle_UserPVP( )
	{
		m_PVPInfo.ActiveAiAll (1f);
		
		GameUtility.LockTouch (false);

		m_PVPStart = true;
	}

	/// <summary>
	/// True after StartBattle_UserPVP; nothing shown sets it back to false.
	/// </summary>
	public bool IsPVPStarted()
	{
		return m_PVPStart;
	}
	
	public class PvpEditData {
		public string fileName;
		public List<string> allyKeyList;
		public List<string> enemyKeyList;
		public PVPProperty pvpProperty;
		public byte[] jsonUnicode;
	}
}
