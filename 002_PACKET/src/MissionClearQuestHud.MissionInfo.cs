/*
 * Drives the quest battle HUD's mission widgets: the charging gauge, camera-view toggle, time
 * limit and elapsed clocks, wave and PvP countdown banners, the mission-title intro, the
 * defense-target HP bar, the reward reveal and the restart/pause window. Most methods only switch
 * child objects on or off and fill labels or sprites. QuestManager decides which variant is used,
 * such as the PvP time label, the request panels and which mission types get a follow-up message.
 * The defense target is tracked across calls through `_defenseTargetController` and
 * `prevDefenseTargetHpRatio`, so the first drop in its HP can be detected.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class MissionClearQuestHud : BattleHud
{
	//---------------------------------------
	public void UpdateChargingActionInfo(ChargingActionType chargingType, ActorAnimation actorAnimation)
	{
		// The gauge is only updated while it is already shown; a None charge type hides it, and
		// later calls then do nothing until other code shows it again.
		if (_chargingSlider != null && _chargingSlider.transform.gameObject.activeSelf == true)
		{
			switch (chargingType)
			{
				case ChargingActionType.None:
					{
						_chargingSlider.transform.gameObject.SetActive(false);
					}
					break;

				case ChargingActionType.Charging:
				case ChargingActionType.FullChargingA:
				case ChargingActionType.FullChargingB:
					{
						if (chargingType == ChargingActionType.Charging)
						{
							// While charging, the slider follows the animation's progress ratio;
							// both full-charge states pin it at 1.
							_chargingSlider.value = actorAnimation.GetActionTimeRatio();
						}
						else
						{
							_chargingSlider.value = 1;
						}

						//---------------------------------------
						Vector3 pos = Vector3.zero;

						if (CameraController.camera3d != null && CameraController.camera3d.gameObject.activeSelf == true)
						{
							// The final offset is the orientation's fraction of the UI root size.
							// For example, landscape with a 1280-wide root gives x = -0.04 × 1280
							// = -51.2.
							pos.x -= 0.5f;
							pos.y -= 0.5f;

							if (RotationManager.Instance.isLandscape)
							{
								pos.x = -0.04f;
								pos.y = -0.2f;
							}
							else
							{
								pos.x = -0f;
								pos.y = -0.05f;
							}

							pos.x *= RotationManager.Instance.uirootWidth;
							pos.y *= RotationManager.Instance.uirootHeight;

							pos.z = 0;

							showChargingUi.localPosition = pos;
						}
					}
					break;
			}
		}
	}

	public void SetScreenView(bool change = true)
	{
		// With change set, the saved style steps LookAt → Overview → Position → LookAt; with
		// change false, the saved style is only reapplied. A style outside these three changes no
		// view object but is still passed to the camera.
		CameraMoveStyle style = (CameraMoveStyle)GetPrefTargetCameraStyle();

		// Change Style Resetting
		if (change == true)
		{
			switch (style)
			{
				case CameraMoveStyle.LookAt: style = CameraMoveStyle.Overview; break;
				case CameraMoveStyle.Overview: style = CameraMoveStyle.Position; break;
				case CameraMoveStyle.Position: style = CameraMoveStyle.LookAt; break;
			}
		}

		switch (style)
		{
			case CameraMoveStyle.LookAt:
				{
					_screenView0Obj.SetActive(true);
					_screenView1Obj.SetActive(false);
					_screenView2Obj.SetActive(false);
				}
				break;

			case CameraMoveStyle.Overview:
				{
					_screenView0Obj.SetActive(false);
					_screenView1Obj.SetActive(true);
					_screenView2Obj.SetActive(false);
				}
				break;

			case CameraMoveStyle.Position:
				{
					_screenView0Obj.SetActive(false);
					_screenView1Obj.SetActive(false);
					_screenView2Obj.SetActive(true);
				}
				break;
		}

		if (CameraController.camera3d != null)
		{
			CameraController.camera3d.CameraMoveStyle = style;
		}

		// Runs after the camera is updated, even when no 3D camera exists.
		SavePrefTargetCameraStyle();
	}

	//---------------------------------------
	public void ShowMissionLabelGroup(bool show)
	{
		// The group is looked up by name under the mission screen on every call.
		var _labelGroup = _screenMission.Find("Label_Group").gameObject;
		_labelGroup.SetActive(show);
	}

	//---------------------------------
	private UILabel GetMisionTimeLimitLabel()
	{
		// PvP matches use their own time-limit label, so show, hide and update calls all reach the
		// same variant.
		if (QuestManager.instance.GetMissionMode() == QuestManager.EMissionMode.UserPVP)
			return _missionPVPTimeLimitLabel;

		return _missionTimeLimitLabel;
	}

	//---------------------------------
	public void ShowMissionTimeLimit(bool show)
	{
		var label = GetMisionTimeLimitLabel();
		if (label != null)
			label.gameObject.SetActive(show);
	}

	//---------------------------------
	public void SetMissionTimeLimit(float t)
	{
		var label = GetMisionTimeLimitLabel();
		if (!label.gameObject.activeInHierarchy) return;
		// Adding 0.99 makes partial seconds round up. For example, 59.2 becomes 60.19 and shows
		// "01:00", while 0 stays "00:00".
		t += 0.99f; // 消数点以下切り上げ
		int min = (int)(t / 60.0f);
		int sec = (int)(t % 60.0f);
		string timeString = string.Format("{0:D2}:{1:D2}", min, sec);

		if (label != null)
			label.text = timeString;
	}

	//---------------------------------
	public void ShowMissionTimeElapsed(bool show)
	{
		_missionTimeElapsedLabel.gameObject.SetActive(show);
	}

	//---------------------------------
	public void SetMissionTimeElapsed(float time)
	{
		// Nothing is formatted while the label is hidden. The value is truncated, so 125.7 shows
		// "02 : 05".
		if (!_missionTimeElapsedLabel.gameObject.activeInHierarchy) return;
		int min = (int)(time / 60.0f);
		int sec = (int)(time % 60.0f);

		_missionTimeElapsedLabel.text = string.Format("{0:D2} : {1:D2}", min, sec);
	}

	//---------------------------------
	public void ShowMissionWave(int wave, int waveMax)
	{
		// Once the failure banner is up, wave banners are no longer shown over it.
		if (_missionFailedObj != null && _missionFailedObj.activeInHierarchy)
		{
			return;
		}

		// Earlier waves show "wave N / max" from numbered sprites; for wave 2 of 5 the sprite
		// names are num_wave_02 and num_wave_05. The final wave, and any wave at or past the max,
		// shows the last-wave banner instead.
		if (wave < waveMax)
		{
			_missionWaveObj.SetActive(true);
			_missionLastWaveObj.SetActive(false);

			_missionWaveStep.spriteName = string.Format("num_wave_{0:D2}", wave);
			_missionWaveMax.spriteName = string.Format("num_wave_{0:D2}", waveMax);

			// Rewinding the alpha tween first makes the fade replay on every call, even if a
			// previous fade is still running.
			_missionWaveObj.GetComponent<TweenAlpha>().ResetToBeginning();
			_missionWaveObj.GetComponent<TweenAlpha>().PlayForward();
		}
		else
		{

			_missionWaveObj.SetActive(false);
			_missionLastWaveObj.SetActive(true);
			_missionLastWaveObj.GetComponent<TweenAlpha>().ResetToBeginning();
			_missionLastWaveObj.GetComponent<TweenAlpha>().PlayForward();
		}

		// In simulation mode, only the host forwards the wave numbers through SimulationManager,
		// with an empty first argument.
		if (GameTestProperty.bSimulationMode == true)
		{
			if (SimulationManager.instance.bHost)
			{
				SimulationManager.instance.SendMissionTypeMessage("", wave, waveMax);
			}
		}
	}

	//---------------------------------------
	public void HideMissionWave()
	{
		_missionWaveObj.SetActive(false);
		_missionLastWaveObj.SetActive(false);
	}

	// A new zone starts with no wave banner showing (the mission screen may not be built yet).
	public void ClearWaveProgressBar()
	{
		// The null check lets this run before the wave objects exist.
		if (_missionWaveObj != null)
			HideMissionWave();
	}

	//---------------------------------------
	public void ShowMissionFailed()
	{
		if (_missionFailedObj != null)
		{
			_missionFailedObj.SetActive(true);
		}
	}

	public void ShowPVPCount(int Count)
	{
		// A positive count shows its digit with the same sprite naming as waves, for example 3 →
		// num_wave_03. Zero or less swaps to the start banner.
		if (Count > 0)
		{
			_missionPVPCountObj.SetActive(true);
			_missionPVPStartObj.SetActive(false);
			_missionPVPCountSprite.spriteName = string.Format("num_wave_{0:D2}", Count);
			_missionPVPCountObj.GetComponent<TweenAlpha>().ResetToBeginning();
			_missionPVPCountObj.GetComponent<TweenAlpha>().PlayForward();

		}
		else
		{
			_missionPVPCountObj.SetActive(false);
			_missionPVPStartObj.SetActive(true);
			_missionPVPStartObj.GetComponent<TweenAlpha>().ResetToBeginning();
			_missionPVPStartObj.GetComponent<TweenAlpha>().PlayForward();
		}
	}

	public void HidePVPCount()
	{
		_missionPVPCountObj.SetActive(false);
		_missionPVPStartObj.SetActive(false);
	}

	public void ShowRewardMissionFailed(bool showCloseButton)
	{
		if (_missionFailedRewardObj != null)
		{
			_missionFailedRewardObj.SetActive(true);
			// The close button inside the reward-failure panel is shown or hidden per call.
			_missionFailedRewardObj.transform.Find("BtnClose").gameObject.SetActive(showCloseButton);
		}
	}

	//---------------------------------------
	public void OnGameExit()
	{
		// The restart window is hidden through the shared instance before QuestManager aborts the
		// mission.
		if (instance != null)
		{
			instance.ShowRestartUI(false);
		}

		QuestManager.instance.OnAbortMission();
	}

	private void MoveToVillage()
	{
		// Simulation sessions leave the wait room instead of asking QuestManager to move to the
		// village.
		if (GameTestProperty.bSimulationMode == true)
		{
			SimulationManager.instance.LeaveWaitRoom();
		}
		else
		{
			QuestManager.instance.MoveToVillage();
		}
	}

	//---------------------------------------
	public IEnumerator UpdateRewardItem()
	{

		// The coroutine ends immediately, without opening the mission screen, when there is no
		// reward list.
		if (QuestManager.instance.processQuestRecvItemData.IsNullRewardList)
		{
			yield break;
		}
		_screenMission.gameObject.SetActive(true);


		UIWidget targetWidget = null;

		List<EquipData> rewardEquipList = QuestManager.instance.processQuestRecvItemData.rewardEquipList;

		int itemCount = 0;

		// Existing icons are cleared, then equipment is revealed first and other items after it.
		// One icon, effect and sound play every half second, so six rewards take about three
		// seconds.
		_missionFailedGrid.DeleteAllChild();
		for (int i = 0; i < rewardEquipList.Count; i++)
		{
			itemCount++;

			var ob = StaticFunction.AddEquipIcon(_missionFailedGrid.gameObject, rewardEquipList[i], IconDisplayType.RARITY);

			UIEquipIcon equipIcon = ob.GetComponent<UIEquipIcon>();


			// Hold-to-act input is switched off on equipment icons shown here.
			equipIcon.gameObject.GetComponent<UI_ButtonOnOffDelayByHold>().enabled = false;

			_missionFailedGrid.Reposition();

			GameObject fxObj = NGUITools.AddChild(ob, jRes.LoadData_FX<GameObject>("FX/FX_Prefab/UI/Item_get_UI"));

			var effectRenderQueue = fxObj.GetComponent<UI_EffectRenderQueue>();

			// Every reward effect uses the IconItem texture of the first icon created as its
			// render-queue target.
			if (targetWidget == null)
			{
				targetWidget = ob.transform.Find("IconItem").GetComponent<UITexture>();
			}

			effectRenderQueue.targetWidget = targetWidget;
			fxObj.SetActive(true);

			SoundManager.instance.PlayUISound("UI_ClearItem_Get", false);

			yield return new WaitForSeconds(0.5f);
		}

		List<JsonRewardItem> rewardItemList = QuestManager.instance.processQuestRecvItemData.rewardItemList;

		for (int i = 0; i < rewardItemList.Count; i++)
		{
			itemCount++;

			// Each JSON reward becomes an ItemData from its ID and count, so it can use the
			// generic icon builder.
			ItemData item = new ItemData(rewardItemList[i].ItemID, rewardItemList[i].ItemCount);

			var ob = StaticFunction.AddEtcIcon(_missionFailedGrid.gameObject, item, IconDisplayType.RARITY);

			_missionFailedGrid.Reposition();

			GameObject fxObj = NGUITools.AddChild(ob, jRes.LoadData_FX<GameObject>("FX/FX_Prefab/UI/Item_get_UI"));

			var effectRenderQueue = fxObj.GetComponent<UI_EffectRenderQueue>();

			if (targetWidget == null)
			{
				targetWidget = ob.transform.Find("IconItem").GetComponent<UITexture>();
			}

			effectRenderQueue.targetWidget = targetWidget;
			fxObj.SetActive(true);

			SoundManager.instance.PlayUISound("UI_ClearItem_Get", false);
			yield return new WaitForSeconds(0.5f);
		}



		// A final reposition lays out the grid once the last icon is added.
		_missionFailedGrid.Reposition();
	}

	//---------------------------------------
	public void SetScreenBlind(float blindValue)
	{
		// Only stores the value; nothing in this file reads it.
		_missionFailedBlindAlpha = blindValue;
	}

	//---------------------------------------
	public void ShowMissionRevial(bool show)
	{
		_missionRevivalLabel.gameObject.SetActive(false);
	}

	public void SetMissionRevival(int val)
	{
		if (_missionRevivalLabel != null)
		{
			// The remaining count goes into the label text, for example "2 Revival(s) left".
			_missionRevivalLabel.text = string.Format("{0} Revival(s) left", val);
		}
	}

	public void ShowMissionTypeEffect(MissionType missionType, string MissionTitleStringKey)
	{
		// The title effect is created on demand under the mission screen. The clone is given the
		// prefab's name and then found by that name. Because the unload handler destroys it and
		// clears the field, each later show builds a fresh copy.
		if (_missionTypeDisplayEffectObject == null)
		{
			GameObject missionTypePrefab = Resources.Load("UI/ShowUI/Show_MissionTitle", typeof(GameObject)) as GameObject;
			GameObject mischioneTypeObj = NGUITools.AddChild(_screenMission.gameObject, missionTypePrefab);
			mischioneTypeObj.name = missionTypePrefab.name;

			_missionTypeDisplayEffectObject = _screenMission.Find("Show_MissionTitle").gameObject;
		}
		if (_missionTypeDisplayEffectObject != null)
		{
			// Mission types not listed below use their enum name as the sprite name.
			string missionTypeSpriteName = missionType.ToString();
			switch (missionType)
			{
				case MissionType.NORMAL:
					missionTypeSpriteName = "missonType_title_destory";
					break;

				case MissionType.NEST:
					missionTypeSpriteName = "missonType_title_suppression";
					break;

				case MissionType.WAVE:
					missionTypeSpriteName = "missonType_title_defense";
					break;

				case MissionType.DEFENSE:
					missionTypeSpriteName = "missonType_title_protection";
					break;

				case MissionType.SURVIVE:
					missionTypeSpriteName = "missonType_title_survive";
					break;
			}

			_missionTypeDisplayEffectObject.transform.Find("TitleBox/BackGround").GetComponent<UISprite>().spriteName = missionTypeSpriteName;
			_missionTypeDisplayEffectObject.transform.Find("TitleBox/MissionTitle").GetComponent<UILabel>().SetTextByLocalizedString(MissionTitleStringKey);
			_missionTypeDisplayEffectObject.SetActive(true);
			// When the title's fade finishes, UnloadMissionTypeEffect removes the effect.
			_missionTypeDisplayEffectObject.transform.Find("TitleBox").GetComponent<TweenAlpha>().onFinished.Add(new EventDelegate(UnloadMissionTypeEffect));
			UpdateMissionTitlePosition();
		}
	}

	private void UpdateMissionTitlePosition()
	{
		if (_missionTypeDisplayEffectObject == null)
		{
			return;
		}

		if (RotationManager.Instance.isLandscape)
		{
			_missionTypeDisplayEffectObject.transform.localPosition = Vector3.zero;
		}
		else
		{
			// Landscape centers the title. Portrait places it at a screen-ratio position from
			// RotationManager.
			_missionTypeDisplayEffectObject.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0f, 450f);
		}

		// The blind sprite is stretched to the full UI root. When the title is moved, the blind
		// gets the opposite offset, which places its center back at the parent's origin.
		var blindWindow = _missionTypeDisplayEffectObject.transform.Find("TitleBox/Blind").GetComponent<UISprite>();
		blindWindow.GetComponent<UISprite>().width = RotationManager.Instance.uirootWidth;
		blindWindow.GetComponent<UISprite>().height = RotationManager.Instance.uirootHeight;

		if (_missionTypeDisplayEffectObject.transform.localPosition != Vector3.zero)
		{
			blindWindow.transform.localPosition = -_missionTypeDisplayEffectObject.transform.localPosition;
		}
	}

	public void UnloadMissionTypeEffect()
	{
		// Clearing the field after Destroy is what makes the next ShowMissionTypeEffect create the
		// title again.
		Destroy(_missionTypeDisplayEffectObject);
		_missionTypeDisplayEffectObject = null;

		if (null == QuestManager.instance)
		{
			return;
		}
		if (null == QuestManager.instance.processMissionInfo)
		{
			return;
		}

		// Only NORMAL, SURVIVE and NEST missions ask QuestManager for the follow-up type message
		// here. Defense-target HP updates show it from their own path.
		if (QuestManager.instance.processMissionInfo.missionType == MissionType.NORMAL
		 || QuestManager.instance.processMissionInfo.missionType == MissionType.SURVIVE
		 || QuestManager.instance.processMissionInfo.missionType == MissionType.NEST)
		{
			QuestManager.instance.ShowMissionTypeMsg();
		}
	}

	//---------------------------------------
	public void ShowDefenseTargetHP(bool show)
	{
		if (_missionDefenseTargetHp != null)
		{
			_missionDefenseTargetHp.gameObject.SetActive(show);
		}
	}

	//---------------------------------------
	public void SetDefenseTargetHP(float rate)
	{
		if (_missionDefenseTargetHp != null)
		{
			_missionDefenseTargetHp.value = rate;
		}
	}

	//---------------------------------------
	public ActorController defenseTargetController
	{
		get
		{
			return _defenseTargetController;
		}
	}

	//---------------------------------------
	public void SetDefenseTargetController(ActorController actorController)
	{
		// Setting a target refreshes and shows the bar right away. Clearing it does not hide the
		// bar.
		_defenseTargetController = actorController;

		if (_defenseTargetController != null)
		{
			UpdateDefenseTargetHP();
			ShowDefenseTargetHP(true);
		}
	}

	//---------------------------------------
	public void UpdateDefenseTargetHP()
	{
		if (_defenseTargetController != null)
		{
			float rate = _defenseTargetController.actor.GetHpRatio();
			// The HP ratio is clamped into 0..1 before it reaches the slider.
			rate = Mathf.Clamp01(rate);

			SetDefenseTargetHP(rate);

			// Once the target's action reaches DIE_END it is released, so later updates do
			// nothing. The rest of this call still uses the last rate.
			if (_defenseTargetController.actionKind == ActionKind.DIE_END)
			{
				SetDefenseTargetController(null);
			}

			// The mission message appears only on the first drop from exactly full HP, for example
			// 1 → 0.97. Because the previous ratio is then no longer 1, later hits do not repeat
			// it.
			if (QuestManager.instance != null && QuestManager.instance.processMissionInfo != null && prevDefenseTargetHpRatio == 1f && rate != 1f)
			{
				ShowMissionTypeMsg(QuestManager.instance.processMissionInfo.stringKeyID);
			}

			prevDefenseTargetHpRatio = rate;
		}
	}

	//---------------------------------------
	public void SetIgnoreRestartUI(bool ignore)
	{
		_ignoreRestartUI = ignore;
	}

	public void ToggleRestartUI()
	{
		// Toggling reads the window's own active state, so it flips whatever ShowRestartUI last
		// left.
		if (_ignoreRestartUI == true)
		{
			return;
		}

		bool show = _screenRestartUi.gameObject.activeSelf;

		ShowRestartUI(!show);
	}
	public void ShowRestartUI(bool bShow)
	{
		// Each guard returns before any change, so the window, request panels and timer stay as
		// they are. Recovery popups and cut scenes block only showing; tutorial, training, a
		// running TutorialQuest event script or the ignore flag block hiding too.
		if (QuestManager.instance.IsTutorialMode())
			return;

		// 트레이닝 모드에서는 안보이게.
		if (QuestManager.instance.GetMissionMode() == QuestManager.EMissionMode.Training)
			return;

		if (bShow && QuestManager.instance.IsActiveAnyRecoverPopup())
			return;

		if (bShow && CameraController.camera3d.IsPlayingCutScene())
			return;

		if (EventManager.Instance.IsExistActiveEventScript("TutorialQuest"))
			return;

		if (_ignoreRestartUI == true)
		{
			return;
		}

		// 체크하는 이유는 매 프레임 이펙트가 생성&삭제하기 때문에 부하를 없애기 위함.
		if (_screenRestartUi.gameObject.activeSelf != bShow)
		{
			_screenRestartUi.gameObject.SetActive(bShow);
		}

		// Opening the window destroys any fatal intro directing object still held by the mode
		// controller.
		if (bShow && null != this.missionClearQuestModeController.FatalIntroDirecting)
		{
			Destroy(this.missionClearQuestModeController.FatalIntroDirecting);
		}

		// The game timer pauses while the window is open. PvP matches, simulation turns where the
		// host cannot leave, and cut scenes keep it running.
		bool isTimerpauseTime = bShow;
		if (QuestManager.instance != null && QuestManager.instance.GetMissionMode() == QuestManager.EMissionMode.UserPVP)
		{
			isTimerpauseTime = false;
		}

		if (GameTestProperty.bSimulationMode && !SimulationManager.instance.CanHostOut())
			isTimerpauseTime = false;// 호스트 턴일때만 멈추도록

		if (CameraController.camera3d.IsPlayingCutScene())
			isTimerpauseTime = false;

		SetRequestJob(bShow);

		// Time scale is reset to 1 on every show or hide that gets past the guards.
		TimerManager.instance.timeScale = 1f;
		TimerManager.instance.pauseTime = isTimerpauseTime;
	}

	void SetRequestJob(bool bShow)
	{
		if (bShow == false)
			return;

		GameObject requestRewards = _screenRestartUi.Find("Window/RequestRewardBox/ListBox").gameObject;

		var reqGrp = _screenRestartUi.Find("Window/RequestRewardBox").gameObject;

		// PvP and training hide the request-reward panel. Other modes rebuild it, starting with
		// all three star rows hidden and unlit.
		if (QuestManager.instance != null
			&& (QuestManager.instance.GetMissionMode() == QuestManager.EMissionMode.UserPVP
				|| QuestManager.instance.GetMissionMode() == QuestManager.EMissionMode.Training))
		{
			reqGrp.SetActive(false);
		}
		else
		{
			reqGrp.SetActive(true);
			GameObject[] requestRewardStars = new GameObject[3];
			requestRewardStars[0] = requestRewards.transform.Find("Star01").gameObject;
			requestRewardStars[1] = requestRewards.transform.Find("Star02").gameObject;
			requestRewardStars[2] = requestRewards.transform.Find("Star03").gameObject;

			requestRewardStars[0].SetActive(false);
			requestRewardStars[1].SetActive(false);
			requestRewardStars[2].SetActive(false);

			requestRewardStars[0].transform.Find("IconOn").gameObject.SetActive(false);
			requestRewardStars[1].transform.Find("IconOn").gameObject.SetActive(false);
			requestRewardStars[2].transform.Find("IconOn").gameObject.SetActive(false);

			int i = 0;
			// Each request job fills the star row with the same index. A job is lit, with a green
			// label, once its Count reaches TermsValue; otherwise the label stays white. For
			// example, 3 of 5 shows "description (3/5)" in white.
			for (; i < GameManager.instance.playerData.requestJobDataList.Count; i++)
			{
				JsonRequestJobData data = GameManager.instance.playerData.requestJobDataList[i];
				Color stringColor = Color.white;

				if (data.Count >= data.TermsValue)
				{
					requestRewardStars[i].transform.Find("IconOn").gameObject.SetActive(true);
					stringColor = Color.green;
				}

				string requestRewardSeatches = string.Format("{0} ({1}/{2})",
					StaticFunction.GetTermsTypeString(data),
					data.Count,
					data.TermsValue);

				requestRewardStars[i].transform.Find("Label").GetComponent<UILabel>().SetText(requestRewardSeatches);
				requestRewardStars[i].transform.Find("Label").GetComponent<UILabel>().color = stringColor;

				requestRewardStars[i].SetActive(true);
			}
		}

		bool isNest = false; //레이드
		if (QuestManager.instance.processQuestInfo != null)
		{
			var questInfo = QuestManager.instance.processQuestInfo;
			// The flag is set for MAIN or HARD quests whose type is not CHAPTERNEST, and it
			// decides whether the star reward box is shown.
			if (
				(questInfo.category == QuestCategory.MAIN && questInfo.questType != QuestType.CHAPTERNEST) ||
				(questInfo.category == QuestCategory.HARD && questInfo.questType != QuestType.CHAPTERNEST)
				)
			{
				isNest = true;
			}
		}

		GameObject requestRewards3star = _screenRestartUi.Find("Window/StarRewardBox").gameObject;
		if (isNest)
		{
			QuestInfo questInfo = QuestManager.instance.processQuestInfo;

			GameObject[] starList = new GameObject[3];
			starList[0] = requestRewards3star.transform.Find("ListBox/Star01").gameObject;
			starList[1] = requestRewards3star.transform.Find("ListBox/Star02").gameObject;
			starList[2] = requestRewards3star.transform.Find("ListBox/Star03").gameObject;

			// Each clear-rank entry lights its star when its clear value is above zero.
			for (int ii = 0; ii < questInfo.questClearRankList.Count; ii++)
			{
				starList[ii].transform.Find("IconOn").gameObject.SetActive(questInfo.questClearRankList[ii].clear > 0);

				//헌팅레이드
				if (QuestManager.instance.currentQuestCategory == QuestCategory.HARD)
				{
					// HARD quests label each star with the description of the matching status
					// effect, wrapped in an NGUI color tag. If the effect is not found, the label
					// is left unchanged.
					StatusEffectDataInfo statusEffect = TableManager.instance.GetTable<StatusEffectTable>().GetStatusEffectData(questInfo.hardModeEffectTypeList[ii].type);
					if (statusEffect != null)
					{
						starList[ii].transform.Find("Label").GetComponent<UILabel>().SetTextByLocalizedString(statusEffect.descriptionStringId,
							string.Format("[2d2620]{0}[-]", TableManager.instance.GetStringData(statusEffect.descriptionStringId))
							);
					}
				}
				else
				{
					//스토리레이드
					starList[ii].transform.Find("Label").GetComponent<UILabel>().SetTextByLocalizedString(string.Format("GameUI_QuestInfo_{0}",questInfo.questClearRankList[ii].type.ToString()));
				}
			}

			requestRewards3star.SetActive(true);
		}
		else
		{
			requestRewards3star.SetActive(false);
		}
	}
}
