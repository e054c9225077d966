/*
 * Switches the battle HUD's panels on and off as a group, pools floating damage and immune labels,
 * and drives the player's and comrades' HP, stamina and special gauges. ShowGameUI walks every
 * panel reference, skipping null ones, and adds rules per mission mode, tutorial state and zone
 * count read from QuestManager. The pool getters reuse an inactive child of a folder transform and
 * create one new copy when none is free. The SetUpdateArmy methods take a character key and set
 * target ratios, icons and buttons. UpdateHp and UpdateStamina take a time delta and move each bar
 * and its trailing effect bar toward those targets, so a target must be set before the animation
 * has anything to reach.
 */
using UnityEngine;
using System.Collections.Generic;


public partial class MissionClearQuestHud : BattleHud
{
	/// <summary>
	/// Passing dontShowAgain latches _dontShowGameUI. Once it is latched, any call with show true
	/// returns at once, but hiding calls still run through every panel below.
	/// </summary>
	public void ShowGameUI(bool show = true, bool dontShowAgain = false)
	{
		if(dontShowAgain)
			_dontShowGameUI = true;

		if(_dontShowGameUI)
		{
			if(show)
				return;
		}

		if (controlActionUi != null)
			controlActionUi.gameObject.SetActive(show);
		
		if (controlMoveUi != null)
			controlMoveUi.gameObject.SetActive(show);
		
		if (screenCharacterUi != null)
			screenCharacterUi.gameObject.SetActive(show);
		
		if (screenComradeUi != null)
			screenComradeUi.gameObject.SetActive(show);
		
		if (screenRadarUi != null)
			screenRadarUi.gameObject.SetActive(show);

		if (screenBossUi != null)
			screenBossUi.gameObject.SetActive(show);

		// In Training mode the tactics panel stays hidden whatever show says; the item slot, AI,
		// auto and option panels below follow the same rule.
		if (showTactics != null)
		{
			QuestManager.EMissionMode missionMode = QuestManager.instance.GetMissionMode();
			if (missionMode == QuestManager.EMissionMode.Training)
			{
				showTactics.gameObject.SetActive(false);
			}else
			{
				showTactics.gameObject.SetActive(show);
			}
		}

		if (_folderLockOnUi != null)
			_folderLockOnUi.gameObject.SetActive(show);

		if (folderDamageUi != null)
			folderDamageUi.gameObject.SetActive(show);

		if (folderDamageArmyUi != null)
			folderDamageArmyUi.gameObject.SetActive(show);

		if (folderImmuneUi != null)
			folderImmuneUi.gameObject.SetActive(show);

		if (folderDirectionArrowUi != null)
			folderDirectionArrowUi.gameObject.SetActive(show);

		if (folderHitMeUi != null)
			folderHitMeUi.gameObject.SetActive(show);

		if (folderBubbleTextUi != null)
			folderBubbleTextUi.gameObject.SetActive(show);

		if (screenSliderUi != null)
			screenSliderUi.gameObject.SetActive(show);

		if (screenFlashUi != null)
			screenFlashUi.gameObject.SetActive(show);

		if (screenItemSlotUi != null)
		{
			QuestManager.EMissionMode missionMode = QuestManager.instance.GetMissionMode();
			if (missionMode == QuestManager.EMissionMode.Training)
			{
				screenItemSlotUi.gameObject.SetActive(false);
			}else
			{
				screenItemSlotUi.gameObject.SetActive(show);
			}
		}

		if (screenAiUi != null)
		{
			QuestManager.EMissionMode missionMode = QuestManager.instance.GetMissionMode();
			if (missionMode == QuestManager.EMissionMode.Training)
			{
				screenAiUi.gameObject.SetActive(false);
			}else
			{
				screenAiUi.gameObject.SetActive(show);
			}
		}

		// The EffectBox child is switched off before the combo panel is toggled, so showing the
		// panel again never brings back a leftover effect.
		if (screenComboUi != null)
		{
			Transform effectBoxTrans = screenComboUi.transform.Find("EffectBox");
			if(effectBoxTrans != null)
			{
				effectBoxTrans.gameObject.SetActive(false);
			}
			screenComboUi.gameObject.SetActive(show);
		}

		if (screenKillUi != null)
			screenKillUi.gameObject.SetActive(show);

		// Recode and option panels are hidden in both Training and tutorial mode, and follow show
		// only in other modes.
		if (screenRecodeUi != null)
		{
			QuestManager.EMissionMode missionMode = QuestManager.instance.GetMissionMode();

			if (missionMode == QuestManager.EMissionMode.Training)
			{
				screenRecodeUi.gameObject.SetActive(false);
			}else
			if (QuestManager.instance.IsTutorialMode() == true)
			{
				screenRecodeUi.gameObject.SetActive(false);
			}else
			{
				screenRecodeUi.gameObject.SetActive(show);
			}
		}

		if (screenAutoUi != null)
		{
			QuestManager.EMissionMode missionMode = QuestManager.instance.GetMissionMode();
			if (missionMode == QuestManager.EMissionMode.Training)
			{
				screenAutoUi.gameObject.SetActive(false);
			}else
			{

				screenAutoUi.gameObject.SetActive(show);
			}
		}
			
		if (screenOption != null)
		{
			QuestManager.EMissionMode missionMode = QuestManager.instance.GetMissionMode();
			if (missionMode == QuestManager.EMissionMode.Training)
			{
				screenOption.gameObject.SetActive(false);
			}else
			if (QuestManager.instance.IsTutorialMode() == true)
			{
				screenOption.gameObject.SetActive(false);
			}else
			{
				screenOption.gameObject.SetActive(show);
			}
		}

		// This is the inverse of the panels above: the training panel can be shown only in
		// Training mode and is forced off in every other mode.
		if (screenTraining != null)
		{
			QuestManager.EMissionMode missionMode = QuestManager.instance.GetMissionMode();
			if (missionMode == QuestManager.EMissionMode.Training)
				screenTraining.gameObject.SetActive(show);
			else
				screenTraining.gameObject.SetActive(false);
		}

		if (screenShot != null)
			screenShot.gameObject.SetActive(show);

		// In tutorial mode the view panel stays off. When it is shown, the camera move style is
		// reset from the stored preference value, cast to CameraMoveStyle.
		if (screenView != null)
		{
			if (QuestManager.instance.IsTutorialMode() == true)
			{
				screenView.gameObject.SetActive(false);
			}else
			{
				screenView.gameObject.SetActive(show);

				if(show == true)
				{
					if (CameraController.camera3d != null)
					{
						CameraController.camera3d.CameraMoveStyle = (CameraMoveStyle)GetPrefTargetCameraStyle();
					}
				}
			}
		}

		// The panel is first set from show, then forced off in tutorial mode. Only this check
		// tests QuestManager.instance for null.
		if (screenRotationUi != null)
		{
			screenRotationUi.gameObject.SetActive(show);

			if (null != QuestManager.instance
			    && QuestManager.instance.IsTutorialMode() == true)
			{
				screenRotationUi.gameObject.SetActive(false);
			}
		}

		// When showing, the lock-on marker follows the camera's isLockOn, so it stays hidden if no
		// camera exists or no lock is held. When hiding, it is turned off.
		if (GetLockOn() != null)
		{
			bool isLockOn = (CameraController.camera3d != null) ? CameraController.camera3d.isLockOn : false;

			if (show == true)
				GetLockOn().SetActive(isLockOn);
			else
				GetLockOn().SetActive(show);
		}

		if (GetLockOnTargetUI() != null)
		{
			if (show == true)
			{
				bool isLockOn = (CameraController.camera3d != null) ? CameraController.camera3d.isLockOn : false;
				GetLockOnTargetUI().SetActive(isLockOn);
			}
			else
				GetLockOnTargetUI().SetActive(show);

		}

		if (screenMission != null)
			screenMission.gameObject.SetActive(show);
		
		// The zone panel follows show only when the running mission has exactly 2 or 3 zones. With
		// 1 or 4 zones, or with no mission info, it is turned off.
		if (screenZone != null)
		{
			if (QuestManager.instance.processMissionInfo != null)
			{
				switch (QuestManager.instance.processMissionInfo.zoneDataList.Count)
				{
				case 2:
				case 3:
					screenZone.gameObject.SetActive(show);
					break;
				default:
					screenZone.gameObject.SetActive(false);
					break;
				}
			}
			else
			{
				screenZone.gameObject.SetActive(false);
			}
		}

		if (screenHardModeBuff != null)
			screenHardModeBuff.gameObject.SetActive(show);

		if (showMessageUi != null)
			showMessageUi.gameObject.SetActive(show);
		
		if (showMissionMsgUi != null)
			showMissionMsgUi.gameObject.SetActive(show);


		if (monHp_TransformParent != null)
			monHp_TransformParent.gameObject.SetActive(show);

		if (_dropGoldTransform != null)
			_dropGoldTransform.gameObject.SetActive(show);

		if (_dropItemTransform != null)
			_dropItemTransform.gameObject.SetActive(show);

		// The chat window is looked up on every call and is kept closed in tutorial mode.
		WindowChat wc = WindowManager.instance.PeekWindow<WindowChat>();
		if (wc != null)
		{
			if (QuestManager.instance.IsTutorialMode() == true)
			{
				wc.SetActiveChattingWindow(false);
			}else
			{
				wc.SetActiveChattingWindow(show);
			}
		}

		if (_screenPlayerName != null)
			_screenPlayerName.gameObject.SetActive(show);

		if (_screenPVP != null)
			_screenPVP.gameObject.SetActive(show);
	}

