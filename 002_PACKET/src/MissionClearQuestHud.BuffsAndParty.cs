/*
 * Keeps the battle HUD in step with the player and party. It swaps the attack and special button
 * icons when a key action assigns a skill, rebuilds the status-effect icon grids and detail panels
 * for the player, the lock-on target and a boss, and shows the combo command strip. It also drives
 * the screen-darkening overlay, forwards message and speech-bubble requests, and fills the player
 * and party status panels. _lastSpecialKeySkillId and _lastAttackKeySkillId hold the skill whose
 * icon is showing on each button, with 0 meaning the class default, so the change effect replays
 * only when the skill really changes. SetArmyInfo does nothing until _uiLoaded is set, then fills
 * the player panel and hands off to SetNestPartyInfo or SetComradeInfo depending on simulation
 * mode.
 */
using UnityEngine;
using System.Collections.Generic;
using Valtevik.GameInput;


public partial class MissionClearQuestHud : BattleHud {

    /// <summary>
    /// Scans the key actions of the player's current action and skips entries whose
    /// changeSpecialButton or activeSkillId is 0. A SPECIAL or ATTACK entry with a new skill id
    /// loads that skill's icon and replays the change effect. A button that no qualifying entry
    /// matched falls back to its class default icon and its remembered id drops to 0. Example:
    /// special last showed 1201 and the list holds SPECIAL with 1201, so isSpecial is set and no
    /// effect replays. If the list has no SPECIAL entry, the default icon returns and the id
    /// becomes 0.
    /// </summary>
    public void RefreshNextSpecialButtonInfo() {
        PlayerActor playerActor = GameManager.instance.currentGameModeController.teamManager.GetPlayerControllerActor();
        if (playerActor == null) return;

        bool isSpecial = false;
        bool isAttack = false;

        ActorAction actorAction = playerActor.actorController.GetAction();
        // With no current action, both buttons keep whatever icons they already show.
        if (actorAction == null) return;

        for (int i = 0; i < actorAction.keyActionList.Count; ++i) {
            ActorKeyAction keyAction = actorAction.keyActionList[i];
            if (keyAction.changeSpecialButton == 0) continue;
            if (keyAction.activeSkillId == 0) continue;
            
            // Only under the skill-test flag are entries filtered. The character must own the
            // skill as data or as a group, and must meet its promotion level, its required level
            // and any promotion quest. A skill found only as a group has no skill data, so the
            // requirement check is skipped for it.
            if (GameTestProperty.bSkillTest) {
                if (playerActor.characterData.GetSkillData(keyAction.activeSkillId) == null && playerActor.characterData.FindSkillGroup(keyAction.activeSkillId) == false) continue;

                BaseSkillData baseSkillData = playerActor.characterData.GetSkillData(keyAction.activeSkillId);
                if (baseSkillData != null) {
                    BaseSkillTableData baseSkillTableData = TableManager.instance.GetTable<SkillTable>().GetBaseSkillData(playerActor.characterData.classType, keyAction.activeSkillId);

                    if (playerActor.characterData.promotionLevel < baseSkillTableData.promotionLevel || playerActor.characterData.level < baseSkillTableData.requireLevel
                        || (baseSkillTableData.promotionQuestID > 0 && !baseSkillData.isPromotionQuestClear)) continue;
                }
            }

            if (keyAction.keyId == KeyId.SPECIAL) {
                // The same skill is already on the button, so it is only marked as matched and the
                // effect is not replayed.
                if (_lastSpecialKeySkillId == keyAction.activeSkillId) 
                    isSpecial = true;
                else {
                    specialTexture.mainTexture = jRes.LoadData_UI<Texture>("Textures/M4_Textures/Icon_Skill/" + keyAction.activeSkillId);
                    // Turning the object off and then on restarts the effect even if it was still
                    // active from an earlier change.
                    specialChangeEffect.SetActive(false);
                    specialChangeEffect.SetActive(true);

                    // Here the arrow effect restarts only in portrait orientation, while
                    // SetNextSpecialButtonInfo restarts it in both orientations.
                    if (RotationManager.Instance.isLandscape == false) {
                        specialArrowEffect.SetActive(false);
                        specialArrowEffect.SetActive(true);
                    }

                    isSpecial = true;

                    // Stores, in Time.time, when this change effect started, together with the
                    // skill id now shown.
                    _lastSpecialKeyEffectShowTime = Time.time;
                    _lastSpecialKeySkillId = keyAction.activeSkillId;
                }
            } else if (keyAction.keyId == KeyId.ATTACK) {
                if (_lastAttackKeySkillId == keyAction.activeSkillId)
                    isAttack = true;
                else {
                    attackTexture.mainTexture = jRes.LoadData_UI<Texture>("Textures/M4_Textures/Icon_Skill/" + keyAction.activeSkillId);
                    attackChangeEffect.SetActive(false);
                    attackChangeEffect.SetActive(true);
                    isAttack = true;

                    _lastAttackKeyEffectShowTime = Time.time;
                    _lastAttackKeySkillId = keyAction.activeSkillId;
                }
            }
        }

        // No qualifying SPECIAL entry was found, so the class default icon returns and the id is
        // cleared. The next skill assignment will then count as a change.
        if (isSpecial == false) {
            specialTexture.mainTexture = jRes.LoadData_UI<Texture>("Textures/M4_Textures/Icon_Action/" + UIProperty.GetSpecialTextureName(playerActor.characterData.mainClassType));
            _lastSpecialKeySkillId = 0;
        }
        if (isAttack == false) {
            attackTexture.mainTexture = jRes.LoadData_UI<Texture>("Textures/M4_Textures/Icon_Action/" + UIProperty.GetAttackTextureName(playerActor.characterData.mainClassType));
            _lastAttackKeySkillId = 0;
        }
    }

