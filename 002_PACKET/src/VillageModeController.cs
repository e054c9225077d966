/*
 * Runs the village mode. A loading coroutine sends a neighbor request to the server, loads bundles
 * and the village scene, then creates the player's characters and the NPCs listed in the zone-info
 * table. Update does nothing until _started is set. It then fires the begin step on the second
 * counted frame and the first-entry login sequence on the third. Neighbors are spawned later by a
 * throttled coroutine, live for a random lifetime, and are hidden or removed by UpdateUserLifeTime
 * and HideOtherUser. The remaining helpers share the area list and spawn transform built here:
 * bundle unloading, ranking upload, shop product-ID collection and area direction.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Valtevik.GameInput;


using GLog;

public class VillageModeController : BaseModeController
{
    #region Public value
    /// <summary>
    /// Holds the per-actor input objects. InitInput registers them, ChangeMainCharacter switches
    /// which one is active, Update ticks them and OnDestroy clears them.
    /// </summary>
    private Valtevik.GameInput.GameInputManager _gameInputManager = new Valtevik.GameInput.GameInputManager();

    public Valtevik.GameInput.GameInputManager gameInputManager
    {
        get { return _gameInputManager; }
    }
    #endregion

    #region private value
    private const int mainClassCount = 4;
    private const int subClassCount = 3;

    /// <summary>
    /// Default scene name. Start overwrites it through SCENE_NAME with the name picked by
    /// GetVillageSceneName.
    /// </summary>
    private static string s_SceneName = "A00_Zone_01";
    /// <summary>
    /// Localization key of a one-off notice. CallNoticePopup shows it after the village begins and
    /// then empties it, so setting it beforehand queues exactly one popup.
    /// </summary>
    public static string noticeLocalizeKey = string.Empty;

    /// <summary>
    /// Frame counter for the begin sequence. -1 means idle; Start sets 0 and Update counts up,
    /// firing OnBeginVillage at 2 and HandleFirstEnterVillage at 3, then going back to -1.
    /// </summary>
    private int _updateCount = -1;
    /// <summary>
    /// Set when bundle downloads failed in Start. From then on, Update returns right after
    /// base.Update and the village never begins.
    /// </summary>
    private bool _isLoadingError = false;
    /// <summary>
    /// True from just before SendLoadNeighbor until OnRecvLoadNeighbor runs, whether the reply
    /// succeeded or failed. Start waits on it before setting _started.
    /// </summary>
    private bool _processLoadNeighbor = false;
    /// <summary>
    /// Neighbor list from the server. It is trimmed to the option's user count, handed to the
    /// spawner, then set to null so it is consumed once.
    /// </summary>
    private List<JsonNeighbor> _receivedJsonNeighborList = null;


    // 게임의 첫 시작. 베이스캠프에 처음 진입
    bool m_isFirstEnterVillage = false;

    /// <summary>
    /// Set in OnDestroy. The neighbor spawn coroutine checks it between waits and loads, and stops
    /// spawning when it is set.
    /// </summary>
    bool m_closingVillage = false;
    /// <summary>
    /// True only while the spawn coroutine loads and creates one neighbor.
    /// CanUnloadCharacterBundles refuses during that window.
    /// </summary>
    bool m_isSpawningNeighbor = false;
    bool m_shownNoticeWebView = false;
    GameObject m_DarkLairPreviewBaseObject = null;
    /// <summary>
    /// Set once the spawn coroutine has processed the whole list. After that, unloading is allowed
    /// regardless of m_isSpawningNeighbor.
    /// </summary>
    bool m_completedSpawnNeighbors = false;

    /// <summary>
    /// Request raised by RequestToReopenAdvertisement. Update honors it only after the begin
    /// sequence, with the home window shown and no tutorial widget active.
    /// </summary>
    bool m_needToReopen_Advertisement = false;

    /// <summary>
    /// Resource path of the zone-info prefab. Start reads NPC assets from it and GetSpawnTrans
    /// instantiates it for spawn points.
    /// </summary>
    string m_zoneInfoName = null;

    /// <summary>
    /// One-shot hook. When SetDontRemoveLoadingSceneOnBegin was called, OnBeginVillage runs this
    /// instead of removing the loading scene, then clears both fields.
    /// </summary>
    System.Action m_delegateOnBeginCallback = null;
    bool m_dontRemoveLoadingSceneOnBegin = false;
    /// <summary>
    /// Areas under the spawn transform. CreateUserCharacters fills it, and CreateUserCharacter and
    /// GetGameArea index into it; _areaIndexList holds the positions of its entries with ID 10–99.
    /// </summary>
    private List<GameArea> _gameAreaList;
    /// <summary>
    /// Countdown to the next timer cycle, re-armed with a random value from UserCreateTimerRange.
    /// </summary>
    private float _createUserRemainTime = 0.0f;

    /// <summary>
    /// Seconds between timer cycles, with x as the minimum and y as the maximum.
    /// </summary>
    private Vector2 UserCreateTimerRange = new Vector2(15.0f, 35.0f);
    /// <summary>
    /// Seconds a neighbor stays before UpdateUserLifeTime removes it. Lifetimes at or above y are
    /// not counted down.
    /// </summary>
    private Vector2 UserLifeTimeRange = new Vector2(3000.0f, 6000.0f);

    /// <summary>
    /// Parallel to _userActorLifeTimeList: entry i there is the remaining life of entry i here, so
    /// both lists must be added to and removed from together.
    /// </summary>
    private List<PlayerActor> _userActorList = new List<PlayerActor>();
    private List<float> _userActorLifeTimeList = new List<float>();
    private List<int> _areaIndexList = new List<int>();

    /// <summary>
    /// Seconds the leader has stood idle. Once this passes 10, UpdateIdleMotion plays a social
    /// action.
    /// </summary>
    private float _idleTimer = 0.0f;
    /// <summary>
    /// Current hide state of neighbors. Neighbors created while it is true start inactive and get
    /// no spawn effect.
    /// </summary>
    private bool _hideUserState = false;
    private bool _IsActorIdleMotionUpdate = true;
    /// <summary>
    /// Pool of idle gestures; PlaySocialAction picks one of the four uniformly.
    /// </summary>
    private ActionKind[] _socialActionKind = new ActionKind[]
    {
        ActionKind.EVENT_01,
        ActionKind.EVENT_02,
        ActionKind.EVENT_03,
        ActionKind.EVENT_04
    };

    /// <summary>
    /// Smith directing prefab, loaded by LoadSmithDirecting and dropped by ClearSmithDirecting.
    /// </summary>
    GameObject _smithPrefab = null;

    /// <summary>
    /// Number of shop-info replies still pending. CheckUnifinishedTransactions acts only when it
    /// reaches zero.
    /// </summary>
    int m_shopInfoCount = 0;

    /// <summary>
    /// Root of the instantiated zone-info prefab, or GameManager's transform if the prefab failed
    /// to load. Set by GetSpawnTrans.
    /// </summary>
    Transform _spawnTrans = null;
    GameAreaDirection _areaDirection = null;

    /// <summary>
    /// Reused buffer passed to both stat calculations in SendRankingInfo.
    /// </summary>
    StringBuilder _cachedString = new StringBuilder();
    #endregion

   /// <summary>
   /// Makes Start load the village scene even when it is already the active scene. Start clears it
   /// after loading.
   /// </summary>
   public static bool forceLoadMap { get; set; }
   /// <summary>
   /// One-shot flag. The next Start prepares the loading scene without unloading bundles and clears
   /// the flag right there.
   /// </summary>
   public static bool ignoreUnloadAssetBundleOnce { get; set; }

    public static string SCENE_NAME
    {
        get { return s_SceneName; }
        private set { s_SceneName = value; }
    }

    /// <summary>
    /// NPC instances made by CreateNpcs. HideOtherUser toggles them and DestoryVillageNpcs destroys
    /// them.
    /// </summary>
    List<GameObject> m_VillageNpcList = new List<GameObject>();

    protected override void Awake()
    {
        base.Awake();
        // Restores TimerManager's reset time scale before any village logic runs.
        TimerManager.instance.ResetTimeScale();
    }

    /// <summary>
    /// Stage chapter UI instance, kept inactive under the persistent actor parent. Start destroys
    /// the previous one and rebuilds it only when the last main window was the normal quest stage.
    /// </summary>
    public GameObject cachedChpaterObject { get; set; }

    /// <summary>
    /// Entry coroutine, and its order matters. The neighbor request goes out before loading so it
    /// runs in parallel. Assets load before the scene. Characters need camera3d to exist. NPCs need
    /// the leader for LookAtTarget, and input needs the created actors. _started is set only after
    /// the neighbor reply, which is what lets Update start counting.
    /// </summary>
    IEnumerator Start()
    {
        StaticFunction.IgnoreBackButton = false;
        // Touch stays locked until OnBeginVillage, or until the download-error exit below unlocks
        // it.
        GameUtility.LockTouch(true);

        if (MonsterSpawnManager.instance)
        {
            // Removes the MonsterSpawnManager instance left over from the previous mode before the
            // village loads.
            Destroy(MonsterSpawnManager.instance);
        }

        bool unloadAssetBundle = true;
        if (ignoreUnloadAssetBundleOnce)
        {
            unloadAssetBundle = false;
            ignoreUnloadAssetBundleOnce = false;
        }

        //sky_box 경우 워드맵에서도 하늘이 보여서 같이 묶어둠
        if (GameManager.IsUsingBundle() && !ABDownloader.Instance.IsBundleLoaded("sky_box.unity3d"))
        {
            // Loaded before the loading scene is prepared, and only if the bundle is not already
            // loaded.
            yield return ABDownloader.Instance.LoadBundleAsync("sky_box.unity3d");
        }

        yield return GameUtility.PrepareLoadingScene(unloadAssetBundle);
        yield return Overlay.instance.FadeIn();

        // Set before sending so a fast reply cannot clear the flag before the wait below looks at
        // it.
        _processLoadNeighbor = true;
        SendLoadNeighbor();

        string zoneInfoName;
        // Scene and zone info are chosen from the event schedule and stored for loading and
        // spawning.
        string villageSceneName = GetVillageSceneName(out zoneInfoName);
        SCENE_NAME = villageSceneName;
        m_zoneInfoName = zoneInfoName;

        // add scene(level) to load
        if (GameManager.instance.useBundleMap && ABDownloader.Instance.IsLevelExistInAssetBundle(villageSceneName) == true)
        {
            // The scene is queued with the other assets only when it is packaged in a bundle;
            // otherwise it is loaded from the build further down.
            UILoadingBase.Instance.AddAssetNameToLoad(villageSceneName);
        }

        // Queues everything the village needs from bundles: loaded character and icon bundles,
        // bundles for each owned character, effect bundles, NPC prefabs named by the zone info,
        // BGM, the map indicator effect, voice, UI bundles and the book prefab.
        if (GameManager.IsUsingBundle())
        {
            var abnames = ABDownloader.Instance.GetLoadedCharacterAssetBundleNames();
            for (int i = 0; i < abnames.Count; i++)
            {
                UILoadingBase.Instance.AddBundleNameToLoad(abnames[i]);
            }

            var abnames_icon = ABDownloader.Instance.GetLoadedCharacterIconAssetBundleNames();
            for (int i = 0; i < abnames_icon.Count; i++)
            {
                UILoadingBase.Instance.AddBundleNameToLoad(abnames_icon[i]);
            }

            for (int i = 0; i < GameManager.instance.playerData.characterDataList.Count; ++i)
            {
                var characterData = GameManager.instance.playerData.characterDataList[i];
                UILoadingBase.Instance.GetAssetBundleName_CharacterData(characterData, null);
            }

            UILoadingBase.Instance.AddBundleNameToLoad("fx_directing.unity3d", true);
            UILoadingBase.Instance.AddBundleNameToLoad("fx_game.unity3d", true);
            UILoadingBase.Instance.AddBundleNameToLoad("fx_ui.unity3d", true);
            UILoadingBase.Instance.AddBundleNameToLoad("fx_share.unity3d", true);

            // add all npc character assetbundles in zone info to load
            GameObject zoneInfoPrefab = jRes.LoadData<GameObject>(m_zoneInfoName, "None");

            // The prefab is loaded here only to read its areas; GetSpawnTrans instantiates it
            // later. Areas above ID 100 carry NPC table IDs, the same rule CreateNpcs uses, and
            // IDs without table data are skipped.
            List<GameArea> gameAreaList = GameUtility.GetComponentsInChildren<GameArea>(zoneInfoPrefab.transform);
            for (int i = 0; i < gameAreaList.Count; i++)
            {
                if (gameAreaList[i] != null && gameAreaList[i].ID > 100)
                {
                    NpcData npcData = TableManager.instance.GetTable<NpcTable>().GetNpcData((int)(gameAreaList[i].ID));
                    if (npcData == null)
                    {
                        continue;
                    }
                    
                    UILoadingBase.Instance.AddAssetNameToLoad(npcData.npcPrefab);
                }
            }

            // Add BGM assets
            var bgmPath = SoundManager.instance.GetBgmPath("BGM_Village");
            UILoadingBase.Instance.AddAssetNameToLoad(bgmPath);

            UILoadingBase.Instance.AddAssetNameToLoad_FX("FX/FX_Prefab/UI/Map_Indicator", "villageeffect");

            UILoadingBase.Instance.AddBundleNameToLoad("sound_voice_common.unity3d");

            UILoadingBase.Instance.AddUIBundles();
            UILoadingBase.Instance.AddAssetNameToLoad("Units/ETC/AdvancementBook/AdvancementBook");
        }

        // Loading starts only after everything is queued. The wait below polls IsDone every frame.
        UILoadingBase.Instance.StartToLoad();

        yield return new WaitUntil(() =>
        {
            return UILoadingBase.Instance.IsDone();
        });

        // 월드맵으로 이동할 때 캐싱했다가 지운 튜토리얼2의 챕터1로 다시 복구
        if (cachedChpaterObject != null)
        {
            Destroy(cachedChpaterObject);
        }
        cachedChpaterObject = null;
        //  최초 진입시 이런 상황 나타남.
        if ( WindowManager.instance.GetLastMainWindowID() == E_MAIN_WINDOW_ID.MW_NORMAL_QUEST_STAGE )
        {
            // Only a positive chapter ID gets a prefab. A value of 0 or less leaves
            // cachedChpaterObject null.
            int chapterID = WindowStage.SelectChapterID;
            if (chapterID > 0)
            {
                GameObject stagePrefab 
                    = jRes.LoadData<GameObject>(string.Format("UI/M4_UI/StageInfo/Chapter{0}", chapterID), "None");
                cachedChpaterObject = Instantiate<GameObject>(stagePrefab);
                cachedChpaterObject.SetActive(false);
                cachedChpaterObject.name = stagePrefab.name;
                cachedChpaterObject.transform.parent = GameManager.instance.dontDestroyActorsParent;
            }
        }
        // 여기까지 월드맵으로 이동할 때 캐싱했다가 지운 튜토리얼2의 챕터1로 다시 복구

        // for memory
        jRes.LoadData_FX<GameObject>("FX/FX_Prefab/Non_Player/share/NPC_Share_SpawnFX_02");
        
        // Checked after loading. On error the coroutine ends before _updateCount is armed, and
        // _isLoadingError keeps Update idle.
        if ( GameManager.IsUsingBundle() && ABDownloader.Instance.HaveDownloadingError() )
        {
            UILoadingBase.Instance.ShowDownloadError_Village();
            _isLoadingError = true;
            GameUtility.LockTouch(false);
            yield break;
        }

        // Arms the begin sequence. Update advances it only after _started is set below.
        _updateCount = 0;

        // load scene(level)
        if (SceneManager.GetActiveScene().name != villageSceneName || forceLoadMap == true)
        {
            // Reached only when the active scene differs or forceLoadMap is set. Bundled scenes
            // load through the downloader, others from the build.
            if (GameManager.instance.useBundleMap && ABDownloader.Instance.IsLevelExistInAssetBundle(villageSceneName) == true)
            {
                yield return ABDownloader.Instance.LoadLevelAsync(villageSceneName);
            }
            else
            {
                yield return SceneManager.LoadSceneAsync(villageSceneName);
            }
        }
        // The HUD scene is added on top of the village scene without replacing it.
        SceneManager.LoadScene("VillageHudScene", LoadSceneMode.Additive);
        forceLoadMap = false;
        UILoadingBase.Instance.DisableAudioListener();
        LetterBox.instance.Refresh();

        // Instantiates the zone info. The same root is kept in _spawnTrans for NPC and neighbor
        // areas.
        Transform spawnTrans = GetSpawnTrans();

        SoundManager.instance.PlayBGMVillage();
        // Resets leader selection to the main character before the characters are created.
        GameManager.instance.playerData.selectedCharacterGuid = GameManager.instance.playerData.mainCharacterGUID;

        // Character creation and camera init need camera3d, which exists only once the scene is
        // up.
        yield return new WaitUntil(() =>
        {
            return CameraController.camera3d != null;
        });
        GameManager.instance.playerData.CreateCharacters((int)TeamID.ALLY, spawnTrans);

        // 카메라 처음 등장 연출 개선
        CameraController.camera3d.InitCamera(CameraPropertyManager.CameraType.ARMY_FOCUS);

        // Must follow CreateCharacters because NPCs flagged LookAtTarget aim at the leader's
        // transform.
        CreateNpcs(_spawnTrans);

        InitInput();

        // Waits for OnRecvLoadNeighbor. It clears the flag on failure too, so an error reply does
        // not stall entry.
        yield return new WaitUntil(() =>
        {
            return !_processLoadNeighbor;
        });

        _started = true;

        // Lets one frame pass before touch effects are configured.
        yield return null;
        if (null != ScreenTouchEffect.Instance)
        {
            ScreenTouchEffect.Instance.SetResolutionFactor();
            ScreenTouchEffect.Instance.IsEnabled = true;
        }

        SoundManager.instance.Set3DSoundVariables(true);

        _IsActorIdleMotionUpdate = true;

        Popup_MergedRecover.isEnterByTutorial = false;

        if (GameManager.IsUsingBundle())
        {
            // Drops the bundle keep-in-memory override now that the village is up.
            ABDownloader.Instance.ClearOverrideKeepLoadedResourcesInMemory();
        }
    }

    /// <summary>
    /// Finds the preview object by scene path and caches it. A failed find stays null and is
    /// retried on the next call.
    /// </summary>
    public GameObject GetDarkLairPreviewBaseObject()
    {
        if (m_DarkLairPreviewBaseObject == null)
        {
            m_DarkLairPreviewBaseObject = GameObject.Find("Scene_Asset/DarkLairView");
        }
        return m_DarkLairPreviewBaseObject;
    }

    public void SetDarkLairPreviewActive(bool active)
    {
        GameObject previewBaseObject = GetDarkLairPreviewBaseObject();
        if (previewBaseObject != null)
        {
            previewBaseObject.SetActive(active);
        }
    }

    /// <summary>
    /// Adds the bundle holding an asset to the list once. Nothing is added when bundles are off,
    /// the path is empty, or the asset belongs to no bundle.
    /// </summary>
    void AddToBundleNameList(string path, List<string> bundleList)
    {
        if (GameManager.IsUsingBundle() == false) return;

        if (String.IsNullOrEmpty(path))
            return;

        string bundleName = ABDownloader.Instance.GetAssetBundleNameOfAsset(path);
        if (String.IsNullOrEmpty(bundleName))
        {
            return;
        }
        
        if (bundleList.Contains(bundleName) == false)
        {
            bundleList.Add(bundleName);
        }

    }
    /// <summary>
    /// Spawns the received neighbors. With spawnAllAtOnce false, it gathers bundle names for the
    /// preload character list, trims the neighbor list, unloads those bundles and starts the
    /// throttled spawn coroutine. It then sets the list to null so it is consumed once.
    /// </summary>
    void StartSpawnNeighbor()
    {
        var spawnAllAtOnce = false;
        if (spawnAllAtOnce)
        {
            if (_receivedJsonNeighborList != null)
            {
                int maxCharacterCount = OptionManager.instance.villageUserCount;
                if (_receivedJsonNeighborList.Count > maxCharacterCount)
                {
                    _receivedJsonNeighborList.RemoveRange(maxCharacterCount, _receivedJsonNeighborList.Count - maxCharacterCount);
                }
                CreateUserCharacters_All(_spawnTrans, _receivedJsonNeighborList);
                _receivedJsonNeighborList = null;
            }

            for (int i = 0; i < _userActorList.Count; i++)
            {
                if (_userActorList[i].actorController == null) continue;

                _userActorList[i].actorController.gameObject.SetActive(true);
                _userActorList[i].actorController.actor.actorAi.ActiveAI();
                _userActorList[i].actorController.SetAnimation(ActionKind.IDLE, 0);
            }

            UnloadCharacterBundles(false);
            m_completedSpawnNeighbors = true;
        }
        else
        {
            var preloadCharacterNames = GetPreloadCharacterPrefabList(true);
            List<string> bundleList = new List<string>();
            List<string> bundleNameList = new List<string>();

            for (int i = 0; i < preloadCharacterNames.Count; i++)
            {
                AddToBundleNameList(preloadCharacterNames[i], bundleNameList);
            }
            
            if (_receivedJsonNeighborList != null)
            { 
                int maxCharacterCount = OptionManager.instance.villageUserCount;
                if (_receivedJsonNeighborList.Count > maxCharacterCount)
                {
                    // Keeps the first villageUserCount neighbors. For example, 12 received with a
                    // limit of 8 gives RemoveRange(8, 4) and leaves 8; a list at or under the
                    // limit is left untouched.
                    _receivedJsonNeighborList.RemoveRange(maxCharacterCount, _receivedJsonNeighborList.Count - maxCharacterCount);
                }
            }
            // Runs even when no neighbor list arrived.
            UnloadBundlesOfList(bundleNameList);
            if (_receivedJsonNeighborList != null)
            {
                CreateUserCharacters(_spawnTrans, _receivedJsonNeighborList);
                _receivedJsonNeighborList = null;
            }
        }
    }

    /// <summary>
    /// Unloads each listed bundle that is currently loaded and skips the others. The log line is
    /// written even when bundles are off.
    /// </summary>
    public void UnloadBundlesOfList(List<string> bundleList)
    {
        if (GameManager.IsUsingBundle())
        {
            for (int i = 0; i < bundleList.Count; ++i)
            {
                string bundleName = bundleList[i];
                if (ABDownloader.Instance.IsBundleLoaded(bundleName))
                {
                    ABDownloader.Instance.UnloadAssetBundle(bundleName);
                }
            }
        }
        GLog.Debug.Log("#### UnloadBundlesOfList");
    }

    /// <summary>
    /// Unloading is refused only while a neighbor is in the middle of spawning. It is allowed once
    /// all neighbors are done or while none is loading.
    /// </summary>
    public bool CanUnloadCharacterBundles()
    {
        if (m_completedSpawnNeighbors)
        {
            return true;
        }
        if (m_isSpawningNeighbor)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// With armyOnly, only bundles whose name starts with army_ are unloaded (IndexOf returns 0 for
    /// those). Without it, every loaded character bundle is unloaded.
    /// </summary>
    public void UnloadCharacterBundles(bool armyOnly)
    {
        if (GameManager.IsUsingBundle())
        {
            System.Collections.Generic.List<string> abnames = ABDownloader.Instance.GetLoadedCharacterAssetBundleNames();

            for (int i = 0; i < abnames.Count; ++i)
            {
                string bundleName = abnames[i];
                if(armyOnly == false || bundleName.IndexOf("army_") == 0)
                {
                    if (ABDownloader.Instance.IsBundleLoaded(bundleName))
                    {
                        ABDownloader.Instance.UnloadAssetBundle(bundleName);
                    }
                }
            }
        }
        GLog.Debug.Log("#### UnloadCharacterBundles");
    }

    /// <summary>
    /// Counterpart of UnloadCharacterBundles with the same army_ filter. Each listed bundle that is
    /// not loaded but still has a handle is reloaded, one after another.
    /// </summary>
    public IEnumerator ReloadCharacterBundles(bool armyOnly)
    {
        if (GameManager.IsUsingBundle())
        {
            System.Collections.Generic.List<string> abnames = ABDownloader.Instance.GetLoadedCharacterAssetBundleNames();

            for (int i = 0; i < abnames.Count; ++i)
            {
                string bundleName = abnames[i];
                if (armyOnly == false || bundleName.IndexOf("army_") == 0)
                {
                    if (!ABDownloader.Instance.IsBundleLoaded(bundleName))
                    {
                        string error = string.Empty;
                        var bundle = ABDownloader.Instance.GetLoadedAssetBundle(bundleName, out error);
                        if (bundle != null)
                        {
                            yield return bundle.ReloadAsync();
                        }
                    }
                }
            }
        }
        GLog.Debug.Log("#### ReloadCharacterBundles");
    }

    /// <summary>
    /// Unloads every currently loaded character icon bundle.
    /// </summary>
    public void UnloadIconBundles()
    {
        if (GameManager.IsUsingBundle())
        {
            System.Collections.Generic.List<string> abnames = ABDownloader.Instance.GetLoadedCharacterIconAssetBundleNames();

            for (int i = 0; i < abnames.Count; ++i)
            {
                string bundleName = abnames[i];
                if (ABDownloader.Instance.IsBundleLoaded(bundleName))
                {
                    ABDownloader.Instance.UnloadAssetBundle(bundleName);
                }
            }
        }
        GLog.Debug.Log("#### UnloadIconBundles");
    }

    /// <summary>
    /// Unloads every currently loaded UI bundle reported by the downloader.
    /// </summary>
    public void UnloadUIBundles()
    {
        if (GameManager.IsUsingBundle())
        {
            System.Collections.Generic.List<string> abnames = ABDownloader.Instance.GetLoadedUIAssetBundleNames();

            for (int i = 0; i < abnames.Count; ++i)
            {
                string bundleName = abnames[i];
                if (ABDownloader.Instance.IsBundleLoaded(bundleName))
                {
                    ABDownloader.Instance.UnloadAssetBundle(bundleName);
                }
            }
        }
        GLog.Debug.Log("#### UnloadUIBundles");
    }

    /// <summary>
    /// Loads each neighbor prefab that is not yet loaded, one at a time, then hands off to
    /// StartSpawnNeighbor. Needs _receivedJsonNeighborList to be non-null.
    /// </summary>
    IEnumerator PostBeginVillageAsync()
    {
        for (int i = 0; i < _receivedJsonNeighborList.Count; i++)
        {
            string path = PlayerActor.GetPlayerActorPrefabNameOfJsonNeighbor(_receivedJsonNeighborList[i]);
            if (!jRes.IsDataLoaded(path, "Equip"))
            {
                yield return jRes.LoadDataAsync<GameObject>(path, "Equip");
            }
        }
        GLog.Debug.Log("#### Load Neighbor prefab Done");
        StartSpawnNeighbor();
    }

    /// <summary>
    /// Delays the mail refresh and the notice popup by 0.3 seconds. Invoke calls them by method
    /// name, so renaming either method silently stops the call.
    /// </summary>
    void PostBeginVillage()
    {
        Invoke("CallUpdateMailList", 0.3f);
        Invoke("CallNoticePopup", 0.3f);
    }

    void CallUpdateMailList()
    {
        if (VillageHud.instance != null)
            VillageHud.instance.UpdateMailList();
    }

    void CallNoticePopup()
    {
        if (!string.IsNullOrEmpty(noticeLocalizeKey))
        {
            PopupManager.instance.ShowOnebuttonPopupLocalized(string.Empty, noticeLocalizeKey, "GameUI_Common_Ok");
            noticeLocalizeKey = string.Empty;
        }
    }

    /// <summary>
    /// Runs once, on the second counted Update frame. It starts neighbor spawning and clears
    /// popups, then removes the loading scene or runs the stored callback instead. It unlocks
    /// touch, fires the village window event, schedules the deferred calls, uploads ranking and
    /// releases unused assets.
    /// </summary>
    void OnBeginVillage()
    {
        StartSpawnNeighbor();

        if (PopupManager.instance != null)
        {
            PopupManager.instance.ClearAll();
        }

        if(m_dontRemoveLoadingSceneOnBegin == false)
        {
            if (UILoadingBase.Instance != null)
            {
                UILoadingBase.Instance.RemoveLoadingScene();
            }
        }
        else if(m_delegateOnBeginCallback != null)
        {
            m_delegateOnBeginCallback();
        }
        // Both are reset so the next entry removes the loading scene again unless asked otherwise.
        m_dontRemoveLoadingSceneOnBegin = false;
        m_delegateOnBeginCallback = null;

        GameUtility.LockTouch(false);
        EventManager.Instance.TriggerWindowEnter((int)eWindowType.WT_VILLAGE); 

        PostBeginVillage();
        SendRankingInfo();
        VillageHud.instance.OnBeginVillageHud();

        GameManager.instance.RequestToUnloadUnusedAssets();
    }

    /// <summary>
    /// Takes effect only if called before OnBeginVillage runs for the current entry.
    /// </summary>
    public void SetDontRemoveLoadingSceneOnBegin(System.Action onBeginCallback)
    {
        m_dontRemoveLoadingSceneOnBegin = true;
        m_delegateOnBeginCallback = onBeginCallback;
    }

    /// <summary>
    /// Sends the account level as an analytics event. HandleFirstEnterVillage calls it only when
    /// the notice is due for a new day.
    /// </summary>
    void MetapsRecordOncePerDay()
    {
        PlayerData playerData = GameManager.instance.playerData;
        if (playerData == null) return;

        MetapsAnalyticsScript.TrackEvent("AccountLevel", playerData.accountLevel.ToString());
    }

    /// <summary>
    /// Runs on the third counted frame, and only after SetFirstEnterVillage. It decides whether the
    /// notice web view is due today, runs the login UI chain, and for one auth type requests both
    /// shop infos.
    /// </summary>
    void HandleFirstEnterVillage()
    {
        if (m_isFirstEnterVillage)
        {
            m_isFirstEnterVillage = false;

            // For removing VillagePrologueCamera
            PlayerPrefs.SetInt("IntroPrologue", 1);

            WindowDarkLairMain.InitFirstNoticeOpenDarkLair();

            // Server login time stored when the notice was last shown. An empty value means it was
            // never shown, so the notice is due.
            string timeNoticeWebViewString = PlayerPrefs.GetString("TimeNoticeWebView", string.Empty);
            bool timeValid = false;

            string nowTimeStr = EventManager.s_lastServerLoginTimeStr;
            // The notice is due only if both times parse and their DayOfYear differ, e.g. 120
            // versus 121. Equal day numbers or a parse failure leave timeValid false.
            if (!string.IsNullOrEmpty(timeNoticeWebViewString))
            {
                DateTime timeNoticeWebViewDate;
                DateTime nowTimeDate;

                if (DateTime.TryParse(timeNoticeWebViewString, out timeNoticeWebViewDate))
                {
                    if (DateTime.TryParse(nowTimeStr, out nowTimeDate))
                    {
                        if (timeNoticeWebViewDate.DayOfYear != nowTimeDate.DayOfYear)
                        {
                            timeValid = true;
                        }
                    }
                }
            }
            else
            {
                timeValid = true;
            }

            if (timeValid)
            {
                MetapsRecordOncePerDay();
            }

            m_shownNoticeWebView = timeValid;
            HandleLoginUISequence(timeValid, WindowAttendance.needShowAttendance, WindowFullScreenAd.needShowAd);

            if (PlatformManager.Instance.GetAuthType() == PlatformManager.EAuthType.AUTH_GALNOVO)
            {
                // Two replies are expected. Each Recv callback decrements this, and whichever
                // arrives second lets CheckUnifinishedTransactions do its work.
                m_shopInfoCount = 2;
                MetaNetworkManager.SendPackageShopInfo(RecvPackageShopInfo);
                MetaNetworkManager.SendDiaShopInfo(RecvDiaShopInfo);
            }
        }
    }

    /// <summary>
    /// Shows at most one item, in priority order: notice, then attendance, then advertisement.
    /// Showing the notice stores the current server login time, so the day check skips it until the
    /// day changes.
    /// </summary>
    public void HandleLoginUISequence(bool bShowNoticeWebView, bool bShowAttendance, bool bShowAd)
    {
        if (bShowNoticeWebView)
        {
            // 2015-09-25. PlayerPrefs 에서 string key 로 DateTime 키값으로 바꿔서 저장.
            string nowTimeStr = EventManager.s_lastServerLoginTimeStr;
            PlayerPrefs.SetString("TimeNoticeWebView", nowTimeStr);

            VillageHud.instance.OnShowNotice();
        }
        else if (bShowAttendance)
        {
            WindowHome.LoginShowAttendanceWindow();
        }
        else if (bShowAd)
        {
            FirstLogin_TryToShowAdvertisement();
        }
    }

    /// <summary>
    /// Does nothing during application shutdown. Otherwise it marks the village as closing so the
    /// spawn coroutine stops at its next check, then destroys NPCs, removes all team actors and
    /// clears input.
    /// </summary>
    protected override void OnDestroy()
    {
        if (GameManager.isShuttingDown)
        {
            return;
        }

        base.OnDestroy();

        m_closingVillage = true;
        StopCoroutine("CreateUserCharacters");

        DestoryVillageNpcs();

        _teamManager.RemoveAllActorObjects();
        _gameInputManager.Clear();
    }

    /// <summary>
    /// Nothing village-specific runs before _started or after a loading error. Starting from
    /// _updateCount 0: frame one makes 1, frame two makes 2 and begins the village, and frame three
    /// makes 3, handles first entry and parks the counter at -1.
    /// </summary>
    protected override void Update()
    {
        base.Update();

        if (_started == false)return;
        if (_isLoadingError == true) return;

        _gameInputManager.Update();

        UpdateUserCharacter();

        if (0 <= _updateCount)
        {
            _updateCount++;

            if (_updateCount == 2)
            {
                OnBeginVillage();
            }

            // 하는 일: 출석, 광고, 위기의 다크로어 + 공지 웹뷰
            if (_updateCount == 3)
            {
                HandleFirstEnterVillage();

                _updateCount = -1;
            }
        }
        else
        {
            // After the begin sequence, a pending reopen request is retried every frame until the
            // home window is shown and no tutorial widget is active.
            if (m_needToReopen_Advertisement == true)
            {
                if (WindowManager.instance.IsHome() == false) return;
                if (GameManager.instance.IsTutorialWidgetActive() == true) return;
                
                m_needToReopen_Advertisement = false;

                WindowFullScreenAd wndAd = WindowManager.instance.GetWindow<WindowFullScreenAd>();
                wndAd.Show();
            }
        }
    }

    /// <summary>
    /// Registers input for each ally character: touch on Android and iPhone players, keyboard
    /// elsewhere. The PLAYER actor gets active input and COMRADE actors get inactive input, so
    /// ChangeMainCharacter can switch between them later.
    /// </summary>
    void InitInput()
    {
        List<Actor> listActor = _teamManager.GetTeamActorList((int)TeamID.ALLY);
        if (listActor != null)
        {
            for (int i = 0; i < listActor.Count; ++i)
            {
                Actor actor = listActor[i];
                if (actor.actorType == ActorType.CHARACTER)
                {
                    if (actor.controllerType == CharacterControllerType.PLAYER)
                    {
                        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
                        {
                            _gameInputManager.AddInput<TouchGameInput>(listActor[i], true);
                        }
                        else
                        {
                            _gameInputManager.AddInput<KeyboardGameInput>(listActor[i], true);
                        }
                    }
                    else if (actor.controllerType == CharacterControllerType.COMRADE)
                    {
                        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
                        {
                            _gameInputManager.AddInput<TouchGameInput>(listActor[i], false);
                        }
                        else
                        {
                            _gameInputManager.AddInput<KeyboardGameInput>(listActor[i], false);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Swaps the leader. The old one is hidden and made COMRADE; the new one is shown, made PLAYER,
    /// stopped and moved to the old one's position and rotation. The camera and input then follow,
    /// and an unknown GUID changes nothing.
    /// </summary>
    public void ChangeMainCharacter(CharacterKeyType leaderCharacterGUID)
    {
        PlayerActor newLeaderPlayerActor = teamManager.GetPlayerActor((int)TeamID.ALLY, leaderCharacterGUID);
        if (newLeaderPlayerActor == null)
            return;

        PlayerActor currentLeaderPlayerActor = teamManager.GetPlayerControllerActor();

        currentLeaderPlayerActor.actorController.gameObject.SetActive(false);
        newLeaderPlayerActor.actorController.gameObject.SetActive(true);

        currentLeaderPlayerActor.controllerType = CharacterControllerType.COMRADE;
        newLeaderPlayerActor.controllerType = CharacterControllerType.PLAYER;

        newLeaderPlayerActor.actorController.RunEnd();

        newLeaderPlayerActor.actorController.transform.position = currentLeaderPlayerActor.actorController.transform.position;
        newLeaderPlayerActor.actorController.transform.rotation = currentLeaderPlayerActor.actorController.transform.rotation;

        CameraController.camera3d.ChangePlayerCharacter();

        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            _gameInputManager.ActivateInput<TouchGameInput>(currentLeaderPlayerActor, false);
            _gameInputManager.ActivateInput<TouchGameInput>(newLeaderPlayerActor, true);
        }
        else
        {
            _gameInputManager.ActivateInput<KeyboardGameInput>(currentLeaderPlayerActor, false);
            _gameInputManager.ActivateInput<KeyboardGameInput>(newLeaderPlayerActor, true);
        }

        GameManager.instance.currentGameModeController.teamManager.SetPlayerControllerActor(newLeaderPlayerActor);
    }

    /// <summary>
    /// Collects the indices of areas with ID 10–99 as neighbor spawn points, starts the throttled
    /// spawn coroutine and arms the create timer.
    /// </summary>
    void CreateUserCharacters(Transform spawnTrans, List<JsonNeighbor> neighborDataList)
    {
        _areaIndexList.Clear();

        _gameAreaList = GameUtility.GetComponentsInChildren<GameArea>(spawnTrans);
        for (int i = 0; i < _gameAreaList.Count; i++)
        {
            if (_gameAreaList[i] != null && (_gameAreaList[i].ID >= 10 && _gameAreaList[i].ID < 100))
            {
                _areaIndexList.Add(i);
            }
        }

        StartCoroutine(CreateUserCharacters(neighborDataList));
        _createUserRemainTime = GetNewCreateUserRemainTime();
    }

    /// <summary>
    /// Uses the same area collection as CreateUserCharacters but creates every neighbor
    /// immediately, without load waits or delays.
    /// </summary>
    void CreateUserCharacters_All(Transform spawnTrans, List<JsonNeighbor> neighborDataList)
    {
        _areaIndexList.Clear();

        _gameAreaList = GameUtility.GetComponentsInChildren<GameArea>(spawnTrans);
        for (int i = 0; i < _gameAreaList.Count; i++)
        {
            if (_gameAreaList[i] != null && (_gameAreaList[i].ID >= 10 && _gameAreaList[i].ID < 100))
            {
                _areaIndexList.Add(i);
            }
        }

        _createUserRemainTime = GetNewCreateUserRemainTime();

        for (int i = 0; i < neighborDataList.Count; i++)
        {
            JsonNeighbor nei = neighborDataList[i];
            CreateUserCharacter(nei);
        }
    }

    /// <summary>
    /// The class type is the neighbor's class value divided by 100, rounded up with CeilToInt.
    /// </summary>
    public static CharacterClassType GetNeighborClassType(JsonNeighbor neighbor)
    {
        CharacterClassType ClassType = (CharacterClassType)Mathf.CeilToInt(neighbor.CharacterData.Class / 100);
        return ClassType;
    }

    /// <summary>
    /// Spawns neighbors one by one. It first waits until the team holds as many actors as the
    /// player owns characters, then three more seconds. For each neighbor it waits while the 3D
    /// camera is hidden, loads the prefab and equipment, creates the actor, then pauses before the
    /// next one.
    /// </summary>
    IEnumerator CreateUserCharacters(List<JsonNeighbor> neighborDataList)
    {
        while (true)
        {
            // Polled every 0.1 seconds until all of the player's own characters are in the team.
            if (GameManager.instance.playerData.characterDataList.Count == GameManager.instance.currentGameModeController.teamManager.allActorList.Count)
            {
                break;
            }
            yield return new WaitForSeconds(0.1f);
        }

        yield return new WaitForSeconds(3.0f);

        for (int i = 0; i < neighborDataList.Count; ++i)
        {
            if (m_closingVillage == false && VillageHud.instance.IsHide3dCamera() == true)
            {
                // Polls every 0.5 seconds while the 3D camera is hidden, and stops waiting early
                // on close or if the HUD is gone.
                while (true)
                {
                    if (m_closingVillage || VillageHud.instance == null || VillageHud.instance.IsHide3dCamera() == false)
                    {
                        break;
                    }
                    yield return new WaitForSeconds(0.5f);
                }
            }

            if (m_closingVillage)
            {
                yield break;
            }

            // Marks the window in which unloading is refused. It is cleared below even when
            // closing skipped creation.
            m_isSpawningNeighbor = true;

            JsonNeighbor neighbor = neighborDataList[i];

            string path = PlayerActor.GetPlayerActorPrefabNameOfJsonNeighbor(neighbor);

            if (!jRes.IsDataLoaded(path, "Equip"))
            {
                yield return jRes.LoadDataAsync<GameObject>(path, "Equip");
            }

            CharacterData characterData = new CharacterData();
            characterData.LoadCharacterData(neighbor.CharacterData, neighbor.PlayerData);

            List<string> prefabNames = ActorBody.GetPreloadPrefabList(characterData);
            for (int j = 0; j < prefabNames.Count; j++)
            {
                if (m_closingVillage)
                {
                    break;
                }

                yield return jRes.LoadDataAsync<GameObject>(prefabNames[j], "Equip");
            }

            if (m_closingVillage == false)
            {
                PlayerActor newPlayerActor = CreateUserCharacter(neighbor);
                
                if (_hideUserState == false)
                {
                    if(newPlayerActor != null)
                    {
                        CameraController.game3d.CreateSpawnEffect(newPlayerActor.actorController.transform, 1.0f);
                    }
                }
            }
            WindowManager.instance.usedCharacterBundle = true;
            m_isSpawningNeighbor = false;

            // Delay before the next neighbor. The first three wait 1 plus 0–4 seconds; later ones
            // wait 5 plus 0–10, so the fourth waits between 5 and 15 seconds.
            switch (i)
            {
                case 0:
                case 1:
                case 2:
                    yield return new WaitForSeconds(1.0f + UnityEngine.Random.Range(0.0f, 4.0f));
                    break;
                default:
                    yield return new WaitForSeconds(5.0f + UnityEngine.Random.Range(0.0f, 10.0f));
                    break;
            }

            if (m_closingVillage)
            {
                yield break;
            }
        }

        // Reached only when the whole list was processed without the village closing.
        m_completedSpawnNeighbors = true;
    }

    /// <summary>
    /// Creates the actor and adds it to the ally team. With a controller, it is placed at a random
    /// neighbor area, given the village AI in IDLE and tracked with a random lifetime. Without one,
    /// it stays in the team untracked and null is returned.
    /// </summary>
    PlayerActor CreateUserCharacter(JsonNeighbor neighbor)
    {
        PlayerActor playerActor = StaticFunction.CreateActorByNeighborData(neighbor);
        GameManager.instance.currentGameModeController.teamManager.AddActor((int)TeamID.ALLY, playerActor);

        if (playerActor.actorController != null)
        {
            // Position and rotation come from two separate random picks, so they may belong to
            // different areas. Requires _areaIndexList to hold at least one entry.
            Vector3 spawnPosition = _gameAreaList[_areaIndexList[UnityEngine.Random.Range(0, _areaIndexList.Count)]].transform.position;
            Quaternion spawnRotation = _gameAreaList[_areaIndexList[UnityEngine.Random.Range(0, _areaIndexList.Count)]].transform.rotation;

            playerActor.transform.localPosition = spawnPosition;
            playerActor.transform.localRotation = spawnRotation;

            playerActor.actorAi.SetAI(playerActor, "AI_Village");
            playerActor.actorAi.ActiveAI();
            playerActor.actorController.SetAnimation(ActionKind.IDLE, 0);
            playerActor.actorController.gameObject.SetActive(!_hideUserState);

            _userActorList.Add(playerActor);
            _userActorLifeTimeList.Add(GetNewUserLifeTime());

            return playerActor;
        }

        return null;
    }

    /// <summary>
    /// Ages neighbors every frame and re-arms the create timer when it runs out. Using += keeps the
    /// overshoot: -0.02 plus a new 20 gives 19.98.
    /// </summary>
    void UpdateUserCharacter()
    {
        UpdateUserLifeTime();

        _createUserRemainTime -= Time.deltaTime;
        if (_createUserRemainTime > 0.0f)
        {
            return;
        }

        _createUserRemainTime += GetNewCreateUserRemainTime();
    }

    /// <summary>
    /// Walks backwards so RemoveAt cannot shift entries still to be visited. Lifetimes below
    /// UserLifeTimeRange.y count down, while float.MaxValue set by HideOtherUser stays fixed. An
    /// expired neighbor loses its name label, is deactivated and is removed from both lists.
    /// </summary>
    void UpdateUserLifeTime()
    {
        for (int i = _userActorLifeTimeList.Count - 1; i >= 0; i--)
        {
            if (_userActorLifeTimeList[i] < UserLifeTimeRange.y)
            {
                _userActorLifeTimeList[i] -= Time.deltaTime;
            }
            if (_userActorLifeTimeList[i] < 0)
            {
                VillageHud.instance.RemovePlayerName(_userActorList[i]);
                _userActorList[i].actorController.gameObject.SetActive(false);
                _userActorLifeTimeList.RemoveAt(i);
                _userActorList.RemoveAt(i);
            }
        }
    }

    private float GetNewCreateUserRemainTime()
    {
        return UnityEngine.Random.Range(UserCreateTimerRange.x, UserCreateTimerRange.y);
    }
    private float GetNewUserLifeTime()
    {
        return UnityEngine.Random.Range(UserLifeTimeRange.x, UserLifeTimeRange.y);
    }

    /// <summary>
    /// Linear search by ID over the last built area list. Returns null when no area matches.
    /// </summary>
    public GameArea GetGameArea(int id)
    {
        for (int i = 0; i < _gameAreaList.Count; i++)
        {
            if (_gameAreaList[i] != null && _gameAreaList[i].ID == id)
            {
                return _gameAreaList[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Switches idle gestures on or off. Switching off also zeroes the idle timer at the next
    /// UpdateIdleMotion.
    /// </summary>
    public void SetActorUpdateIdleMotion(bool value)
    {
        _IsActorIdleMotionUpdate = value;
    }

    /// <summary>
    /// Counts the leader's idle time and triggers a social action after 10 seconds in IDLE.
    /// Disabling the feature or moving the camera resets the count; a missing leader or HUD, or a
    /// hidden 3D camera, only pauses it.
    /// </summary>
    void UpdateIdleMotion()
    {
        if (_IsActorIdleMotionUpdate == false)
        {
            _idleTimer = 0.0f;
            return;
        }

        PlayerActor playerActor = GameManager.instance.currentGameModeController.teamManager.GetPlayerControllerActor();
        if (playerActor == null || playerActor.actorController == null)
        {
            return;
        }

        if ( VillageHud.instance == null )
        {
            return;
        }

        if (VillageHud.instance.IsHide3dCamera())
        {
            return;
        }

        if (CameraController.camera3d.isCharacterMove == true)
        {
            _idleTimer = 0.0f;
        }

        if (playerActor.actorController.actionKind == ActionKind.IDLE)
        {
            _idleTimer += Time.deltaTime;
        }

        if (_idleTimer > 10.0f)
        {
            PlaySocialAction(GameManager.instance.currentGameModeController.teamManager.GetPlayerControllerActor().actorController);
        }
    }

    /// <summary>
    /// Works only from IDLE. It turns the actor toward the camera on the horizontal plane by
    /// matching heights, plays one of the four gestures with a 0.1 blend, and resets the idle
    /// timer.
    /// </summary>
    public void PlaySocialAction(ActorController actorController)
    {
        if (actorController.actionKind == ActionKind.IDLE)
        {
            Vector3 lookAtPos = CameraController.camera3d.transform.position;
            lookAtPos.y = actorController.transform.position.y;
            actorController.transform.LookAt(lookAtPos);
            int rand = UnityEngine.Random.Range(0, _socialActionKind.Length);
            actorController.SetAnimation(_socialActionKind[rand], 0, 0.1f);
            _idleTimer = 0.0f;
        }
    }

    /// <summary>
    /// NPCs always follow hide. If actorController is the leader's, every neighbor follows hide and
    /// the leader is stopped in IDLE. Otherwise that actor is the focus: its AI is paused or
    /// resumed and it stays visible while other neighbors follow hide. Its lifetime is frozen at
    /// float.MaxValue while hidden and renewed when shown, and the leader hides too unless
    /// playerHide is false.
    /// </summary>
    public void HideOtherUser(bool hide, ActorController actorController, bool playerHide = true)
    {
        for (int i = 0; i < m_VillageNpcList.Count; ++i)
        {
            m_VillageNpcList[i].gameObject.SetActive(!hide);
        }

        PlayerActor playerActor = GameManager.instance.currentGameModeController.teamManager.GetPlayerControllerActor();
        if (playerActor.actorController == actorController)
        {
            _hideUserState = hide;
            for (int i = 0; i < _userActorList.Count; i++)
            {
                if (_userActorList[i].actorController == null) continue;
                
                _userActorList[i].actorController.gameObject.SetActive(!hide);
            }
            actorController.SetAnimation(ActionKind.IDLE, 0);
            actorController.RunEnd();
        }
        else
        {
            _hideUserState = hide;
            if (hide)
            {
                actorController.actor.actorAi.DeactiveAI();
                actorController.SetAnimation(ActionKind.IDLE, 0);
            }
            else
            {
                actorController.actor.actorAi.ActiveAI();
            }

            for (int i = 0; i < _userActorList.Count; i++)
            {
                if (_userActorList[i].actorController == null) continue;

                _userActorList[i].actorController.gameObject.SetActive(!hide);
                if (_userActorList[i].actorController == actorController)
                {
                    _userActorList[i].actorController.gameObject.SetActive(true);
                    _userActorLifeTimeList[i] = (!hide) ? GetNewUserLifeTime() : float.MaxValue;
                }
            }

            if (playerHide && playerActor != null && playerActor.actorController != null)
            {
                playerActor.actorController.gameObject.SetActive(!hide);
            }
        }
    }

    /// <summary>
    /// Resends ranking at most once per 3600 seconds of game time, measured from the stamp
    /// SendRankingInfo writes.
    /// </summary>
    void UpdateRankingInfo()
    {
        if (GameManager.instance == null) return;
        if ((Time.time - GameManager.instance.lastRankingUpdateTime) < 3600.0f) return;

        SendRankingInfo();
    }

    /// <summary>
    /// Builds one ranking entry per owned character that has an ally actor, using the computed
    /// defense and attack totals, and uploads them in one request. A total above the setup table's
    /// maximum is sent as 1.
    /// </summary>
    void SendRankingInfo()
    {
        List<RankingCharacterData> rankingCharacterDataList = new List<RankingCharacterData>();
      
        foreach (CharacterData characterData in GameManager.instance.playerData.characterDataList)
        {
            PlayerActor actor = GameManager.instance.currentGameModeController.teamManager.GetPlayerActor((int)TeamID.ALLY, characterData.guid);
            if (actor == null)
            {
                continue;
            }

            RankingCharacterData rankingCharacterData = new RankingCharacterData();

            rankingCharacterData.UserID = GameManager.instance.playerData.userId;
            rankingCharacterData.Nickname = GameManager.instance.playerData.accountName;

            rankingCharacterData.CharacterGUID = (string)characterData.GUID;
            rankingCharacterData.Class = (int)characterData.classType;
            rankingCharacterData.Level = characterData.level;
            rankingCharacterData.PromotionLevel = characterData.promotionLevel;

            rankingCharacterData.DefensivePoint = UIHelper.instance.RefreshTotalDef(actor, null, null, _cachedString);
            rankingCharacterData.OffensivePoint = UIHelper.instance.RefreshTotalAtk(actor, null, null, _cachedString);

            if (rankingCharacterData.DefensivePoint > GameManager.instance.gameSetupTable.MAX_TOTAL_ATK_POINT)
            {
                rankingCharacterData.DefensivePoint = 1;
            }
            

            if (rankingCharacterData.OffensivePoint > GameManager.instance.gameSetupTable.MAX_TOTAL_ATK_POINT)
            {
                rankingCharacterData.OffensivePoint = 1;
            }
            
            rankingCharacterDataList.Add(rankingCharacterData);
        }

        MetaNetworkManager.SendRankingUpdateClasses(null, rankingCharacterDataList);

        // Stamp read by UpdateRankingInfo for its hourly check.
        GameManager.instance.lastRankingUpdateTime = Time.time;
    }

    /// <summary>
    /// Empty override, so the back button does nothing in village mode.
    /// </summary>
    public override void OnBackButton()
    {
    }

    /// <summary>
    /// Marks this entry as the first one. HandleFirstEnterVillage consumes and clears the mark on
    /// the third counted frame.
    /// </summary>
    public void SetFirstEnterVillage()
    {
        m_isFirstEnterVillage = true;
    }

    /// <summary>
    /// Shows the login package window once when RewardView is 1, clearing the flag first so it does
    /// not repeat. Returns whether the window was shown.
    /// </summary>
    public bool FirstLogin_TryToShowLoginPackageReward()
    {
        if (GameManager.instance.playerData.packageReward.LoginReward != null &&
            GameManager.instance.playerData.packageReward.LoginReward.RewardView == 1)
        {
            GameManager.instance.playerData.packageReward.LoginReward.RewardView = 0;

            WindowLoginPackage wnd = WindowManager.instance.GetWindow<WindowLoginPackage>();
            wnd.SetWindowActive(true);
            wnd.SetNeedToShowAd();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns true only when ads are allowed and the ad window exists.
    /// </summary>
    public bool FirstLogin_TryToShowAdvertisement()
    {
        if (WindowFullScreenAd.CanShowAdvertisement() == true)
        {
            WindowFullScreenAd wndAd = WindowManager.instance.GetWindow<WindowFullScreenAd>();
            if (wndAd != null)
            {
                wndAd.Show();
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Starts a one-frame coroutine that opens attendance only if home is shown and attendance is
    /// still pending.
    /// </summary>
    public void OnFinishedBasicTutorial()
    {
        StartCoroutine(OpenAttendanceAsync());
    }

    IEnumerator OpenAttendanceAsync()
    {
        if (WindowManager.instance.IsHome() && WindowAttendance.needShowAttendance)
        {
            WindowHome.LoginShowAttendanceWindow();
        }

        yield return null;
    }

    /// <summary>
    /// Only sets a flag; Update shows the ad later, once its conditions hold.
    /// </summary>
    public void RequestToReopenAdvertisement()
    {
        m_needToReopen_Advertisement = true;
    }


    // 스미스 연출
    public IEnumerator LoadSmithDirecting()
    {
        // Loads the prefab once, with a loading indicator around the async load. Later calls
        // return at once while it stays cached.
        if (_smithPrefab == null)
        {
            Overlay.instance.ActivateLoadingIndicator(true, "LoadDirecting");
            string prefabName = "Directing/Smith";
            yield return jRes.LoadDataAsync<GameObject>(prefabName, "None");
            _smithPrefab = jRes.LoadData<GameObject>(prefabName, "None");
            Overlay.instance.ActivateLoadingIndicator(false, "LoadDirecting");
        }
    }

    /// <summary>
    /// Returns null until LoadSmithDirecting has finished, and again after ClearSmithDirecting.
    /// </summary>
    public GameObject GetSmithDirecting()
    {
        return _smithPrefab;
    }

    public void ClearSmithDirecting()
    {
        // 메모리 문제로 연출 데이터를 참조하지 않도록 삭제
        _smithPrefab = null;
    }

    /// <summary>
    /// Passes the reply to DiaShop, counts it off and checks whether both replies are in.
    /// RecvPackageShopInfo does the same, so arrival order does not matter.
    /// </summary>
    void RecvDiaShopInfo(object req, ApiClient client)
    {
        DiaShop.RecvDiaShopInfo(req, client);

        m_shopInfoCount--;

        CheckUnifinishedTransactions();
    }

    void RecvPackageShopInfo(object req, ApiClient client)
    {
        PackageShop.RecvPackageShopInfo(req, client);

        m_shopInfoCount--;

        CheckUnifinishedTransactions();
    }

    /// <summary>
    /// Acts only when both shop replies have arrived. It merges dia and package product IDs, dia
    /// first, drops duplicates and passes the result to the payment manager; for example, [a, b]
    /// and [b, c] give [a, b, c].
    /// </summary>
    void CheckUnifinishedTransactions()
    {
        if (m_shopInfoCount == 0 && PaymentKitManager.instance != null)
        {
            List<string> productIDList = new List<string>();

            List<string> diaList = DiaShop.GetProductIDList();
            List<string> packgeList = PackageShop.GetProductIDList();

            for (int i = 0; i < diaList.Count; ++i)
            {
                if (productIDList.Contains(diaList[i]) == false)
                {
                    productIDList.Add(diaList[i]);
                }
            }

            for (int i = 0; i < packgeList.Count; ++i)
            {
                if (productIDList.Contains(packgeList[i]) == false)
                {
                    productIDList.Add(packgeList[i]);
                }
            }

            PaymentKitManager.instance.SetProductIdList(productIDList);
        }
    }

    /// <summary>
    /// Each call instantiates a new copy of the zone-info prefab and makes it _spawnTrans. If the
    /// prefab is missing, it falls back to GameManager's transform.
    /// </summary>
    public Transform GetSpawnTrans()
    {
        Transform TargetSpawnTrans = GameManager.instance.transform;

        GameObject prefab = jRes.LoadData<GameObject>(this.m_zoneInfoName, "None");

        if(prefab != null)
        {
            GameObject cloned = (GameObject)Instantiate(prefab);
            TargetSpawnTrans = cloned.transform;
        }

        _spawnTrans = TargetSpawnTrans;
        return TargetSpawnTrans;
    }

    /// <summary>
    /// Sends the neighbor request, with the same handler for success and failure.
    /// </summary>
    public void SendLoadNeighbor()
    {
        MetaNetworkManager.Log("SendLoadNeighbor");

        PktNeighborLoad packet = new PktNeighborLoad("");

        ApiClient.instance.SendPacket(packet, OnRecvLoadNeighbor, OnRecvLoadNeighbor, false);
    }

    /// <summary>
    /// Stores the neighbor list on success and logs the error otherwise. Either way it clears
    /// _processLoadNeighbor so Start can continue.
    /// </summary>
    public void OnRecvLoadNeighbor(object req, ApiClient client)
    {
        MetaNetworkManager.Log(client.debugLogString);

        PktNeighborLoad packet = req as PktNeighborLoad;
        if (packet != null && packet.IsError() == false)
        {
            GLog.Debug.Log("count : " + packet.response.NeighborDataList.Count);
            _receivedJsonNeighborList = packet.response.NeighborDataList;
        }
        else
        {
            GLog.Debug.LogError(packet.responseErrorText);
        }

        _processLoadNeighbor = false;
    }

    /// <summary>
    /// Spawns an NPC at each area with ID above 100 whose table entry exists and is opened, taking
    /// the prefab from loaded bundles or from resources. It builds its own local area list and
    /// leaves the field untouched.
    /// </summary>
    void CreateNpcs(Transform spawnTrans)
    {
        DateTime serverTime = TimerManager.instance.GetServerTime();
        List<GameArea> _gameAreaList = GameUtility.GetComponentsInChildren<GameArea>(spawnTrans);        
        for (int i = 0; i < _gameAreaList.Count; i++)
        {
            if (_gameAreaList[i] != null && _gameAreaList[i].ID > 100)
            {
                NpcData npcData = TableManager.instance.GetTable<NpcTable>().GetNpcData((int)(_gameAreaList[i].ID));
                if ( npcData == null )
                {
                    continue;
                }

                if ( TableManager.instance.GetTable<NpcTable>().IsNpcOpened((int)_gameAreaList[i].ID) == false )
                {
                    continue;
                }

                GameObject prefab = null;
                if ( GameManager.instance.useBundleMonster )
                {
                    prefab = ABDownloader.Instance.GetLoadedAsset<GameObject>(npcData.npcPrefab);
                }
                else
                {
                    prefab = jRes.LoadData<GameObject>(npcData.npcPrefab, "None");
                }

                if (prefab == null)
                {
                    GLog.Debug.LogError(npcData.npcPrefab + " is not found!");
                    continue;
                }

                GameObject cloned = Instantiate(prefab, ((GameArea)_gameAreaList[i]).transform.position, ((GameArea)_gameAreaList[i]).transform.rotation) as GameObject;
                cloned.transform.parent = GameManager.instance.actorsParent;
                // NPCs flagged with 1 keep facing the leader, so the leader must exist before this
                // runs.
                if (npcData.LookAtTarget == 1)
                {
                    LookAtTarget scriptLook = cloned.AddComponent<LookAtTarget>();
                    scriptLook.target = GameManager.instance.currentGameModeController.teamManager.GetPlayerControllerActor().transform;
                }

                m_VillageNpcList.Add(cloned);
             }
        }
    }

    /// <summary>
    /// Destroys every spawned NPC and empties the list so a later CreateNpcs starts fresh.
    /// </summary>
    void DestoryVillageNpcs()
    {
        foreach(GameObject npc in m_VillageNpcList)
        {
            Destroy(npc);
        }
        m_VillageNpcList.Clear();
    }

    /// <summary>
    /// Creates the direction marker once, inactive, under the camera's effect list, then points it
    /// from the leader to the area with ID 1002. The GetSpawnTrans call here instantiates another
    /// zone-info copy and replaces _spawnTrans and _gameAreaList.
    /// </summary>
    public void ShowAreaDirection()
    {
        if (null == _areaDirection)
        {
            _areaDirection = Instantiate(jRes.LoadData_FX<GameObject>("FX/FX_Prefab/UI/Player_Direcrion")).AddComponent<GameAreaDirection>();
            _areaDirection.transform.parent = CameraController.camera3d.m_EffectList;
            _areaDirection.gameObject.SetActive(false);
        }

        GameArea Area = null;
        Transform spawnTrans = GetSpawnTrans();
        _gameAreaList = GameUtility.GetComponentsInChildren<GameArea>(spawnTrans);
        for (int i = 0; i < _gameAreaList.Count; i++)
        {
            if (_gameAreaList[i] != null && _gameAreaList[i].ID == 1002)
            {
                Area = _gameAreaList[i];
                break;
            }
        }

        if (null != Area)
        {
            _areaDirection.Show(GameManager.instance.currentGameModeController.teamManager.GetPlayerControllerActor().transform, Area.transform);
        }
    }

    /// <summary>
    /// Does nothing if the marker was never created.
    /// </summary>
    public void HideAreaDirection()
    {
        if (null != _areaDirection)
        {
            _areaDirection.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Picks the scene and zone info from GeneralSetting, where each of the two settings is a comma
    /// list: entry 0 is a date, entry 1 a scene name, and optional entry 4 a zone-info name. Server
    /// time between the first list's date and the second list's date, both inclusive, selects the
    /// first list's scene; otherwise the second's. For example, "S,X,,,Z" and "E,Y" give X with
    /// ZoneInfo/Z inside the window, and Y with the default zone info outside it.
    /// </summary>
    private string GetVillageSceneName(out string ZoneInfoName)
    {
        ZoneInfoName = "ZoneInfo/Info_Village_S";
        string eventSceneName = @"A00_Zone_01";

        GeneralSetting setting = TableManager.instance.GetTable<GeneralSetting>();

        // master/GeneralSetting.tsv 확인해서 특정 기간 동안 다른 씬(camp) 불러오기
        if (!string.IsNullOrEmpty(setting.EventChangeSceneStartTime) && !string.IsNullOrEmpty(setting.EventChangeSceneEndTime))
        {
            string[] originSceneInfos = setting.EventChangeSceneStartTime.Split(',');
            string[] eventSceneInfos = setting.EventChangeSceneEndTime.Split(',');

            // Fewer than two entries in either list logs an error and returns the default scene
            // and zone info.
            if(originSceneInfos.Length < 2 || eventSceneInfos.Length < 2)
            {
                GLog.Debug.LogError("EventChangeScene 시간 설정에 오류가 있음");
                return eventSceneName;
            }

            // Locale measurements: DateTime 2017-05-16 16:54:57 in Korea, CurrentUI
            CultureInfo cultureInfo = new CultureInfo("ko-KR");
            // Dates are parsed with the ko-KR culture whatever the device locale, and an
            // unparsable date makes DateTime.Parse throw.
            var eventSceneStartDateString = originSceneInfos[0];
            DateTime EventSceneStartDate
                = DateTime.Parse(eventSceneStartDateString, cultureInfo);

            var eventSceneEndDateString = eventSceneInfos[0];
            DateTime EventSceneEndDate
                = DateTime.Parse(eventSceneEndDateString, cultureInfo);

            DateTime currentServerTime = TimerManager.instance.GetServerTime();
            if (currentServerTime >= EventSceneStartDate && currentServerTime <= EventSceneEndDate)
            {
                eventSceneName = originSceneInfos[1];

                if(originSceneInfos.Length >= 5)
                {
                    ZoneInfoName = "ZoneInfo/" + originSceneInfos[4];
                }
            }
            else
            {
                eventSceneName = eventSceneInfos[1];

                if (eventSceneInfos.Length >= 5)
                {
                    ZoneInfoName = "ZoneInfo/" + eventSceneInfos[4];
                }
            }
        }

        return eventSceneName;
    }
}
