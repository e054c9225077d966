/*
 * Caches references to the battle HUD's widgets by looking up fixed child paths under the screen
 * roots. It also sets each group's starting visibility and wires button callbacks. InitGameUI does
 * this for the player status, one ComradeUi entry per comrade slot, the controller buttons
 * (through InitControllerSprite), a nine-slot command view, the drop counters and the mission and
 * PvP panels. Last, it starts a countdown when the quest carries a time-attack rank. The methods
 * share the cached fields of the partial class and _tempStrBuilder, which is reused to build each
 * indexed path. TimeOver clears _timeId when that timer fires.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class MissionClearQuestHud : BattleHud {
	/// <summary>
	/// Roots such as screenCharacterUi, screenComradeUi, controlActionUi, screenView and
	/// screenRestartUi are used without a null check, so they must be assigned before this runs. If
	/// a child is renamed, Find returns null and the next member access throws.
	/// </summary>
	public void InitGameUI() {
		_classSymbolNormal = screenCharacterUi.Find("Show_Status/Portrait/SymbolBox/Symbol_Normal").GetComponent<UISprite>();
		_classSymbolHit = screenCharacterUi.Find("Show_Status/Portrait/SymbolBox/Symbol_Hit").GetComponent<UISprite>();
		_classSymbolWarning = screenCharacterUi.Find("Show_Status/Portrait/SymbolBox/Symbol_Warning").GetComponent<UISprite>();
		_classSymbolDie = screenCharacterUi.Find("Show_Status/Portrait/SymbolBox/Symbol_Die").GetComponent<UISprite>();

		_classLevel = screenCharacterUi.Find("Show_Status/Portrait/LevelBox/CharLevel").GetComponent<UILabel>();

		_hpBar = screenCharacterUi.Find("Show_Status/Hp/Hp_GaugeSlider").GetComponent<UISlider>();
		_hpBarEffect = screenCharacterUi.Find("Show_Status/Hp/Hp_Gauge_EffectSlider").GetComponent<UISlider>();
		_hpBarWarnning = screenCharacterUi.Find("Show_Status/Hp/WarningEffect").gameObject;
		// The HP warning effect starts hidden; the stamina warning effect is only cached here and
		// its state is left as it is.
		_hpBarWarnning.SetActive(false);
		_hpLabel = screenCharacterUi.Find("Show_Status/Hp/Hp_Count_Bg/Hp_Count_Label").GetComponent<UILabel>();

		_staminaBar = screenCharacterUi.Find("Show_Status/Stamina/Stamina_Gauge_Slider").GetComponent<UISlider>();
		_staminaBarEffect = screenCharacterUi.Find("Show_Status/Stamina/Stamina_Gauge_Effect_Slider").GetComponent<UISlider>();
		_staminaBarWarnning = screenCharacterUi.Find("Show_Status/Stamina/WarningEffect").gameObject;

		_fatalSkillBar = screenCharacterUi.Find("Show_Status/Portrait/FatalSkillSlider").GetComponent<UISlider>();

		_buffGrid = screenCharacterUi.Find("Show_Status/Buff_Grid").GetComponent<UIGrid>();

		_buffDetail = screenCharacterUi.Find("Show_Status/BuffDetail").GetComponent<GameBuffDetail>();

		// The array is built only when it is still null, so a second call reuses it; its length
		// and the loop bound both come from MaxComradeCount.
		if (_comradeList == null)
			_comradeList = new ComradeUi[GameManager.instance.gameSetupTable.MaxComradeCount];
		for (int i = 0; i < GameManager.instance.gameSetupTable.MaxComradeCount; i++) {
			_comradeList[i].alpha = 1;
			// The builder is emptied before every AppendFormat; without this each path would be
			// appended onto the previous one. For i = 2 the first path reads
			// "Show_Status/Team2/Bg_TeamStatus/SymbolBox/Symbol_Normal", so Team children are
			// numbered from zero.
			_tempStrBuilder.Remove(0, _tempStrBuilder.Length);
			_tempStrBuilder.AppendFormat("Show_Status/Team{0}/Bg_TeamStatus/SymbolBox/Symbol_Normal", i);
			_comradeList[i].classSymbolNormal = screenComradeUi.Find(_tempStrBuilder.ToString()).GetComponent<UISprite>();

			_tempStrBuilder.Remove(0, _tempStrBuilder.Length);
			_tempStrBuilder.AppendFormat("Show_Status/Team{0}/Bg_TeamStatus/SymbolBox/Symbol_Hit", i);
			_comradeList[i].classSymbolHit = screenComradeUi.Find(_tempStrBuilder.ToString()).GetComponent<UISprite>();

			_tempStrBuilder.Remove(0, _tempStrBuilder.Length);
			_tempStrBuilder.AppendFormat("Show_Status/Team{0}/Bg_TeamStatus/SymbolBox/Symbol_Warning", i);
			_comradeList[i].classSymbolWarning = screenComradeUi.Find(_tempStrBuilder.ToString()).GetComponent<UISprite>();

			_tempStrBuilder.Remove(0, _tempStrBuilder.Length);
			_tempStrBuilder.AppendFormat("Show_Status/Team{0}/Bg_TeamStatus/SymbolBox/Symbol_Die", i);
			_comradeList[i].classSymbolDie = screenComradeUi.Find(_tempStrBuilder.ToString()).GetComponent<UISprite>();

			_tempStrBuilder.Remove(0, _tempStrBuilder.Length);
			_tempStrBuilder.AppendFormat("Show_Status/Team{0}/Bg_TeamStatus/LevelBox/CharLevel", i);
			_comradeList[i].charLevel = screenComradeUi.Find(_tempStrBuilder.ToString()).GetComponent<UILabel>();

			_tempStrBuilder.Remove(0, _tempStrBuilder.Length);
			_tempStrBuilder.AppendFormat("Show_Status/Team{0}/Hp", i);
			// The slider sits on the Team{i}/Hp node itself, not on a nested gauge child as the
			// player's HP bar does.
			_comradeList[i].hpBar = screenComradeUi.Find(_tempStrBuilder.ToString()).GetComponent<UISlider>();

			_tempStrBuilder.Remove(0, _tempStrBuilder.Length);
			_tempStrBuilder.AppendFormat("Show_Status/Team{0}/Bg_TeamStatus/FatalSkillSlider", i);
			_comradeList[i].fatalSlider = screenComradeUi.Find(_tempStrBuilder.ToString()).GetComponent<UISlider>();

			_tempStrBuilder.Remove(0, _tempStrBuilder.Length);
			_tempStrBuilder.AppendFormat("Show_Status/Team{0}/Button_FatalSkill/FatalSkill", i);
			_comradeList[i].fatalSkillButton = screenComradeUi.Find(_tempStrBuilder.ToString()).gameObject;

			_tempStrBuilder.Remove(0, _tempStrBuilder.Length);
			_tempStrBuilder.AppendFormat("Show_Status/Team{0}/Button_FatalSkill/FatalSkill/FatalSkillIcon", i);
			_comradeList[i].fatalSprite = screenComradeUi.Find(_tempStrBuilder.ToString()).GetComponent<UISprite>();

			_tempStrBuilder.Remove(0, _tempStrBuilder.Length);
			_tempStrBuilder.AppendFormat("Show_Status/Team{0}/Button_FatalSkill/ActivateEffect", i);
			_comradeList[i].fatalSkillActivateEffect = screenComradeUi.Find(_tempStrBuilder.ToString()).gameObject;
			// The activate effect is hidden at start; the touch effect that follows is cached
			// without changing its state.
			_comradeList[i].fatalSkillActivateEffect.SetActive(false);

			_tempStrBuilder.Remove(0, _tempStrBuilder.Length);
			_tempStrBuilder.AppendFormat("Show_Status/Team{0}/FatalTouchEffect", i);
			_comradeList[i].fatalSkillTouchEffect = screenComradeUi.Find(_tempStrBuilder.ToString()).gameObject;

			_tempStrBuilder.Remove(0, _tempStrBuilder.Length);
			_tempStrBuilder.AppendFormat("Show_Status/Team{0}/Button_FatalSkill/BackGround", i);
			_comradeList[i].fatalBg = screenComradeUi.Find(_tempStrBuilder.ToString()).gameObject;

			_tempStrBuilder.Remove(0, _tempStrBuilder.Length);
			_tempStrBuilder.AppendFormat("Show_Status/Team{0}/LockIcon", i);
			_comradeList[i].LockIconObj = screenComradeUi.Find(_tempStrBuilder.ToString()).gameObject;

			_tempStrBuilder.Remove(0, _tempStrBuilder.Length);
			_tempStrBuilder.AppendFormat("Show_Status/Team{0}/BlackListUser", i);
			_comradeList[i].blackListUserObj = screenComradeUi.Find(_tempStrBuilder.ToString()).gameObject;

			_tempStrBuilder.Remove(0, _tempStrBuilder.Length);
			_tempStrBuilder.AppendFormat("Show_Status/Team{0}/Friend", i);
			_comradeList[i].friendUserObj = screenComradeUi.Find(_tempStrBuilder.ToString()).gameObject;
		}

		// Controller buttons are cached here, before the command view and mission panels are
		// looked up.
		InitControllerSprite();

		_blindSprite = screenBlindUi.GetComponentInChildren<UISprite>();
		_showMessage = showMessageUi.GetComponentInChildren<ShowMessage>();
		_showMissionMsg = showMissionMsgUi.GetComponent<ShowMissionMsg>();

		// 자동 플레이
		if (screenAutoUi != null) {
			// The auto-play toggle starts in its off look: Auto_Off shown, Auto_On hidden.
			_autoNormal = screenAutoUi.FindChild("Auto_Off").gameObject;
			_autoActive = screenAutoUi.FindChild("Auto_On").gameObject;
			_autoNormal.SetActive(true);
			_autoActive.SetActive(false);
		}

		// 회전
		if (screenRotationUi != null) {
			// Auto_On is stored as the unlock object and Auto_Off as the lock object; neither is
			// toggled here.
			_rotationUnlock = screenRotationUi.FindChild("Auto_On").gameObject;
			_rotationLock = screenRotationUi.FindChild("Auto_Off").gameObject;

			// 튜토리얼
			if (QuestManager.instance.IsTutorialMode()) {
				screenRotationUi.gameObject.SetActive(false);
			}
		}

		// 리코드
		if (screenRecodeUi != null) {
			// The root is switched on first and then hidden again in tutorial mode, so the button
			// is wired in both cases. EventDelegate.Set replaces the onClick list, so repeated
			// calls leave a single handler.
			screenRecodeUi.gameObject.SetActive(true);
			UIButton recodeButton = screenRecodeUi.Find("Button").GetComponent<UIButton>();
			EventDelegate.Set(recodeButton.onClick, new EventDelegate(this, "OnClickScreenRecode"));

			// 튜토리얼
			if (QuestManager.instance.IsTutorialMode()) {
				screenRecodeUi.gameObject.SetActive(false);
			}
		}

		// 스크린 샷
		if (screenShot != null) {
			screenShot.gameObject.SetActive(true);
			UIButton shotButton = screenShot.Find("Button").GetComponent<UIButton>();
			// Like the recode button, the click is bound by method name and Set replaces any
			// earlier handler.
			EventDelegate.Set(shotButton.onClick, new EventDelegate(this, "OnClickScreenShot"));
		}

		_commandViewObject = transform.Find("Screen_CommandView").gameObject;
		_commandViewSkillNameLabel = _commandViewObject.transform.Find("SKillNameBox/LabelSKillName").GetComponent<UILabel>();

		// Nine slots map to children CommandIcon0 through CommandIcon8. Each slot must have
		// IconCommand and IconArrow children, and the three arrays share the same index.
		int commandCount = 9;
		_commandViewItemObjects = new GameObject[commandCount];
		_commandViewIconSprites = new UISprite[commandCount];
		_commandViewArrowSprites = new UISprite[commandCount];
		for (int i = 0; i < commandCount; i++) {
			_tempStrBuilder.Remove(0, _tempStrBuilder.Length);
			_tempStrBuilder.AppendFormat("CommandView/CommandIcon{0}", i);
			_commandViewItemObjects[i] = _commandViewObject.transform.Find(_tempStrBuilder.ToString()).gameObject;
			_commandViewIconSprites[i] = _commandViewItemObjects[i].transform.Find("IconCommand").GetComponent<UISprite>();
			_commandViewArrowSprites[i] = _commandViewItemObjects[i].transform.Find("IconArrow").GetComponent<UISprite>();
		}
		// The whole command view stays hidden until some other code shows it.
		_commandViewObject.SetActive(false);
		
		_dropGoldTransform = transform.Find("Screen_MoneyBox/Screen_Gold");
		_dropGoldLabel = transform.Find("Screen_MoneyBox/Screen_Gold/Count").GetComponent<UILabel>();
		_dropItemTransform = transform.Find("Screen_MoneyBox/Screen_Item");
		_dropItemLabel = transform.Find("Screen_MoneyBox/Screen_Item/Count").GetComponent<UILabel>();

		// Both icon scale tweens are disabled right after their finish callbacks are attached, so
		// they do not play on load and only run once enabled.
		_dropGoldTS = transform.Find("Screen_MoneyBox/Screen_Gold/Icon").GetComponent<TweenScale>();
		EventDelegate gs_event = new EventDelegate(OnEndOfGoldScale);
		_dropGoldTS.onFinished.Add(gs_event);
		_dropGoldTS.enabled = false;
		_dropItemTS = transform.Find("Screen_MoneyBox/Screen_Item/Icon").GetComponent<TweenScale>();
		EventDelegate is_event = new EventDelegate(OnEndOfDropItemScale);
		_dropItemTS.onFinished.Add(is_event);
		_dropItemTS.enabled = false;

		// The loaded flag is set here, before the mission panels and the time-attack timer are set
		// up.
		_uiLoaded = true;

		// Mission Clear Quest
		if (screenMission != null) {
			_missionTimeLimitLabel = screenMission.Find("Label_Group/TimeLimit").GetComponent<UILabel>();
			_missionTimeElapsedLabel = screenMission.Find("Label_Group/TimeElapsed").GetComponent<UILabel>();
			// The elapsed-time label starts at "0".
			_missionTimeElapsedLabel.text = "0";

			_missionRevivalLabel = screenMission.Find("Label_Group/RevivalLimit").GetComponent<UILabel>();

			_missionDefenseTargetHp = screenMission.Find("Defense_Hp/Show_MonHp_Protection/Gauge_Hp").GetComponent<UISlider>();

			_missionFailedObj = screenMission.Find("Failed/Normal").gameObject;
			_missionFailedRewardObj = screenMission.Find("Failed/Reward").gameObject;
			_missionFailedGrid = screenMission.Find("Failed/Reward/RewardBox/Grid").GetComponent<UIGrid>();
			// The close button on the failed-reward panel sends the message MoveToVillage to this
			// HUD's GameObject.
			UIButtonMessage closeButtonMessage = screenMission.Find("Failed/Reward/BtnClose").GetComponent<UIButtonMessage>();
			closeButtonMessage.target = this.gameObject;
			closeButtonMessage.functionName = "MoveToVillage";

			_missionWaveObj = screenMission.Find("Wave/Wave").gameObject;
			_missionWaveStep = screenMission.Find("Wave/Wave/Stap").GetComponent<UISprite>();
			_missionWaveMax = screenMission.Find("Wave/Wave/Max").GetComponent<UISprite>();
			_missionLastWaveObj = screenMission.Find("Wave/LastWave").gameObject;

			// 일단 다 꺼주자.
			_missionWaveObj.SetActive(false);
			// Every mission element starts hidden; the mode that needs an element has to switch it
			// on.
			_missionLastWaveObj.SetActive(false);
			_missionTimeLimitLabel.gameObject.SetActive(false);
			_missionFailedObj.SetActive(false);
			_missionFailedRewardObj.SetActive(false);
			_missionRevivalLabel.gameObject.SetActive(false);
			_missionDefenseTargetHp.gameObject.SetActive(false);

			// screenPVP is read inside the screenMission check but has no check of its own, so it
			// must exist whenever screenMission does.
			_missionPVPCountObj = screenPVP.Find("Start/Count").gameObject;
			_missionPVPCountSprite = screenPVP.Find("Start/Count/Stap").GetComponent<UISprite>();
			_missionPVPStartObj = screenPVP.Find("Start/Start").gameObject;
			_missionPVPTimeLimitLabel = screenPVP.Find("Label_Group/TimeLimit").GetComponent<UILabel>();
			_missionPVPTimeLimitLabel.text = string.Empty;
			_missionPVPTimeLimitLabel.gameObject.SetActive(false);
			_missionPVPCountObj.SetActive(false);
			_missionPVPStartObj.SetActive(false);
		}

		// PvP 모드에서는 초기에 업데이트하지 않도록 한다.
		switch (QuestManager.instance.GetMissionMode()) {
			// Only UserPVP and Training hide the money box; every other mode leaves it as the
			// scene has it.
			case QuestManager.EMissionMode.UserPVP:
			case QuestManager.EMissionMode.Training:
				transform.Find("Screen_MoneyBox").gameObject.SetActive(false);
				break;
		}

		// 제한 시간 타이머를 설정한다.
		_timeId = -1;

		// A _timeId of -1 means no timer is running. TimeAttack2, TimeAttack3 and TimeAttack5 map
		// to 120, 180 and 300 seconds, and only these three set isTimeAttackRankType. Any other
		// non-None rank keeps setupTime at 0, so no timer is added and _timeId stays -1.
		QuestRankType timeAttackType = GameManager.instance.questManager.GetTimeAttack();
		if (timeAttackType != QuestRankType.None) {
			float setupTime = 0.0f;
			switch (timeAttackType) {
				case QuestRankType.TimeAttack2:
					setupTime = 120.0f;
					isTimeAttackRankType = true;
					break;
				case QuestRankType.TimeAttack3:
					setupTime = 180.0f;
					isTimeAttackRankType = true;
					break;
				case QuestRankType.TimeAttack5:
					setupTime = 300.0f;
					isTimeAttackRankType = true;
					break;
			}

			// The new timer calls TimeOver when it expires, and its id is kept so TimeOver can
			// remove it.
			if (setupTime > 0.0f)
				_timeId = TimerManager.instance.AddTimer(TimerManager.TimerType.SCALED_TIMER, false, setupTime, false, TimeOver, null);
		}

		// The restart, clear and both PvP result windows start hidden.
		screenRestartUi.gameObject.SetActive(false);
        screenMissionClearUi.gameObject.SetActive(false);
		screenPvpResultWinUi.SetActive(false, false);
		screenPvpResultLoseUi.SetActive(false, false);

		// requireAP stays 0 when there is no quest in progress, so the label would read "x 0".
		// With a requireAP of 5 it reads "x 5".
		int requireAP = 0;
		if (QuestManager.instance.processQuestInfo != null) {
			requireAP = QuestManager.instance.processQuestInfo.requireAP;
		}

		// The key count is not written in simulation mode or in DarkLair. Separately, the key box
		// is hidden for promotion quests whatever the mode.
		if (GameTestProperty.bSimulationMode == false && QuestManager.instance.GetMissionMode() != QuestManager.EMissionMode.DarkLair) {
			UILabel _restartKeyCountLabel = screenRestartUi.Find("Window/ButtonBox/BtnRestart/UseKeybox/Count").GetComponent<UILabel>();
			_restartKeyCountLabel.text = string.Format("x {0}", requireAP);
		}
		screenRestartUi.Find("Window/ButtonBox/BtnRestart/UseKeybox").gameObject.SetActive(QuestManager.instance.IsPromotionQuest() == false);

		// The four rotation captions are loaded by key from the string table once, during setup.
		String2Table stable = TableManager.instance.GetTable<String2Table>();
		stringRotationAuto = stable.GetStringData("GameUI_Common_Orientaltion_Auto");
		stringRotationLandscape = stable.GetStringData("GameUI_Common_Orientaltion_H");
		stringRotationPortraitLeft = stable.GetStringData("GameUI_Common_Orientaltion_V_L");
		stringRotationPortraitRight = stable.GetStringData("GameUI_Common_Orientaltion_V_R");

		//부활 광고 강제 제거
		screenWatchingRecover.gameObject.SetActive(false);

		// 1:1-2 튜토리얼을 위해
		if (QuestManager.instance.IsTutorialMode()) {
			// Tutorial hides both the option and view roots; outside tutorial only the view root
			// is switched on, and the option root is left as it is.
			screenOption.gameObject.SetActive(false);
			screenView.gameObject.SetActive(false);
		} else {
			screenView.gameObject.SetActive(true);
		}

		// Each view button is wired only while its cached object is still null, so repeat calls do
		// not add a second handler. All three buttons pass the same argument, true, to
		// SetScreenView.
		if (_screenView0Obj == null) {
			_screenView0Obj = screenView.Find("View0").gameObject;
			UIButton view0Button = _screenView0Obj.GetComponent<UIButton>();
			EventDelegate view0ButtonClick = new EventDelegate(this, "SetScreenView");
			view0ButtonClick.parameters[0] = new EventDelegate.Parameter(true);
			view0Button.onClick.Add(view0ButtonClick);
		}

		if (_screenView1Obj == null) {
			_screenView1Obj = screenView.Find("View1").gameObject;
			UIButton view1Button = _screenView1Obj.GetComponent<UIButton>();
			EventDelegate view1ButtonClick = new EventDelegate(this, "SetScreenView");
			view1ButtonClick.parameters[0] = new EventDelegate.Parameter(true);
			view1Button.onClick.Add(view1ButtonClick);
		}

		if (_screenView2Obj == null) {
			_screenView2Obj = screenView.Find("View2").gameObject;
			UIButton view2Button = _screenView2Obj.GetComponent<UIButton>();
			EventDelegate view2ButtonClick = new EventDelegate(this, "SetScreenView");
			view2ButtonClick.parameters[0] = new EventDelegate.Parameter(true);
			view2Button.onClick.Add(view2ButtonClick);
		}

		// The view is applied once directly with false, before any button press.
		SetScreenView(false);

		// Only the LookAt and Overview styles set a direct-set flag on the 3D camera; other styles
		// are left alone.
		switch (CameraController.camera3d.CameraMoveStyle) {
			case CameraMoveStyle.LookAt:
				CameraController.camera3d.DirectSetLookAtCamera = true;
				break;
			case CameraMoveStyle.Overview:
				CameraController.camera3d.DirectSetOverviewCamera = true;
				break;
		}
	}

	/// <summary>
	/// Times under 30 turn the label red and anything else turns it white; for example 29.5 gives
	/// red and 30 gives white. The value is then written through SetMissionTimeElapsed.
	/// </summary>
	void UpdateTimeAttackTimer(float time) {
		if (time < 30f) {
			_missionTimeElapsedLabel.color = Color.red;
		}
		else {
			_missionTimeElapsedLabel.color = Color.white;
		}
		SetMissionTimeElapsed(time);
	}

	/// <summary>
	/// The expired timer is removed by its id, and _timeId goes back to -1, the same "no timer"
	/// value InitGameUI starts with.
	/// </summary>
	void TimeOver(int timerId, object obj) {
		TimerManager.instance.RemoveTimer(timerId);
		_timeId = -1;
	}

	/// <summary>
	/// Caches the attack, special, evasion and fatal-skill controls under controlActionUi and looks
	/// up the tween reset on each effect.
	/// </summary>
	public void InitControllerSprite() {
		attackButton = controlActionUi.Find("Attack").GetComponent<UIButton>();
		attackTexture = controlActionUi.Find("Attack/ButtonA").GetComponent<UITexture>();
		attackEffect = controlActionUi.Find("Attack/Effect").gameObject;
        attackChangeEffect = controlActionUi.Find("Attack/EffectSkill").gameObject;

        specialButton = controlActionUi.Find("Special").GetComponent<UIButton>();
		specialMove = controlActionUi.Find("Special/ButtonB");
		specialTexture = specialMove.GetComponent<UITexture>();
		specialEffect = controlActionUi.Find("Special/Effect").gameObject;
        specialChangeEffect = controlActionUi.Find("Special/EffectSkill").gameObject;

        // A new dictionary is built on each call. It maps each particle system's GameObject name
        // under the special EffectSkill object to its start size. Dictionary.Add throws on a
        // repeated key, so those object names must differ.
        specialChangeEffectParticleSize = new Dictionary<string, float>();
        ParticleSystem[] systemArray = specialChangeEffect.GetComponentsInChildren<ParticleSystem>();
        for (int i = 0; i < systemArray.Length; i++)
        {
            specialChangeEffectParticleSize.Add(systemArray[i].gameObject.name, systemArray[i].startSize);
        }

		specialArrowEffect = controlActionUi.Find("Special/EffectSkillGuide").gameObject;

		evasionButton = controlActionUi.Find("Evasion").GetComponent<UIButton>();
		evasionSprite = controlActionUi.Find("Evasion/ButtonRun").GetComponent<UISprite>();
		evasionEffect = controlActionUi.Find("Evasion/Effect").gameObject;

		fatalSkillButtonPortrait = controlActionUi.Find("Button_FatalSkillPortrait/MainButton").GetComponent<UIButton>();
		// The onClick list is replaced with a new one, so OnClickFatalSkillButton is the only
		// handler, and any handlers set on the button before this are dropped.
		fatalSkillButtonPortrait.onClick = new List<EventDelegate>();
		fatalSkillButtonPortrait.onClick.Add(new EventDelegate(this, "OnClickFatalSkillButton"));

		fatalSkillTouchEffect = controlActionUi.Find("Button_FatalSkillPortrait/MainButton/TouchEffect").gameObject;

		// The tween reset components come from the effect objects cached above, so those lookups
		// must run first.
		attackTween = attackEffect.GetComponent<UI_TweensReset>();
		specialTween = specialEffect.GetComponent<UI_TweensReset>();
		evasionTween = evasionEffect.GetComponent<UI_TweensReset>();
	}

	/// <summary>
	/// Opens the training window by pushing WindowTraining onto the window manager's stack.
	/// </summary>
	public void ShowTranningWindow() {
		WindowManager.instance.PushWindow<WindowTraining>();
	}
}
