/*
 * Runs a player-side character, whether it is the controlled hero, a comrade, a dead-pet ghost, a
 * preset or village figure, or a simulated party member. Static factories allocate the actor, fill
 * its CharacterData through one of three stat setters, call InitActor, attach an ActorAi and
 * usually register it with the current team manager. Stats are read through GetIntStat and
 * GetFloatStat, which mix cached character data with status-effect modifiers. In
 * mission-clear-quest play a repeating 100 ms timer, registered in InitStat, regenerates HP,
 * stamina and SP and carries fractional remainders between ticks. The SIMULATE controller type
 * reroutes controller creation, per-frame update and death handling to the simulation methods at
 * the end.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerActor : Actor
{
    /// <summary>
    /// Account key of a simulated party member; among the shown factories only Create_Simulation
    /// assigns it.
    /// </summary>
    protected PlayerKeyType _user_guid;
    /// <summary>
    /// Character key returned by GetGUID and passed to every MissionClearQuestHud update, so the
    /// HUD finds this actor's rows by it.
    /// </summary>
    protected CharacterKeyType _id;

    /// <summary>
    /// When empty, CreateActorController and its simulation variant fall back to the default prefab
    /// for characterData.mainClassType.
    /// </summary>
    private string _prefabPath;
    /// <summary>
    /// Each stat setter sets this to 0.1; it is only passed on to the HUD with HP updates and is
    /// never used in the regeneration maths here.
    /// </summary>
    private float _hpRegenRate;
    /// <summary>
    /// AddStamina keeps this within 0 and GetMaxStamina(); InitStat fills it to the maximum.
    /// </summary>
    protected int _stamina;
    /// <summary>
    /// Seconds left before stamina regeneration resumes. Per100msSecTimer adds no stamina while
    /// this is above zero, and Update counts it down and clamps it to the table's
    /// StaminaRegenDelay.
    /// </summary>
    private float _staminaRegenDelay;
    /// <summary>
    /// Per-second stamina regen times ten, divided by max stamina, both read without buffs; for
    /// example 20 regen and 400 max give 0.5. It is only passed to the HUD.
    /// </summary>
    private float _staminaRegenRate;

    /// <summary>
    /// AddSP clamps this to 0 and GetMaxSp(); SetSp writes it without clamping.
    /// </summary>
    protected int _sp;
    /// <summary>
    /// Set when ExecuteFatalSkill starts the special animation and cleared when a Special-type buff
    /// is applied. While set, UseFatalSkill refuses to start another fatal skill.
    /// </summary>
    protected bool _isSpecialActionPlaying;
	/// <summary>
	/// Passed to statusEffect.SetFeverTime whenever a Special-type buff is applied.
	/// </summary>
	protected float _feverTime;

	/// <summary>
	/// Special action currently playing; ActionKind.LAST means none.
	/// </summary>
	protected ActionKind _specialActionKind;
    /// <summary>
    /// Id of the repeating regen timer. InitStat treats a value above zero as a registered timer
    /// that must be removed first.
    /// </summary>
    protected int _per100msSecTimerId;

    public string userID = string.Empty;
    /// <summary>
    /// Fraction of HP regen carried between 100 ms ticks; see GetHpRegenPer100ms.
    /// </summary>
    protected float sumHpRegenPer100ms = 0f;
    /// <summary>
    /// Fraction of stamina regen carried between 100 ms ticks; see GetStaminaRegenPer100ms.
    /// </summary>
    private float sumStaminaRegenPer100ms = 0f;

    /// <summary>
    /// Source of every stat, skill list, class and name this actor reads; most methods assume it is
    /// non-null once a factory has succeeded.
    /// </summary>
    public CharacterData characterData { get; protected set; }
    /// <summary>
    /// Cached parsed special animation; LAST means not parsed yet. Both ani-kind getters share this
    /// cache.
    /// </summary>
    private ActionKind _specialAniKind = ActionKind.LAST;
    /// <summary>
    /// Per-skill extra AttackScale ratios, created on first SetTemporarySkillOptionData call and
    /// added on top of cached skill options.
    /// </summary>
    private Dictionary< int, float > _temporarySkillDamageList;

    /// <summary>
    /// Fixed array of nine equipment slots, exposed by reference through equipData.
    /// </summary>
    private EquipData[] _equipData = new EquipData[9];

    /// <summary>
    /// Time.time of the last wing animation check; with the 3-second throttle, the first check
    /// happens only after three seconds of game time.
    /// </summary>
    private float _lastWingCheckTime = 0f;
    /// <summary>
    /// Wing animation last applied: 1 while targeting a monster, 0 otherwise, so
    /// SwitchWingAnimation is only called on a change.
    /// </summary>
    private int _lastWingAnimationIndex = 0;


    public PlayerKeyType user_guid { get { return _user_guid; } set { _user_guid = value; } }
    public CharacterKeyType id { get { return _id; } set { _id = value; } }

    /// <summary>
    /// Overrides the actor GUID with the character key, so GUID lookups for players resolve to the
    /// character id.
    /// </summary>
    public override CharacterKeyType GetGUID()
    {
        return _id;
    }

    public string prefabPath { get { return _prefabPath; } set { _prefabPath = value; } }


    /// <summary>
    /// Builds a regular army actor from saved player data. The class lookup only guards against
    /// NONE before allocation; stats come from SetCharacterStat, which also stores the id. The
    /// actor is added to teamId, and a ghost image is created only in MISSION_CLEAR_QUEST mode when
    /// a controller exists.
    /// </summary>
    public static PlayerActor Create( int teamId, CharacterKeyType id, CharacterControllerType controllerType, string path, string aiId )
    {
        CharacterClassType classType = GameManager.instance.playerData.GetCharacterClass( id );
        if ( classType == CharacterClassType.NONE ) 
        {
            GLog.Debug.LogError( "Main Character Class is NONE" );
            return null;
        }

        PlayerActor player = new PlayerActor();

        // Must run before InitActor, because prefab fallback and stat reads use characterData.
        if ( player.SetCharacterStat( id ) == false )
        {
            GLog.Debug.LogError( "PLAYER STAT NOT FIND!!  ID [" + id + "]" );
            return null;
        }

        player.prefabPath = path;
        player.InitActor( ActorType.ARMY );
        player.controllerType = controllerType;
        player.triggerType = TriggerType.CHARACTER;
        player.dontDestroyOnLoad = true;

        // Reuses any ActorAi that InitActor may already have attached instead of replacing it.
        if( player.actorAi == null )
        {
            player.actorAi = new ActorAi();
        }

        // An empty or null aiId leaves the actor with a deactivated AI, so it is driven by its
        // controller only.
        if ( !string.IsNullOrEmpty( aiId ) )
        {
            player.actorAi.SetAI( player, aiId );
        }
        else
        {
            player.actorAi.DeactiveAI();
        }

        GameManager.instance.currentGameModeController.teamManager.AddActor( teamId, player );
        if ( GameManager.instance.currentGameMode == GameManager.GameMode.MISSION_CLEAR_QUEST && player.actorController != null )
        {
            player.actorController.CreateGhostImage( string.Empty, 0, 0, Color.black, 0f, 0f );
        }

        return player;
    }

    /// <summary>
    /// Spawns or reuses the ghost pet shown after a character dies. In simulation mode the class
    /// comes from the classType argument, because player data cannot supply it; otherwise from
    /// saved character data. An existing ghost for the id is reactivated; a new one gets stats, the
    /// dead-pet prefab, the "AI_Ghost" AI and is added to team 3. It is then placed at inTransform,
    /// and a revival smoke effect is spawned there.
    /// </summary>
    public static PlayerActor CreateDeadPet( int teamId, CharacterKeyType id, CharacterControllerType inControllerType, Transform inTransform, int level, int promotionLevel, CharacterClassType classType = CharacterClassType.NONE )
    {
        // 1. 캐릭터(펫) 데이터 가져오기.
        CharacterClassType characterClass = CharacterClassType.NONE;

        // Simulation Mode 일때는 Character 를 가져올 수 없기에 CreateActor 에서 넘어온 Class 혹은 기본으로 NONE 을 전송.
        //
        if ( GameTestProperty.bSimulationMode == true )
        {
            characterClass = StaticFunction.GetMainClassType( classType );
        }
        else
        {
            CharacterData characterData = GameManager.instance.playerData.GetCharacterData( id );
            if ( characterData == null )
                return null;

            characterClass = characterData.mainClassType;
        }

        if ( characterClass == CharacterClassType.NONE ) 
        {
            GLog.Debug.LogError( "Main Character Class is NONE" );
            return null;
        }


        // 2. 캐릭터(펫) 를 생성이 필요. 
        PlayerActor actor = GameManager.instance.currentGameModeController.teamManager.GetGhostActor( id );
        // A fresh ghost is built only when the team manager has none for this id, so repeated
        // deaths reuse one ghost object.
        if ( actor == null )
        {
            actor = new PlayerActor();

            // Simulation Mode 이면 다른 stat set 함수 사용.
            if ( GameTestProperty.bSimulationMode )
            {
                // Simulation Info.
                NestPartyInfo info = SimulationManager.instance.GetPartyInfo( id );

                if ( actor.SetPlayerStat_Simulation( id, classType, info ) == false )
                {
                    GLog.Debug.LogError( "PLAYER STAT NOT FIND!!  ID [" + id + "]" );
                    return null;
                }
            }
            else
            {
                if ( actor.SetCharacterStat( id ) == false )
                {
                    GLog.Debug.LogError( "PLAYER STAT NOT FIND!!  ID [" + id + "]" );
                    return null;
                }
            }

            // Prefab is chosen by class through the dead-pet name lookup, ignoring any path
            // argument.
            actor.prefabPath = CharacterData.GetCharacterDeadPetPrefabName( characterClass );
            actor.InitActor( ActorType.GHOST );
            actor.controllerType = inControllerType;
            actor.triggerType = TriggerType.CHARACTER;
            actor.dontDestroyOnLoad = true;

            // The ghost AI is set only when no AI existed; a preexisting ActorAi keeps whatever AI
            // it had.
            if ( actor.actorAi == null )
            {
                actor.actorAi = new ActorAi();
                actor.actorAi.SetAI( actor, "AI_Ghost" );
            }

            // New ghosts always go into team 3.
            GameManager.instance.currentGameModeController.teamManager.AddActor( 3, actor );
        }
        else if ( actor != null &&
                actor.actorController != null )
        {
            actor.actorController.gameObject.SetActive( true );
        }

        // 퀘스트나 어둠의 둥지에서는 이쪽 로직을 탄다. 
        // 그리고 대장님일때도 
        // 메인 캐릭터가 죽은 경우는 펫이 대신 움직여야 하기에 AI를 활성화 (Simulation Mode 에서 대장님은 사용중인 Pet) 해줘야 한다. 
        if ( GameTestProperty.bSimulationMode || QuestManager.instance.IsPromotionQuest() )
        {
            // Either branch assumes actorAi is non-null; both the create path and a reused ghost
            // are expected to carry one.
            actor.actorAi.DeactiveAI();
        }
        else
        {
            actor.actorAi.ActiveAI();
        }

        // 3. 캐릭터(펫) 위치 정보 갱신.
        actor.actorController.transform.position = inTransform.position;
        actor.actorController.transform.rotation = inTransform.rotation;

        if ( GameTestProperty.bSimulationMode )
        {
            // 생성 직식 후에 업데이트 안쪽에서 teargetposition을 이용해서 움직임을 체크하기 때문에 
            // 타켓 포지션을 현재 업데이트로 인한 충돌을 방지하기위해 정보 업데이트.
            actor.targetPosition = inTransform.position;

            // Keeps Update_Simulation from rotating the ghost away from its spawn heading on the
            // next frame.
            actor.SetTargetRotation_Simulation( inTransform.rotation );
            actor.actorController.SetAnimation_Simulation( actor.actorController.transform.rotation.eulerAngles.y, ActionKind.IDLE, 0, 0.1f, 0f, 0f );

            // A player-controlled ghost in a mission-clear-quest controller gets touch input and
            // becomes the team's controlled actor.
            if ( actor.controllerType == CharacterControllerType.PLAYER )
            {
                MissionClearQuestModeController missionClearQuestModeController = GameManager.instance.currentGameModeController as MissionClearQuestModeController;
                if ( missionClearQuestModeController != null )
                {
                    missionClearQuestModeController.gameInputManager.AddInput<Valtevik.GameInput.TouchGameInput>( actor, true );
                    missionClearQuestModeController.teamManager.SetPlayerControllerActor( actor );
                }
            }
        }

        // The revival effect instance is not kept or destroyed here; whatever lifetime it has
        // comes from the prefab itself.
        GameObject fxRevival = jRes.LoadData_FX<GameObject>( "FX/FX_Prefab/Player/share/pc_share_Revival_smoke" );
        if( fxRevival != null )
        {
            GameObject goRevivalFX = GameObject.Instantiate( fxRevival ) as GameObject;
            if( goRevivalFX != null )
            {
                goRevivalFX.transform.position = inTransform.position;
                goRevivalFX.SetActive( true );
            }
        }
        
        return actor;
    }

    /// <summary>
    /// Builds a tutorial actor from default class data rather than saved data. Default character
    /// data is initialised first because SetDefaultPlayerStat reads it. The id is assigned directly
    /// since the default setter leaves _id untouched, and a ghost image is created whenever a
    /// controller exists, regardless of game mode.
    /// </summary>
    public static PlayerActor CreateTutorial( int teamId, CharacterClassType characterClass, string path, CharacterControllerType controllerType, string aiId, CharacterKeyType id )
    {
        GameManager.instance.playerData.InitDefaultCharacterDatas();

        PlayerActor player = new PlayerActor();

        if( player.SetDefaultPlayerStat( characterClass ) == false )
        {
            GLog.Debug.LogError( "PLAYER STAT NOT FIND!!  CharacterClassType [" + characterClass + "]" );
            return null;
        }

        player._id = id;
        player.prefabPath = path;
        player.InitActor( ActorType.ARMY );
        player.controllerType = controllerType;
        player.triggerType = TriggerType.CHARACTER;
        player.dontDestroyOnLoad = true;

        if( player.actorAi == null )
        {
            player.actorAi = new ActorAi();
        }

        if( !string.IsNullOrEmpty( aiId ) )
        {
            player.actorAi.SetAI( player, aiId );
        }
        else
        {
            player.actorAi.DeactiveAI();
        }

        GameManager.instance.currentGameModeController.teamManager.AddActor( teamId, player );

        if ( player.actorController != null )
        {
            player.actorController.CreateGhostImage( string.Empty, 0, 0, Color.black, 0f, 0f );
        }

        return player;
    }

    /// <summary>
    /// Builds a default-class actor with its AI always off. Unlike the other factories it sets no
    /// triggerType and leaves _id at its default value.
    /// </summary>
    public static PlayerActor CreatePreset( int teamId, CharacterClassType characterClass, string path, CharacterControllerType controllerType )
    {
        GameManager.instance.playerData.InitDefaultCharacterDatas();

        PlayerActor player = new PlayerActor();

        if( player.SetDefaultPlayerStat( characterClass ) == false )
        {
            GLog.Debug.LogError( "PLAYER STAT NOT FIND!!  CharacterClassType [" + characterClass + "]" );
            return null;
        }

        player.prefabPath = path;
        player.InitActor( ActorType.ARMY );
        player.controllerType = controllerType;
        player.dontDestroyOnLoad = true;

        if( player.actorAi == null )
        {
            player.actorAi = new ActorAi();
        }
        player.actorAi.DeactiveAI();

        GameManager.instance.currentGameModeController.teamManager.AddActor( teamId, player );

        return player;
    }
    
    /// <summary>
    /// Resolves a neighbour's class and returns the village prefab name for it without creating an
    /// actor.
    /// </summary>
    public static string GetPlayerActorPrefabNameOfJsonNeighbor( JsonNeighbor neighbor )
    {
        CharacterClassType classType = VillageModeController.GetNeighborClassType( neighbor );
        string path = CharacterData.GetVillageCharacterPrefabName( classType );

        return path;
    }

    /// <summary>
    /// Creates a comrade actor from a neighbour's JSON character and player data, named after the
    /// account. It is not added to any team here, so the caller must register it. useForVillage
    /// false swaps the village prefab for the battle prefab.
    /// </summary>
    public static PlayerActor ConvertJsonNeighbor2PlayerActor( JsonNeighbor neighbor, bool useForVillage = true )
    {
        CharacterClassType classType = VillageModeController.GetNeighborClassType( neighbor );
        string path = CharacterData.GetVillageCharacterPrefabName( classType );
        if ( useForVillage == false )
            path = CharacterData.GetCharacterPrefabName( classType );
        CharacterControllerType controllerType = CharacterControllerType.COMRADE;

        PlayerActor player = new PlayerActor();
        player.characterData = new CharacterData();
        player.characterData.LoadCharacterData( neighbor.CharacterData, neighbor.PlayerData );
        player.characterData.name = neighbor.PlayerData.accountName;

        player.prefabPath = path;
        player.InitActor( ActorType.ARMY );
        player.controllerType = controllerType;
        player.dontDestroyOnLoad = true;

        if ( player.actorAi == null )
        {
            player.actorAi = new ActorAi();
        }
        player.actorAi.DeactiveAI();

        return player;
    }

    /// <summary>
    /// Instantiates the character model and wires its ActorController. A failed prefab load logs
    /// and returns false; on success the instance is put on the "Unit" layer, gets an
    /// ActorController and NavMeshAgent if missing, loads controller data, releases the loaded
    /// prefab data, applies base parts for non-ghosts and registers the name with whichever HUD
    /// exists. SIMULATE actors take the lighter simulation path instead.
    /// </summary>
    protected override bool CreateActorController()
	{
        if ( controllerType == CharacterControllerType.SIMULATE )
            return CreateActorControlle_Simulation();

        string prefabPath;
        if( string.IsNullOrEmpty( this.prefabPath ) )
        {
            // Basic Prefab name
            prefabPath = CharacterData.GetCharacterPrefabName( characterData.mainClassType );
        }
        else
        {
            prefabPath = this.prefabPath;
        }

        GameObject prefab = jRes.LoadData_Equip<GameObject>( prefabPath );
        if( prefab == null )
        {
            GLog.Debug.LogError( prefabPath + " is not found!" );
            return false;
        }

        GameObject instance = GameObject.Instantiate( prefab ) as GameObject;
        GameUtility.ApplyLayer( instance, "Unit" );

        // Character3D 는 Instance 의 Transform 을 사용    -> actorController 내부의 transform 변수
        Transform transform = instance.transform;
        // Copying the prefab's name drops the "(Clone)" suffix Unity adds on Instantiate, so
        // name-based lookups see the plain prefab name.
        transform.name = prefab.name;
        transform.localScale = prefab.transform.localScale;

        actorController = transform.GetComponent<ActorController>();
        if( actorController == null )
        {
            actorController = transform.gameObject.AddComponent<ActorController>();
        }

        if( actorController.navMeshAgent == null )
        {
            actorController.navMeshAgent = transform.gameObject.AddComponent<NavMeshAgent>();
        }

        // The navigation agent is enabled only in village mode and stays disabled in every other
        // mode.
        actorController.navMeshAgent.enabled = GameManager.instance.currentGameMode == GameManager.GameMode.VILLAGE ? true : false;

        actorController.actor = this;
        actorController.Restart();
        actorController.prefabName = prefab.name;

        actorController.LoadData();
        // Last two digits of the class value minus one; for example a class value of 203 gives 203
        // % 100 - 1 = 2.
        actorController.actionDepth = ( (int)characterData.classType ) % 100 - 1;

		actorController.SetRemoveUnusedAnimation();

        //----until loaded but not instance
        string resultPath;
        // FixPath may rewrite the path; the rewritten form is used so FreeData addresses the same
        // entry that LoadData_Equip loaded.
        if( jRes.FixPath( prefabPath, out resultPath ) )
        {
            prefabPath = resultPath;
        }
        // The prefab data is released right after instancing; the live instance is used from here
        // on.
        jRes.FreeData( prefabPath, "Equip" );

        if ( actorType != ActorType.GHOST )
        {
            // 신규 부품 시스템 사용
            characterData.SetCharacterBasePartsInfo( transform );
        }

        if ( VillageHud.instance != null )
            VillageHud.instance.AddPlayerName( this );
        
        if( MissionClearQuestHud.instance != null && GameTestProperty.bSimulationMode == true
            && actorType != ActorType.GHOST )
        {
            MissionClearQuestHud.instance.AddPlayerName( this );
        }

		return true;
	}

	/// <summary>
	/// Loads saved data for id and stores the id. characterData must be assigned before the regen
	/// rate is computed, because GetIntStat reads it. On a null result characterData is left null,
	/// _id is unchanged, and false is returned.
	/// </summary>
	public bool SetCharacterStat(CharacterKeyType id)
	{
        characterData = GameManager.instance.playerData.GetCharacterData( id );
        if ( characterData == null )
        {
            return false;
        }

		_id = id;
        _hpRegenRate = 0.1f;
		_staminaRegenRate = GetIntStat( IntStatType.PerSecond_Stamina_Regen, true ) * 10.0f / GetIntStat( IntStatType.MAX_STA, true );
        
        return true;
	}

    /// <summary>
    /// Uses the default data for a class and stamps classType onto it. It does not set _id, so
    /// callers that need one assign it afterwards.
    /// </summary>
    public bool SetDefaultPlayerStat( CharacterClassType classType )
    {
        characterData = GameManager.instance.playerData.GetDefaultCharacterData( classType );

        if( characterData == null )
        {
            return false;
        }

        characterData.classType = classType;

        _hpRegenRate = 0.1f;
        _staminaRegenRate = GetIntStat( IntStatType.PerSecond_Stamina_Regen, true ) * 10.0f / GetIntStat( IntStatType.MAX_STA, true );

        return true;
    }

    /// <summary>
    /// Builds a fresh CharacterData holding only classType, then fills it from info when info is
    /// given. With a null info the actor keeps bare class data.
    /// </summary>
    public bool SetPlayerStat_Simulation( CharacterKeyType guid, CharacterClassType classType, NestPartyInfo info )
    {
        characterData = new CharacterData();
        characterData.classType = classType;

        // Simulation 정보가 설정되어 있을때 정보 갱신.
        if ( info != null )
            characterData.SetPlayerStat_Simulation( info );

        _id = guid;

        if ( characterData == null )
        {
            return false;
        }

        _hpRegenRate = 0.1f;
        _staminaRegenRate = GetIntStat( IntStatType.PerSecond_Stamina_Regen, true ) * 10.0f / GetIntStat( IntStatType.MAX_STA, true );

        return true;
    }
    
    public string GetCharacterName()
    {
        return characterData.name;
    }

    /// <summary>
    /// Resets combat stats: HP and stamina to maximum and SP to zero, and any previous regen timer
    /// is removed. A new 100 ms repeating scaled timer is registered only in MISSION_CLEAR_QUEST
    /// and the deprecated dragon tutorial mode, so in other modes no passive regeneration runs.
    /// SIMULATE actors are not made aggressive.
    /// </summary>
    public override void InitStat()
    {
        if( _per100msSecTimerId > 0 )
        {
            TimerManager.instance.RemoveTimer( _per100msSecTimerId );
        }

        if( GameManager.instance.currentGameMode == GameManager.GameMode.MISSION_CLEAR_QUEST ||
            GameManager.instance.currentGameMode == GameManager.GameMode.DRAGON_TUTORIAL_IS_DEPRECATED )
        {
            _per100msSecTimerId = TimerManager.instance.AddTimer( TimerManager.TimerType.SCALED_TIMER, false, 0.1f, true, Per100msSecTimer, null );
        }

        _hp = GetMaxHp();
        _stamina = GetMaxStamina();
        // Goes through SetSp rather than the field so the HUD SP indicator is refreshed as well.
        SetSp( 0 );

        if ( controllerType == CharacterControllerType.SIMULATE )
            return;
        
        isAggressive = true;

	}

    /// <summary>
    /// Marks each attribute skill valid when SkillTable knows its id for this class. Entries not
    /// found keep whatever isValidityCheck value they already had.
    /// </summary>
    public override void InitSkill()
    {
        List<BaseSkillData> baseSkillDataList = characterData.skillDataList;

        for( var i = 0; i < baseSkillDataList.Count; ++i )
        {
            for( var j = 0; j < baseSkillDataList[ i ].attributeSkillData.Count; ++j )
            {
                if( TableManager.instance.GetTable<SkillTable>().FindSkillData( characterData.classType, baseSkillDataList[ i ].attributeSkillData[ j ].attributeSkillId ) )
                {
                    baseSkillDataList[ i ].attributeSkillData[ j ].isValidityCheck = true;
                    continue;
                }
            }
        }
    }

    public override CharacterClassType GetCharacterClass()
    {
        return characterData.classType;
    }

    /// <summary>
    /// SIMULATE actors skip the base update and run Update_Simulation instead. Otherwise the base
    /// update runs, then the stamina delay counts down and is clamped to 0 and the table delay,
    /// then wing and weapon-grade effects update.
    /// </summary>
    public override void Update( float deltaTime )
	{
        if( controllerType == CharacterControllerType.SIMULATE )
        {
            Update_Simulation( deltaTime );
            return;
        }

        base.Update( deltaTime );

        if( _staminaRegenDelay > 0f )
        {
            _staminaRegenDelay -= deltaTime;
            _staminaRegenDelay = Mathf.Clamp( _staminaRegenDelay, 0f, GameManager.instance.gameSetupTable.StaminaRegenDelay );
        }

        // 윙 애니메이션
        Update_WingAnimation();

        if ( characterData != null )
            if ( characterData.GetActorBody() != null )
                characterData.GetActorBody().UpdateMainWeaponGradeEffect();
	}

    /// <summary>
    /// Converts per-second HP regen into a 100 ms tick amount while carrying remainders. Tutorial
    /// bonus and the idle-regen effect are applied first. Example: 25 per second gives (int)2.5 = 2
    /// each tick plus 5 × 0.1 = 0.5 carried; every second tick the carry reaches 1 and adds 1, so
    /// ten ticks give 20 + 5 = 25.
    /// </summary>
    protected int GetHpRegenPer100ms()
    {
        int hpRegen = GetIntStat( IntStatType.PerSecond_HP_Regen, false, this, null );
        if ( QuestManager.instance.IsTutorialMode() )
            hpRegen += GameManager.instance.playerData.GetTutorialHpRegenBonus();

        hpRegen = (int)ET_AddHpRegenOnIdle.CheckRegen( this, hpRegen );
        
        int ret = (int)( hpRegen * 0.1f);
        sumHpRegenPer100ms += ( hpRegen % 10 ) * 0.1f;
        
        // Only the whole part of the carry is paid out; the fraction stays for later ticks.
        if( sumHpRegenPer100ms >= 1f)
        {
            int subRet = (int) sumHpRegenPer100ms;
            sumHpRegenPer100ms -= subRet;
            ret += subRet;
        }
        
        return ret;
    }

    /// <summary>
    /// Same tick split and carry as GetHpRegenPer100ms, using stamina regen, the tutorial stamina
    /// bonus and ET_ModifyStaminaRegen; for example 37 per second gives 3 per tick plus 0.7
    /// carried.
    /// </summary>
    protected int GetStaminaRegenPer100ms()
    {
        int staRegen = GetIntStat( IntStatType.PerSecond_Stamina_Regen, false, this, null );

        if ( QuestManager.instance.IsTutorialMode() )
            staRegen += GameManager.instance.playerData.GetTutorialStaminaRegenBonus();

        staRegen = (int)ET_ModifyStaminaRegen.CheckRegen( this, staRegen );

        int ret = (int)( staRegen * 0.1f);
        sumStaminaRegenPer100ms += ( staRegen % 10 ) * 0.1f;

        if( sumStaminaRegenPer100ms >= 1f)
        {
            int subRet = (int) sumStaminaRegenPer100ms;
            sumStaminaRegenPer100ms -= subRet;
            ret += subRet;
        }

        return ret;
    }


    /// <summary>
    /// Runs at most once every three seconds of game time. A monster target selects wing animation
    /// 1, anything else 0, and SwitchWingAnimation is called only when that index changes.
    /// </summary>
    void Update_WingAnimation()
    {
        if ( Time.time < _lastWingCheckTime + 3f )
            return;

        if ( actorController.actor.HaveTarget() &&
           actorController.actor.DebugGetTarget().actorType == ActorType.MONSTER )
        {
            if ( _lastWingAnimationIndex != 1 )
                characterData.GetActorBody().SwitchWingAnimation( 1 );

            _lastWingAnimationIndex = 1;
        }
        else
        {
            if ( _lastWingAnimationIndex != 0 )
                characterData.GetActorBody().SwitchWingAnimation( 0 );

            _lastWingAnimationIndex = 0;
        }

        _lastWingCheckTime = Time.time;
    }

	/// <summary>
	/// Regen tick driven by the timer from InitStat. Dead actors get nothing. HP regenerates for
	/// every controller type, but SIMULATE actors stop after HP. The bSPRegen test flag fills SP
	/// outside fever, stamina regenerates only after the regen delay has run out, and comrades
	/// fighting a monster outside fever also gain SP.
	/// </summary>
	protected void Per100msSecTimer( int timerId, object arg )
	{
        if( dead )
            return;

		AddHp( GetHpRegenPer100ms() );

        if ( controllerType == CharacterControllerType.SIMULATE )
            return;

        if ( GameTestProperty.bSPRegen && statusEffect.IsFeverMode() == false )
        {
            AddSP( GetMaxSp() );
        }

        if ( _staminaRegenDelay <= 0f )
        {
            AddStamina( GetStaminaRegenPer100ms() );
        }

		if ( controllerType == CharacterControllerType.COMRADE && actorController.actor.HaveTarget() &&
            actorController.actor.DebugGetTarget().actorType == ActorType.MONSTER && statusEffect.IsFeverMode() == false )
		{
            // SP gain is the truncated tick amount scaled by 1 + Add_SP_Rate; for example 50 per
            // second gives 5, and a rate of 0.2 makes it (int)6.0 = 6. AddSP then applies the
            // passive bonus.
            int spVal = GetSPRegenPer100ms();
            // Check Add SP Rate
            float spRate = GetFloatStat( FloatStatType.Add_SP_Rate, this, null );
            if( spRate != 0 )
            {
                spVal = (int)( spVal * ( 1f + spRate ) );
            }
			AddSP( spVal );
		}
	}

    /// <summary>
    /// Stops passive regen by removing the tick timer and empties SP when the death animation
    /// starts. The device vibrates only when this actor is the team's controlled actor.
    /// </summary>
    public override void EnterDeadAnimation()
    {
        base.EnterDeadAnimation();
        SetSp( 0 );
        
        TimerManager.instance.RemoveTimer( _per100msSecTimerId );

        if ( MissionClearQuestHud.instance != null )
            MissionClearQuestHud.instance.RemoveArmyHp( this );

        // check for vibration
        if ( this == GameManager.instance.currentGameModeController.teamManager.GetPlayerControllerActor() )
        {
            PlatformManager.Instance.VibrateDevice();
        }
    }

    /// <summary>
    /// Resolves a death once its animation ends; nothing happens without a mission-clear-quest HUD
    /// and controller. A dead player hands control to the next character if one is available.
    /// Otherwise the player is marked dead and, except in UserPVP, the restart UI is scheduled 2.5
    /// s later, passing whether a revive is possible in Quest mode. A non-player on team 1 is
    /// handed to ArrangeDeadCharacter.
    /// </summary>
    public override void EndDeadAnimation()
    {
        if ( GameTestProperty.bSimulationMode )
        {
            EndDeadAnimation_Simulation();
            return;
        }

        MissionClearQuestHud missionClearQuestHud = MissionClearQuestHud.instance;
        if( missionClearQuestHud == null || missionClearQuestHud.missionClearQuestModeController == null )
        {
            return;
        }

        if( controllerType == CharacterControllerType.PLAYER )
        {
            CameraController.camera3d.SetLockOff();

            if( missionClearQuestHud.missionClearQuestModeController.ChangeToNextPlayerCharacter( true ) )
            {
                QuestManager.instance.HideRecoverPopup();
                missionClearQuestHud.SetArmyInfo();
            }
            else
            {
                missionClearQuestHud.ShowRestartUI( false );
                missionClearQuestHud.SetIgnoreRestartUI( true );

                missionClearQuestHud.missionClearQuestModeController.SetPlayerDead( true );

                if ( QuestManager.instance.GetMissionMode() == QuestManager.EMissionMode.Quest )
                {
                    bool canRevive = QuestManager.instance.CanPlayerRevive();

                    TimerManager.instance.AddTimer( TimerManager.TimerType.SCALED_TIMER, false, 2.5f, false, ShowRestartUI, canRevive );
                }
                else if ( QuestManager.instance.GetMissionMode() == QuestManager.EMissionMode.UserPVP )
                {
                }
                else
                {
                    TimerManager.instance.AddTimer( TimerManager.TimerType.SCALED_TIMER, false, 2.5f, false, ShowRestartUI, null );
                }
            }
        }
        else if( teamId == 1 )
        {
            missionClearQuestHud.missionClearQuestModeController.ArrangeDeadCharacter( this, null );
        }

        // Runs for every path that reaches here, so on a successful character switch the army info
        // is refreshed twice.
        missionClearQuestHud.SetArmyInfo();
        missionClearQuestHud.SetUpdateArmyHp( _id, _hpRegenRate );
    }

	/// <summary>
	/// Reacts to hits only inside a mission-clear-quest controller and only when the attacker is a
	/// monster. A living player reports the damage event and shakes the camera, and any AI is told
	/// who hit it.
	/// </summary>
	public override void PlayHit(int inDamage, HitEffectType inType, Actor attackerActor, int hitSP)
	{
		MissionClearQuestModeController missionClearQuestModeController = GameManager.instance.currentGameModeController as MissionClearQuestModeController;
		if (missionClearQuestModeController == null) return;

		if (attackerActor.actorType != ActorType.MONSTER) return;

		if( controllerType == CharacterControllerType.PLAYER && !dead )
		{
			missionClearQuestModeController.actionAnalysisManager.OnEvent( ActionAnalysisManager.eActionEvent.Damage, this, false );
            CameraController.camera3d.PlayScreenShake( 0.3f, 0.04f, 0.04f );
        }
        if( actorAi != null )
        {
            actorAi.OnPlayHit( attackerActor );
        }
	}

    // ============================================================
    // 퀘스트 진행 중 PlayerActor가 죽었을 때 UI 정보 및 패배 처리 
    // ============================================================
    private void ShowRestartUI( int timerId, object arg )
    {
        if( QuestManager.instance.IsTutorialMode() )
            return;
        
        if ( QuestManager.instance.IsClearMission() )
            return;

        if( QuestManager.instance.IsFailedMission() )
            return;

        QuestManager.instance.HideRecoverPopup();


        if( GameTestProperty.bSimulationMode )
        {
            // Simulation 일때는 Revival 횟수에 따라 처리가 달라짐. 
            // 이 부분은 데이타 테이블처럼 관리할 필요가 있는 부분이라고 생각됨.
            if ( QuestManager.instance.missionRevivalCountLeft == 0 )
            {
                if ( QuestManager.instance.selectedNestInfo != null &&
                    GameTestProperty.bSimulationMode &&
                    SimulationManager.instance.IsAllPartyMemberCantRevive () &&
                    QuestManager.instance.selectedNestInfo.category == QuestCategory.NEST &&
                    QuestManager.instance.selectedNestInfo.questType != QuestType.CHAPTERNEST)
                        return;

                PopupManager.instance.EnqueueIfNot<Popup_MergedRecover>( new RecoverPopupParam( RECOVER_POPUP_TYPE.FOR_NEST_IMPOSSIBLE , -1 ) );
            }
            else
            {
                PopupManager.instance.EnqueueIfNot<Popup_MergedRecover>( new RecoverPopupParam ( RECOVER_POPUP_TYPE.FOR_NEST_POSSIBLE , -1 ) );
                
            }
        }
        else if( QuestManager.instance.IsPromotionQuest() )
        {
            PopupManager.instance.EnqueueIfNot<Popup_MergedRecover>( new RecoverPopupParam( RECOVER_POPUP_TYPE.FOR_PROMOTION, -1 ) );
        }
        else
        {
            // 신규 모드 만들 때
            switch( QuestManager.instance.GetMissionMode() )
            {
                case QuestManager.EMissionMode.DarkLair:
                    PopupManager.instance.EnqueueIfNot<Popup_MergedRecover>( new RecoverPopupParam( RECOVER_POPUP_TYPE.FOR_DARKLAIR, -1 ) );
                    return;
                case QuestManager.EMissionMode.UserPVP:
                    PopupManager.instance.EnqueueIfNot<Popup_MergedRecover>( new RecoverPopupParam( RECOVER_POPUP_TYPE.FOR_USER_PVP, -1 ) );
                    return;
            }

            bool bChapterNest = false;
            //익스트림 체크
            if ( QuestManager.instance.processQuestInfo != null )
            {
                // The quest counts as a chapter nest only when its id equals the last nest quest
                // of its chapter, which selects FOR_EXTREME instead of FOR_MAIN.
                QuestTable.ChapterData chaterData = QuestManager.instance.GetCurrentChapterDataFromChapterID( QuestManager.instance.processQuestInfo.chapterID );
                QuestInfo nestLastQuest = chaterData.GetChapterNestQuestInfo();
                if ( nestLastQuest.questID == QuestManager.instance.processQuestInfo.questID )
                {
                    bChapterNest = true;
                }
            }
            
            // The main or extreme popup is shown only while the API client is logged in.
            if ( ApiClient.instance.loggedIn )
            {
                PopupManager.instance.EnqueueIfNot<Popup_MergedRecover>( new RecoverPopupParam( bChapterNest ? RECOVER_POPUP_TYPE.FOR_EXTREME : RECOVER_POPUP_TYPE.FOR_MAIN, -1 ) );
            }
        }
    }

    /// <summary>
    /// Timer-callback shaped wrapper that starts the quest manager's mission-failed sequence.
    /// </summary>
    private void StartMissionFailed( int timerId, object arg )
    {
        QuestManager.instance.StartMissionFailedSequence();
    }

    public override int GetLevel()
    {
        return characterData.level;
    }

    /// <summary>
    /// When the base clears a dead target, a player also drops its camera lock-on.
    /// </summary>
    public override bool SetTargetActorDead( Actor deadActor )
    {
        if( base.SetTargetActorDead( deadActor ) )
        {
            if ( controllerType == CharacterControllerType.PLAYER )
            {
                CameraController.camera3d.SetLockOff();
            }

            return true;
        }
        return false;
    }


    // 5. Stats-------------------------------------------------------------------
    // HP
    public override void SetHp( int inHP )
    {
        // In tutorial mode HP cannot fall below 100; for example a request of -50 becomes 100 when
        // max HP is at least 100. Outside the tutorial the floor is 0.
        if ( QuestManager.instance.IsTutorialMode() )
        {
            _hp = Mathf.Clamp( inHP, 100, GetMaxHp() );
        }
        else
        {
            _hp = Mathf.Clamp( inHP, 0, GetMaxHp() );
        }

        if ( MissionClearQuestHud.instance != null )
        {
            MissionClearQuestHud.instance.SetUpdateArmyHp( _id, _hpRegenRate );
            MissionClearQuestHud.instance.UpdateArmyHpBar( this );
        }
        // Unlike AddHp, the HP-ratio effects are checked on every set, not only on loss.
        ET_ProcessByHpRatio.CheckHpRatio( this, _hp, GetMaxHp() );
    }
    public override void AddHp( int inHP )
    {
        // 생명력 상승, 회복 조각은 몬스터의 조각 만들 때 증가와 동일한 값 처리
        _hp += inHP;
        // Clamped to 0 and max HP, with no tutorial floor; see SetHp.
        _hp = Mathf.Clamp( _hp, 0, GetMaxHp() );

        if ( MissionClearQuestHud.instance != null )
        {
            MissionClearQuestHud.instance.SetUpdateArmyHp( _id, _hpRegenRate );
            MissionClearQuestHud.instance.UpdateArmyHpBar( this );
        }

        // HP-ratio triggered effects are checked only on a loss, so healing never fires them.
        if( inHP < 0 )
        {
            ET_ProcessByHpRatio.CheckHpRatio( this, _hp, GetMaxHp() );
        }
    }

    /// <summary>
    /// In tutorial state the buffed max HP is multiplied by an integer rate from player data. This
    /// uses playerData.IsTutorial, while the regen bonuses use QuestManager.IsTutorialMode.
    /// </summary>
    public override int GetMaxHp()
    {
        int maxHp = GetIntStat( IntStatType.MAX_HP, false );

        if( GameManager.instance.playerData.IsTutorial() )
        {
            maxHp *= GameManager.instance.playerData.GetTutorialHpRate();
        }

        return maxHp;
    }

    public override float GetHpRatio()
    {
        // Ghosts report zero HP, stamina and SP ratios so their gauges show empty.
        if ( actorType == ActorType.GHOST )
            return 0f;

        return (float) _hp / (float) GetMaxHp();
    }

    public override int GetStamina()
    {
        if ( actorType == ActorType.GHOST )
            return 0;

        return _stamina;
    }

    /// <summary>
    /// Buffed max stamina, multiplied in tutorial state like GetMaxHp.
    /// </summary>
    public override int GetMaxStamina()
    {
        int maxStamina = GetIntStat( IntStatType.MAX_STA, false );

        if( GameManager.instance.playerData.IsTutorial() )
        {
            maxStamina *= GameManager.instance.playerData.GetTutorialStaminaRate();
        }

        return maxStamina;
    }

    public override float GetStaminaRatio()
    {
        if ( actorType == ActorType.GHOST )
            return 0f;

        return (float) _stamina / (float) GetMaxStamina();
    }

    /// <summary>
    /// Multiplier applied to stamina costs; a StaminaUse value of 0.2 gives 0.8, so costs shrink by
    /// 20 percent.
    /// </summary>
    public override float GetStaminaSpendRate()
    {
        return 1.0f - GetFloatStat( FloatStatType.StaminaUse, this, null );
    }

    /// <summary>
    /// Adds a signed amount and clamps it to 0 and max stamina; only a player's HUD gauge is
    /// updated. bRegenDelay restarts the regen delay, and a cost paid with it also fires
    /// ET_DamageByStamina. Any negative amount triggers the stamina-ratio effects.
    /// </summary>
    public override void AddStamina( int inValue , bool bRegenDelay = false)
    {
        _stamina = inValue + _stamina;
        _stamina = Mathf.Clamp( _stamina, 0, GetMaxStamina() );

        //gauge
        if ( controllerType == CharacterControllerType.PLAYER &&
            MissionClearQuestHud.instance != null )
        {
            MissionClearQuestHud.instance.SetUpdateArmyStamina( _id, _staminaRegenRate );
        }

        if ( bRegenDelay )
        {
            _staminaRegenDelay = GameManager.instance.gameSetupTable.StaminaRegenDelay;
        }

        // 우선 하드코딩으로 진행함.
        // (효과 만들기가 사실상불가능, 타격 처리가 아닌 PerSecondBehaviour (지속적효과) 처럼 인식)
        if( bRegenDelay && inValue < 0 )
        {
            ET_DamageByStamina.OnEvent( this, inValue );
        }

        if( inValue < 0 )
        {
            ET_ProcessByStaminaRatio.CheckStaminaRatio( this, _stamina, GetMaxStamina() );
        }
    }

    /// <summary>
    /// Restarts the full regen delay without changing stamina.
    /// </summary>
    public override void ResetStaminaRegenDelay()
    {
        _staminaRegenDelay = GameManager.instance.gameSetupTable.StaminaRegenDelay;
    }

    public int GetSp()
    {
        return _sp;
    }

    /// <summary>
    /// Sphere count times unit size; for example 3 spheres of 100 give 300. IsUsableFatalState
    /// needs SP to equal this exactly.
    /// </summary>
    public override int GetMaxSp()
    {
        return characterData.playerStat.spSphereCount * GameManager.instance.gameSetupTable.SPUnitSize;
    }

    public float GetSpRatio()
    {
        if ( actorType == ActorType.GHOST )
            return 0f;

        return (float) _sp / (float) GetMaxSp();
    }

    /// <summary>
    /// Writes SP directly with no clamp; the HUD indicator is active only for a positive value.
    /// </summary>
    public void SetSp( int sp )
    {
        _sp = sp;

        if( MissionClearQuestHud.instance != null )
        {
            bool active = _sp != 0 && sp >= 0;
            MissionClearQuestHud.instance.SetUpdateArmySp( _id, active );
        }
    }

    /// <summary>
    /// A positive gain is raised by the passive SP bonus percent using integer division; for
    /// example 10 with a 25 bonus gives 10 + 250 / 100 = 12. Losses skip the bonus. The HUD shows
    /// SP active when it is nonzero and fever mode is off.
    /// </summary>
    public override void AddSP( int sp )
    {
        int spToAdd = sp;
        if( spToAdd > 0 && this.characterData.GetPassiveStatSpBonus() > 0 )
        {
            spToAdd += ( spToAdd * this.characterData.GetPassiveStatSpBonus() ) / 100;
        }

        _sp += spToAdd;
        _sp = Mathf.Clamp( _sp, 0, GetMaxSp() );

        if( MissionClearQuestHud.instance != null )
        {
            bool active = _sp != 0 && !statusEffect.IsFeverMode();
            MissionClearQuestHud.instance.SetUpdateArmySp( _id, active );
        }
    }

    /// <summary>
    /// One tick of the table's per-second SP regen, truncated with no carry; 15 per second gives 1
    /// per tick, so 10 per second is actually gained.
    /// </summary>
    protected int GetSPRegenPer100ms()
    {
        return (int)( GameManager.instance.gameSetupTable.PerSec_SpRegen * 0.1f );
    }

    /// <summary>
    /// With the skill-test flag, the configured special skill id is looked up directly. Otherwise
    /// the class's special skill with the highest skillLevel is used; on a tie the earlier entry
    /// wins, and an empty list gives null.
    /// </summary>
    public SpecialSkillData GetCurrentSpecialSkillData()
    {
        if ( GameTestProperty.bSkillTest )
        {
            return TableManager.instance.GetTable< SkillTable >().GetSpecialSkillData( characterData.classType, characterData.playerStat.specialSkillID );
        }
        else
        {
            List<SpecialSkillData> list = TableManager.instance.GetTable<SkillTable>().GetSpecialSkillDataList( characterData.classType );
            SpecialSkillData returnSpecialSkillData = null;
            for( var i = 0; i < list.Count; ++i )
            {
                if( returnSpecialSkillData == null || returnSpecialSkillData.skillLevel < list[ i ].skillLevel )
                {
                    returnSpecialSkillData =  list[ i ];
                }
            }

            return returnSpecialSkillData;
        }
    }

    /// <summary>
    /// Confusion or the disable-fatal effect blocks the fatal skill even when SP is full.
    /// </summary>
    public bool HasFatalBlockStatusEffect()
    {
        if ( ET_DisableFatalSkill.IsDisable( this ) )
            return true;

        if ( ET_Confuse.IsEnable( this ) == true )
            return true;

        return false;
    }

    /// <summary>
    /// An active charging effect always allows use, so charging can be released. Otherwise SP must
    /// be exactly full, no special action may be playing, and the actor must be alive.
    /// </summary>
    public bool IsUsableFatalState()
    {
        if ( ET_FatalSkillCharging.IsEnable( this ) )
            return true;

        if ( GetMaxSp() != GetSp() )
            return false;
        if ( IsPlayingSpecialAction() )
            return false;

        if ( dead )
            return false;

        return true;
    }

    /// <summary>
    /// Combined check: usable state first, then blocking status effects.
    /// </summary>
    public bool IsUsableFatalSkill()
    {
        if( !IsUsableFatalState() )
        {
            return false;
        }

        if( HasFatalBlockStatusEffect() )
        {
            return false;
        }
        
        return true;
    }

    /// <summary>
    /// Starts the fatal skill. A charging pause returns true before the usual checks, which cover
    /// special action, blocking effects and death; SP is not checked here, since IsUsableFatalState
    /// does that. Listed hampering effects are removed before the motion. A charging-type skill
    /// executes only when charging has not started yet. Otherwise a player in a mission-clear-quest
    /// controller plays the intro, and anyone else executes at once.
    /// </summary>
    public bool UseFatalSkill()
    {
        // 차징이라면 여기서 막고 호출
        if ( ET_FatalSkillCharging.CheckPause( this ) )
        {
            MissionClearQuestModeController missionClearQuestModeController = GameManager.instance.currentGameModeController as MissionClearQuestModeController;
            if( controllerType == CharacterControllerType.PLAYER && missionClearQuestModeController != null )
            {
                // 필살기 실행
                missionClearQuestModeController.PlayFatalIntroDirecting( this ); // 이부분에서 RealUseFatalSkill 호출
            }
            else
            {
                ExecuteFatalSkill(); // 무조건하도록 변경
            }
            return true;
        }

        if( IsPlayingSpecialAction() )
        {
            return false;
        }

        if( HasFatalBlockStatusEffect() )
        {
            return false;
        }

        if( dead )
        {
            return false;
        }

        // A null result means the skill table has no special skill for this class, so the attempt
        // fails with a log.
        SpecialSkillData specialSkillData = GetCurrentSpecialSkillData();
        if( specialSkillData == null )
        {
            GLog.Debug.LogError( "[" + characterData.classType + "]" + "  Fatal Skill is None. Please Setting on SkillTable [" + characterData.playerStat.specialSkillID + "]" );
            return false;
        }

        // 필살기 모션 진입 전 비정상상태 초기화 (big_은 제외)
        RemoveStatusEffectByEffectType<ET_Sleep>();
        RemoveStatusEffectByEffectType<ET_SetScreenBrightness>();
        RemoveStatusEffectByEffectType<ET_SetLockOnToOff>();
        RemoveStatusEffectByEffectType<ET_PermitToAttackParty>(); // 비전, 풍령혼이 타겟이 전부 아님
        RemoveStatusEffectByEffectType<ET_Hold>();
        RemoveStatusEffectByEffectType<ET_Freeze>();
        RemoveStatusEffectByEffectType<ET_DamageByTickAction>();
        RemoveStatusEffectByEffectType<ET_Provoke>();

        // 차징인 경우에는 인트로를 호출하면 안되는 로직기에 그래도
        if ( characterData.playerStat.specialSkillType == SpecialSkillType.Charging )
        {
            if ( ET_FatalSkillCharging.IsEnable( this ) == false )
            {
                ExecuteFatalSkill();
                return true;
            }
            else
            {
                return false;
            }
        }

        // 필살기 무조건 실행 (연출)
        MissionClearQuestModeController missionClearQuestModeController2 = GameManager.instance.currentGameModeController as MissionClearQuestModeController;
        if( controllerType == CharacterControllerType.PLAYER && missionClearQuestModeController2 != null )
        {
            missionClearQuestModeController2.PlayFatalIntroDirecting( this );
        }
        else
        {
            ExecuteFatalSkill();
        }
        return true;
    }

    /// <summary>
    /// Parses the special skill's aniKind once and caches it. Skill data must exist and its aniKind
    /// must name an ActionKind member, or Enum.Parse throws. Because the cache is shared with the
    /// nest variant, whichever getter runs first decides the cached value.
    /// </summary>
    public ActionKind GetSpecialSkillAniKind()
    {
        if ( _specialAniKind == ActionKind.LAST )
        {
            SpecialSkillData specialSkillData = GetCurrentSpecialSkillData();
            _specialAniKind = (ActionKind)System.Enum.Parse( typeof( ActionKind ), specialSkillData.aniKind );
            return _specialAniKind;
        }

        return _specialAniKind;
    }

    /// <summary>
    /// Same cached parse as GetSpecialSkillAniKind, but from introAniKind and through the same
    /// cache.
    /// </summary>
    public ActionKind GetSpecialSkillAniKindByNest()
    {
        if ( _specialAniKind == ActionKind.LAST )
        {
            SpecialSkillData specialSkillData = GetCurrentSpecialSkillData();
            _specialAniKind = (ActionKind)System.Enum.Parse( typeof( ActionKind ), specialSkillData.introAniKind );
            return _specialAniKind;
        }

        return _specialAniKind;
    }

    // 필살기 실행
    public void ExecuteFatalSkill()
    {
        // 차징인 경우에는 차징 관련 동작 호출
        if ( ET_FatalSkillCharging.IsEnable( this ) )
        {
            ET_FatalSkillCharging.ReleaseChargingAction( this );
            return;
        }

        actorController.SetTargetByKeyAction();

        ActionKind DAni = GetSpecialSkillAniKind();        
        if ( actorController.SetAnimation( DAni, 0 ) == ActorController.SetAnimationReturnType.ESETANI_SUCCESS )
        {
            _isSpecialActionPlaying = true;
            _specialActionKind = DAni;

            string statusEffectName = string.Format( "_SpecialSkillEffect_{0}", characterData.mainClassType.ToString() );
            statusEffect.ApplyStatusEffect( statusEffectName, this );
        }

        GameManager.instance.questManager.usingFatalSkillCount++;

        if ( controllerType == CharacterControllerType.PLAYER && MissionClearQuestHud.instance != null )
        {
            MissionClearQuestHud.instance.HidePlayerFatalSkillButton();
        }
    }

    public float feverTime
    {
        get { return _feverTime; }
        set { _feverTime = value; }
    }

    /// <summary>
    /// A Special-type buff ends the special action state and hands the fever time to the status
    /// effects. Players always take this path and also update HUD icons. SIMULATE actors in
    /// simulation mode only set fever time. Everyone else does this only while a special action is
    /// playing.
    /// </summary>
    public override void OnApplyStatusEffect( StatusEffectDataInfo statusEffectInfo, Actor applierActor, bool bSimulated = false)
    {
        base.OnApplyStatusEffect( statusEffectInfo, applierActor, bSimulated );

        if( controllerType == CharacterControllerType.PLAYER )
        {
            if ( statusEffectInfo.buffType == ActorStatusEffect.BuffType.Special )
            {
                _isSpecialActionPlaying = false;
                _specialActionKind = ActionKind.LAST;

	            statusEffect.SetFeverTime(feverTime);
            }

            if ( MissionClearQuestHud.instance != null )
            {
                MissionClearQuestHud.instance.AddStatusEffect( statusEffectInfo, actorController );
            }
        }
        else if( GameTestProperty.bSimulationMode && controllerType == CharacterControllerType.SIMULATE )
        {
            if( statusEffectInfo.buffType == ActorStatusEffect.BuffType.Special )
            {
                statusEffect.SetFeverTime( feverTime );
            }
        }
        // 여기는 되도록이면 쓰지 말자.
        // 빠른게 필살기가 적중된 순간이기 때문에 필살기 애니매이션이 재생이 안된 상태에서 다음 필살기가 꽂힐수 있다.
        // 그래서 넣은 거지만 이러한 버그가 나지 않도록 하는게 더 중요하다.
        // 테스트 해 본 결과. ET_HolySmite, ET_Shield_Hit에서 생긴 버그로 판단됨.
        // 일단 중복 스킬 허용을 막아야함.
        else if( _isSpecialActionPlaying && statusEffectInfo.buffType == ActorStatusEffect.BuffType.Special )
        {
            _isSpecialActionPlaying = false;
            _specialActionKind = ActionKind.LAST;

            statusEffect.SetFeverTime( feverTime );
        }
    }

    /// <summary>
    /// Only player actors refresh their HUD status icons when an effect is removed.
    /// </summary>
    public override void OnRemoveStatusEffect()
    {
        if ( controllerType == CharacterControllerType.PLAYER )
        {
            MissionClearQuestHud.instance.AddStatusEffect( actorController );   
        }
    }

    public override void SetPlayingSpecialAction( bool value )
    {
        _isSpecialActionPlaying = value;
    }

    public override bool IsPlayingSpecialAction()
    {
        return _isSpecialActionPlaying;
    }

    public override ActionKind GetCurrentSpecialAction()
    {
        return _specialActionKind;
    }


    // 7. Element type And Property ----------------------------------------------
    public override ElementalType GetElementalType()
    {
        return characterData.cachedMainWeaponElementalType;
    }
    public override bool IsEquipedElementalWeapon( ElementalType elementalType )
    {
        if ( elementalType == characterData.cachedMainWeaponElementalType )
            return true;

        return false;
    }

    // ========================================================================
    //
    // Stat Functions
    //
    // ========================================================================

    public override int GetIntStat( IntStatType statType, bool noBuff = false, Actor attackerActor = null, Actor defenderActor = null )
    {
        int statCode = (int)statType;
        if ( statCode < (int)IntStatType.StunGaugeValue )
        {
            if( noBuff )
            {
                return Mathf.RoundToInt( characterData.GetCachedIntStat( statType ) * ( characterData.GetCachedFloatStat( (FloatStatType)statCode ) + 1f ) );
            }

            return _statusEffect.GetModifiedStat( statType, characterData.GetCachedIntStat( statType ), characterData.GetCachedFloatStat( (FloatStatType)statCode ), attackerActor, defenderActor );
        }

        if ( noBuff )
        {
            return characterData.GetCachedIntStat( statType );
        }
        else
        {
	        return _statusEffect.GetModifiedStat( statType, characterData.GetCachedIntStat( statType ), 0, attackerActor, defenderActor );
        }
    }

    /// <summary>
    /// Cached float stat passed through the status-effect modifiers; there is no no-buff option
    /// here.
    /// </summary>
    public override float GetFloatStat( FloatStatType statType, Actor attackerActor = null, Actor defenderActor = null )
    {
        float baseValue = characterData.GetCachedFloatStat( statType );

        return _statusEffect.GetModifiedStat( statType, baseValue, attackerActor, defenderActor );
    }
    
    /// <summary>
    /// Reads the species bonus from a run of float stats starting at Attack_Beast: species value 1
    /// maps to Attack_Beast and value 3 to Attack_Beast + 2. Any positive bonus counts, and NONE is
    /// never countered.
    /// </summary>
    public override bool IsCounterSpeciesByClassType( MonsterSpecies species )
    {
        if ( species == MonsterSpecies.NONE )
            return false;

        if ( characterData.playerStat._floatStatType[ (int)FloatStatType.Attack_Beast + ( (int)species - 1 ) ] > 0f )
            return true;

        return false;
    }

    /// <summary>
    /// These accessors and the ones below return the lists cached in character data without copying
    /// or filtering.
    /// </summary>
    public override List< CachedTrustStatusEffect > GetPerHitStatusEffectList_Buff()
    {
        return characterData.GetCachedPerHitStatusEffectList_Buff();
    }
    public override List< CachedTrustStatusEffect > GetPerHitStatusEffectList_Debuff()
    {
        return characterData.GetCachedPerHitStatusEffectList_Debuff();
    }

    public override List< CachedTrustStatusEffect > GetPerKillStatusEffectList()
    {
        return characterData.GetCachedPerKillStatusEffectList();
    }

    public override List< CachedTrustStatusEffect > GetPerDamageStatusEffectList_Buff()
    {
        return characterData.GetCachedPerDamageStatusEffectList_Buff();
    }
    public override List< CachedTrustStatusEffect > GetPerDamageStatusEffectList_Debuff()
    {
        return characterData.GetCachedPerDamageStatusEffectList_Debuff();
    }

    public override List< CachedTrustStatusEffect > GetStunBreakStatusEffectList_Buff()
    {
        return characterData.GetCachedStunBreakStatusEffectList_Buff();
    }
    public override List< CachedTrustStatusEffect > GetStunBreakStatusEffectList_Debuff()
    {
        // This returns the stun-break debuff list from the stun-break cache.
        return characterData.GetCachedStunBreakStatusEffectList_Debuff();
    }

    public override List< CachedTrustStatusEffect > GetPartsBreakStatusEffectList_Buff()
    {
        return characterData.GetCachedPartsBreakStatusEffectList_Buff();
    }
    public override List< CachedTrustStatusEffect > GetPartsBreakStatusEffectList_Debuff()
    {
        return characterData.GetCachedPartsBreakStatusEffectList_Debuff();
    }

    public override List< string > GetPermanenStatusEffectList()
    {
        return characterData.GetCachedPermanenStatusEffectList();
    }

    public override List< CachedTrustValue > GetTrustCriticalRateList()
    {
        return characterData.GetCachedTrustCriticalRateList();
    }
    public override List< CachedTrustValue > GetTrustAddDamageRateList()
    {
        return characterData.GetCachedTrustAddDamageRateList();
    }
    public override List< CachedTrustCondition > GetTrustConditionList()
    {
        return characterData.GetCachedTrustConditionList();
    }

    /// <summary>
    /// Temporary ratios apply only to AttackScale and add to the cached option; for example a
    /// temporary 0.5 and a cached 0.2 give 0.7. With removeTemporarySkillOption the temporary entry
    /// is consumed by this read.
    /// </summary>
    public override float GetSkillOptionData( int baseSkillId, SkillOptionType skillOptionType, bool removeTemporarySkillOption = false )
    {
        float tmpSkillDamageRatio = 0.0f;

        if( skillOptionType == SkillOptionType.AttackScale && _temporarySkillDamageList != null && _temporarySkillDamageList.ContainsKey( baseSkillId ) )
        {
            tmpSkillDamageRatio = _temporarySkillDamageList[ baseSkillId ];

            if( removeTemporarySkillOption )
            {
                RemoveTemporarySkillOptionData( baseSkillId );
            }
        }

        return tmpSkillDamageRatio + characterData.GetCachedSkillOptionData( baseSkillId, skillOptionType );
    }

    /// <summary>
    /// A later call for the same skill replaces the ratio rather than adding to it.
    /// </summary>
    public override void SetTemporarySkillOptionData( int baseSkillId, float damageRatio )
    {
        if ( _temporarySkillDamageList == null )
        {
            _temporarySkillDamageList = new Dictionary< int, float >();
        }

        if( _temporarySkillDamageList.ContainsKey( baseSkillId ) )
        {
            _temporarySkillDamageList[ baseSkillId ] = damageRatio;
        }
        else
        {
            _temporarySkillDamageList.Add( baseSkillId, damageRatio );
        }
    }

    public override void RemoveTemporarySkillOptionData( int baseSkillId )
    {
        if( _temporarySkillDamageList != null && _temporarySkillDamageList.ContainsKey( baseSkillId ) )
        {
            _temporarySkillDamageList.Remove( baseSkillId );
        }
    }

    /// <summary>
    /// The regen timer is removed along with the base data so its callback stops once this actor is
    /// freed.
    /// </summary>
    public override void FreeData()
    {
        base.FreeData();

        TimerManager.instance.RemoveTimer( _per100msSecTimerId );
    }

    /// <summary>
    /// Ghosts move at a fixed speed of 5; other actors use the base speed adjusted by
    /// ET_AddRunSpeed.
    /// </summary>
    public override float GetMoveSpeed()
    {
        if ( actorType == ActorType.GHOST )
            return 5f;

        float baseSpeed = base.GetMoveSpeed();

        baseSpeed = ET_AddRunSpeed.GetModifyValue( this, baseSpeed );

        return baseSpeed;
    }

    public override void SetTargetRotation_Simulation( Quaternion inRot )
    {
        targetRotation = inRot;
    }
    public EquipData[] equipData
    {
        get { return _equipData; }
    }

    // ====================================================================
    // For Simulation
//===================================================================
    public static PlayerActor Create_Simulation( int teamId,
                                                CharacterKeyType guid, 
                                                string path,
                                                NestPartyInfo info )
    {
        // Simulation Mode 이기 때문에 사용할 CharacterClassType 
        // 는 설정된 ClassType의 MainClassType 를 사용. (CharacterKeyType 을 사용하지 않음)
        if ( info.classType == CharacterClassType.NONE)
        {
            GLog.Debug.LogError( "Main Character Class is NONE" );
            return null;
        }

        PlayerActor player = new PlayerActor();

        if ( player.SetPlayerStat_Simulation( guid, info.classType, info ) == false)
        {
            GLog.Debug.LogError( "PLAYER STAT NOT FIND!!  ID [" + info.guid + "]" );
            return null;
        }
        player.characterData.name = info.accountName;

        player.prefabPath = path;
        player.controllerType = CharacterControllerType.SIMULATE;
        player.InitActor( ActorType.ARMY );
        player.dontDestroyOnLoad = true;
        player.user_guid = info.user_guid;

        if ( player.actorAi == null )
        {
            player.actorAi = new ActorAi();
        }
        player.actorAi.SetAIActor( player );
        player.actorAi.DeactiveAI();

        GameManager.instance.currentGameModeController.teamManager.AddActor( teamId, player );

        // Ghost images are created only in mission-clear-quest and nest waiting room modes.
        if  ( GameManager.instance.currentGameMode == GameManager.GameMode.MISSION_CLEAR_QUEST ||
            GameManager.instance.currentGameMode == GameManager.GameMode.NEST_WAITTING_ROOM ) 
        {

            if ( player.actorController != null)
            {
                player.actorController.CreateGhostImage( string.Empty, 0, 0, Color.black, 0f, 0f );
            }
        }

        if ( MissionClearQuestHud.instance != null )
            MissionClearQuestHud.instance.AddTextBalloon( player, (string)info.user_guid );

        return player;
    }

    /// <summary>
    /// Lighter model setup for SIMULATE actors: the prefab comes from a loaded asset bundle or jRes
    /// depending on useBundleEquip. No NavMeshAgent is added, and the prefab data is not freed
    /// afterwards.
    /// </summary>
    private bool CreateActorControlle_Simulation()
    {
        // Create Character Model
        string prefabPath;
        if( string.IsNullOrEmpty( this.prefabPath ) )
        {
            // Basic Prefab name
            prefabPath = CharacterData.GetCharacterPrefabName( characterData.mainClassType );
        }

        else
            prefabPath = this.prefabPath;

        GameObject prefab = null;
        if ( GameManager.instance.useBundleEquip )
            prefab = ABDownloader.Instance.GetLoadedAsset<GameObject>( prefabPath );
        else
            prefab = jRes.LoadData<GameObject>( prefabPath, "None" );

        GameObject instance = GameObject.Instantiate( prefab ) as GameObject;
        GameUtility.ApplyLayer( instance, "Unit" );

        // Character3D 는 Instance 의 Transform 을 사용    -> actorController 내부의 transform 변수
        Transform transform = instance.transform;
        transform.name = prefab.name;
        transform.localScale = prefab.transform.localScale;

        actorController = transform.GetComponent<ActorController>();
        if ( actorController == null )
        {
            actorController = transform.gameObject.AddComponent<ActorController>();
        }

        actorController.actor = this;
        actorController.Restart();

        // 캐릭터 모델의 중심을 무게중심으로 잡기위해서 Character Controller 의 Center 를 강제로 Height 의 0.5f 로 조정함.
        Vector3 center = actorController.characterController.center;
        // For example a height of 2 gives a center y of 2 × 0.5 + 0.3 = 1.3.
        center.y = actorController.characterController.height * 0.5f + 0.3f;        // 에님식형의 바닥을 캐릭터의 바닥에 근접하게 맞추기 위해서 0.3f 를 추가로 높인다.
        actorController.characterController.center = center;

        actorController.prefabName = prefab.name;
        actorController.LoadData();
        // Same class-derived action depth as the regular controller setup.
        actorController.actionDepth = ( (int)characterData.classType ) % 100 - 1;

        if ( MissionClearQuestHud.instance != null && GameTestProperty.bSimulationMode == true
            && actorType != ActorType.GHOST )
        {
            MissionClearQuestHud.instance.AddPlayerName( this );
        }

        return true;
    }

    /// <summary>
    /// Per-frame update for simulated actors, skipped while the model is inactive. After the base
    /// update it eases rotation toward _targetRotation and steers toward _targetPosition, except
    /// when the camera is missing or in MISSION_CLEAR mode.
    /// </summary>
    private void Update_Simulation( float deltaTime )
    {
        if ( actorController == null || !actorController.gameObject.activeSelf )
            return;

        base.Update( deltaTime );

        // 방어 코드 (상태에 따른 카메라가 Mission Clear 상태이면 카메라 관련 방어 로직을 탄다.)
        if ( CameraController.camera3d == null )
            return;

        if ( CameraController.camera3d.cameraProperty.cameraType == CameraPropertyManager.CameraType.MISSION_CLEAR )
            return;

        if ( GameTestProperty.bSimulationMode && actorController != null )
        {
            // Uses Time.deltaTime rather than the deltaTime argument; at 60 fps the blend factor
            // is about 0.17 per frame.
            actorController.transform.rotation = Quaternion.Lerp( actorController.transform.rotation, _targetRotation, Time.deltaTime * 10f );

            Vector3 dir = _targetPosition - actorController.transform.position;

            // Within 0.1 on the XZ plane the move direction is zeroed, which stops jitter around
            // the target.
            if(GameUtility.DistanceXZ(targetPosition, actorController.transform.position) < 0.1f)
                dir = Vector3.zero;

            actorController.SetMoveDirection( dir );
        }
    }

    /// <summary>
    /// Simulation death handling: the HP gauge is updated first, and a dead player is marked dead
    /// with the restart UI scheduled after only 0.2 s in Quest mode. There is no switch to another
    /// character and no handling for team 1.
    /// </summary>
    public void EndDeadAnimation_Simulation()
    {
        MissionClearQuestHud missionClearQuestHud = MissionClearQuestHud.instance;
        if ( missionClearQuestHud == null || missionClearQuestHud.missionClearQuestModeController == null )
        {
            return;
        }

        missionClearQuestHud.SetUpdateArmyHp( _id, _hpRegenRate );

        if ( controllerType == CharacterControllerType.PLAYER )
        {
            missionClearQuestHud.ShowRestartUI( false );
            missionClearQuestHud.SetIgnoreRestartUI( true );

            missionClearQuestHud.missionClearQuestModeController.SetPlayerDead( true );

            if ( QuestManager.instance.GetMissionMode() == QuestManager.EMissionMode.Quest )
            {
                bool canRevive = QuestManager.instance.CanPlayerRevive();

                TimerManager.instance.AddTimer( TimerManager.TimerType.SCALED_TIMER, false, 0.2f, false, ShowRestartUI, canRevive );
            }
        }

        missionClearQuestHud.SetArmyInfo();
    }
}
