/*
 * Runs the client side of a multiplayer nest session over a RelayClient. It creates, matches or
 * joins rooms, shows the other party members, monsters and summons as locally simulated actors,
 * and relays gameplay events in both directions. Outgoing events go through Send methods that
 * check the connection and state, then start a coroutine that makes one relay call. Incoming
 * packets reach On methods, which look up the target by GUID in the party, monster, boss or
 * area-actor dictionaries and apply the change. Shared state decides what runs: the host flag, the
 * net state, the _nestProcess bits and the load-complete and zone-move flags. ClearNestInfo,
 * ClearSession and the leave paths reset that state between sessions.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Text;
using System.Collections.Generic;
using wise.net;
using Ai;
using Newtonsoft.Json;

/// <summary>
/// Singleton component that owns the relay connection and every dictionary of simulated actors.
/// Other code reaches it through the static instance property.
/// </summary>
public class SimulationManager : MonoBehaviour
{
    /// <summary>
    /// Filled on the first read of instance, either with a component found in the scene or with a
    /// newly created one.
    /// </summary>
    private static SimulationManager _instance;

    /// <summary>
    /// The single relay connection, created with the field. Update pumps it every frame, and
    /// OnDestroy or Disconnect closes it.
    /// </summary>
    private RelayClient		_relayClient = new RelayClient();
    /// <summary>
    /// Set to CONNECTED only by the private JoinMe and set back to NONE by the leave and disconnect
    /// paths. Most Send methods and UpdatePlayAnimation return early unless it is CONNECTED.
    /// </summary>
    private NETSTATE		mNetState = NETSTATE.NONE;

    /// <summary>
    /// Used as bit flags, not as the sequential values the trailing note lists. LoadingEnd sets bit
    /// 2 when local loading is done. SpawnMonster and SetSpawnProcess set bit 4 once monster
    /// spawning has begun. SpawnMonster queues spawns while bit 2 is clear, and OnLoadCompleteAll
    /// replays the queue on non-hosts only when bit 4 is set. ClearNestInfo and OnZoneMoveForce
    /// reset it to 0.
    /// </summary>
    private int _nestProcess = 0; // 0:enter, 1:load complete, 2:monster ready;
    /// <summary>
    /// The local player's account key. It is compared with incoming ids to tell the local user from
    /// others, for example in AddNestParty, ClearConnectInfoAsync, OnLeaveNest and OnBanUser.
    /// </summary>
    private PlayerKeyType _user_guid;
    /// <summary>
    /// Account name of the local player. It is passed on leave so ClearConnectInfo can log it.
    /// </summary>
    private string _accountName;
    /// <summary>
    /// Relay address chosen in Awake, either from the patch manager for bundle builds or from the
    /// BuildSettings asset otherwise.
    /// </summary>
    private string _relayGameHost;
    /// <summary>
    /// Holds only the other party members; the local player is kept in _myInfo, and AddNestParty
    /// refuses the local user id. Party position n (n &gt;= 1) maps to index n-1 here, so the order
    /// of this list matters to GetGuidByPartyPosition.
    /// </summary>
    private List<NestPartyInfo>	_nestPartyList				= new List<NestPartyInfo>();
    /// <summary>
    /// Player actors keyed by character GUID. In the waiting room it also holds the local player's
    /// actor, because CreateAllWaitRoomSimulationActor creates one for _myInfo.
    /// </summary>
    private Dictionary <CharacterKeyType, PlayerActor> _simulationArmyList		= new Dictionary<CharacterKeyType, PlayerActor>();

    // Timer
    int mPerSecTimerKey = -1;
    /// <summary>
    /// Timer keys returned by TimerManager: the 0.2 s position sender and the 5 s heartbeat. A
    /// value of -1 means no timer is registered, which StopSimulation and ClearHeartBeat restore
    /// after removing them.
    /// </summary>
    int mPerSecHeartBeat = -1;
    /// <summary>
    /// Each quantity has a current value (_yAngle, _posX, _posZ), written by UpdateMoveInfo and
    /// UpdatePlayAnimation, and a last-sent value. perSecondSendData sends a move packet when they
    /// differ by more than 3 degrees of yaw or 0.1 units in the XZ plane, and then copies current
    /// into last-sent.
    /// </summary>
    private float _sendYAngle = 0;
    private float _yAngle = 0;
    private float _sendPosX = 0;
    private float _posX = 0;
    private float _sendPosZ = 0;
    private float _posZ = 0;
    /// <summary>
    /// Last action kind sent for the local player. Starting at LAST means the first real action is
    /// never treated as a repeat.
    /// </summary>
    private ActionKind _sendActionKind = ActionKind.LAST;

    /// <summary>
    /// Channel received in JoinMe; 0 means no channel. It is put into leave packets and chat
    /// packets.
    /// </summary>
    uint		_joinedChannel							= 0;
    /// <summary>
    /// Only stored and exposed through joinedPrivate; nothing else in the class reads it.
    /// </summary>
    bool _joinedPrivate = false;

    /// <summary>
    /// While true, OnPlayCutScene ignores remote cut-scene requests. ClearNestInfo resets it.
    /// </summary>
    bool _connectBreak = false;
    // quest
    int		_questID					= 0;

    //nest type //
    private NEST_TYPE _nestType = NEST_TYPE.NONE;

    /// <summary>
    /// Local player's party entry, built by the public JoinMe and replaced by ChangeCharacter.
    /// Methods such as GetHostGUID, GetPartyInfo, perSecondSendData and most On handlers read it
    /// without a null check, so JoinMe must have run first.
    /// </summary>
    private NestPartyInfo _myInfo;
    
    // open info
    List<bool>	_slotOpenInfo				= new List<bool>();

    // reward info
    List<NestRewardInfo> _nestRewardInfo = new List<NestRewardInfo>();
    /// <summary>
    /// Kept sorted by point in descending order after every AddContributionPoint.
    /// GetAllPartyMemberSortByContributionPoint relies on that order.
    /// </summary>
    List<NestContributionPoint> _nestContributionPoint = new List<NestContributionPoint>();

    /// <summary>
    /// Set from the join packet, by OnChangeHost and by ChangeCharacter. It gates host-only sends,
    /// host-side monster movement reporting and host-only handling in OnAttack and OnChangeTarget.
    /// </summary>
    bool _bHost = false;
    /// <summary>
    /// Set by OnLoadCompleteAll and cleared by ClearNestInfo and OnZoneMoveForce. isAllLoadComplete
    /// does nothing until it is true.
    /// </summary>
    public bool allPlayerLoadComplete = false;

    /// <summary>
    /// Per-session counter for locally issued monster GUIDs. It is stored as a CharacterKeyType and
    /// parsed as a number each time GetSpawnMonsterGUID runs.
    /// </summary>
    CharacterKeyType _spawnMonsterCount = CharacterKeyType.DefaultValue;
    /// <summary>
    /// Actors whose movement this client reports to others. perSecondSendData walks it every tick,
    /// and UpdateMoveInfo and UpdatePlayAnimation update it only on the host.
    /// </summary>
    private Dictionary <CharacterKeyType, NestManagedActorInfo> _nestManagedActorList = new Dictionary<CharacterKeyType, NestManagedActorInfo>();
    /// <summary>
    /// Spawn packets received before local loading finished, keyed by relay GUID. OnLoadCompleteAll
    /// creates them and clears the list.
    /// </summary>
    private Dictionary <CharacterKeyType, NestSpawnedMonsterInfo> _nestSpawnedMonsterList = new Dictionary<CharacterKeyType, NestSpawnedMonsterInfo>();
    /// <summary>
    /// Normal monsters, bosses and area actors keyed by relay GUID. Incoming move, animation,
    /// attack, death and status packets are routed by looking the GUID up in these dictionaries in
    /// turn.
    /// </summary>
    private Dictionary <CharacterKeyType, MonsterActor> _simulationMonsterList = new Dictionary<CharacterKeyType, MonsterActor>();
    private Dictionary <CharacterKeyType, BossMonsterActor> _simulationBossMonsterList = new Dictionary<CharacterKeyType, BossMonsterActor>();
    private Dictionary<CharacterKeyType, AreaActor> _simulationAreaActorList = new Dictionary<CharacterKeyType, AreaActor>();

    /// <summary>
    /// Set from the flag carried by each dead packet. OnMove and SetAnimation stop applying remote
    /// coordinates once it is true.
    /// </summary>
    private bool _isClearMission = false;

    /// <summary>
    /// Event types that OnInteractionEvent handles.
    /// </summary>
    public enum NEST_INTERACTION_EVENT
    {
        NONE = 0,
        IGNORE_MAPCOLLIDER,    //{ACTOR/BOOL} ActorController~IgoreCol
        IGNORE_HITPARTS,	//{BOOL}
        HIDEMOB,            //{BOOL}   Actor~HideMob
        TRIGGER_HIT_AND_COLLISION,
    }

    /// <summary>
    /// Sub-kinds for TRIGGER_HIT_AND_COLLISION. OnInteractionEvent parses them by name from
    /// InteractionData.key with Enum.Parse, so a key must spell a member name exactly or the parse
    /// throws.
    /// </summary>
    public enum NEST_INTERACTION_EVENT_HIT_AND_COLLISION_TYPE
    {
        NONE = 0,
        UNIT_COLLISION,    //{BOSS/BOOL}	BossMonsterActor~partsTrigger
        ALL_COLLISION,    //{ALLACTOR/BOOL}	Actor~allCollisionTrigger
        IGNORE_HIT,    //{ALLACTOR/BOOL}	Actor~ignorehit
    }

    /// <summary>
    /// Key/value pair carried by an interaction event.
    /// </summary>
    public class InteractionData
    {
        public string key;
        /// <summary>
        /// Passed through Convert.ToBoolean by OnInteractionEvent, so 0 means false and any other
        /// value means true.
        /// </summary>
        public int value;
    }

    /// <summary>
    /// Set by OnZoneClear. The next boss created by CreateSimulationMonster copies
    /// syncTargetMonsterData onto itself and clears this flag. OnLoadCompleteAll also uses it to
    /// restore ghost mode for a dead local player after the zone change.
    /// </summary>
    public bool isZoneMove = false;

    /// <summary>
    /// Boss HP, stun and part states carried from the zone-clear packet into the boss of the next
    /// zone.
    /// </summary>
    public NestSyncTargetMonsterData syncTargetMonsterData = new NestSyncTargetMonsterData();

    public bool isClearMission
    {
        get { return _isClearMission; }
    }

    /// <summary>
    /// Mirrors the pause state sent by another client through OnNestApplicationPause; it is not set
    /// by local pausing here.
    /// </summary>
    private bool _isApplicationPause = false;
    public bool isApplicationPause
    {
        get { return _isApplicationPause; }
    }

    /// <summary>
    /// Set whenever a boss actor is created or registered; reset per session and per forced zone
    /// move.
    /// </summary>
    private bool _bossSpawned = false;
    /// <summary>
    /// Ensures the boss appear directing plays at most once per zone. isAllLoadComplete sets it,
    /// and ClearNestInfo and OnZoneMoveForce reset it.
    /// </summary>
    private bool _playedAppearCam = false;

    /// <summary>
    /// Receiver for system chat lines. SystemMessage buffers lines in systemMsgBuffer until a
    /// handler is registered and then flushes them.
    /// </summary>
    private OnMessageHandler	messageHandler = null;
    /// <summary>
    /// System chat lines waiting for a handler, in the order they were produced.
    /// </summary>
    private List<ChatPacket>	systemMsgBuffer = new List<ChatPacket>();

    /// <summary>
    /// Ban packets held back until the waiting room has loaded. NestWaitRoomLoadCompleted replays
    /// them through OnBanUser in arrival order.
    /// </summary>
    List<PACKET.RES_BAN>		_remainBanPacketList			= new List<PACKET.RES_BAN>();
	
    /// <summary>
    /// Character changes received while no waiting-room HUD exists.
    /// OnChangeCharacterWaitRoomLoadComplete applies them once the room has loaded.
    /// </summary>
    List<NestPartyInfo>	_changeCharacterListOnLoading		= new List<NestPartyInfo>();

    /// <summary>
    /// Lazy singleton. It searches the scene for an existing component first and creates a new
    /// GameObject only if none is found; the new component's Awake then sets the relay address and
    /// calls DontDestroyOnLoad.
    /// </summary>
    public static SimulationManager instance
    {
        get
        {
            if(_instance == null)
            {
                // FindObjectOfType is only reached while the cached reference is null, so the
                // scene search runs once, or again after the object is destroyed.
                _instance = (SimulationManager)FindObjectOfType(typeof(SimulationManager));
                
                if(_instance == null)
                {
                    _instance = new GameObject("SimulationManager", typeof(SimulationManager)).GetComponent<SimulationManager>();
                }
            }
            
            return _instance;
        }
    }

    /// <summary>
    /// Exposes the live relay client, so callers can register or remove handlers directly.
    /// </summary>
    public RelayClient		relayClient								{ get { return _relayClient; } }
    /// <summary>
    /// Returns the live dictionary rather than a copy; changes made through it affect routing of
    /// incoming packets.
    /// </summary>
    public Dictionary <CharacterKeyType, PlayerActor> simulationArmyList	{ get { return _simulationArmyList; } }

    public uint		joinedChannel							{ get { return _joinedChannel; } }
    public bool joinedPrivate
    {
        get
        {
            return _joinedPrivate;
        }
        set
        {
            _joinedPrivate = value;
        }
    }
    public bool connectBreak
    {
        get
        {
            return _connectBreak;
        }
        set
        {
            _connectBreak = value;
        }
    }
    public int questID
    {
        get
        {
            return _questID;
        }
    }
    public NEST_TYPE nestType
    {
        set
        {
            _nestType = value;
        }
        get { return _nestType; }
    }
    
    public NestPartyInfo myInfo										{ get { return _myInfo; } }
    public List<bool> slotOpenInfo									{ get { return _slotOpenInfo; } }
    public bool bHost												{ get { return _bHost; } }

    /// <summary>
    /// Increments the session counter and returns it. The current value is parsed as a long,
    /// increased by one and stored back, so a counter holding "41" yields "42". The stored string
    /// must be decimal; otherwise long.Parse throws a FormatException.
    /// </summary>
    public CharacterKeyType GetSpawnMonsterGUID()
    {
        long count = long.Parse((string)_spawnMonsterCount);
        _spawnMonsterCount = (CharacterKeyType)(++count).ToString();
        return _spawnMonsterCount;
    }

    /// <summary>
    /// Picks the relay address before anything else uses the client: bundle builds ask the patch
    /// manager, and other builds load the BuildSettings resource.
    /// </summary>
    private void Awake()
    {
        if (GameManager.IsUsingBundle())
        {
            _relayGameHost = PatchManager.Instance.RelayGameServerIP();
        }
        else
        {
            BuildSettings settings = Resources.Load("Settings/BuildSettings") as BuildSettings;
            _relayGameHost = settings.relayGameHost;
        }
        // Pushes the chosen host into the relay client; connection methods started later use it.
        SetServerAddress(_relayGameHost);

        // Keeps the manager, and with it the relay connection and session state, alive across
        // scene loads such as the move from the waiting room into the quest.
        DontDestroyOnLoad( this );
    }

    /// <summary>
    /// Registers the LEAVE and SEND relay handlers once the component starts. RegisterChatHandler
    /// below makes the same two registrations when called.
    /// </summary>
    private void Start()
    {
        // LEAVE packets go to ClearConnectInfo, which handles both the local user leaving and
        // another member leaving.
        _relayClient.RegisterChatHandler(PACKET_S2C.LEAVE, ClearConnectInfo);
        // Chat packets are forwarded straight to the chat manager's broadcast handler.
        _relayClient.RegisterChatHandler(PACKET_S2C.SEND, ChatManager.instance.BroadcastMsg);
    }

    /// <summary>
    /// Public way to register the same LEAVE and SEND handlers that Start sets up.
    /// </summary>
    public void RegisterChatHandler()
    {
        _relayClient.RegisterChatHandler(PACKET_S2C.LEAVE, ClearConnectInfo);
        _relayClient.RegisterChatHandler(PACKET_S2C.SEND, ChatManager.instance.BroadcastMsg);
    }

    /// <summary>
    /// Closes the relay connection when the component is destroyed.
    /// </summary>
    private void OnDestroy()
    {
        _relayClient.Close();
    }

    /// <summary>
    /// Resets per-session nest data: channel, user key, progress bits, boss and appear flags,
    /// zone-move sync, pause flag, and the party, reward, contribution and monster collections.
    /// mNetState, _bHost, _myInfo, the timers and the queued character changes are left unchanged.
    /// </summary>
    public void ClearNestInfo()
    {
        _joinedChannel = 0;
        _user_guid = PlayerKeyType.DefaultValue;
        _nestProcess = 0;
        _bossSpawned = false;
        _playedAppearCam = false;
        _isClearMission = false;
        allPlayerLoadComplete = false;
        _connectBreak = false;

        _questID = 0;
        isZoneMove = false;
        syncTargetMonsterData.Clear();

        _isApplicationPause = false;

        _nestPartyList.Clear();
        _nestRewardInfo.Clear();
        _nestContributionPoint.Clear();
        _nestManagedActorList.Clear();
        _nestSpawnedMonsterList.Clear();
        // When actors exist, RemoveAllSimulationArmy hides them, removes them from the team
        // manager and clears the HUD slots, slot-open info and party list. With no actors, only
        // the dictionary needs emptying.
        if(_simulationArmyList.Count > 0)
        {
            RemoveAllSimulationArmy(false);
        }
        else
        {
            _simulationArmyList.Clear();
        }
        _simulationMonsterList.Clear();
        _simulationBossMonsterList.Clear();
        _simulationAreaActorList.Clear();
        // RemoveRange from 0 over Count empties the list of held ban packets.
        _remainBanPacketList.RemoveRange(0, _remainBanPacketList.Count);
    }

    /// <summary>
    /// True only when the local user is host and no other member is in the room. A host with any
    /// party member present gets false.
    /// </summary>
    public bool CanHostOut()
    {
        if(_bHost == false)
        {
            return false;
        }

        if(_nestPartyList.Count > 0)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Gives the relay client the current frame number once per frame.
    /// </summary>
    private void Update()
    {
        _relayClient.CallUpdate(Time.frameCount);
    }

    /// <summary>
    /// Records the latest transform without sending anything; perSecondSendData sends it later if
    /// it has moved far enough. For the local player the values are always stored. For other
    /// actors, only the host stores them, and only for actors registered in _nestManagedActorList;
    /// others are ignored.
    /// </summary>
    public void UpdateMoveInfo(float inYAngle, float inPosX, float inPosZ, float speedrate, bool bPlayer, CharacterKeyType guid)
    {
        if(bPlayer == true)
        {
            _yAngle = inYAngle;
            _posX = inPosX;
            _posZ = inPosZ;
        }
        else
        {
            // Non-host clients never record movement of managed actors, so only the host reports
            // monster positions.
            if(_bHost)
            {
                if(_nestManagedActorList.ContainsKey(guid) == false)
                {
                    return;
                }

                _nestManagedActorList[guid].yAngle = inYAngle;
                _nestManagedActorList[guid].posX = inPosX;
                _nestManagedActorList[guid].posZ = inPosZ;
                _nestManagedActorList[guid].speedrate = speedrate;
            }
        }
    }

    /// <summary>
    /// Sends an animation change at once and also records the position carried with it as already
    /// sent, so the next perSecondSendData tick does not resend that position.
    /// </summary>
    public void UpdatePlayAnimation(float inYAngle, float inPosX, float inPosZ, float speedrate, ActionKind inActionKind, int inFrame, float inBlend, bool bPlayer, CharacterKeyType guid, BaseSkillData baseSkill = null, AttributeSkillData attributeSkill = null)
    {
        // Nothing is recorded or sent until JoinMe has marked the session CONNECTED.
        if(mNetState != NETSTATE.CONNECTED)
        {
            return;
        }

        if(bPlayer == true)
        {
            // For the local player, any repeat of the last sent action kind is dropped, including
            // a second use of the same attack.
            if (_sendActionKind == inActionKind)
            {
                return;
            }
            
            // Current and last-sent values are set together so the timer sees no gap left to
            // close.
            _sendActionKind = inActionKind;

            _yAngle = inYAngle;
            _sendYAngle = _yAngle;
            _posX = inPosX;
            _sendPosX = inPosX;
            _posZ = inPosZ;
            _sendPosZ = inPosZ;
        }
        else
        {
            if(_bHost)
            {
                if (_nestManagedActorList.ContainsKey(guid) == false)
                {
                    return;
                }

                // For managed actors, only the movement, idle, hit-down and SKILL_42 kinds listed
                // below are suppressed when repeated; any other kind is sent again even if it
                // matches the previous one.
                if (_nestManagedActorList[guid].sendActionKind == inActionKind)
                {
                    switch (inActionKind)
                    {
                        case ActionKind.WALK:
                        case ActionKind.WALK_FORWARD:
                        case ActionKind.WALK_RIGHT:
                        case ActionKind.WALK_LEFT:
                        case ActionKind.WALK_BACK:
                        case ActionKind.IDLE:
                        case ActionKind.RUN:
                        case ActionKind.HIT_DOWN:
                        case ActionKind.SKILL_42:
                                return;
                    }
                }

                // The host stores the new kind and position as sent for this actor before the
                // packet goes out.
                _nestManagedActorList[guid].sendActionKind = inActionKind;

                _nestManagedActorList[guid].yAngle = inYAngle;
                _nestManagedActorList[guid].sendYAngle = inYAngle;
                _nestManagedActorList[guid].posX = inPosX;
                _nestManagedActorList[guid].sendPosX = inPosX;
                _nestManagedActorList[guid].posZ = inPosZ;
                _nestManagedActorList[guid].sendPosZ = inPosZ;
                _nestManagedActorList[guid].speedrate = speedrate;
            }
        }

        // Null skill data is sent as id 0 for both the base and the attribute skill.
        SendAnimation(guid, inYAngle, inPosX, inPosZ, speedrate, (int)inActionKind, inFrame, bPlayer, baseSkill != null ? baseSkill.baseSkillId : 0, attributeSkill != null ? attributeSkill.attributeSkillId : 0);
    }

    /// <summary>
    /// Timer callback every 0.2 s that sends move packets for the local player and each managed
    /// actor. A yaw change over 3 degrees sends at once, for example 10 to 14.5 gives 4.5.
    /// Otherwise the XZ distance from the last sent point must exceed 0.1. Moving from (0,0) to
    /// (0.05,0.05) is about 0.071 and sends nothing, but because last-sent only changes on a send,
    /// small steps add up until they pass 0.1.
    /// </summary>
    void perSecondSendData(int inKey, System.Object obj)
    {
        Vector3 player;
        Vector3 sendPos;
        Vector3 tempPos;

        if(mNetState != NETSTATE.CONNECTED) { return; }

        // Yaw is compared first; when it triggers, the position is sent with it and the distance
        // check is skipped.
        if(Mathf.Abs(_yAngle - _sendYAngle) > 3.0f)
        {
            SendMovePacket(_myInfo.guid, _yAngle, _posX, _posZ, 1.0f, true);
            _sendYAngle = _yAngle;
            _sendPosX = _posX;
            _sendPosZ = _posZ;
        }
        else
        {
            // Height is fixed at 0 on both points, so only horizontal movement counts toward the
            // 0.1 threshold.
            player = new Vector3(_posX, 0, _posZ);
            sendPos = new Vector3(_sendPosX, 0, _sendPosZ);
            if(Vector3.Distance(player, sendPos) > 0.1f)
            {
                SendMovePacket(_myInfo.guid, _yAngle, _posX, _posZ, 1.0f, true);
                _sendYAngle = _yAngle;
                _sendPosX = _posX;
                _sendPosZ = _posZ;
            }
        }

        // Only the stored info objects are changed, never the dictionary, so the enumeration stays
        // valid. The infos are reference types, which is why the assignments through Current.Value
        // take effect.
        IEnumerator<KeyValuePair<CharacterKeyType, NestManagedActorInfo>> e = _nestManagedActorList.GetEnumerator();
        while(e.MoveNext())
        {
            if(Mathf.Abs(e.Current.Value.yAngle - e.Current.Value.sendYAngle) > 3.0f)
            {
                SendMovePacket(e.Current.Value.guid, e.Current.Value.yAngle, e.Current.Value.posX, e.Current.Value.posZ, e.Current.Value.speedrate, false);
                e.Current.Value.sendYAngle = e.Current.Value.yAngle;
                e.Current.Value.sendPosX = e.Current.Value.posX;
                e.Current.Value.sendPosZ = e.Current.Value.posZ;
            }
            else
            {
                tempPos = new Vector3(e.Current.Value.posX, 0, e.Current.Value.posZ);
                sendPos = new Vector3(e.Current.Value.sendPosX, 0, e.Current.Value.sendPosZ);
                if(Vector3.Distance(tempPos, sendPos) > 0.1f)
                {
                    SendMovePacket(e.Current.Value.guid, e.Current.Value.yAngle, e.Current.Value.posX, e.Current.Value.posZ, e.Current.Value.speedrate, false);
                    e.Current.Value.sendYAngle = e.Current.Value.yAngle;
                    e.Current.Value.sendPosX = e.Current.Value.posX;
                    e.Current.Value.sendPosZ = e.Current.Value.posZ;
                }
            }
        }
    }

    /// <summary>
    /// Removes the position-send timer and the heartbeat timer and marks both keys as unregistered.
    /// </summary>
    void StopSimulation()
    {
        TimerManager.instance.RemoveTimer(mPerSecTimerKey); mPerSecTimerKey = -1;
        TimerManager.instance.RemoveTimer(mPerSecHeartBeat); mPerSecHeartBeat = -1;
    }

    /// <summary>
    /// Adds a member from a join packet and returns the new entry. It returns null when that user
    /// is already listed or is the local user. The waiting-room start button is refreshed after
    /// each addition.
    /// </summary>
    public NestPartyInfo AddNestParty(PACKET.PLAYER_DATA_NEST inPlayer)
    {
        NestPartyInfo nestPartyInfo = _nestPartyList.Find(x => x.user_guid == (PlayerKeyType)inPlayer.USERINDEX);
        
        if(nestPartyInfo != null)
        {
            //이미 있어..
            return null;
        }

        // The local user is held in _myInfo and must never appear in _nestPartyList as well.
        if(_user_guid == (PlayerKeyType)inPlayer.USERINDEX)
        {
            return null;
        }

        // Converts the full packet, including equipment and appearance, before adding it, so the
        // stored entry is complete when actors are created from it.
        nestPartyInfo = ConvertPlayerDataPacket2NestPartyInfo(inPlayer);
        _nestPartyList.Add(nestPartyInfo);

        if(NestWaittingRoomHud.instance != null)
        {
            NestWaittingRoomHud.instance.SetStartButton();
        }

        return nestPartyInfo;
    }

    /// <summary>
    /// Removes a member by account key and tears down what belongs to them: the actor is hidden,
    /// its waiting-room slot is emptied, loop effects are removed, it leaves the team manager and
    /// the army dictionary, and any ghost actor is deactivated and removed too. An unknown key
    /// changes nothing except the start-button refresh.
    /// </summary>
    void RemoveNestParty(PlayerKeyType user_guid)
    {
        NestPartyInfo nestPartyInfo = _nestPartyList.Find(x => x.user_guid == user_guid);
        if(nestPartyInfo != null)
        {
            _nestPartyList.Remove(nestPartyInfo);
            // Members who never got an actor, for example before loading, are only dropped from
            // the list.
            if (_simulationArmyList.ContainsKey(nestPartyInfo.guid))
            {
                _simulationArmyList[nestPartyInfo.guid].transform.gameObject.SetActive(false);

                NestWaittingRoomHud.WaitRoomUserSlot waitRoomUserSlot;
                if( NestWaittingRoomHud.instance != null )
                {
                    waitRoomUserSlot = NestWaittingRoomHud.instance.GetUserSlot(nestPartyInfo.guid);
                    if(waitRoomUserSlot != null) 
                    {
                        waitRoomUserSlot.SetSlot(null, true);
                    }
                }

                _simulationArmyList[nestPartyInfo.guid].statusEffect.RemoveLoopEffectObject(String.Empty, true);
                GameManager.instance.currentGameModeController.teamManager.RemoveActor(_simulationArmyList[nestPartyInfo.guid].actorController.actor);
                _simulationArmyList.Remove(nestPartyInfo.guid);

                // The ghost is looked up by the same character GUID after the main actor has been
                // removed, and it is disabled together with its AI.
                PlayerActor ghostPlayerActor = GameManager.instance.currentGameModeController.teamManager.GetGhostActor(nestPartyInfo.guid);
                if(ghostPlayerActor != null)
                {
                    ghostPlayerActor.actorAi.DeactiveAI(true);
                    ghostPlayerActor.actorController.gameObject.SetActive(false);

                    GameManager.instance.currentGameModeController.teamManager.RemoveActor(ghostPlayerActor);
                }
            }
        }

        // Runs whether or not the member was found, so the start button reflects the current
        // party.
        if(NestWaittingRoomHud.instance != null)
        {
            NestWaittingRoomHud.instance.SetStartButton();
        }
    }

    /// <summary>
    /// Tears down every simulated player actor. The slot-open list is always cleared, and the party
    /// list is cleared unless exceptPartyInfo is true, which leaves member data to rebuild actors
    /// from. The dictionary is emptied only after the loop, so enumeration is not disturbed.
    /// </summary>
    public void RemoveAllSimulationArmy(bool exceptPartyInfo = false)
    {
        _slotOpenInfo.Clear();

        // Passing true keeps party membership while removing its actors.
        if(exceptPartyInfo == false)
        {
            _nestPartyList.RemoveRange(0, _nestPartyList.Count);
            _nestPartyList.Clear();
        }        
        // Each actor is hidden, its HUD slot emptied and it is removed from the team manager.
        // Every HUD slot is then cleared in one call.
        IEnumerator<KeyValuePair<CharacterKeyType, PlayerActor>>  e = _simulationArmyList.GetEnumerator();
        while(e.MoveNext())
        {
            e.Current.Value.transform.gameObject.SetActive(false);

            NestWaittingRoomHud.WaitRoomUserSlot waitRoomUserSlot;
            if( NestWaittingRoomHud.instance != null )
            {
                waitRoomUserSlot = NestWaittingRoomHud.instance.GetUserSlot(e.Current.Value.GetGUID());
                if(waitRoomUserSlot != null) 
                {
                    waitRoomUserSlot.SetSlot(null, false);
                }
            }

            GameManager.instance.currentGameModeController.teamManager.RemoveActor(e.Current.Value.actorController.actor);
        }

        // Clears every slot, including ones whose owner was not in the dictionary.
        if(NestWaittingRoomHud.instance != null)
        {
            NestWaittingRoomHud.instance.ClearAllUserSlot();
        }

        // Emptied after enumeration finishes; removing entries inside the loop would invalidate
        // the enumerator.
        _simulationArmyList.Clear();
    }

    /// <summary>
    /// Builds a NestPartyInfo from a player packet: identity, class, ready and host flags, slot,
    /// levels, names, hair and eye appearance, equipment with options, sockets and legendary
    /// option, avatars with options, and the int and float account stats.
    /// </summary>
    private NestPartyInfo ConvertPlayerDataPacket2NestPartyInfo(PACKET.PLAYER_DATA_NEST inData)
    {
        NestPartyInfo nestPartyInfo = new NestPartyInfo();

        nestPartyInfo.user_guid = (PlayerKeyType)inData.USERINDEX;
        nestPartyInfo.guid = (CharacterKeyType)inData.CHARACTERID;
        nestPartyInfo.classType = (CharacterClassType)inData.CLASSTYPE;
        nestPartyInfo.ready = inData.READY;
        nestPartyInfo.host = inData.HOST;
        nestPartyInfo.slotNum = inData.SLOTNUM;
        nestPartyInfo.level = inData.LEVEL;
        nestPartyInfo.promotionlevel = inData.PROMOTIONLEVEL;
        nestPartyInfo.accountName = inData.NAME;
        nestPartyInfo.accountID = inData.ACCTID;

        nestPartyInfo.hairPrefab = inData.HAIRTYPE;
        nestPartyInfo.eyesFormPath = inData.EYESFORMPATH;
        nestPartyInfo.makeupPath = inData.MAKEUPPATH;

		// One Color variable is reused; each color string goes through Unity's HTML color parser
		// before it is stored.
		Color c;		
        c = new Color();
        ColorUtility.TryParseHtmlString(inData.HAIRCOLOR1, out c);
        nestPartyInfo.hairColor1 = c;
		
        c = new Color();
        ColorUtility.TryParseHtmlString(inData.HAIRCOLOR2, out c);
        nestPartyInfo.hairColor2 = c;
		
        c = new Color();
        ColorUtility.TryParseHtmlString(inData.HAIRCOLOR3, out c);
        nestPartyInfo.hairColor3 = c;
        
        nestPartyInfo.hairShiniess = inData.HAIRSHINIESS;
        nestPartyInfo.hairIntensity = inData.HAIRINTENSITY;

        c = new Color();
        ColorUtility.TryParseHtmlString(inData.EYECOLOR, out c);
        nestPartyInfo.eyeColor = c;

        // Equipment entries with ID 0 are skipped, so empty slots add nothing to equips.
        for(int index = 0; index < inData.EQUIPSLength; ++index)
        {
            PACKET.EQUIP_NEST inEquip = inData.GetEQUIPS(index);
            
            if(inEquip.ID == 0)
            {
                continue;
            }            
            
            NestEquipData equipData = new NestEquipData();
            
            equipData.EquipID = inEquip.ID;
            equipData.Rarity = inEquip.RARITY;
            equipData.Grade = inEquip.GRADE;
            equipData.Level = inEquip.LEVEL;
            equipData.bShow = inEquip.SHOW;
            
            // Options and sockets with ID 0 are skipped as well; the remaining entries keep their
            // packet order.
            for(int optionIndex = 0; optionIndex < inEquip.OPTIONSLength; ++optionIndex)
            {
                PACKET.BASIC_OP inOption = inEquip.GetOPTIONS(optionIndex);
                
                if(inOption.ID == 0)
                {
                    continue;
                }
                
                NestOption option = new NestOption();
                option.optionID = inOption.ID;
                option.optionValue = inOption.VALUE;
                equipData.equipOptions.Add(option);
            }
            
            for(int optionIndex = 0; optionIndex < inEquip.SOCKETSLength; ++optionIndex)
            {
                PACKET.BASIC_OP inOption = inEquip.GetSOCKETS(optionIndex);
                
                if(inOption.ID == 0)
                {
                    continue;
                }
                
                NestOption option = new NestOption();
                option.optionID = inOption.ID;
                option.optionValue = inOption.VALUE;
                equipData.socketOptions.Add(option);
            }

            // Only the first legendary entry is read, even if the packet carries more.
            if(inEquip.LEGENDARYLength > 0)
            {
                equipData.legendaryOption = new NestOption();
                equipData.legendaryOption.optionID = inEquip.GetLEGENDARY(0).ID;
                equipData.legendaryOption.optionValue = inEquip.GetLEGENDARY(0).VALUE;
            }
            
            nestPartyInfo.equips.Add(equipData);
        }

        // Avatar entries and their options use the same ID-0 skip as equipment.
        for(int index = 0; index < inData.AVATARSLength; ++index)
        {
            PACKET.AVATAR_NEST inAvatar = inData.GetAVATARS(index);

            if(inAvatar.ID == 0)
            {
                continue;
            }

            NestAvatarData avatarData = new NestAvatarData();
            
            avatarData.AvatarID = inAvatar.ID;
            avatarData.bShow = inAvatar.SHOW;
            
            for(int optionIndex = 0; optionIndex < inAvatar.OPTIONSLength; ++optionIndex)
            {
                PACKET.BASIC_OP inOption = inAvatar.GetOPTIONS(optionIndex);
                
                if(inOption.ID == 0)
                {
                    continue;
                }
                
                NestOption option = new NestOption();
                option.optionID = inOption.ID;
                option.optionValue = inOption.VALUE;
                avatarData.avatarOptions.Add(option);
            }
            
            nestPartyInfo.avatars.Add(avatarData);
        }

        // Account stats are copied as they are, with no ID-0 filtering.
        for(int index = 0; index < inData.ACCSTATSINTLength; ++index)
        {
            PACKET.ACC_INT_STAT stat = inData.GetACCSTATSINT(index);
            
            NestAccIntData data = new NestAccIntData();
            
            data.ID = stat.ID;
            data.Value = stat.VALUE;
            
            nestPartyInfo.accints.Add(data);
        }
        
        for(int index = 0; index < inData.ACCSTATSFLOATLength; ++index)
        {
            PACKET.ACC_FLOAT_STAT stat = inData.GetACCSTATSFLOAT(index);
            
            NestAccFloatData data = new NestAccFloatData();
            
            data.ID = stat.ID;
            data.Value = stat.VALUE;
            
            nestPartyInfo.accfloats.Add(data);
        }

        return nestPartyInfo;
    }

    /// <summary>
    /// Returns the host's character GUID: the local one if the local user is host, else the first
    /// member flagged as host, else DefaultValue when no entry carries the flag.
    /// </summary>
    public CharacterKeyType GetHostGUID()
    {
        if(_myInfo.host)
        {
            return _myInfo.guid;
        }

        NestPartyInfo nestPartyInfo = _nestPartyList.Find(x => x.host == true);
        if(nestPartyInfo != null)
        {
            return nestPartyInfo.guid;
        }

        return CharacterKeyType.DefaultValue;
    }

    /// <summary>
    /// Returns the slot number of a user by account key, checking the local player first. It
    /// returns -1 when the key is unknown.
    /// </summary>
    public int GetSlotNum(PlayerKeyType user_index)
    {
        // This method, unlike most others, tolerates a null _myInfo and then searches only the
        // party list.
        if(_myInfo != null
           && _myInfo.user_guid == user_index)
        {
            return _myInfo.slotNum;
        }

        for(int i = 0; i < _nestPartyList.Count; ++i)
        {
            if(_nestPartyList[i].user_guid == user_index)
            {
                return _nestPartyList[i].slotNum;
            }
        }

        return -1;
    }

    /// <summary>
    /// Finds a party entry by character GUID: the local one first, then the list. It returns null
    /// if none matches.
    /// </summary>
    public NestPartyInfo GetPartyInfo(CharacterKeyType key)
    {
        if(key == _myInfo.guid)
        {
            return _myInfo;
        }

        for(int i = 0; i < _nestPartyList.Count; ++i)
        {
            if(_nestPartyList[i].guid == key)
            {
                return _nestPartyList[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Returns a new list with the local entry first, followed by the other members in list order.
    /// The list is fresh but the entries are shared, so changes to them are visible everywhere.
    /// </summary>
    public List<NestPartyInfo> GetAllPartyMember()
    {
        List<NestPartyInfo>	nestPartyList = new List<NestPartyInfo>();

        nestPartyList.Add(_myInfo);
        nestPartyList.AddRange(_nestPartyList);

        return nestPartyList;
    }

    /// <summary>
    /// Orders members by contribution by walking the already sorted contribution list and picking
    /// the matching member for each entry. Members without an entry are left out; OnLoadCompleteAll
    /// seeds a zero entry for everyone, so after loading every member appears.
    /// </summary>
    public List<NestPartyInfo> GetAllPartyMemberSortByContributionPoint()
    {
        List<NestPartyInfo> nestPartyList = GetAllPartyMember();
        List<NestPartyInfo> sortNestPartyList = new List<NestPartyInfo>();
        
        {
            // Entries whose character is not a current member, for example someone who left, are
            // skipped.
            int count = _nestContributionPoint.Count;
            for(int i = 0; i < count; ++i)
            {
                NestPartyInfo nestPartyInfo = nestPartyList.Find(x => x.guid == _nestContributionPoint[i].char_guid);
                if(nestPartyInfo != null)
                {
                    sortNestPartyList.Add(nestPartyInfo);
                }
            }
        }
        
        return sortNestPartyList;
    }

    /// <summary>
    /// Keeps only the first reward record per account key; later records for the same user are
    /// ignored.
    /// </summary>
    public void AddRewardInfo(NestRewardInfo inInfo)
    {
        if(GetRewardInfo(inInfo.user_guid) == null)
        {
            _nestRewardInfo.Add(inInfo);
        }
    }
    
    /// <summary>
    /// Returns the record for that user, or null if none has been added.
    /// </summary>
    public NestRewardInfo GetRewardInfo(PlayerKeyType user_guid)
    {
        return _nestRewardInfo.Find(x => x.user_guid == user_guid);
    }

    /// <summary>
    /// Adds points to a character, creating a zero entry first if needed, and re-sorts the list in
    /// descending order. With A at 100 and B at 50, adding 70 to B gives B 120 and A 100, so B
    /// moves to the front. Adding 0 only makes sure the entry exists.
    /// </summary>
    public void AddContributionPoint(CharacterKeyType char_guid, int point)
    {
        // A new entry is appended, so its index is Count - 1 until the sort below moves it.
        int findIndex = _nestContributionPoint.FindIndex(x => x.char_guid == char_guid);
        if(findIndex < 0)
        {
            NestContributionPoint info = new NestContributionPoint();
            info.char_guid = char_guid;
            info.point = 0;
            
            _nestContributionPoint.Add(info);
            findIndex = _nestContributionPoint.Count - 1;
        }
        
        _nestContributionPoint[findIndex].point += point;
        
        // Comparing y to x instead of x to y gives descending order. List.Sort is not stable, so
        // entries with equal points may swap places.
        System.Comparison<NestContributionPoint> Comparison = delegate (NestContributionPoint x, NestContributionPoint y)
        {
            int compare_result = y.point.CompareTo(x.point);
            return compare_result;
        };
        
        _nestContributionPoint.Sort(Comparison);
    }

    /// <summary>
    /// Returns the character's points, or 0 when it has no entry.
    /// </summary>
    public int GetContributionPoint(CharacterKeyType char_guid)
    {
        int point = 0;
        
        NestContributionPoint info = _nestContributionPoint.Find(x => x.char_guid == char_guid);
        if(info != null)
        {
            point = info.point;
        }
        
        return point;
    }

    public int GetMyContributionPoint()
    {
        return GetContributionPoint(_myInfo.guid);
    }

    /// <summary>
    /// Sum of all entries' points; 0 when the list is empty.
    /// </summary>
    public int GetAllContributionPoint()
    {
        int point = 0;
        
        IEnumerator<NestContributionPoint> e = _nestContributionPoint.GetEnumerator();
        while(e.MoveNext())
        {
            point += e.Current.point;
        }
        
        return point;
    }

    /// <summary>
    /// Share of the total as a fraction from 0 to 1: 30 points out of 120 gives 0.25. When the
    /// total is 0 the rate stays 0, avoiding a division by zero.
    /// </summary>
    public float GetContributionRate(CharacterKeyType char_guid)
    {
        float rate = 0.0f;
        
        int sum = GetAllContributionPoint();
        int point = GetContributionPoint(char_guid);
        
        if(sum > 0)
        {
            rate = (float)point / (float)sum;
        }
        
        return rate;
    }

    /// <summary>
    /// Returns the live list, so callers see later additions and re-sorting.
    /// </summary>
    public List<NestContributionPoint> GetContributionPointList()
    {
        return _nestContributionPoint;
    }

    /// <summary>
    /// Creates in-quest actors for every other member around a base point and then starts the 0.2 s
    /// position sender. Slot 0 uses the base point; slot n above 0 adds spawnCharacterPos[n-1], so
    /// slot 2 uses the second offset.
    /// </summary>
    public void CreateSimulationActor(Vector3 pos, Quaternion rot)
    {
        Vector3 characterPos;

        int count = _nestPartyList.Count;
        for (int i = 0; i < count; ++i)
        {
            characterPos = pos;
            // Only slots above 0 are offset, which keeps the index n-1 non-negative.
            if (_nestPartyList[i].slotNum > 0)
            {
                characterPos = pos + GamePlayProperty.spawnCharacterPos[_nestPartyList[i].slotNum - 1];
            }

            CreateSimulationActor(_nestPartyList[i], characterPos, rot);
        }

        // The key is stored so StopSimulation can remove this timer later.
        mPerSecTimerKey = TimerManager.instance.AddTimer( TimerManager.TimerType.SCALED_TIMER, false, 0.2f, true, perSecondSendData ); // 5frame per second

        // Refreshes the party section of the quest HUD once all actors exist.
        MissionClearQuestHud.instance.SetArmyInfo();
    }

    /// <summary>
    /// Null-safe entry point for creating one member's waiting-room actor.
    /// </summary>
    public void CreateSimulationOtherActor(NestPartyInfo inNestPartyInfo)
    {
        if(inNestPartyInfo == null)
        {
            return;
        }

        CreateWaitRoomSimulationActor(inNestPartyInfo);
    }

    /// <summary>
    /// Creates waiting-room actors for the local player and every member that does not have one
    /// yet, then starts the position sender. The ContainsKey checks make repeated calls safe, since
    /// adding an existing GUID to the dictionary would throw.
    /// </summary>
    public void CreateAllWaitRoomSimulationActor()
    {
        if(_myInfo != null)
        {
            if(_simulationArmyList.ContainsKey(_myInfo.guid) == false)
            {
                CreateWaitRoomSimulationActor(_myInfo);
            }
        }

        // Members who already have an actor are skipped instead of being recreated.
        for(int i = 0; i < _nestPartyList.Count; ++i)
        {
            if(_simulationArmyList.ContainsKey(_nestPartyList[i].guid))
            {
                continue;
            }
            CreateWaitRoomSimulationActor(_nestPartyList[i]);
        }

        // Key stored for StopSimulation, as in the in-quest variant.
        mPerSecTimerKey = TimerManager.instance.AddTimer( TimerManager.TimerType.SCALED_TIMER, false, 0.2f, true, perSecondSendData );
    }

    /// <summary>
    /// Places a member's actor in the waiting-room slot matching their slot number. It does nothing
    /// when no waiting-room HUD is loaded and logs an error when that slot does not exist.
    /// </summary>
    private void CreateWaitRoomSimulationActor(NestPartyInfo inNestPartyInfo)
    {
        if(NestWaittingRoomHud.instance == null)
        {
            return;
        }

        NestWaittingRoomHud.WaitRoomUserSlot waitRoomUserSlot;
        // Looks the slot up by slot number rather than character, so the actor appears where the
        // server placed the member.
        waitRoomUserSlot = NestWaittingRoomHud.instance.GetUserSlot(inNestPartyInfo.slotNum);
        if(waitRoomUserSlot == null)
        {
            GLog.Debug.LogError("빈슬롯이 없어 액터 생성 불가 !!");
            return;
        }

        CreateSimulationActor(inNestPartyInfo, waitRoomUserSlot.slotArea.transform.position, waitRoomUserSlot.slotArea.transform.rotation, waitRoomUserSlot);
    }

    /// <summary>
    /// Builds a simulated player actor from party info and returns false if creation failed. It
    /// applies class, hair, eyes, equipment, avatars, stats and full HP, places the actor, starts
    /// it in IDLE and registers it in the army dictionary. When a waiting-room slot is given, it
    /// also fills that slot.
    /// </summary>
    private bool CreateSimulationActor(NestPartyInfo inInfo, Vector3 pos, Quaternion rot, NestWaittingRoomHud.WaitRoomUserSlot pWaitRoomUserSlot = null)
    {
        // Integer division by 100 drops the last two digits of the class value, so 305 becomes 3.
        // That reduced value picks the prefab, while the full value is stored on the character
        // below.
        CharacterClassType classType = (CharacterClassType)((int)inInfo.classType / 100);
        string prefabName = CharacterData.GetCharacterPrefabName(classType);
        ActionKind inActionKind = ActionKind.IDLE;
        // Waiting-room actors use the village variant of the prefab instead of the in-quest one.
        if (pWaitRoomUserSlot != null)
        {
            prefabName = CharacterData.GetVillageCharacterPrefabName(classType);
        }

        // Returns null on failure, in which case nothing is registered and false is returned.
        PlayerActor newOtherActor = PlayerActor.Create_Simulation(1, inInfo.guid, prefabName, inInfo);

        if(newOtherActor != null)
        {
            // character
            newOtherActor.characterData.classType = inInfo.classType;
            // Marks the character data as a network-driven copy of another client's character.
            newOtherActor.characterData.nestSimulated = true;

            // hair
            newOtherActor.characterData.hairPrefab = inInfo.hairPrefab;
            newOtherActor.characterData.hairColor1 = inInfo.hairColor1;
            newOtherActor.characterData.hairColor2 = inInfo.hairColor2;
            newOtherActor.characterData.hairColor3 = inInfo.hairColor3;
            newOtherActor.characterData.hairShininess = inInfo.hairShiniess;
            newOtherActor.characterData.hairIntensity = inInfo.hairIntensity;

            // eye
            newOtherActor.characterData.eyeColor = inInfo.eyeColor;
            newOtherActor.characterData.eyesFormPath = inInfo.eyesFormPath;
            newOtherActor.characterData.makeupPath = inInfo.makeupPath;

            // equip
            for (int i = 0; i < inInfo.equips.Count; i++)
            {
                // Each equipment entry is inserted in list order.
                newOtherActor.characterData.InsertNestEquip(inInfo.equips[i]);
            }
            // avatar
            for (int i = 0; i < inInfo.avatars.Count; i++)
            {
                // Avatars use the same insertion call as equipment.
                newOtherActor.characterData.InsertNestEquip(inInfo.avatars[i]);
            }

            // Base body parts are set up after equipment and avatars have been inserted.
            newOtherActor.characterData.SetCharacterBasePartsInfo(newOtherActor.actorController.transform);
            newOtherActor.characterData.SetPlayerStat_Simulation(inInfo);

            newOtherActor.SetHp(newOtherActor.GetMaxHp());

            newOtherActor.characterData.name = inInfo.accountName;

            // Set Positions
            newOtherActor.transform.position = pos;
            newOtherActor.transform.rotation = rot;
            // Starts the actor in IDLE facing the spawn rotation's yaw.
            newOtherActor.actorController.SetAnimation_Simulation(rot.eulerAngles.y, inActionKind, 0, 0, 0, 0, 0, 0);
            // Target position and rotation start at the spawn transform, so later coordinate
            // updates begin from there.
            newOtherActor.targetPosition = newOtherActor.transform.position;
            newOtherActor.targetRotation = rot;

            GLog.Debug.Log("add simulation actor : " + inInfo.guid);
            // Dictionary.Add throws if the GUID is already present. Callers guard against that:
            // CreateAllWaitRoomSimulationActor checks ContainsKey, and ChangeCharacter removes the
            // old entry first.
            _simulationArmyList.Add(inInfo.guid, newOtherActor);

            // Slot contents and the ready marker are set only for waiting-room creation.
            if(pWaitRoomUserSlot != null)
            {
                pWaitRoomUserSlot.SetSlot(newOtherActor, true);
                pWaitRoomUserSlot.OnReady(inInfo.ready);
            }
            return true;
        }

        return false;
    }

    /// <summary>
    /// Creates a monster announced by a spawn packet at the trigger area's position and rotation.
    /// It only works in the mission-clear quest mode. Monsters whose stat has partsBreak become
    /// boss actors and go into the boss dictionary; others become normal monsters. The zone's boss
    /// monster gets an appear animation, and the other monsters start idle.
    /// </summary>
    private void CreateSimulationMonster(int teamId, string monsterId, int monsterLevel, CharacterKeyType inRelayGUID, int triggerId, bool spawnEffect, string customAi, string customAni, int spawnID)
    {
        MissionClearQuestModeController mode = GameManager.instance.currentGameModeController as MissionClearQuestModeController;
        if (mode != null)
        {
            // The trigger id must name an existing area in the current mode; its transform is used
            // without a null check.
            GameArea gameArea = mode.GetGameArea(triggerId);
            // The stat row for this id and level decides which actor type is created.
            MonsterStat monsterStat = TableManager.instance.GetTable<ActorStatTable>().GetMonsterStat(monsterId, monsterLevel);
            // The partsBreak flag is what separates boss actors from normal monsters throughout
            // this class.
            if (monsterStat.partsBreak == true)
            {
                BossMonsterActor bossActor = BossMonsterActor.CreateSimulationBossMonster(teamId, monsterId, monsterLevel, false, customAi, customAni, gameArea.TriggerType);
                if (bossActor != null && bossActor.actorController != null)
                {
                    bossActor.transform.position = gameArea.transform.position;
                    bossActor.transform.rotation = gameArea.transform.rotation;
                    bossActor.spawnedTrigger = gameArea.transform;
                    bossActor.relayGUID = inRelayGUID;
                    bossActor.targetPosition = gameArea.transform.position;
                    bossActor.targetRotation = gameArea.transform.rotation;

                    bossActor._zoneId = GameManager.instance.questManager.currentZoneData.zoneId.ToString();
                    bossActor._spawnId = spawnID;

                    bossActor.deadHostConfirmed = false;

                    // Registered before the animation choice, so the isAllLoadComplete call below
                    // can find this boss when it walks the boss dictionary.
                    _simulationBossMonsterList.Add(bossActor.relayGUID, bossActor);

                    // Only the zone's designated boss gets appear handling; other part-break
                    // monsters just idle.
                    if (GameManager.instance.questManager.currentZoneData != null && monsterId == GameManager.instance.questManager.currentZoneData.bossMonsterId)
                    {
                        if (bossActor.actorController.GetAction(ActionKind.APPEAR) == null)
                        {
                            GLog.Debug.LogError("ActionKind.APPEAR is not found in action list!");
                            bossActor.actorController.SetAnimation_Simulation(bossActor.transform.rotation.eulerAngles.y, ActionKind.IDLE, 0, 0, 0, 0, 0, 0);
                        }
                        else
                        {
                            // Before the appear directing has played, isAllLoadComplete decides:
                            // it plays the directing once every player has loaded, and otherwise
                            // OnLoadCompleteAll triggers it later. After the directing has played,
                            // the boss simply starts its APPEAR animation.
                            if (_playedAppearCam == false)
                            {
                                isAllLoadComplete();
                            }
                            else
                            {
                                bossActor.actorController.SetAnimation_Simulation(bossActor.transform.rotation.eulerAngles.y, ActionKind.APPEAR, 0, 0, 0, 0, 0, 0);
                            }
                        }
                    }
                    else
                    {
                        bossActor.actorController.SetAnimation(ActionKind.IDLE);
                    }

                    // After a zone change, the boss inherits the HP, stun and part states that
                    // OnZoneClear stored, so a boss carried between zones keeps its damage.
                    if (isZoneMove)
                    {
                        bossActor.SetHp(syncTargetMonsterData.hp);
                        bossActor.SetStun(syncTargetMonsterData.stunValues);

                        // Parts are matched by part id; ids the new boss does not have are
                        // skipped.
                        for (int i = 0; i < syncTargetMonsterData.partsDatas.Count; i++)
                        {
                            PartsInfo temp = bossActor.GetPartsInfoByPartsID(syncTargetMonsterData.partsDatas[i].id);
                            if (temp != null)
                            {
                                temp.hp = syncTargetMonsterData.partsDatas[i].hp;
                                temp.partsData.IsBreak = syncTargetMonsterData.partsDatas[i].isBreak;
                                // Broken parts get breakTimes 1 and go through OnPartsBreak again
                                // so their broken state shows; intact parts are reset to 0.
                                if (temp.partsData.IsBreak)
                                {
                                    temp.breakTimes = 1;
                                    bossActor.OnPartsBreak(temp);
                                }
                                else
                                {
                                    temp.breakTimes = 0;
                                }
                            }
                        }

                        // The carried data is used once; the flag and the data are cleared so the
                        // next boss starts fresh.
                        isZoneMove = false;

                        syncTargetMonsterData.Clear();
                    }

                    // The camera spawn effect is scaled to the actor's effect scale.
                    if (spawnEffect == true)
                    {
                        CameraController.game3d.CreateSpawnEffect(bossActor.transform, bossActor.GetEffectScale());
                    }
                    // Set only when the boss actor and its controller were created.
                    _bossSpawned = true;
                }
            }
            else
            {
                // Normal monsters follow the same placement and animation rules but get no
                // zone-move sync and no deferred directing.
                MonsterActor monsterActor = MonsterActor.CreateSimulationMonster(teamId, monsterId, monsterLevel, false, customAi, customAni, gameArea.TriggerType);
                if (monsterActor != null && monsterActor.actorController != null)
                {
                    monsterActor.transform.position = gameArea.transform.position;
                    monsterActor.transform.rotation = gameArea.transform.rotation;
                    monsterActor.spawnedTrigger = gameArea.transform;
                    monsterActor.relayGUID = inRelayGUID;
                    monsterActor.targetPosition = gameArea.transform.position;
                    monsterActor.targetRotation = gameArea.transform.rotation;

                    monsterActor._zoneId = GameManager.instance.questManager.currentZoneData.zoneId.ToString();
                    monsterActor._spawnId = spawnID;

                    monsterActor.deadHostConfirmed = false;

                    // A normal monster can still be the zone's boss id; in that case it plays
                    // APPEAR immediately if it has the action.
                    if (GameManager.instance.questManager.currentZoneData != null && monsterId == GameManager.instance.questManager.currentZoneData.bossMonsterId)
                    {
                        if (monsterActor.actorController.GetAction(ActionKind.APPEAR) == null)
                        {
                            GLog.Debug.LogError("ActionKind.APPEAR is not found in action list!");
                            monsterActor.actorController.SetAnimation_Simulation(monsterActor.transform.rotation.eulerAngles.y, ActionKind.IDLE, 0, 0, 0, 0, 0, 0);
                        }
                        else
                        {
                            monsterActor.actorController.SetAnimation_Simulation(monsterActor.transform.rotation.eulerAngles.y, ActionKind.APPEAR, 0, 0, 0, 0, 0, 0);
                        }
                    }
                    else
                    {
                        monsterActor.actorController.SetAnimation(ActionKind.IDLE);
                    }

                    if (spawnEffect == true)
                    {
                        CameraController.game3d.CreateSpawnEffect(monsterActor.transform, monsterActor.GetEffectScale());
                    }
                    // Registered last, after placement and animation, in the monster dictionary
                    // keyed by relay GUID.
                    _simulationMonsterList.Add(monsterActor.relayGUID, monsterActor);
                }
            }
        }
    }

    /// <summary>
    /// Creates a summoned monster or boss at an explicit position and yaw instead of a trigger
    /// area. summonAni set to LAST means no custom summon animation, so the usual APPEAR or IDLE
    /// choice applies. A non-zero dontDestroy keeps the actor across loads. For normal monsters
    /// with a monster owner, the owner link is set.
    /// </summary>
    private void CreateSummonActor(int teamId, ActorController ownerController, string monsterId, int monsterLevel, CharacterKeyType inRelayGUID, string customAi, int dontDestroy, ActionKind summonAni, float posX, float posZ, float angle, int spawnId)
    {
        MissionClearQuestModeController mode = GameManager.instance.currentGameModeController as MissionClearQuestModeController;
        if (mode != null)
        {			
            // Summons are placed on the ground plane at y 0, with rotation only around the
            // vertical axis.
            Vector3 inPosition = new Vector3(posX, 0, posZ);
            Vector3 inRotation = new Vector3(0, angle, 0);
            Quaternion quaternion;
            quaternion = new Quaternion();
            // Setting eulerAngles on a fresh quaternion gives a pure yaw rotation of angle
            // degrees.
            quaternion.eulerAngles = inRotation;
            MonsterStat monsterStat = TableManager.instance.GetTable<ActorStatTable>().GetMonsterStat(monsterId, monsterLevel);
            if (monsterStat.partsBreak == true)
            {
                BossMonsterActor bossActor = BossMonsterActor.CreateSimulationBossMonster(teamId, monsterId, monsterLevel, false, customAi, string.Empty, TriggerType.NONE);
                if (bossActor != null && bossActor.actorController != null)
                {
                    bossActor.transform.position = inPosition;
                    bossActor.transform.rotation = quaternion;
                    // Summons have no trigger area, so their own transform is recorded as the
                    // spawn trigger.
                    bossActor.spawnedTrigger = bossActor.transform;
                    bossActor.relayGUID = inRelayGUID;
                    bossActor.targetPosition = inPosition;
                    bossActor.targetRotation = quaternion;
                    // Any non-zero value counts as true.
                    if (dontDestroy != 0)
                    {
                        bossActor.dontDestroyOnLoad = true;
                    }
                    bossActor._zoneId = GameManager.instance.questManager.currentZoneData.zoneId.ToString();
                    // A spawnId of -1 leaves the boss's spawn id unchanged.
                    if (spawnId != -1)
                        bossActor._spawnId = spawnId;

                    bossActor.deadHostConfirmed = false;

                    if (GameManager.instance.questManager.currentZoneData != null && monsterId == GameManager.instance.questManager.currentZoneData.bossMonsterId)
                    {
                        // A custom summon animation, when given, replaces the APPEAR or IDLE
                        // choice for the boss.
                        if (summonAni != ActionKind.LAST)
                            bossActor.actorController.SetAnimation_Simulation(bossActor.transform.rotation.eulerAngles.y, (ActionKind)summonAni, 0, 0, 0, 0, 0, 0);
                        else
                        {
                            if (bossActor.actorController.GetAction(ActionKind.APPEAR) == null)
                            {
                                GLog.Debug.LogError("ActionKind.APPEAR is not found in action list!");
                                bossActor.actorController.SetAnimation_Simulation(bossActor.transform.rotation.eulerAngles.y, ActionKind.IDLE, 0, 0, 0, 0, 0, 0);
                            }
                            else
                            {
                                bossActor.actorController.SetAnimation_Simulation(bossActor.transform.rotation.eulerAngles.y, ActionKind.APPEAR, 0, 0, 0, 0, 0, 0);
                            }
                        }
                    }
                    else
                    {
                        if (summonAni != ActionKind.LAST)
                            bossActor.actorController.SetAnimation_Simulation(bossActor.transform.rotation.eulerAngles.y, (ActionKind)summonAni, 0, 0, 0, 0, 0, 0);
                        else
                            bossActor.actorController.SetAnimation(ActionKind.IDLE);
                    }
                    
                    _simulationBossMonsterList.Add(bossActor.relayGUID, bossActor);
                    _bossSpawned = true;
                }
            }
            else
            {
                MonsterActor monsterActor = MonsterActor.CreateSimulationMonster(teamId, monsterId, monsterLevel, false, customAi, string.Empty, TriggerType.NONE);
                if (monsterActor != null && monsterActor.actorController != null)
                {
                    monsterActor.transform.position = inPosition;
                    monsterActor.transform.rotation = quaternion;
                    // The controller transform is moved as well as the actor transform for normal
                    // monsters.
                    monsterActor.actorController.transform.position = inPosition;
                    monsterActor.actorController.transform.rotation = quaternion;
                    monsterActor.spawnedTrigger = monsterActor.transform;
                    monsterActor.relayGUID = inRelayGUID;
                    monsterActor.targetPosition = inPosition;
                    monsterActor.targetRotation = quaternion;
                    if (dontDestroy != 0)
                    {
                        monsterActor.dontDestroyOnLoad = true;
                    }
                    monsterActor._zoneId = GameManager.instance.questManager.currentZoneData.zoneId.ToString();

                    monsterActor.deadHostConfirmed = false;

                    if (GameManager.instance.questManager.currentZoneData != null && monsterId == GameManager.instance.questManager.currentZoneData.bossMonsterId)
                    {
                        if (summonAni != ActionKind.LAST)
                            monsterActor.actorController.SetAnimation_Simulation(monsterActor.transform.rotation.eulerAngles.y, (ActionKind)summonAni, 0, 0, 0, 0, 0, 0);
                        if (monsterActor.actorController.GetAction(ActionKind.APPEAR) == null)
                        {
                            GLog.Debug.LogError("ActionKind.APPEAR is not found in action list!");
                            monsterActor.actorController.SetAnimation_Simulation(monsterActor.transform.rotation.eulerAngles.y, ActionKind.IDLE, 0, 0, 0, 0, 0, 0);
                        }
                        else
                        {
                            monsterActor.actorController.SetAnimation_Simulation(monsterActor.transform.rotation.eulerAngles.y, ActionKind.APPEAR, 0, 0, 0, 0, 0, 0);
                        }
                    }
                    else
                    {
                        if (summonAni != ActionKind.LAST)
                            monsterActor.actorController.SetAnimation_Simulation(monsterActor.transform.rotation.eulerAngles.y, (ActionKind)summonAni, 0, 0, 0, 0, 0, 0);
                        else
                            monsterActor.actorController.SetAnimation(ActionKind.IDLE);
                    }

                    // Added under the relay GUID before the owner link is made.
                    _simulationMonsterList.Add(monsterActor.relayGUID, monsterActor);

                    // 소유자가 정해진 경우는 리스트에 넣어서 관리한다.
                    if (null != ownerController && ActorType.MONSTER == ownerController.actor.actorType)
                    {                        
                        monsterActor.SetSummonActor(ownerController.actor);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Plays the boss appear directing once per zone. It runs only after every player has loaded
    /// and only if the directing has not played yet. Both OnLoadCompleteAll and
    /// CreateSimulationMonster call it, so whichever of "all loaded" and "boss spawned" happens
    /// last triggers it.
    /// </summary>
    public void isAllLoadComplete()
    {
        // Returns until OnLoadCompleteAll has set the flag.
        if (allPlayerLoadComplete == false)
            return;

        if (_playedAppearCam == true)
            return;

        MissionClearQuestModeController mode = GameManager.instance.currentGameModeController as MissionClearQuestModeController;
        if (mode != null)
        {
            // StartUpdateCount runs on every call that passes both guards, even when no boss
            // exists yet.
            mode.StartUpdateCount();

            // The mode decides whether the directing should play; when it should not, the flag
            // stays false and a later call may try again.
            if (mode.ShouldPlayMonsterAppearDirecting())
            {
                IEnumerator<KeyValuePair<CharacterKeyType, BossMonsterActor>>  e = _simulationBossMonsterList.GetEnumerator();
                while(e.MoveNext())
                {
                    // The flag is set as soon as the first boss starts its directing, so further
                    // calls in this zone return early.
                    GameManager.instance.missionController.PlayMonsterAppearDirecting(e.Current.Value);
                    _playedAppearCam = true;
                    if (e.Current.Value.actorController.GetAction(ActionKind.APPEAR) == null)
                    {
                        e.Current.Value.actorController.SetAnimation(ActionKind.IDLE);
                    }
                    else
                    {
                        e.Current.Value.actorController.SetAnimation(ActionKind.APPEAR);
                    }
                    // Only the first boss in the dictionary gets the directing and its APPEAR or
                    // IDLE animation.
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Maps a party position to a character GUID: 0 is the local player and n is
    /// _nestPartyList[n-1]. With 3 members listed, position 3 gives index 2 and position 4 gives
    /// DefaultValue. Negative positions are not checked and make the list index throw.
    /// </summary>
    public CharacterKeyType GetGuidByPartyPosition(int partyPosition)
    {
        if (partyPosition == 0)
        {
            return _myInfo.guid;
        }

        // A count below the position means there is no member at that position.
        if (_nestPartyList.Count < partyPosition)
        {
            return CharacterKeyType.DefaultValue;
        }

        return _nestPartyList[partyPosition - 1].guid;
    }

    /// <summary>
    /// Same position mapping as GetGuidByPartyPosition, returning the class instead and NONE when
    /// out of range.
    /// </summary>
    public CharacterClassType GetClassTypeByPartyPosition(int partyPosition)
    {
        if (partyPosition == 0)
        {
            return _myInfo.classType;
        }

        if (_nestPartyList.Count < partyPosition)
        {
            return CharacterClassType.NONE;
        }

        return _nestPartyList[partyPosition - 1].classType;
    }

    /// <summary>
    /// Installs the chat receiver and flushes buffered system lines into it. When connected, an
    /// empty message flushes without adding a line; otherwise a connecting notice is added and then
    /// delivered.
    /// </summary>
    public void		RegisterMessageHandler	( OnMessageHandler recv )
    {
        messageHandler = recv;
        
        // Connection state only decides whether a notice line is added; the flush happens in both
        // cases.
        if(_relayClient.IsConnected())
        {
            SystemMessage(String.Empty);
        }
        else
        {
            SystemMessage("While Connecting ...");
        }

    }

    public void SetServerAddress(string ip)
    {
        _relayClient.SetServerAddress(ip);
    }

    public void Disconnect()
    {
        _relayClient.Close();
    }

    /// <summary>
    /// UTF-8 bytes of the text encoded as Base64; "hi" gives "aGk=".
    /// </summary>
    public string Encode64( string inputText )
    {
        byte[]	encode = System.Text.Encoding.UTF8.GetBytes(inputText);
        string	enc = System.Convert.ToBase64String(encode);

        return enc;
    }

    /// <summary>
    /// Reverses Encode64. Input that is not valid Base64 makes Convert.FromBase64String throw a
    /// FormatException.
    /// </summary>
    public string Decode64( string encodedText )
    {
        byte[]	decode = System.Convert.FromBase64String(encodedText);
        string	dec = System.Text.Encoding.UTF8.GetString(decode);

        return dec;
    }

    /// <summary>
    /// Buffers a system chat line and, if a handler is registered, delivers every buffered line in
    /// order with id 0 and then empties the buffer. Without a handler the lines stay queued for
    /// RegisterMessageHandler. An empty message only triggers the flush.
    /// </summary>
    private void		SystemMessage( string message )
    {
        // Null or empty text adds nothing.
        if(string.IsNullOrEmpty(message) == false)
        {
            ChatPacket packet = new ChatPacket();
            packet.mode = 30000;
            packet.name = "System";
            packet.message = message;
            systemMsgBuffer.Add(packet);
        }

        // Lines are cleared only after delivery, so nothing is lost while no handler exists.
        if(messageHandler != null)
        {
            systemMsgBuffer.ForEach(cpkt => {
                messageHandler(0, cpkt);
            });

            systemMsgBuffer.Clear();
        }
    }

    /// <summary>
    /// Starts creating a room through the relay. It does nothing when already in the waiting room.
    /// The local account key comes from player data, and the guid argument is the character GUID
    /// sent with the request.
    /// </summary>
    public void CreateNestRoom(int questID, CharacterKeyType guid, string accountName, int classtype, int level, int promotionlevel, bool bPrivate, List<PlayerKeyType> blackListGuid, NEST_TYPE nestType = NEST_TYPE.NONE)
    {
        // Prevents a second room request while a room is already open.
        if (GameManager.instance.currentGameMode == GameManager.GameMode.NEST_WAITTING_ROOM)
        {
            return;
        }

        // The account key is set before connecting so LEAVE and ban handling can recognise the
        // local user.
        _user_guid = GameManager.instance.playerData.guid;
        _accountName = accountName;
        GLog.Debug.Log("Connect : " + _user_guid);

        {
            // The loading indicator is tagged by name.
            Overlay.instance.ActivateLoadingIndicator(true, "CreateNestRoom");

            StartCoroutine(_relayClient.ConnectCreateNest(questID, _user_guid, guid, _accountName, classtype, level, promotionlevel, bPrivate, blackListGuid, nestType));
        }
    }

    /// <summary>
    /// Starts matchmaking into an existing room. Unlike CreateNestRoom and NestInviteJoin, it has
    /// no waiting-room guard and shows no loading indicator.
    /// </summary>
    public void MatchingNestRoom(int questID, CharacterKeyType guid, string accountName, int classtype, int level, int promotionlevel)
    {
        _user_guid = GameManager.instance.playerData.guid;
        _accountName = accountName;
        GLog.Debug.Log("Connect : " + _user_guid);
        
        StartCoroutine(_relayClient.ConnectNestMatching(questID, _user_guid, guid, _accountName, classtype, level, promotionlevel));
    }

    /// <summary>
    /// Joins a specific channel through the relay, ignored when already in the waiting room. It
    /// records the local account key first, as the other connect paths do.
    /// </summary>
    public void NestInviteJoin(int chnnelID, CharacterKeyType guid, string accountName, int classtype, int level, int promotionlevel, NEST_JOIN_TYPE inJoinType)
    {
        if (GameManager.instance.currentGameMode == GameManager.GameMode.NEST_WAITTING_ROOM)
        {
            return;
        }

        _user_guid = GameManager.instance.playerData.guid;
        _accountName = accountName;
        GLog.Debug.Log("Connect : " + _user_guid);

        {
            // Two indicators are activated under separate names.
            Overlay.instance.ActivateLoadingIndicator(true, "SendJoinRoom");
            Overlay.instance.ActivateLoadingIndicator(true, "NestInviteJoin");
            StartCoroutine(_relayClient.ConnectNestInviteJoin(chnnelID, _user_guid, guid, _accountName, classtype, level, promotionlevel, inJoinType));
        }
    }
    /// <summary>
    /// Live list of held ban packets; NestWaitRoomLoadCompleted drains it.
    /// </summary>
    public List<PACKET.RES_BAN> remainBanPacketList					{ get { return _remainBanPacketList; } }
    /// <summary>
    /// Runs when the waiting room has loaded: it replays held ban packets in order, applies queued
    /// character changes and starts the 5 s heartbeat.
    /// </summary>
    public void NestWaitRoomLoadCompleted()
    {
        // The loop has no increment on purpose: RemoveAt shifts the next packet into index 0, so
        // each pass handles the head until the list is empty.
        for(int i = 0; i < _remainBanPacketList.Count; )
        {
            OnBanUser((PlayerKeyType)_remainBanPacketList[i].USERINDEX, _remainBanPacketList[i].SLOTNUM);
            _remainBanPacketList.RemoveAt(i);
        }

        // Queued character changes need the waiting-room HUD, which exists only from this point
        // on.
        OnChangeCharacterWaitRoomLoadComplete();

        // Repeats perSecondHeartBeat every 5 s. The key is kept for ClearHeartBeat and
        // StopSimulation.
        mPerSecHeartBeat = TimerManager.instance.AddTimer( TimerManager.TimerType.ALWAYS_TIMER, false, 5.0f, true, perSecondHeartBeat ); // for master server
    }

    public void ClearHeartBeat()
    {
        TimerManager.instance.RemoveTimer(mPerSecHeartBeat); mPerSecHeartBeat = -1;
    }
    
    /// <summary>
    /// Heartbeat callback. When the socket is down it posts a system line instead of pinging. It
    /// pings only while the session is CONNECTED.
    /// </summary>
    public void perSecondHeartBeat(int inKey, System.Object obj)
    {
        if(_relayClient.IsConnected() == false)
        {
            SystemMessage("No Connection");
            return;
        }
        
        if(mNetState != NETSTATE.CONNECTED)
        {
            return;
        }
        
        relayClient.SendPing();
    }
    
    #region AggregateEquipData
    /// <summary>
    /// Builds a hand-written JSON object describing a character's equipment, used in
    /// change-character packets. Each part from Helmet to Accessory2 becomes a key named after the
    /// enum value, with id, rarity, grade and level as string values. An empty part reads like
    /// "Helmet":{"id":"0","rarity":"0","grade":"0","level":"0"}. An unknown character yields an
    /// empty string.
    /// </summary>
    string MakeEquipData(CharacterKeyType guid)
    {
        string json = string.Empty;
        CharacterData pCharacterData = GameManager.instance.playerData.GetCharacterData(guid);
        // Without character data the result stays empty and no braces are written.
        if (pCharacterData != null)
        {
            json += "{";
            // Adding 1 to Accessory2 makes the range inclusive; this depends on Helmet being the
            // first and Accessory2 the last equipment part in the enum's order.
            for (CharacterEquipParts part = CharacterEquipParts.Helmet; part < CharacterEquipParts.Accessory2 + 1; ++part)
            {
                EquipData data = pCharacterData.GetEquipItemData(part);
                // Empty parts are still written with zeros, so the object always lists every part
                // in the range.
                if (data == null)
                {
                    json += string.Format("\"{0}\":{{\"id\":\"{1}\",\"rarity\":\"{2}\",\"grade\":\"{3}\",\"level\":\"{4}\"}}", part, 0, 0, 0, 0);
                }
                else
                {
                    json += string.Format("\"{0}\":{{\"id\":\"{1}\",\"rarity\":\"{2}\",\"grade\":\"{3}\",\"level\":\"{4}\"}}", part, data.equipmentId, data.rarity, data.grade, data.level);
                }
                // No comma after the last part keeps the output valid JSON.
                if (part != CharacterEquipParts.Accessory2)
                {
                    json += ",";
                }
            }
            json += "}";
        }
        return json;
    }
    #endregion

    #region JoinMe
    /// <summary>
    /// Handles the server's confirmation of joining: it stores the channel, quest and local party
    /// info, marks the session connected, saves which main window to return to, and switches to the
    /// waiting-room mode.
    /// </summary>
    public void JoinMe(PACKET.PLAYER_DATA_NEST inData, uint channel, int questid)
    {
        _joinedChannel = channel;
        _questID = questid;
        // _myInfo is set here, before the mode change, because the waiting room reads it when
        // building slots.
        _myInfo = ConvertPlayerDataPacket2NestPartyInfo(inData);

        // Sets the connected state, host flag and names from the same packet.
        JoinMe((PlayerKeyType)inData.USERINDEX, inData.NAME, inData.HOST);
        
        GLog.Debug.Log(String.Format("[{0}] joined nest channel [{1}]", inData.USERINDEX, _joinedChannel));
        
        // The return window is saved only when the nest was not entered from the village. Chapter
        // nests save the current window, while NEST and EVENT_NEST save fixed windows; other types
        // save nothing.
        if(!PopupManager.instance.isEnterNestWhereVilliage)
        {
            if(instance.nestType == NEST_TYPE.CHAPTER_NEST)
            {
                E_MAIN_WINDOW_ID mainWindowID = WindowManager.instance.GetCurrentMainWindowID();
                WindowManager.instance.SaveLastMainWindowID(mainWindowID);
            }
            else if(instance.nestType == NEST_TYPE.NEST)
            {
                WindowManager.instance.SaveLastMainWindowID(E_MAIN_WINDOW_ID.MW_NEST_QUEST);
            }
            else if(instance.nestType == NEST_TYPE.EVENT_NEST)
            {
                WindowManager.instance.SaveLastMainWindowID(E_MAIN_WINDOW_ID.MW_EVENT_QUEST);
            }
        }

        // Switching mode last means all session state is ready when the waiting room loads.
        GameManager.instance.ChangeMode(GameManager.GameMode.NEST_WAITTING_ROOM);
    }

    /// <summary>
    /// Marks the session connected and in simulation mode and records identity and host status.
    /// </summary>
    private void JoinMe(PlayerKeyType id, string playerId, bool inbHost)
    {
        mNetState = NETSTATE.CONNECTED;
        GameTestProperty.bSimulationMode = true;

        _user_guid = id;
        _accountName = playerId;
        _bHost = inbHost;
        // A host restarts its monster GUID counter, so GetSpawnMonsterGUID numbers start over for
        // this room.
        if (_bHost)
        {
            _spawnMonsterCount = CharacterKeyType.DefaultValue;
        }

        GLog.Debug.Log("joinMe : " + _user_guid + " : " + _accountName + " host : " + _bHost);

        SystemMessage("Join Channel");
    }
    #endregion //JoinMe

    /// <summary>
    /// LEAVE packet handler. The work runs as a coroutine because the local-leave branch waits for
    /// loading-scene preparation.
    /// </summary>
    private void ClearConnectInfo(uint channel, PlayerKeyType id, string playerId)
    {
        StartCoroutine(ClearConnectInfoAsync(channel, id, playerId));
    }

    /// <summary>
    /// If the leaving user is the local one, it tears down the session, removes the local player
    /// and all simulated actors, clears nest info and returns to the village. For anyone else it
    /// only removes that member. A system line is posted in both cases.
    /// </summary>
    IEnumerator ClearConnectInfoAsync(uint channel, PlayerKeyType id, string playerId)
    {
        // The account key decides whether this is the local user's own departure.
        if (_user_guid == id)
        {
            mNetState = NETSTATE.NONE;
            GameTestProperty.bSimulationMode = false;

            if(NestWaittingRoomHud.instance != null)
            {
                NestWaittingRoomHud.instance.ClearSlotInfo();
            }

            // Loading-scene preparation finishes before any actor is removed.
            yield return GameUtility.PrepareLoadingScene(false);
            PlayerActor localPlayer = GameManager.instance.currentGameModeController.teamManager.GetPlayerActor(0, instance.myInfo.guid);
            if (localPlayer != null)
            {
                GameManager.instance.currentGameModeController.teamManager.RemoveActor(localPlayer);
            }

            // Actors are removed before ClearNestInfo so that their HUD slots and team entries are
            // cleared while the party data still exists.
            RemoveAllSimulationArmy(false);
            ClearNestInfo();

            QuestManager.instance.MoveToVillage();
        }
        else
        {
            // Another member's departure only removes that member; the session continues.
            RemoveNestParty(id);
        }

        GLog.Debug.Log("leaveRoom : " + id + " : " + playerId);
        SystemMessage("Leave Channel");
    }

    /// <summary>
    /// Only sends the leave packet; local cleanup happens when a LEAVE for this user reaches
    /// ClearConnectInfo.
    /// </summary>
    public void LeaveWaitRoom()
    {
        StartCoroutine(SendLeaveNestPacketCoroutine());
    }
	
	private IEnumerator SendLeaveNestPacketCoroutine()
	{
        _relayClient.SendLeaveNest(_user_guid, _joinedChannel);
        yield return null;
	}
	
	/// <summary>
	/// Drops the session without changing scene: it disconnects, stops both timers, resets the
	/// state, clears the HUD slots, removes every simulated actor and clears nest info.
	/// </summary>
	public void ClearSession()
	{
		Disconnect();
        StopSimulation();
        mNetState = NETSTATE.NONE;
        GameTestProperty.bSimulationMode = false;

        if(NestWaittingRoomHud.instance != null)
        {
            NestWaittingRoomHud.instance.ClearSlotInfo();
        }
        RemoveAllSimulationArmy(false);

        ClearNestInfo();
	}

    /// <summary>
    /// Leaves after the connection was lost. It clears state and actors like ClearSession and moves
    /// to the village, but it does not call Disconnect or StopSimulation.
    /// </summary>
    public void LeaveNestByDiconnnection()
    {
        mNetState = NETSTATE.NONE;
        GameTestProperty.bSimulationMode = false;

        if(NestWaittingRoomHud.instance != null)
        {
            NestWaittingRoomHud.instance.ClearSlotInfo();
        }
        // Called without waiting on its result, unlike ClearConnectInfoAsync, which yields on it.
        GameUtility.PrepareLoadingScene(false);
        RemoveAllSimulationArmy(false);
        ClearNestInfo();
        QuestManager.instance.MoveToVillage();
    }

    /// <summary>
    /// Leaves as the local user. Pass true when the connection is already gone so the socket is not
    /// closed again.
    /// </summary>
    public void ForceLeaveNest(bool alreadyDisconnection = false)
    {
        OnLeaveNest(_user_guid, alreadyDisconnection);
    }

    /// <summary>
    /// Handles a user leaving during the session. For the local user it removes the
    /// connection-break handler, disconnects unless the connection is already gone, and runs the
    /// normal local leave. For another member, behaviour depends on the mode: in the waiting room
    /// the member is removed, and in a quest the member is removed only while the mission is not
    /// cleared.
    /// </summary>
    public void OnLeaveNest(PlayerKeyType guid, bool alreadyDisconnection)
    {
        if(_user_guid == guid)
        {
            // The connection-break handler is removed first so the deliberate disconnect below
            // does not trigger it.
            relayClient.RemoveNetClientHandler(Client.HANDLER.NEST_CONNECTION_BREAK);
            
            // Skipped when the caller reports the connection is already closed.
            if(alreadyDisconnection == false)
            {
                Disconnect();
                StopSimulation();
            }
            
            // Runs the same path as a LEAVE packet for the local user.
            ClearConnectInfo(_joinedChannel, _user_guid, _accountName);
        }
        else
        {
            // The loading screen slot of the leaving member is reset before any removal.
            for(int i = 0; i < _nestPartyList.Count; ++i)
            {
                if(_nestPartyList[i].user_guid == guid)
                {
                    if(UILoadingBase.Instance != null)
                    {
                        UINestLoading uiNestLoading = UILoadingBase.Instance as UINestLoading;
                        if(uiNestLoading != null)
                        {
                            uiNestLoading.SetSlot(guid, -1);
                        }
                    }

                    // Outside the waiting room, members are removed only while the mission is
                    // still uncleared; after a clear they stay for the result screen.
                    if(GameManager.instance.currentGameMode != GameManager.GameMode.NEST_WAITTING_ROOM)
                    {
                        if(QuestManager.instance.IsClearMission() == false)
                        {
                            // When the member who left mid-quest was the host, the local user
                            // leaves too, and the member is still removed below.
                            if(_nestPartyList[i].host == true)
                            {
                                OnLeaveNest(_user_guid, false);
                            }
                            RemoveNestParty(guid);
                            MissionClearQuestHud.instance.SetArmyInfo();
                        }
                    }
                    else
                    {
                        RemoveNestParty(guid);
                    }

                    // Stops after the first match, since account keys are unique in the list.
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Server-initiated disconnect. It closes the socket, stops timers, removes actors and resets
    /// the state and channel, but it neither clears other nest info nor changes scene.
    /// </summary>
    public void OnDisconnectByServer()
    {
        Disconnect();
        StopSimulation();
        RemoveAllSimulationArmy(false);
        mNetState = NETSTATE.NONE;
        GameTestProperty.bSimulationMode = false;
        _joinedChannel = 0;
    }

    /// <summary>
    /// Host-only request to open or close a waiting-room slot. Non-hosts and disconnected clients
    /// send nothing; a closed socket also posts a system line.
    /// </summary>
    public void SendSlotOpen(int inSlotNum, bool bOpen)
    {
        if(_relayClient.IsConnected() == false)
        {
            SystemMessage("No Connection");
            return;
        }
        
        if(mNetState != NETSTATE.CONNECTED)
        {
            return;
        }
        
        if(bHost == false)
        {
            return;
        }
        
        StartCoroutine(SendSlotOpenPacketCoroutine(inSlotNum, bOpen));
    }

    private IEnumerator SendSlotOpenPacketCoroutine(int inSlotNum, bool bOpen)
    {
        _relayClient.SendSlotOpen(inSlotNum, bOpen);
        yield return null;
    }

    /// <summary>
    /// Stores one slot's open flag. On first use after clearing, the list is filled with
    /// MaxNestAllyNumber entries set to true, so every slot starts open. inSlotNum must be below
    /// that count or the indexer throws.
    /// </summary>
    public void SetSlotOpen(int inSlotNum, bool bOpen)
    {
        // RemoveAllSimulationArmy empties the list, so the next call rebuilds it with defaults.
        if(_slotOpenInfo.Count == 0)
        {
            for(int i = 0; i < (int)GamePlayProperty.MaxNestAllyNumber; ++i)
            {
                _slotOpenInfo.Add(true);
            }
        }
        
        // Writes through the property, which is the same list.
        slotOpenInfo[inSlotNum] = bOpen;
    }

    /// <summary>
    /// Applies a slot open or close from the server, then updates the HUD and re-checks host AFK.
    /// The waiting-room HUD must exist; it is used without a null check.
    /// </summary>
    public void OnSlotOpen(int inSlotNum, bool bOpen)
    {
        SetSlotOpen(inSlotNum, bOpen);
        
        NestWaittingRoomHud.WaitRoomUserSlot waitRoomUserSlot;
        waitRoomUserSlot = NestWaittingRoomHud.instance.GetUserSlot(inSlotNum);
        
        if(waitRoomUserSlot != null)
        {
            // An opened slot shows the matching state; a closed slot is emptied without an owner.
            if(bOpen == true)
            {
                waitRoomUserSlot.OnMatching();
            }
            else
            {
                waitRoomUserSlot.SetSlot(null, false);
            }
        }
        
        NestWaittingRoomHud.instance.CheckHostAFK();
    }

    /// <summary>
    /// Host-only kick of a member by character GUID. The packet carries the member's account key,
    /// and GUIDs not in the party list are ignored.
    /// </summary>
    public void SendBanUser(CharacterKeyType character_guid, int inSlotNum)
    {
        if(_relayClient.IsConnected() == false)
        {
            SystemMessage("No Connection");
            return;
        }
        
        if(mNetState != NETSTATE.CONNECTED)
        {
            return;
        }
        
        if(bHost == false)
        {
            return;
        }
        
        // Only other members can be kicked, since the local player is not in _nestPartyList.
        NestPartyInfo nestPartyInfo = _nestPartyList.Find(x => x.guid == character_guid);
        
        if(nestPartyInfo == null)
        {
            return;
        }
        
        // The server identifies users by account key, so the character GUID is converted through
        // the party entry.
        StartCoroutine(SendBanUserPacketCoroutine(nestPartyInfo.user_guid, inSlotNum));
    }

    private IEnumerator SendBanUserPacketCoroutine(PlayerKeyType inGUID, int inSlotNum)
    {
        _relayClient.SendBanUser(inGUID, inSlotNum);
        yield return null;
    }

    /// <summary>
    /// Applies a kick. If the kicked user is local, it leaves the nest and sets the village notice
    /// key; otherwise it removes that member. Nothing happens unless the slot exists, and the
    /// waiting-room HUD must be loaded.
    /// </summary>
    public void OnBanUser(PlayerKeyType user_guid, int inSlotNum)
    {
        NestWaittingRoomHud.WaitRoomUserSlot waitRoomUserSlot;
        waitRoomUserSlot = NestWaittingRoomHud.instance.GetUserSlot(inSlotNum);
        
        if(waitRoomUserSlot != null)
        {
            // Kicked local users leave through the normal path, which disconnects and returns to
            // the village.
            if(_user_guid == user_guid)
            {
                OnLeaveNest(user_guid, false);
                // Set after leaving; the village mode reads it to show the kick notice.
                VillageModeController.noticeLocalizeKey = "GameUI_Popup_Toast_BanFromRoom";
            }
            else
            {
                RemoveNestParty(user_guid);
            }
        }
        
        NestWaittingRoomHud.instance.CheckHostAFK();
    }

    /// <summary>
    /// Marks a user as the new host. When the key matches the local user, the local side becomes
    /// host and sends its block list to the relay. In the waiting room the new host's ready flag is
    /// cleared and the HUD refreshed.
    /// </summary>
    public void OnChangeHost(PlayerKeyType user_guid)
    {
        GLog.Debug.Log("Change Host [" + user_guid + "]");

        NestPartyInfo nestPartyInfo = _nestPartyList.Find(x => x.user_guid == user_guid);
        // The party list is searched first; the local entry is used only when no other member has
        // that key.
        if(nestPartyInfo == null &&
           _myInfo.user_guid == user_guid)
        {
            nestPartyInfo = _myInfo;
            _bHost = true;

            // The new local host pushes its block list, as the room now follows its settings.
            SendBlackList(FriendManager.instance.GetBlackListGUIDList());
        }

        if(nestPartyInfo != null)
        {
            nestPartyInfo.host = true;

            // Ready state matters only in the waiting room, where the host is shown as not ready.
            if(GameManager.instance.currentGameMode == GameManager.GameMode.NEST_WAITTING_ROOM)
            {
                nestPartyInfo.ready = false;
                if(NestWaittingRoomHud.instance != null)
                {
                    NestWaittingRoomHud.instance.RefreshUI();
                    NestWaittingRoomHud.instance.OnReady(nestPartyInfo.guid, false);
                }
            }
        }
        
        if(NestWaittingRoomHud.instance != null)
            NestWaittingRoomHud.instance.CheckHostAFK();
    }

    /// <summary>
    /// Shows a one-button popup whose OK sends the leave packet.
    /// </summary>
    public void OnRoomBreak()
    {
        PopupManager.instance.ShowOnebuttonPopupLocalized(string.Empty, "GameUI_WindowNest_BreakRoom",  "GameUI_Common_Ok", LeaveWaitRoom);
    }

    /// <summary>
    /// Asks the server to change the character in a waiting-room slot. The slot's current owner
    /// decides whose entry is used, and that entry's host flag is sent along. The slot must have an
    /// owner; an owner with no party entry is ignored.
    /// </summary>
    public void SendChangeCharacter(CharacterKeyType inGUID, int inSlotNum)
    {
        if(_relayClient.IsConnected() == false)
        {
            SystemMessage("No Connection");
            return;
        }
        
        if(mNetState != NETSTATE.CONNECTED)
        {
            return;
        }

        // The slot and its owner are read without null checks, so the slot must be filled.
        PlayerActor playerActor = NestWaittingRoomHud.instance.GetUserSlot(inSlotNum).owner;

        NestPartyInfo nestPartyInfo = _nestPartyList.Find(x => x.guid == playerActor.GetGUID());
        // The local entry overrides the list search when the slot holds the local player's actor.
        if(_myInfo.guid == playerActor.GetGUID())
        {
            nestPartyInfo = _myInfo;
        }
        
        if(nestPartyInfo == null)
        {
            return;
        }

        GLog.Debug.Log(string.Format("send change character to [{0}]", inGUID));        
        // The equipment JSON is built in the coroutine, just before sending.
        StartCoroutine(SendChangeCharacterPacketCoroutine(inGUID, nestPartyInfo.host, inSlotNum));
    }

    /// <summary>
    /// Sends the new character's GUID, host flag, slot and equipment JSON under the local account
    /// key.
    /// </summary>
    private IEnumerator SendChangeCharacterPacketCoroutine(CharacterKeyType inGUID, bool bHost, int inSlotNum)
    {
        string equip_json = MakeEquipData(inGUID);
        _relayClient.SendChangeCharacter(_user_guid, inGUID, bHost, inSlotNum, equip_json);
        yield return null;
    }

    /// <summary>
    /// Receives a character change. It is applied at once when the waiting-room HUD exists and
    /// queued for OnChangeCharacterWaitRoomLoadComplete otherwise.
    /// </summary>
    public void OnRecvChangeCharacter(PACKET.PLAYER_DATA_NEST inData)
    {
        NestPartyInfo nestPartyInfo = ConvertPlayerDataPacket2NestPartyInfo(inData);
        GLog.Debug.Log("character changed [" + nestPartyInfo.guid + "] [" + nestPartyInfo.slotNum + "] ");

        // Without the HUD there are no slots to rebuild, so the change waits.
        if(NestWaittingRoomHud.instance == null)
        {
            _changeCharacterListOnLoading.Add(nestPartyInfo);
            return;
        }

        ChangeCharacter(nestPartyInfo);
    }

    /// <summary>
    /// Applies queued character changes in arrival order, then empties the queue.
    /// </summary>
    private void OnChangeCharacterWaitRoomLoadComplete()
    {
        for(int i = 0; i < _changeCharacterListOnLoading.Count; ++i)
        {
            ChangeCharacter(_changeCharacterListOnLoading[i]);
        }
        // Clears the queue so the same changes are not applied again on a later load.
        _changeCharacterListOnLoading.RemoveRange(0, _changeCharacterListOnLoading.Count);
        _changeCharacterListOnLoading.Clear();
    }

    /// <summary>
    /// Replaces a member's character. It removes the actor currently representing them, swaps in
    /// the new party entry, creates the new actor in its slot and refreshes the HUD. The slot for
    /// the new slot number must already have an owner.
    /// </summary>
    private void ChangeCharacter(NestPartyInfo nestPartyInfo)
    {
        if(nestPartyInfo == null)
        {
            return;
        }

        // 현재 바뀌는 슬롯에 다른 사람이 있는지 확인
        PlayerActor playerActor = NestWaittingRoomHud.instance.GetUserSlot(nestPartyInfo.slotNum).owner;

        // The old entry is found by account key, because the character GUID is what changes.
        NestPartyInfo oldInfo = _nestPartyList.Find(x => x.user_guid == nestPartyInfo.user_guid);
        // If the slot holds the local player's actor, the local entry is the one being replaced.
        if(_myInfo.guid == playerActor.GetGUID())
        {
            oldInfo = _myInfo;
        }

        // 이전 캐릭터 제거
        if(oldInfo != null)
        {
            // The old actor is hidden, removed from the team manager and from the army dictionary,
            // so the new GUID can be added without clashing.
            if(_simulationArmyList.ContainsKey(oldInfo.guid))
            {
                _simulationArmyList[oldInfo.guid].transform.gameObject.SetActive(false);
                GameManager.instance.currentGameModeController.teamManager.RemoveActor(_simulationArmyList[oldInfo.guid].actorController.actor);
                _simulationArmyList.Remove(oldInfo.guid);
            }
        }

        // A local change also takes the host flag from the new entry.
        if(_myInfo.guid == playerActor.GetGUID())
        {
            _myInfo = nestPartyInfo;
            _bHost = nestPartyInfo.host;
        }
        else
        {
            // Another member's entry is removed and the new one appended, which moves that member
            // to the end of the list and so changes party positions 1 and up.
            NestPartyInfo indexInfo = _nestPartyList.Find(x => x.user_guid == nestPartyInfo.user_guid);
            if(indexInfo != null)
            {
                _nestPartyList.Remove(indexInfo);
            }
            // Appended even if no old entry was found.
            _nestPartyList.Add(nestPartyInfo);
        }

        // Creates the new actor in the slot matching the new entry's slot number.
        CreateWaitRoomSimulationActor(nestPartyInfo);
        NestWaittingRoomHud.instance.RefreshUI();
    }

    /// <summary>
    /// Sends a ready toggle for the given account key when connected.
    /// </summary>
    public void SendReady(PlayerKeyType inGUID,  bool inbReady)
    {
        if(_relayClient.IsConnected() == false)
        {
            SystemMessage("No Connection");
            return;
        }
        
        if(mNetState != NETSTATE.CONNECTED)
        {
            return;
        }
        
        StartCoroutine(SendReadyPacketCoroutine(inGUID, inbReady));
    }

    private IEnumerator SendReadyPacketCoroutine(PlayerKeyType inGUID,  bool inbReady)
    {
        _relayClient.SendReady(inGUID, inbReady);
        yield return null;
    }

    /// <summary>
    /// Applies a ready toggle. A party member's entry is updated and shown. For the local user only
    /// the HUD is updated; _myInfo.ready is not changed here. The start button and host AFK check
    /// are refreshed afterwards.
    /// </summary>
    public void OnReady(PlayerKeyType inUserIndex, bool inbReady,  bool inbAllReady)
    {
        NestPartyInfo nestPartyInfo = _nestPartyList.Find(x => x.user_guid == inUserIndex);
        if(nestPartyInfo != null)
        {
            nestPartyInfo.ready = inbReady;
            NestWaittingRoomHud.instance.OnReady(nestPartyInfo.guid, inbReady);
        }
        
        // Both branches can run if the key matches a listed member and the local user, though
        // AddNestParty keeps the local user out of the list.
        if(_user_guid == inUserIndex)
        {
            NestWaittingRoomHud.instance.OnReady(_myInfo.guid, inbReady);
        }

        NestWaittingRoomHud.instance.SetStartButton();
        NestWaittingRoomHud.instance.CheckHostAFK();
    }

    /// <summary>
    /// Asks the relay to start the quest when connected.
    /// </summary>
    public void SendStart(int inChapterID, int inQuestID)
    {
        if(_relayClient.IsConnected() == false)
        {
            SystemMessage("No Connection");
            return;
        }
        
        if(mNetState != NETSTATE.CONNECTED)
        {
            return;
        }
        
        StartCoroutine(SendStartPacketCoroutine(inChapterID, inQuestID));
    }

    private IEnumerator SendStartPacketCoroutine(int inChapterID, int inQuestID)
    {
        _relayClient.SendStart(inChapterID, inQuestID);
        yield return null;
    }

    /// <summary>
    /// Starts the quest locally: the party for the request is just the local character, the local
    /// character gets party position 1, and the quest start request tells the server whether this
    /// client is a guest. The connection-break handler is removed, and the host also sends an
    /// analytics event.
    /// </summary>
    public void OnStart(int inChapterID, int inQuestID) 
    {
        List<CharacterKeyType>	characterList = new List<CharacterKeyType>();
        characterList.Add(_myInfo.guid);

        // Party positions are reset so only the local character holds one.
        GameManager.instance.playerData.ResetPartyPosition();
        GameManager.instance.playerData.SetPartyPosition(_myInfo.guid, true);

        List<ItemKeyType> itemKeyList = null;
        
        // The last argument is true for non-hosts.
        MetaNetworkManager.SendQuestStart(inChapterID, inQuestID, characterList, null, itemKeyList, !_bHost);
        // Removed before the scene change into the quest.
        relayClient.RemoveNetClientHandler(Client.HANDLER.NEST_CONNECTION_BREAK);

        // Analysis
        if(bHost == true)
        {
            // The chapter id is padded to two digits and joined with the quest id and localized
            // name: chapter 3 and quest 120 give "03_120_" followed by the name. When the quest is
            // unknown, only "03" is sent.
            string theLevel = string.Format("{0:00}", inChapterID);
            QuestInfo quest = TableManager.instance.GetTable<QuestTable>().GetQuestInfo(inQuestID);
            if(quest != null)
            {
                theLevel += ("_" + inQuestID + "_" + TableManager.instance.GetStringData(quest.questNameID));
            }
            MetapsAnalyticsScript.TrackEvent("ValtevikMultiNest", theLevel);
        }
    }

    /// <summary>
    /// Called when the local quest scene has loaded. It sets the loaded bit and reports completion
    /// to the relay.
    /// </summary>
    public void LoadingEnd()
    {
        // Bit 2 must be set before reporting, so any spawn packets that arrive from now on are
        // created directly instead of queued.
        _nestProcess |= 2;
        GLog.Debug.Log("LoadingEnd");
        SendLoadComplete();
    }
    private void SendLoadComplete()
    {
        StartCoroutine(SendLoadCompletePacketCoroutine());
    }

    private IEnumerator SendLoadCompletePacketCoroutine()
    {
        _relayClient.SendLoadComplete(_user_guid);
        yield return null;
    }

    /// <summary>
    /// Runs when every player has reported loading. It unlocks the appear directing, restores ghost
    /// mode after a zone change, starts spawning on the host or replays queued spawns on other
    /// clients, seeds contribution entries, resets revive counts and then tries the appear
    /// directing.
    /// </summary>
    public void OnLoadCompleteAll()
    {
        GLog.Debug.Log("OnLoadCompleteAll");
        allPlayerLoadComplete = true;

        // After a zone change a dead local player, or one already shown as a ghost, gets the ghost
        // HUD back.
        if(isZoneMove)
        {
            Actor player = GameManager.instance.currentGameModeController.teamManager.GetPlayerControllerActor();
            if(player != null)
            {
                if(player.dead == true || player.actorType == ActorType.GHOST)
                {
                    MissionClearQuestHud.instance.SetGhostMode(true);
                }
            }
        }

        // The host creates the zone's monsters itself; other clients get them as spawn packets.
        if(_bHost == true)
        {
            QuestManager.instance.StartSpawnZoneMonster();
        }
        
        else if( (_nestProcess&4) != 0 )
        {
            // Queued spawns are created in dictionary order and then removed, so each is created
            // once.
            NestSpawnedMonsterInfo info = null;
            IEnumerator<KeyValuePair<CharacterKeyType, NestSpawnedMonsterInfo>>  e = _nestSpawnedMonsterList.GetEnumerator();
            while(e.MoveNext())
            {
                info = e.Current.Value;
                CreateSimulationMonster(info.team, info.monsterID, info.level, info.guid, info.triggerIdx,
                                        info.effect, info.ai, info.customAni, info.spawnID);
            }
            
            // Cleared after replay so a later load does not create them again.
            _nestSpawnedMonsterList.Clear();
        }

        // Every member, local included, gets a zero contribution entry, so sorted lists include
        // players who deal no damage.
        List<NestPartyInfo> userList = GetAllPartyMember();
        for(int i = 0; i < userList.Count; ++i)
        {
            AddContributionPoint(userList[i].guid, 0);
        }

        // Every member starts the zone with the mission's full revive count.
        for(int i = 0; i < userList.Count; i++)
		{
			userList[i].reviveCountLeft = QuestManager.instance.missionRevivalCount;
		}
        
        // Plays the boss directing if a boss was already created before loading finished.
        isAllLoadComplete();
    }

    public void SendMissionTypeMessage(string key, int wave, int wavemax)
    {
        StartCoroutine(SendMissionTypeMessagePacketCoroutine(key, wave, wavemax));
    }

    private IEnumerator SendMissionTypeMessagePacketCoroutine(string key, int wave, int wavemax)
    {
        _relayClient.SendMissionTypeMessage(key, wave, wavemax);
        yield return null;
    }

    /// <summary>
    /// Shows a mission text and a wave counter from a relayed message. An empty key skips the text,
    /// and a wavemax of 0 or less skips the counter; with wave 2 and wavemax 5, the wave display
    /// gets 2 of 5.
    /// </summary>
    public void OnMissionTypeMessage(string key, int wave, int wavemax)
    {
        if(string.IsNullOrEmpty(key) == false)
        {
            MissionClearQuestHud.instance.ShowMissionTypeMsg(key);
        }

        // wavemax above 0 is what marks a wave mission.
        if(wavemax > 0)
        {
            MissionClearQuestHud.instance.ShowMissionWave(wave, wavemax);
        }
    }

    /// <summary>
    /// Marks that monster spawning has started without spawning anything; OnLoadCompleteAll checks
    /// this bit.
    /// </summary>
    public void SetSpawnProcess()
    {
        _nestProcess |= 4;
    }

    /// <summary>
    /// Registers an actor whose movement this client reports. Its last-sent values start equal to
    /// its current transform, so nothing is sent until it moves. Monsters are also routed into the
    /// boss or monster dictionary by partsBreak, and non-monsters are excluded from lock-on. Adding
    /// a relay GUID twice throws from Dictionary.Add.
    /// </summary>
    public void AddNestManagedActor(Actor inActor)
    {
        // Yaw is the transform's Y euler angle, the same value the move packets carry.
        NestManagedActorInfo nestManagedActorInfo = new NestManagedActorInfo();
        nestManagedActorInfo.guid = inActor.relayGUID;
        nestManagedActorInfo.posX = inActor.transform.position.x;
        nestManagedActorInfo.sendPosX = nestManagedActorInfo.posX;
        nestManagedActorInfo.posZ = inActor.transform.position.z;
        nestManagedActorInfo.sendPosZ = nestManagedActorInfo.posZ;
        nestManagedActorInfo.yAngle = inActor.transform.rotation.eulerAngles.y;
        nestManagedActorInfo.sendYAngle = nestManagedActorInfo.yAngle;
        
        // Keyed by relay GUID, the id that incoming packets use.
        _nestManagedActorList.Add(nestManagedActorInfo.guid, nestManagedActorInfo);
        
        {
            MonsterActor monsterActor = inActor as MonsterActor;
            if(monsterActor != null)
            {
                // partsBreak monsters are registered as bosses so animation, attack and part-break
                // packets find them.
                if(monsterActor.monsterStat.partsBreak == true)
                {
                    _simulationBossMonsterList.Add(nestManagedActorInfo.guid, inActor as BossMonsterActor);
                    _bossSpawned = true;
                }
                else
                {
                    _simulationMonsterList.Add(nestManagedActorInfo.guid, monsterActor);
                }
            }
            else
            {
                // Actors that are not monsters cannot be locked on to.
                inActor.noLockOn = true;
            }
        }
    }

    public void AddSummonActor(Actor summonActor)
    {
        // 위 AddNestManagedActor에서 이미 등록돼고 있음.
    }

    /// <summary>
    /// Sends a monster spawn to the relay when connected.
    /// </summary>
    public void SendMonsterSpawn(int inTeam, string inID, int inLevel, CharacterKeyType inRelayGUID, int inTriggerIdx, bool inbEffect, string inAI, string inAnimation, int spawnID)
    {
        if(_relayClient.IsConnected() == false)
        {
            SystemMessage("No Connection");
            return;
        }
        
        if(mNetState != NETSTATE.CONNECTED)
        {
            return;
        }
        
        StartCoroutine(SendSpawnPacketCoroutine(inTeam, inID, inLevel, inRelayGUID, inTriggerIdx, inbEffect, inAI, inAnimation, spawnID));
    }

    private IEnumerator SendSpawnPacketCoroutine(int inTeam, string inID, int inLevel, CharacterKeyType inRelayGUID, int inTriggerIdx, bool inbEffect, string inAI, string inAnimation, int spawnID)
    {
        _relayClient.SendMonsterSpawn(inTeam, inID, inLevel, inRelayGUID, inTriggerIdx, inbEffect, inAI, inAnimation, spawnID);
        yield return null;
    }

    /// <summary>
    /// Receives a monster spawn. It sets the spawn-started bit. While local loading is unfinished
    /// it stores the spawn for OnLoadCompleteAll; otherwise it creates the monster now. Starting
    /// from 0, the value becomes 4, and 4 &amp; 2 is 0, so the spawn is queued. After LoadingEnd
    /// the value is 6, 6 &amp; 2 is 2, and the monster is created directly.
    /// </summary>
    public void SpawnMonster(int inTeam, string inID, int inLevel, CharacterKeyType inRelayGUID, int inTriggerIdx, bool inbEffect, string inAI, string inAnimation, int spawnID)
    {
        // The bit is set even for spawns that get queued, so OnLoadCompleteAll knows there is
        // something to replay.
        _nestProcess |= 4;
        // Bit 2 is set only by LoadingEnd.
        if( (_nestProcess&2) == 0 )
        {
            NestSpawnedMonsterInfo monsterInfo = new NestSpawnedMonsterInfo();
            monsterInfo.team = inTeam;
            monsterInfo.guid = inRelayGUID;
            monsterInfo.monsterID = inID;
            monsterInfo.level = inLevel;
            monsterInfo.triggerIdx = inTriggerIdx;
            monsterInfo.effect = inbEffect;
            monsterInfo.ai = inAI;
            monsterInfo.customAni = inAnimation;
            monsterInfo.spawnID = spawnID;
            // A repeated relay GUID throws here.
            _nestSpawnedMonsterList.Add(monsterInfo.guid, monsterInfo);
            return;
        }

        // Loading is done, so the trigger areas exist and the monster can be placed.
        CreateSimulationMonster(inTeam, inID, inLevel, inRelayGUID, inTriggerIdx, inbEffect, inAI, inAnimation, spawnID);
    }

    /// <summary>
    /// Sends a summon to the relay when connected.
    /// </summary>
    public void SendActorSummon(int team, string inOwnerID, string inID, int inLevel, CharacterKeyType inRelayGUID, int inAreaType, int dontDestroy, int summonAni, string inAI, int useSelfStat, float posX, float posZ, float angle, int spawnID)
    {
        if(_relayClient.IsConnected() == false)
        {
            SystemMessage("No Connection");
            return;
        }
        
        if(mNetState != NETSTATE.CONNECTED)
        {
            return;
        }
        
        StartCoroutine(SendSummonPacketCoroutine(team, inOwnerID, inID, inLevel, inRelayGUID, inAreaType, dontDestroy, summonAni, inAI, useSelfStat, posX, posZ, angle, spawnID));
    }
    
    private IEnumerator SendSummonPacketCoroutine(int team, string inOwnerID, string inID, int inLevel, CharacterKeyType inRelayGUID, int inAreaType, int dontDestroy, int summonAni, string inAI, int useSelfStat, float posX, float posZ, float angle, int spawnID)
    {
        _relayClient.SendActorSpawn(team, inOwnerID, inID, inLevel, inRelayGUID, inAreaType, dontDestroy, summonAni, inAI, useSelfStat, posX, posZ, angle, spawnID);
        yield return null;
    }

    /// <summary>
    /// Receives a summon. It resolves the owner's controller, then creates either a monster or boss
    /// summon through CreateSummonActor or an area actor placed at the given position and yaw. The
    /// owner may stay null when the owner id is unknown.
    /// </summary>
    public void SummonActor(int team, string inOwnerID, string inID, int inLevel, CharacterKeyType inRelayGUID, int inAreaType, int dontDestroy, int summonAni, string inAI, int useSelfStat, float posX, float posZ, float angle, int spawnID)
    {
        ActorController ownerController = null;
        // The owner id arrives as a string and is cast to compare with character GUIDs.
        if (_myInfo.guid == (CharacterKeyType)inOwnerID)
        {
            PlayerActor playerActor = GameManager.instance.currentGameModeController.teamManager.GetPlayerControllerActor();
                        
            // The local player counts as owner only while alive and with a controller.
            if (playerActor != null && null != playerActor.actorController && playerActor.dead == false)
            {
                ownerController = playerActor.actorController;
            }
        }
        else
        {
            // Other owners are searched in order: party actors, monsters, then bosses.
            if (_simulationArmyList.ContainsKey((CharacterKeyType)inOwnerID))
            {
                ownerController = _simulationArmyList[(CharacterKeyType)inOwnerID].actorController;
            }
            else
            {
                if (_simulationMonsterList.ContainsKey((CharacterKeyType)inOwnerID))
                {
                    ownerController = _simulationMonsterList[(CharacterKeyType)inOwnerID].actorController;
                }
                else
                {
                    if (_simulationBossMonsterList.ContainsKey((CharacterKeyType)inOwnerID))
                    {
                        ownerController = _simulationBossMonsterList[(CharacterKeyType)inOwnerID].actorController;
                    }
                }
            }
        }

        // AreaType.ACTOR means a summoned monster; any other area type makes an area actor.
        if(inAreaType == (int)AreaType.ACTOR)
        {
            CreateSummonActor(team, ownerController, inID, inLevel, inRelayGUID, inAI, dontDestroy, (ActionKind)summonAni, posX, posZ, angle, spawnID);
        }
        else
        {
            // Area actors cannot be locked on, and they use their own stats when useSelfStat is
            // non-zero.
            AreaActor summonActor = AreaActor.CreateSimulationAreaActor(team, inID, inLevel, inAI);
            summonActor.noLockOn = true;
            summonActor.UseSelfStat = useSelfStat == 0 ? false : true;
            // Placed on the ground plane at y 0 with a yaw-only rotation, like other summons.
            Vector3 inPosition = new Vector3(posX, 0, posZ);
            Vector3 inRotation = new Vector3(0, angle, 0);
            Quaternion quaternion;
            quaternion = Quaternion.identity;
            quaternion.eulerAngles = inRotation;
            summonActor.transform.localPosition = inPosition;
            summonActor.spawnedTrigger = summonActor.transform;
            summonActor.transform.rotation = quaternion;
            // Sets the actor's coordinate target to its spawn point at speed 1.
            summonActor.OnReceiveCoord(angle, posX,posZ, 1.0f);
            // Any non-zero value keeps the area actor across loads.
            if (dontDestroy != 0)
            {
                summonActor.dontDestroyOnLoad = true;
            }
            summonActor.relayGUID = inRelayGUID;

            // Registered by relay GUID so animation, status and death packets reach it.
            _simulationAreaActorList.Add(summonActor.relayGUID, summonActor);
        }
    }

    /// <summary>
    /// Sends a move packet for any actor. Nothing is sent while a cut-scene plays or while the
    /// waiting-room HUD exists, since waiting-room actors are not moved over the network.
    /// </summary>
    public void SendMovePacket(CharacterKeyType inGUID, float inYAngle , float inPosX, float inPosZ, float speedrate, bool bPlayer)
    {
        if(_relayClient.IsConnected() == false)
        {
            SystemMessage("No Connection");
            return;
        }
        if (mNetState != NETSTATE.CONNECTED)
        {
            return;
        }

        // The cut-scene check covers only the 3D camera; without one, sending continues.
        if(CameraController.camera3d != null)
        {
            if(CameraController.camera3d.IsPlayingCutScene() == true)
            {
                return;
            }
        }

        // In the waiting room only animations are relayed.
        if(NestWaittingRoomHud.instance != null)
        {
            return;
        }
        
        StartCoroutine(SendMovePacketCoroutine(inGUID, inYAngle , inPosX , inPosZ, speedrate, bPlayer));
    }

    private IEnumerator SendMovePacketCoroutine(CharacterKeyType inGUID, float inYAngle , float inPosX, float inPosZ, float speedrate, bool bPlayer)
    {
        _relayClient.SendMoveData(inGUID, inYAngle, inPosX, inPosZ, speedrate, bPlayer);
        yield return null;
    }

    /// <summary>
    /// Applies a remote move. Moves are ignored in the waiting room, after mission clear and during
    /// a cut-scene. Player moves go to the party actor or, when it is dead, to its ghost at speed
    /// 1. Monster and boss moves use the sent speed rate, and unknown GUIDs or area actors are
    /// ignored.
    /// </summary>
    public void OnMove(CharacterKeyType inGUID, float inYAngle , float inPosX, float inPosZ, float speedrate, bool bPlayer)
    {
        // Once the mission is cleared, remote moves no longer change actor positions.
        if(NestWaittingRoomHud.instance != null ||
           _isClearMission == true)
        {
            return;
        }

        if(CameraController.camera3d != null)
        {
            if(CameraController.camera3d.IsPlayingCutScene() == true)
            {
                return;
            }
        }
        
        if(bPlayer)
        {
            if(_simulationArmyList.ContainsKey(inGUID) == false)
            {
                GLog.Debug.Log("[SetMove] player guid is none : " + inGUID);
                return;
            }

            // A dead party member moves as a ghost; the body stays where it fell.
            if(_simulationArmyList[inGUID].dead)
            {
                PlayerActor ghost = GameManager.instance.currentGameModeController.teamManager.GetGhostActor(inGUID);
                if(ghost != null)
                {
                    ghost.OnReceiveCoord(inYAngle, inPosX, inPosZ, 1.0f);
                }
            }
            else
            {
                _simulationArmyList[inGUID].OnReceiveCoord(inYAngle, inPosX, inPosZ, 1.0f);
            }
        }
        else
        {
            // Monster dictionaries are checked in turn; a GUID in neither is dropped silently.
            if(_simulationMonsterList.ContainsKey(inGUID))
            {
                _simulationMonsterList[inGUID].OnReceiveCoord(inYAngle, inPosX, inPosZ, speedrate);
            }
            else if(_simulationBossMonsterList.ContainsKey(inGUID))
            {
                _simulationBossMonsterList[inGUID].OnReceiveCoord(inYAngle, inPosX, inPosZ, speedrate);
            }
        }
    }

    /// <summary>
    /// Sends an animation change. Unlike SendMovePacket it is not suppressed in the waiting room,
    /// so animations stay in sync there.
    /// </summary>
    public void SendAnimation(CharacterKeyType inGUID, float inYAngle , float inPosX, float inPosZ, float speedrate, int inAniKind, int inFrame, bool bPlayer, int baseSkillId, int attributeSkillId)
    {
        if(_relayClient.IsConnected() == false)
        {
            SystemMessage("No Connection");
            return;
        }
        if (mNetState != NETSTATE.CONNECTED)
        {
            return;
        }

        if(CameraController.camera3d != null)
        {
            if(CameraController.camera3d.IsPlayingCutScene() == true)
            {
                return;
            }
        }
        
        StartCoroutine(SendAnimationPacketCoroutine(inGUID, inYAngle , inPosX , inPosZ, speedrate, inAniKind, inFrame, bPlayer, baseSkillId, attributeSkillId));
    }

    private IEnumerator SendAnimationPacketCoroutine(CharacterKeyType inGUID, float inYAngle, float inPosX, float inPosZ, float speedrate, int inAniKind, int inFrame, bool bPlayer, int baseSkillId, int attributeSkillId)
    {
        _relayClient.SendAnimationData(inGUID, inYAngle, inPosX, inPosZ, speedrate, inAniKind, inFrame, bPlayer, baseSkillId, attributeSkillId);
        yield return null;
    }

    /// <summary>
    /// Applies a remote animation and, outside the waiting room and before mission clear, adjusts
    /// the actor's target position. It first finds the controller among party members (using the
    /// active ghost for a dead one), monsters, bosses and area actors, and plays the animation.
    /// IDLE keeps the current position and takes only the yaw. DIE also clears summons and monster
    /// HP bars. WALK_FORWARD sets the target 5 units ahead.
    /// </summary>
    public void SetAnimation(CharacterKeyType inGUID, float inYAngle, float inPosX, float inPosZ, float speedrate, int inAniKind, int inFrame, bool bPlayer, int baseSkillId, int attributeSkillId)
    {
        ActionKind inActionKind = (ActionKind)inAniKind;
        if (CameraController.camera3d != null)
        {
            if (CameraController.camera3d.IsPlayingCutScene() == true)
            {
                return;
            }
        }

        ActorController ownerController = null;

        if (bPlayer)
        {
            if (_simulationArmyList.ContainsKey(inGUID) == false)
            {
                GLog.Debug.Log("[SetAnimation] player guid is none : " + inGUID);
                return;
            }

            // A dead member plays on its ghost only while the ghost object is active; otherwise
            // the body still plays it.
            if (_simulationArmyList[inGUID].dead)
            {
                PlayerActor ghost = GameManager.instance.currentGameModeController.teamManager.GetGhostActor(inGUID);
                if (ghost != null && ghost.actorController.gameObject.activeSelf == true)
                {
                    ownerController = ghost.actorController;
                }
                else
                {
                    ownerController = _simulationArmyList[inGUID].actorController;
                }
            }
            else
            {
                ownerController = _simulationArmyList[inGUID].actorController;

                // A living member using the special skill for their class triggers the fatal-skill
                // effect on the quest HUD.
                PlayerActor player = ownerController.actor as PlayerActor;
                if (player != null && inActionKind == player.GetSpecialSkillAniKindByNest())
                {
                    MissionClearQuestHud.instance.OnPlayFatalSkillEffect(inGUID);
                }
            }
        }
        else
        {
            if (_simulationMonsterList.ContainsKey(inGUID))
            {
                ownerController = _simulationMonsterList[inGUID].actorController;
            }
            else if (_simulationBossMonsterList.ContainsKey(inGUID))
            {
                ownerController = _simulationBossMonsterList[inGUID].actorController;
            }
            else if (_simulationAreaActorList.ContainsKey(inGUID))
            {
                ownerController = _simulationAreaActorList[inGUID].actorController;
            }
        }

        // Unknown GUIDs leave the controller null and nothing happens.
        if (ownerController != null)
        {
            // Records the received kind on the controller before playing it.
            ownerController.recvActionKind = inActionKind;
            ownerController.SetAnimation_Simulation(inYAngle, inActionKind, inFrame
                                     , 0.01f
                                     , 0.0f, 0.0f, baseSkillId, attributeSkillId);

            // 상태 픽스 필요시에만 아래 코드를 돌타. 수시로 모션 보간이 발생하면 디자이너들이 보기 힘들므로 최소한의 픽스.
            if (NestWaittingRoomHud.instance != null ||
                _isClearMission == true)
            {
                return;
            }

            // IDLE takes only the yaw and keeps the actor where it currently stands locally, so no
            // correction movement happens.
            if (inActionKind == ActionKind.IDLE)
            {
                ownerController.actor.OnReceiveCoord(inYAngle, ownerController.transform.position.x, ownerController.transform.position.z, speedrate );
            }
            else
            {
                // Every other kind takes the sent position as the actor's target.
                ownerController.actor.OnReceiveCoord(inYAngle, inPosX, inPosZ, speedrate);

                // Death clears summons and removes a monster's HP bar from the HUD.
                if (inActionKind == ActionKind.DIE)
                {
                    ownerController.actor.ClearSummon();

                    if (ownerController.actor.actorType == ActorType.MONSTER)
                    {
                        MonsterActor monsterActor = ownerController.actor as MonsterActor;
                        if (monsterActor != null)
                        {
                            if (MissionClearQuestHud.instance != null)
                            {
                                MissionClearQuestHud.instance.RemoveMonsterHp(monsterActor);
                            }
                        }
                    }
                }
            }

            // The stun flag is cleared when a stunned actor reaches the hit-end idle animation, so
            // the stun-break effect in OnAttack can show again.
            if (ownerController.isStunned && inActionKind == ActionKind.HIT_HITEND_IDLE)
            {
                ownerController.isStunned = false;
            }

            // For forward walking the target is set 5 units along the target rotation's forward
            // direction: a yaw of 90 gives forward (1,0,0), so the target is the current position
            // plus (5,0,0).
            if (inActionKind == ActionKind.WALK_FORWARD)
            {
                // Uses targetRotation, not the current transform rotation.
                Vector3 reverseForward = ownerController.actor.targetRotation * Vector3.forward;
                Vector3 reversePos = ownerController.transform.position + reverseForward.normalized * 5f;

                ownerController.actor.OnReceiveCoord(inYAngle, reversePos.x, reversePos.z, speedrate);
            }
        }
    }

    /// <summary>
    /// Host-only report that the zone is cleared, carrying the boss's HP, stun value and part
    /// states for the next zone.
    /// </summary>
    public void SendZoneClear(int hp, float stunvalue, List<NestSyncTargetPartsData> datas)
    {
        if (_relayClient.IsConnected() == false)
        {
            SystemMessage("No Connection");
            return;
        }

        if (mNetState != NETSTATE.CONNECTED)
        {
            return;
        }

        if (bHost == false)
        {
            return;
        }

        StartCoroutine(SendZoneClearCoroutine(hp, stunvalue, datas));
    }

    private IEnumerator SendZoneClearCoroutine(int hp, float stunvalue, List<NestSyncTargetPartsData> datas)
    {
        _relayClient.SendZoneClear(_myInfo.user_guid, hp, stunvalue, datas);
        yield return null;
    }

    /// <summary>
    /// Applies a zone clear: it opens the portal, shows the area direction and checks the zone-move
    /// timer. It then stores the boss data and sets isZoneMove, so the boss created in the next
    /// zone resumes from this state. It does nothing without current zone data.
    /// </summary>
    public void OnZoneClear(int hp, float stunvalue, List<NestSyncTargetPartsData> datas)
    {
        if (QuestManager.instance.currentZoneData == null)
        {
            return;
        }

        // The portal opens on every client when the host reports the clear.
        QuestManager.instance.currentZoneData.CreatePortal(true);
        MissionClearQuestModeController mode = GameManager.instance.currentGameModeController as MissionClearQuestModeController;
        if (mode != null)
        {
            mode.ShowAreaDirection();
            mode.CheckZoneMoveTimeComplete();
        }

        // Data is cleared before copying so parts from an earlier clear do not remain.
        isZoneMove = true;
        syncTargetMonsterData.Clear();

        syncTargetMonsterData.hp = hp;
        syncTargetMonsterData.stunValues = stunvalue;
        for (int i = 0; i < datas.Count; i++)
        {
            syncTargetMonsterData.AddPartsData(datas[i]);
        }

    }

    /// <summary>
    /// Sends a zone-move request under the local account key when connected.
    /// </summary>
    public void SendZoneMove()
    {
        if (_relayClient.IsConnected() == false)
        {
            SystemMessage("No Connection");
            return;
        }

        if (mNetState != NETSTATE.CONNECTED)
        {
            return;
        }

        StartCoroutine(SendZoneMoveCoroutine());
    }

    private IEnumerator SendZoneMoveCoroutine()
    {
        _relayClient.SendZoneMove(_myInfo.user_guid);
        yield return null;
    }

    /// <summary>
    /// Host-only notice that the zone-move wait has finished.
    /// </summary>
    public void SendZoneMoveTimeComplete()
    {
        if (_relayClient.IsConnected() == false)
        {
            SystemMessage("No Connection");
            return;
        }

        if (mNetState != NETSTATE.CONNECTED)
        {
            return;
        }

        if (bHost == false)
        {
            return;
        }

        StartCoroutine(SendZoneMoveTimeCompleteCoroutine());
    }

    private IEnumerator SendZoneMoveTimeCompleteCoroutine()
    {
        _relayClient.SendZoneMoveTimeComplete(_myInfo.user_guid);
        yield return null;
    }

    /// <summary>
    /// Lets the quest mode decide whether the zone change can now happen.
    /// </summary>
    public void OnZoneMoveTimeComplete()
    {
        MissionClearQuestModeController mode = GameManager.instance.currentGameModeController as MissionClearQuestModeController;
        if (mode != null)
        {
            mode.CheckZoneMove();
        }
    }

    /// <summary>
    /// Host-only forced move to a given zone.
    /// </summary>
    public void SendZoneMoveForce(int zoneID)
    {
        if (_relayClient.IsConnected() == false)
        {
            SystemMessage("No Connection");
            return;
        }

        if (mNetState != NETSTATE.CONNECTED)
        {
            return;
        }

        if (bHost == false)
        {
            return;
        }

        StartCoroutine(SendZoneMoveForceCoroutine(zoneID));
    }

    private IEnumerator SendZoneMoveForceCoroutine(int zoneID)
    {
        _relayClient.SendZoneMoveForce(zoneID);
        yield return null;
    }

    /// <summary>
    /// Applies a forced zone move. It selects the nest loading screen, resets the per-zone flags so
    /// loading, spawning and the appear directing run again in the new zone, and then moves zones.
    /// </summary>
    public void OnZoneMoveForce(int zoneID)
    {
        UILoadingSelector.loadScreenType = UILoadingSelector.LOAD_SCREEN_TYPE.NEST;

        // Clearing these values repeats the whole load flow: LoadingEnd sets bit 2 again and
        // OnLoadCompleteAll sets the flag again.
        allPlayerLoadComplete = false;
        _nestProcess = 0;
        _bossSpawned = false;
        _playedAppearCam = false;
        _isClearMission = false;

        // The zone change itself is left to the quest manager.
        QuestManager.instance.ZoneMoveByHost(zoneID);
    }

    /// <summary>
    /// Host-only request to move every player to their slot's position.
    /// </summary>
    public void SendMoveTrigger()
    {
        if (_relayClient.IsConnected() == false)
        {
            SystemMessage("No Connection");
            return;
        }

        if (mNetState != NETSTATE.CONNECTED)
        {
            return;
        }

        if (bHost == false)
        {
            return;
        }

        StartCoroutine(SendMoveTriggerCoroutine());
    }

    private IEnumerator SendMoveTriggerCoroutine()
    {
        _relayClient.SendMoveTrigger(_myInfo.user_guid);
        yield return null;
    }

    /// <summary>
    /// Teleports the local player and each party actor to the game area numbered 600 plus their
    /// slot number, so slot 2 uses area 602. A dead member's ghost is moved instead of the body.
    /// Both the coordinate target and the controller transform are set, so the move is instant.
    /// </summary>
    public void OnMoveTrigger(PlayerKeyType guid)
    {
        MissionClearQuestModeController mode = GameManager.instance.currentGameModeController as MissionClearQuestModeController;
        if (mode != null)
        {
            GameArea speGameArea = null;

            // Without an area for the local slot, the local player stays where it is.
            speGameArea = mode.GetGameArea(600 + _myInfo.slotNum);

            if (speGameArea != null)
            {
                Actor inPlayerActor;
                inPlayerActor = GameManager.instance.currentGameModeController.teamManager.GetPlayerControllerActor();
                if (inPlayerActor != null)
                {
                    inPlayerActor.OnReceiveCoord(speGameArea.transform.eulerAngles.y, speGameArea.transform.position.x, speGameArea.transform.position.z, 1f);
                    inPlayerActor.actorController.transform.rotation = speGameArea.transform.rotation;
                    inPlayerActor.actorController.transform.position = speGameArea.transform.position;
                }
            }

            // Members without an area or without an actor are skipped.
            for (int i = 0; i < _nestPartyList.Count; ++i)
            {
                
                speGameArea = mode.GetGameArea(600 + _nestPartyList[i].slotNum);
                
                if (speGameArea != null && simulationArmyList.ContainsKey(_nestPartyList[i].guid))
                {
                    PlayerActor simulationPlayerActor;
                    simulationPlayerActor = simulationArmyList[_nestPartyList[i].guid];

                    if(simulationPlayerActor != null)
                    {
                        // The ghost is what moves while a member is dead; if no ghost exists, the
                        // body is moved.
                        if(simulationPlayerActor.dead)
                        {
                            PlayerActor ghost = GameManager.instance.currentGameModeController.teamManager.GetGhostActor(_nestPartyList[i].guid);
                            if(ghost != null)
                            {
                                simulationPlayerActor = ghost;
                            }
                        }

                        simulationPlayerActor.OnReceiveCoord(speGameArea.transform.eulerAngles.y, speGameArea.transform.position.x, speGameArea.transform.position.z, 1f);
                        simulationPlayerActor.actorController.transform.rotation = speGameArea.transform.rotation;
                        simulationPlayerActor.actorController.transform.position = speGameArea.transform.position;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Sends a target change when connected.
    /// </summary>
    public void SendChangeTarget(CharacterKeyType inAttacker, CharacterKeyType inTarget)
    {
        if(_relayClient.IsConnected() == false)
        {
            SystemMessage("No Connection");
            return;
        }

        if(mNetState != NETSTATE.CONNECTED)
        {
            return;
        }

        StartCoroutine(SendChangeTargetCoroutine(inAttacker, inTarget));
    }

    private IEnumerator SendChangeTargetCoroutine(CharacterKeyType inAttacker, CharacterKeyType inTarget)
    {
        _relayClient.SendChangeTarget(inAttacker, inTarget);
        yield return null;
    }

    /// <summary>
    /// Applies a target change. Changes made by the local player are ignored, and a host accepts
    /// only party-member attackers. The attacker is found among party, monsters and bosses, and the
    /// target among the local player, party, monsters and bosses. Nothing happens if either is
    /// missing or dead.
    /// </summary>
    public void OnChangeTarget(CharacterKeyType inAttacker, CharacterKeyType inTarget)
    {
        // The local player chose this target itself.
        if(inAttacker == _myInfo.guid)
        {
            return;
        }

        // On the host, monster target changes from other clients are dropped.
        if(bHost == true)
        {
            if(_simulationArmyList.ContainsKey(inAttacker) == false)
            {
                return;
            }
        }

        // Attackers in no dictionary leave this null and end the handler.
        Actor attacker = null;

        if(_simulationArmyList.ContainsKey(inAttacker))
        {
            attacker = _simulationArmyList[inAttacker];
        }
        else if(_simulationMonsterList.ContainsKey(inAttacker))
        {
            attacker = _simulationMonsterList[inAttacker];
        }
        else if(_simulationBossMonsterList.ContainsKey(inAttacker))
        {
            attacker = _simulationBossMonsterList[inAttacker];
        }

        if(attacker == null || attacker.dead == true)
        {
            return;
        }

        Actor target = null;

        // The local player is set first, then replaced if the GUID is also found in a dictionary.
        if(inTarget == _myInfo.guid)
        {
            target = GameManager.instance.currentGameModeController.teamManager.GetPlayerControllerActor();
        }

        // Party, monster and boss dictionaries are checked in that order.
        if(_simulationArmyList.ContainsKey(inTarget))
        {
            target = _simulationArmyList[inTarget];
        }
        else if(_simulationMonsterList.ContainsKey(inTarget))
        {
            target = _simulationMonsterList[inTarget];
        }
        else if(_simulationBossMonsterList.ContainsKey(inTarget))
        {
            target = _simulationBossMonsterList[inTarget];
        }

        // Dead targets are not assigned.
        if(target == null || target.dead == true)
        {
            return;
        }

        attacker.SetTargetActor(target);
    }

    /// <summary>
    /// Sends a hit result with damage, critical and species flags, elemental data, stun gauge, hit
    /// position, resulting HP and SP, hit animation and effect type.
    /// </summary>
    public void SendAttackInfo(CharacterKeyType inAttacker, CharacterKeyType inTarget, int inDamage, bool bCritical, bool bSpeciesDamageByClassType, int inElementalDamage, int inElementalType, float inStunGuage, Vector3 inSubPos, int inHP, int inSP, int inHitAction, int inHitEffectType)
    {
        if(_relayClient.IsConnected() == false)
        {
            SystemMessage("No Connection");
            return;
        }
        
        if(mNetState != NETSTATE.CONNECTED)
        {
            return;
        }
        
        StartCoroutine(SendAttackInfoCoroutine(inAttacker, inTarget, inDamage, bCritical, bSpeciesDamageByClassType, inElementalDamage, inElementalType, inStunGuage, inSubPos, inHP, inSP, inHitAction, inHitEffectType));
    }

    private IEnumerator SendAttackInfoCoroutine(CharacterKeyType inAttacker, CharacterKeyType inTarget, int inDamage, bool bCritical, bool bSpeciesDamageByClassType, int inElementalDamage, int inElementalType, float inStunGuage, Vector3 inSubPos, int inHP, int inSP, int inHitAction, int inHitEffectType)
    {
        _relayClient.SendAttackInfo(inAttacker, inTarget, inDamage, bCritical, bSpeciesDamageByClassType, inElementalDamage, inElementalType, inStunGuage, inSubPos, inHP, inSP, inHitAction, inHitEffectType);
        yield return null;
    }

    /// <summary>
    /// Applies a remote hit. HP and damage display are skipped for the local player's own hits,
    /// which only earn contribution. A host drops hits from non-party attackers and hits on the
    /// host's own player. The handler then applies HP, hit animation and death by target type,
    /// credits contribution, finishes monster deaths on the host, and finally shows the damage
    /// number, hit effect and stun-break effects.
    /// </summary>
    public void OnAttack(CharacterKeyType inAttacker, CharacterKeyType inTarget, int inDamage, bool bCritical, bool bSpeciesDamageByClassType, int inElementalDamage, int inElemtalType, float inStunGuage, float inSubPosX, float inSubPosY, float inSubPosZ, int inHP, int inSP, int inHitAction, int inHitEffectType)
    {
        // Stays true unless the local player was the attacker.
        bool bSetHp = true;

        // For the local player's own hits only the contribution is added here, and bSetHp turns
        // off HP and effect handling.
        if(inAttacker == _myInfo.guid)
        {
            AddContributionPoint(inAttacker, inDamage);
            bSetHp = false;
        }
        else
        {
            // On the host, damage to its own player and any attack by a non-party actor are not
            // taken from the network.
            if(bHost == true)
            {
                if(inTarget == _myInfo.guid)
                {
                    return;
                }

                // A host ignores monster attacks reported by others.
                if(_simulationArmyList.ContainsKey(inAttacker) == false)
                {
                    return;
                }
            }
        }

        // Hits are only processed in the mission-clear quest mode.
        MissionClearQuestModeController modeController = GameManager.instance.currentGameModeController as MissionClearQuestModeController;
        if(modeController == null)
        {
            return;
        }

        ActionKind		inActionKind = (ActionKind)inHitAction;
        Vector3			subPos = new Vector3(inSubPosX, inSubPosY, inSubPosZ);
        ActorController	effect_owner = null;
        bool			bMonsterAttacked = false;

        PlayerActor simulationPlayerActor = null;

        if(_simulationArmyList.ContainsKey(inAttacker))
        {
            simulationPlayerActor = _simulationArmyList[inAttacker];
        }
        
        // For the local player the packet's resulting HP is applied, not the damage amount.
        if(inTarget == _myInfo.guid)
        {
            Actor targetActor;

            targetActor = GameManager.instance.currentGameModeController.teamManager.GetPlayerControllerActor();
            if(targetActor == null)
            {
                return;
            }

            // Sets the HP directly from the packet.
            targetActor.SetHp(inHP);
            // LAST and HIT_NOT_ACTION mean no hit animation.
            if(inActionKind != ActionKind.LAST && inActionKind != ActionKind.HIT_NOT_ACTION)
            {
                targetActor.actorController.SetAnimation(inActionKind);
            }
            effect_owner = targetActor.actorController;

            // A lethal hit starts the death state and plays DIE with a 0.2 blend.
            if(effect_owner.actor.dead)
            {
                effect_owner.actor.EnterDeadAnimation();

                effect_owner.SetAnimation(ActionKind.DIE, 0, 0.2f);
            }

            // Only surviving hits are reported to the action analysis as damage.
            if(effect_owner.actor.dead == false)
            {
                modeController.actionAnalysisManager.OnEvent(ActionAnalysisManager.eActionEvent.Damage, targetActor as PlayerActor);
            }
        }
        else if(_simulationArmyList.ContainsKey(inTarget))
        {
            // Party members also take their HP from the packet, unless the hit was the local
            // player's own.
            if(bSetHp)
            {
                _simulationArmyList[inTarget].SetHp(inHP);
            }

            if(inActionKind != ActionKind.LAST && inActionKind != ActionKind.HIT_NOT_ACTION)
            {
                _simulationArmyList[inTarget].actorController.SetAnimation_Simulation(_simulationArmyList[inTarget].actorController.transform.eulerAngles.y, inActionKind, 0, 0, 0, 0, 0, 0);
            }
            effect_owner = _simulationArmyList[inTarget].actorController;

            if(effect_owner.actor.dead)
            {
                effect_owner.actor.EnterDeadAnimation();

                effect_owner.SetAnimation_Simulation(effect_owner.transform.eulerAngles.y, ActionKind.DIE, 0, 0.2f, 0, 0, 0, 0);
            }
        }
        else
        {
            // Monsters subtract the damage when they have no hit-count limit; otherwise the
            // packet's HP value sets their hit count.
            if(_simulationMonsterList.ContainsKey(inTarget))
            {
                if(bSetHp)
                {
                    // A maxHitCount of 0 means ordinary HP damage.
                    if (_simulationMonsterList[inTarget].maxHitCount == 0)
                    {
                        _simulationMonsterList[inTarget].AddHp(-inDamage);                        
                    }
                    else
                    {
                        _simulationMonsterList[inTarget].SetHitCountSimulation(inHP);
                    }
                }
                if(inActionKind != ActionKind.LAST && inActionKind != ActionKind.HIT_NOT_ACTION)
                {
                    _simulationMonsterList[inTarget].actorController.SetAnimation_Simulation(_simulationMonsterList[inTarget].actorController.transform.eulerAngles.y, inActionKind, 0, 0, 0, 0, 0, 0);
                }
                effect_owner = _simulationMonsterList[inTarget].actorController;
                bMonsterAttacked = true;
            }
            else if(_simulationBossMonsterList.ContainsKey(inTarget))
            {
                // Bosses always subtract the damage.
                if(bSetHp)
                {
                    _simulationBossMonsterList[inTarget].AddHp(-inDamage);
                }

                if(inActionKind != ActionKind.LAST && inActionKind != ActionKind.HIT_NOT_ACTION)
                {
                    _simulationBossMonsterList[inTarget].actorController.SetAnimation_Simulation(_simulationBossMonsterList[inTarget].actorController.transform.eulerAngles.y, inActionKind, 0, 0, 0, 0, 0, 0);
                }
                effect_owner = _simulationBossMonsterList[inTarget].actorController;
                bMonsterAttacked = true;
            }

            // Other players' damage to monsters is credited to them; the local player's hits were
            // credited above.
            if(inAttacker != _myInfo.guid)
            {
                AddContributionPoint(inAttacker, inDamage);
            }

            // Only the host finishes monster deaths here.
            if(bHost == true)
            {
                if(effect_owner != null)
                {
                    if(effect_owner.actor.dead)
                    {
                        effect_owner.actor.EnterDeadAnimation();

                        // A kill by someone else plays DIE and reports the monster death to the
                        // quest; a kill by the local player only plays DIE, since that death is
                        // reported elsewhere.
                        if(inAttacker != _myInfo.guid)
                        {
                            effect_owner.SetAnimation(ActionKind.DIE, 0, 0.0f, 0, 0, null, null, true, false);
                            QuestManager.instance.MonsterDead(effect_owner.actor as MonsterActor);
                        }
                        else
                        {
                            effect_owner.SetAnimation(ActionKind.DIE, 0, 0);
                        }
                    }
                }
            }
        }

        // Effects are shown only when a target was resolved.
        if(effect_owner != null)
        {
            // A zero hit position means none was sent; the target's head dummy is used, or its
            // root when there is none.
            if(subPos == Vector3.zero)
            {
                if(effect_owner.actorDummyHead != null)
                {
                    subPos = effect_owner.actorDummyHead.transform.position;
                }
                else
                {
                    subPos = effect_owner.transform.position;
                }
            }
            
            if(bSetHp)	// 피격 메시지 받기전 && 내가 본인 피격 메시지 보냈으면
            {
                // The stun gauge is subtracted from the current stun value: 50 minus 20 gives 30.
                // A gauge of 0 leaves stun unchanged.
                if(inStunGuage != 0)
                {
                    effect_owner.actor.SetStun(effect_owner.actor.GetStunValue() - inStunGuage);
                }

                // Hit-count monsters show no damage number.
                if (effect_owner.actor.maxHitCount == 0)
                {
                    BattleUtility.DamageNumber(null, effect_owner, subPos, bCritical, bSpeciesDamageByClassType, inDamage, (ElementalType)inElemtalType, inElementalDamage);
                }
                
                // The hit effect goes on the lock-on bone when one exists, otherwise on the
                // controller.
                CameraController.game3d.CreateHitEffectObject(effect_owner.lockOnBone != null ? effect_owner.lockOnBone : effect_owner.transform,
                                                              (HitEffectType)inHitEffectType,
                                                              effect_owner.actor.GetEffectScale());

                // The stun-break show plays only for a monster hit by a party member with the Stun
                // effect type, and only once until isStunned is cleared.
                if(bMonsterAttacked && simulationPlayerActor != null)
                {
                    if(inHitEffectType == (int)HitEffectType.Stun)
                    {
                        // isStunned is set below and cleared in SetAnimation on HIT_HITEND_IDLE,
                        // so one stun shows one break effect.
                        if(effect_owner.isStunned == false)
                        {
                            SoundManager.instance.PlayUISound("Monster_Stun");

                            // While a camera action is active, time scale is restored to 1.
                            if(effect_owner.GetCameraAction() != null)
                            {
                                TimerManager.instance.timeScale = 1.0f;
                            }
                            
                            GameObject prefab = jRes.LoadData_UI<GameObject>("UI/ShowUI/Show_StunBreak");
                            if (prefab != null)
                            {
                                GameObject showObject = GameObject.Instantiate(prefab);
                                if (showObject != null)
                                {
                                    showObject.SetActive(true);
                                }
                            }
                            
                            effect_owner.isStunned = true;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Sends a death with the mission it belongs to and whether it clears the mission.
    /// </summary>
    public void SendDeadInfo(bool bPlayer, CharacterKeyType inTarget, CharacterKeyType inAttacker, int spawnedMissionID, bool inClearMission)
    {
        if(_relayClient.IsConnected() == false)
        {
            SystemMessage("No Connection");
            return;
        }
        
        if(mNetState != NETSTATE.CONNECTED)
        {
            return;
        }
        
        StartCoroutine(SendDeadInfoCoroutine(bPlayer, inTarget, inAttacker, spawnedMissionID, inClearMission));
    }

    private IEnumerator SendDeadInfoCoroutine(bool bPlayer, CharacterKeyType inTarget, CharacterKeyType inAttacker, int spawnedMissionID, bool inClearMission)
    {
        _relayClient.SendDeadInfo(bPlayer, inTarget, inAttacker, spawnedMissionID, inClearMission);
        yield return null;
    }

    /// <summary>
    /// Applies a remote death. It records the mission-clear flag first. For players it removes the
    /// HP bar. Monsters and bosses are put into the death state, pinned in place, reported to the
    /// mode and quest, removed from the HUD, and credited to a party-member killer with HP regen
    /// and an analysis event by grade. Area actors are marked dead.
    /// </summary>
    public void OnDead(bool bPlayer, CharacterKeyType inTarget, CharacterKeyType inAttacker, int spawnedMissionID, bool inClearMission)
    {
        // Taken from every death packet, so the last one received decides the flag.
        _isClearMission = inClearMission;

        PlayerActor simulationPlayerActor = null;

        // The killer is resolved only among party members; kills by the local player or by
        // monsters leave it null.
        if(_simulationArmyList.ContainsKey(inAttacker))
        {
            simulationPlayerActor = _simulationArmyList[inAttacker];
        }

        // Player deaths only update the HUD here.
        if(bPlayer == true)
        {
            if(_simulationArmyList.ContainsKey(inTarget) == true)
            {
                if(MissionClearQuestHud.instance != null)
                {
                    MissionClearQuestHud.instance.RemoveArmyHp(_simulationArmyList[inTarget]);
                }
            }
        }
        else
        {
            // Monsters are checked before bosses.
            MonsterActor targetMonster = null;

            if(_simulationMonsterList.ContainsKey(inTarget))
            {
                targetMonster = _simulationMonsterList[inTarget];
            }
            else if(_simulationBossMonsterList.ContainsKey(inTarget))
            {
                targetMonster = _simulationBossMonsterList[inTarget];
            }

            // A target in neither monster dictionary may be an area actor.
            if(targetMonster != null)
            {
                // Recorded before the mode and quest callbacks below, which receive this monster.
                targetMonster.spawnedMissionId = spawnedMissionID;

                // 엔진만 갖고 있을 때 때리면서 미리 죽여버림.
                if (targetMonster.actorController != null)
                {
                    targetMonster.actorController.SetAnimation_Simulation(targetMonster.actorController.transform.eulerAngles.y, ActionKind.DIE, 0, 0, 0, 0, 0, 0);
                }
                // Death state is entered even when the monster has no controller.
                targetMonster.EnterDeadAnimation();
                // 호스트가 갖고 있을 때 때리면서 죽음.
                if (targetMonster.actorController != null)
                {
                    // The coordinate target is set to the monster's current position, so it stops
                    // where it died.
                    targetMonster.OnReceiveCoord(targetMonster.actorController.transform.eulerAngles.y, targetMonster.actorController.transform.position.x, targetMonster.actorController.transform.position.z);
                }

                // The mode is told about the death together with the party-member killer, which
                // may be null.
                MissionClearQuestModeController modeController = GameManager.instance.currentGameModeController as MissionClearQuestModeController;
                if (modeController != null)
                {
                    modeController.ActorDead(targetMonster, simulationPlayerActor);
                }

                // Marks this death as confirmed by the host's packet.
                targetMonster.deadHostConfirmed = true;

                if(QuestManager.instance != null)
                {
                    QuestManager.instance.UpdateMissionObjectives_MonsterDead(targetMonster);
                }

                if(MissionClearQuestHud.instance != null)
                {
                    MissionClearQuestHud.instance.RemoveMonsterHp(targetMonster);
                }

                // Player Actor Related
                if(simulationPlayerActor != null)
                {
                    // The killer gains the HP set by its per-kill regeneration stat.
                    simulationPlayerActor.AddHp(simulationPlayerActor.GetIntStat(IntStatType.PerMobKill_HP_Regen));

                    // Action Analaysis
                    if (modeController == null)
                        return;
                    // WEAK through Defence_Object and LEADER count as normal kills, BOSS_PC and
                    // BOSS as boss kills; other grades send no event.
                    switch(targetMonster.GetMonsterGrade())
                    {
                        case MonsterGrade.WEAK:
                        case MonsterGrade.NORMAL:
                        case MonsterGrade.CHEST:
                        case MonsterGrade.GCHEST:
                        case MonsterGrade.GIMMICK:
                        case MonsterGrade.Treasure01:
                        case MonsterGrade.Treasure02:
                        case MonsterGrade.Treasure03:
                        case MonsterGrade.Defence_Object:
                            modeController.actionAnalysisManager.OnEvent(ActionAnalysisManager.eActionEvent.Kill_Normal, simulationPlayerActor);
                            break;
                        case MonsterGrade.LEADER:
                            modeController.actionAnalysisManager.OnEvent(ActionAnalysisManager.eActionEvent.Kill_Normal, simulationPlayerActor);
                            break;
                        case MonsterGrade.BOSS_PC:
                        case MonsterGrade.BOSS:
                            modeController.actionAnalysisManager.OnEvent(ActionAnalysisManager.eActionEvent.Kill_Boss, simulationPlayerActor);
                            break;
                    }
                }
            }
            else
            {
                // Area actors are marked dead through SetDeadSummonActor with false.
                if(_simulationAreaActorList.ContainsKey(inTarget))
                {
                    AreaActor areaActor = _simulationAreaActorList[inTarget];
                    areaActor.SetDeadSummonActor(false);
                }
            }
        }
    }

    /// <summary>
    /// Sends a revive for the local character when connected.
    /// </summary>
    public void SendReviveInfo()
    {
        if(_relayClient.IsConnected() == false)
        {
            SystemMessage("No Connection");
            return;
        }
        
        if(mNetState != NETSTATE.CONNECTED)
        {
            return;
        }
        
        StartCoroutine(SendReviveInfoCoroutine(_myInfo.guid));
    }

    private IEnumerator SendReviveInfoCoroutine(CharacterKeyType guid)
    {
        _relayClient.SendReviveInfo(guid);
        yield return null;
    }

    /// <summary>
    /// Revives a party member. It resets stats, restarts the controller in IDLE, reactivates the
    /// object, restores full HP, refreshes the HUD and uses one revive, without going below 0. If
    /// the member's ghost is active, the ghost is disabled and the body appears where the ghost
    /// was.
    /// </summary>
    public void OnRevive(CharacterKeyType guid)
    {
        if(_simulationArmyList.ContainsKey(guid))
        {
            PlayerActor playerActor = _simulationArmyList[guid];

            // Stats are reset before HP is restored, so max HP is read from fresh stats.
            playerActor.InitStat();

            playerActor.actorController.Restart();
            playerActor.actorController.SetAnimation(ActionKind.IDLE);

            playerActor.actorController.gameObject.SetActive(true);
            // HP is filled to the maximum after the object is reactivated.
            playerActor.SetHp(playerActor.GetMaxHp());

            MissionClearQuestHud.instance.SetArmyInfo();

            // The revive count is reduced through the party entry; unknown members keep their
            // counts.
            NestPartyInfo nestPartyInfo = GetPartyInfo(guid);
            if(nestPartyInfo != null)
            {
                // A count of 0 stays at 0.
                if(nestPartyInfo.reviveCountLeft > 0)
                {
                    nestPartyInfo.reviveCountLeft--;
                }
            }

            // Only an active ghost takes over the body's position; otherwise the body stays where
            // it died.
            PlayerActor ghostActor = GameManager.instance.currentGameModeController.teamManager.GetGhostActor(guid);
            if(ghostActor != null && ghostActor.actorController.gameObject.activeSelf == true)
            {
                ghostActor.actorAi.DeactiveAI(true);
                ghostActor.actorController.gameObject.SetActive(false);
                // Uses the ghost's local rotation, and then sets the coordinate target to the new
                // spot so the body does not drift back.
                playerActor.actorController.transform.position = ghostActor.actorController.transform.position;
                playerActor.actorController.transform.rotation = ghostActor.actorController.transform.localRotation;
                playerActor.OnReceiveCoord(playerActor.actorController.transform.localRotation.eulerAngles.y, playerActor.actorController.transform.position.x, playerActor.actorController.transform.position.z, 1);
            }
        }
    }

    // 팀원 모두가 부활 실패했는지 확인
    public bool IsAllPartyMemberCantRevive()
    {
        // Returns false for missions with no revives. With a count of 2, a local remainder of 0
        // and members at [0, 1], the result is false because one member still has a revive.
        if(QuestManager.instance.missionRevivalCount <= 0)
        {
            return false;
        }

        // The local player's remaining revives come from the quest manager, not from _myInfo.
        if(QuestManager.instance.missionRevivalCountLeft > 0)
        {
            return false;
        }

        // A remainder of -1 also returns false.
        if(QuestManager.instance.missionRevivalCountLeft == -1)
        {
            return false;
        }

        // True only when no other member has a revive left.
        for(int i = 0; i < _nestPartyList.Count; ++i)
        {
            if(_nestPartyList[i].reviveCountLeft > 0)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Sends a tutorial dialog request with its delay when connected.
    /// </summary>
    public void SendPushDialog(int dialogID, float delay)
    {
        if(_relayClient.IsConnected() == false)
        {
            SystemMessage("No Connection");
            return;
        }

        if(mNetState != NETSTATE.CONNECTED)
        {
            return;
        }

        StartCoroutine(SendPushDialogCoroutine(dialogID, delay));
    }

    private IEnumerator SendPushDialogCoroutine(int dialogID, float delay)
    {
        GLog.Debug.Log("SendPushDialogCoroutine [" + dialogID + "] [" + delay + "]");
        _relayClient.SendPushDialog(dialogID, delay);
        yield return null;
    }

    /// <summary>
    /// Shows the tutorial dialog that cannot be dismissed by touch, with the given delay.
    /// </summary>
    public void OnPushDialog(int dialogID, float delay)
    {
        UITutorialDialog.Instance.PushTutorialDialogNoneTouch(dialogID, delay);
    }

    /// <summary>
    /// Sends a cut-scene request by name when connected.
    /// </summary>
    public void SendPlayCutScene(string name)
    {
        if(_relayClient.IsConnected() == false)
        {
            SystemMessage("No Connection");
            return;
        }

        if(mNetState != NETSTATE.CONNECTED)
        {
            return;
        }

        StartCoroutine(SendPlayCutSceneCoroutine(name));
    }

    private IEnumerator SendPlayCutSceneCoroutine(string name)
    {
        GLog.Debug.Log("SendPlayCutSceneCoroutine [" + name + "]");
        _relayClient.PlayCutScene(name);
        yield return null;
    }

    /// <summary>
    /// Starts the first cut-scene player whose GameObject name matches. It is ignored while
    /// connectBreak is set.
    /// </summary>
    public void OnPlayCutScene(string name)
    {
        // A connection break blocks remote cut-scenes.
        if(_connectBreak)
        {
            return;
        }

        // FindObjectsOfType returns only active objects, so inactive players cannot be started
        // this way.
        CutScenePlayer[] cs = GameObject.FindObjectsOfType<CutScenePlayer>();

        for(int i = 0; i < cs.Length; ++i)
        {
            // Names must match exactly; only the first match starts.
            if(cs[i].name == name)
            {
                cs[i].StartCutScene();
                break;
            }
        }
    }

    /// <summary>
    /// Sends a camera change when connected.
    /// </summary>
    public void SendChangeCamera(int type, float angleX)
    {
        if(_relayClient.IsConnected() == false)
        {
            SystemMessage("No Connection");
            return;
        }

        if(mNetState != NETSTATE.CONNECTED)
        {
            return;
        }

        StartCoroutine(SendChangeCameraCoroutine(type, angleX));
    }

    private IEnumerator SendChangeCameraCoroutine(int type, float angleX)
    {
        GLog.Debug.Log("SendChangeCameraCoroutine [" + type + "] [" + angleX + "]");
        _relayClient.SendChangeCamera(type, angleX);
        yield return null;
    }

    /// <summary>
    /// Applies a camera change: type 0 restores the normal camera, and any other type switches to
    /// the script camera at the given X angle. It does nothing without a 3D camera.
    /// </summary>
    public void OnChangeCamera(int type, float angleX)
    {
        // Only 0 selects the normal camera.
        if(type == 0)
        {
            if(CameraController.camera3d != null)
            {
                CameraController.camera3d.SetNormalCameraByScript();
            }
        }

        else
        {
            if(CameraController.camera3d != null)
            {
                CameraController.camera3d.SetScriptCamera(angleX);
            }
        }
    }

    /// <summary>
    /// Sends this client's results. Each item list is serialized to JSON with Newtonsoft.Json, and
    /// null or empty lists are sent as empty strings. OnRewardInfo turns empty strings back into
    /// empty lists.
    /// </summary>
    public void SendRewardInfo(int nowGold, int preGold, int nowCash, int preCash, int nowAccountExp, int preAccountExp, int nowCharacterLevel, int preCharacterLevel, int nowCharacterExp, int preCharacterExp, bool boostExp, bool boostGold, List<JsonRewardItem> inEtcItemList, List<JsonRewardItem> inBoostEtxItemList, List<EquipData> inEquipItemList, List<JsonRewardEquipment> inBoostEquipItemList)
    {
        if(_relayClient.IsConnected() == false)
        {
            SystemMessage("No Connection");
            return;
        }
        
        if(mNetState != NETSTATE.CONNECTED)
        {
            return;
        }
        
        // Empty strings mark absent lists on the wire.
        string jsonEtc = string.Empty;
        if(inEtcItemList != null && inEtcItemList.Count > 0)
        {
            jsonEtc = JsonConvert.SerializeObject(inEtcItemList);
        }
        string boostJsonEtc = string.Empty;
        if(inBoostEtxItemList != null && inBoostEtxItemList.Count > 0)
        {
            boostJsonEtc = JsonConvert.SerializeObject(inBoostEtxItemList);
        }

        string jsonEquip = string.Empty;
        if(inEquipItemList != null && inEquipItemList.Count > 0)
        {
            jsonEquip = JsonConvert.SerializeObject(inEquipItemList);
        }
        string boostJsonEquip = string.Empty;
        if(inBoostEquipItemList != null && inBoostEquipItemList.Count > 0)
        {
            boostJsonEquip = JsonConvert.SerializeObject(inBoostEquipItemList);
        }
        
        // All numbers and serialized lists go out in one packet.
        StartCoroutine(SendRewardInfoPacketCoroutine(nowGold, preGold, nowCash, preCash, nowAccountExp, preAccountExp, nowCharacterLevel, preCharacterLevel, nowCharacterExp, preCharacterExp, boostExp, boostGold, jsonEtc, boostJsonEtc,  jsonEquip, boostJsonEquip));
    }

    /// <summary>
    /// The packet is sent under the local account key.
    /// </summary>
    private IEnumerator SendRewardInfoPacketCoroutine(int nowGold, int preGold, int nowCash, int preCash, int nowAccountExp, int preAccountExp, int nowCharacterLevel, int preCharacterLevel, int nowCharacterExp, int preCharacterExp, bool boostExp, bool boostGold, string inJsonEtc, string inBoostJsonEtc,       string inJsonEquip, string inBoostJsonEquip)
    {
        _relayClient.SendRewardInfo(_myInfo.user_guid, nowGold, preGold, nowCash, preCash, nowAccountExp, preAccountExp, nowCharacterLevel, preCharacterLevel, nowCharacterExp, preCharacterExp, boostExp, boostGold, inJsonEtc, inBoostJsonEtc, inJsonEquip, inBoostJsonEquip);
        yield return null;
    }

    /// <summary>
    /// Receives one player's results, rebuilds the item lists, stores the record (the first per
    /// user is kept) and updates an open result window.
    /// </summary>
    public void OnRewardInfo(PlayerKeyType user_guid, int nowGold, int preGold, int nowCash, int preCash, int nowAccountExp, int preAccountExp, int nowCharacterLevel, int preCharacterLevel, int nowCharacterExp, int preCharacterExp, bool boostExp, bool boostGold,
                             string inJsonEtc, string inBoostJsonEtc,       string inJsonEquip, string inBoostJsonEquip)
    {
        NestRewardInfo inInfo = new NestRewardInfo();
        inInfo.user_guid = user_guid;
        inInfo.nowGold = nowGold;
        inInfo.preGold = preGold;
        inInfo.nowCash = nowCash;
        inInfo.preCash = preCash;

        inInfo.nowAccountExp = nowAccountExp;
        inInfo.preAccountExp = preAccountExp;

        inInfo.nowCharacterLevel = nowCharacterLevel;
        inInfo.preCharacterLevel = preCharacterLevel;
        inInfo.nowCharacterExp = nowCharacterExp;
        inInfo.preCharacterExp = preCharacterExp;
        inInfo.boostExp = boostExp;
        inInfo.boostGold = boostGold;

        // An empty string gives an empty list instead of a null, so the result window can iterate
        // every list.
        if(string.IsNullOrEmpty(inJsonEtc))
        {
            inInfo.rewardItemList = new List<JsonRewardItem>();
        }
        else
        {
            inInfo.rewardItemList = JsonConvert.DeserializeObject<List<JsonRewardItem>>(inJsonEtc);
        }

        if(string.IsNullOrEmpty(inBoostJsonEtc))
        {
            inInfo.rewardBoostItemList = new List<JsonRewardItem>();
        }
        else
        {
            inInfo.rewardBoostItemList = JsonConvert.DeserializeObject<List<JsonRewardItem>>(inBoostJsonEtc);
        }

        if(string.IsNullOrEmpty(inJsonEquip))
        {
            inInfo.rewardEquipList = new List<EquipData>();
        }
        else
        {
            inInfo.rewardEquipList = JsonConvert.DeserializeObject<List<EquipData>>(inJsonEquip);
        }

        if(string.IsNullOrEmpty(inBoostJsonEquip))
        {
            inInfo.rewardBoostEquipList = new List<JsonRewardEquipment>();
        }
        else
        {
            inInfo.rewardBoostEquipList = JsonConvert.DeserializeObject<List<JsonRewardEquipment>>(inBoostJsonEquip);
        }

        // A second record for the same user is not stored, but the window below is still updated
        // with it.
        AddRewardInfo(inInfo);

        WindowResultNest window = null;

        // The result window type depends on screen orientation; no window open means no update.
        if(RotationManager.Instance.isLandscape == true)
        {
            window = WindowManager.instance.PeekWindow<WindowResultNest>();
        }
        else
        {
            window = WindowManager.instance.PeekWindow<WindowResultNestPotrait>();
        }

        if(window != null)
        {
            window.UpdateRewardInfo(user_guid, inInfo);
        }
    }

    /// <summary>
    /// Sends a party chat line. Unlike the game packets it only needs an open socket, not the
    /// CONNECTED state.
    /// </summary>
    public void SendPartyMsg(PlayerKeyType guid, string name, string message, string imoticon)
    {
        if(_relayClient.IsConnected() == false)
        {
            SystemMessage("No Connection");
            return;
        }

        StartCoroutine(SendMsgCoroutine(guid, name, message, imoticon));
    }

    /// <summary>
    /// Builds a chat packet, serializes it to JSON with Newtonsoft.Json and sends it through the
    /// relay.
    /// </summary>
    IEnumerator SendMsgCoroutine(PlayerKeyType guid, string name, string message, string imoticon)
    {
        ChatPacket pkt = new ChatPacket();

        pkt.mode = 30003;
        // Sender is the local account key, and the receiver is the default key.
        pkt.sendPlayer = (string)guid;
        pkt.recvPlayer = (string)PlayerKeyType.DefaultValue;
        // The name is the given name followed by the user code inside [sub] tags.
        pkt.name = string.Format("{0}[sub]({1})[/sub]", name, GameManager.instance.playerData.UserCode);
        pkt.message = message;
        pkt.imoticon = imoticon;
        // Carries the joined channel as text, for example channel 12 as "12".
        pkt.channel = _joinedChannel.ToString();

        // Serializes the whole packet object as JSON.
        string json = JsonConvert.SerializeObject(pkt);

        _relayClient.SendNestChat(guid, json);

        yield return null;
    }	

    /// <summary>
    /// Passes relayed chat to the chat manager.
    /// </summary>
    private void BroadcastMsg(uint channel, PlayerKeyType id, string json)
    {
        ChatManager.instance.BroadcastMsg(channel, id, json);
    }

	#region NestInviteFriend
    /// <summary>
    /// Replies to an invite through the chat manager, with the local account key as the callee.
    /// </summary>
    private void SendNestInviteFriendAnswer(PlayerKeyType caller_guid, int answer)
    {
        ChatManager.instance.NestInviteFriendAnswer(caller_guid, GameManager.instance.playerData.guid, answer);
    }

    /// <summary>
    /// Handles a friend's invite. An answer of 0 is sent when the local user is not in the village,
    /// has no nest tickets or lacks the nest content. A locked quest is ignored with no answer.
    /// Otherwise a localized invite popup is shown with the friend's name, chapter and quest. The
    /// quest must be in the nest quest list and the caller in the friend list, since both are used
    /// without null checks.
    /// </summary>
    public void OnNestInviteFriend(string server_ip, int channel, PlayerKeyType caller_guid, PlayerKeyType callee_guid, int questID)
    {
        GLog.Debug.Log("OnNestInviteFriend() channel : " + channel);

        // Invites are auto-declined anywhere but the village.
        if(GameManager.instance.currentGameMode != GameManager.GameMode.VILLAGE)
        {
            // auto ignore
            SendNestInviteFriendAnswer(caller_guid, 0);
            return;
        }

        // A ticket count of 0 also declines.
        if(GameManager.instance.playerData.nestTicketCount == 0)
        {
            SendNestInviteFriendAnswer(caller_guid, 0);
            return;
        }

        if(!StaticFunction.OpenContentsInfo(OpenContentID.NEST_QUEST))
        {
            SendNestInviteFriendAnswer(caller_guid, 0);
            return;
        }

        // Locked quests return without sending an answer.
        if(TableManager.instance.GetTable<QuestTable>().GetNestQuestProcess(questID) == QuestProcess.LOCKED)
        {
            return;
        }
        
        // The friend and quest lookups are used without null checks below.
        FriendManager.FriendInfo friendInfo = FriendManager.instance.GetMyFriend(caller_guid);
        NestQuestInfo nestQuestInfo = TableManager.instance.GetTable<QuestTable>().nestQuestList.Find(x => x.questID == questID);
        QuestTable.ChapterData chapterInfo = TableManager.instance.GetTable<QuestTable>().GetNestChapterData(nestQuestInfo.chapterID);
        string localizedChapterName = TableManager.instance.GetStringData(chapterInfo.chapterNameID);
        string localizedQuestName = TableManager.instance.GetStringData(nestQuestInfo.descriptionID);

        // Fills the localized invite template with the friend's name, chapter name and quest name.
        string inviteMsg = string.Format(TableManager.instance.GetStringData("GameUI_Popup_YesNo_Party_Receive"), friendInfo.accountName, localizedChapterName, localizedQuestName);
        PopupManager.instance.popupNestInvite.Show(questID, inviteMsg, channel, caller_guid);
    }

    /// <summary>
    /// Only logs the invite answer.
    /// </summary>
    public void OnNestInviteFriendAnswer(PlayerKeyType caller_guid, PlayerKeyType callee_guid, int answer)
    {
        GLog.Debug.Log("OnNestInviteFriendAnswer() answer : " + answer);
    }
	#endregion NestInviteFriend

    /// <summary>
    /// Sends a status effect application or removal flag when connected.
    /// </summary>
    public void SendStatusEffect(CharacterKeyType source, CharacterKeyType target, string effectID, bool iscreate)
    {
        if (_relayClient.IsConnected() == false)
        {
            SystemMessage("No Connection");
            return;
        }

        if (mNetState != NETSTATE.CONNECTED)
        {
            return;
        }

        StartCoroutine(SendStatusEffectPacketCoroutine(source, target, effectID, iscreate));
    }

    private IEnumerator SendStatusEffectPacketCoroutine(CharacterKeyType source, CharacterKeyType target, string effectID, bool iscreate)
    {
        _relayClient.SendStatusEffect(source, target, effectID, iscreate);
        yield return null;
    }

    /// <summary>
    /// Applies a remote status effect. Unknown effect ids are ignored. The target is resolved from
    /// the local player, party, monsters, bosses and area actors, and dead targets are skipped. The
    /// source is resolved the same way, and both are required before the effect is applied.
    /// </summary>
    public void OnStatusEffect(CharacterKeyType source, CharacterKeyType target, string effectID, bool iscreate)
    {
        // The table lookup only checks that the effect exists.
        StatusEffectDataInfo statusEffectDataInfo = TableManager.instance.GetTable<StatusEffectTable>().GetStatusEffectData(effectID);
        if (statusEffectDataInfo == null)
        {
            return;
        }

        ActorController targetOwner = null;
        // The local player is checked first and does not fall through to the dictionaries.
        if (target == _myInfo.guid)
        {
            Actor targetActor;
            
            targetActor = GameManager.instance.currentGameModeController.teamManager.GetPlayerControllerActor();
            if (targetActor == null)
            {
                return;
            }
            
            targetOwner = targetActor.actorController;
        }
        else if (simulationArmyList.ContainsKey(target))
        {
            targetOwner = _simulationArmyList[target].actorController;
        }
        else if (_simulationMonsterList.ContainsKey(target))
        {
            targetOwner = _simulationMonsterList[target].actorController;
        }
        else if (_simulationBossMonsterList.ContainsKey(target))
        {
            targetOwner = _simulationBossMonsterList[target].actorController;
        }
        else if (_simulationAreaActorList.ContainsKey(target))
        {
            targetOwner = _simulationAreaActorList[target].actorController;
        }

        if (targetOwner == null)
        {
            return;
        }

        // Dead targets do not receive new effects.
        if (targetOwner.actor.dead == true)
        {
            return;
        }

        // The source must resolve too, since the effect is applied with its actor.
        ActorController sourceOwner = null;
        if (source == _myInfo.guid)
        {
            Actor sourceActor = GameManager.instance.currentGameModeController.teamManager.GetPlayerControllerActor();
            if (sourceActor == null)
            {
                return;
            }

            sourceOwner = sourceActor.actorController;
        }
        else if (simulationArmyList.ContainsKey(source))
        {
            sourceOwner = _simulationArmyList[source].actorController;
        }
        else if (_simulationMonsterList.ContainsKey(source))
        {
            sourceOwner = _simulationMonsterList[source].actorController;
        }
        else if (_simulationBossMonsterList.ContainsKey(source))
        {
            sourceOwner = _simulationBossMonsterList[source].actorController;
        }
        else if (_simulationAreaActorList.ContainsKey(source))
        {
            sourceOwner = _simulationAreaActorList[source].actorController;
        }

        // Without a resolved source the effect is not applied.
        if (sourceOwner == null)
        {
            return;
        }

        // iscreate is not read here; the effect is always applied.
        targetOwner.actor.ApplyStatusEffect(effectID, sourceOwner.actor);
    }

    /// <summary>
    /// Sends a status effect removal when connected.
    /// </summary>
    public void SendStatusEffectRemove(CharacterKeyType target, string effectID)
    {
        if (_relayClient.IsConnected() == false)
        {
            SystemMessage("No Connection");
            return;
        }

        if (mNetState != NETSTATE.CONNECTED)
        {
            return;
        }

        StartCoroutine(SendStatusEffectRemovePacketCoroutine(target, effectID));
    }

    private IEnumerator SendStatusEffectRemovePacketCoroutine(CharacterKeyType target, string effectID)
    {
        _relayClient.SendStatusEffectRemove(target, effectID);
        yield return null;
    }

    /// <summary>
    /// Removes a status effect from the resolved target. Unknown effect ids are ignored. Unlike
    /// applying, a dead target is not skipped.
    /// </summary>
    public void OnStatusEffectRemove(CharacterKeyType target, string effectID)
    {
        StatusEffectDataInfo statusEffectDataInfo = TableManager.instance.GetTable<StatusEffectTable>().GetStatusEffectData(effectID);
        if (statusEffectDataInfo == null)
        {
            return;
        }

        ActorController targetOwner = null;
        if (target == _myInfo.guid)
        {
            Actor targetActor = GameManager.instance.currentGameModeController.teamManager.GetPlayerControllerActor();
            if (targetActor == null)
            {
                return;
            }

            targetOwner = targetActor.actorController;
        }
        else if (simulationArmyList.ContainsKey(target))
        {
            targetOwner = _simulationArmyList[target].actorController;
        }
        else if (_simulationMonsterList.ContainsKey(target))
        {
            targetOwner = _simulationMonsterList[target].actorController;
        }
        else if (_simulationBossMonsterList.ContainsKey(target))
        {
            targetOwner = _simulationBossMonsterList[target].actorController;
        }
        else if (_simulationAreaActorList.ContainsKey(target))
        {
            targetOwner = _simulationAreaActorList[target].actorController;
        }
                
        if (targetOwner == null)
        {
            return;
        }

        // Removal needs only the target, not the source.
        targetOwner.actor.statusEffect.RemoveStatusEffect(effectID);
    }

    /// <summary>
    /// Sends a freeze-point update with an HP value when connected.
    /// </summary>
    public void SendStatusEffectTouch(CharacterKeyType target, string effectID, float HP)
    {
        if (_relayClient.IsConnected() == false)
        {
            SystemMessage("No Connection");
            return;
        }

        if (mNetState != NETSTATE.CONNECTED)
        {
            return;
        }

        StartCoroutine(SendStatusEffectTouchPacketCoroutine(target, effectID, HP));
    }

    private IEnumerator SendStatusEffectTouchPacketCoroutine(CharacterKeyType target,  string effectID, float HP)
    {
        _relayClient.SendStatusEffectTouch(target, effectID, HP);
        yield return null;
    }

    /// <summary>
    /// Updates a target's freeze point. It resolves the target like the other status handlers,
    /// skips dead ones, and applies only when the target currently has a freeze effect.
    /// </summary>
    public void OnStatusEffectTouch(CharacterKeyType target, string effectID, float HP)
    {
        GLog.Debug.Log("[StatusEffectRemove]  [" + target + "] [" + effectID + "]");
        
        StatusEffectDataInfo statusEffectDataInfo = TableManager.instance.GetTable<StatusEffectTable>().GetStatusEffectData(effectID);
        if (statusEffectDataInfo == null)
        {
            return;
        }
        
        ActorController targetOwner = null;
        if (target == _myInfo.guid)
        {
            Actor targetActor = GameManager.instance.currentGameModeController.teamManager.GetPlayerControllerActor();
            if (targetActor == null)
            {
                return;
            }
            
            targetOwner = targetActor.actorController;
        }
        else if (simulationArmyList.ContainsKey(target))
        {
            targetOwner = _simulationArmyList[target].actorController;
        }
        else if (_simulationMonsterList.ContainsKey(target))
        {
            targetOwner = _simulationMonsterList[target].actorController;
        }
        else if (_simulationBossMonsterList.ContainsKey(target))
        {
            targetOwner = _simulationBossMonsterList[target].actorController;
        }
        else if (_simulationAreaActorList.ContainsKey(target))
        {
            targetOwner = _simulationAreaActorList[target].actorController;
        }
        
        if (targetOwner == null)
        {
            return;
        }

        if (targetOwner.actor.dead == true)
        {
            return;
        }

        // Targets without a freeze effect ignore the update.
        ET_Freeze ef = ET_Freeze.GetFreeze(targetOwner.actor);
        if (ef != null)
        {
            ef.SetFreezePoint(HP);
        }
    }

    /// <summary>
    /// Sends part damage and breaks for a boss: index-aligned damage amounts and part indexes, plus
    /// the indexes of broken parts.
    /// </summary>
    public void SendPartsBreak(CharacterKeyType target, CharacterKeyType attacker, List<int> damagelist, List<int> damageparts, List<int> breakparts)
    {
        if (_relayClient.IsConnected() == false)
        {
            SystemMessage("No Connection");
            return;
        }

        if (mNetState != NETSTATE.CONNECTED)
        {
            return;
        }

        StartCoroutine(SendPartsBreakPacketCoroutine(target, attacker, damagelist, damageparts, breakparts));
    }

    private IEnumerator SendPartsBreakPacketCoroutine(CharacterKeyType target, CharacterKeyType attacker, List<int> damagelist, List<int> damageparts, List<int> breakparts)
    {
        _relayClient.SendPartsBreak(target, attacker, damagelist, damageparts, breakparts);
        yield return null;
    }

    /// <summary>
    /// Applies boss part damage and breaks. Only bosses in the boss dictionary are handled. Damage
    /// is added per part, and broken parts are marked, reported and retargeted for lock-on. The
    /// last broken part's break animation and camera are then played while the boss is alive, and a
    /// party-member attacker gains SP and part-break feedback.
    /// </summary>
    public void OnPartsBreak(CharacterKeyType target, CharacterKeyType attacker, List<int> damagelist, List<int> damageparts, List<int> breakparts)
    {
        // Non-boss or unknown targets end here.
        if (!_simulationBossMonsterList.ContainsKey(target))
            return;

        PlayerActor simulationPlayerActor = null;

        // Only party members count as attackers for SP and analysis.
        if (_simulationArmyList.ContainsKey(attacker))
        {
            simulationPlayerActor = _simulationArmyList[attacker];
        }

        BossMonsterActor bossActor = _simulationBossMonsterList[target];
        // Damage entries pair by index, and only the shorter list's length is used: 3 part indexes
        // with 2 amounts apply the first 2.
        int damageCount = Mathf.Min(damageparts.Count, damagelist.Count);
        for (int i = 0; i < damageCount; i++)
        {

            PartsInfo partsInfo = bossActor.GetPartsInfoByIndex(damageparts[i]);
            if (partsInfo == null)
            {
                continue;
            }
            partsInfo.AddDamage(damagelist[i]);
            bossActor.OnHitEffect(partsInfo);
        }

        // LAST means no break animation or camera was chosen.
        ActionKind ak = ActionKind.LAST;
        ActionKind ck = ActionKind.LAST;
        for (int i = 0; i < breakparts.Count; i++)
        {
            HitEffectType type = HitEffectType.None;
            PartsInfo partsInfo = bossActor.GetPartsInfoByIndex(breakparts[i]);
            if (partsInfo == null)
            {
                continue;
            }
            // breakTimes is set to 1 rather than incremented.
            partsInfo.breakTimes = 1;
            bossActor.OnPartsBreak(partsInfo);
            BattleUtility.SetHitEffectType(HitEffectType.BossPartsBreak, ref type);

            // A later broken part overwrites an earlier one's animations, so only the last one
            // plays; nothing plays once the boss is dead.
            if (bossActor.dead == false)
            {
                ak = partsInfo.partsData.breakAniKind;
                ck = partsInfo.partsData.cameraAniKind;
            }

            SoundManager.instance.PlayUISound("Monster_Partsbreak");
            partsInfo.partsData.IsBreak = true;

            // When every part is broken, the parts-destroy rank is completed.
            if (bossActor.IsAllBossPartsBreak())
            {
                GameManager.instance.questManager.CompleteQuestRankType(QuestRankType.PartsDestroy);
            }

            // Each broken part is recorded with the boss's zone, spawn and monster ids.
            GameManager.instance.questManager.AddBossPartsKillList(bossActor._zoneId, bossActor._spawnId, bossActor.monsterId, partsInfo.partsData.id);

            // If the camera was locked on a bone of the broken part, lock-on moves to the boss
            // controller.
            if (CameraController.camera3d.isLockOn)
            {
                if (partsInfo.partsData.boneNameList.Contains(CameraController.camera3d.lockOnObject.name))
                {
                    CameraController.camera3d.SetLockOn(bossActor.actorController);
                }
            }
        }

        // The break animation plays only if the boss has that action.
        if (ak != ActionKind.LAST)
        {
            if (bossActor.actorController.GetAction(ak) != null)
            {
                bossActor.actorController.SetMode(ak, 0);
            }
        }

        // The camera animation also needs a matching action on the boss.
        if (ck != ActionKind.LAST)
        {
            if (bossActor.actorController.GetAction(ck) != null)
            {
                bossActor.actorController.SetAniCamera(ck);
            }
        }

        // The attacker gains SP by its per-hit regeneration stat even when no part broke.
        if (simulationPlayerActor != null)
        {
            simulationPlayerActor.AddSP(simulationPlayerActor.GetIntStat(IntStatType.PerSuccessfulAttack_SP_Regen));

            // The destroy event and break show run only when at least one part broke.
            if (breakparts.Count > 0)
            {
                MissionClearQuestModeController modeController = GameManager.instance.currentGameModeController as MissionClearQuestModeController;
                if (modeController == null)
                    return;

                modeController.actionAnalysisManager.OnEvent(ActionAnalysisManager.eActionEvent.Destroy, simulationPlayerActor);

                GameObject prefab = jRes.LoadData_UI<GameObject>("UI/ShowUI/Show_PartsBreak");
                if (prefab != null)
                {
                    GameObject showObject = GameObject.Instantiate(prefab);
                    if (showObject != null)
                    {
                        showObject.SetActive(true);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Sends a room reset with the privacy flag, without checking the connection or state.
    /// </summary>
    public void SendNestRoomReset(bool is_private)
    {
        _relayClient.NestRoomReset(is_private);
    }

    /// <summary>
    /// Joins a listed room with the main character's data. It hides the room-info indicator and
    /// does nothing if the main character is not found.
    /// </summary>
    public void SendJoinRoom(int channel, NEST_JOIN_TYPE inJoinType)
    {
        CharacterData myCharacterData = GameManager.instance.playerData.GetCharacterData(GameManager.instance.playerData.mainCharacterGUID);
        if (myCharacterData == null)
        {
            return;
        }

        // The indicator started by SendGetNestRoomInfo is turned off here.
        Overlay.instance.ActivateLoadingIndicator(false, "NestRoomInfo");

        instance.NestInviteJoin(channel, myCharacterData.GUID, GameManager.instance.playerData.accountName, (int)myCharacterData.classType, myCharacterData.level, myCharacterData.promotionLevel, inJoinType);
    }

    /// <summary>
    /// Only logs the request.
    /// </summary>
    public void SendChapterNestRoomList(int inQuestID, QuestCategory inQuestCategory = QuestCategory.HARD)
    {
        GLog.Debug.Log("SendChapterNestRoomList(" + inQuestID + ")");
    }

    /// <summary>
    /// Requests the merged room list for several quests through the relay, with a loading indicator
    /// shown.
    /// </summary>
    public void SendMergedNestRoomList(List<int> inQuestIDLIst, NEST_TYPE inNestType)
    {
        Overlay.instance.ActivateLoadingIndicator(true, "SendMergedNestRoomList");
        GLog.Debug.Log("SendMergedNestRoomList()");
        
        StartCoroutine(_relayClient.ConnectMergedNestRoomList(GameManager.instance.playerData.guid, inQuestIDLIst, inNestType));
    }

    /// <summary>
    /// Requests one room's details through the relay, with the indicator that SendJoinRoom later
    /// hides.
    /// </summary>
    public void SendGetNestRoomInfo(PlayerKeyType playerKey, int channel)
    {
        GLog.Debug.Log("SendGetNestRoomInfo(" + channel + ")");
        Overlay.instance.ActivateLoadingIndicator(true, "NestRoomInfo");

        StartCoroutine(_relayClient.NestRoomInfo(playerKey, channel));
    }

    /// <summary>
    /// Sends an SP gain for a character when connected.
    /// </summary>
    public void SendSP(CharacterKeyType characterGUID, int inSP)
    {
        if(_relayClient.IsConnected() == false)
        {
            SystemMessage("No Connection");
            return;
        }
        
        if(mNetState != NETSTATE.CONNECTED)
        {
            return;
        }
        
        StartCoroutine(SendSPPacketCoroutine(characterGUID, inSP));
    }

    private IEnumerator SendSPPacketCoroutine(CharacterKeyType characterGUID, int inSP)
    {
        _relayClient.SendSP(characterGUID, inSP);
        yield return null;
    }

    /// <summary>
    /// Adds SP to a party actor; unknown GUIDs, including the local one, are ignored.
    /// </summary>
    public void OnAddSP(CharacterKeyType characterGUID, int inSP)
    {
        PlayerActor simulationPlayerActor = null;
        
        if(_simulationArmyList.ContainsKey(characterGUID))
        {
            simulationPlayerActor = _simulationArmyList[characterGUID];
        }
        
        if(simulationPlayerActor == null)
        {
            return;
        }
        
        simulationPlayerActor.AddSP(inSP);
    }

    /// <summary>
    /// Sends a timed message by string key for a target or for the HUD.
    /// </summary>
    public void SendDisplayMessage(string stringKey, float time, CharacterKeyType target)
    {
        if (_relayClient.IsConnected() == false)
        {
            SystemMessage("No Connection");
            return;
        }

        if (mNetState != NETSTATE.CONNECTED)
        {
            return;
        }

        StartCoroutine(SendDisplayMessagePacketCoroutine(stringKey, time, target));
    }

    private IEnumerator SendDisplayMessagePacketCoroutine(string stringKey, float time, CharacterKeyType target)
    { 
        _relayClient.SendDisplayMessage(stringKey, time, target);
        yield return null;
    }

    /// <summary>
    /// Shows a relayed message. A default target shows it on the HUD; otherwise it appears as a
    /// speech bubble over the resolved actor. Unknown targets show nothing.
    /// </summary>
    public void OnDisplayMessage(string stringKey, float time, CharacterKeyType target)
    {
        // The default GUID means there is no actor target.
        if (target == CharacterKeyType.DefaultValue)
        {
            MissionClearQuestHud.instance.ShowDisplayAi(stringKey, time);
        }
        else
        {
            Actor actor = null;
            
            // The local player is set first, then overridden by any dictionary match.
            if (_myInfo.guid == target)
            {
                actor = GameManager.instance.currentGameModeController.teamManager.GetPlayerControllerActor();
            }
            
            // Area actors are not searched, so they never show bubbles.
            if (_simulationArmyList.ContainsKey(target))
            {
                actor = _simulationArmyList[target];
            }
            else if (_simulationMonsterList.ContainsKey(target))
            {
                actor = _simulationMonsterList[target];
            }
            else if (_simulationBossMonsterList.ContainsKey(target))
            {
                actor = _simulationBossMonsterList[target];
            }

            // Show Actor Message
            if (actor != null)
            {
                MissionClearQuestHud.instance.ShowDisplaySpeechBubbleID(actor, stringKey, time);
            }
        }
    }

    /// <summary>
    /// Sends an interaction event with its flag and optional key/value data when connected.
    /// </summary>
    public void SendInteractionEvent(CharacterKeyType guid, NEST_INTERACTION_EVENT type, bool bactive, List<InteractionData> datas = null)
    {
        if (_relayClient.IsConnected() == false)
        {
            SystemMessage("No Connection");
            return;
        }

        if (mNetState != NETSTATE.CONNECTED)
        {
            return;
        }

        StartCoroutine(SendInteractionEventPacketCoroutine(guid,type ,bactive, datas));
    }

    private IEnumerator SendInteractionEventPacketCoroutine(CharacterKeyType guid, NEST_INTERACTION_EVENT type, bool bactive, List<InteractionData> datas)
    {
        _relayClient.SendInteractionEvent(guid, type, bactive, datas);
        yield return null;
    }

    /// <summary>
    /// Applies an interaction event to the actor resolved from the local player, party, monsters or
    /// bosses. Map-collider and hide events use the flag. Hit-part events need a boss and set each
    /// named part from its value. Hit-and-collision events parse each key into a sub-kind. The
    /// actor must resolve; it is used without a null check.
    /// </summary>
    public void OnInteractionEvent(CharacterKeyType guid, NEST_INTERACTION_EVENT type, bool bactive, List<InteractionData> datas)
    {
        Actor actor = null;

        // Set first, then replaced by any dictionary match.
        if (_myInfo.guid == guid)
        {
            actor = GameManager.instance.currentGameModeController.teamManager.GetPlayerControllerActor();
        }

        if (_simulationArmyList.ContainsKey(guid))
        {
            actor = _simulationArmyList[guid];
        }
        else if (_simulationMonsterList.ContainsKey(guid))
        {
            actor = _simulationMonsterList[guid];
        }
        else if (_simulationBossMonsterList.ContainsKey(guid))
        {
            actor = _simulationBossMonsterList[guid];
        }

        // Types not listed here do nothing.
        switch (type)
        {
            case NEST_INTERACTION_EVENT.IGNORE_MAPCOLLIDER:
                {
                    actor.actorController.SetIgonorePropGroundCollider(bactive);
                }
                break;
            // Applies only to bosses; each data key names a part and its value turns ignoring on
            // or off.
            case NEST_INTERACTION_EVENT.IGNORE_HITPARTS:
                {
                    BossMonsterActor boss = actor as BossMonsterActor;
                    if (boss != null)
                    {
                        for (int i = 0; i < datas.Count; i++)
                        {
                            // A value of 0 is false; any other value is true.
                            bool b = Convert.ToBoolean(datas[i].value);
                            boss.SetIgnoreHitParts(datas[i].key, b);
                        }
                    }
                }
                break;
            case NEST_INTERACTION_EVENT.HIDEMOB:
                {
                    actor.SetHideMob(bactive);
                }
                break;
            // The list must be present for this type, since it is iterated without a null check.
            case NEST_INTERACTION_EVENT.TRIGGER_HIT_AND_COLLISION:
                {
                    for (int i = 0; i < datas.Count; i++)
                    {
                        // A key that matches no sub-kind makes Enum.Parse throw an
                        // ArgumentException.
                        NEST_INTERACTION_EVENT_HIT_AND_COLLISION_TYPE resulttype =
                            (NEST_INTERACTION_EVENT_HIT_AND_COLLISION_TYPE)Enum.Parse(typeof(NEST_INTERACTION_EVENT_HIT_AND_COLLISION_TYPE),datas[i].key);

                        switch (resulttype)
                        {
                            case NEST_INTERACTION_EVENT_HIT_AND_COLLISION_TYPE.UNIT_COLLISION:
                                {
                                    BossMonsterActor boss = actor as BossMonsterActor;
                                    if (boss != null)
                                    {
                                        boss.SetOnPartsTrigger(Convert.ToBoolean(datas[i].value));
                                    }
                                }
                                break;
                            case NEST_INTERACTION_EVENT_HIT_AND_COLLISION_TYPE.ALL_COLLISION:
                                {
                                    actor.SetAllCollisionTrigger(Convert.ToBoolean(datas[i].value));
                                }
                                break;
                            case NEST_INTERACTION_EVENT_HIT_AND_COLLISION_TYPE.IGNORE_HIT:
                                {
                                    actor.SetIgnoreHit(Convert.ToBoolean(datas[i].value));
                                }
                                break;
                        }
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Sends this client's pause state when connected.
    /// </summary>
    public void SendApplicationPause(bool pause)
    {
        if(_relayClient.IsConnected() == false)
        {
            SystemMessage("No Connection");
            return;
        }

        if(mNetState != NETSTATE.CONNECTED)
        {
            return;
        }

        StartCoroutine(SendApplicationPausePacketCoroutine(pause));
    }

    private IEnumerator SendApplicationPausePacketCoroutine(bool pause)
    {
        _relayClient.SendApplicationPause(pause);
        yield return null;
    }

    /// <summary>
    /// Stores another client's pause state for isApplicationPause.
    /// </summary>
    public void OnNestApplicationPause(bool pause)
    {
        _isApplicationPause = pause;
    }

    /// <summary>
    /// Sends the block list when connected, as OnChangeHost does for a new local host.
    /// </summary>
    public void SendBlackList(List<PlayerKeyType> blacklist)
    {
        if(_relayClient.IsConnected() == false)
        {
            SystemMessage("No Connection");
            return;
        }
        
        if(mNetState != NETSTATE.CONNECTED)
        {
            return;
        }
        
        StartCoroutine(SendBlackListPacketCoroutine(blacklist));
    }
    
    private IEnumerator SendBlackListPacketCoroutine(List<PlayerKeyType> blacklist)
    {
        _relayClient.SendBlackList(blacklist);
        yield return null;
    }
    
    /// <summary>
    /// Sends an AI shared value (zone stack or switch) with add or set semantics when connected.
    /// </summary>
    public void SendAiShareData(string senderGuid, int dataType, string dataKey, int value, bool isAdd)
    {
        if (_relayClient.IsConnected() == false)
        {
            SystemMessage("No Connection");
            return;
        }

        if (mNetState != NETSTATE.CONNECTED)
        {
            return;
        }

        StartCoroutine(SendAiShareDataCoroutine(senderGuid, dataType, dataKey, value, isAdd));
    }
    
    private IEnumerator SendAiShareDataCoroutine(string senderGuid, int dataType, string dataKey, int value, bool isAdd)
    {
        _relayClient.SendAiShareData(senderGuid, dataType, dataKey, value, isAdd);
        yield return null;
    }
    
    /// <summary>
    /// Applies another client's AI shared value into the local AI variables under the local
    /// character's GUID. The local player's own messages are skipped. isAdd chooses adding over
    /// setting, and unknown data types do nothing.
    /// </summary>
    public void OnAiShareData(string senderGuid, int dataType, string dataKey, int value, bool isAdd)
    {
        UnityEngine.Debug.Log(string.Format("OnAiShareData: GUID: {0}, DataType: {1}, DataKey: {2}, Value: {3}, IsAdd: {4}", senderGuid, dataType, dataKey, value, isAdd));

        // Army's Guid는 다음 메시지에서만 온다
        if ((CharacterKeyType)senderGuid == _myInfo.guid)
            return;

        UnityEngine.Debug.Log(_myInfo.guid);
        // Only ZONE_STACK and ZONE_SWITCH are handled.
        AiDataType type = (AiDataType)dataType;
        switch (type)
        {
            case AiDataType.ZONE_STACK:
                {
                    // An add changes the stored value by the amount, while a set replaces it.
                    if (isAdd)
                        AICommandVariable.AddZoneStack((string)_myInfo.guid, dataKey, value, 0, false);
                    else
                        AICommandVariable.SetZoneStack((string)_myInfo.guid, dataKey, value, 0, false);
                }
                break;
            case AiDataType.ZONE_SWITCH:
                {
                    if (isAdd)
                        AICommandVariable.AddZoneSwitch((string)_myInfo.guid, dataKey, value, 0, false);
                    else
                        AICommandVariable.SetZoneSwitch((string)_myInfo.guid, dataKey, value, 0, false);
                }
                break;            
        }
    }

    /// <summary>
    /// Sends whether the boss HP bar should be shown, when connected.
    /// </summary>
    public void SendShowBossHPBar(bool show)
    {
        if (_relayClient.IsConnected() == false)
        {
            SystemMessage("No Connection");
            return;
        }

        if (mNetState != NETSTATE.CONNECTED)
        {
            return;
        }

        StartCoroutine(SendShowBossHPBarCoroutine(show));
    }
    
    private IEnumerator SendShowBossHPBarCoroutine(bool show)
    {
        _relayClient.SendShowBossHPBar(show);
        yield return null;
    }        

    /// <summary>
    /// Shows or hides the boss HP bar when the quest HUD exists.
    /// </summary>
    public void OnShowBossHPBar(bool show)
    {
        if (MissionClearQuestHud.instance != null)
            MissionClearQuestHud.instance.ShowBossMonsterHPBar(show);
    }
    
    /// <summary>
    /// Session state of the relay link; only CONNECTED lets packets be sent or recorded.
    /// </summary>
    private enum NETSTATE
    {
        NONE,
        CONNECT,
        CONNECTED,
    }

    /// <summary>
    /// Receiver signature for chat lines; SystemMessage passes id 0.
    /// </summary>
    public delegate void OnMessageHandler(int id, ChatPacket packet);
}