    /// <summary>
    /// Applies one key action to its button, the single-entry counterpart of
    /// RefreshNextSpecialButtonInfo. A skill id of 0, a skill the player lacks, or an unchanged id
    /// leaves the button as it is. Under the skill-test flag, a failed level, promotion or quest
    /// requirement resets that button to its default icon. Keys other than SPECIAL and ATTACK are
    /// ignored.
    /// </summary>
    public void SetNextSpecialButtonInfo(ActorKeyAction actorKeyAction) {
        PlayerActor playerActor = GameManager.instance.currentGameModeController.teamManager.GetPlayerControllerActor();
        
        if (playerActor == null) return;
        
        if (actorKeyAction.activeSkillId == 0) return;
        
        if (GameTestProperty.bSkillTest) {
            if (playerActor.characterData.GetSkillData(actorKeyAction.activeSkillId) == null && playerActor.characterData.FindSkillGroup(actorKeyAction.activeSkillId) == false) return;

            BaseSkillData baseSkillData = playerActor.characterData.GetSkillData(actorKeyAction.activeSkillId);
            if (baseSkillData != null) {
                BaseSkillTableData baseSkillTableData = TableManager.instance.GetTable<SkillTable>().GetBaseSkillData(playerActor.characterData.classType, actorKeyAction.activeSkillId);

                if(playerActor.characterData.promotionLevel < baseSkillTableData.promotionLevel || playerActor.characterData.level < baseSkillTableData.requireLevel
                 || (baseSkillTableData.promotionQuestID > 0 && !baseSkillData.isPromotionQuestClear)) {
					ResetNextSpecialButtonInfo(actorKeyAction.keyId);
					return;
				}
            }
        }
        
        if (actorKeyAction.keyId == KeyId.SPECIAL) {
            if (_lastSpecialKeySkillId == actorKeyAction.activeSkillId) return;

            specialTexture.mainTexture = jRes.LoadData_UI<Texture>("Textures/M4_Textures/Icon_Skill/" + actorKeyAction.activeSkillId);
            specialChangeEffect.SetActive(false);
            specialChangeEffect.SetActive(true);
            specialArrowEffect.SetActive(false);
            specialArrowEffect.SetActive(true);

            _lastSpecialKeyEffectShowTime = Time.time;
            _lastSpecialKeySkillId = actorKeyAction.activeSkillId;
        } else if (actorKeyAction.keyId == KeyId.ATTACK) {
            if (_lastAttackKeySkillId == actorKeyAction.activeSkillId) return;

            attackTexture.mainTexture = jRes.LoadData_UI<Texture>("Textures/M4_Textures/Icon_Skill/" + actorKeyAction.activeSkillId);
            attackChangeEffect.SetActive(false);
            attackChangeEffect.SetActive(true);

            _lastAttackKeyEffectShowTime = Time.time;
            _lastAttackKeySkillId = actorKeyAction.activeSkillId;
        }
    }

    /// <summary>
    /// Puts the class default icon back on the ATTACK or SPECIAL button and zeroes its remembered
    /// id, so the next skill assignment replays the change effect. Other key ids fall through the
    /// switch and change nothing.
    /// </summary>
    public void ResetNextSpecialButtonInfo(KeyId keyId) {
        PlayerActor playerActor = GameManager.instance.currentGameModeController.teamManager.GetPlayerControllerActor();
        
        if (playerActor == null) return;
        
		switch(keyId) {
			case KeyId.ATTACK: 
				attackTexture.mainTexture = jRes.LoadData_UI<Texture>("Textures/M4_Textures/Icon_Action/" + UIProperty.GetAttackTextureName(playerActor.characterData.mainClassType));
				_lastAttackKeySkillId = 0;
				break;
			case KeyId.SPECIAL:
				specialTexture.mainTexture = jRes.LoadData_UI<Texture>("Textures/M4_Textures/Icon_Action/" + UIProperty.GetSpecialTextureName(playerActor.characterData.mainClassType));
				_lastSpecialKeySkillId = 0;
				break;
		}
    }
	public UIGrid PlayerBuffGrid { get { return _buffGrid; } }

