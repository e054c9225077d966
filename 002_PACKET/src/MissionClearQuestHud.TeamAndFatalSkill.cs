/*
 * Drives the battle HUD's controls and overlays. It dims or enables the control buttons, tracks
 * one boss's HP panel, and handles comrade portrait taps, press-drag-release gestures and buttons
 * that fire fatal skills. It also toggles auto play and camera lock-on, and places off-screen
 * direction arrows, speech bubbles, monster HP bars and chat boxes. Comrade buttons map party
 * position p to _comradeList[p - 1]. Fatal skill effects registered per character guid by
 * SetFatalSkillUIEffect play one at a time, with later requests queued until FatalSkillEffectEnd
 * releases the next. UpdateDirectionArrow and UpdateBubbleText lazily cache the 3D camera and
 * scale its screen points into HUD units with _widthRatio and _heightRatio before clamping them to
 * the screen edge.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

public partial class MissionClearQuestHud : BattleHud
{
    /// <summary>
    /// Applies one alpha to the attack, move, auto, evasion and skill controls and switches their
    /// colliders with isEnable. The fatal skill portrait only gets the alpha, so its collider is
    /// not touched here.
    /// </summary>
    private void ChangeControllButtonEnable(bool isEnable, float alpha)
    {
        if (!isEnable)
        {
            // Key input is reset only on the disabling path, before any button loses its collider.
            missionClearQuestModeController.InitKeyInput();
        }

        // 공격
        Transform attackUi = attackButton.transform;
        attackTween.ResetAll();
        StaticFunction.ChangeAlpha(attackUi, alpha);
        StaticFunction.EnableCollider(attackUi, isEnable);

        // 이동
        StaticFunction.ChangeAlpha(controlMoveUi.transform, alpha);
        StaticFunction.EnableCollider(controlMoveUi.transform, isEnable);

        // 오토
        StaticFunction.ChangeAlpha(screenAutoUi.transform, alpha);
        StaticFunction.EnableCollider(screenAutoUi.transform, isEnable);

        // 회피
        if (null != evasionTween)
        {
            evasionTween.ResetAll();
            // Alpha and collider go to the sprite's parent, so the whole evasion button object
            // changes, not only the sprite.
            StaticFunction.ChangeAlpha(evasionSprite.transform.parent, alpha);
            StaticFunction.EnableCollider(evasionSprite.transform.parent, isEnable);
        }
        
        // 스킬
        specialTween.ResetAll();
        StaticFunction.ChangeAlpha(specialButton.transform, alpha);
        StaticFunction.EnableCollider(specialButton.transform, isEnable);

        // 필살기
        StaticFunction.ChangeAlpha(fatalSkillButtonPortrait.transform, alpha);
    }

    #region Hit Boss Ui Function

    /// <summary>
    /// 보스 컨트롤러 설정
    /// </summary>
    public void SetBossController(ActorController actorController)
    {
        // Passing null clears the tracked boss but leaves the boss panel as it is; only a non-null
        // controller shows the panel and fills it right away.
        _bossController = actorController;

        if (null != _bossController)
        {
            ShowBossUI(true);
            UpdateBossUI();
        }
    }

    /// <summary>
    /// Boss Ui 찾기
    /// </summary>
    private Transform GetBossUI()
    {
        // The boss panel is taken to be the first child of screenBossUi.
        return screenBossUi.GetChild(0);
    }

    /// <summary>
    /// Boss Ui 표시
    /// </summary>
    public void ShowBossUI(bool show)
    {
        Transform findUI = GetBossUI();
        if (null != findUI)
            findUI.gameObject.SetActive(show);
    }

    /// <summary>
    /// Boss Ui 갱신
    /// </summary>
    public void UpdateBossUI()
    {
        // With no boss set this is a no-op, so it can be called repeatedly after the boss is
        // cleared.
        if (null != _bossController)
        {
            Transform findUI = GetBossUI();
            if (findUI == null) return;

            float fillAmount = _bossController.actor.GetHpRatio();

            // The HP ratio is clamped before becoming a fill amount: a ratio of 1.2 fills the bar
            // fully and -0.1 empties it.
            fillAmount = Mathf.Clamp01(fillAmount);

            var liSpr = GameUtility.GetComponentsInChildren<UISprite>(findUI);
            foreach (var spr in liSpr)
            {
                string strName = spr.gameObject.name;
                // Only the child sprite named Bar_HP is written; every other sprite, Face
                // included, is left unchanged.
                switch (strName)
                {
                    case "Bar_HP": spr.fillAmount = fillAmount; break;
                    case "Face":
                    default:
                        break;
                }
            }
            var liLabel = GameUtility.GetComponentsInChildren<UILabel>(findUI);
            foreach (var lab in liLabel)
            {
                string strName = lab.gameObject.name;
                switch (strName)
                {
                    case "Level": break;
                    default:
                        break;
                }
            }
            {
                // Once the boss reaches DIE_END, the controller is cleared through
                // SetBossController(null), so later calls stop updating the bar while the panel
                // stays shown.
                if (_bossController.actionKind == ActionKind.DIE_END)
                {
                    SetBossController(null);
                }
            }

        }
    }

    #endregion

    /// <summary>
    /// True only when the controlled player actor exists and is dead; gravestone taps use this to
    /// decide whether the revive popup may open.
    /// </summary>
    private bool CanRevivePlayerActor()
    {
        var player = GameManager.instance.currentGameModeController.teamManager.GetPlayerControllerActor();
        if (null != player && true == player.dead)
            return true;

        return false;
    }
    
    /// <summary>
    /// 팀 컴라드 버튼 눌림
    /// </summary>
    public void OnClickedTeam(ButtonListener _btn)
    {
        // The button index doubles as the party position passed to ChangePlayerCharacter and to
        // the revive popup below.
        int index = _btn.index;

        if (GameTestProperty.bSimulationMode == true)
            return;

        // In tutorial battles the tap only switches characters, refreshing the army info on
        // success, and never reaches the revive logic.
        if (tutorialBattleModeController != null)
        {
            if (tutorialBattleModeController.ChangePlayerCharacter(index))
                SetArmyInfo();

            return;
        }

        // 전원 죽었는지 체크
        bool allPlayerDead = true;
        // Only team 1 actors whose guid appears in the player's own character data count. If there
        // is no such actor, or all of them are dead, allPlayerDead stays true and the tap is
        // ignored.
        var teamActors = GameManager.instance.currentGameModeController.teamManager.GetTeamActorList(1);
        for( int i = 0; i < teamActors.Count; ++i )
        {
            var findCharData = GameManager.instance.playerData.characterDataList.Find
                (
                    x => x.guid == teamActors[i].GetGUID()
                );

            if( null != findCharData )
            {
                if (false == teamActors[i].dead)
                {
                    allPlayerDead = false;
                    break;
                }
            }
        }

        if (allPlayerDead == true)
            return;


        bool clickedDarkLair = false;

        PlayerActor reviveActor = null;
        bool clickedGravestone = false;

        // ChangePlayerCharacter reports through its out values whether a dark lair slot or a
        // gravestone was hit and which actor would be revived. Those values are only read when the
        // switch fails.
        if (missionClearQuestModeController.ChangePlayerCharacter(index, false, out clickedDarkLair, out clickedGravestone, out reviveActor))
            SetArmyInfo();
        else
        {
            // 중첩던전일때는 부활 제안을 띄우지 않는다.
            if (QuestManager.instance.GetMissionMode() == QuestManager.EMissionMode.DarkLair)
                return;


            // A failed tap on the accompanying friend shows a toast instead of a popup: one text
            // while the friend is alive, another when dead. The friend is never offered the revive
            // popup from here.
            if (clickedDarkLair && reviveActor != null && reviveActor == FriendManager.instance.accompanyFriend)
            {
                if (false == reviveActor.dead)
                    Overlay.instance.ActivateToastMessageLocalized("GameUI_Popup_Toast_Cannot_Chage_To_Friend");
                else
                    Overlay.instance.ActivateToastMessageLocalized("GameUI_Popup_Toast_Cannot_Revive_Friend");

                Overlay.instance.DisableClickToastMessage();
                return;
            }


            // 부활 팝업 띄우기
            int partyPosition = index;
            // A gravestone tap revives from party position 0 and goes on only while the controlled
            // player is dead. Any other slot stops if its actor is already reviving.
            if (clickedGravestone)
            {
                if (CanRevivePlayerActor() == false)
                    return;

                partyPosition = 0;
            }
            else
            {
                if (reviveActor != null && ET_Revive.IsReviving(reviveActor))
                    return;
            }

            if (QuestManager.instance.processMissionInfo != null)
            {
                // When the mission limits revives, the failed tap ends without a popup.
                bool limitRevive = QuestManager.instance.processMissionInfo.IsUseLimitMissionBy(MISSION_OPTION.REVIVE_LIMIT);
                if (!limitRevive)
                {
                    // The restart UI is hidden before the merged recover popup for this party
                    // position is queued.
                    ShowRestartUI(false);

                    PopupManager.instance.EnqueueIfNot<Popup_MergedRecover>
                        (
                            new RecoverPopupParam(RECOVER_POPUP_TYPE.FOR_STAGE_ONE, partyPosition)
                        );
                }
            }
        }
    }

    /// <summary>
    /// 팀 컴라드 필살기 버튼 눌림
    /// </summary>
    public void OnPressedTeam(ButtonListener _btn, bool isPress)
    {
        // The comrade at this button's party position in team 1 is looked up; a null result stays
        // null through the cast and is checked below.
        PlayerActor playerActor = (PlayerActor)GameManager.instance.currentGameModeController.teamManager
            .GetPlayerActor(1, _playerData.GetGuidByPartyPosition(_btn.index));

        if (isPress)
        {
            // Pressing resets the accumulated drag. The drag handler is attached only while the
            // fatal skill is usable, so an unusable comrade's button does not move.
            _teamDragDelta = 0f;

            if (playerActor != null && playerActor.IsUsableFatalSkill())
                _btn.OnDraged = OnDraggedTeam;
        }
        else
        {
            // On release the skill fires only if the button sits at x of -120 or further left; a
            // release at -80, for example, just snaps back.
            if (-120f >= _btn.transform.localPosition.x)
            {
                if (playerActor == null || !playerActor.IsUsableFatalSkill() || 
                    ET_Confuse.IsEnable(playerActor) == true)
                    return;

                // The comrade's AI is paused before the attempt, even when UseFatalSkill then
                // fails.
                playerActor.actorAi.PauseAI();

                // 필살기 실행
                if (playerActor.UseFatalSkill())
                {
                    // Party position p pairs with _comradeList[p - 1]; position 1 uses entry 0.
                    _comradeList[_btn.index - 1].fatalSkillTouchEffect.SetActive(true);
                    SetArmyInfo();
                    OnPlayFatalSkillEffect(playerActor.GetGUID());
                }
            }

            // Whatever the outcome, the drag handler is detached and the button returns to its
            // rest position.
            _btn.OnDraged = null;
            _btn.transform.localPosition = Vector3.zero;
        }
    }

    /// <summary>
    /// 팀 컴라드 버튼 드래그
    /// </summary>
    public void OnDraggedTeam(ButtonListener _btn, Vector2 delta)
    {
        // Horizontal drag is scaled by _widthRatio into HUD units and summed since the press, so
        // the button follows the finger's total movement.
        _teamDragDelta += delta.x * _widthRatio;
        _btn.transform.localPosition = new Vector3(_teamDragDelta, 0f, 0f);

        // Past _teamDragLimit.x the button is pinned at the limit and the activate effect shows.
        // Otherwise the effect is hidden and rightward positions are pinned at 0. _teamDragDelta
        // itself is not clamped, so after overshooting, the drag must come back by the whole
        // overshoot before the button moves again.
        if (_teamDragLimit.x > _btn.transform.localPosition.x)
        {
            _comradeList[_btn.index - 1].fatalSkillActivateEffect.SetActive(true);
            _btn.transform.localPosition = _teamDragLimit;
        }
        else
        {
            _comradeList[_btn.index - 1].fatalSkillActivateEffect.SetActive(false);

            if (0f < _btn.transform.localPosition.x)
                _btn.transform.localPosition = Vector3.zero;
        }
    }

    /// <summary>
    /// 잠금 버튼 눌림
    /// </summary>
    public void OnClickLockButton()
    {
		// While the player's AI is active the lock button does nothing.
		PlayerActor playerActor = missionClearQuestModeController.teamManager.GetPlayerControllerActor();
        if (playerActor.actorAi.IsActive())
            return;

        // Works as a toggle: an active lock-on is released; otherwise an other-team target is
        // searched from the player's position and facing.
        if (CameraController.camera3d.isLockOn)
        {
            CameraController.camera3d.SetLockOff();
        }
        else
        {
            Transform point = null;
            var target = BattleUtility.FindTarget(
                playerActor.transform.position, playerActor.transform.forward, TeamCheckType.OtherTeam, playerActor, ref point);
            if (target != null)
            {
                CameraController.camera3d.SetLockOn(target, point);
            }
            else if (!CameraController.camera3d.isLockOn)
            {
                // With no target found, the camera switches to the army focus property instead of
                // locking.
                CameraController.camera3d.SetCameraProperty(CameraController.camera3d.cameraPropertyManager.armyFocusCamera);
            }
        }
    }

    /// <summary>
    /// 필살기 버튼 눌림
    /// </summary>
    public void OnClickFatalSkillButton()
    {
        // Goes through a coroutine so the skill is used one frame after the click.
        StartCoroutine(CrtOnClickFatalSkillButton());
    }
    IEnumerator CrtOnClickFatalSkillButton()
    {
        PlayerActor player = GameManager.instance.currentGameModeController.teamManager.GetPlayerControllerActor();
        // A confused player cannot use the fatal skill here; the click is dropped.
        if (ET_Confuse.IsEnable(player) == false)
        {
			yield return null;

            // The AI is paused only while auto is on, so it does not act during the skill.
            if (IsAutoActive())
                player.actorAi.PauseAI();

            player.UseFatalSkill();

            // After the use, the portrait is hidden if the character's special skill type is NONE.
            if (player.characterData.playerStat.specialSkillType == SpecialSkillType.NONE)
                fatalSkillButtonPortrait.gameObject.SetActive(false);

            // The custom event fires after the call whether or not UseFatalSkill succeeded.
            EventManager.Instance.LatentTriggerCustomEvent("CUSTOMEVENT_USE_FATAL_SKILL");
        }
    }

    /// <summary>
    /// 팀 0번째 캐릭터의 필살기 버튼 눌림
    /// </summary>
    public void OnClickTeam0FatalSkillButton()
    {
        // Same flow as a successful drag release in OnPressedTeam, fixed to party position 1 and
        // _comradeList[0]. A missing or confused comrade ends it before the AI is paused.
        PlayerActor playerActor = (PlayerActor)GameManager.instance.currentGameModeController.teamManager
            .GetPlayerActor(1, _playerData.GetGuidByPartyPosition(1));

        if (null == playerActor || ET_Confuse.IsEnable(playerActor) == true)
            return;

        playerActor.actorAi.PauseAI();

        // 필살기 실행
        if( playerActor.UseFatalSkill() )
        {
            _comradeList[0].fatalSkillTouchEffect.SetActive( true );
            SetArmyInfo();
            OnPlayFatalSkillEffect( playerActor.GetGUID() );
        }
    }

    /// <summary>
    /// 팀 1번째 캐릭터의 필살기 버튼 눌림
    /// </summary>
    public void OnClickTeam1FatalSkillButton()
    {
        // Party position 2 pairs with _comradeList[1].
        PlayerActor playerActor = (PlayerActor)GameManager.instance.currentGameModeController.teamManager
            .GetPlayerActor(1, _playerData.GetGuidByPartyPosition(2));

        if (null == playerActor || ET_Confuse.IsEnable(playerActor) == true)
            return;

        playerActor.actorAi.PauseAI();

        // 필살기 실행
        if( playerActor.UseFatalSkill() )
        {
            _comradeList[1].fatalSkillTouchEffect.SetActive( true );
            SetArmyInfo();
            OnPlayFatalSkillEffect( playerActor.GetGUID() );
        }
    }

    /// <summary>
    /// 팀 2번째 캐릭터의 필살기 버튼 눌림
    /// </summary>
    public void OnClickTeam2FatalSkillButton()
    {
        // Party position 3 pairs with _comradeList[2].
        PlayerActor playerActor = (PlayerActor)GameManager.instance.currentGameModeController.teamManager
            .GetPlayerActor(1, _playerData.GetGuidByPartyPosition(3));

        if (null == playerActor || ET_Confuse.IsEnable(playerActor) == true)
            return;

        playerActor.actorAi.PauseAI();

        // 필살기 실행
        if( playerActor.UseFatalSkill() )
        {
            _comradeList[2].fatalSkillTouchEffect.SetActive( true );
            SetArmyInfo();
            OnPlayFatalSkillEffect( playerActor.GetGUID() );
        }
    }

    /// <summary>
    /// 팀 컴라드 버튼 필살기 연출
    /// </summary>
    public void OnPlayFatalSkillEffect(CharacterKeyType inGUID)
    {
        // Shows the effect registered for this guid unless another registered effect is still
        // active. In that case the effect is appended to _fatalSkillWaitList for
        // FatalSkillEffectEnd to start later. A guid with no registered effect is ignored.
        GameObject findSkillEffect = null;
        if( _fatalSkillEffectList.TryGetValue( inGUID, out findSkillEffect ) == true )
        {
            foreach( var data in _fatalSkillEffectList )
            {
                // The requested effect is skipped in the scan, so re-triggering an effect that is
                // already playing does not queue it.
                if( findSkillEffect == data.Value )
                    continue;

                if (data.Value.activeSelf == true)
                {
                    _fatalSkillWaitList.Add( findSkillEffect );
                    return;
                }
            }

            findSkillEffect.SetActive( true );
        }
    }

    /// <summary>
    /// 팀 컴라드 버튼의 필살기 연출 세팅
    /// </summary>
    public void SetFatalSkillUIEffect()
    {
        // Effects are created under Show_Status; if that node is missing nothing is registered and
        // OnPlayFatalSkillEffect finds no effects.
        Transform jobStatus = transform.Find( "Screen_Team_Status/Show_Status" );
        if (null == jobStatus)
            return;

        GameObject origin = null;
        CharacterClassType jobType = CharacterClassType.NONE;
        // Walks party positions 0 to MaxComradeCount - 1, skipping empty positions (class NONE)
        // and classes with no effect path.
        for( int i = 0; i < GameManager.instance.gameSetupTable.MaxComradeCount; i++ )
        {
            CharacterKeyType guid = _playerData.GetGuidByPartyPosition( i );
            jobType = _playerData.GetClassTypeByPartyPosition( i );

            if (jobType == CharacterClassType.NONE)
                continue;

            string findPath = UIProperty.GetFatalSkillEffectName( jobType );
            if (findPath.IsNoneOrEmpty())
                continue;

            origin = jRes.LoadData_FX<GameObject>(findPath);
            // NGUITools.AddChild instantiates the effect under Show_Status. Its local transform is
            // then copied from the prefab, and it starts hidden until a fatal skill plays it.
            GameObject newObj = NGUITools.AddChild(jobStatus.gameObject, origin);
            if (null != newObj)
            {
                UI_ObjectActiveSet objBindData = newObj.GetComponent<UI_ObjectActiveSet>();
                if (null != objBindData)
                {
                    objBindData.SetTargetAt(0, newObj);
                    objBindData.SetTargetAt(1, this.gameObject);
                }

                newObj.transform.localPosition = origin.transform.localPosition;
                newObj.transform.localRotation = origin.transform.localRotation;
                newObj.transform.localScale = origin.transform.localScale;
                newObj.SetActive(false);

                // Effects are keyed by the same character guid that OnPlayFatalSkillEffect
                // receives.
                _fatalSkillEffectList.Add( guid, newObj );
            }
        }
    }

    /// <summary>
    /// 팀 컴라드 버튼의 필살기 연출 끝남
    /// </summary>
    public void FatalSkillEffectEnd()
    {
        // Starts the oldest queued effect, so waiting effects play in request order, one per call.
        if (_fatalSkillWaitList.Count > 0)
        {
            _fatalSkillWaitList[0].SetActive( true );
            _fatalSkillWaitList.RemoveAt( 0 );
        }
    }

    /// <summary>
    /// 오토 버튼 눌림
    /// </summary>
	public void OnClickAutoButton()
	{
		if (missionClearQuestModeController != null)
		{
			missionClearQuestModeController.CancelDelayedStartPlayerAi();
		}
		// The delayed AI start was cancelled first; auto is then flipped from its current state.
		ActivateAuto(!IsAutoActive());
	}
    
    /// <summary>
    /// 오토 UI 표시 갱신
    /// </summary>
    public void RestoreActivateAuto()
    {
        // Re-applies the current auto state, rerunning ActivateAuto's AI and camera handling
        // without flipping it.
        ActivateAuto(IsAutoActive());
    }

    /// <summary>
    /// 오토 활/비활성
    /// </summary>
	public void ActivateAuto(bool activate)
	{
        // Tutorial battles, and a player in a special action, ignore auto changes, so the button
        // and AI keep their state.
        if (tutorialBattleModeController != null)
            return;

        PlayerActor playerActor = missionClearQuestModeController.teamManager.GetPlayerControllerActor();
        if (playerActor.IsPlayingSpecialAction())
            return;

		if(activate)
		{
			SetAutoActive();
            // Turning auto on starts the AI only for a living player whose AI is not paused,
            // ending any run first.
            if(!playerActor.dead && !playerActor.actorAi.IsPaused())
            {
                playerActor.actorController.RunEnd();
				playerActor.actorAi.ActiveAI();
            }
		}
		else
		{
			SetAutoNormal();
            if(!playerActor.dead)
            {
                // Turning auto off ends running, deactivates the AI and clears its pause, so a
                // later switch back on finds it unpaused.
                playerActor.actorController.RunEnd();
                playerActor.actorAi.DeactiveAI(true);
                playerActor.actorAi.RemovePause();
            }

			// 스페셜 카메라 처리
			Camera3D cam3d = CameraController.camera3d;
			// Turning auto off resets a Skill or Target special camera. Lock-on is then released
			// only if clearing the player's target succeeds. In both branches the SKILL_ARMY
			// camera speed is popped afterwards.
			switch (cam3d.specialCamType)
			{
			case Camera3DMove.ESpecialCam_Type.Skill:
				cam3d.ResetSpecialCameraProperty(Camera3DMove.ESpecialCam_Type.Skill);
				break;
			case Camera3DMove.ESpecialCam_Type.Target:
				cam3d.ResetSpecialCameraProperty(Camera3DMove.ESpecialCam_Type.Target);
				break;
			}
			// 록온 해제
            if (CameraController.camera3d.isLockOn && playerActor.SetTargetActor(null, null, false, true))
                CameraController.camera3d.SetLockOff();
		}

		//카메라 무브를 스킬시점으로했으면 이걸 초기화 해줘야한다.
		CameraController.camera3d.PopSpeed(CameraSpeedType.SKILL_ARMY, CharacterKeyType.DefaultValue);

        // The auto flag is stored on the quest manager except in tutorial mode.
        if (QuestManager.instance != null && !(QuestManager.instance.IsTutorialMode()))
        {
            QuestManager.instance.IsAutoPlayMode = activate;
        }
	}
    
    /// <summary>
    /// 옵션버튼 눌림
    /// </summary>
    public void OnClickOption()
    {
        ShowRestartUI(true);
    }

    /// <summary>
    /// 부활하기 버튼 눌림
    /// </summary>
    public void OnClickWatchingRecover()
    {
        screenWatchingRecover.gameObject.SetActive(false);

        var recoType = RECOVER_POPUP_TYPE.FOR_NEST_POSSIBLE;
        // With zero mission revives left the popup opens as FOR_NEST_IMPOSSIBLE; any other count
        // gives FOR_NEST_POSSIBLE.
        if (QuestManager.instance.missionRevivalCountLeft == 0)  //미션 부활 실패 팝업
            recoType = RECOVER_POPUP_TYPE.FOR_NEST_IMPOSSIBLE;

        PopupManager.instance.EnqueueIfNot<Popup_MergedRecover>(
            new RecoverPopupParam(recoType));
    }

    /// <summary>
    /// 방향 화살표 대상 갱신
    /// </summary>
    public void StartShowDirectionArrow()
    {
        UpdatePawnList();
    }

    public void UpdatePawnList()
    {
        // Rebuilds the list from scratch: team 2 actors first, then team 1; when team 2 has no
        // list only team 1 is used. This order decides which arrow each off-screen actor gets.
        _pawnList.Clear();

        List<Actor> pawnList = GameManager.instance.currentGameModeController.teamManager.GetTeamActorList(2);
        if (pawnList == null)
        {
            pawnList = GameManager.instance.currentGameModeController.teamManager.GetTeamActorList(1);
            if (pawnList != null && pawnList.Count > 0)
            {
                _pawnList.AddRange(pawnList);
            }
        }
        else
        {
            if (pawnList.Count > 0)
            {
                _pawnList.AddRange(pawnList);
            }
            // check player
            pawnList = GameManager.instance.currentGameModeController.teamManager.GetTeamActorList(1);
            if (pawnList != null && pawnList.Count > 0)
            {
                _pawnList.AddRange(pawnList);
            }
        }
    }

    GameObject LoadDirectionArrow()
    {
        // Returns null when the prefab fails to load or instantiate.
        GameObject fileObject = jRes.LoadData<GameObject>("UI/ShowUI/Show_DirectionArrow", "None");
        if (fileObject == null)
        {
            return null;
        }

        GameObject newObj = null;
        if ((newObj = Instantiate<GameObject>(fileObject)) == null)
        {
            return null;
        }

        // Setting transform.parent keeps the world transform, so the prefab's local scale is
        // copied back after reparenting.
        newObj.transform.parent = folderDirectionArrowUi;
        newObj.transform.localScale = fileObject.transform.localScale;
        // Arrows start hidden until UpdateDirectionArrow positions them.
        newObj.gameObject.SetActive(false);

        return newObj;
    }


    void UpdateDirectionArrow()
    {
        // The 3D camera's Camera component is cached on first use; until the camera controller
        // exists the update is skipped.
        if (null == _camera)
        {
            if (CameraController.camera3d == null)
                return;

            _camera = CameraController.camera3d.GetComponent<Camera>();
        }

        // 데이터 구성
        if (null == _pawnList || null == _camera)
            return;

        // 데이터 갱신
        UpdatePawnList();

        // add arrow object
        while (_directionArrowList.Count < _pawnList.Count)
        {
            // The arrow pool is grown or shrunk to the pawn count, which is never below the target
            // count, so arrow i exists for every target i below.
            _directionArrowList.Add(LoadDirectionArrow().GetComponent<GameDirectionArrow>());
        }

        // remove arrow object
        while (_directionArrowList.Count > _pawnList.Count)
        {
            // Excess arrows are removed from the end of the list and destroyed.
            var arrow = _directionArrowList[_directionArrowList.Count - 1];
            _directionArrowList.Remove(arrow);
            Destroy(arrow.gameObject);
        }

        //화면 안에 들어온 몬스터가 있는지 기억!
        bool monsterInsideScreen = false;
        List<Actor> targetList = new List<Actor>();
        for (int i = 0; i < _pawnList.Count; i++)
        {
            var mine = _pawnList[i];
            
            // Dead or hidden actors, and non-player actors of grade NONE, GIMMICK_NOHIT or
            // BREAKABLE_OBJECT, get no arrow.
            if (mine.dead ||
                mine.IsHideMob)
                continue;

            if(mine.actorType != ActorType.PLAYER)
            {
                MonsterGrade myGrade = mine.GetMonsterGrade();
                if (MonsterGrade.NONE == myGrade || 
                    MonsterGrade.GIMMICK_NOHIT == myGrade || 
                    MonsterGrade.BREAKABLE_OBJECT == myGrade)
                {
                    continue;
                }
            }
            
            // Screen positions are scaled into HUD units with the width and height ratios before
            // the bounds test.
            Vector3 myScreenPos = _camera.WorldToScreenPoint(mine.transform.position);
            myScreenPos.x = myScreenPos.x * _widthRatio;
            myScreenPos.y = myScreenPos.y * _heightRatio;

            // 화면 안에 있으면 show arrow skip
            if (IsInsideScreen(myScreenPos))
            {
                // Any on-screen monster sets monsterInsideScreen, which later hides the arrows of
                // off-screen enemy monsters.
                if(mine.actorType != ActorType.PLAYER)
                    monsterInsideScreen = true;
                continue;
            }
            
            // 내 타입이 플레이어가 아니라면
            if (mine.controllerType != CharacterControllerType.PLAYER)
            {
                // Only actors whose controller type is not PLAYER become targets, so the
                // player-controlled character never gets an arrow.
                targetList.Add(mine);
            }

            
        }
        
        // limit is half the screen minus a 50-unit margin on each side; on a 1280 x 720 screen it
        // is (590, 310).
        Vector3 limit = new Vector3(_screenWidth - 100, _screenHeight - 100) * 0.5f;
        Transform cameraTransform = _camera.transform;
        for (int i = 0; i < targetList.Count; i++)
        {
            var mine = targetList[i];
            var arrow = _directionArrowList[i];

            if (mine.actorType == ActorType.PLAYER)
            {
                // Player-type targets show their team id in PvP and their class name otherwise.
                if (mine.IsPvpPlayer())
                    arrow.TeamId = mine.teamId;
                else
                    arrow.CharacterClass = mine.GetCharacterClass().ToString();
            }
            else
            {
                // player summons는 화면 밖에 있을 떄 항상 등장한다.
				if (mine.teamId == 1)
				{
					// Non-player actors on team 1 are flagged with AcademicSummons and keep their
					// arrow even while a monster is on screen.
					arrow.AcademicSummons = true;
				}
				else
				{
					MonsterGrade monsterGrade = mine.GetMonsterGrade();
                    // Other monsters' arrows are hidden while any monster is on screen.
                    if (monsterInsideScreen)
                    {
                        arrow.Activate(false);
                        continue;
                    }

                    arrow.MonsterGrade = monsterGrade;
                }
            }

            
            Vector3 targetPos = mine.transform.position;
            Vector3 targetScreenPos = _camera.WorldToScreenPoint(targetPos);
            targetScreenPos.x = targetScreenPos.x * _widthRatio;
            targetScreenPos.y = targetScreenPos.y * _heightRatio;

            // 역방향에 있는 타겟은 반대로 넘겨야 한다.
            if (Vector3.Dot(cameraTransform.forward, targetPos - cameraTransform.position) < 0f)
            {
                // A negative dot product means the target is behind the camera; the projected
                // point is negated so the arrow points toward the target's side.
                targetScreenPos *= -1f;
            }

            // The point is shifted by limit and flattened to z 0, so it can be scaled onto the
            // arrow border.
            targetScreenPos -= limit;
            targetScreenPos.z = 0f;

            // 창안에 타겟이 있지만 일단 있는 위치로 넘긴다.
            // 창밖에 타겟이 있다면 오포짓 방향으로 넘긴다.
            Vector3 dest = limit.y / Math.Abs(targetScreenPos.y) * targetScreenPos;
            // The point is first scaled so that |y| equals limit.y. If that lands beyond the limit
            // corner, it is rescaled so that |x| equals limit.x. For example, (1310, 90) first
            // becomes about (4512, 310), which is past (590, 310), so it ends at about (590,
            // 40.5).
            if (limit.sqrMagnitude < dest.sqrMagnitude) 
            { 
                dest = limit.x / Math.Abs(targetScreenPos.x) * targetScreenPos; 
            }
            arrow.transform.localPosition = dest;
            // 화살표 방향 설정
            arrow.LookAtPosition(dest, targetPos);
            // The arrow is pointed at the target before being shown, and is activated only when
            // currently hidden.
            if (arrow.gameObject.activeSelf == false)
            { 
                arrow.gameObject.SetActive(true); 
            }
        }

        // Arrows beyond the target count are deactivated rather than destroyed, since the pool
        // size follows the pawn count.
        for (int i = targetList.Count; i < _directionArrowList.Count; i++)
        {
            var arrow = _directionArrowList[i];
            arrow.Activate(false);
        }
    }

    void HideAllDirectionArrow()
    {
        // 하나라도 켜져 있는게 있다면 명시적으로 모두 꺼준다.
        if (null != _directionArrowList.Find(x => x.gameObject.activeInHierarchy))
        {
            // Deactivation runs only when at least one arrow is active in the hierarchy.
            for (int i = 0; i < _directionArrowList.Count; i++)
            {
                var arrow = _directionArrowList[i];
                arrow.Activate(false);
            }
        }
    }

    GameObject LoadBubbleText()
    {
        // Same loading as LoadDirectionArrow, but for the bubble prefab under folderBubbleTextUi.
        GameObject fileObject = jRes.LoadData<GameObject>("UI/ShowUI/Show_BubbleText", "None");
        if (fileObject == null)
        {
            return null;
        }

        GameObject newObj = null;
        if ((newObj = Instantiate<GameObject>(fileObject)) == null)
        {
            return null;
        }

        newObj.transform.parent = folderBubbleTextUi;
        newObj.transform.localScale = fileObject.transform.localScale;
        newObj.gameObject.SetActive(false);

        return newObj;
    }

    void UpdateBubbleText(float deltaTime)
    {
        if (null == _camera)
        {
            if (CameraController.camera3d == null)
                return;

            _camera = CameraController.camera3d.GetComponent<Camera>();
        }

        if (null == _camera)
            return;

        // position1 is the screen centre used as the new origin. position3 lifts the anchor by 70
        // in camera screen space before the HUD ratios are applied.
        Vector3 position1 = new Vector3(_screenWidth, _screenHeight) * 0.5f;
        Vector3 limit;
        Vector3 position3 = new Vector3(0, 70, 0);
        Transform cameraTransform = _camera.transform;
        for (int i = 0; i < _bubbleTextList.Count; i++)
        {
            if (_bubbleTextList[i].gameObject.activeSelf == false)
                continue;

            // A bubble whose actor has lost its controller is hidden and skipped.
            if (_bubbleTextList[i].actor.actorController == null)
            {
                _bubbleTextList[i].gameObject.SetActive(false);
                continue;
            }
            // 캐릭터 엑터들 NGUI 좌표 얻기
            Vector3 targetPos = null != _bubbleTextList[i].actor.actorController.emotionBone ? _bubbleTextList[i].actor.actorController.emotionBone.position : _bubbleTextList[i].actor.transform.position;
            // The anchor is the actor's emotion bone when present, otherwise its root position.
            Vector3 targetScreenPos = _camera.WorldToScreenPoint(targetPos) + position3;
            targetScreenPos.x *= _widthRatio;
            targetScreenPos.y *= _heightRatio;

            // 역방향에 있는 타겟은 반대로 넘겨야 한다.
            if (Vector3.Dot(cameraTransform.forward, targetPos - cameraTransform.position) < 0f)
            {
                targetScreenPos *= -1f;
            }

            // 원점을 바꿔준다.
            targetScreenPos -= position1;
            targetScreenPos.z = 0f;

            // Each bubble's limit leaves room for its own sprite: a 200 x 80 bubble on a 1280 x
            // 720 screen may sit within (540, 320) of the centre.
            limit = new Vector3(_screenWidth - _bubbleTextList[i].sprBubble.width, _screenHeight - _bubbleTextList[i].sprBubble.height) * 0.5f;

            Vector3 dest;
            // Points inside the limit are used as they are; points outside get the same border
            // scaling as the arrows, first on y, then on x if that overshoots.
            if (Math.Abs(targetScreenPos.x) > limit.x || Math.Abs(targetScreenPos.y) > limit.y)
            {
                // 일단 Y 방향을 맞춰준다.
                dest = limit.y / Math.Abs(targetScreenPos.y) * targetScreenPos;
                if (limit.sqrMagnitude < dest.sqrMagnitude)
                {
                    dest = limit.x / Math.Abs(targetScreenPos.x) * targetScreenPos;
                }
            }
            else
            {
                dest = targetScreenPos;
            }

            // The bubble receives deltaTime and the centre-relative, clamped position.
            _bubbleTextList[i].UpdateTime(deltaTime, dest);
        }
    }

    bool IsInsideScreen(Vector3 position)
    {
        // Bounds are in HUD units. A negative z is a point behind the camera, since
        // WorldToScreenPoint returns negative depth there, so it counts as outside.
        if (position.x < 0f ||
            position.x > _screenWidth ||
            position.y < 0f ||
            position.y > _screenHeight ||
            position.z < 0f)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// 몬스터 HP 바 추가
    /// </summary>
    public void AddMonsterHp(MonsterActor monsterActor)
    {
        // The HP bar prefab is chosen by monster grade; no-bar grades, and grades not listed,
        // return without creating anything.
        if (monsterActor != null)
        {
            GameObject fileObject = null;
            switch (monsterActor.GetMonsterGrade())
            {
                case MonsterGrade.WEAK:
                case MonsterGrade.NORMAL:
                case MonsterGrade.CHEST:
				case MonsterGrade.GCHEST:
                case MonsterGrade.GIMMICK:
                case MonsterGrade.Treasure01:
                case MonsterGrade.Treasure02:
                case MonsterGrade.Treasure03:
                    fileObject = jRes.LoadData<GameObject>("UI/ShowUI/Show_MonHp_Normal", "None");
                    break;
                case MonsterGrade.Defence_Object:
                    fileObject = jRes.LoadData<GameObject>("UI/ShowUI/Show_MonHp_Tower", "None");
                    break;
                case MonsterGrade.GIMMICK_NOHIT:
                case MonsterGrade.Treasure_NoReward:
                case MonsterGrade.BREAKABLE_OBJECT:     // 깨뜨릴 수 있는 오브젝트는 hp바 제외하려고
                    return;
                case MonsterGrade.ELITE:
                case MonsterGrade.ELITE_NORMAL:
                    fileObject = jRes.LoadData<GameObject>("UI/ShowUI/Show_MonHp_Elite", "None");
                    break;
                case MonsterGrade.LEADER:
                    fileObject = jRes.LoadData<GameObject>("UI/ShowUI/Show_MonHp_Leader", "None");
                    break;
                case MonsterGrade.BOSS_PC:
                case MonsterGrade.BOSS:
                    fileObject = jRes.LoadData<GameObject>("UI/ShowUI/Show_MonHp_Boss", "None");
                    break;
            }

            if (fileObject == null)
            {
                return;
            }

            GameObject newHp = null;
            if ((newHp = Instantiate<GameObject>(fileObject)) == null)
            {
                return;
            }

            // The new bar is bound to the monster, reparented under monHp_TransformParent and
            // given the prefab's scale.
            GameMonsterHp hpBar = newHp.GetComponent<GameMonsterHp>();

            hpBar.Init(monsterActor);
            newHp.transform.parent = monHp_TransformParent;
            newHp.transform.localScale = fileObject.transform.localScale;

            // BOSS and BOSS_PC bars also become the boss HP bar, and their Grid and BuffDetail
            // children are cached; a later boss replaces these references.
            switch (monsterActor.GetMonsterGrade())
            {
                case MonsterGrade.BOSS_PC:
                    _bossMonsterHpBar = hpBar;
                    SetBossMonsterHPBarPostion();
                    _bossBuffGrid = _bossMonsterHpBar.transform.Find("Grid").GetComponent<UIGrid>();
                    _bossBuffDetail = _bossMonsterHpBar.transform.Find("BuffDetail").GetComponent<GameBuffDetail>();
                    break;
                case MonsterGrade.BOSS:
                    _bossMonsterHpBar = hpBar;
                    SetBossMonsterHPBarPostion();
                    _bossBuffGrid = _bossMonsterHpBar.transform.Find("Grid").GetComponent<UIGrid>();
                    _bossBuffDetail = _bossMonsterHpBar.transform.Find("BuffDetail").GetComponent<GameBuffDetail>();
                    break;
            }

            // Bars are keyed by the monster's hash code, and the first bar registered under a key
            // is kept.
            if (!_monsterHpBarList.ContainsKey(monsterActor.GetHashCode()))
                _monsterHpBarList.Add(monsterActor.GetHashCode(), hpBar);
        }
    }

    public GameMonsterHp GetMonsterHp(MonsterActor monsterActor)
    {
        GameMonsterHp hpBar = null;
        // Returns null when no bar was registered for this monster.
        _monsterHpBarList.TryGetValue(monsterActor.GetHashCode(), out hpBar);
        return hpBar;
    }

    /// <summary>
    /// 채팅창 텍스트 추가
    /// </summary>
    public void AddTextBalloon(PlayerActor playerActor, string guid = "0")
    {
        // Creates a hidden chat box bound to the player, placed and scaled like the prefab.
        GameObject fileObject = jRes.LoadData<GameObject>("UI/ShowUI/Show_ChatBox", "None");

        GameObject newObj = null;
        if ((newObj = Instantiate<GameObject>(fileObject)) == null)
        {
            return;
        }

        ChatBox chatBox = newObj.GetComponent<ChatBox>();
        chatBox.SetActor(playerActor, true, false);
        newObj.transform.parent = textBalloon_TransformParent;
        newObj.transform.localPosition = fileObject.transform.localPosition;
        newObj.transform.localScale = fileObject.transform.localScale;
        newObj.SetActive(false);

        // Actors whose user guid is the default value are keyed by the guid argument instead.
        // Either way, an existing entry for the key is kept.
        if (playerActor.characterData.GetUserGUID() == PlayerKeyType.DefaultValue)
        {
            if (!_textBallonList.ContainsKey((PlayerKeyType)guid))
                _textBallonList.Add((PlayerKeyType)guid, newObj.GetComponent<ChatBox>());
        }
        else
        {
            if (!_textBallonList.ContainsKey(playerActor.characterData.GetUserGUID()))
                _textBallonList.Add(playerActor.characterData.GetUserGUID(), newObj.GetComponent<ChatBox>());
        }
    }

    /// <summary>
    /// 보유한 채팅풍선 순회
    /// </summary>
    public void UpdateTextBalloonScreenPos()
    {
        foreach (var chatBox in _textBallonList.Values)
        {
        }
    }

}
