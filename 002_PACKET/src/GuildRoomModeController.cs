/*
 * Runs the guild room scene. The Start coroutine queues and loads the room's assets and scene,
 * then waits for the guild member list from the server. It then reads spawn points from trigger
 * children, places the local player's character, and requests character data for members already
 * in the room. Every character, local or remote, takes a random free user slot, and the HUD chat
 * balloon with that slot's index is linked to the actor. Remote member data is kept in
 * _loadedGuildMemberList with a created flag, so data that arrives before _started is set, or when
 * no slot is free, can be placed later: at the end of Start, or when a leaving member frees a
 * slot.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GuildRoomModeController : BaseModeController
{
    /// <summary>
    /// One character spawn slot; index matches the HUD text balloon added for it, and used and
    /// owner are set together when a character takes the slot and cleared together when its member
    /// leaves.
    /// </summary>
    public class GuildRoomUserPositionInfo
    {
        public int index;
        public Transform transform;
        public bool used;
        public PlayerActor owner;

        /// <summary>
        /// Animation played by the character placed here, parsed case-insensitively from the area's
        /// string.
        /// </summary>
        public ActionKind startActionKind;
    }

    /// <summary>
    /// Object spawn slot collected from OBJECT triggers; objectId is not assigned anywhere in this
    /// class.
    /// </summary>
    public class GuildRoomObjectPositionInfo
    {
        public Transform transform;
        public bool used;
        public int objectId;
    }

    private GuildRoomHud guildRoomHud;

    private List<GuildRoomUserPositionInfo> _listGuildRoomUserPositionInfo = new List<GuildRoomUserPositionInfo>();
    private List<GuildRoomObjectPositionInfo> _listGuildRoomObjectPositionInfo = new List<GuildRoomObjectPositionInfo>();
    private Transform _guildTreasureBoxArea;

    /// <summary>
    /// Set by the member-list callback and polled by CoGetMemberList, which resets it after each
    /// wait so a later request waits again.
    /// </summary>
    private bool isGetMemberList = false;

    /// <summary>
    /// Member data received from the server; created becomes true once an actor has been placed for
    /// it, while false entries are waiting for the room to finish loading or for a free slot.
    /// </summary>
    public class LoadedGuildMember
    {
        public JsonNeighbor memberData;
        public bool created;
    }

    private List<LoadedGuildMember> _loadedGuildMemberList = new List<LoadedGuildMember>();

    //===========================================
    //  Properties
    //===========================================

    public Transform guildTreasureBoxArea { get { return _guildTreasureBoxArea; } }

    //===========================================
    //  MonoBehaviour Methods
    //===========================================
    protected override void Awake()
    {
        base.Awake();
    }

    /// <summary>
    /// The order matters: the member list must arrive before CreateAlreadyJoinedMemberCharacter,
    /// which looks up user ids in guild.guildMemberList, and GetSpawnTrans must run before any
    /// character is created, because creation needs slots.
    /// </summary>
    private IEnumerator Start()
    {
        yield return GameUtility.PrepareLoadingScene();

        // The room level joins the loading queue only when maps come from bundles and the bundle
        // holds it; the treasure box asset is always queued.
        if (GameManager.instance.useBundleMap)
        {
            if (ABDownloader.Instance.IsLevelExistInAssetBundle("Guild_Room_01"))
            {
                UILoadingBase.Instance.AddAssetNameToLoad("Guild_Room_01");
            }
        }

        UILoadingBase.Instance.AddAssetNameToLoad("Units/Enemy/TreasureBoxGuild/TreasureBoxGuild01");

        // Starts the queue; the loop below then checks once a second until it is done.
        UILoadingBase.Instance.StartToLoad();

        while (!UILoadingBase.Instance.IsDone()) yield return new WaitForSeconds(1f);

        // Scene loading is skipped when the room is already the active scene; otherwise the bundle
        // level is used if present, else the scene is loaded by name.
        if (SceneManager.GetActiveScene().name != "Guild_Room_01")
        {
            if (GameManager.instance.useBundleMap)
            {
                if (ABDownloader.Instance.IsLevelExistInAssetBundle("Guild_Room_01"))
                {
                    yield return ABDownloader.Instance.LoadLevelAsync("Guild_Room_01");
                }
                else
                {
                    yield return SceneManager.LoadSceneAsync("Guild_Room_01");
                }
            }
            else
            {
                yield return SceneManager.LoadSceneAsync("Guild_Room_01");
            }
        }

        UILoadingBase.Instance.DisableAudioListener();

        RotationManager.Instance.SetUIRootProperties(GameObject.Find("Screen2D").GetComponent<UIRoot>());
        LetterBox.instance.Refresh();
        RotationManager.Instance.OnOrientationChanged += this.OnOrientationChanged;
        OnOrientationChanged();

        SoundManager.instance.PlayBGMVillage(false);

        // Blocks the rest of setup until the member list has been received.
        yield return StartCoroutine(CoGetMemberList());

        GetSpawnTrans();
        // The local character is placed first, so it takes a slot before any guild member.
        CreateMainCharacter(1);

        if (ChatManager.instance.GuildRoomMemberGUIDList.Count > 0)
        {
            CreateAlreadyJoinedMemberCharacter(ChatManager.instance.GuildRoomMemberGUIDList);
        }

        // The treasure box bundle is loaded before the HUD initialises the guild box.
        if (GameManager.IsUsingBundle())
        {
            yield return ABDownloader.Instance.LoadBundleOfAssetAsync("Units/Enemy/TreasureBoxGuild/TreasureBoxGuild01");
        }

        guildRoomHud = GameObject.Find("Screen2D/GuildRoomHud").GetComponent<GuildRoomHud>();
        guildRoomHud.InitGuildBox();

        yield return null;

        UILoadingBase.Instance.RemoveLoadingScene();

        // The village's chat window went with its scene: the room sets its own up (its lines go to the guild channel).
        WindowChat windowChat = StaticFunction.InitChattingWindow();
        if (windowChat != null) windowChat.SetActiveChattingWindow(true);

        // From here on CreateGuildMemberCharacter places actors instead of only recording their
        // data.
        _started = true;

        // Entries recorded while loading are placed now; forceCrate true stops a second entry
        // being added. For example, two member responses that arrived during loading left two
        // entries with created false, and both get slots here.
        if (_loadedGuildMemberList.Count > 0)
        {
            for (int i = 0; i < _loadedGuildMemberList.Count; ++i)
            {
                CreateGuildMemberCharacter(1, _loadedGuildMemberList[i].memberData, true);
            }
        }
    }

    public bool isLoadedGuildRoom() { return _started; }

    /// <summary>
    /// Sends the request and then yields one frame at a time until OnRecvGuildMemberList sets the
    /// flag.
    /// </summary>
    private IEnumerator CoGetMemberList()
    {
        MetaNetworkManager.SendGuildMemberList(OnRecvGuildMemberList, GameManager.instance.guild.guildInfo.guildGUID);

        while (!isGetMemberList)
        {
            yield return null;
        }

        isGetMemberList = false;
    }

    void OnRecvGuildMemberList(object req, ApiClient client)
    {
        GameManager.instance.guild.OnRecvGuildMemberList(req, client);

        isGetMemberList = true;
    }

    /// <summary>
    /// Walks the direct children of UserTrigger/Trigger and skips any without a GuildRoomArea. USER
    /// slots are numbered only among USER children, so children ordered USER, OBJECT, USER get
    /// indices 0 and 1. If several TREASUREBOX children exist, the last one is kept. Without the
    /// trigger object no slots exist and every character creation returns early.
    /// </summary>
    private void GetSpawnTrans()
    {
        GameObject trigger = GameObject.Find("UserTrigger/Trigger");
        if (trigger != null)
        {
            int index = 0;
            for (int i = 0; i < trigger.transform.childCount; ++i)
            {
                Transform child = trigger.transform.GetChild(i);

                GuildRoomArea roomArea = child.GetComponent<GuildRoomArea>();
                if (roomArea == null)
                    continue;

                switch (roomArea.guildRoomTriggerType)
                {
                    case GuildRoomArea.GuildRoomTriggerType.USER:
                        GuildRoomUserPositionInfo info = new GuildRoomUserPositionInfo();
                        info.transform = child;
                        info.used = false;
                        info.owner = null;

                        info.startActionKind = (ActionKind)Enum.Parse(typeof(ActionKind), roomArea.startActionKind, true);

                        info.index = index;

                        _listGuildRoomUserPositionInfo.Add(info);

                        GuildRoomHud.instance.AddTextBalloon(index);

                        ++index;

                        break;

                    case GuildRoomArea.GuildRoomTriggerType.OBJECT:
                        GuildRoomObjectPositionInfo info2 = new GuildRoomObjectPositionInfo();
                        info2.transform = child;
                        info2.used = false;

                        _listGuildRoomObjectPositionInfo.Add(info2);
                        break;

                    case GuildRoomArea.GuildRoomTriggerType.TREASUREBOX:
                        _guildTreasureBoxArea = child;
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Collects the indices of unused slots and picks one uniformly; the int Random.Range excludes
    /// its maximum, so three free slots yield a pick of 0 to 2. Returns null when every slot is
    /// used or none exist.
    /// </summary>
    private GuildRoomUserPositionInfo GetUnusedUserPositionInfoRandom()
    {
        List<int> unusedList = new List<int>();
        for (int i = 0; i < _listGuildRoomUserPositionInfo.Count; ++i)
        {
            if (_listGuildRoomUserPositionInfo[i].used == false)
            {
                unusedList.Add(i);
            }
        }

        if (unusedList.Count == 0)
            return null;

        return _listGuildRoomUserPositionInfo[unusedList[UnityEngine.Random.Range(0, unusedList.Count)]];
    }

    //===========================================
    //  Methods
    //===========================================
    public PlayerActor CreateMainCharacter(int teamId)
    {
        // Returns null without creating anything when no slot is free.
        GuildRoomUserPositionInfo guildRoomUserPositionInfo = GetUnusedUserPositionInfoRandom();
        if (guildRoomUserPositionInfo == null)
        {
            return null;
        }

        CharacterKeyType main_character_guid = GameManager.instance.playerData.mainCharacterGUID;
        string characterPrefabName = CharacterData.GetVillageCharacterPrefabName(GameManager.instance.playerData.GetCharacterData(main_character_guid).mainClassType);

        PlayerActor pc = PlayerActor.Create(teamId, main_character_guid, CharacterControllerType.PLAYER, characterPrefabName, GameManager.instance.playerData.GetAiId(main_character_guid));

        // The slot is claimed only when the actor has a controller; otherwise pc is still returned
        // and the slot stays free.
        if(pc.actorController != null)
        {
            // position setting
            pc.transform.localPosition = guildRoomUserPositionInfo.transform.position;
            pc.transform.localRotation = guildRoomUserPositionInfo.transform.rotation;

            pc.actorAi.DeactiveAI();
            pc.actorController.SetAnimation(guildRoomUserPositionInfo.startActionKind);

            guildRoomUserPositionInfo.used = true;
            guildRoomUserPositionInfo.owner = pc;

            // Storing the local player's guid lets GetUserPositionInfo find this slot by guid.
            guildRoomUserPositionInfo.owner.user_guid = GameManager.instance.playerData.guid;

            GuildRoomHud.instance.UpdateChatBoxActor(guildRoomUserPositionInfo.index, pc);

            // The local actor is registered as the player-controlled actor rather than added as a
            // team member.
            GameManager.instance.currentGameModeController.teamManager.SetPlayerControllerActor(pc);
        }

        return pc;
    }

	/// <summary>
	/// Maps player ids to user ids through the guild member list; ids not found are logged and
	/// skipped. When none match, no request is sent; otherwise one batched request is sent and
	/// OnRecvMemberListData handles the reply.
	/// </summary>
	public void CreateAlreadyJoinedMemberCharacter( List<PlayerKeyType> memberGUIDList )
	{
		List<string> userIdList = new List<string>();
		for (int i = 0; i < memberGUIDList.Count; ++i)
		{
			GuildMemberData guildMemberData = GameManager.instance.guild.guildMemberList.Find(x => x.playerId == memberGUIDList[i]);
			if (guildMemberData != null)
			{
				userIdList.Add(guildMemberData.userId);
			}
			else
			{
				GLog.Debug.LogError("### wrong person in guild room => " + (string)memberGUIDList[i]);
			}
		}

		if (userIdList.Count == 0)
			return;

		PktMainCharacterListSearchDistributed pktApi = new PktMainCharacterListSearchDistributed(userIdList);
		ApiClient.instance.SendPacket(pktApi, OnRecvMemberListData,true);
	}

	/// <summary>
	/// Requests one member's character data; a guid not in the guild member list is ignored.
	/// </summary>
	public void EnterGuildMember(PlayerKeyType guid) {
		GuildMemberData guildMemberData = GameManager.instance.guild.guildMemberList.Find(x => x.playerId == guid);
		if (guildMemberData != null)
		{
			PktMainCharacterSearchDistributed pktApi = new PktMainCharacterSearchDistributed(guildMemberData.userId);
			ApiClient.instance.SendPacket(pktApi, OnRecvMemberData, true);
		}
	}

    /// <summary>
    /// First drops entries for this guid still waiting for a slot. If the member held a slot, its
    /// actor is removed, the slot is freed, any remaining entries for the guid are removed, and the
    /// first waiting entry, if any, is placed in the freed slot.
    /// </summary>
    public void LeaveGuildMember(PlayerKeyType guid)
    {

        GuildRoomUserPositionInfo info = _listGuildRoomUserPositionInfo.Find(x => x.owner != null &&
                                                                                  x.owner.user_guid == guid);

        _loadedGuildMemberList.RemoveAll(x => x.created == false && x.memberData.PlayerData.guid == guid);

        if (info != null)
        {
            teamManager.RemoveActor(info.owner);

            info.used = false;
            info.owner = null;
            for (int i = 0; i < _loadedGuildMemberList.Count; ++i)
            {
                if (_loadedGuildMemberList[i].memberData.PlayerData.guid == guid)
                {
                    _loadedGuildMemberList.RemoveAt(i);
                }
            }

            for (int i = 0; i < _loadedGuildMemberList.Count; ++i)
            {
                if (_loadedGuildMemberList[i].created == false)
                {
                    // forceCrate is true because the entry is already recorded; the loop stops
                    // after one, since only one slot was freed.
                    CreateGuildMemberCharacter(1, _loadedGuildMemberList[i].memberData, true);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Linear search by owner guid; returns null for anyone without a placed actor.
    /// </summary>
    public GuildRoomUserPositionInfo GetUserPositionInfo(PlayerKeyType user_guid)
    {
        for (int i = 0; i < _listGuildRoomUserPositionInfo.Count; ++i)
        {
            if (_listGuildRoomUserPositionInfo[i].owner != null)
            {
				if (_listGuildRoomUserPositionInfo [i].owner.user_guid == user_guid) {
					return _listGuildRoomUserPositionInfo [i];
				}
			}
        }

        return null;
    }

	/// <summary>
	/// Both response handlers hide the request's loading indicator and pass each returned neighbor
	/// on with forceCrate false, so a guid already recorded is not added again.
	/// </summary>
	void OnRecvMemberListData(object req, ApiClient client)
	{
		Overlay.instance.DeactivateLoadingIndicatorReq(req);

		PktMainCharacterListSearchDistributed res = (req as PktMainCharacterListSearchDistributed);
		for (int i = 0; i < res.response.NeighborDataList.Count; ++i)
		{
			CreateGuildMemberCharacter(1, res.response.NeighborDataList[i]);
		}
	}

	void OnRecvMemberData(object req, ApiClient client)
	{
		Overlay.instance.DeactivateLoadingIndicatorReq(req);

		PktMainCharacterSearchDistributed res = (req as PktMainCharacterSearchDistributed);
		for (int i = 0; i < res.response.NeighborDataList.Count; ++i)
		{
			CreateGuildMemberCharacter(1, res.response.NeighborDataList[i],false);
		}
	}

    /// <summary>
    /// Empties the record of received member data; actors already placed stay in the room.
    /// </summary>
    public void ResetLoadedGuildMemberList()
    {
        _loadedGuildMemberList.RemoveRange(0,_loadedGuildMemberList.Count);
        _loadedGuildMemberList.Clear();

    }

    /// <summary>
    /// With forceCrate false, returns at once if the guid is already recorded, else records it with
    /// created false. With true, both steps are skipped because the caller already holds the entry.
    /// Either way it stops before _started or when no slot is free, leaving the entry for later
    /// placement.
    /// </summary>
    void CreateGuildMemberCharacter(int teamId, JsonNeighbor inJsonNeighbor, bool forceCrate = false)
    {
        for (int i = 0; i < _loadedGuildMemberList.Count; ++i)
        {
            if (forceCrate == false && _loadedGuildMemberList[i].memberData.PlayerData.guid == inJsonNeighbor.PlayerData.guid)
            {
                return;
            }
        }

        if (!forceCrate)
        {
            LoadedGuildMember loadedGuildMember = new LoadedGuildMember();
            loadedGuildMember.memberData = inJsonNeighbor;
            loadedGuildMember.created = false;
            _loadedGuildMemberList.Add(loadedGuildMember);
        }

        if (_started == false)
        {
            return;
        }

        GuildRoomUserPositionInfo guildRoomUserPositionInfo = GetUnusedUserPositionInfoRandom();
        if(guildRoomUserPositionInfo == null)
        {
            return;
        }

        // The created actor is positioned through its actorController's transform.
        PlayerActor pc = StaticFunction.CreateActorByNeighborData(inJsonNeighbor,true);
        pc.actorController.transform.localPosition = guildRoomUserPositionInfo.transform.position;
        pc.actorController.transform.localRotation = guildRoomUserPositionInfo.transform.rotation;

        pc.actorAi.DeactiveAI();
        pc.actorController.SetAnimation(guildRoomUserPositionInfo.startActionKind);

        guildRoomUserPositionInfo.used = true;
        guildRoomUserPositionInfo.owner = pc;

        // The neighbor's guid is what LeaveGuildMember and GetUserPositionInfo match against
        // later.
        guildRoomUserPositionInfo.owner.user_guid = inJsonNeighbor.PlayerData.guid;
        GuildRoomHud.instance.UpdateChatBoxActor(guildRoomUserPositionInfo.index, pc);

        GameManager.instance.currentGameModeController.teamManager.AddActor(teamId, pc);

        // Marks every entry with this guid as created, so later slot filling skips it.
        for (int i = 0; i < _loadedGuildMemberList.Count; ++i)
        {
            if (_loadedGuildMemberList[i].memberData.PlayerData.guid == inJsonNeighbor.PlayerData.guid)
            {
                _loadedGuildMemberList[i].created = true;
            }
        }
    }

    /// <summary>
    /// Cleanup is skipped while the game is shutting down; otherwise the orientation handler is
    /// unsubscribed, all actors are removed and the guild treasure box is destroyed.
    /// </summary>
    protected override void OnDestroy()
    {
        if (GameManager.isShuttingDown) return;

        base.OnDestroy();

        RotationManager.Instance.OnOrientationChanged -= this.OnOrientationChanged;

        _teamManager.RemoveAllActorObjects();
        GameManager.instance.guild.guildTreasureBox.Destroy();
    }

    public void OnOrientationChanged()
    {
    }

    /// <summary>
    /// Ignored until Start has finished; then handed to the HUD when one exists.
    /// </summary>
    public override void OnBackButton()
    {
        if (isLoadedGuildRoom() == false)
            return;

        if (GuildRoomHud.instance != null)
            GuildRoomHud.instance.OnClickBack();
    }
}
