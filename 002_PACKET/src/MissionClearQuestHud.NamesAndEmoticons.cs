using System;
using System.Collections.Generic;
using UnityEngine;

public partial class MissionClearQuestHud : BattleHud
{
	/// <summary>
	/// Counts down the adventure point refill once per real second while points are below the
	/// maximum. m_fLateTime set to zero means no second is being timed, so the first call after a
	/// reset only records the start time.
	/// </summary>
	private void UpdateAdventurePoint()
	{
		if (GameManager.instance.playerData.IsMaxAdventurePoint())
		{
			return;
		}
		if (m_fLateTime == 0.0f)
		{
			m_fLateTime = Time.unscaledTime;
		}
		// Unscaled time is used, so the countdown follows real seconds even when Time.timeScale
		// changes.
		if (Time.unscaledTime - m_fLateTime >= 1.0f)
		{
			GameManager.instance.playerData.adventurePointNext--;
			// At zero or below, the countdown is refilled from the cooltime and one point is
			// granted. For example, with next at 1, one tick drops it to 0, resets it to the
			// cooltime and adds a point.
			if (0 >= GameManager.instance.playerData.adventurePointNext)
			{
				GameManager.instance.playerData.adventurePointNext = GameManager.instance.playerData.adventurePointCooltime;
				GameManager.instance.playerData.AddAdventurePoint(1);
			}
			// Clearing the start time makes the next call open a new one-second window. Each tick
			// therefore lasts at least one second plus part of a frame.
			m_fLateTime = 0.0f;
			// The timer label is refreshed only while the restart screen and its key count box are
			// both active. At the maximum the label is blanked instead of showing a time.
			if ((screenRestartUi != null) && screenRestartUi.gameObject.activeSelf)
			{
				GameObject gameObject = screenRestartUi.Find("Window/KeyCountBox").gameObject;
				if (gameObject.activeSelf)
				{
					UILabel timeLabel = gameObject.transform.Find("TimerBox/Label_Time").GetComponent<UILabel>();
					if (GameManager.instance.playerData.IsMaxAdventurePoint())
					{
						timeLabel.text = string.Empty;
					}
					else
					{
						timeLabel.text = GameManager.instance.playerData.GetAdventurePointTime();
					}
				}
			}
		}
	}

	/// <summary>
	/// Players without a registered chat box in _textBallonList are silently ignored.
	/// </summary>
	public void ShowEmoticon(PlayerKeyType userGuid, string spriteName, bool bMyEmoticon)
	{
		if (_textBallonList.ContainsKey(userGuid))
		{
			ChatBox chatBox = _textBallonList[userGuid];
			chatBox.ShowEmoticon(spriteName);
		}
	}

	/// <summary>
	/// Emoticons expire after 3 seconds of accumulated deltaTime, both the local player's and each
	/// comrade's.
	/// </summary>
	private void UpdateEmoticonShow(float deltaTime)
	{
		if (_bShowMyEmotion)
		{
			_checkEmoticonShowTime += deltaTime;
			if (_checkEmoticonShowTime >= 3f)
			{
				_bShowMyEmotion = false;
				_checkEmoticonShowTime = 0f;
			}
		}
		if (_bShowTeamEmotion)
		{
			// The team flag is cleared first and set again only if some comrade still shows an
			// emoticon. Once every emoticon has expired, the loop stops running on later frames.
			_bShowTeamEmotion = false;
			for (int i = 0; i < _comradeList.Length; i++)
			{
				if (_comradeList[i].bShowEmoticon)
				{
					// _comradeList holds structs, so indexing the array element writes into the
					// array itself. Copying the element into a local would lose the update.
					_comradeList[i].checkEmoticonShowTime += deltaTime;
					if (_comradeList[i].checkEmoticonShowTime >= 3f)
					{
						_comradeList[i].bShowEmoticon = false;
						_comradeList[i].checkEmoticonShowTime = 0f;
					}
				}
				if (_comradeList[i].bShowEmoticon)
				{
					_bShowTeamEmotion = true;
				}
			}
		}
	}

	public void ShowTextBalloon(PlayerKeyType userGuid, string text)
	{
		if (_textBallonList.ContainsKey(userGuid))
		{
			ChatBox chatBox = _textBallonList[userGuid];
			chatBox.ShowTextBalloon(text);
		}
	}

