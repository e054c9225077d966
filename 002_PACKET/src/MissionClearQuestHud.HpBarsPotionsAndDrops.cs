/*
 * Drives the battle HUD's per-actor overlays and counters. Monster and army HP bars live in
 * dictionaries keyed by each actor's hash code; army bars are created here, and both kinds are
 * hidden, destroyed or repositioned here. Boss-part indicator effects are placed over lock-on
 * bones each frame. The code also sets up the two potion slots and their cooldown overlays,
 * switches the party AI between basic and attack, and lights the zone-progress and hard-mode buff
 * panels. Drop totals sit in static fields that outlast one HUD, and the init methods fill state
 * that later update and click handlers read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class MissionClearQuestHud : BattleHud
{
	public void RemoveMonsterHp(MonsterActor monsterActor)
	{
		// Treasure_NoReward, BREAKABLE_OBJECT and GIMMICK_NOHIT monsters return early, so no
		// lookup or destroy is attempted for them.
		MonsterGrade monsterGrade = monsterActor.GetMonsterGrade();
		switch (monsterGrade)
		{
		case MonsterGrade.Treasure_NoReward:
		case MonsterGrade.BREAKABLE_OBJECT:
			return;
		default:
			if (monsterGrade == MonsterGrade.GIMMICK_NOHIT)
			{
				return;
			}
			break;
		}
		GameMonsterHp gameMonsterHp = null;
		// Bars are keyed by the actor's GetHashCode(), so the same actor instance must be passed
		// here as when its bar was registered.
		if (this._monsterHpBarList.TryGetValue(monsterActor.GetHashCode(), out gameMonsterHp))
		{
			// A pooled actor keeps its dictionary entry and a hidden bar, so the same key can
			// reuse the bar when the actor returns. A non-pooled actor loses both the entry and
			// the bar's GameObject.
			if (monsterActor.actorController.isInPool)
			{
				gameMonsterHp.needToUpdate = false;
				gameMonsterHp.gameObject.SetActive(false);
			}
			else
			{
				this._monsterHpBarList.Remove(monsterActor.GetHashCode());
				UnityEngine.Object.Destroy(gameMonsterHp.gameObject);
			}
		}
	}

    /// <summary>
    /// Only hides bars and stops their updates; entries stay in _monsterHpBarList, so
    /// RemoveMonsterHp still finds them later.
    /// </summary>
    public void ClearAllMonsterHp()
    {
        Dictionary<int, GameMonsterHp>.Enumerator enumerator = this._monsterHpBarList.GetEnumerator();

        while ( enumerator.MoveNext() ) {
            System.Collections.Generic.KeyValuePair<int, GameMonsterHp> kvp = enumerator.Current;


            kvp.Value.needToUpdate = false;
            enumerator.Current.Value.gameObject.SetActive(false);
        }
    }

    public void UpdateMonsterHp(MonsterActor monster)
    {
        // Dead monsters are skipped, so their bar keeps the last value shown before death.
        if (monster.dead)
            return;

        GameMonsterHp monsterHp = null;
        if (this._monsterHpBarList.TryGetValue(monster.GetHashCode(), out monsterHp) && monsterHp != null)
            monsterHp.OnUpdateHp();
    }

	/// <summary>
	/// Meant to run each frame, so every registered bar, hidden ones included, recomputes its
	/// screen position.
	/// </summary>
	public void UpdateMonsterHpScreenPos()
	{
		Dictionary<int, GameMonsterHp>.ValueCollection.Enumerator enumerator = this._monsterHpBarList.Values.GetEnumerator();
		while (enumerator.MoveNext())
		{
			enumerator.Current.OnUpdateHpPos();
		}
	}

    public void AddArmyHp(PlayerActor armyActor)
    {
        if (!(armyActor != null))
            return;

        GameObject obj = null;
        // Team 1 loads the ally bar prefab and team 2 the enemy one; the prefab's own scale is
        // copied onto the clone once it is parented under monHp_TransformParent.
        switch (armyActor.teamId) {
        case 1:
            obj = jRes.LoadData<GameObject>("UI/ShowUI/Show_ArmyHp_Ally", "None");
            break;
        case 2:
            obj = jRes.LoadData<GameObject>("UI/ShowUI/Show_ArmyHp_Enemy", "None");
            break;
        }
        GameObject gameObject = null;
        if ( ( gameObject = UnityEngine.Object.Instantiate<GameObject>(obj) ) == null)
            return;

        GameArmyHp component = gameObject.GetComponent<GameArmyHp>();
        component.Init(armyActor);
        gameObject.transform.parent = this.monHp_TransformParent;
        gameObject.transform.localScale = obj.transform.localScale;
        // The bar is stored only when no bar is already registered under this actor's hash code.
        if (!this._armyHpBarList.ContainsKey(armyActor.GetHashCode()))
            this._armyHpBarList.Add(armyActor.GetHashCode(), component);
    }

    public GameArmyHp GetArmyHp(PlayerActor armyActor)
    {
        GameArmyHp gameArmyHp = null;
        // Returns null when no bar is registered for the actor, because TryGetValue leaves the out
        // value at its default.
        this._armyHpBarList.TryGetValue(armyActor.GetHashCode(), out gameArmyHp);
        return gameArmyHp;
    }

    public void RemoveArmyHp(PlayerActor armyActor)
    {
        GameArmyHp gameArmyHp = null;
        if ( this._armyHpBarList.TryGetValue(armyActor.GetHashCode(), out gameArmyHp) ) {
            // Same rule as RemoveMonsterHp: a pooled actor's bar is hidden and kept for reuse, any
            // other actor's bar is unregistered and destroyed.
            if ( !armyActor.actorController.isInPool ) {
                this._armyHpBarList.Remove(armyActor.GetHashCode());
                UnityEngine.Object.Destroy( gameArmyHp.gameObject );
            } else {
                gameArmyHp.needToUpdate = false;
                gameArmyHp.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Hides every army bar and stops its updates, but keeps all dictionary entries.
    /// </summary>
    public void ClearAllArmyHp()
    {
        Dictionary<int, GameArmyHp>.Enumerator enumerator = this._armyHpBarList.GetEnumerator();

        while ( enumerator.MoveNext() ) {
            KeyValuePair<int, GameArmyHp> kvp = enumerator.Current;
            kvp.Value.needToUpdate = false;
            enumerator.Current.Value.gameObject.SetActive(false);
        }
    }

    public void UpdateArmyHpBar(PlayerActor armyActor)
    {
        if ( armyActor.dead )
            return;

        GameArmyHp gameArmyHp = null;
        if ( this._armyHpBarList.TryGetValue(armyActor.GetHashCode(), out gameArmyHp) 
            && gameArmyHp != null )
            gameArmyHp.OnUpdateHp();
    }

    public void UpdateArmyHpScreenPos()
    {
        // Walks the keys and indexes the dictionary, which only reads entries; nothing is added or
        // removed while the enumerator is live.
        Dictionary<int, GameArmyHp>.KeyCollection.Enumerator enumerator = this._armyHpBarList.Keys.GetEnumerator();

        while ( enumerator.MoveNext() )
            this._armyHpBarList[enumerator.Current].OnUpdateHpPos();
    }

	/// <summary>
	/// Registers an indicator only for a breakable part whose bone is the actor's main lockOnBone
	/// or one of its subLockOnBones. Any other bone, or an actor without a controller or sub-bone
	/// array, gets nothing.
	/// </summary>
	public void AddMonsterPartsIndicator(PartsInfo partsInfo, Transform boneTransform)
	{
		if (!partsInfo.partsData.isBreakable)
		{
			return;
		}
		if (partsInfo._actor.actorController == null || partsInfo._actor.actorController.subLockOnBones == null)
		{
			return;
		}
		bool isLockOnBone = false;
		for (int i = 0; i < partsInfo._actor.actorController.subLockOnBones.Length; i++)
		{
			if (partsInfo._actor.actorController.subLockOnBones[i] == boneTransform)
			{
				isLockOnBone = true;
				break;
			}
		}
		if (partsInfo._actor.actorController.lockOnBone == boneTransform)
		{
			isLockOnBone = true;
		}
		if (!isLockOnBone)
		{
			return;
		}
		// Each accepted part gets its own clone of the effect prefab, parented under
		// monPartsIndicator_TransformParent and given the prefab's scale.
		GameObject gameObject = jRes.LoadData<GameObject>("FX/FX_Prefab/UI/Fx_Boss_Parts_UI", "None");
		GameObject gameObject2;
		if ((gameObject2 = UnityEngine.Object.Instantiate<GameObject>(gameObject)) == null)
		{
			GLog.Debug.LogError("Monster Parts Instantiate Failed");
			return;
		}
		gameObject2.transform.parent = this.monPartsIndicator_TransformParent;
		gameObject2.transform.localScale = gameObject.transform.localScale;
		MissionClearQuestHud.MonsterPartsIndicatorInfo monsterPartsIndicatorInfo = new MissionClearQuestHud.MonsterPartsIndicatorInfo();
		monsterPartsIndicatorInfo.effectObject = gameObject2;
		monsterPartsIndicatorInfo.partsInfo = partsInfo;
		monsterPartsIndicatorInfo.boneTransform = boneTransform;
		this._monsterPartsIndicatorList.Add(monsterPartsIndicatorInfo);
	}

	/// <summary>
	/// Runs per frame. The shared parent is hidden as a whole when there is no 3D camera, the
	/// camera object is inactive, a cut scene plays or a movie is showing, so no per-indicator work
	/// is done then.
	/// </summary>
	public void UpdateMonsterPartsScreenPos()
	{
		bool active = false;
		if (CameraController.camera3d != null && CameraController.camera3d.gameObject.activeSelf && !CameraController.camera3d.IsPlayingCutScene() && !LuaScriptInterface.bPlayMovie)
		{
			active = true;
		}
		this.monPartsIndicator_TransformParent.gameObject.SetActive(active);
		if (!active)
		{
			return;
		}
		for (int i = 0; i < this._monsterPartsIndicatorList.Count; i++)
		{
			MissionClearQuestHud.MonsterPartsIndicatorInfo monsterPartsIndicatorInfo = this._monsterPartsIndicatorList[i];
			// Each indicator follows its actor's active state: a deactivated actor hides the
			// effect and skips it, and a reactivated one shows it again.
			if (monsterPartsIndicatorInfo.partsInfo._actor.actorController != null)
			{
				if (!monsterPartsIndicatorInfo.partsInfo._actor.actorController.gameObject.activeSelf)
				{
					if (monsterPartsIndicatorInfo.effectObject.activeSelf)
					{
						monsterPartsIndicatorInfo.effectObject.SetActive(false);
					}
					continue;
				}
				if (!monsterPartsIndicatorInfo.effectObject.activeSelf)
				{
					monsterPartsIndicatorInfo.effectObject.SetActive(true);
				}
			}
            if ( !monsterPartsIndicatorInfo.effectObject.activeSelf )
                continue;

			// Hidden for good once the actor dies or the part reaches maxBreakCount breaks; the
			// equality check means the indicator stays up until breakTimes hits that count
			// exactly.
			if (monsterPartsIndicatorInfo.partsInfo._actor.dead || monsterPartsIndicatorInfo.partsInfo.breakTimes == monsterPartsIndicatorInfo.partsInfo.maxBreakCount)
			{
				monsterPartsIndicatorInfo.effectObject.SetActive(false);
			}
			else
			{
                // If the camera becomes unavailable partway through, the loop stops and the
                // remaining indicators keep last frame's positions.
                if ( CameraController.camera3d != null && CameraController.camera3d.gameObject.activeSelf ) {
                    Vector3 v = CameraController.camera3d.valtevikCamera.WorldToViewportPoint(monsterPartsIndicatorInfo.boneTransform.position);
                    bool isAboveGround = monsterPartsIndicatorInfo.boneTransform.position.y > monsterPartsIndicatorInfo.partsInfo._actor.actorController.GetGroundHeight();
                    bool isNearCamera = Vector3.Distance(monsterPartsIndicatorInfo.boneTransform.position, CameraController.camera3d.transform.position) < 70f;
                    // Shown only when the bone is on screen, above the actor's ground height,
                    // within 70 units of the camera, and the part is not set to ignoreHit.
                    if ( this.IsInsideScreen(v) && isAboveGround && isNearCamera && !monsterPartsIndicatorInfo.partsInfo.ignoreHit )
                    {
                        // Viewport coordinates run 0 to 1 and are scaled to UI-root size. For
                        // example, with a 1280-wide root a bone at viewport x 0.5 is placed at
                        // local x 640.
                        v.x *= RotationManager.Instance.uirootWidth;
                        v.y *= RotationManager.Instance.uirootHeight;
                        v.z = 0f;
                    } else
                    {
                        // Failing any test parks the effect at x = -1.5 root widths, well left of
                        // the screen, instead of deactivating it. With a 1280 root that is x =
                        // -1920.
                        v.x = -1.5f;
                        v.x *= RotationManager.Instance.uirootWidth;
                    }

                    monsterPartsIndicatorInfo.effectObject.transform.localPosition = v;
                } else
                    break;
			}
		}
	}

	/// <summary>
	/// Runs once per HUD because of _initializedBattlePotion. It builds the per-slot lists for
	/// slots Item0 and Item1, and the later code indexes those lists by the same i.
	/// </summary>
	private void InitBattlePotion()
	{
		if (this._initializedBattlePotion)
		{
			return;
		}
		// Empty slots show a lock icon in user PvP, or when the mission limits item use. If
		// mission info is missing, the slots stay unlocked and an error is logged.
		bool lockEmptySlots = false;
		if (QuestManager.instance.GetMissionMode() == QuestManager.EMissionMode.UserPVP)
		{
			lockEmptySlots = true;
		}
		else if (QuestManager.instance.processMissionInfo != null)
		{
			lockEmptySlots = QuestManager.instance.processMissionInfo.IsUseLimitMissionBy(MISSION_OPTION.ITEM_USE_LIMIT);
		}
		else
		{
			GLog.Debug.LogError("QuestManager.instance.processMissionInfo is NULL");
		}
		for (int i = 0; i < 2; i++)
		{
			// The shared builder is cleared before each use, so Find receives "Item0" and then
			// "Item1" rather than an accumulated string.
			this._tempStrBuilder.Remove(0, this._tempStrBuilder.Length);
			this._tempStrBuilder.AppendFormat("Item{0}", i);
			Transform transform = this.screenItemSlotUi.Find(this._tempStrBuilder.ToString());
			this._itemSlotBlindSliderList.Add(transform.Find("Blind").GetComponent<UISlider>());
			this._itemSlotBlindLabelList.Add(transform.Find("Blind").GetChild(0).GetComponent<UILabel>());
			this._itemSlotEtcItemIconList.Add(transform.Find("ItemSlot/EtcIcon").GetComponent<UIEtcItemIcon>());
			// Both the cooldown overlay and the icon start hidden; the branches below decide what
			// each slot shows.
			this._itemSlotBlindSliderList[i].gameObject.SetActive(false);
			this._itemSlotEtcItemIconList[i].gameObject.SetActive(false);
			// Dark Lair locks both slots whatever the potion list holds. Otherwise slot i shows
			// potion i when one exists, and only a slot beyond the list's length falls back to
			// lockEmptySlots.
			if (QuestManager.instance.GetMissionMode() == QuestManager.EMissionMode.DarkLair)
			{
				transform.Find("LockIcon").gameObject.SetActive(true);
			}
			else if (i < GameManager.instance.battlePotionManager.itemDataList.Count)
			{
				ItemData data = GameManager.instance.battlePotionManager.itemDataList[i];
				this._itemSlotEtcItemIconList[i].UpdateItemData(data);
				this._itemSlotEtcItemIconList[i].GetItemCountLabel().text = GameManager.instance.battlePotionManager.GetItemCount(i).ToString();
				this._itemSlotEtcItemIconList[i].gameObject.SetActive(true);
				transform.Find("LockIcon").gameObject.SetActive(false);
			}
			else
			{
				transform.Find("LockIcon").gameObject.SetActive(lockEmptySlots);
			}
		}
		this._initializedBattlePotion = true;
	}

	/// <summary>
	/// Uses potion slot 0 only if it is off cooldown, has stock and UseItem succeeds. The count
	/// label is refreshed and the cooldown overlay shown, and the icon is blinded once the stock
	/// reaches zero.
	/// </summary>
	public void OnClickItemSlot0()
	{
		if (GameManager.instance.battlePotionManager.IsCoolTime(0))
		{
			return;
		}
		if (GameManager.instance.battlePotionManager.GetItemCount(0) <= 0)
		{
			return;
		}
		if (!GameManager.instance.battlePotionManager.UseItem(0))
		{
			return;
		}
		this._itemSlotEtcItemIconList[0].GetItemCountLabel().text = GameManager.instance.battlePotionManager.GetItemCount(0).ToString();
		this._itemSlotBlindSliderList[0].gameObject.SetActive(true);
		if (GameManager.instance.battlePotionManager.GetItemCount(0) <= 0)
		{
			this._itemSlotEtcItemIconList[0].SetActiveBlind(true);
		}
		// Each successful use is reported to the action analysis manager as one UseItem event.
		this.missionClearQuestModeController.actionAnalysisManager.OnEvent(ActionAnalysisManager.eBattleRecordType.UseItem, 1f);
	}

	/// <summary>
	/// Same flow as OnClickItemSlot0, applied to slot 1.
	/// </summary>
	public void OnClickItemSlot1()
	{
		if (GameManager.instance.battlePotionManager.IsCoolTime(1))
		{
			return;
		}
		if (GameManager.instance.battlePotionManager.GetItemCount(1) <= 0)
		{
			return;
		}
		if (!GameManager.instance.battlePotionManager.UseItem(1))
		{
			return;
		}
		this._itemSlotEtcItemIconList[1].GetItemCountLabel().text = GameManager.instance.battlePotionManager.GetItemCount(1).ToString();
		this._itemSlotBlindSliderList[1].gameObject.SetActive(true);
		if (GameManager.instance.battlePotionManager.GetItemCount(1) <= 0)
		{
			this._itemSlotEtcItemIconList[1].SetActiveBlind(true);
		}
		this.missionClearQuestModeController.actionAnalysisManager.OnEvent(ActionAnalysisManager.eBattleRecordType.UseItem, 1f);
	}

	/// <summary>
	/// Per-frame cooldown display, skipped until InitBattlePotion has built the slot lists. Only
	/// slots whose overlay a click has switched on are updated.
	/// </summary>
	private void UpdateBattlePotion()
	{
		if (!this._initializedBattlePotion)
		{
			return;
		}
		for (int i = 0; i < 2; i++)
		{
			if (this._itemSlotBlindSliderList[i].gameObject.activeSelf)
			{
				this._itemSlotBlindSliderList[i].value = GameManager.instance.battlePotionManager.GetCoolTimeRatio(i);
				float coolTime = GameManager.instance.battlePotionManager.GetCoolTime(i);
				string text = string.Empty;
				// Above one second the label shows whole seconds truncated (3.7 shows "3"); at one
				// second or less it shows one decimal (0.7 shows "0.7").
				if (coolTime > 1f)
				{
					text = ((int)coolTime).ToString();
				}
				else
				{
					text = string.Format("{0:0.0}", coolTime);
				}
				this._itemSlotBlindLabelList[i].text = text;
				// The overlay hides itself once the cooldown ratio reaches exactly zero, ending
				// updates for that slot until the next use.
				if (this._itemSlotBlindSliderList[i].value == 0f)
				{
					this._itemSlotBlindSliderList[i].gameObject.SetActive(false);
				}
			}
		}
	}

	/// <summary>
	/// Disabling clicks turns off each icon's collider and shows its "Blind" child; enabling does
	/// the reverse.
	/// </summary>
	public void SetItemClickEnable(bool isEnable)
	{
		for (int i = 0; i < 2; i++)
		{
			this._itemSlotEtcItemIconList[i].GetComponent<BoxCollider>().enabled = isEnable;
			this._itemSlotEtcItemIconList[i].transform.FindChild("Blind").gameObject.SetActive(!isEnable);
		}
	}

	/// <summary>
	/// Training mode keeps whatever AI setup it already has. Every other mode resets the party to
	/// Basic AI and then hides all four tactic boxes, including the NormalBox that
	/// SetAiTypeButtonState has just shown.
	/// </summary>
	public void InitAiType()
	{
		QuestManager.EMissionMode missionMode = QuestManager.instance.GetMissionMode();
		if (missionMode == QuestManager.EMissionMode.Training)
		{
			return;
		}
		this.currentAiType = Ai.AiType.Basic;
		this.SetAiTypeButtonState();
		this.SetAiType();
		this.Active(this._showTactics.FindChild("ConBox").gameObject, false);
		this.Active(this._showTactics.FindChild("DefBox").gameObject, false);
		this.Active(this._showTactics.FindChild("AtkBox").gameObject, false);
		this.Active(this._showTactics.FindChild("NormalBox").gameObject, false);
	}

	/// <summary>
	/// Shows the Atk button's On or Off sprite for the current mode and picks NormalBox (Basic) or
	/// AtkBox (Attack) as the tactic box to show. Only switching to Attack plays a button sound.
	/// </summary>
	private void SetAiTypeButtonState()
	{
		Transform transform = null;
		switch ( currentAiType ) {
        case Ai.AiType.Basic:
            this.screenAiUi.FindChild("BtnAtk/On").gameObject.SetActive(false);
            this.screenAiUi.FindChild("BtnAtk/Off").gameObject.SetActive(true);
            this.Active(this.showTactics.FindChild("ConBox").gameObject, false);
            this.Active(this.showTactics.FindChild("DefBox").gameObject, false);
            this.Active(this.showTactics.FindChild("AtkBox").gameObject, false);
            transform = this.showTactics.FindChild("NormalBox");
            break;
        case Ai.AiType.Attack:
            this.screenAiUi.FindChild("BtnAtk/On").gameObject.SetActive(true);
            this.screenAiUi.FindChild("BtnAtk/Off").gameObject.SetActive(false);
            this.Active(this.showTactics.FindChild("ConBox").gameObject, false);
            this.Active(this.showTactics.FindChild("DefBox").gameObject, false);
            transform = this.showTactics.FindChild("AtkBox");
            this.Active(this.showTactics.FindChild("NormalBox").gameObject, false);
            SoundManager.instance.PlayUISound("Btn_Attack", false);
            break;
		}
		PlayerActor playerControllerActor = this.missionClearQuestModeController.teamManager.GetPlayerControllerActor();
        // The chosen box is toggled off before on, so it is re-enabled even when already showing.
        // Its portrait then takes the controlled character's class symbol.
        if ( null != transform && playerControllerActor != null ) {
            Active(transform.gameObject, false);
            Active(transform.gameObject, true);
            transform.FindChild("Portrait/Portrait").GetComponent<UISprite>().spriteName = UIProperty.GetCharacterSymbolName(playerControllerActor.characterData.classType);
        }
    }

    /// <summary>
    /// Turns on evade AI for the controlled actor and every comrade found at party positions 1 to
    /// MaxComradeCount, then shows DefBox with the leader's portrait.
    /// </summary>
    public void OnClickAiDefButton() {
        PlayerActor playerControllerActor = this.missionClearQuestModeController.teamManager.GetPlayerControllerActor();
        playerControllerActor.actorAi.SetAiEvade(true);
        for (int i = 0; i < GameManager.instance.gameSetupTable.MaxComradeCount; i++) {
            PlayerActor playerActor = GameManager.instance.currentGameModeController.teamManager.GetPlayerActor(1, this._playerData.GetGuidByPartyPosition(i + 1));
            if (playerActor != null)
                playerActor.actorAi.SetAiEvade(true);
        }
        this.Active(this.showTactics.FindChild("ConBox").gameObject, false);
        this.Active(this.showTactics.FindChild("AtkBox").gameObject, false);
        this.Active(this.showTactics.FindChild("NormalBox").gameObject, false);
        Transform transform = this.showTactics.FindChild("DefBox");
        if (null != transform && playerControllerActor != null) {
            this.Active(transform.gameObject, false);
            this.Active(transform.gameObject, true);
            transform.FindChild("Portrait/Portrait").GetComponent<UISprite>().spriteName = UIProperty.GetCharacterSymbolName(playerControllerActor.characterData.classType);
        }
    }

    public void OnClickAiAtkButton()
    {
        // Clicks are ignored while changeAiTypeTimeGap is positive, and each accepted click sets
        // it to 0.9. Each accepted click flips the mode between Basic and Attack.
        if (0f < this.changeAiTypeTimeGap)
            return;
        this.changeAiTypeTimeGap = 0.9f;
        switch ( currentAiType ) {
        case Ai.AiType.Basic:
            this.currentAiType = Ai.AiType.Attack;
            break;
        case Ai.AiType.Attack:
            this.currentAiType = Ai.AiType.Basic;
            break;
        }
        this.SetAiTypeButtonState();
        this.SetAiType();
    }

    /// <summary>
    /// Applies currentAiType to the controlled actor and to each comrade at party positions 1 to
    /// MaxComradeCount on team 1; empty positions are skipped.
    /// </summary>
    private void SetAiType()
    {
        PlayerActor playerControllerActor = this.missionClearQuestModeController.teamManager.GetPlayerControllerActor();
        playerControllerActor.actorAi.SetAiType(this.currentAiType);
        for (int i = 0; i < GameManager.instance.gameSetupTable.MaxComradeCount; i++)
        {
            PlayerActor playerActor = GameManager.instance.currentGameModeController.teamManager.GetPlayerActor(1, this._playerData.GetGuidByPartyPosition(i + 1));
            if (playerActor != null)
            {
                playerActor.actorAi.SetAiType(this.currentAiType);
            }
        }
        switch (this.currentAiType)
        {
        case Ai.AiType.Attack:
            {
                // In Attack mode, if the leader holds an enemy target, every comrade takes that
                // actor and transform as its target and runs its AI once right away.
                Actor actor = playerControllerActor.DebugGetTarget();
                if (actor != null && playerControllerActor.GetTargetType() == Ai.TargetType.Enemy)
                {
                    for (int j = 0; j < GameManager.instance.gameSetupTable.MaxComradeCount; j++)
                    {
                        PlayerActor playerActor2 = GameManager.instance.currentGameModeController.teamManager.GetPlayerActor(1, this._playerData.GetGuidByPartyPosition(j + 1));
                        if (playerActor2 != null)
                        {
                            playerActor2.SetTargetActor(actor, playerControllerActor.GetTargetTransform(), false, true);
                            playerActor2.actorAi.Execute(0, false);
                        }
                    }
                }
                break;
            }
        }
    }

    /// <summary>
    /// Shows ConBox with the leader's portrait, then hands the leader's current target and target
    /// transform to each comrade and runs each comrade's AI immediately.
    /// </summary>
    public void OnClickAiTargetingButton()
    {
        PlayerActor playerControllerActor = this.missionClearQuestModeController.teamManager.GetPlayerControllerActor();
        Transform transform = this.showTactics.FindChild("ConBox");
        this.Active(this.showTactics.FindChild("DefBox").gameObject, false);
        this.Active(this.showTactics.FindChild("AtkBox").gameObject, false);
        this.Active(this.showTactics.FindChild("NormalBox").gameObject, false);
        if (null != transform && playerControllerActor != null)
        {
            this.Active(transform.gameObject, false);
            this.Active(transform.gameObject, true);
            transform.FindChild("Portrait/Portrait").GetComponent<UISprite>().spriteName = UIProperty.GetCharacterSymbolName(playerControllerActor.characterData.classType);
        }
        Actor actor = playerControllerActor.DebugGetTarget();
        // Returns only when the leader has no target and its target type is not Enemy; if either
        // one holds, the comrades get the leader's target.
        if (actor == null && playerControllerActor.GetTargetType() != Ai.TargetType.Enemy)
        {
            return;
        }
        for (int i = 0; i < GameManager.instance.gameSetupTable.MaxComradeCount; i++)
        {
            PlayerActor playerActor = GameManager.instance.currentGameModeController.teamManager.GetPlayerActor(1, this._playerData.GetGuidByPartyPosition(i + 1));
            if (playerActor != null)
            {
                playerActor.SetTargetActor(actor, playerControllerActor.GetTargetTransform(), false, true);
                playerActor.actorAi.Execute(0, false);
            }
        }
    }

    /// <summary>
    /// Hides the zone label, then shows the zone-progress widget only when a mission is active, not
    /// yet cleared, and has 2 or 3 zones.
    /// </summary>
    public void InitZoneInfo()
    {
        QuestManager instance = QuestManager.instance;
        Transform transform = this.screenZone.FindChild("Label");
        if (null != transform)
        {
            UILabel component = transform.GetComponent<UILabel>();
            component.gameObject.SetActive(false);
        }
        if ( instance.processMissionInfo != null && !instance.IsClearMission() ) {
            switch ( instance.processMissionInfo.zoneDataList.Count ) {
            case 2:
            case 3:
                this.Active(this.screenZone.gameObject, true);
                this.Active(this.screenZone.FindChild(string.Format("ZoneCount{0}", 2)).gameObject, false);
                this.Active(this.screenZone.FindChild(string.Format("ZoneCount{0}", 3)).gameObject, false);
                // The matching ZoneCount2 or ZoneCount3 child is cached in _screenZoneCount for
                // SetCurrentScreenZoneCount; the other is left hidden.
                this._screenZoneCount = this.screenZone.Find(string.Format("ZoneCount{0}", instance.processMissionInfo.zoneDataList.Count));
                this.Active(this._screenZoneCount.gameObject, true);
                break;
            default:
                this.Active(this.screenZone.gameObject, false);
                break;
            }
        }
        else
            this.Active(this.screenZone.gameObject, false);

		// LookAt and Overview camera styles set their direct-set flags on the camera; the Position
		// style sets nothing.
		switch (CameraController.camera3d.CameraMoveStyle)
		{
		case CameraMoveStyle.LookAt:
			CameraController.camera3d.DirectSetLookAtCamera = true;
			break;
		case CameraMoveStyle.Position:
			break;
		case CameraMoveStyle.Overview:
			CameraController.camera3d.DirectSetOverviewCamera = true;
			break;
		}
	}

	/// <summary>
	/// Needs InitZoneInfo to have cached _screenZoneCount for a 2- or 3-zone mission, and does
	/// nothing for other zone counts.
	/// </summary>
	public void SetCurrentScreenZoneCount()
	{
		QuestManager instance = QuestManager.instance;
		if (instance.processMissionInfo == null)
		{
			return;
		}
		switch (instance.processMissionInfo.zoneDataList.Count)
		{
		case 2:
		case 3:
			if (instance.processMissionInfo != null && instance.currentZoneData != null)
			{
				// Lights zone markers up to and including the current zone. For 3 zones with the
				// current zone second: Zone1 on, Zone2 on and then the flag clears, Zone3 off.
				bool active = true;
				for (int i = 0; i < instance.processMissionInfo.zoneDataList.Count; i++)
				{
					this.Active(this._screenZoneCount.Find(string.Format("Zone/Zone{0}/On", i + 1)).gameObject, active);
					if (instance.processMissionInfo.zoneDataList[i].zoneId == instance.currentZoneData.zoneId)
					{
						active = false;
					}
				}
			}
			break;
		}
	}

	/// <summary>
	/// Gathers status effects for hard-mode quests, skipping entries that are unselected, have no
	/// type, or have no StatusEffectTable row. Each one is then drawn on its own buff row.
	/// </summary>
	private void InitHardModeBuffInfo()
	{
		List<StatusEffectDataInfo> list = new List<StatusEffectDataInfo>();
        if ( QuestManager.instance != null && QuestManager.instance.currentQuestCategory == QuestCategory.HARD
            && QuestManager.instance.processQuestInfo != null ) {
            for ( int i = 0; i < QuestManager.instance.processQuestInfo.hardModeEffectTypeList.Count; i++ ) {
                if ( QuestManager.instance.processQuestInfo.hardModeEffectTypeList[i].select == 0 ) {
                    continue;
                }
                if ( QuestManager.instance.processQuestInfo.hardModeEffectTypeList[i].type == null ) {
                    continue;
                }
                StatusEffectDataInfo statusEffectData = TableManager.instance.GetTable<StatusEffectTable>().GetStatusEffectData(QuestManager.instance.processQuestInfo.hardModeEffectTypeList[i].type);
                if ( statusEffectData == null ) {
                    continue;
                }
                list.Add( statusEffectData );
            }
        }

		// Buff0 is the template row, and every other child of the buff panel is destroyed. Unity
		// defers Destroy to the end of the frame, so childCount stays stable during this loop.
		GameObject gameObject = this.screenHardModeBuff.transform.FindChild("Buff0").gameObject;
		gameObject.name = "Buff" + 0;

		// Clear Buff
		for (int j = 0; j < this.screenHardModeBuff.transform.childCount; j++)
		{
			if (gameObject != this.screenHardModeBuff.transform.GetChild(j).gameObject)
			{
				UnityEngine.Object.Destroy(this.screenHardModeBuff.transform.GetChild(j).gameObject);
			}
		}

        if ( list != null && 0 < list.Count ) {
            for ( int j = 0; j < list.Count; j++ ) {

                GameObject gameObject2;

                // The first effect reuses the template; each further effect gets a clone stacked
                // 50 units lower, so j = 2 sits at local y -100.
                if ( 0 < j ) {
                    gameObject2 = UnityEngine.Object.Instantiate<GameObject>(gameObject);
                    gameObject2.name = "Buff" + j;
                    gameObject2.transform.parent = this.screenHardModeBuff.transform;
                    gameObject2.transform.localScale = Vector3.one;
                    gameObject2.transform.localPosition = new Vector3(0f, j * -50, 0f);
                }
                else {
                    gameObject2 = gameObject;
                }

                gameObject2.GetComponent<GameHardModeBuff>().SetStatusEffectInfo(list[j]);
            }
        }
        else {
            // With no effects, the template row is hidden instead of destroyed, so it stays
            // available as a template.
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Drop totals are static, so they are reset explicitly and outlast any one HUD. Labels refresh
    /// only when a HUD instance exists.
    /// </summary>
    public static void ResetDropInfo()
    {
        MissionClearQuestHud.s_currentDropGold = 0;
        MissionClearQuestHud.s_displayDropGold = 0f;
        MissionClearQuestHud.s_currentDropItem = 0;
        if ( MissionClearQuestHud.instance != null ) {
            MissionClearQuestHud.instance.RefreshDropGoldLabel();
            MissionClearQuestHud.instance.RefreshDropItemLabel();
        }
    }

	public void AddDropGold(int amount)
	{
		MissionClearQuestHud.s_currentDropGold += amount;
		this.RefreshDropGoldLabel();
		this.PlayGoldScale();
	}

	/// <summary>
	/// Starts CoUpdateGold only while m_bUpdateGold is false; calls made while the flag is set
	/// start no second coroutine and leave the animated label to the running one.
	/// </summary>
	private void RefreshDropGoldLabel()
	{
		if (!this.m_bUpdateGold)
		{
			this._dropGoldLabel.text = ((int)MissionClearQuestHud.s_displayDropGold).ToString("#,##0");
			this.m_bUpdateGold = true;
			base.StartCoroutine( CoUpdateGold() );
		}
	}

	/// <summary>
	/// Each frame the shown gold moves 4% of the way toward the real total. From 0 toward 1000 it
	/// reads 40, then 78.4, and so on; once the step falls below 0.01 (a gap under 0.25) it snaps
	/// to the total.
	/// </summary>
	private IEnumerator CoUpdateGold()
	{
		while (this.m_bUpdateGold)
		{
			float catchUpRate = 0.04f;
			if (MissionClearQuestHud.s_currentDropGold > MissionClearQuestHud.s_displayDropGold)
			{
				float step = (MissionClearQuestHud.s_currentDropGold - MissionClearQuestHud.s_displayDropGold) * catchUpRate;
				if (step < 0.01f)
				{
					MissionClearQuestHud.s_displayDropGold = MissionClearQuestHud.s_currentDropGold;
				}
				else
				{
					MissionClearQuestHud.s_displayDropGold += step;
				}
				// The label shows the display value truncated to an integer with thousands
				// separators, and it changes only while the display value lags the total.
				this._dropGoldLabel.text = ((int)MissionClearQuestHud.s_displayDropGold).ToString("#,##0");
			}
			yield return new WaitForEndOfFrame();
		}
		yield break;
	}

    public void AddDropItem(int amount)
    {
        MissionClearQuestHud.s_currentDropItem += amount;
        
        this.RefreshDropItemLabel();
        this.PlayDropItemScale();
    }

    /// <summary>
    /// Enables the gold scale tween and restarts it from the beginning in the forward direction;
    /// the flag marks that the forward play is the one in progress.
    /// </summary>
    private void PlayGoldScale()
    {
        if ( this._dropGoldTS != null ) {
            this._dropGoldTS.enabled = true;
            this._dropGoldTS.PlayForward();
            this._dropGoldTS.ResetToBeginning();
            this._dropGoldTS_isForward = true;
        }
    }

    private void PlayDropItemScale()
    {
        if ( this._dropItemTS != null ) {
            this._dropItemTS.enabled = true;
            this._dropItemTS.PlayForward();
            this._dropItemTS.ResetToBeginning();
            this._dropItemTS_isForward = true;
            SoundManager.instance.PlayUISound("UI_Item_Get", false);
        }
    }

    /// <summary>
    /// After a forward play the tween is sent in reverse and the flag cleared, so a later call with
    /// the flag cleared does nothing.
    /// </summary>
    private void OnEndOfGoldScale()
    {
        if ( this._dropGoldTS_isForward ) {
            this._dropGoldTS.PlayReverse();
            this._dropGoldTS_isForward = false;
        }
    }

    private void OnEndOfDropItemScale()
    {
        if ( this._dropItemTS_isForward ) {
            this._dropItemTS.PlayReverse();
            this._dropItemTS_isForward = false;
        }
    }

    private void RefreshDropItemLabel()
    {
        string s = MissionClearQuestHud.s_currentDropItem.ToString("#,##0");
        this._dropItemLabel.text = s;
    }

    /// <summary>
    /// Gives the world position of the drop-item label's parent, not of the label itself.
    /// </summary>
    public Vector3 GetDropItemIconPosition()
    {
        return this._dropItemLabel.transform.parent.position;
    }

    /// <summary>
    /// Shows the charging UI for any type other than None and caches the first UISlider found under
    /// it.
    /// </summary>
    public void RefreshChargingActionInfo(ChargingActionType chargingType)
    {
        this.showChargingUi.gameObject.SetActive(chargingType != ChargingActionType.None);

		if (null == this._chargingSlider)
		{
			this._chargingSlider = this.showChargingUi.GetComponentInChildren<UISlider>();
		}

		switch (chargingType)
		{
		case ChargingActionType.FullChargingA:
		case ChargingActionType.FullChargingB:
			// The full-charge effect is instantiated lazily on first need and then reused.
			// FullChargingA attaches it beside attackEffect and FullChargingB beside
			// specialEffect, each at local origin.
			if (null == this._chargingEffectObject)
			{
				GameObject original = jRes.LoadData_FX<GameObject>("FX/FX_Prefab/UI/FX_UI_Charge_HUD");
				this._chargingEffectObject = UnityEngine.Object.Instantiate<GameObject>(original);
				this._chargingEffectObject.transform.localScale = Vector3.one;
				this._chargingEffectObject.transform.localRotation = Quaternion.identity;
			}
			if (null != this._chargingEffectObject)
			{
				if (chargingType == ChargingActionType.FullChargingA)
				{
					this._chargingEffectObject.transform.parent = this.attackEffect.transform.parent;
					this._chargingEffectObject.transform.localPosition = Vector3.zero;
				}
				else
				{
					this._chargingEffectObject.transform.parent = this.specialEffect.transform.parent;
					this._chargingEffectObject.transform.localPosition = Vector3.zero;
				}
				this._chargingEffectObject.SetActive(true);
			}
			break;
		default:
			// Every other charging type, None included, hides the effect if it exists but keeps it
			// for later reuse.
			if (null != this._chargingEffectObject)
			{
				this._chargingEffectObject.SetActive(false);
			}
			break;
		}
	}
}