    /// <summary>
    /// Neither overload uses its info argument. Each rebuilds the player grid from the actor's
    /// whole current status list, so whichever actor is passed is drawn into _buffGrid.
    /// </summary>
    public void AddStatusEffect(StatusEffectDataInfo statusEffectInfo, ActorController actorController) {
        RefreshBuffIcon(actorController.actor.statusEffect, _buffGrid);
    }

    public void AddStatusEffect(ActorController actorController) {
        RefreshBuffIcon(actorController.actor.statusEffect, _buffGrid);
    }

    /// <summary>
    /// Runs only while refreshBuffIcon is set and clears the flag at the end, so the reposition and
    /// detail updates happen once per request however often this is called.
    /// </summary>
    private void UpdateBuffIcon() {
        if (refreshBuffIcon == false) return;
        _buffGrid.Reposition();
        PlayerActor playerActor = GameManager.instance.currentGameModeController.teamManager.GetPlayerControllerActor();
        if (playerActor != null) {
            _buffDetail.UpdateStatusEffectDetail(playerActor.statusEffect);
        }
        UpdateBossBuffIcon();
        refreshBuffIcon = false;
    }

    /// <summary>
    /// Boss and boss-PC grades are left out of the lock-on grid. Their effects are drawn through
    /// AddBossStatusEffect into the boss grid instead.
    /// </summary>
    public void RefreshLockOnStatusEffect(ActorController actorController) {
		switch(actorController.actor.GetMonsterGrade()) {
		case MonsterGrade.BOSS:
		case MonsterGrade.BOSS_PC:
			break;
		default:
        	RefreshBuffIcon(actorController.actor.statusEffect, _lockOnBuffGrid);
			break;
		}
    }

	public void AddBossStatusEffect(StatusEffectDataInfo statusEffectInfo, ActorController actorController) {
		// Parses as (null == _bossBuffGrid) == false, so the refresh happens only when a boss grid
		// exists.
		if (null == _bossBuffGrid == false) {
			RefreshBuffIcon(actorController.actor.statusEffect, _bossBuffGrid);
		}
	}
	private void UpdateBossBuffIcon() {
		if (null == _bossBuffDetail == false && _bossBuffDetail.actor != null) {
			_bossBuffDetail.UpdateStatusEffectDetail(_bossBuffDetail.actor.statusEffect);
		}
	}

    // 상태 이상 보여주기.
    private void RefreshBuffIcon(ActorStatusEffect unitStatusEffect, UIGrid buffGrid)
    {
        // Clears the grid and adds one icon for each status-effect id that is found in the table,
        // is not hidden, and has at least one instance whose Destroy flag is false. Afterwards the
        // matching detail panel is updated: _buffDetail for a player-controlled actor,
        // _bossBuffDetail for boss grades, and none for other actors.
        buffGrid.DeleteAllChild();

        foreach (var item in unitStatusEffect.CurrentStateEffectList)
        {
            StatusEffectDataInfo statusEffectInfo = TableManager.instance.GetTable<StatusEffectTable>().GetStatusEffectData(item.Key);
            
            if (statusEffectInfo == null)
                continue;
            else if (statusEffectInfo.hideIcon)
                continue;

            EffectTypeBase effect = null;

            // Takes the first instance not marked for destruction. Its start time and lifetime
            // drive the icon's timer, and an id whose instances are all destroyed gets no icon.
            for (int i = 0; i < item.Value.Count; i++)
            {
                if (item.Value[i].Destroy == false)
                {
                    effect = item.Value[i];
                    break;
                }
            }
            if (effect == null)
                continue;

            GameObject templeObj = jRes.LoadData<GameObject>("UI/ScrollViewItemUI/Icon_Buff", "None");
            GameObject instObj = NGUITools.AddChild(buffGrid.gameObject, templeObj);

            if (instObj != null)
            {
                Game2DBuffItem game2DBuffDetail = instObj.AddComponent<Game2DBuffItem>();
                // The third argument is true for every buff type except Debuff, so any non-debuff
                // type is shown as positive.
                game2DBuffDetail.RefreshBuffInfo(unitStatusEffect.actor
                    , statusEffectInfo.iconSpriteName
                    , (statusEffectInfo.buffType != ActorStatusEffect.BuffType.Debuff)
                    , effect.InitializeTime
                    , effect.LifeTime);
            }
        }

        // Repositions after all children are added so the grid lays the new icons out.
        buffGrid.Reposition();

		if (unitStatusEffect.actor.controllerType == CharacterControllerType.PLAYER)
		{
			_buffDetail.UpdateStatusEffectDetail(unitStatusEffect);
		}
		else
		{
			switch(unitStatusEffect.actor.GetMonsterGrade()) {
			case MonsterGrade.BOSS:
			case MonsterGrade.BOSS_PC:
				_bossBuffDetail.UpdateStatusEffectDetail(unitStatusEffect);
				break;
			}
		}
    }

