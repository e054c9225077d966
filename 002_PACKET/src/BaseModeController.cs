/*
 * Base Unity component for a game mode. On Awake it loads an optional per-mode Lua script, ticks
 * it each LateUpdate and unloads it on destroy, and it ticks a team manager each Update. It also
 * drives the shared login chain: device registration or access token, then start login, then a
 * ProcessLogin hook for subclasses. Loading the player fires a batch of follow-up requests tracked
 * by m_PlayerEtcPacketCount, and once every response has lowered it, EndPacketSequence runs. After
 * player load it may preload character equip prefabs once per process, and GotoVillage waits for
 * that preload before changing mode.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public abstract class BaseModeController : MonoBehaviour
{
	#region Protected Members
	/// <summary>
	/// Owned per controller, ticked from Update with scaled delta time, and exposed read-only
	/// through teamManager.
	/// </summary>
	protected Valtevik.TeamManager _teamManager = new Valtevik.TeamManager();

	/// <summary>
	/// Not set by this base class; the create-character subclass sets it once its Start coroutine
	/// finishes.
	/// </summary>
	protected bool _started = false;

	/// <summary>
	/// Lua script name to be called on mode start
	/// this varible has to be filled with script file name like "TitleMode.lua"
	/// </summary>
	protected string m_luaScriptName;

	/// <summary>
	/// When true, successful register or UDID responses call ProcessMigration instead of requesting
	/// an access token.
	/// </summary>
	protected bool m_isMigration = false;

    #endregion Protected Members

    public GameObject m_PreloadDummyParent;

    /// <summary>
    /// Copied from TitleModeController's static flag in StartLoginSequence; makes
    /// ShouldPlayIntroTutorial return true unless the initial mode is LOGIN.
    /// </summary>
    private bool m_forcePlayIntroTutorial = false;

    /// <summary>
    /// Static, so character preloading runs at most once per process even as controllers are
    /// destroyed and recreated across modes.
    /// </summary>
    static bool s_didPreloadCharacter = false;
	List<string> m_preloadCharacterPrefabNames;
	/// <summary>
	/// True while OnRecvLoadPlayerAsync is preloading; GotoVillage waits on it.
	/// </summary>
	bool m_isPreloadingCharacters = false;

    /// <summary>
    /// Outstanding follow-up responses: reset and raised in SendLoadPlayerEtc, lowered by each
    /// handler; WaitUntilLoadPlayerEtc ends the sequence when it reaches zero or below.
    /// </summary>
    int m_PlayerEtcPacketCount = 0;

	protected BaseModeController()
	{
	}

    public virtual void OnBackButton()
    {
    }

    /// <summary>
    /// Reuses an existing object named Screen2D if it carries T; otherwise destroys it and
    /// instantiates the hudPath prefab under that name with a reset local transform. Returns null
    /// if the prefab can't be loaded or lacks T.
    /// </summary>
    protected T InitHud<T>(string hudPath) where T : MonoBehaviour
    {
        T componet = null;

        GameObject go = GameObject.Find("Screen2D");
        if (go != null)
        {
            componet = go.GetComponent<T>();
            if (componet == null)
            {
                GameObject.Destroy(go);
                go = null;
            }
        }

        if (go == null)
        {
            GameObject prefab = jRes.LoadData<GameObject>(hudPath, "None");
            if (prefab != null)
            {
                go = GameObject.Instantiate(prefab);
                if (go != null)
                {
                    go.name = "Screen2D";
                    go.transform.localPosition = Vector3.zero;
                    go.transform.localRotation = Quaternion.identity;
                    go.transform.localScale = Vector3.one;
                    componet = go.GetComponent<T>();
                }
            }
        }

        return componet;
    }

    public Valtevik.TeamManager teamManager { get { return _teamManager; } }

    /// <summary>
    /// Loads the Lua script, so m_luaScriptName must be set before this base Awake runs, such as in
    /// a subclass constructor or before calling base.Awake. A null or empty name makes the load,
    /// update and unload calls no-ops.
    /// </summary>
    protected virtual void Awake()
    {
        LoadLuaScriptForMode();
    }

    protected virtual void Update()
	{
        _teamManager.Update(TimerManager.instance.scaledTime.deltaTime);
	}

    protected virtual void LateUpdate()
    {
		UpdateLuaScriptForMode();
    }
    
    /// <summary>
    /// Skipped entirely during shutdown. Otherwise it tears down windows, popups, camera and
    /// resources and unloads the mode's Lua script, and sets prevControllerDestroyed last, after
    /// all cleanup has run.
    /// </summary>
    protected virtual void OnDestroy ()
    {
		if(GameManager.isShuttingDown)
		{
			return;
		}

		if(WindowManager.instance != null)
		{
			WindowManager.instance.ClearAll();
		}
		if(PopupManager.instance != null)
		{
			PopupManager.instance.ClearAll();
		}

		CameraController.Destroy();

		// Passed to jRes so its clearing depends on whether the mode is changing.
		bool isModeChanged = GameManager.instance.IsModeChanged();
		jRes.ClearDataOnChangeMode(isModeChanged);

		if(ResourceManager.instance != null)
		{
			ResourceManager.instance.Clear();
		}

		// unload LUA script that was loaded in Awake().
		UnloadLuaScriptForMode();

        GameManager.instance.prevControllerDestroyed = true;
	}

	public virtual void SetLockInput( bool set )
	{
	}

	public void LoadLuaScriptForMode()
	{
		if(!string.IsNullOrEmpty(m_luaScriptName))
		{
			LuaScriptManager.Instance.GameStateScript_Load(m_luaScriptName);
		}
	}

	public void UpdateLuaScriptForMode()
	{
		if(!string.IsNullOrEmpty(m_luaScriptName))
		{
			LuaScriptManager.Instance.GameStateScript_CallUpdate(m_luaScriptName);
		}
	}

	private void UnloadLuaScriptForMode()
	{
		if(!string.IsNullOrEmpty(m_luaScriptName))
		{
			LuaScriptManager.Instance.GameStateScript_Unload(m_luaScriptName);
		}
	}
	
	public virtual void OnSignalFinish()
	{
	}

    /// <summary>
    /// Entry point for logging in. With GALNOVO auth and no session, a device without a stored
    /// account id registers first, while one with an id goes straight to an access token; an
    /// existing session skips to loading the player. Other auth types go through
    /// HandleLoginAuthNone.
    /// </summary>
    public void StartLoginSequence()
    {
        // The static flag is consumed: copied to this instance and cleared, so it forces the intro
        // tutorial only once.
        if (TitleModeController.s_forcePlayIntroTutorial)
        {
            m_forcePlayIntroTutorial = TitleModeController.s_forcePlayIntroTutorial;
            TitleModeController.s_forcePlayIntroTutorial = false;
        }

        if (PlatformManager.Instance.GetAuthType() == PlatformManager.EAuthType.AUTH_GALNOVO)
        {
            if (ApiClient.instance.loggedIn == false)
            {
                string uniqueId = PlatformManager.Instance.GetDeviceAccountID();
                string vendorId = PlatformManager.Instance.GetIDFV();
                string advertisementId = PlatformManager.Instance.GetIDFA();

                if (string.IsNullOrEmpty(uniqueId))
                {
                    string secretKey = PlatformManager.Instance.GetSecretKey();
                    MetaNetworkManager.Send_gAuthRegister(OnRecvGAuthRegister, secretKey, vendorId, advertisementId, true);
                }
                else
                {
                    string secretKey = PlatformManager.Instance.GetSecretKey();
                    MetaNetworkManager.Send_gAuthAccessToken(OnRecvGAuthAccessToken, OnRecvGAuthAccessToken, secretKey, uniqueId, vendorId, advertisementId, true);
                }
            }
            else
            {
                StartCoroutine(LoadPlayerOrMakeAccountName());
            }
        }
        else
        {
            HandleLoginAuthNone();
        }
    }

    /// <summary>
    /// Does nothing until ApiClient reports a login.
    /// </summary>
    public virtual void HandleLoginAuthNone()
    {
        if (ApiClient.instance.loggedIn == false)
        {
            return;
        }

        StartCoroutine(LoadPlayerOrMakeAccountName());
    }

    /// <summary>
    /// If the general setting tables are still loading, shows an indicator and waits for them
    /// before refreshing channel and relay status and requesting the player. The indicator is
    /// hidden with the same key string it was shown with.
    /// </summary>
    protected IEnumerator LoadPlayerOrMakeAccountName()
    {
        bool isIndicator = false;

        if (GameManager.instance.loadedGeneralSettingAsync == false)
        {
            isIndicator = true;
            Overlay.instance.ActivateLoadingIndicator(true, "GeneralSettingTables Not Loaded");
            yield return GameManager.instance.WaitForGeneralSettingTablesAsync();
        }

        // 채널 정보
        PatchManager.Instance.RefreshChannelStatus();
        PatchManager.Instance.RefreshRelayStatus();

        MetaNetworkManager.SendLoadPlayer(OnRecvLoadPlayer);

        if (isIndicator)
            Overlay.instance.ActivateLoadingIndicator(false, "GeneralSettingTables Not Loaded");
    }

    protected virtual void OnSuccessLoadPlayer()
    { }

    /// <summary>
    /// StartCoroutine runs OnRecvLoadPlayerAsync synchronously up to its first yield, so
    /// OnSuccessLoadPlayer fires after that point, not after the coroutine ends; when tables are
    /// loaded and no preload is needed, the whole body has already run.
    /// </summary>
    public void OnRecvLoadPlayer(object req, ApiClient client)
    {
        MetaNetworkManager.Log(client.debugLogString);

        LoadPlayer loadPlayer = (LoadPlayer)req;

        StartCoroutine(OnRecvLoadPlayerAsync(loadPlayer));
        Overlay.instance.DeactivateLoadingIndicatorReq(req);

        OnSuccessLoadPlayer();
    }

    /// <summary>
    /// Stores the player, connects chat, selects the main character and starts the follow-up
    /// requests, waiting first for tables if they are not loaded. IgnoreBackButton is set here and
    /// not reset in this class.
    /// </summary>
    protected IEnumerator OnRecvLoadPlayerAsync(LoadPlayer loadPlayer)
    {
        StaticFunction.IgnoreBackButton = true;

        PopupManager.instance.HideAllPopup();

        bool isIndicator = false;

        if (GameManager.instance.loadedTablesAsync == false)
        {
            isIndicator = true;
            Overlay.instance.ActivateLoadingIndicator(true, "Do you have a Table Parse ERROR?");

            yield return GameManager.instance.WaitForLoadTablesAsync();
        }

        // 플레이어 데이타 보존
        GameManager.instance.playerData.LoadPlayerData(loadPlayer.response);
        GameManager.instance.playerGUID = loadPlayer.response.GUID;

        // Runs after LoadPlayerData, since it reads playerData.guid and accountName.
        ConnectRelay();

        GameManager.instance.playerData.selectedCharacterGuid = GameManager.instance.playerData.mainCharacterGUID;

        SendLoadPlayerEtc();
		
		if(isIndicator)
			Overlay.instance.ActivateLoadingIndicator(false, "Do you have a Table Parse ERROR?");


        // Preload
        if (ShouldPlayIntroTutorial() == false &&
			GameManager.instance.useBundleEquip == true &&
            s_didPreloadCharacter == false)
		{
            // Reached only once per process, outside the intro tutorial, and only when equipment
            // comes from asset bundles.
            m_preloadCharacterPrefabNames = GetPreloadCharacterPrefabList();
            m_isPreloadingCharacters = true;

			GLog.Debug.Log("GotoVillage Preload count = " + m_preloadCharacterPrefabNames.Count);
			for (int i = 0; i < m_preloadCharacterPrefabNames.Count; ++i)
			{
				string prefabName = m_preloadCharacterPrefabNames[i];
				if(string.IsNullOrEmpty(prefabName))
				{
					continue;
				}

				// Each prefab's bundle is loaded first if needed, yielding until it is ready.
				string assetBundleName = ABDownloader.Instance.GetAssetBundleNameOfAsset(prefabName);
				if (!ABDownloader.Instance.IsBundleLoaded(assetBundleName))
				{
					yield return ABDownloader.Instance.LoadBundleAsync(assetBundleName);
				}

				// Indices 0, 5, 10 and so on load asynchronously with a yield; the other four of
				// each five load synchronously in the same frame, so with 12 prefabs the coroutine
				// yields for indices 0, 5 and 10.
				if (i % 5 == 0)
				{
					yield return jRes.LoadDataAsync<GameObject>(prefabName, "Equip");
				}
				else
				{
					jRes.LoadData_Equip<GameObject>(prefabName);
				}

				GLog.Debug.Log("preloaded : " + prefabName);
			}

            // After the loop the loaded equip resources are kept in memory, the village's next
            // bundle unload is skipped once, and the flags release GotoVillage and block any
            // second preload.
            VillageModeController.ignoreUnloadAssetBundleOnce = true;
			ABDownloader.Instance.OverrideKeepLoadedResourcesInMemory_Equip(true);
			m_isPreloadingCharacters = false;
            s_didPreloadCharacter = true;
		}
    }

    public virtual void ShowInputAccountName()
    {
	}

	/// <summary>
	/// Sends nine requests, or ten with GALNOVO auth, incrementing the counter after each send. The
	/// wait coroutine starts only after all sends, so its first check sees the whole batch counted.
	/// </summary>
	private void SendLoadPlayerEtc()
	{
		m_PlayerEtcPacketCount = 0;

		MetaNetworkManager.SendQuestClearData( OnRecvQuestClearData );
		m_PlayerEtcPacketCount++;
		
		MetaNetworkManager.SendHardModeEffectList( OnRecvHardModeEffectList );
		m_PlayerEtcPacketCount++;

		// The friend chain continues through inbound, outbound, fellow record and blacklist loads,
		// but only the first response lowers the counter, so the sequence can end before the rest
		// arrive.
		FriendManager.instance.LoadFrinedInfo(OnRecvLoadFriendInfo);
		m_PlayerEtcPacketCount++;

		MetaNetworkManager.SendPeriodShopInfo( OnRecvPeriodShopInfo );
		m_PlayerEtcPacketCount++;

		MetaNetworkManager.SendColosseumShopInfo( OnRecvColosseumShopInfo );
		m_PlayerEtcPacketCount++;

		// Counts as one; OnRecvGuildInfo balances it with one or two further responses.
		MetaNetworkManager.SendGetMyGuild( OnRecvGuildInfo );
		m_PlayerEtcPacketCount++;

		MetaNetworkManager.SendInventoryShopInfo ( OnRecvInventoryShopInfo );
		m_PlayerEtcPacketCount++;

		MetaNetworkManager.SendGetPermanentItemList ( OnRecvGetPermanentItemList );
        m_PlayerEtcPacketCount++;

        MetaNetworkManager.SendGetSkillTrainingList(OnRecvGetSkillTrainingList, true);
		m_PlayerEtcPacketCount++;

		if(PlatformManager.Instance.GetAuthType() == PlatformManager.EAuthType.AUTH_GALNOVO)
		{
			string uniqueId = PlatformManager.Instance.GetDeviceAccountID();
			string secretKey = PlatformManager.Instance.GetSecretKey();
			MetaNetworkManager.Send_gAuthEmailRegistered(OnRecvgAuthRegistered, OnRecvgAuthRegistered, uniqueId, secretKey);
			m_PlayerEtcPacketCount++;
		}

		StartCoroutine(WaitUntilLoadPlayerEtc());
	}

	/// <summary>
	/// WaitUntil checks the condition once per frame; EndPacketSequence is the subclass hook for
	/// when all follow-up data is in.
	/// </summary>
	private IEnumerator WaitUntilLoadPlayerEtc()
	{
		yield return new WaitUntil(( ) => m_PlayerEtcPacketCount <= 0);
		this.EndPacketSequence();
	}

	/// <summary>
	/// Never plays it when the initial mode is LOGIN; otherwise plays it when forced or when the
	/// intro tutorial is not recorded as complete.
	/// </summary>
	protected bool ShouldPlayIntroTutorial()
	{
		if (GameManager.instance.initGameMode == GameManager.GameMode.LOGIN)
			return false;

		if (m_forcePlayIntroTutorial)
			return true;

		if (EventManager.IsCompletedIntroTutorial() == false)
			return true;

		return false;
	}

	/// <summary>
	/// Builds the union of every character's preload prefab names, skipping empty and duplicate
	/// names and keeping first-seen order; with includeActorPrefab, each character's village prefab
	/// is added ahead of its list. Lists [a, b] and [b, c] give [a, b, c]. Contains is a linear
	/// scan.
	/// </summary>
	public static List<string> GetPreloadCharacterPrefabList(bool includeActorPrefab = false)
	{
		List<string> preloadCharacterPrefabNames = new List<string>();

		PlayerData playerData = GameManager.instance.playerData;
		List<CharacterData> characterDataList = playerData.characterDataList;
		for (int i = 0; i < characterDataList.Count; ++i)
		{
			List<string> preloadPrefabNames = ActorBody.GetPreloadPrefabList(characterDataList[i]);

			if(includeActorPrefab)
			{
				string prefabName = CharacterData.GetVillageCharacterPrefabName(characterDataList[i].mainClassType);
				if(string.IsNullOrEmpty(prefabName) == false && !preloadCharacterPrefabNames.Contains(prefabName))
				{
					preloadCharacterPrefabNames.Add(prefabName);
				}
			}

			for (int j = 0; j < preloadPrefabNames.Count; ++j)
			{
				string prefabName = preloadPrefabNames[j];
				if (string.IsNullOrEmpty(prefabName))
                    continue;

				if (preloadCharacterPrefabNames.Contains(prefabName) == true)
					continue;

				preloadCharacterPrefabNames.Add(prefabName);
			}
		}

		return preloadCharacterPrefabNames;
	}

	/// <summary>
	/// Skipped in simulation mode or when no ChatManager exists.
	/// </summary>
	public void ConnectRelay()
	{
		if(!GameTestProperty.bSimulationMode)
		{
			if(ChatManager.instance != null)
			{
				ChatManager.instance.Connect( GameManager.instance.playerData.guid, GameManager.instance.playerData.accountName );
			}
		}
	}

	protected virtual void DisableLoginButton()
	{
		
	}


	/// <summary>
	/// Marks each quest cleared in the quest table, applies star rewards, then recomputes quest and
	/// promotion progress once all clear data is in.
	/// </summary>
	public void OnRecvQuestClearData(object req, ApiClient client)
	{
		MetaNetworkManager.Log(client.debugLogString);
		Overlay.instance.DeactivateLoadingIndicatorReq(req);

		DisableLoginButton();

		PktQuestClearData pkt = (PktQuestClearData)req;
        for (int i=0;i<pkt.response.QuestClearData.Count;++i)
        {
            // Quest ids at or above this threshold are skipped; the rest are cast to int for the
            // table.
            if(pkt.response.QuestClearData[i].QuestID < 900000000000L)
			{
				TableManager.instance.GetTable<QuestTable>().SetQuestProcessInfo (pkt.response.QuestClearData[i].ChapterID, (int)pkt.response.QuestClearData[i].QuestID, pkt.response.QuestClearData[i].QuestScore, QuestProcess.CLEARED, false);
			}
        }

		// StarRewardData may be null and is guarded; QuestClearData is read without a check.
		if(pkt.response.StarRewardData != null)
		{
			for(int i = 0; i < pkt.response.StarRewardData.Count; ++i)
			{
				TableManager.instance.GetTable<StarRewardTable>().SetStarRewardData(pkt.response.StarRewardData[i]);
			}
		}

		TableManager.instance.GetTable<QuestTable>().UpdateQuestProcess(false);
		GameManager.instance.playerData.UpdatePromoteQuestProcess();

        m_PlayerEtcPacketCount--;
	}

	public void OnRecvHardModeEffectList(object req, ApiClient client)
	{
		MetaNetworkManager.Log(client.debugLogString);
		Overlay.instance.DeactivateLoadingIndicatorReq(req);

		PktHardModeEffectList pkt = (PktHardModeEffectList)req;
		TableManager.instance.GetTable<QuestTable>().SetHardModeEffectList(pkt.response);

        m_PlayerEtcPacketCount--;
	}

    /// <summary>
    /// Lowers the counter as soon as the first friend load returns, then starts the next link in
    /// the chain.
    /// </summary>
    void OnRecvLoadFriendInfo()
    {
        FriendManager.instance.LoadInBoundRequest(OnRecvLoadFriendInboundRequest);

        m_PlayerEtcPacketCount--;
    }

    void OnRecvLoadFriendInboundRequest()
    {
        FriendManager.instance.LoadOutBoundRequest(OnRecvLoadOutBoundRequest);
    }

    void OnRecvLoadOutBoundRequest()
    {
        FriendManager.instance.LoadFellowRecord(OnRecvLoadFellowRecord);
    }

    void OnRecvLoadFellowRecord()
    {
        FriendManager.instance.LoadBlackList(OnRecvLoadBlackList);
    }

    void OnRecvLoadBlackList()
    {
    }

    /// <summary>
    /// Reached only for players in a guild; its decrement is one of the two that balance the extra
    /// increment in OnRecvGuildInfo.
    /// </summary>
    public void OnRecvGetGuildShopList(object req, ApiClient client)
    {
        MetaNetworkManager.Log(client.debugLogString);
        Overlay.instance.DeactivateLoadingIndicatorReq(req);

        PktGetGuildShopList pkt = (PktGetGuildShopList)req;
        if (pkt.response.success == true)
        {
            GameManager.instance.playerData.guildShopList = pkt.response;
        }

        m_PlayerEtcPacketCount--;
    }

    /// <summary>
    /// Keeps the previous shop info if the response reports failure, but still lowers the counter.
    /// </summary>
    public void OnRecvPeriodShopInfo(object req, ApiClient client)
    {
        MetaNetworkManager.Log(client.debugLogString);
        Overlay.instance.DeactivateLoadingIndicatorReq(req);

        PktPeriodShopInfo pkt = (PktPeriodShopInfo)req;
        if (pkt.response.success == true)
        {
            GameManager.instance.playerData.periodShopInfo = pkt.response;
        }

        m_PlayerEtcPacketCount--;
    }

    public void OnRecvColosseumShopInfo(object req, ApiClient client)
    {
        MetaNetworkManager.Log(client.debugLogString);
        Overlay.instance.DeactivateLoadingIndicatorReq(req);

        PktColosseumShopInfo pkt = (PktColosseumShopInfo)req;
        if (pkt.response.success == true)
        {
            GameManager.instance.playerData.colosseumShopInfo = pkt.response;
        }

        m_PlayerEtcPacketCount--;
    }

    /// <summary>
    /// Does not lower the counter itself. In a guild it adds one and sends two requests, so with
    /// the original increment that is two up and two down; outside a guild the join request
    /// response lowers it once.
    /// </summary>
    void OnRecvGuildInfo(object req, ApiClient client)
    {
        MetaNetworkManager.Log(client.debugLogString);
        Overlay.instance.DeactivateLoadingIndicatorReq(req);

        GameManager.instance.guild.OnRecvGetMyGuild(req, client);

        if(GameManager.instance.guild.isInGuild == true)
        {
            m_PlayerEtcPacketCount++;
            MetaNetworkManager.SendGuildMemberList(OnRecvGuildMemberList, GameManager.instance.guild.guildInfo.guildGUID);
            MetaNetworkManager.SendGetGuildShopList(OnRecvGetGuildShopList, GameManager.instance.guild.guildInfo.guildGUID);
        }
        else
        {
            MetaNetworkManager.SendGuildJoinRequestList_Player(OnRecvGuildJoinRequestInfo);
        }

        return;
    }

    void OnRecvGuildJoinRequestInfo(object req, ApiClient client)
    {
        MetaNetworkManager.Log(client.debugLogString);
        Overlay.instance.DeactivateLoadingIndicatorReq(req);

        GameManager.instance.guild.OnRecvGuildJoinRequestList_Player(req, client);

        m_PlayerEtcPacketCount--;
    }

    void OnRecvGuildMemberList(object req, ApiClient client)
    {
        MetaNetworkManager.Log(client.debugLogString);

        GameManager.instance.guild.OnRecvGuildMemberList(req, client);
        m_PlayerEtcPacketCount--;
    }

    /// <summary>
    /// For each group, the inventory type is parsed from its first entry's name and the group is
    /// added only if that type has no entry yet, so existing lists are kept. Enum.Parse throws on a
    /// name that is not an INVENTORY_TYPE member.
    /// </summary>
    public void OnRecvInventoryShopInfo(object req, ApiClient client)
    {
        MetaNetworkManager.Log(client.debugLogString);
        Overlay.instance.DeactivateLoadingIndicatorReq(req);

        PktInventoryShopInfo pkt = (PktInventoryShopInfo)req;
        
        Dictionary<INVENTORY_TYPE, List<InventoryShopInfo>> table = TableManager.instance.GetTable<ItemTableList>().inventoryShopInfoTable;
        List<InventoryShopInfo> list = null;
        for(int i = 0; i < pkt.response.InventoryShopList.Count; ++i)
        {
            for(int j = 0; j < pkt.response.InventoryShopList[i].List.Count; ++j)
            {
                List<InventoryShopInfo> tempList = pkt.response.InventoryShopList[i].List;
                INVENTORY_TYPE type = (INVENTORY_TYPE)System.Enum.Parse(typeof(INVENTORY_TYPE), tempList[0].InventoryType);
                if ( table.TryGetValue(type, out list) == false)
                {
                    list = tempList;
                    table.Add(type, list);
                }
            }
        }

        TableManager.instance.GetTable<ItemTableList>().inventoryShopInfoType = pkt.response.ShopType;

        m_PlayerEtcPacketCount--;
    }

    /// <summary>
    /// Stores the response without checking success, unlike OnRecvPeriodShopInfo, and also lowers
    /// the counter.
    /// </summary>
    public void OnRecvSendPeriodShopInfo(object req, ApiClient client)
    {
        MetaNetworkManager.Log(client.debugLogString);
        Overlay.instance.DeactivateLoadingIndicatorReq(req);

        PktPeriodShopInfo pkt = (PktPeriodShopInfo)req;
        GameManager.instance.playerData.periodShopInfo = pkt.response;

        m_PlayerEtcPacketCount--;
    }

    /// <summary>
    /// Replaces the list with the server's, then inserts a fixed emoticon entry with ItemID 0 at
    /// index 0, so it is always first.
    /// </summary>
    public void OnRecvGetPermanentItemList(object req, ApiClient client)
    {
        MetaNetworkManager.Log(client.debugLogString);
        Overlay.instance.DeactivateLoadingIndicatorReq(req);

        PktGetPermanentItemList pkt = (PktGetPermanentItemList)req;
        GameManager.instance.playerData.permanentItemDataList = pkt.response.PermanentData;

        PermanentItemData data = new PermanentItemData();
        data.ItemID = 0;
        data.NameStringID = "GameUI_Common_Chat_NormalEmoticon";
        data.PermanentType = "EmoticonItem";
        data.TableName = "EmoticonTable";
        data.Count = 1;
        data.StartTime = string.Empty;
        data.EndTime = string.Empty;

        GameManager.instance.playerData.permanentItemDataList.Insert(0, data);
        
        m_PlayerEtcPacketCount--;
    }

    /// <summary>
    /// An error response sets the registered email to empty rather than leaving the previous value.
    /// </summary>
    public void OnRecvgAuthRegistered(object req, ApiClient client)
    {
        MetaNetworkManager.Log(client.debugLogString);
        Overlay.instance.DeactivateLoadingIndicatorReq(req);

        PktGAuthEmailRegistered pkt = (PktGAuthEmailRegistered)req;
        if (pkt.IsError() == true)
        {
            GameManager.instance.playerData.RegistEmail = string.Empty;
        }
        else
        {
            GameManager.instance.playerData.RegistEmail = pkt.response.email;
        }

        m_PlayerEtcPacketCount--;
    }

    /// <summary>
    /// An error leaves trainingInfos null, so readers must handle null.
    /// </summary>
    public void OnRecvGetSkillTrainingList(object req, ApiClient client)
	{
		MetaNetworkManager.Log(client.debugLogString);
		Overlay.instance.DeactivateLoadingIndicatorReq(req);

		PktSkillTrainingList pkt = (PktSkillTrainingList)req;
		if (pkt.IsError() == true)
		{
			GameManager.instance.playerData.trainingInfos = null;
		}
		else
		{
			GameManager.instance.playerData.trainingInfos = pkt.response.TrainingInfos;
		}

		m_PlayerEtcPacketCount--;
	}

	protected virtual void EndPacketSequence()
	{

	}

	/// <summary>
	/// Locks touch, fades out, reinitializes Lua and waits for tables before marking the intro
	/// tutorial incomplete and pushing the tutorial script. Touch is not unlocked here.
	/// </summary>
	public IEnumerator MoveToTutorial()
	{
		GameUtility.LockTouch(true);

		const float fadeOutDuration = 0.5f;
		yield return Overlay.instance.FadeOut(fadeOutDuration);

		LuaScriptManager.Instance.Initialize();

		// Waits one frame only when a quest manager exists.
		if(GameManager.instance.questManager != null)
		{
		    yield return null;
		}

		yield return GameManager.instance.WaitForLoadTablesAsync();

		EventManager.SetCompleteIntroTutorial(false);
		VillageHud.LoadEventState(true);
		EventManager.Instance.PushEventScript("New_TutorialDefaultCombat", true);
	}


	/// <summary>
	/// Waits for any preload still running, fades out, resets default characters and marks the
	/// intro complete before switching to the village mode.
	/// </summary>
	protected IEnumerator GotoVillage()
	{
		if (m_isPreloadingCharacters)
		{
			Overlay.instance.ActivateLoadingIndicator(true, "PreloadCharacter");
			yield return new WaitWhile(()=> { return m_isPreloadingCharacters; });
			Overlay.instance.ActivateLoadingIndicator(false, "PreloadCharacter");
		}

		const float fadeOutDuration = 0.5f;
		yield return Overlay.instance.FadeOut(fadeOutDuration);

		// ReInit Default Characters
		GameManager.instance.playerData.InitDefaultCharacterDatas();

		EventManager.SetCompleteIntroTutorial(true);

		GameManager.instance.ChangeMode(GameManager.GameMode.VILLAGE);
		yield return null;
	}

    /// <summary>
    /// On success stores the returned secret key and device id, then migrates or requests an access
    /// token. On error, Missing UDID triggers a fresh registration; any other error goes to
    /// OnGAuthLoginFailed.
    /// </summary>
    protected void OnRecvGAuthUDID(object req, ApiClient client)
    {
        MetaNetworkManager.Log(client.debugLogString);
        Overlay.instance.DeactivateLoadingIndicatorReq(req);

        PktGAuthUDID pkt = (PktGAuthUDID)req;

        string vendorId = PlatformManager.Instance.GetIDFV();
        string advertisementId = PlatformManager.Instance.GetIDFA();
        
        if (pkt.IsError() == false)
        {
            string secretKey = pkt.response.secret_key;
            string deviceID = pkt.response.device_id;
           
            PlatformManager.Instance.SetSecretKey(secretKey);
            PlatformManager.Instance.SetDeviceAccountID(deviceID);

            if (m_isMigration)
            {
                ProcessMigration();
            }
            else
            {
                MetaNetworkManager.Send_gAuthAccessToken(OnRecvGAuthAccessToken, OnRecvGAuthAccessToken, secretKey, deviceID, vendorId, advertisementId, true);
            }
        }
        else
        {
            MetaNetworkManager.Log(pkt.responseErrorText);
            if (pkt.responseErrorText == "Missing UDID")
            {
                string secretKey = PlatformManager.Instance.GetSecretKey();
                MetaNetworkManager.Send_gAuthRegister(OnRecvGAuthRegister, secretKey, vendorId, advertisementId, true);
            }
            else
            {
                OnGAuthLoginFailed();
            }
        }
    }

    /// <summary>
    /// Stores the new device id and reuses the stored secret key. checkLogin is true only when the
    /// current mode is LOGIN.
    /// </summary>
    protected void OnRecvGAuthRegister(object req, ApiClient client)
    {
        MetaNetworkManager.Log(client.debugLogString);
        Overlay.instance.DeactivateLoadingIndicatorReq(req);

        PktGAuthRegister pkt = (PktGAuthRegister)req;

        string deviceID = pkt.response.device_id;
        string secretKey = PlatformManager.Instance.GetSecretKey();
        string vendorId = PlatformManager.Instance.GetIDFV();
        string advertisementId = PlatformManager.Instance.GetIDFA();

        PlatformManager.Instance.SetDeviceAccountID(deviceID);

        if (m_isMigration)
        {
            ProcessMigration();
        }
        else
        {
            bool checkLogin = false;
            if (GameManager.instance.currentGameMode == GameManager.GameMode.LOGIN)
                checkLogin = true;

            MetaNetworkManager.Send_gAuthAccessToken(OnRecvGAuthAccessToken, OnRecvGAuthAccessToken, secretKey, deviceID, vendorId, advertisementId, checkLogin);
        }
    }

    /// <summary>
    /// The same handler is passed for both callback parameters of the token request and branches on
    /// IsError. A token leads to StartLogin with the device account id. Reject authentication
    /// clears saved preferences, shows the error popup and asks for a new key; any other error is
    /// only logged.
    /// </summary>
    protected void OnRecvGAuthAccessToken(object req, ApiClient client)
    {
        MetaNetworkManager.Log(client.debugLogString);
        Overlay.instance.DeactivateLoadingIndicatorReq(req);

        PktGAuthAccessToken pkt = (PktGAuthAccessToken)req;

        if (pkt.IsError() == false)
        {
            string accessToken = pkt.response.access_token;
            PlatformManager.Instance.SetAccessToken(accessToken);

            string uniqueId = PlatformManager.Instance.GetDeviceAccountID();

            bool checkLogin = false;
            if (GameManager.instance.currentGameMode == GameManager.GameMode.LOGIN)
                checkLogin = true;

            MetaNetworkManager.SendStartLogin(OnRecvStartLogin, uniqueId, string.Empty, checkLogin);
        }
        else
        {
            MetaNetworkManager.Log(pkt.responseErrorText);
            if (pkt.responseErrorText == "Reject authentication")
            {
                // GW 로그인시 재로그인을 통한 재인증 필요(서버 이원화 이슈로 일단 재로그인을 유도)
                TitleModeController.ClearPrevPlayerPref();

                // Uses a generic error key when there is no received data.
                string errorText = (pkt.baseRecvData == null) ? "GameUI_Common_CodeError" : TableManager.instance.GetTable<ErrorCodeTable>().GetErrorCodeUIStringKey(pkt.baseRecvData.err);
                Overlay.instance.DeactivateToastMessage();
                PopupManager.instance.ShowOnebuttonPopupLocalized(string.Empty, errorText, "GameUI_Common_Ok");
                PlatformManager.Instance.RequestToGetSKey(true);
            }
        }
    }

    /// <summary>
    /// Resends registration with the stored key and ids, with checkLogin always true.
    /// </summary>
    public void GAuthRegisterAgain()
    {
        string secretKey = PlatformManager.Instance.GetSecretKey();
        string vendorId = PlatformManager.Instance.GetIDFV();
        string advertisementId = PlatformManager.Instance.GetIDFA();
        MetaNetworkManager.Send_gAuthRegister(OnRecvGAuthRegister, secretKey, vendorId, advertisementId, true);
    }

    /// <summary>
    /// Marks the client logged in, stores user id, account name, server time and game host, saves
    /// the nick name and player code securely, then calls ProcessLogin; the loading indicator is
    /// released only after ProcessLogin returns.
    /// </summary>
    protected void OnRecvStartLogin(object req, ApiClient client)
    {
        MetaNetworkManager.Log(client.debugLogString);

        Login login = (Login)req;

        ApiClient.instance.loggedIn = true;
        GameManager.instance.playerData.userId = login.response.UserID;
        GameManager.instance.playerData.accountName = login.response.AccountName;

        TimerManager.instance.SetServerTime(login.response.CurrentServerTime);

        EventManager.SetServerLoginTime(login.response.CurrentServerTime);

        ApiClient.instance.gameHost = login.response.GameServerUrl;

        GamePlayProperty.SecureSavePlayerPrefString("NickName", login.response.AccountName);
        GamePlayProperty.SecureSavePlayerPrefString("PlayerCode", login.response.UserID);

        ProcessLogin();

        Overlay.instance.DeactivateLoadingIndicatorReq(req);
    }

    protected virtual void OnGAuthLoginFailed()
    { }

    protected virtual void ProcessMigration()
    { }

    protected virtual void ProcessLogin()
    { }
}