	/// <summary>
	/// Returns true only when simulation mode is off, the quest is not a tutorial and the mission
	/// mode is not UserPVP.
	/// </summary>
	bool CanShowCapureWindow()
	{
		if (false == GameTestProperty.bSimulationMode &&
		    false == QuestManager.instance.IsTutorialMode() &&
		    QuestManager.instance.GetMissionMode () != QuestManager.EMissionMode.UserPVP)
			return true;
		
		return false;
	}

    ////////////////////////////////////////////////////////////////////////////////
    #region DAMAGE UI
	GameObject LoadDamageNumber(int count)
	{
		GameObject obj = jRes.LoadData<GameObject>("UI/ShowUI/Show_Damage", "None");
		if (obj == null) return null;

		GameObject newObj = null;

		// LIFO
		for (int i = count - 1; i >= 0; --i)
		{
			newObj	= GameObject.Instantiate(obj) as GameObject;
			if (newObj == null) return null;

			newObj.transform.parent		= folderDamageUi;
			newObj.transform.localScale	= obj.transform.localScale;

			newObj.SetActive(false);
		}

		return newObj;
	}
	/// <summary>
	/// Scans the pool from the last child to the first and returns the first inactive label. If
	/// every child is active, the pool grows by one. The returned object is still inactive, so the
	/// next call returns the same object until something activates it.
	/// </summary>
	public GameDamage GetDamageNumber()
	{
		GameObject obj = null;
		for (int i = folderDamageUi.childCount - 1; i >= 0; --i)
		{
			obj	= folderDamageUi.GetChild(i).gameObject;
			if (obj.activeInHierarchy == false)
			{
				return	obj.GetComponent<GameDamage>();
			}
		}

		obj	= LoadDamageNumber(1);
		if (obj == null) return null;

		return	obj.GetComponent<GameDamage>();
	}
	#endregion