	/// <summary>
	/// Pressing shows the effect detail and releasing hides it. Player-controlled actors use
	/// _buffDetail and boss grades use _bossBuffDetail. Other monsters and a null actor are
	/// ignored.
	/// </summary>
	public void OnPressBuffIcon(Actor actor, bool isPress){
		if (actor == null)
			return;

		if (actor.controllerType == CharacterControllerType.PLAYER)
		{
			if (isPress)
			{
				_buffDetail.ShowStatusEffectDetail(actor.statusEffect);
			}
			else
			{
				_buffDetail.HideStatusEffectDetail();
			}
		}
		else
		{
			switch(actor.GetMonsterGrade()) {
			case MonsterGrade.BOSS:
			case MonsterGrade.BOSS_PC:
				if (isPress)
				{
					_bossBuffDetail.ShowStatusEffectDetail(actor.statusEffect);
				}
				else
				{
					_bossBuffDetail.HideStatusEffectDetail();
				}
				break;
			}
		}
	}

    /// <summary>
    /// Spawns a one-off popup showing the effect's icon and its localized name. Debuff uses the
    /// down prefab and every other type uses the up prefab. The copy is placed at the template's
    /// position with no parent set, and null or hidden-icon effects spawn nothing.
    /// </summary>
    private void RefreshLockBuffIcon(StatusEffectDataInfo statusEffectData) {
        if (statusEffectData == null) return;
        if (statusEffectData.hideIcon) return;

        GameObject templeObj = null;
        if (statusEffectData.buffType == ActorStatusEffect.BuffType.Debuff)
            templeObj = jRes.LoadData<GameObject>("UI/ShowUI/Show_Buff_Down", "None");
        else
            templeObj = jRes.LoadData<GameObject>("UI/ShowUI/Show_Buff_Up", "None");

        GameObject instObj = Instantiate(templeObj, templeObj.transform.position, Quaternion.identity) as GameObject;

        if (instObj != null) {
            Game2DBuffLockOn game2DBuffLockOn = instObj.AddComponent<Game2DBuffLockOn>();
            game2DBuffLockOn.RefreshBuffInfo(statusEffectData.iconSpriteName, TableManager.instance.GetTable<String2Table>().GetStringData(statusEffectData.nameStringId));
        }
    }

#region Command

    /// <summary>
    /// Shows the combo strip: skill name, one key icon per entry, and an arrow for direction or
    /// hold. It is skipped entirely while a movie plays, and in training mode the combo is first
    /// forwarded to screenTraining. The direction and hold lists are indexed in step with
    /// keyActionIdList, so they must be at least as long as it.
    /// </summary>
    public void RefreshKeyActionCombo(List<KeyId> keyActionIdList, List<CameraDirection> keyActionDirectionList, List<bool> keyActionHoldList, string comboTextId, CharacterClassType classType, bool isCustom = false, ActionKind actionKind = ActionKind.LAST) {
		if (LuaScriptInterface.bPlayMovie == true)
		{
			return;
		}
		
		QuestManager.EMissionMode missionMode = QuestManager.instance.GetMissionMode();
		if (missionMode == QuestManager.EMissionMode.Training)
		{
			screenTraining.OnKeyActionCombo(actionKind,keyActionIdList);
		}
		// A custom combo gets a fade delay of 9999999 seconds, so it stays up until
		// HideKeyActionCombo. Others fade after 2 seconds.
		float delay = isCustom ? 9999999f : 2.0f;

        TweenAlpha tweenAlpha = _commandViewObject.GetComponent<TweenAlpha>();
        if (tweenAlpha != null)
            tweenAlpha.delay = delay;

        // Toggling the view off and on restarts its tween so the delay counts from now.
        _commandViewObject.SetActive(false);
        _commandViewObject.SetActive(true);

        _commandViewSkillNameLabel.SetTextByLocalizedString(comboTextId);

        // Hides every slot first so slots left over from a longer previous combo disappear.
        for (int i = 0; i < _commandViewItemObjects.Length; ++i)
            _commandViewItemObjects[i].SetActive(false);

        for (int i = 0; i < keyActionIdList.Count; ++i) {
            // Entries beyond the number of slots are skipped rather than ending the loop, so a
            // long combo is cut to the slots available.
            if (i >= _commandViewItemObjects.Length) continue;

            _commandViewItemObjects[i].SetActive(true);
            // The class is reduced to its main type because icon names are keyed by the *_ALL
            // class groups.
            _commandViewIconSprites[i].spriteName = GetCommandViewIconSpriteName(keyActionIdList[i], StaticFunction.GetMainClassType(classType));

            string spriteArrowName = GetCommandViewArrowSpriteName(keyActionDirectionList[i], keyActionHoldList[i]);
            // An empty arrow name hides the arrow for that slot.
            if (string.IsNullOrEmpty(spriteArrowName)) {
                _commandViewArrowSprites[i].gameObject.SetActive(false);
            } else {
                _commandViewArrowSprites[i].spriteName = spriteArrowName;
                _commandViewArrowSprites[i].gameObject.SetActive(true);
            }
        }
    }

	public void HideKeyActionCombo()
	{
		_commandViewObject.SetActive(false);
	}

