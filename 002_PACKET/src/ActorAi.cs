/*
 * Runs one actor's data-driven AI as a graph of nodes. SetAI loads the node table for an AI id,
 * builds one reusable command object per node type and one transition command per transition node.
 * Execute looks up a node by id, may let a transition redirect it, checks the animation and turn
 * gates, then hands the node to the command of its type and starts it. Each Update ticks
 * cooldowns, transitions and the running command, then follows finished states along the graph,
 * possibly several hops in one frame. Pausing, freezing, abnormal-status flags and attack
 * cooldowns limit what may run.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using GLog;
using Ai;

public class ActorAi
{
    #region FIELDS

    /// <summary>
    /// Seconds accumulated while the AI runs; Update adds deltaTime only after all of its early
    /// returns.
    /// </summary>
    private float activatedTime;
    private bool isPaused;
    /// <summary>
    /// Remaining seconds of a pause; Update counts it down only while the actor plays a combat-type
    /// action.
    /// </summary>
    private float pauseTime;

    /// <summary>
    /// Set when Execute redirects through a transition; it makes the delayed root start in
    /// CrtActiveAI skip itself until CrtIgnoreActiveAI clears it two frames later.
    /// </summary>
    private bool skipActiveAI = false;

    public string id = string.Empty;
    /// <summary>
    /// The command currently running; ChangeAICommand replaces it and ends the old one first.
    /// </summary>
    private AICommand _currentAiCommand;

    private bool isFreezed = false;
    /// <summary>
    /// Animation replayed while frozen; it stays LAST until FreezeAI sets it.
    /// </summary>
    private ActionKind freezeActionKind = ActionKind.LAST;

    public ActionKind    CommandAnimationKind = ActionKind.LAST;            //현재 실행되는 명령어의 액션
    protected   bool     bPlayTurnAni = false;

    public bool bChangedDataSet;
    public bool summonActorActiveAi;
    /// <summary>
    /// Counts extra ExecuteCheck passes within one Update; it is reset every frame and capped at
    /// 15.
    /// </summary>
    private int m_executeCheckCount;

    // AiDataSet: AI ID: id로 정의되는 각각의 AI 제어데이터를 Dictionary<int,BaseAiData> 형식으로 저장함.
    // id값 -1은 스탈트업 AI, 0은 Root AI이며 모든 몬스터는 이 3가지 Command가 디폴트로 존재
    public Dictionary<string, Dictionary<int, BaseAiData>> aiDataSet = new Dictionary<string, Dictionary<int, BaseAiData>>();

    /// <summary>
    /// Node table of the current AI id. It is null when id is empty or its set was never loaded,
    /// and IsActive and Execute treat null as having no AI.
    /// </summary>
    public Dictionary<int, BaseAiData> aiDataList
    {
        get
        {
            Dictionary<int, BaseAiData> resultList = null;
            if (string.IsNullOrEmpty(id) == false && aiDataSet.TryGetValue(id, out resultList))
            {
                return resultList;
            }
            return null;
        }
    }

    /// <summary>
    /// Running cooldowns. An entry is removed once its time drops below zero, and Attack refuses
    /// data that still has a matching entry.
    /// </summary>
    private List<AICool> m_CoolList = new List<AICool>();

    // AI Data Container에 Ai command 객체를 배치해두었다가 불러다 씀.
    public Dictionary< AiDataType, AICommand > aiCommandContainer = new Dictionary<AiDataType, AICommand>();
    #endregion

    #region PROPERTY
    public Actor actor
    {
        get;
        private set;
    }
    
    public bool active
    {
        get;
        set;
    }

    public TargetType executeTargetType
    {
        get;
        private set;
    }

    public AiType aiType
    {
        get;
        private set;
    }

    public bool aiEvade
    {
        get;
        private set;
    }

    public AICommand currentAiCommand
    {
        get
        {
            return _currentAiCommand;
        }
    }

    public bool mbPlayTurnAni
    {
        get { return this.bPlayTurnAni; }
    }
    #endregion

    /// <summary>
    /// One transition command per TransitionAiData of the loaded set. Each is ticked in every
    /// Update and consulted by Execute and CheckTransitionCommand.
    /// </summary>
    private List<AICommand_Transition> _transitionAiList = new List<AICommand_Transition>();

    #region PUBLIC METHODS

    /// <summary>
    /// AiDataContainer에 AiCommand 객체를 배치함.
    /// BaseAiData - 각종 파라메터 정보
    /// BaseAiCommand - 해당 AI 커맨드 구현
    /// </summary>
    protected virtual void CreateAICommandContainer()
    {
        // Clearing first matters because Dictionary.Add throws on a duplicate key, so a second
        // call would otherwise fail on the first type.
        if (aiCommandContainer.Count != 0)
        {
            aiCommandContainer.Clear();
        }

        AddAiContainer<AICommandRoot>();
        AddAiContainer<AICommandTarget>();
        AddAiContainer<AICommandRoam>();
        AddAiContainer<AICommandTracking>();
        AddAiContainer<AICommandSiege>();
        AddAiContainer<AICommandAttack>();
        AddAiContainer<AICommandExecuteRandom>();
        AddAiContainer<AICommandExecuteAnimation>();
        AddAiContainer<AICommandVariable>();
        AddAiContainer<AICommandStack>();
        AddAiContainer<AICommandSwitch>();
        AddAiContainer<AICommandChangeAi>();
        AddAiContainer<AICommandDisplay>();
        AddAiContainer<AICommandInteraction>();
        AddAiContainer<AICommandZoneStack>();
        AddAiContainer<AICommandZoneSwitch>();
    }

    /// <summary>
    /// CreateAICommandContainer의 특화된 함수입니다.
    /// AICommand의 T를 생성하여 aiCommandContainer 에 저장합니다.
    /// </summary>
    protected void AddAiContainer<T>() where T : AICommand, new()
    {
        // Each type is instantiated once and InitCommand receives the actor, so actor must be set
        // before this runs, as SetAI does.
        var aiCommand = new T();
        aiCommand.InitCommand(actor);
        // The key is the type that the command reports from InitCommand, so two command classes
        // reporting the same type would throw here.
        aiCommandContainer.Add(aiCommand.aiDataType, aiCommand);
    }

    public T GetAiCommand<T>(AiDataType type) where T : AICommand
    {
        // Throws KeyNotFoundException for an unregistered type and InvalidCastException when T
        // does not match the stored command.
        return (T)aiCommandContainer[type];
    }
    
    public void Update(float deltaTime)
    {
        // While a cutscene plays in simulation mode the AI does nothing at all, so cooldowns and
        // pause time stand still too.
        if(GameTestProperty.bSimulationMode && null != CameraController.camera3d && true == CameraController.camera3d.IsPlayingCutScene()) { return; }

        if (isPaused) 
        {
            // Example: with AI_RESUME_TIME at 2 and 0.5 s frames, four combat frames bring
            // pauseTime to exactly 0. The fifth makes it negative and resumes the AI.
            if(ActionType.COMBAT == GameResource.AniKind2AniType(actor.actorController.GetAction().aniKind) )
                pauseTime -= deltaTime;

            if (pauseTime < 0f)
            {
                isPaused = false;
                ActiveAI();
            }

            // A paused AI returns here every frame, so nothing below runs while paused, cooldowns
            // included.
            return;
        }
		if (!IsActive())
		{
			return;
		}

        // During summon and appear actions the AI holds still, and neither time nor cooldowns
        // advance.
        switch (actor.actorController.actionType)
        {
            case ActionType.SUMMON:
            case ActionType.APPEAR:
                return;
        }

        activatedTime += deltaTime;

        // COOL TIME
        for (int i = m_CoolList.Count - 1; i >= 0; --i)
        {
            m_CoolList[i].coolTime -= deltaTime;
            if (m_CoolList[i].coolTime < 0f)
            {
                m_CoolList.RemoveAt(i);
            }
        }

        // Transitions are ticked before the current command, so their state is fresh when Execute
        // consults them in this frame.
        for (int i = 0; i < _transitionAiList.Count; ++i)
        {
            _transitionAiList[i].UpdateCommand(deltaTime);
        }

        if (_currentAiCommand != null)
        {
            int currentAiID = _currentAiCommand.aiData.id;  // Update 전의 ID 를 저장해 둔다.
            // Records node ids reached this frame; a repeat stops the loop, so a cycle in the
            // graph cannot spin forever.
            Dictionary<int, int> echoLossChecker = new Dictionary<int, int>();

            // Update Current Command 
            if (_currentAiCommand.aiData.currentAiState == AiState.Running)
            {
                // Only a running command is ticked; a finished one waits for ExecuteCheck to act
                // on its state.
                _currentAiCommand.UpdateCommand(deltaTime);
            }

            //execute next command
            ExecuteCheck();
 
            // Example: the command moves from node 3 to 5, so 5 is recorded and checked again. If
            // that leads back to 3, 3 is recorded as well, and the next move to 5 stops the loop
            // because 5 is already recorded. The loop also stops when the id stays the same or
            // after 15 passes.
            const int LOOP_MAX = 15;
            m_executeCheckCount = 0;

            // Record ID  → _currentAiCommand.aiData.id is changed in executeCheck
            while(LOOP_MAX > m_executeCheckCount && ( currentAiID != _currentAiCommand.aiData.id && echoLossChecker.ContainsKey(_currentAiCommand.aiData.id) == false))
            {
                echoLossChecker.Add(_currentAiCommand.aiData.id, _currentAiCommand.aiData.id);
                currentAiID = _currentAiCommand.aiData.id;

                ExecuteCheck();
                m_executeCheckCount++;
            }
        }
    }

    private void ExecuteCheck()
    {
        if (_currentAiCommand != null)
        {
            // While frozen, no state is acted on, and the command keeps its state until FreezeAI
            // releases it.
            if (isFreezed)
            {
                // The freeze animation is restarted only when the command is not running and
                // another animation plays, so a running command's animation is not overridden.
                if (_currentAiCommand.aiData.currentAiState != AiState.Running &&
                    freezeActionKind != actor.actorController.GetAction().aniKind)
                {
                    actor.actorController.SetAnimation(freezeActionKind, 0, 0.1f, 0);
                }

                return;
            }

            // Success, failure and transition are handled by the command itself. Target selection
            // and being hit jump through fixed connection slots of root node 0.
            switch (_currentAiCommand.aiData.currentAiState)
            {
                case AiState.Running:
                    break;
                case AiState.Success:
                    _currentAiCommand.ExecuteSuccess();
                    break;
                case AiState.Failure:
                    _currentAiCommand.ExecuteFailure();
                    break;
                case AiState.Transition:
                    _currentAiCommand.ExecuteTransition();
                    break;
                case AiState.SelectTarget:
                    // Slot 5 of the root's connections is the target-selection node; the indexer
                    // throws if the root has fewer than six connections.
                    Execute(aiDataList[0].connections[5]);
                    break;
                case AiState.BeHit:
                    // Slot 6 is used only when it exists and is not -1; otherwise root node 0 runs
                    // again.
                    if (aiDataList[0].connections.Count >= 7 && aiDataList[0].connections[6] > -1)
                    {
                        Execute(aiDataList[0].connections[6]);
                    }
                    else
                    {
                        Execute(0);
                    }
                    break;
                default:
                    // Any other state restarts from the root node.
                    Execute(0);
                    break;
            }
        }
    }

    public AiState ChangeAICommand(AiDataType inNextCommandType)
    {
        // The lookup happens before the old command is ended, so an unknown type throws
        // KeyNotFoundException and leaves the current command untouched.
        AICommand nextAiCommand = aiCommandContainer[inNextCommandType];

        if (_currentAiCommand != null)
        {
            _currentAiCommand.EndCommand();
        }

        _currentAiCommand = nextAiCommand;
        // The result is whatever state the new command reports on start, for example Success for a
        // command that finishes immediately.
        return _currentAiCommand.StartCommand();
    }

    public void StopCommand()
    {
        // Ends the command but keeps it as current, so later checks still see its last state.
        if (_currentAiCommand != null)
        {
            _currentAiCommand.EndCommand();
        }
    }

    public bool IsPaused()
    {
        return isPaused;
    }

    public void PauseAI()
    {
        if (!isPaused)
        {
            isPaused = true;
            // Deactivates without clearing the target, so the AI resumes against the same target.
            DeactiveAI(false);
        }

        // Set on every call, so pausing an AI that is already paused restarts the countdown.
        pauseTime = GameManager.instance.gameSetupTable.AI_RESUME_TIME;
    }

    public void RemovePause()
    {
        // Only clears the flag; unlike the countdown in Update, it does not call ActiveAI.
        isPaused = false;
    }

    public bool IsFreezed()
    {
        return isFreezed;
    }

    public ActionKind GetFreezeActionKind()
    {
        return freezeActionKind;
    }

    public void FreezeAI(bool isFreeze, ActionKind freezeAction = ActionKind.IDLE)
    {
        // Both values are set together, so even passing false overwrites the stored animation with
        // freezeAction.
        isFreezed = isFreeze;
        freezeActionKind = freezeAction;
    }

    public bool IsActive()
    {
        // Without a loaded node table the AI counts as inactive even when active is true.
        if (aiDataList == null)
        {
            return false;
        }

        return active;
    }

    public void SetAIActor(Actor actor)
    {
        // Sets only the actor and the defaults. No id, node table or command container is loaded,
        // so IsActive stays false until SetAI runs.
        this.actor = actor;
        aiType = AiType.Basic;
        aiEvade = false;
    }

    public void SetAI(Actor actor, string id)
    {
        this.id = id;
        this.actor = actor;
        aiType = AiType.Basic;
        aiEvade = false;

        // The data set loads before the container is built. The actor is already assigned, so both
        // the transition commands and the container commands receive it.
        AddAiDataset(this.id);
        CreateAICommandContainer();
    }

    public void SetAiType(AiType aiType)
    {
        this.aiType = aiType;
        // Restarts from the root with the animation gate cleared, so the new type takes effect at
        // once.
        Execute(0, true);
    }

    public void SetAiEvade(bool isEvade)
    {
        aiEvade = isEvade;

        if (aiEvade)
        {
            // Only turning evasion on restarts the root; turning it off waits for the graph's next
            // normal step.
            Execute(0, true);
        }
    }
    
    /// <summary>
    /// ActorAi에 지정된 AI Id의 AiDataList를 추가함.
    /// </summary>
    public void AddAiDataset(string id)
    {
		if (!aiDataSet.ContainsKey(id))
		{
			// Each table is loaded once and kept, so switching back to an earlier AI id reuses its
			// table.
			aiDataSet.Add(id, GameResource.GetAi(this.id));
		}

        // Transition commands are rebuilt for this id on every call, also when its set was
        // loaded earlier, so those of the previous AI do not stay active.
        _transitionAiList = new List<AICommand_Transition>();
        Dictionary<int, BaseAiData>.Enumerator enumerator = aiDataSet[id].GetEnumerator();
        while (enumerator.MoveNext())
        {
            TransitionAiData transitionData = enumerator.Current.Value as TransitionAiData;
            if (transitionData != null)
            {
                AICommand_Transition commandTransition = new AICommand_Transition();
                // Each transition node gets its own command object, unlike other nodes, which
                // share one command per type.
                commandTransition.InitCommand(actor);
                commandTransition.aiData = transitionData;
                _transitionAiList.Add(commandTransition);
            }
        }
    }

    public void ActiveAI()
    {
        // Each guard returns without touching active, so a blocked call leaves the AI as it was.
        if (aiDataList == null)
            return;

        if (actor == null)
            return;

        if (null == actor.actorController)
            return;

        if (false == actor.actorController.gameObject.activeSelf)
            return;

        if (GameTestProperty.bSimulationMode
        && actor.controllerType == CharacterControllerType.SIMULATE)
            return;

        if(GameManager.instance.currentGameMode == GameManager.GameMode.MISSION_CLEAR_QUEST &&
            QuestManager.instance != null && QuestManager.instance.isMissionEnd)
            return;

        // Clearing the pause here means ActiveAI also ends a pause early.
        active = true;
        isPaused = false;
        // The coroutine runs on the actor's controller, and the root is executed one frame later.
        actor.actorController.StartCoroutine(CrtActiveAI());
    }

    IEnumerator CrtActiveAI()
    {
        // After the one-frame wait the flags are checked again, so a DeactiveAI, PauseAI or
        // transition redirect in between cancels the start.
        yield return null;

        if(active && !isPaused && !skipActiveAI)
        {
            ResetCommandAnimation();
            Execute(0);
        }
    }

    public void DeactiveAI(bool setTargetNull = true)
    {
        // The early return also skips clearing the target, even when setTargetNull is true.
        if (!active)
        {
            return;
        }

        active = false;
        // Ending the command and opening the animation gate keep a later Execute from being
        // blocked by a stale CommandAnimationKind.
        StopCommand();
        ResetCommandAnimation();

        if (setTargetNull)
        {
            actor.SetTargetActor(null);
        }
    }

    #region CONTROL FUNCTIONS
    public void ResetAI()
    {
        ResetCommandAnimation();

        var iter = aiCommandContainer.GetEnumerator();
        while (iter.MoveNext())
        {
            // Re-initialises every shared command with the current actor; the current command
            // reference and the node table are left as they are.
            iter.Current.Value.InitCommand(actor);
        }
    }

    /// <summary>
    /// AI에 타겟이 죽었을 때 호출
    /// 몬스터의 state machine 함수를 참고한 사례.
    /// </summary>
    public void TargetDied()
	{
		if (_currentAiCommand != null)
		{
			// Forwarded only to the current command; nothing happens when there is none.
			_currentAiCommand.TargetDied();
		}
	}

	public void OnPlayHit( Actor attackerActor )
	{
		List<AiTransitionData> trList = null;
		// Hits are checked against transitions only while active and running one of these five
		// node types; other types give no list here.
		if (active && _currentAiCommand != null)
		{
			switch (_currentAiCommand.aiDataType)
			{
			case AiDataType.RoamAiData:
				// The cast matches because ActiveAIData hands a node only to the command
				// registered under that node's dataType.
				trList = ((RoamAiData)_currentAiCommand.aiData).trList;
				break;
			case AiDataType.TrackingAiData:
				trList = ((TrackingAiData) _currentAiCommand.aiData).trList;
				break;
			case AiDataType.SiegeAiData:
				trList = ((SiegeAiData)_currentAiCommand.aiData).trList;
				break;
			case AiDataType.AttackAiData:
				trList = ((AttackAiData)_currentAiCommand.aiData).trList;
				break;
			case AiDataType.AnimationAiData:
				trList = ((AnimationAiData)_currentAiCommand.aiData).trList;
				break;
			}
		}
		if (trList != null)
		{
            // The key joins the attacker's identity and its current action with no separator: a
            // player's class then action, or any other actor's monster id then action.
            switch(attackerActor.actorType)
            {
                case ActorType.PLAYER:
                    _currentAiCommand.CheckTransitionHit(trList, string.Format("{0}{1}", (attackerActor as PlayerActor).GetCharacterClass(), attackerActor.actorController.actionKind));
                    break;
                default:
                    _currentAiCommand.CheckTransitionHit(trList, string.Format("{0}{1}", attackerActor.GetMonsterId(), attackerActor.actorController.actionKind));
                    break;
            }
		}
	}

    /// <summary>
    /// 현재 명령어에 액션이 실행되고 있는가?
    /// </summary>
    public bool IsPlayingCommandAnimation()
    {
        // LAST means no command animation; any other value makes IsAbleActiveAIData refuse new
        // nodes.
        if (CommandAnimationKind != ActionKind.LAST)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 명령의 실행은 commandAnimation이 끝나지 않으면 종료되지 않는다.
    /// </summary>
    public void SetPlayingHitAction(bool bPlay)
    {
        // With true, the current command is told about the hit, and the turn and animation gates
        // are then cleared below.
        if (bPlay)
        {
            if (_currentAiCommand != null)
            {
                _currentAiCommand.SetPlayingHitAction();
            }
        }
        else if (_currentAiCommand == null && aiDataList != null)
        {
            // With false and no current command, the hit-reaction node in root slot 6 runs if set,
            // otherwise the root; this path returns without clearing the gates.
            if (aiDataList.ContainsKey(0) && aiDataList[0].connections.Count >= 7 && aiDataList[0].connections[6] > -1)
            {
                Execute(aiDataList[0].connections[6]);
            }
            else
            {
                Execute(0);
            }

            return;
        }

        // Reached with true, or with false while a command exists; both paths clear the turn flag
        // and the command animation.
        SetPlayTurnAni(false);
        ResetCommandAnimation();
    }

    /// <summary>
    /// 액터의 상태 / 커맨드 실행 명령어를 리셋한다.
    /// </summary>
    public void ResetCommandAnimation()
    {
        // LAST is the idle marker checked by IsPlayingCommandAnimation and IsAbleActiveAIData.
        CommandAnimationKind = ActionKind.LAST;
    }

    public void SetPlayTurnAni(bool bPlay)
    {
        this.bPlayTurnAni = bPlay;
    }

    public void AddCoolTime(AICool cool)
    {
        // Duplicates are allowed, and Attack stays blocked while any matching entry remains.
        m_CoolList.Add(cool);
    }

    public void ReservationExecute( int inID )
    {
        // Only stores the id on the root command; the cast throws if no root command is
        // registered.
        AICommandRoot root = (AICommandRoot)aiCommandContainer[AiDataType.RootAiData];
        root.reservationAiID = inID;
    }
    #endregion

    #region INNER LOGIC - AI DATA SET
    /// <summary>
    /// 호출부 : Execute(int inID)
    ///          ㄴ< ChangeAICommand(AiDataType type)
    ///              ㄴ< AICommandExecute[ Root, Target, Trace.. ]
    /// 
    /// 변경사항 : 현재 실행하려는 inID의 aiData가 roam, tracking, siege, attack 등일 때
    ///            아직 실행되지 않은 transition들 donotkick 상태에 도달하지 않은 것들을 순회하면서
    ///            비비고 들어가려는 transition의 aiData가 있는지 체크함.
    ///               ㄴ 있으면 중단하고 inID 바꿈.
    /// </summary>
    public void Execute(int inID, bool unconditionalExecute = false)
    {
        // An inactive AI ignores every execute request, unconditional ones included.
        if (!IsActive() || aiDataList == null)
        {
            return;
        }

        //check transition change command
        //update for our team AI
        if (aiDataList.ContainsKey(inID))
        {
            // Before entering an action node, the first transition that reports an end-action
            // target replaces inID. Example: Execute(4) on an attack node, with a transition
            // returning 9, runs node 9 instead.
            switch (aiDataList[inID].dataType)
            {
                case AiDataType.RoamAiData:
                case AiDataType.TrackingAiData:
                case AiDataType.SiegeAiData:
                case AiDataType.AttackAiData:
                case AiDataType.AnimationAiData:
                    {
                        for (int i = 0; i < _transitionAiList.Count; ++i)
                        {
                            int result = _transitionAiList[i].CheckEndActionTransition();
                            if (result > -1)
                            {
                                GLog.Debug.Log("Execute AI ID Changed: " + inID + " to " + result);
                                inID = result;
                                // Blocks the delayed root start of a pending ActiveAI, so it does
                                // not override the redirected node.
                                skipActiveAI = true;
                                actor.actorController.StartCoroutine(CrtIgnoreActiveAI());
                                break;
                            }
                        }
                        break;
                    }
            }
        }

        // Unknown ids are ignored, including a redirect target missing from the table.
        if (!aiDataList.ContainsKey(inID))
        {
            return;
        }

        if (unconditionalExecute)
        {
            // Clearing the command animation lets the node pass that gate; the turn-animation gate
            // still applies.
            ResetCommandAnimation();
        }

        // Returns false when the gates refuse, and the node is then simply not run.
        if (ActiveAIData(aiDataList[inID]))
        {
        }
    }

    IEnumerator CrtIgnoreActiveAI()
    {
        // Waiting two frames outlasts the one-frame wait of a CrtActiveAI started in the same
        // frame.
        yield return null;
        yield return null;       
        skipActiveAI = false;
    }

    public void CheckTransitionCommand(string commandString)
    {
        for (int i = 0; i < _transitionAiList.Count; ++i)
        {
            // Stops at the first transition that accepts the command string.
            if (_transitionAiList[i].CheckTransitionCommand(commandString))
            {
                break;
            }
        }
    }

    /// <summary>
    /// AI데이터 중 루트 커맨드의 공격대상 액터를 하드코딩된 다른 행동으로 변경함 -> 영웅 잡몹
    /// </summary>
    public void ExecuteAndChangeRootToEnemyID( int inID )
    {
        if (!aiDataList.ContainsKey(inID))
        {
            string currentCommandIDString =
                _currentAiCommand == null || _currentAiCommand.aiData == null
                ? "null"
                : _currentAiCommand.aiData.id.ToString();

            GLog.Debug.LogError(string.Format("ERROR AI ID {0} is not found! Caller={1}, actor={2}, id={3}"
                , inID, currentCommandIDString, actor.actorController.gameObject.name, id));
        }

        RootAiData rootAi = aiDataList[0]as RootAiData;
        
        // Rewrites slot 1 of the root's connections in the table kept in aiDataSet, so the change
        // persists for later root runs of this AI id; the root is then restarted unconditionally.
        rootAi.connections[1] = inID; //킬시그널
        rootAi.connectionEnemyChanged = true;

        Execute(0, true);

    }


    #endregion

    public void SetExecuteTargetType(TargetType targetType)
    {
        executeTargetType = targetType;
    }

    public enum EAIABNORMAL_STATUS
    {
        /// <summary>
        /// Flags combine bitwise. The initial value has the None bit set, and Push and Pop change
        /// only the bits they are given.
        /// </summary>
        AIAbStatus_None         = 1 << 0,
        AIAbStatus_Bind         = 1 << 1,       // 구속
        AIAbStatus_Freeze       = 1 << 2,       // 경직
        AIAbStatus_TrackingHold = 1 << 3,       // 추격대기
        AIAbStatus_AirBorne     = 1 << 4,       // 속박 

        AIAbStatus_All          = 1 << 9,       // AI비활성화
    }; 

    private EAIABNORMAL_STATUS m_AbStatus = EAIABNORMAL_STATUS.AIAbStatus_None;

    public EAIABNORMAL_STATUS PushAbnormalStatus(EAIABNORMAL_STATUS inStatus)
    {
        // Example: starting from None (1), pushing Bind (2) gives 3, and popping Bind afterwards
        // gives 1 again.
        EAIABNORMAL_STATUS ret = m_AbStatus |= inStatus;
        return ret;
    }

    public EAIABNORMAL_STATUS PopAbnormalStatus(EAIABNORMAL_STATUS inStatus)
    {
        EAIABNORMAL_STATUS ret = m_AbStatus &= ~inStatus;
        return ret;
    }

    public bool IsInAbnomalStatus(EAIABNORMAL_STATUS inStatus)
    {
        // True if any of the given bits is set, so a combined mask asks whether any of them
        // applies.
        if( (m_AbStatus & inStatus) != 0)
            return true;

        return false;
    }

    public bool OnAnimationCompleteAI(ActionKind inEndAni)
    {
        if (actor == null || actor.dead)
        {
            return false;
        }

        if (isFreezed)
        {
            // A frozen actor replays its freeze animation whenever any animation ends.
            actor.actorController.SetAnimation(freezeActionKind, 0, 0.1f, 0);
        }

        if(summonActorActiveAi == true)
        {
            // One-shot: the first animation to complete after a summon starts the AI and consumes
            // the flag.
            summonActorActiveAi = false;
            ActiveAI();
            return false;
        }

        if (!active)
        {
            return false;
        }

        if (_currentAiCommand == null)
        {
            return false;
        }

        //한대 맞았으면 그냥 리턴
        bool bHitActionPlayed = _currentAiCommand.OnAnimationComplete(inEndAni);
        // While a turn animation plays, this reports true even if the command played no hit
        // action; the command has still been notified.
        if( bPlayTurnAni == true )
            return true;

 
        return bHitActionPlayed;
    }
    #endregion

    #region INTERNAL LOGIC - COOL CHECK

    /// <summary>
    /// AI 데이터 중 어택 데이터의 실행 가능 여부를 체크한다.
    /// [ment] : 140430. 어택Ai의 쿨타임관련 코드. AICommandAttack 의 Attack(BaseAiData inData) 에서 호출함.
    /// </summary>
    public bool Attack(AttackAiData inData)
    {
        //공통 쿨타임 그룹이 있으면 해당 그룹의 쿨이 돌지 않았는지 체크
        if (inData.coolTimeGroup > 0)
        {
            // With a group, any running entry of the same group blocks, whichever attack created
            // it.
            for (int i = 0; i < m_CoolList.Count; ++i)
            {
                if (m_CoolList[i].coolTimeGroup == inData.coolTimeGroup)
                {
                    return false;
                }
            }

        }
        else
        {
            //해당 ID 자체의 쿨이 돌지 않았는지 체크
            for (int i = 0; i < m_CoolList.Count; ++i)
            {
                // Without a group, only an entry holding this same node id blocks; entries must
                // have non-null attackData here.
                if (m_CoolList[i].attackData.id == inData.id)
                {
                    return false;
                }
            }
        }

        return true;
    }
    #endregion

    public void SetRoamChangeStartPosition(bool change)
    {
        // Applies to every roam node of the current AI id.
        foreach(BaseAiData data in aiDataList.Values)
        {
            RoamAiData roam = data as RoamAiData;
            if (roam != null)
            {
                roam.changeStartPosition = change;
            }
        }
    }

    public void SetCommandAnimationKind(ActionKind actionKind)
    {
        CommandAnimationKind = actionKind;
    }

    #region INTERNAL LOGIC

    /// <summary>
    /// AI 데이터 리스트의 액티브 가능 여부를 체크한다.
    /// </summary>
    private bool IsAbleActiveAIData(BaseAiData inData)
    {
        // Only two node types are decided by type: a Forget target search passes at once and skips
        // the gates below, and an attack is refused during a hit reaction. All other types fall
        // through to the shared gates.
        switch (inData.dataType)
        {
            case AiDataType.RootAiData:
            case AiDataType.RoamAiData:
                break;
            case AiDataType.TargetAiData:
                if (((TargetAiData)inData).findCondition == FindCondition.Forget)
                    return true;
                break;
            case AiDataType.TrackingAiData:
            case AiDataType.SiegeAiData:
                break;
            case AiDataType.AttackAiData:
                if (actor.actorController.playingHitAction) //reaction(passive) AI 함수에 따로 체크시키지 않고, Attack이 들어갈 경우만 체크함
                    return false;
                break;
            case AiDataType.VariableAiData:
            case AiDataType.RandomAiData:
            case AiDataType.AnimationAiData:
            case AiDataType.StackAiData:
            case AiDataType.SwitchAIData:
            case AiDataType.ChangeAiData:
            case AiDataType.DisplayAiData:
            case AiDataType.TransitionAiData:
            case AiDataType.ZoneStackAiData:
            case AiDataType.ZoneSwitchAiData:
                break;
        }

        // A command animation still in progress, or a turn animation, blocks new nodes.
        if (CommandAnimationKind != ActionKind.LAST)
        {
            return false;
        }

        if( bPlayTurnAni == true )
        {
            return false;
        }

        return true;
    }

    private bool ActiveAIData(BaseAiData inData)
    {
        if (!IsAbleActiveAIData(inData))
        {
            return false;
        }

        if (aiCommandContainer.ContainsKey(inData.dataType))
        {
            // The shared command of this type receives the node's data, replacing what it held
            // before.
            aiCommandContainer[inData.dataType].aiData = inData;
        }
        else
        {
            GLog.Debug.LogError(inData.dataType.ToString() + "의 구현이 필요합니다.");
        }
        // The command starts even if it finishes immediately; ExecuteCheck in Update then moves on
        // from its state.
        ChangeAICommand(inData.dataType);
        return true;
    }
    #endregion

    
    public float GetAiSpeedRate()
    {
        // 1 means normal speed when no command runs.
        if (currentAiCommand == null)
            return 1f;

        return _currentAiCommand.GetMoveSpeedRate();
    }
}