    #region DAMAGE ARMY UI
	/// <summary>
	/// Same pooling as LoadDamageNumber, using the team damage prefab and folderDamageArmyUi.
	/// </summary>
	GameObject LoadDamageNumberArmy(int count)
	{
		GameObject obj = jRes.LoadData<GameObject>("UI/ShowUI/Show_Damage_Team", "None");
		if (obj == null) return null;

		GameObject newObj = null;

		// LIFO
		for (int i = count - 1; i >= 0; --i)
		{
			newObj	= GameObject.Instantiate(obj) as GameObject;
			if (newObj == null) return null;

			newObj.transform.parent		= folderDamageArmyUi;
			newObj.transform.localScale	= obj.transform.localScale;

			newObj.SetActive(false);
		}

		return newObj;
	}
	/// <summary>
	/// Same lookup as GetDamageNumber, over the team damage pool.
	/// </summary>
	public GameDamage GetDamageNumberArmy()
	{
		GameObject obj = null;
		for (int i = folderDamageArmyUi.childCount - 1; i >= 0; --i)
		{
			obj	= folderDamageArmyUi.GetChild(i).gameObject;
			if (obj.activeInHierarchy == false)
			{
				return	obj.GetComponent<GameDamage>();
			}
		}

		obj	= LoadDamageNumberArmy(1);
		if (obj == null) return null;

		return	obj.GetComponent<GameDamage>();
	}
	#endregion
	