    /// <summary>
    /// EVASION uses one shared icon for every class. SPECIAL maps to the class's "_b" icon and
    /// ATTACK to its "_a" icon. Any other key, or a class outside the six listed groups, yields an
    /// empty name.
    /// </summary>
    private string GetCommandViewIconSpriteName(KeyId keyActionId, CharacterClassType classType)
    {
        if (keyActionId == KeyId.EVASION)
            return "command_c";

        switch (classType)
        {
            case CharacterClassType.WARRIOR_ALL:
                switch (keyActionId)
                {
                    case KeyId.SPECIAL: return "command_warrior_b";
                    case KeyId.ATTACK: return "command_warrior_a";
                }
                break;

            case CharacterClassType.ARCHER_ALL:
                switch (keyActionId)
                {
                    case KeyId.SPECIAL: return "command_archer_b";
                    case KeyId.ATTACK: return "command_archer_a";
                }
                break;

            case CharacterClassType.CLERIC_ALL:
                switch (keyActionId)
                {
                    case KeyId.SPECIAL: return "command_cleric_b";
                    case KeyId.ATTACK: return "command_cleric_a";
                }
                break;

            case CharacterClassType.SORCERESS_ALL:
                switch (keyActionId)
                {
                    case KeyId.SPECIAL: return "command_sorceress_b";
                    case KeyId.ATTACK: return "command_sorceress_a";
                }
                break;

            case CharacterClassType.ACADEMIC_ALL:
                switch (keyActionId)
                {
                    case KeyId.SPECIAL: return "command_academic_b";
                    case KeyId.ATTACK: return "command_academic_a";
                }
                break;

            case CharacterClassType.ASSASSIN_ALL:
                switch (keyActionId)
                {
                    case KeyId.SPECIAL: return "command_assassin_b";
                    case KeyId.ATTACK: return "command_assassin_a";
                }
                break;
        }

        return string.Empty;
    }

    /// <summary>
    /// Hold takes precedence over direction. A direction outside the four listed yields an empty
    /// name, which hides the arrow.
    /// </summary>
    private string GetCommandViewArrowSpriteName(CameraDirection keyActionDirection, bool keyActionHold)
    {
		if (keyActionHold)
			return "command_arrow_hold";

        switch (keyActionDirection)
        {
            case CameraDirection.FORWARD: return "command_arrow_up";
            case CameraDirection.LEFT: return "command_arrow_left";
            case CameraDirection.RIGHT: return "command_arrow_right";
            case CameraDirection.BACK: return "command_arrow_down";
        }

        return string.Empty;
    }
#endregion