	public void SetIgnoreChangeFatalSkillButton(bool bIgnore)
	{
		m_bIgnoreChangeFatalSkillButton = bIgnore;
	}

	/// <summary>
	/// Deactivates the zone object and then every child of _screenZone.
	/// </summary>
	public void TryToHideScreenZone()
	{
		if (screenZone != null)
		{
			Active(screenZone.gameObject, false);
			NGUITools.SetActiveChildren(_screenZone.gameObject, false);
		}
	}

	private void ShowCheatPopup()
	{
		PopupManager.instance.ShowPopupCheat4QA();
	}

	/// <summary>
	/// Builds a name tag from the prefab. Child 1 shows the local account name when the actor's
	/// character guid is in the local player data; otherwise child 0 shows the character name.
	/// Child 2 marks blacklisted users. Dictionary.Add throws if the same actor is added twice.
	/// </summary>
	public void AddPlayerName(PlayerActor playerActor)
	{
		if (playerActor == null)
		{
			return;
		}
		GameObject original = jRes.LoadData<GameObject>("UI/ShowUI/Show_UserName", "None");
		GameObject gameObject;
		if ((gameObject = UnityEngine.Object.Instantiate<GameObject>(original)) == null)
		{
			GLog.Debug.LogError("Player Name Prefab Instantiate Failed");
			return;
		}
		if (GameManager.instance.playerData.GetCharacterData(playerActor.characterData.guid) != null)
		{
			gameObject.transform.GetChild(0).gameObject.SetActive(false);
			gameObject.transform.GetChild(1).GetComponentInChildren<UILabel>().text = GameManager.instance.playerData.accountName;
			gameObject.transform.GetChild(1).gameObject.SetActive(true);
		}
		else
		{
			gameObject.transform.GetChild(1).gameObject.SetActive(false);
			gameObject.transform.GetChild(0).GetComponentInChildren<UILabel>().text = playerActor.characterData.name;
		}
		gameObject.transform.GetChild(2).gameObject.SetActive(FriendManager.instance.GetIsBlackList(playerActor.user_guid));
		gameObject.transform.parent = screenPlayerName;
		// Assigning transform.parent keeps the world transform and can change local scale, so the
		// prefab's scale is restored here.
		gameObject.transform.localScale = original.transform.localScale;
		_playerNameList.Add(playerActor, gameObject.transform);
		if (GameTestProperty.bSimulationMode)
		{
			AddTextBalloon(playerActor, "0");
		}
	}

	/// <summary>
	/// Destroys every tag object except entries already null, then empties the map. Unity defers
	/// Destroy to the end of the frame.
	/// </summary>
	public void ClearAllPlayerName()
	{
		Dictionary<PlayerActor, Transform>.Enumerator enumerator = _playerNameList.GetEnumerator();
		while (enumerator.MoveNext())
		{
			KeyValuePair<PlayerActor, Transform> current = enumerator.Current;
			if (current.Value != null)
			{
				GameObject gameObject = enumerator.Current.Value.gameObject;
				UnityEngine.Object.Destroy(gameObject);
			}
		}
		_playerNameList.Clear();
	}