	/// <summary>
	/// Sets every pooled label in both folders, and each of its direct children, to bShow, and
	/// moves the labels to pos when showing. After a show call every label is active, so the
	/// getters find nothing free and instantiate new ones.
	/// </summary>
	public void ShowAllDamageUi(Vector3 pos, bool bShow )
	{
		GameObject	obj	= null;

		for (int childIndex = folderDamageArmyUi.childCount - 1; childIndex >= 0; --childIndex)
		{
			obj			= folderDamageArmyUi.GetChild(childIndex).gameObject;
			obj.SetActive(bShow);

			Transform	objTrans = obj.transform;
			if(bShow)
				objTrans.position = pos;

			for ( int i = 0; i < objTrans.childCount; i++)
			{
				objTrans.GetChild(i).gameObject.SetActive(bShow);
			}
		}

		for (int childIndex = folderDamageUi.childCount - 1; childIndex >= 0; --childIndex)
		{
			obj	= folderDamageUi.GetChild(childIndex).gameObject;
			obj.SetActive(bShow);
			
			Transform	objTrans = obj.transform;
			if(bShow)
				objTrans.position = pos;
			
			for ( int i = 0; i < objTrans.childCount; i++)
			{
				objTrans.GetChild(i).gameObject.SetActive(bShow);
			}
		}
	}

    #region IMMUNE UI
	/// <summary>
	/// Same pooling as LoadDamageNumber, using the immune prefab under folderImmuneUi.
	/// </summary>
	GameObject LoadImmune(int count)
	{
		GameObject obj = jRes.LoadData<GameObject>("UI/ShowUI/Show_Immune", "None");
		if (obj == null) return null;

		GameObject newObj = null;

		for (int i = count - 1; i >= 0; --i)
		{
			newObj	= GameObject.Instantiate(obj) as GameObject;
			if (newObj == null) return null;

			newObj.transform.parent		= folderImmuneUi;
			newObj.transform.localScale	= obj.transform.localScale;
			
			newObj.SetActive(false);
		}


		return newObj;
	}

	/// <summary>
	/// Returns the GameObject itself rather than a component, using the same inactive-child search
	/// and one-copy growth as the damage pools.
	/// </summary>
	public GameObject GetImmune()
	{
		GameObject obj = null;
		for (int i = folderImmuneUi.childCount - 1; i >= 0; --i)
		{
			obj = folderImmuneUi.GetChild(i).gameObject;
			if(obj.activeInHierarchy == false)
				return obj;
		}

		obj	= LoadImmune(1);
		if (obj == null) return null;

		return	obj;
	}
	#endregion




    ////////////////////////////////////////////////////////////////////////////////
    #region CONTROL

	public bool IsAutoActive()
	{
		// Training mode always reports auto as off. In other modes the answer is whether the
		// active-state button object is itself enabled.
		QuestManager.EMissionMode missionMode = QuestManager.instance.GetMissionMode();
		if (missionMode == QuestManager.EMissionMode.Training)
		{
			return false;
		}
		return _autoActive.activeSelf;
	}
	
