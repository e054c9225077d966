/*
 * Drives one monster in battle: it builds pooled monster instances, hands them out again, and
 * recycles them, then answers stat, HP and stun queries from the instance's MonsterStat and status
 * effects. CreatePool loads the model through InitActor and CreateActorController and attaches an
 * AI. Create or CreateSimulationMonster takes an instance from MonsterSpawnManager, re-initialises
 * it and adds it to a team. PrepareForReuse deactivates it and sets readyToReuse, which
 * IsReadyToReuse checks. While alive, SetTargetActor spreads a new target to the monster's spawn
 * group and linked groups, PlayHit feeds the HUD and action analysis, and a 0.1 s timer refills
 * the stun gauge until EnterDeadAnimation removes it and spawns drop effects.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// MonsterActor
/// 
/// Description
/// - MonsterActor : 두 종류의 Actor 종류 중에서 몬스터를 콘트롤 하게 되는 Actor
/// </summary>
public class MonsterActor : Actor
{
#region Properties.

	/// <summary>
	/// Gets a value indicating whether custom animation is exist by monster. (check by Action Data info)
	/// </summary>
	/// <example>If monster has custom animation, it will be random custom animation.</example>
	/// <value><c>true</c> if has custom animation; otherwise, <c>false</c>.</value>
	public bool hasCustomAnimation;

	/// <summary>
	/// 몬스터 고유 id
	/// </summary>
	private string _monsterId;

	private int _triggerId;

	private int _spawnedMissionId;

	/// <summary>
	/// Current stun gauge. InitStat fills it from monsterStat.stunGaugeValue, and SetStun and
	/// AddStun keep it clamped to 0..GetMaxStunValue().
	/// </summary>
	private float _stunValue;
#endregion

#region Monster Star load by Xml

	/// <summary>
	/// Actor Stat for Monster.
	/// </summary>
	public MonsterStat monsterStat { get; protected set; }

	/// <summary>
	/// Monster default custom AI
	/// </summary>
	public string monsterCustomAi { get; protected set; }

	/// <summary>
	/// Monster default custom Ani
	/// </summary>
	public string monsterCustomAnimation { get; protected set; }

	/// <summary>
	/// Pool 에서 반환될 때 어떤 Action으로 시작할 지 결정, 지정되어 있지 않은 경우 LAST
	/// </summary>
	public ActionKind customActionKind = ActionKind.LAST;

	/// <summary>
	/// unique id of Monster
	/// </summary>
	public string monsterId
	{
		get
		{
			return _monsterId;
		}
		set
		{
			_monsterId = value;
		}
	}

	/// <summary>
	/// Returns the inherited relay GUID; SetTargetActor sends it to SimulationManager to identify
	/// this monster.
	/// </summary>
	public override CharacterKeyType GetGUID()
	{
		return _relayGUID;
	}

	/// <summary>
	/// Spawn group id, -1 until assigned. SetTargetActor uses it to find the active spawn group,
	/// and returns early if no group matches.
	/// </summary>
	private int _groupID = -1;

	public int groupID
	{
		get
		{
			return _groupID;
		}
		set
		{
			_groupID = value;
		}
	}

	/// <summary>
	/// Comma-separated integer link-group ids. For example, "3,7" makes SetTargetActor push the
	/// target to every active group linked under 3 and then under 7. int.Parse throws on any entry
	/// that is not a number.
	/// </summary>
	private string _linkGroup = string.Empty;

	public string linkGroup
	{
		get
		{
			return _linkGroup;
		}
		set
		{
			_linkGroup = value;
		}
	}

	public string _zoneId = string.Empty;

	public int _spawnId = -1;

	public int triggerId
	{
		get
		{
			return _triggerId;
		}
		set
		{
			_triggerId = value;
		}
	}

	public int spawnedMissionId
	{
		get
		{
			return _spawnedMissionId;
		}
		set
		{
			_spawnedMissionId = value;
		}
	}

	public float stunValue
	{
		get
		{
			return _stunValue;
		}
		set
		{
			_stunValue = value;
		}
	}

	/// <summary>
	/// Drop result read by EnterDeadAnimation; PrepareForReuse sets it to null so a recycled
	/// instance starts without the previous life's drops.
	/// </summary>
	public MonsterDropManager.MonsterDropInfo monsterDropInfo { get; set; }
	/// <summary>
	/// When true, EnterDeadAnimation spawns drops only once dead is set.
	/// </summary>
	public bool isSeparatedRewardMonster = false;
    public bool hasBossPartsMonster = false;

    //이벤트보상 보스 몬스터 여부 
    public bool isEventRewardMonster = false;

    /// <summary>
    /// Reuse flag: CreatePool and MakeMonsterReusable set it, and ReuseAgain clears it.
    /// IsReadyToReuse reports it only while the GameObject is inactive.
    /// </summary>
    private bool readyToReuse { get; set; }
#endregion

#region Netwokr Virtual API.

	/// <summary>
	/// The base call always gets true for sending the target change; this method's sendChangeTarget
	/// only decides whether SimulationManager is told. After setting the target, it may re-run the
	/// AI, then copies the target to the spawn group and any link groups, and fires the tutorial
	/// and boss events.
	/// </summary>
	public override bool SetTargetActor(Actor targetActor, Transform targetTransform = null, bool unconditionalSet = false, bool sendChangeTarget = true)
	{
		// Read before the base call so the previous target can be compared with the new one
		// afterwards.
		Actor debugTarget = DebugGetTarget();

		bool ret = base.SetTargetActor(targetActor, targetTransform, unconditionalSet, true);
		if (actorAi != null &&
			actorAi.IsActive() &&
			actorAi.currentAiCommand != null)
		{
			// While the AI command is in Transition or SelectTarget, nothing extra happens. In
			// other states the AI re-runs at once when the set succeeded and the target is new:
			// either there was no previous target, or it differs and sits on a team other than the
			// previous target's.
			switch (actorAi.currentAiCommand.GetState())
			{
				case Ai.AiState.Transition:
				case Ai.AiState.SelectTarget:
				{

				}
				break;
				default:
				{
					if (targetActor != null)
					{
						if (ret)
						{
							if (debugTarget == null || (debugTarget != targetActor && BattleUtility.CheckTeamType(targetActor, TeamCheckType.OtherTeam, debugTarget.teamId)))
							{
								actorAi.Execute(0, false);
							}
						}
					}
				}
				break;
			}
		}

		// In simulation mode, only a non-simulated monster reports a real change of target, and
		// only when the caller allows it.
		if (targetActor != null &&
			GameTestProperty.bSimulationMode)
		{
			if (controllerType != CharacterControllerType.SIMULATE)
			{
				if (sendChangeTarget &&
					debugTarget != targetActor)
				{
					SimulationManager.instance.SendChangeTarget(this.GetGUID(), targetActor.GetGUID());
				}
			}
		}

		// Without zone data there are no spawn groups to inform, so group propagation and both
		// events are skipped.
		if (GameManager.instance.questManager.currentZoneData == null)
		{
			return ret;
		}

		Valtevik.SpawnGroup mySpawnGroup = GameManager.instance.questManager.currentZoneData.GetActiveSpawnGroupOfID(_groupID);
		if (mySpawnGroup == null)
		{
			return ret;
		}

		// The group gets the target even when it is null; link groups are only updated for a
		// non-null target.
		mySpawnGroup.spawnGroupController.SetGroupTarget(targetActor);

		if (targetActor != null && !string.IsNullOrEmpty(_linkGroup))
		{
			string[] linkGroupID = _linkGroup.Split(',');
			for (int i = 0; i < linkGroupID.Length; ++i)
			{
				List<Valtevik.SpawnGroup> spawnGroupList = GameManager.instance.questManager.currentZoneData.GetActiveSpawnGroupOfLinkGroup(int.Parse(linkGroupID[i]));
				for (int j = 0; j < spawnGroupList.Count; ++j)
				{
					spawnGroupList[j].spawnGroupController.SetGroupTarget(targetActor);
				}
			}
		}

		//몬스터가 타겟을 찾았을때 Event를 호출(튜토리얼 관련)
		if (QuestManager.instance.IsTutorialMode())
			EventManager.Instance.TriggerCustomEvent(CustomEventKeyword.CUSTOMEVENT_MONSTER_SET_TARGET);


		//보스 몬스터가 있는 경우 Boss 몬스터가 타겟을 잡을 때 호출
		if (monsterId == GameManager.instance.questManager.currentZoneData.bossMonsterId)
			EventManager.Instance.TriggerCustomEvent(CustomEventKeyword.CUSTOMEVENT_BOSS_MONSTER_SET_TARGET);
		
		return ret;
	}

	/// <summary>
	/// Target setter used without group propagation or simulation messages. It applies the same AI
	/// re-run rule as SetTargetActor, then always shows the find-target emotion for 2 seconds at
	/// this monster's grade. It reads actorAi and the AP_EmotionIcon component without null checks,
	/// so both must exist; ReuseAgain adds the icon.
	/// </summary>
	public void SetGroupTarget(Actor targetActor)
	{
		Actor debugTarget = DebugGetTarget();
		bool ret = base.SetTargetActor(targetActor, null, false, true);
		if (ret && actorAi.IsActive())
		{
			if (debugTarget == null || (debugTarget != targetActor && BattleUtility.CheckTeamType(targetActor, TeamCheckType.OtherTeam, debugTarget.teamId)))
			{
				actorAi.Execute(0, false);
			}
		}
		actorController.GetComponent<AP_EmotionIcon>().ShowEmotion(
			GetMonsterGrade(),
			AP_EmotionIcon.EEMOTION_TYPE.FINDTARGET,
			2.0f);


         //보스 몬스터가 있는 경우 Boss 몬스터가 타겟을 잡을 때 호출
	 if (monsterId == GameManager.instance.questManager.currentZoneData.bossMonsterId)
   			EventManager.Instance.TriggerCustomEvent(CustomEventKeyword.CUSTOMEVENT_BOSS_MONSTER_SET_TARGET);
	}
#endregion

	#region factory member function

	/// <summary>
	/// Spawns a live monster. It checks that a stat row exists, takes an instance from
	/// MonsterSpawnManager, makes it visible, and re-applies stat, custom AI and custom animation.
	/// Then it runs InitActor, resets reuse state through ReuseAgain, installs the AI script and
	/// joins the team. Returns null if the stat or the pooled instance is missing.
	/// </summary>
	public static MonsterActor Create(int teamId, string monsterId, int inLevel, bool activeAi, string customAi, string customAniamtion, TriggerType triggerType = TriggerType.NONE)
	{
		MonsterStat monsterStat = TableManager.instance.GetTable<ActorStatTable>().GetMonsterStat(monsterId, inLevel);
		if (monsterStat == null)
		{
			GLog.Debug.LogError("NOT FIND MONSTER STAT [" + monsterId + "]");
			return null;
		}

		MonsterActor monsterActor = MonsterSpawnManager.instance.SpawnMonster(monsterId, inLevel, customAi, customAniamtion);
		if (monsterActor == null)
		{
			return null;
		}
		monsterActor.actorController.gameObject.SetActive(true);

		// A mismatch is only logged, because the stat fetched here replaces the instance's stat on
		// the next line either way.
		if (monsterActor.monsterStat != monsterStat)
		{
			GLog.Debug.LogError(string.Format("ERROR: monsterStat missmatch! monsterID = {0}, level = {1}", monsterId, inLevel));
		}
		monsterActor.monsterStat = monsterStat;

		monsterActor.monsterCustomAi = customAi;
		monsterActor.monsterCustomAnimation = customAniamtion;

		// "none" is skipped in any letter case. If this branch does not run, hasCustomAnimation
		// and customActionKind keep their current values.
		if (!string.IsNullOrEmpty(monsterActor.monsterCustomAnimation) &&
			monsterActor.monsterCustomAnimation.ToLower() != "none")
		{
			monsterActor.hasCustomAnimation = StaticFunction.GetActorHasAction(monsterActor, monsterActor.monsterCustomAnimation, out monsterActor.customActionKind);
		}

		monsterActor.InitActor(ActorType.MONSTER);
		monsterActor.controllerType = CharacterControllerType.NONE;
		monsterActor.triggerType = triggerType;
		monsterActor.dontDestroyOnLoad = false;

		monsterActor.teamId = teamId;

		// Must follow InitActor: it rebuilds the emotion icon, re-inits the HP bar and clears
		// readyToReuse so the pool will not hand this instance out again.
		monsterActor.ReuseAgain();

		string actorAiStr = monsterActor.GetCustomAi();
		if (!string.IsNullOrEmpty(actorAiStr))
		{
			// A failing AI script is logged and creation goes on without it.
			try { monsterActor.actorAi.SetAI(monsterActor, actorAiStr); }
			catch (System.Exception exception)
			{
				GLog.Debug.LogError(exception.Message);
			}
		}

		// A monster with a custom animation skips ActiveAI here, so its AI state is left as it
		// was.
		if (!monsterActor.hasCustomAnimation)
		{
			monsterActor.ActiveAI(activeAi);
		}

		GameManager.instance.currentGameModeController.teamManager.AddActor(teamId, monsterActor);

		return monsterActor;
	}

	/// <summary>
	/// The AI runs only when a custom AI name is set and activeAi is true; in every other case it
	/// is deactivated.
	/// </summary>
	public void ActiveAI(bool activeAi)
	{
		string customAi = GetCustomAi();
		if (!string.IsNullOrEmpty(customAi) &&
			activeAi != false)
		{
			actorAi.ActiveAI();
		}
		else
		{
			actorAi.DeactiveAI(true);
		}
	}

	/// <summary>
	/// An active GameObject is never reusable, even when the flag is set.
	/// </summary>
	public bool IsReadyToReuse()
	{
		if (actorController.gameObject.activeSelf == true)
		{
			return false;
		}

		return readyToReuse;
	}

	/// <summary>
	/// 바로 기존 리스트로 돌아가 재사용되는 케이스, 기존 myActorlist에서 remove 되었던 것도 다시 추가
	/// </summary>
	public void ReuseAgain()
	{
		// The old icon is disabled before Destroy, because Unity destroys components at the end of
		// the frame; a new component then replaces it.
		var emot = actorController.GetComponent<AP_EmotionIcon>();
		if (emot != null)
		{
			emot.enabled = false;
			GameObject.Destroy(emot);
		}

		emot = actorController.gameObject.AddComponent<AP_EmotionIcon>();
		emot.SetActorController(actorController);

		// NOTE : 몬스터 HP바
		if (null != MissionClearQuestHud.instance)
		{
			GameMonsterHp monsterHp = MissionClearQuestHud.instance.GetMonsterHp(this);
			if (monsterHp != null)
			{
				monsterHp.Init(this);
			}
		}

		var actorDie = actorController.GetComponent<ActorDie>();
		if (actorDie != null)
		{
			actorDie.ResetToOriginal();
		}

		readyToReuse = false;
	}

	/// <summary>
	/// Returns the monster to the pool. It resets death visuals, stops and resets the AI, restores
	/// unit collision if all colliders were triggers, and clears the hit action. Then it hides the
	/// object, drops the reward info and marks the monster reusable. The deactivation must come
	/// before MakeMonsterReusable so IsReadyToReuse can return true.
	/// </summary>
	public void PrepareForReuse()
	{
		ActorDie actorDie = actorController.GetComponent<ActorDie>();
		if (actorDie != null)
		{
			actorDie.ResetToOriginal();
		}

		if (actorAi != null)
		{
			actorAi.DeactiveAI(true);
			actorAi.ResetAI();
		}

		if (AllCollisionTrigger == true)
		{
			SetAllCollisionTrigger(false);
			actorController.EnableUnitCollision(true);
		}

		actorController.SetPlayingHitAction(false);

		actorController.gameObject.SetActive(false);

		monsterDropInfo = null;

		MakeMonsterReusable();
	}

	/// <summary>
	/// A dead monster with the id "Barrel" is taken out of the pool and destroyed instead of being
	/// kept; every other id stays reusable.
	/// </summary>
	public void MakeMonsterReusable()
	{
		readyToReuse = true;

		if (monsterId == "Barrel")
		{
			if (dead == true)
			{
				readyToReuse = false;

				GameObject monsterObject = actorController.gameObject;

				if (MonsterSpawnManager.instance != null)
				{
					MonsterSpawnManager.instance.RemoveFromPool(monsterObject);
				}

				GameObject.Destroy(monsterObject);
			}
		}
	}

	/// <summary>
	/// Creates the AI only if none exists, unless forceCreate first discards the current one. BOSS
	/// and BOSS_PC grades get BossActorAi, and all other grades get ActorAi. Both callers here pass
	/// false, so an existing AI is kept.
	/// </summary>
	private static void CreateActorAi(MonsterActor monsterActor, MonsterGrade monsterGrade, bool forceCreate)
	{
		if (forceCreate == true)
		{
			monsterActor.actorAi = null;
		}

		if (monsterGrade == MonsterGrade.BOSS ||
			monsterGrade == MonsterGrade.BOSS_PC)
		{
			if (monsterActor.actorAi == null)
				monsterActor.actorAi = new BossActorAi();
		}
		else
		{
			if (monsterActor.actorAi == null)
				monsterActor.actorAi = new ActorAi();
		}
	}

	/// <summary>
	/// Builds a fresh pooled monster: a BossMonsterActor when the stat has partsBreak, otherwise a
	/// plain MonsterActor. It returns null if the stat is missing or InitActor fails to build a
	/// controller. The result is marked in-pool and ready to reuse, and has its AI created and
	/// scripted.
	/// </summary>
	public static MonsterActor CreatePool(string monsterId, int inLevel, string customAi, string customAnimation)
	{
		MonsterStat monsterStat = TableManager.instance.GetTable<ActorStatTable>().GetMonsterStat(monsterId, inLevel);
		if (monsterStat == null)
		{
			GLog.Debug.LogError("NOT FIND MONSTER STAT [" + monsterId + "]");
			return null;
		}

		MonsterActor monsterActor;

		if (monsterStat.partsBreak)
		{
			monsterActor = new BossMonsterActor();
		}
		else
		{
			monsterActor = new MonsterActor();
		}

		monsterActor.monsterCustomAi = customAi;
		monsterActor.monsterCustomAnimation = customAnimation;

		monsterActor.monsterStat = monsterStat;

		if (!monsterActor.InitActor(ActorType.MONSTER))
		{
			GLog.Debug.LogError("[" + monsterId + "] ActorController is NULL");
			return null;
		}

		monsterActor.controllerType = CharacterControllerType.NONE;
		monsterActor.triggerType = TriggerType.NONE;
		monsterActor.dontDestroyOnLoad = false;

		monsterActor.actorController.isInPool = true;
		monsterActor.readyToReuse = true;

		CreateActorAi(monsterActor, monsterStat.monsterGrade, false);

		string actorAiStr = monsterActor.GetCustomAi();
		if (!string.IsNullOrEmpty(actorAiStr))
		{
			try { monsterActor.actorAi.SetAI(monsterActor, actorAiStr); }
			catch (System.Exception exception)
			{
				GLog.Debug.LogError(exception.Message);
			}
		}

		// NOTE : 초기화
		GameManager.instance.currentGameModeController.teamManager.AddActor(2, monsterActor);
		// The actor is added to team 2 and removed straight away, so the pooled instance ends up
		// in no team list until Create adds it to the requested team.
		GameManager.instance.currentGameModeController.teamManager.RemoveActor(monsterActor);

		// NOTE : ready to reuse
		return monsterActor;
	}

	/// <summary>
	/// Builds a monster from a prefab path. The stat's prefab becomes the path minus
	/// "Units/Enemy/", which CreateActorController adds back; for example, "Units/Enemy/Orc/Orc01"
	/// is stored as "Orc/Orc01". The grade is forced to BOSS or NORMAL from isBoss, and the stat
	/// row must exist, because it is written to without a check.
	/// </summary>
	public static MonsterActor CreatePreset(int teamId, string path, int inLevel, bool isBoss, bool isPartsBreak)
	{
		string monsterId = TableManager.instance.GetTable<ActorStatTable>().GetMonsterId(path);

		MonsterStat monsterStat = TableManager.instance.GetTable<ActorStatTable>().GetMonsterStat(monsterId, inLevel);
		monsterStat.monsterPrefab = path.Replace("Units/Enemy/", string.Empty);

		MonsterActor monsterActor;

		if (monsterStat.partsBreak)
		{
			monsterActor = new BossMonsterActor();
		}
		else
		{
			monsterActor = new MonsterActor();
		}

		if (isBoss)
		{
			monsterStat.monsterGrade = MonsterGrade.BOSS;
		}
		else
		{
			monsterStat.monsterGrade = MonsterGrade.NORMAL;
		}

		monsterActor.monsterStat = monsterStat;
		monsterActor.InitActor(ActorType.MONSTER);

		monsterActor.controllerType = CharacterControllerType.NONE;
		monsterActor.dontDestroyOnLoad = false;

		CreateActorAi(monsterActor, monsterStat.monsterGrade, false);

		GameManager.instance.currentGameModeController.teamManager.AddActor(teamId, monsterActor);

		return monsterActor;
	}

	/// <summary>
	/// Clears the stun flag; this runs on every CreateActorController call, whether it reuses or
	/// builds.
	/// </summary>
	private void ResetMonsterValue()
	{
		// NOTE : 스턴 초기화
		actorController.isStunned = false;
	}

	/// <summary>
	/// Returns false and only resets values when a controller already exists. Otherwise it loads
	/// "Units/Enemy/&lt;prefab&gt;", instantiates it, and wires up or adds the ActorController. It
	/// then adjusts the collider centre, loads animation data, releases the loaded resource,
	/// applies shadow and rim light settings, and registers an HP bar. Returns true only when a new
	/// model was built.
	/// </summary>
	protected override bool CreateActorController()
	{
		if (actorController != null)
		{
			// NOTE : 재설정
			ResetMonsterValue();

			return false;
		}

		cachedString.Remove(0, cachedString.Length);
		cachedString.AppendFormat("Units/Enemy/{0}", monsterStat.monsterPrefab);
		string resourcePath = cachedString.ToString();

		GameObject capsuleObject = jRes.LoadData_Monster<GameObject>(resourcePath);
		if (capsuleObject == null)
		{
			GLog.Debug.LogError(cachedString + " is not found!");
			return false;
		}

		GameObject charModel = GameObject.Instantiate(capsuleObject) as GameObject;
		if (charModel == null)
		{
			return false;
		}

		Transform trf = charModel.transform;
		trf.name = capsuleObject.name;
		trf.localScale = capsuleObject.transform.localScale;

		actorController = charModel.GetComponent<ActorController>();
		if (actorController == null)
		{
			actorController = charModel.gameObject.AddComponent<ActorController>();
		}

		actorController.actor = this;
		actorController.Restart();
		actorController.actionDepth = this.GetCustomDepth();

		actorController.prefabName = capsuleObject.name;

		/// Fixed issue for safe rotation.
		var colliderScale = actorController.characterController.center;
		// Worked case: height 2 at x scale 1 gives 1 + 0.3 = 1.3. If the radius is 1.5, the check
		// below raises it to 1.7.
		colliderScale.y = (actorController.characterController.height * 0.5f) + ((trf.localScale.x < 2.0f) ? 0.3f : 0.4f);
		// height에 종속된 center.y 값을 radius 보다 높게 설정되도록 보정.
		// 보정하지 않으면 넘어졌을 때 moveDirection이 수직 방향으로 튀는 문제가 발생.
		if (actorController.characterController.radius >= colliderScale.y)
		{
			colliderScale.y = actorController.characterController.radius + 0.2f;
		}
		actorController.characterController.center = colliderScale;

		// The first path segment names the animation data; for "Orc/Orc01" that is "Orc".
		string[] token = monsterStat.monsterPrefab.Split('/');
		actorController.animationDataName = token[0];

		actorController.LoadData();
		actorController.SetRemoveUnusedAnimation();

		// The path is normalised through FixPath before FreeData, so the release uses the same key
		// the loader stored.
		string fixpath = null;
		if (jRes.FixPath(resourcePath, out fixpath))
		{
			resourcePath = fixpath;
		}

		jRes.FreeData(resourcePath, "Monster");

		if (actorController.actorShadow != null)
		{
			actorController.actorShadow.gameObject.SetActive(false);
		}

		if (IsHideMob == true)
		{
			actorController.DisableActorShadow();
		}

		// The cast relies on partsBreak monsters being created as BossMonsterActor, which both
		// CreatePool and CreatePreset do.
		if (monsterStat.partsBreak)
		{
			(this as BossMonsterActor).SetParts();
		}

		// 몬스터 등급에 맞는 Rim Light 설정
		switch (GetMonsterGrade())
		{
			// ELITE and ELITE_NORMAL get the same rim light values on every material; all other
			// grades are left as loaded. Renderer.materials gives the renderer its own material
			// instances, so the shared assets are not changed.
			case MonsterGrade.ELITE:
				{
					List<Renderer> skinnedMeshRenderers = actorController.skinnedMeshRendererList;
					if (null != skinnedMeshRenderers)
					{
						for (int i = 0; i < skinnedMeshRenderers.Count; ++i)
						{
							Renderer render = skinnedMeshRenderers[i];
							if (null != render)
							{
								for (int j = 0; j < render.materials.Length; ++j)
								{
									render.materials[j].SetColor("CreatureRimLightColor", new Color(30.0f / 255.0f, 0, 0));
									render.materials[j].SetFloat("CreatureRimLightRangeBase", 1.0f / 3.0f);
									render.materials[j].SetFloat("CreatureRimLightIntensity", 10.0f);
									render.materials[j].SetFloat("CreatureRimLightPow", 0.5f);
									render.materials[j].SetVector("CreatureRimLightDirection", new Vector3(-0.5f, 1.0f, -3.0f));
								}
							}
						}
					}
				}
				break;
			case MonsterGrade.ELITE_NORMAL:
				{
					List<Renderer> skinnedMeshRenderers = actorController.skinnedMeshRendererList;
					if (null != skinnedMeshRenderers)
					{
						for (int i = 0; i < skinnedMeshRenderers.Count; ++i)
						{
							Renderer render = skinnedMeshRenderers[i];
							if (null != render)
							{
								for (int j = 0; j < render.materials.Length; ++j)
								{
									render.materials[j].SetColor("CreatureRimLightColor", new Color(30.0f / 255.0f, 0, 0));
									render.materials[j].SetFloat("CreatureRimLightRangeBase", 1.0f / 3.0f);
									render.materials[j].SetFloat("CreatureRimLightIntensity", 10.0f);
									render.materials[j].SetFloat("CreatureRimLightPow", 0.5f);
									render.materials[j].SetVector("CreatureRimLightDirection", new Vector3(-0.5f, 1.0f, -3.0f));
								}
							}
						}
					}
				}
				break;
		}

		// NOTE : 몬스터 HP바
		if (null != MissionClearQuestHud.instance)
		{
			MissionClearQuestHud.instance.AddMonsterHp(this);
		}

		// NOTE : 재설정
		ResetMonsterValue();

		return true;
	}
#endregion

#region override member function
	/// <summary>
	/// Resets per-life values: HP to maximum, a full stun gauge from the stat, aggression, hide
	/// flag (only the value 1 counts), hit count and lock-on. A summoned monster also gets back its
	/// original duration.
	/// </summary>
	public override void InitStat()
	{
		_hp = GetMaxHp();
		_stunValue = monsterStat.stunGaugeValue;
		isAggressive = monsterStat.isAggressive;
		IsHideMob = (1 == monsterStat.hideMob) ? true : false;
		InitHitCount(GetIntStat(IntStatType.MAX_HITCOUNT, true));
		noLockOn = !monsterStat.useLockOn;

		// NOTE : 소환몹일 경우 유효시간 설정.
		if (_summonDurationOrigin > 0.0f)
		{
			_summonDuration = _summonDurationOrigin;
		}

		// The recovery timer exists only in MISSION_CLEAR_QUEST mode and only when the monster can
		// be stunned at all.
		if (GetMaxStunValue() > 0 && GameManager.instance.currentGameMode == GameManager.GameMode.MISSION_CLEAR_QUEST)
		{
			// The timer is added once per life and reused after later InitStat calls;
			// EnterDeadAnimation removes it and clears the id, so a reused actor adds it again.
			if (_per100msSecTimerId <= 0) // NOTE : 현재 Per100msSecTimer는 InitStat 된 후 단 1번만 추가시 제대로 동작 안 함. 1초 타이머의 연장으로 사용되나 싶음.
			{
				_per100msSecTimerId = TimerManager.instance.AddTimer(TimerManager.TimerType.SCALED_TIMER, false, 0.1f, true, Per100msSecTimer);
			}
		}
	}

	private int _per100msSecTimerId = 0;
	/// <summary>
	/// Keeps stunned recovery going after the hit time falls back to zero; it is cleared once the
	/// gauge is full or the monster is no longer stunned.
	/// </summary>
	protected bool startRecovery = false;
	/// <summary>
	/// Runs every 0.1 s. While stunned and recovering, each tick adds flat / recoveryMaxTime × 0.1;
	/// for example, flat 100 over 5 s adds 2 per tick and refills 100 points in 50 ticks. While not
	/// stunned, each tick adds percentageValue × 0.1, which is percentageValue points per second.
	/// </summary>
	protected void Per100msSecTimer(int timerId, object arg)
	{
		if (dead) { return; }
		if (actorController != null)
		{
			int flatValueAdded = 0;
			float percentageValue = 0.0f;
			float recoveryMaxTime = 0.0f;
			ET_ModifyStunGaugeRecover.GetModifyValue(this, ref flatValueAdded, ref percentageValue, ref recoveryMaxTime);

			if (actorController.isStunned)
			{
				if(actorController.GetHittedTime() > 0.0f || startRecovery)
				{
					AddStun((flatValueAdded/recoveryMaxTime)*0.1f);
					startRecovery = true;
					// Exact equality works because AddStun clamps the gauge to the maximum.
					if(GetStunValue() == GetMaxStunValue())
						startRecovery = false;
				}
			}
			else
			{
				AddStun(percentageValue*0.1f);
				startRecovery = false;
			}
		}
	}

	/// <summary>
	/// Stops the stun timer and zeroes its id so InitStat adds it again on reuse. It removes the HP
	/// bar and hides the emotion icon. In a clear mission, only the target monster id gets past
	/// this point to spawn drops; gold adds a gold effect and HUD gold, and equipment and other
	/// items each spawn effects.
	/// </summary>
	public override void EnterDeadAnimation()
	{
		base.EnterDeadAnimation();

		// NOTE : 타이머 제거
		TimerManager.instance.RemoveTimer(_per100msSecTimerId);
		_per100msSecTimerId = 0;

		// NOTE : 몬스터 HP바
		if (null != MissionClearQuestHud.instance)
		{
			MissionClearQuestHud.instance.RemoveMonsterHp(this);
		}

		// NOTE : 감정표현 숨기기
		if (actorController != null &&
			actorController.GetComponent<AP_EmotionIcon>() != null)
		{
			actorController.GetComponent<AP_EmotionIcon>().HideEmotion();
		}

		if (QuestManager.instance.IsClearMission())
		{
			// 클리어미션에서는 지정된 타겟몬스터의 드랍만 허용한다.
			if (QuestManager.instance.clearMissionTargetMonsterId != monsterId)
			{
				return;
			}
		}

		// NOTE : 드랍
		if (!isSeparatedRewardMonster ||
			(isSeparatedRewardMonster && this.dead == true))
		{
			if (monsterDropInfo != null)
			{
                // The grade indexes UIProperty.DROP_3D_FX_GOLD, so it must be within that array.
                int monsterGrade = this.monsterDropInfo.m_MonsterGrade;

                // NOTE : GOLD 드랍
                if (monsterDropInfo.m_GoldBonus > 0)
                {
                    GameObject fxPrefab = jRes.LoadData_FX<GameObject>(UIProperty.DROP_3D_FX_GOLD[monsterGrade]);
                    if (fxPrefab != null)
                    {
                        Transform effectTrf = CameraController.game3d.CreateEffectDetail(
                            fxPrefab,
                            this.transform,
                            0f,
                            0f,
                            0f,
                            Vector3.zero,
                            1f,
                            0,
                            EFFECT_DUMMY.None,
                            0,
                            string.Empty,
                            0,
                            0,
                            0,
                            0,
                            EFFECT_DESTROY_TYPE.None,
                            0f,
                            0,
                            0);

                        if (effectTrf != null)
                        {
                            CameraController.game3d.SetAutoDestory(effectTrf, 10f);
                        }
                    }

                    if (MissionClearQuestHud.instance != null)
                    {
                        MissionClearQuestHud.instance.AddDropGold(monsterDropInfo.m_GoldBonus);
                    }
                }

                // NOTE : 장비 드랍
                if (monsterDropInfo.m_Equipments.Count > 0)
                {
                    GenerateDropItemEffect(monsterDropInfo.m_Equipments, UIProperty.DROP_3D_FX_EQUIPMENT);
                }

                // NOTE : 소비 드랍
                if (monsterDropInfo.m_EtcItems.Count > 0)
                {
                    GenerateDropItemEffect(monsterDropInfo.m_EtcItems, UIProperty.DROP_3D_FX_ETC_ITEM);
                }
			}
		}
	}

	// NOTE : 드랍 이펙트
	private void GenerateDropItemEffect(List<MonsterDropManager.DropInfoDataItem> list, string[] fxNames)
	{
		bool isRoot = false;
		if (monsterId.IndexOf("TreasureBox") == 0)
		{
			isRoot = true;
		}
		for (int i = 0; i < list.Count; ++i)
		{
			int itemGrade = list[i].m_ItemGrade;
			GameObject fxPrefab = jRes.LoadData_FX<GameObject>(fxNames[itemGrade]);
			if (fxPrefab != null)
			{
				Transform effectTrf = CameraController.game3d.CreateEffectDetail(
					fxPrefab,
					this.transform,
					0f,
					0f,
					0f,
					Vector3.zero,
					1f,
					0,
					EFFECT_DUMMY.None,
					0,
					string.Empty,
					0,
					0,
					0,
					0,
					EFFECT_DESTROY_TYPE.None,
					0f,
					0,
					0);

				effectTrf.localPosition += new Vector3(0, 3f, 0);
				effectTrf.GetComponent<DropItemObject>().SetDropItem_Equipment(itemGrade);

				CameraController.game3d.SetAutoDestory(effectTrf, 10f);

				if (isRoot == true)
				{
					Renderer[] meshRenderes = effectTrf.GetComponentsInChildren<Renderer>(true);
					if (meshRenderes != null)
					{
						for (int rendererIndex = 0; rendererIndex < meshRenderes.Length; rendererIndex++)
						{
							meshRenderes[rendererIndex].enabled = false;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Does nothing outside MissionClearQuestModeController. On a kill, it toggles the leader kill
	/// banner by grade unless simulating. On a surviving hit, it plays a hit-scale animation chosen
	/// by grade; Defence_Object and unlisted grades get none. Then the AI is told, and hits from a
	/// player-controlled PlayerActor feed the action analysis.
	/// </summary>
	public override void PlayHit(int damage, HitEffectType effectType, Actor attacker, int hitSP)
	{
		var missionModeController = GameManager.instance.currentGameModeController as MissionClearQuestModeController;
		if (missionModeController == null)
		{
			return;
		}
		GameManager.instance.questManager.MonsterHit(this);

		if (dead == true)
		{
			if (!GameTestProperty.bSimulationMode)
			{
				switch (GetMonsterGrade())
				{
					case MonsterGrade.LEADER:
					{
						MissionClearQuestHud.instance.screenKillUi.Find("Kill_Leader").gameObject.SetActive(true);
					}
					break;
					case MonsterGrade.BOSS:
					case MonsterGrade.BOSS_PC:
					{
						MissionClearQuestHud.instance.screenKillUi.Find("Kill_Leader").gameObject.SetActive(false);
					}
					break;
				}
			}
		}
		else
		{
			string hitScaleAnimationPath = string.Empty;
			// NOTE : 피격 모양의 애니메이션을 추가적으로 설정한다.
			switch (GetMonsterGrade())
			{
				case MonsterGrade.CHEST:
				{
					hitScaleAnimationPath = "Animation/NormalHitScaleAnimator";
				}
				break;
				case MonsterGrade.GCHEST:
				{
					hitScaleAnimationPath = "Animation/NormalHitScaleAnimator";
				}
				break;
				case MonsterGrade.GIMMICK:
				{
					hitScaleAnimationPath = "Animation/NormalHitScaleAnimator";
				}
				break;
				case MonsterGrade.GIMMICK_NOHIT:
				{
					hitScaleAnimationPath = "Animation/NormalHitScaleAnimator";
				}
				break;
				case MonsterGrade.BREAKABLE_OBJECT:
				{
					hitScaleAnimationPath = "Animation/NormalHitScaleAnimator";
				}
				break;

				// Treasure Grade
				case MonsterGrade.Treasure01:
				{
					hitScaleAnimationPath = "Animation/NormalHitScaleAnimator";
				}
				break;
				case MonsterGrade.Treasure02:
				{
					hitScaleAnimationPath = "Animation/NormalHitScaleAnimator";
				}
				break;
				case MonsterGrade.Treasure03:
				{
					hitScaleAnimationPath = "Animation/NormalHitScaleAnimator";
				}
				break;

				case MonsterGrade.WEAK:
				{
					hitScaleAnimationPath = "Animation/NormalHitScaleAnimator";
				}
				break;
				case MonsterGrade.NORMAL:
				{
					hitScaleAnimationPath = "Animation/NormalHitScaleAnimator";
				}
				break;
				case MonsterGrade.LEADER:
				{
					hitScaleAnimationPath = "Animation/LeaderHitScaleAnimator";
				}
				break;
				case MonsterGrade.ELITE:
				case MonsterGrade.ELITE_NORMAL:
				{
					hitScaleAnimationPath = "Animation/LeaderHitScaleAnimator";
				}
				break;
				case MonsterGrade.BOSS:
				{
					hitScaleAnimationPath = "Animation/BossHitScaleAnimator";
				}
				break;
				case MonsterGrade.BOSS_PC:
				{
					hitScaleAnimationPath = "Animation/BossHitScaleAnimator";
				}
				break;

				case MonsterGrade.Defence_Object:
				{
					// NOTE : 특별 처리
					hitScaleAnimationPath = string.Empty;
				}
				break;
			}

			// The animation is skipped when no path was chosen.
			if (StringExtensions.IsNoneOrEmpty(hitScaleAnimationPath) == false)
			{
				actorController.SetHitScaleAnimation(hitScaleAnimationPath);
			}
		}

		if (actorAi != null)
		{
			if (actorAi != null)
			{
				actorAi.OnPlayHit(attacker);
			}
		}

		bool doLogProcess = false;
		PlayerActor sourcePlayer = attacker as PlayerActor;
		if (attacker.actorType == ActorType.PLAYER && attacker.controllerType == CharacterControllerType.PLAYER)
		{
			doLogProcess = true;
		}

		if (doLogProcess == false)
		{
			return;
		}

		// Kills count as Kill_Normal for ordinary, leader, chest, treasure, gimmick and defence
		// grades, and as Kill_Boss for boss grades. GIMMICK_NOHIT and BREAKABLE_OBJECT are not
		// logged.
		if (dead == true)
		{
			switch (GetMonsterGrade())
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
				{
					missionModeController.actionAnalysisManager.OnEvent(ActionAnalysisManager.eActionEvent.Kill_Normal, sourcePlayer, false);
				}
				break;
				case MonsterGrade.GIMMICK_NOHIT:
				case MonsterGrade.BREAKABLE_OBJECT:
				{
					// NOTE : 드랍, ActionLog 체크에서 해당 몹들 체크 제외  
				}
				break;
				// NOTE : 우두머리 몬스터는 킬처리.
				case MonsterGrade.LEADER:
				{
					missionModeController.actionAnalysisManager.OnEvent(ActionAnalysisManager.eActionEvent.Kill_Normal, sourcePlayer, false);
				}
				break;
				case MonsterGrade.BOSS_PC:
				case MonsterGrade.BOSS:
				{
					missionModeController.actionAnalysisManager.OnEvent(ActionAnalysisManager.eActionEvent.Kill_Boss, sourcePlayer, false);
				}
				break;
			}
		}
		else
		{
			// NOTE : 몸통을 치면 Kill_Normal
			// NOTE : 약점을 치면 Weak
			// NOTE : 파괴 오브젝트는 Weak
			// NOTE : 보스 약점을 치면 Destroy
			// NOTE : 보스 약점 파괴 시 Destroy_Kill
			if (effectType == HitEffectType.BossPartsBreak)
			{
				missionModeController.actionAnalysisManager.OnEvent(ActionAnalysisManager.eActionEvent.Destroy, sourcePlayer, false);
			}
			else if (effectType == HitEffectType.Stun)
			{
				missionModeController.actionAnalysisManager.OnEvent(ActionAnalysisManager.eActionEvent.SuperArmorBreak, sourcePlayer, false);
			}
			else if ((int)effectType >= (int)HitEffectType.FlyingDown &&
				(int)effectType <= (int)HitEffectType.SmallBlowBack)
			{
				missionModeController.actionAnalysisManager.OnEventHit(hitSP, sourcePlayer, true);
			}
			else
			{
				missionModeController.actionAnalysisManager.OnEventHit(hitSP, sourcePlayer, false);
			}
		}

        if(null != QuestManager.instance && null != MissionClearQuestHud.instance)
        {
            QuestManager.EMissionMode missionMode = QuestManager.instance.GetMissionMode();

            // Training mode also reports the raw damage to the training screen.
            if (missionMode == QuestManager.EMissionMode.Training)
                MissionClearQuestHud.instance.screenTraining.OnMonsterActorHitListener(this, damage);
        }
	}

	/// <summary>
	/// Get monster level
	/// </summary>
	/// <returns>The level.</returns>
	public override int GetLevel()
	{
		return monsterStat.monsterLevel;
	}

	public override string GetMonsterId()
	{
		return monsterStat.monsterId;
	}

	public override string GetMonsterName()
	{
		return TableManager.instance.GetTable<String2Table>().GetStringData(monsterStat.monsterNameStringId);
	}

	public override string GetMonsterNameID()
	{
		return monsterStat.monsterNameStringId;
	}

	public override float GetEffectScale()
	{
		return monsterStat.effectScale;
	}

	public override MonsterGrade GetMonsterGrade()
	{
		return monsterStat.monsterGrade;
	}

	public override MonsterSpecies GetMonsterSpecies()
	{
		return monsterStat.monsterSpecies;
	}

	public override StaticType GetStaticType()
	{
		return monsterStat.staticType;
	}

	public int GetCustomDepth()
	{
		return monsterStat.customDepth;
	}

	public override MonsterBattleType GetMonsterBattleType()
	{
		return monsterStat.monsterBattleType;
	}

	/// <summary>
	/// 몬스터 default AI가 설정되어 있을 경우 해당 AI 이름을 반환
	/// </summary>
	/// <returns>name of monster's default AI</returns>
	public string GetCustomAi()
	{
		return monsterCustomAi;
	}
	public override void OnApplyStatusEffect(StatusEffectDataInfo statusEffectInfo, Actor applierActor, bool bSimulated = false)
	{
		base.OnApplyStatusEffect(statusEffectInfo, applierActor, bSimulated);

		switch (GetMonsterGrade())
		{
			case MonsterGrade.BOSS_PC:
			{
				MissionClearQuestHud.instance.AddBossStatusEffect(statusEffectInfo, this.actorController);
			}
			break;
			case MonsterGrade.BOSS:
			{
				MissionClearQuestHud.instance.AddBossStatusEffect(statusEffectInfo, this.actorController);
			}
			break;
			default:
				{
					if (CameraController.camera3d.isLockOn == false)
					{
						return;
					}

					ActorController targetActorController = CameraController.camera3d.lockOnObject.GetComponentInParent<ActorController>();
                    if(targetActorController != null)
                    {
                        if (null != actorController && actorController == targetActorController)
                        {
                            MissionClearQuestHud.instance.RefreshLockOnStatusEffect(actorController);
                        }
                    }
				}
				break;
		}
	}

	public override ElementalType GetElementalType()
	{
		return monsterStat.elementalType;
	}

	public override float GetElementalValue()
	{
		return monsterStat.elementalValue;
	}

	/// <summary>
	/// The first seven indices combine the int base with the float multiplier at the same index.
	/// Unbuffed, that is int × (float + 1); for example, 1000 with 0.2 gives 1200. Higher indices
	/// use the int value alone, and buffed reads pass 0 as the multiplier.
	/// </summary>
	public override int GetIntStat(IntStatType statType, bool noBuff = false, Actor attackerActor = null, Actor defenderActor = null)
	{
		int idx = (int)statType;
		if (idx < 7)            // NOTE : enum, array의 번호 맞춰줄 필요가 있네요.
		{
			if (noBuff == true)
			{
				return (int)(monsterStat._intStatType[idx] * (monsterStat._floatStatType[idx] + 1.0f));
			}
			else
			{
				return _statusEffect.GetModifiedStat(statType, monsterStat._intStatType[idx], monsterStat._floatStatType[idx], attackerActor, defenderActor);
			}
		}
		else
		{
			if (noBuff == true)
			{
				return monsterStat._intStatType[idx];
			}
			else
			{
				return _statusEffect.GetModifiedStat(statType, monsterStat._intStatType[idx], 0.0f, attackerActor, defenderActor);
			}
		}
	}

	public override float GetFloatStat(FloatStatType statType, Actor attackerActor = null, Actor defenderActor = null)
	{
		// Base value indexed straight by the enum value, then modified by status effects.
		float baseValue = monsterStat._floatStatType[(int)statType];
		return _statusEffect.GetModifiedStat(statType, baseValue, attackerActor, defenderActor);
	}

	/// <summary>
	/// Clamps to 0..max HP and refreshes the HP bar. In training mode, when the HUD exists, HP is
	/// held at 1 or more so the dummy never reaches zero. The HP-ratio triggers run on every set.
	/// </summary>
	public override void SetHp(int hp)
	{
		_hp = Mathf.Clamp(hp, 0, GetMaxHp());

		if (MissionClearQuestHud.instance != null)
		{
			MissionClearQuestHud.instance.UpdateMonsterHp(this);
            
            if (null != QuestManager.instance)
            {
                QuestManager.EMissionMode missionMode = QuestManager.instance.GetMissionMode();

                if (missionMode == QuestManager.EMissionMode.Training)
                    _hp = (1 <= _hp ? _hp : 1);
            }
		}

		ET_ProcessByHpRatio.CheckHpRatio(this, _hp, GetMaxHp());
	}

	public override void AddHp(int hp)
	{
		// Unlike SetHp, this has no training floor, and HP-ratio triggers run only when hp is
		// negative.
		_hp += hp;
		_hp = Mathf.Clamp(_hp, 0, GetMaxHp());
		if (MissionClearQuestHud.instance != null)
		{
			MissionClearQuestHud.instance.UpdateMonsterHp(this);
		}

		if (hp < 0)
		{
			// NOTE : 피해를 입었을 경우만 체크
			ET_ProcessByHpRatio.CheckHpRatio(this, _hp, GetMaxHp());
		}
	}

	public override int GetMaxHp()
	{
		return ET_ModifyMaxHPByGrade.ModifyValue(this);
	}

	/// <summary>
	/// Monsters with a hit count show the share of hits left instead of HP; 3 of 5 gives 0.6.
	/// </summary>
	public override float GetHpRatio()
	{
		return ((maxHitCount == 0) ?
				(float)_hp / (float)GetMaxHp() : (float)nowHitCount / (float)maxHitCount);
	}

	public override void SetStun(float inStunGauge)
	{
		_stunValue = Mathf.Clamp(inStunGauge, 0.0f, GetMaxStunValue());

		// hp바
		if (MissionClearQuestHud.instance != null)
		{
			MissionClearQuestHud.instance.UpdateMonsterHp(this);
		}
	}

	// NOTE : StunGauge 렌더링시에 최대치를 넘김. 이설정 값을 받아다 처리.
	public override float GetStunValue()
	{
		return _stunValue;
	}

	public override int GetMaxStunValue()
	{
		return ET_ModifyStunGaugeRecover.GetModifyStunGaugeValue(this);
	}

	public override float GetStunRecoveryTime()
	{
		return ET_ModifyStunGaugeRecover.GetModifyStunRecovery(this);
	}

    /// <summary>
    /// Adds the value, clamps the gauge to 0..max and refreshes the HUD bar; the stun timer is the
    /// caller here.
    /// </summary>
    private void AddStun(float value)
	{
		_stunValue += value;
		_stunValue = Mathf.Clamp(_stunValue, 0.0f, GetMaxStunValue());

		// hp바
		if (MissionClearQuestHud.instance != null)
		{
			MissionClearQuestHud.instance.UpdateMonsterHp(this);
		}
	}

	public override void SetTargetRotation_Simulation(Quaternion inRot)
	{
		this.targetRotation = inRot;
	}

	/// <summary>
	/// Spawns a monster driven by simulation messages. It does not check the stat row, runs
	/// InitStat directly, keeps the AI deactivated and activates the object before it joins the
	/// team.
	/// </summary>
	public static MonsterActor CreateSimulationMonster(int teamId, string monsterId, int inLevel, bool activeAi, string customAi, string customAni, TriggerType triggerType = TriggerType.NONE)
	{
		MonsterActor monsterActor = MonsterSpawnManager.instance.SpawnMonster(monsterId, inLevel, customAi, customAni);
		if (monsterActor == null)
		{
			return null;
		}

		monsterActor.InitStat();

		monsterActor.monsterId = monsterId;
		monsterActor.controllerType = CharacterControllerType.SIMULATE;
		monsterActor.triggerType = triggerType;
		monsterActor.dontDestroyOnLoad = false;

		monsterActor.actorAi.DeactiveAI(true);
		monsterActor.actorController.gameObject.SetActive(true);

		GameManager.instance.currentGameModeController.teamManager.AddActor(teamId, monsterActor);

		return monsterActor;
	}

	/// <summary>
	/// A simulated monster turns toward _targetRotation at Time.deltaTime × 10 per frame. Its move
	/// direction is the raw, unnormalised offset to _targetPosition, so it grows with distance.
	/// </summary>
	public override void Update(float deltaTime)
	{
		base.Update(deltaTime);

		if (controllerType == CharacterControllerType.SIMULATE)
		{
			actorController.transform.rotation = Quaternion.Lerp(actorController.transform.rotation, _targetRotation, Time.deltaTime * 10f);

			Vector3 moveDirection = Vector3.zero;

			moveDirection = _targetPosition - actorController.transform.position;
			actorController.SetMoveDirection(moveDirection);
		}
	}
#endregion
}