	/// <summary>
	/// Runs only when a game mode controller and a controlled player actor with an actor controller
	/// exist.
	/// </summary>
	public void UpdatePlayerNameScreenPos()
	{
		if (GameManager.instance.currentGameModeController == null)
		{
			return;
		}
		if (GameManager.instance.currentGameModeController.teamManager.GetPlayerControllerActor() == null)
		{
			return;
		}
		if (GameManager.instance.currentGameModeController.teamManager.GetPlayerControllerActor().actorController == null)
		{
			return;
		}
		Dictionary<PlayerActor, Transform>.Enumerator enumerator = _playerNameList.GetEnumerator();
		while (enumerator.MoveNext())
		{
			KeyValuePair<PlayerActor, Transform> current = enumerator.Current;
			PlayerActor key = current.Key;
			Transform value = enumerator.Current.Value;
			if (key.actorController == null)
			{
				value.gameObject.SetActive(false);
				continue;
			}
			Vector3 headPosition = Vector3.zero;
			Vector3 position = Vector3.zero;
			// Dead players are placed at their ghost actor. Without a ghost, the position is
			// pushed 10000 units up, so the distance check hides the tag.
			if (key.dead)
			{
				PlayerActor ghostActor = GameManager.instance.currentGameModeController.teamManager.GetGhostActor(key.GetGUID());
				if (ghostActor != null)
				{
					position = ghostActor.actorController.transform.position;
					headPosition = ghostActor.actorController.actorDummyHead.transform.position;
				}
				else
				{
					position = Vector3.up * 10000f;
				}
			}
			else
			{
				position = key.actorController.transform.position;
				headPosition = key.actorController.actorDummyHead.transform.position;
			}
			PlayerActor playerControllerActor = GameManager.instance.currentGameModeController.teamManager.GetPlayerControllerActor();
			Vector3 myPosition = Vector3.zero;
			if (playerControllerActor.dead)
			{
				PlayerActor ghostActor2 = GameManager.instance.currentGameModeController.teamManager.GetGhostActor(playerControllerActor.GetGUID());
				if (ghostActor2 != null)
				{
					myPosition = ghostActor2.actorController.transform.position;
				}
				else
				{
					// A dead local player without a ghost is put 10000 units down, which puts
					// every tag out of range.
					myPosition = Vector3.up * -10000f;
				}
			}
			else
			{
				myPosition = playerControllerActor.actorController.transform.position;
			}
			// 225 is 15 squared, so tags show only within 15 units. For example, 12 units gives
			// 144 and the tag shows; 16 units gives 256 and it is hidden.
			if ((position - myPosition).sqrMagnitude > 225f)
			{
				value.gameObject.SetActive(false);
				continue;
			}
			Vector3 viewportPoint = Vector3.zero;
			if (CameraController.camera3d != null)
			{
				// Projects a point half a unit above the head. If there is no camera, the point
				// stays at zero.
				viewportPoint = CameraController.camera3d.valtevikCamera.WorldToViewportPoint(headPosition + new Vector3(0f, 0.5f, 0f));
			}
			if (IsInsideScreen(viewportPoint))
			{
				value.gameObject.SetActive(true);
				value.GetChild(2).gameObject.SetActive(FriendManager.instance.GetIsBlackList(key.user_guid));
				// Viewport coordinates run from 0 to 1 on screen and are scaled to the UI root
				// size. For example, 0.5 × 1280 gives 640.
				viewportPoint.x *= RotationManager.Instance.uirootWidth;
				viewportPoint.y *= RotationManager.Instance.uirootHeight;
				value.localPosition = new Vector3(viewportPoint.x, viewportPoint.y);
			}
			else
			{
				value.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Stores the camera move style as an int; GetPrefTargetCameraStyle returns 0 when nothing is
	/// saved.
	/// </summary>
	public void SavePrefTargetCameraStyle()
	{
		PlayerPrefs.SetInt("target_camera_style", (int)CameraController.camera3d.CameraMoveStyle);
	}

	public int GetPrefTargetCameraStyle()
	{
		return PlayerPrefs.GetInt("target_camera_style", 0);
	}

	/// <summary>
	/// Links a spawned indicator effect to its part info and the bone it follows.
	/// </summary>
	private class MonsterPartsIndicatorInfo
	{
		public GameObject effectObject = null;

		public PartsInfo partsInfo = null;

		public Transform boneTransform = null;
	}

	/// <summary>
	/// Per-comrade HUD widgets and state, held in an array of structs that must be edited in place
	/// through the index.
	/// </summary>
	private struct ComradeUi
	{
		public float alpha;

		public UISprite classSymbolNormal;

		public UISprite classSymbolHit;

		public UISprite classSymbolWarning;

		public UISprite classSymbolDie;

		public UISlider hpBar;

		public float hpTargetValue;

		public float hpRegenRate;

		public UISlider fatalSlider;

		public GameObject fatalSkillButton;

		public UISprite fatalSprite;

		public GameObject fatalSkillActivateEffect;

		public GameObject fatalSkillTouchEffect;

		public GameObject fatalBg;

		/// <summary>
		/// Visibility flag and elapsed seconds for the emoticon, reset once 3 seconds have passed.
		/// </summary>
		public bool bShowEmoticon;

		public float checkEmoticonShowTime;

		public GameObject LockIconObj;

		public GameObject blackListUserObj;

		public GameObject friendUserObj;

		public UILabel charLevel;
	}
}