	/// <summary>
	/// Swaps the two auto buttons and sets bProtoCamera before calling ChangeCamera_Dev_Proto.
	/// CameraController.camera3d must exist here, because it is not checked for null.
	/// </summary>
	public void SetAutoNormal()
	{
		_autoNormal.SetActive(true);
		_autoActive.SetActive(false);
		GameTestProperty.bProtoCamera	= true;

		CameraController.camera3d.ChangeCamera_Dev_Proto();
	}

	public void SetAutoActive()
	{
		_autoNormal.SetActive(false);
		_autoActive.SetActive(true);
		GameTestProperty.bProtoCamera	= false;

		CameraController.camera3d.ChangeCamera_Dev_Proto();
	}

	/// <summary>
	/// Flips the rotation lock. Unlocking turns auto-rotation back on, while locking keeps the
	/// current rotation and saves it as a preference. The button is refreshed afterwards.
	/// </summary>
	public void ChangeRotationLock()
	{
		if (RotationManager.Instance.isLockRotation)
		{
			RotationManager.Instance.SetAutoRotation(true);
		}
		else
		{
			RotationManager.Instance.LockCurrentRotationSavePref();
		}

		SetRotationLockButton();
	}

	public void SetRotationLockButton()
	{
		// Exactly one of the two icons is active, matching isLockRotation.
		_rotationUnlock.SetActive(RotationManager.Instance.isLockRotation == false);
		_rotationLock.SetActive(RotationManager.Instance.isLockRotation == true);
	}

	#endregion

    #region CHARACTER
	public void SetStaminaWarnningEffect()
	{
		_staminaBarWarnning.SetActive(true);
	}

	/// <summary>
	/// Acts only for the character at party position 0, and only after the UI has loaded and the
	/// character panel is active.
	/// </summary>
	public void SetUpdateArmyStamina(CharacterKeyType guid, float regenRate)
	{
		if (_uiLoaded == false) return;
		if (screenCharacterUi.gameObject.activeInHierarchy == false) return;

		if (guid == _playerData.GetGuidByPartyPosition(0))
		{
			ActorController playerController = GameManager.instance.currentGameModeController.teamManager.GetPlayerControllerActor().actorController;
			if (playerController == null || _hpBar == null) return;

			_staminaTargetValue	= playerController.actor.GetStaminaRatio();
			_staminaRegenRate	= regenRate;

			// Both branches leave the bar at the new ratio, so the stamina bar jumps straight to
			// it. A drop or an equal value also resets the trail timer, so the effect bar's easing
			// starts over.
			if (_staminaBar.value >= _staminaTargetValue)
			{
				_staminaBar.value = _staminaTargetValue;
				_staminaGenTime = 0f;
			}
			else
			{
				_staminaBar.value = _staminaTargetValue;
			}

			// The effect bar is never left below the main bar. It only trails drops.
			if (_staminaBar.value >= _staminaBarEffect.value)
				_staminaBarEffect.value = _staminaBar.value;
		}
	}
	/// <summary>
	/// The bar rises by regen rate times delta, capped at the target. The effect bar eases down
	/// toward the bar on a timer that grows at half the delta (delta 0.02 adds 0.01), and it is
	/// clamped between the bar and 1.
	/// </summary>
	public void UpdateStamina(float deltaTime)
	{
		if (_staminaBar.value < _staminaTargetValue)
		{
			float value = _staminaRegenRate * deltaTime;
			_staminaBar.value += value; 
			_staminaBar.value = Mathf.Clamp(_staminaBar.value, 0f, _staminaTargetValue);
		}

		if (_staminaBarEffect.value > _staminaBar.value)
		{
			_staminaGenTime += deltaTime * 0.5f;
			_staminaBarEffect.value = GameUtility.EaseInOutQuad(_staminaBarEffect.value, _staminaBar.value, _staminaGenTime);
			_staminaBarEffect.value = Mathf.Clamp(_staminaBarEffect.value, _staminaBar.value, 1f);
		}
		else
		{
			_staminaBarEffect.value = _staminaBar.value;
		}
	}