    /// <summary>
    /// The overlay sprite is looked up once, on the first positive alpha, and cached. A value of
    /// 0.01 or less hides it after the alpha is set. Before any positive alpha arrives the sprite
    /// is still null and nothing changes. Example: 0.005 sets the alpha and then deactivates the
    /// sprite.
    /// </summary>
    private void SetScreenBlindAlpha(float alpha)
    {
        if (alpha > 0f)
        {
            if (_blindSprite == null)
                _blindSprite = screenBlindUi.GetComponentInChildren<UISprite>();

            _blindSprite.gameObject.SetActive(true);
        }

        if (_blindSprite != null)
        {
            _blindSprite.alpha = alpha;

            if (alpha <= 0.01f)
                _blindSprite.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Updates the overlay each frame from the player, and does nothing without a player.
    /// </summary>
    private void UpdateScreenBlind(float deltaTime)
    {
        PlayerActor playerActor = GameManager.instance.currentGameModeController.teamManager.GetPlayerControllerActor();
        if (playerActor == null)
            return;

		// 미션에서 실패했을 때
		if (_missionFailedBlindAlpha != 0)
		{
			// Eases toward the failure darkness using deltaTime as the lerp factor. Example:
			// current 0, target 0.8, deltaTime 0.02 gives 0.016, and the gap shrinks each frame.
			_blindAlpha = Mathf.Lerp(_blindAlpha, _missionFailedBlindAlpha, deltaTime);
		}
		else	// 평소의 주변 시야 변경
		{
			// Outside mission failure the value is recomputed from the player every frame, so any
			// earlier lerped value is replaced.
			_blindAlpha = ET_SetScreenBrightness.ScreenBlind(playerActor);
		}

        SetScreenBlindAlpha(_blindAlpha);
    }

	public void ShowMessage(ShowMessageType type)
	{
		_showMessage.Show(type);
	}

	public void ShowDisplayAi(string stringId, float displayAiTime)
	{
		_showMessage.ShowDisplayAi(stringId, displayAiTime);
	}
	
	public void ShowDisplaySpeechBubbleID(Actor actor, string stringId, float displayAiTime)
	{
		// An inactive bubble is reused if there is one. A new one is created and pooled only when
		// none is inactive.
		GameBubbleText gameBubbleText = _bubbleTextList.Find(x=>!x.gameObject.activeSelf);
		if (null == gameBubbleText)
		{
			gameBubbleText = LoadBubbleText().GetComponent<GameBubbleText>();
			_bubbleTextList.Add(gameBubbleText);
		}
		// The reused or newly created bubble is then attached to the actor with the text and
		// display time.
		gameBubbleText.Activate(true, actor, stringId, displayAiTime);
	}
	
	public void ShowMissionTypeMsg(string stringID, bool isAutoDisable = true, params object[] args)
	{
		_showMissionMsg.Show(stringID, isAutoDisable, args);
	}
	
	public void HideMissionTypeMsg()
	{
		_showMissionMsg.Hide();
	}

	/// <summary>
	/// Fills the player panel and then the party panels. HP and stamina bars, their effect bars and
	/// their target values all get the same ratio, so no catch-up animation runs afterwards.
	/// </summary>
	public void SetArmyInfo()
	{
		if (!_uiLoaded)
			return;

		PlayerActor player = GameManager.instance.currentGameModeController.teamManager.GetPlayerControllerActor();
		if (player == null)
			return;
		
		float tempHp = player.GetHpRatio();
		_hpBar.value = tempHp;
		_hpBarEffect.value = tempHp;
		_hpTargetValue = tempHp;

		float tempStamina = player.GetStaminaRatio();
		_staminaBar.value = tempStamina;
		_staminaBarEffect.value = tempStamina;
		_staminaTargetValue = tempStamina;

		float tempFatal = player.GetSpRatio();
		// Maps the SP ratio into the range from _fatalSkillBarOffset to 1. Example: offset 0.2 and
		// ratio 0.5 give 0.5 * 0.8 + 0.2 = 0.6, and an empty gauge still shows 0.2.
		_fatalSkillBar.value = (tempFatal * (1f - _fatalSkillBarOffset)) + _fatalSkillBarOffset;

		_classLevel.text = player.GetLevel().ToString();
		
		// The fatal button is shown only when usable. A blocking status effect keeps it visible at
		// half alpha with its colliders disabled.
		bool enableFatal = player.IsUsableFatalState();
		bool enableControll = true;
		if (enableFatal) {
			if (player.HasFatalBlockStatusEffect()) {	// 스턴 등, 필살기 사용 불가.
				enableControll = false;
			}
		}
		fatalSkillButtonPortrait.gameObject.SetActive(enableFatal);
		StaticFunction.ChangeAlpha(fatalSkillButtonPortrait.transform, enableControll ? 1f : 0.5f, true, true, true);
		StaticFunction.EnableCollider(fatalSkillButtonPortrait.transform, enableControll);

		#region Buff Icon
		{
			// The shared builder is cleared before reuse. The background sprite becomes "fatal_"
			// plus the lowercased class name.
			_tempStrBuilder.Remove(0, _tempStrBuilder.Length);
			_tempStrBuilder.AppendFormat("fatal_{0}", player.GetCharacterClass().ToString().ToLower());
			
			UISprite bgSprite = fatalSkillButtonPortrait.transform.Find("ButtonFatal/BackGround").GetComponent<UISprite>();
			bgSprite.spriteName = _tempStrBuilder.ToString();
			bgSprite.MakePixelPerfect();
			// Scaled to 1.2 after MakePixelPerfect, so the enlargement applies on top of the
			// sprite's native size.
			bgSprite.transform.localScale = Vector3.one * 1.2f;
		}
		
		RefreshBuffIcon(player.statusEffect, _buffGrid);
		#endregion
		
		#region 캐릭터 마크

		// The hit, warning and die sprites all use the class symbol name with "_hit" appended.
		string classSymbolName = UIProperty.GetCharacterSymbolName(player.characterData.classType);
		_classSymbolNormal.spriteName = classSymbolName;
		var tempName = classSymbolName + "_hit";
		_classSymbolHit.spriteName = tempName;
		_classSymbolWarning.spriteName = tempName;
		_classSymbolDie.spriteName = classSymbolName + "_hit";

		#endregion

		InitBattlePotion();
        InitHardModeBuffInfo();

        attackTexture.mainTexture = jRes.LoadData_UI<Texture>("Textures/M4_Textures/Icon_Action/" + UIProperty.GetAttackTextureName(player.characterData.mainClassType));
        specialTexture.mainTexture = jRes.LoadData_UI<Texture>("Textures/M4_Textures/Icon_Action/" + UIProperty.GetSpecialTextureName(player.characterData.mainClassType));
			
		// In landscape, and for a ghost actor, the move pad's centre sprite is shown and its
		// attack button hidden. Only a non-ghost in portrait gets the attack button inside the
		// move pad.
		if (RotationManager.Instance.isLandscape)
		{
			controlMoveUi.Find("BackDirect/TouchCenter").GetComponent<UISprite>().enabled = true;
			controlMoveUi.Find("BackDirect/TouchCenter/Attack").gameObject.SetActive(false);
        }
		else if (player.actorType == ActorType.GHOST)
		{
			controlMoveUi.Find("BackDirect/TouchCenter").GetComponent<UISprite>().enabled = true;
			controlMoveUi.Find("BackDirect/TouchCenter/Attack").gameObject.SetActive(false);
		}
		else
		{
			controlMoveUi.Find("BackDirect/TouchCenter").GetComponent<UISprite>().enabled = false;
			controlMoveUi.Find("BackDirect/TouchCenter/Attack").gameObject.SetActive(true);
		}

		// Confusion dims the control buttons to 0.5 and locks input. _buttonAlpha guards both
		// branches, so the change is applied once when confusion begins and undone once when it
		// ends.
		if (ET_Confuse.IsEnable(player))
		{
			if (_buttonAlpha > 0.5f)
			{
				_buttonAlpha = 0.5f;
				ChangeControllButtonEnable(false,_buttonAlpha);
				missionClearQuestModeController.gameInputManager.lockInput = true;
			}
		}
		else if (_buttonAlpha < 1f)
		{
			_buttonAlpha = 1f;
			ChangeControllButtonEnable(true,_buttonAlpha);
			missionClearQuestModeController.gameInputManager.lockInput = false;
		}
		
		// The simulation flag picks which party source fills the comrade panels.
		if (GameTestProperty.bSimulationMode)
			SetNestPartyInfo();
		else
			SetComradeInfo();
	}
	
	/// <summary>
	/// Hides the fatal button only when the player's special skill type is NONE. It never shows the
	/// button.
	/// </summary>
	public void HidePlayerFatalSkillButton()
	{
		PlayerActor player = GameManager.instance.currentGameModeController.teamManager.GetPlayerControllerActor();
		if (player != null && player.characterData.playerStat.specialSkillType == SpecialSkillType.NONE)
		{
			fatalSkillButtonPortrait.gameObject.SetActive(false);
		}
	}

    /// <summary>
    /// For each comrade slot i, looks up the actor at party position i + 1 in team 1. Slot 0 reads
    /// position 1, and an empty position hides the slot's panel.
    /// </summary>
    private void SetComradeInfo()
    {
        PlayerActor comrade = null;

		float tempFatal = 0f;

		for (int i = 0; i < GameManager.instance.gameSetupTable.MaxComradeCount; ++i)
		{
			comrade = GameManager.instance.currentGameModeController.teamManager.GetPlayerActor(1, _playerData.GetGuidByPartyPosition(i + 1));
			
			if (comrade == null)
			{
				_tempStrBuilder.Remove(0, _tempStrBuilder.Length);
				_tempStrBuilder.AppendFormat("Show_Status/Team{0}", i);
				screenComradeUi.Find(_tempStrBuilder.ToString()).gameObject.SetActive(false);
			}
			else
			{
				_tempStrBuilder.Remove(0, _tempStrBuilder.Length);
				_tempStrBuilder.AppendFormat("Show_Status/Team{0}", i);
				var comradeObj = screenComradeUi.Find(_tempStrBuilder.ToString()).gameObject;
				comradeObj.SetActive(true);
				comradeObj.transform.Find("Friend").gameObject.SetActive(comrade == FriendManager.instance.accompanyFriend);

                // Same one-time dimming rule as the player buttons, tracked per slot through
                // _comradeList[i].alpha.
                if (ET_Confuse.IsEnable(comrade))
                {
                    if (_comradeList[i].alpha > 0.5f)
                    {
                        _comradeList[i].alpha = 0.5f;
                        StaticFunction.ChangeAlpha(comradeObj.transform, _comradeList[i].alpha, true, true, true);
                    }
                }
                else if (_comradeList[i].alpha < 1f)
                {
                    _comradeList[i].alpha = 1f;
                    StaticFunction.ChangeAlpha(comradeObj.transform, _comradeList[i].alpha, true, true, true);
                }
                #region 미션을 클리어하지 못한 상태의 입력 동작.
				// 미션 클리어 조건 미달인 상황에서 나중에 들어온 동맹들
				if (GameTestProperty.bSimulationMode == false)
				{
					// SetArmyInfo calls this method only outside simulation mode, so from there
					// each present comrade is set to COMRADE control and given a touch input on
					// every call.
					comrade.controllerType = CharacterControllerType.COMRADE;
					missionClearQuestModeController.gameInputManager.AddInput<TouchGameInput>(comrade, false);
				}
                #endregion
                
				string classSymbolName = UIProperty.GetCharacterSymbolName(comrade.characterData.classType);
				_comradeList[i].classSymbolNormal.spriteName = classSymbolName;
				var temp = classSymbolName + "_hit";
				_comradeList[i].classSymbolHit.spriteName = temp;
				_comradeList[i].classSymbolWarning.spriteName = temp;
				_comradeList[i].classSymbolDie.spriteName = classSymbolName + "_hit";

				#region HP
                // The target value equals the bar value so no HP catch-up animation runs.
                _comradeList[i].hpBar.value = comrade.GetHpRatio();
                _comradeList[i].hpTargetValue = comrade.GetHpRatio();
				#endregion

				#region FatalGage
				tempFatal = comrade.GetSpRatio();
				_comradeList[i].fatalSlider.value = (tempFatal * (1f - _fatalSkillBarOffset)) + _fatalSkillBarOffset;
				#endregion

				_comradeList[i].charLevel.text = comrade.GetLevel().ToString();

				#region Fatal Button
				bool enableFatal = comrade.IsUsableFatalState();
				bool enableControll = true;
				if (enableFatal) {
					if (comrade.HasFatalBlockStatusEffect()) {	// 스턴 등, 필살기 사용 불가.
						enableControll = false;
					}
				}

                // The fatal button and its background follow the same show-and-dim rule as the
                // player's fatal button.
                _comradeList[i].fatalSkillButton.SetActive(enableFatal);
				StaticFunction.ChangeAlpha(_comradeList[i].fatalSkillButton.transform, enableControll ? 1f : 0.5f, true, true, true);
				StaticFunction.EnableCollider(_comradeList[i].fatalSkillButton.transform, enableControll);

                _comradeList[i].fatalBg.SetActive(enableFatal);
				StaticFunction.ChangeAlpha(_comradeList[i].fatalBg.transform, enableControll ? 1f : 0.5f, true, true, true);
				StaticFunction.EnableCollider(_comradeList[i].fatalBg.transform, enableControll);

				_tempStrBuilder.Remove(0, _tempStrBuilder.Length);
				_tempStrBuilder.AppendFormat("fatal_{0}", comrade.GetCharacterClass().ToString().ToLower());
				_comradeList[i].fatalSprite.spriteName = _tempStrBuilder.ToString();
				#endregion

                // The blacklist marker is always hidden on this path. Only SetNestPartyInfo sets
                // it from the friend lists.
                _comradeList[i].blackListUserObj.SetActive(false);
            }
        }
    }
	
	/// <summary>
	/// Hides every comrade panel first, then fills panels in order for each non-null simulation
	/// army entry. realIndex packs the entries, so null entries leave no gaps. Fatal controls are
	/// always hidden here, and the friend and blacklist markers are looked up by user_guid.
	/// </summary>
	private void SetNestPartyInfo()
	{
		PlayerActor comrade = null;
		
		float tempFatal = 0f;
		
		int realIndex = 0;
		for (int i = 0; i < GameManager.instance.gameSetupTable.MaxComradeCount; ++i)
		{
			_tempStrBuilder.Remove(0, _tempStrBuilder.Length);
			_tempStrBuilder.AppendFormat("Show_Status/Team{0}", i);
			screenComradeUi.Find(_tempStrBuilder.ToString()).gameObject.SetActive(false);
		}
		
		foreach (var c in SimulationManager.instance.simulationArmyList)
		{
			if (c.Value == null) continue;
			comrade = c.Value;
			if (comrade == null)
				continue;
			{
				_tempStrBuilder.Remove(0, _tempStrBuilder.Length);
				_tempStrBuilder.AppendFormat("Show_Status/Team{0}", realIndex);
				var comradeObj = screenComradeUi.Find(_tempStrBuilder.ToString()).gameObject;
				comradeObj.SetActive(true);
				
				if (ET_Confuse.IsEnable(comrade))
				{
					if ( _comradeList[realIndex].alpha > 0.5f)
					{
						_comradeList[realIndex].alpha = 0.5f;
						StaticFunction.ChangeAlpha(comradeObj.transform, _comradeList[realIndex].alpha, true, true, true);
					}
				}
				else if (_comradeList[realIndex].alpha < 1f)
				{
					_comradeList[realIndex].alpha = 1f;
					StaticFunction.ChangeAlpha(comradeObj.transform, _comradeList[realIndex].alpha, true, true, true);
				}

				string classSymbolName = UIProperty.GetCharacterSymbolName(comrade.characterData.classType);
				_comradeList[realIndex].classSymbolNormal.spriteName = classSymbolName;
				var temp = classSymbolName + "_hit";
				_comradeList[realIndex].classSymbolHit.spriteName = temp;
				_comradeList[realIndex].classSymbolWarning.spriteName = temp;
				_comradeList[realIndex].classSymbolDie.spriteName = classSymbolName + "_hit";
				
				#region HP
				_comradeList[realIndex].hpBar.value = comrade.GetHpRatio();
				_comradeList[realIndex].hpTargetValue = comrade.GetHpRatio();
				#endregion
				
				#region FatalGage
				tempFatal = comrade.GetSpRatio();
				_comradeList[realIndex].fatalSlider.value = (tempFatal * (1f - _fatalSkillBarOffset)) + _fatalSkillBarOffset;
				#endregion
				
				_comradeList[realIndex].charLevel.text = comrade.GetLevel().ToString();
				
				#region Fatal Button
				_comradeList[realIndex].fatalSkillButton.SetActive(false);
				_comradeList[realIndex].fatalBg.SetActive(false);
				
				#endregion

				// Both markers are set on each call, so a panel reused for a different actor shows
				// that actor's current friend status.
				_comradeList[realIndex].blackListUserObj.SetActive(FriendManager.instance.GetIsBlackList(comrade.user_guid));
				_comradeList[realIndex].friendUserObj.SetActive(FriendManager.instance.GetIsFriendList(comrade.user_guid));

				realIndex++;
			}
		}
	}
}