	/// <summary>
	/// Party position 0 updates the player's gauge and label. Any other key is matched against
	/// positions 1 to MaxComradeCount, and slot pos uses _comradeList[pos].
	/// </summary>
	public void SetUpdateArmyHp(CharacterKeyType guid, float regenRate)
	{
		if (_uiLoaded == false) return;
		if (screenCharacterUi.gameObject.activeInHierarchy == false) return;

		CharacterKeyType i_char_key = _playerData.GetGuidByPartyPosition(0);

		if (guid == i_char_key)
		{
			ActorController playerController = GameManager.instance.currentGameModeController.teamManager.GetPlayerControllerActor().actorController;
			if (playerController == null || _hpBar == null) return;

			// The previous target is kept so a drop can be detected after the new ratio is read.
			float tempHpTargetValue = _hpTargetValue;

			_hpTargetValue = playerController.actor.GetHpRatio();
			_hpRegenRate = regenRate;
			
			// Only a drop moves the bar at once. A rise is left for UpdateHp to animate at the
			// regen rate.
			if (_hpBar.value >= _hpTargetValue)
			{
				_hpBar.value = _hpTargetValue;
				_hpGenTime = 0f;
			}

			// A ratio of exactly 0 shows the die symbol. A ratio at or below 0.2 (for example
			// 0.15) shows the warning symbol and warning bar. Anything above shows the normal
			// symbol.
			if (_hpTargetValue == 0f)
			{
				Active(_classSymbolNormal.gameObject,	false);
				Active(_classSymbolHit.gameObject,		false);
				Active(_classSymbolWarning.gameObject,	false);
				Active(_classSymbolDie.gameObject, 		true);
			}
			else
			{
				if (_hpTargetValue <= 0.2f)
				{
					_hpBarWarnning.SetActive(true);
					
					Active(_classSymbolNormal.gameObject,	false);
					Active(_classSymbolWarning.gameObject,	true);
					Active(_classSymbolDie.gameObject,		false);
				}
				else
				{
					_hpBarWarnning.SetActive(false);
					
					Active(_classSymbolNormal.gameObject,	true);
					Active(_classSymbolWarning.gameObject,	false);
					Active(_classSymbolDie.gameObject,		false);
				}

				// Turning the hit symbol off and on again re-triggers its enable each time the HP
				// target falls.
				if (tempHpTargetValue > _hpTargetValue)
				{
					_classSymbolHit.gameObject.SetActive(false);
					_classSymbolHit.gameObject.SetActive(true);
				}
			}

			// The shared builder is cleared and reused. The current HP is wrapped in a color tag
			// ahead of the max HP.
			_tempStrBuilder.Remove(0, _tempStrBuilder.Length);
			_tempStrBuilder.AppendFormat("[fe3434]{0}[-] / {1}", playerController.actor.GetHp(), playerController.actor.GetMaxHp());
			_hpLabel.text = _tempStrBuilder.ToString();
		}
		else
		{
			Actor actor = null;
			if (QuestManager.instance.processMissionInfo == null) return;
			// Under a revive limit, a dead comrade also shows the lock icon. It is hidden again
			// while that comrade is alive.
			bool useReviveLimit = QuestManager.instance.processMissionInfo.IsUseLimitMissionBy(MISSION_OPTION.REVIVE_LIMIT);

			for (int pos = 0; pos < GameManager.instance.gameSetupTable.MaxComradeCount; ++pos)
			{
				if (guid == _playerData.GetGuidByPartyPosition(pos + 1))
				{
					actor = GameManager.instance.currentGameModeController.teamManager.GetPlayerActor(1, guid);

					// A key with no matching actor is skipped, so that slot keeps its old values.
					if (actor == null) continue;

					float tempHpTargetValue = _comradeList[pos].hpTargetValue;

					_comradeList[pos].hpTargetValue = actor.GetHpRatio();
					_comradeList[pos].hpRegenRate = regenRate;

					float value = _comradeList[pos].hpTargetValue;
					if (_comradeList[pos].hpBar.value >= value)
					{
						_comradeList[pos].hpBar.value = value;
					}

					if (value == 0f)
					{
						Active(_comradeList[pos].classSymbolNormal.gameObject,	false);
						Active(_comradeList[pos].classSymbolHit.gameObject,		false);
						Active(_comradeList[pos].classSymbolWarning.gameObject,	false);
						Active(_comradeList[pos].classSymbolDie.gameObject, 	true);

						Active(_comradeList[pos].LockIconObj, useReviveLimit);
					}
					else
					{
						Active(_comradeList[pos].LockIconObj, false);

						if (value <= 0.2f)
						{
							Active(_comradeList[pos].classSymbolNormal.gameObject,		false);
							Active(_comradeList[pos].classSymbolWarning.gameObject,		true);
							Active(_comradeList[pos].classSymbolDie.gameObject,			false);
						}
						else
						{
							Active(_comradeList[pos].classSymbolNormal.gameObject,		true);
							Active(_comradeList[pos].classSymbolWarning.gameObject,		false);
							Active(_comradeList[pos].classSymbolDie.gameObject,			false);
						}

						if (tempHpTargetValue > value)
						{
							_comradeList[pos].classSymbolHit.gameObject.SetActive(false);
							_comradeList[pos].classSymbolHit.gameObject.SetActive(true);
						}
					}
				}
			}
		}
	}
	/// <summary>
	/// For example, regen 0.5 and delta 0.02 raise the bar by 0.01, capped at the target. A regen
	/// value of zero snaps the bar straight to the target instead.
	/// </summary>
	public void UpdateHp(float deltaTime)
	{
		float value;

		if (_hpBar.value < _hpTargetValue)
		{
			value = _hpRegenRate * deltaTime;
			if(value == 0)
				_hpBar.value = _hpTargetValue;
			else
			{
				_hpBar.value += value; 
				_hpBar.value = Mathf.Clamp(_hpBar.value, 0f, _hpTargetValue);
			}
		}

		// The effect bar's easing timer grows at 2.5 times the delta. The eased value is accepted
		// only if it moves the effect bar down, and never below the main bar. Otherwise the effect
		// bar snaps to the main bar.
		if (_hpBarEffect.value > _hpBar.value)
		{
			_hpGenTime += deltaTime * 2.5f;
			float tempHp = GameUtility.EaseInOutQuad(_hpBarEffect.value, _hpBar.value, _hpGenTime);
			if(tempHp < _hpBarEffect.value)
			{
				if(tempHp < _hpBar.value)
					tempHp = _hpBar.value;
				
				_hpBarEffect.value = tempHp;
			}else
				_hpBarEffect.value = _hpBar.value;

		}
		else
		{
			_hpBarEffect.value = _hpBar.value;
		}

		// Comrade bars at their target are skipped. The others add regen times delta, and the
		// clamp caps each bar at its target, so a bar above its target lands on it in one step.
		for (int i = 0; i < GameManager.instance.gameSetupTable.MaxComradeCount; ++i)
		{
			if (_comradeList[i].hpBar.value == _comradeList[i].hpTargetValue) continue;

			value = _comradeList[i].hpRegenRate * deltaTime;

			if (_comradeList[i].hpBar.value < _comradeList[i].hpTargetValue)
				_comradeList[i].hpBar.value += value;
			else
				_comradeList[i].hpBar.value += value;

			_comradeList[i].hpBar.value = Mathf.Clamp(_comradeList[i].hpBar.value, 0f, _comradeList[i].hpTargetValue);
		}
	}

	/// <summary>
	/// Only this class or subclasses can assign the portrait button and touch effect.
	/// </summary>
	public UIButton fatalSkillButtonPortrait
	{
		get;
		protected set;
	}

	public GameObject fatalSkillTouchEffect
	{
		get;
		protected set;
	}

	/// <summary>
	/// The SP ratio is mapped into the range from _fatalSkillBarOffset to 1. For example, an offset
	/// of 0.1 and a ratio of 0.5 give 0.5 × 0.9 + 0.1 = 0.55, and an empty SP bar still shows the
	/// offset.
	/// </summary>
	public void SetUpdateArmySp(CharacterKeyType guid, bool isEffectObjVisible)
	{
		if (_uiLoaded == false) return;
		if (screenCharacterUi.gameObject.activeInHierarchy == false) return;

		if (guid == _playerData.GetGuidByPartyPosition(0))
		{
			Actor actor = GameManager.instance.currentGameModeController.teamManager.GetPlayerControllerActor();
			if (actor == null || actor.actorController == null || _fatalSkillBar == null) return;

			PlayerActor player = actor as PlayerActor;

			float value = player.GetSpRatio();
			_fatalSkillBar.value = value * (1f - _fatalSkillBarOffset) + _fatalSkillBarOffset;

			// show / hide fatal skill button
			bool isUsable = player.IsUsableFatalState();

			// A false isEffectObjVisible hides the player's fatal skill button even when the skill
			// is usable.
			if (isEffectObjVisible == false)
			{
				isUsable = false;
			}

			// A usable skill under a fatal-block status is shown at half alpha and counts as not
			// pressable.
			bool isButtonPressable = true;
			if (isUsable == true && player.HasFatalBlockStatusEffect() == true)
			{
				isButtonPressable = false;
			}

			fatalSkillButtonPortrait.gameObject.SetActive(isUsable);
			StaticFunction.ChangeAlpha(fatalSkillButtonPortrait.transform, isButtonPressable ? 1.0f : 0.5f, true, true, true);

			// Disabling the collider always applies. Re-enabling it is skipped while
			// m_bIgnoreChangeFatalSkillButton is set.
			if (isButtonPressable == false || (isButtonPressable == true && m_bIgnoreChangeFatalSkillButton == false))
			{
				StaticFunction.EnableCollider(fatalSkillButtonPortrait.transform, isButtonPressable);
			}
		}
		else
		{
			PlayerActor player = null;

			for (int pos = 0; pos < GameManager.instance.gameSetupTable.MaxComradeCount; ++pos)
			{
				if (guid  == _playerData.GetGuidByPartyPosition(pos + 1))
				{
					player = GameManager.instance.currentGameModeController.teamManager.GetPlayerActor(1, guid);

					if (player == null) continue;

					float value = player.GetSpRatio();
					_comradeList[pos].fatalSlider.value = value * (1f - _fatalSkillBarOffset) + _fatalSkillBarOffset;

					// In simulation mode, only the comrade SP bars are updated; their buttons and
					// backgrounds are left as they are.
					if (GameTestProperty.bSimulationMode == false) 
					{
						// show / hide fatal skill button
						bool isUsable = player.IsUsableFatalState();
	
						bool isButtonPressable = true;
	
						if (isUsable == true && player.HasFatalBlockStatusEffect() == true)
						{
							isButtonPressable = false;
						}
	
						// The comrade button and its background share the same visibility, alpha
						// and collider state.
						_comradeList[pos].fatalSkillButton.SetActive(isUsable);
						StaticFunction.ChangeAlpha(_comradeList[pos].fatalSkillButton.transform, isButtonPressable ? 1.0f : 0.5f, true, true, true);
						StaticFunction.EnableCollider(_comradeList[pos].fatalSkillButton.transform, isButtonPressable);
	
						_comradeList[pos].fatalBg.SetActive(isUsable);
						StaticFunction.ChangeAlpha(_comradeList[pos].fatalBg.transform, isButtonPressable ? 1.0f : 0.5f, true, true, true);
						StaticFunction.EnableCollider(_comradeList[pos].fatalBg.transform, isButtonPressable);
					}
				}
			}
		}
	}
	
	public void UpdateSp(float deltaTime)
	{
	}
	#endregion
}
