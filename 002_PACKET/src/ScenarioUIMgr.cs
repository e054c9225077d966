/*
 * Drives the scenario (story cutscene) screen laid out under this object's own GameObject. Start
 * hands that object to SetScenarioRootObj, which caches the child windows and wires their buttons
 * to ScenarioMsgMgr in InitControl. It then hides everything in Init and tells the quest manager
 * the screen is ready. StartScenario and EndScenario show or hide the screen and arm frame
 * countdowns that Update decrements. One countdown drops a blocking overlay and the other sets the
 * active flag. Script commands are forwarded to static ScenarioScript_* helpers along with the
 * cached window they act on, and orientation events re-run the layout in OnOrientationChanged.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ScenarioUIMgr : MonoBehaviour
{
	/// <summary>
	/// Number of Update frames the SubBlocking overlay stays up after StartScenario or EndScenario.
	/// At 60 frames per second, 15 frames is about a quarter second.
	/// </summary>
	public static int SCENARIO_CLOSE_DELAY_FRAME = 15;
	/// <summary>
	/// Number of Update frames before bActiveScenario turns true after StartScenario. Setting this
	/// to 0 makes StartScenario activate at once.
	/// </summary>
	public static int SCENARIO_SET_ACTIVE_DELAY_FRAME = 3;

	/// <summary>
	/// Set by SetScenarioRootObj, which Start calls with this object's own GameObject, so every
	/// lookup is relative to this object.
	/// </summary>
	GameObject _goScenarioRoot; // scenario, scenario_bg...

	/// <summary>
	/// Resolved once in InitControl. StartScenario and EndScenario do nothing while it is null.
	/// </summary>
	GameObject _goScenario; // ExampleUIRoot -> Camera_Scenario -> UI_Scenario
	/// <summary>
	/// Character slots, each with a Texture_Character child. GetObjectPos maps EPosition values
	/// onto these three.
	/// </summary>
	GameObject _goLeft;
	GameObject _goRight;
	GameObject _goCenter;
	
	GameObject _windowRight;
	GameObject _windowCenter;
	GameObject _windowBottom;
	/// <summary>
	/// Background of the bottom window, nested under Window_BT; OnOrientationChanged sets its width
	/// to the UI root width and picks its height.
	/// </summary>
	UISprite _windowBTSprite;
	
	/// <summary>
	/// Read twice: once by OnMakeAccountName when sending the request, and again by
	/// OnRecvUpdateNickname when storing the accepted name.
	/// </summary>
	UIInput _inputAccountName;
	bool _isStoryQuestScenario;

	GameObject _subBlockingObj;
	/// <summary>
	/// Frame countdowns, each decremented once per Update while above zero.
	/// </summary>
	int _timeCloseSubBlocking;
	int _timeSetActive;
	/// <summary>
	/// True only once the _timeSetActive countdown has reached zero or been cut short by
	/// OnClickSetActiveNow.
	/// </summary>
	bool bActiveScenario;
	
	/// <summary>
	/// Seconds left in a fade; counted down in unscaled time, and only while IsPlayFadeList is
	/// true.
	/// </summary>
	public float fFadePlayTime;
	/// <summary>
	/// Seconds of scenario pause set by ActiveStop; when it runs out, Update un-pauses
	/// ScenarioControlMgr.
	/// </summary>
	float fStopTime;
	bool IsPlayFadeList;
	
	ScenarioLogWindow LogWindow;
	static ScenarioUIMgr _instance;
		
	UIToggle _autoToggle;

	/// <summary>
	/// 0 means the prefab's landscape line count has not been captured yet; the portrait count is
	/// fixed at 11.
	/// </summary>
	int _textLineCount_Landscape = 0;
	int _textLineCount_Portrait = 11;

	/// <summary>
	/// Default local positions of the three Texture_Character objects, at indices 0 left, 1 right
	/// and 2 center.
	/// </summary>
	List<Vector3> defaultValueList = new List<Vector3>();
	
	public bool IsActiveScenario() { return bActiveScenario; }
	public bool IsStoryQuestScenario() { return _isStoryQuestScenario; }
	public GameObject GetLeftObj() { return _goLeft; }
	public GameObject GetRightObj() { return _goRight; }
	/// <summary>
	/// Always returns null.
	/// </summary>
	public GameObject GetBottomObj() { return null; }
	
	/// <summary>
	/// Lazy lookup through FindObjectOfType; OnDestroy clears the cache, so the next access
	/// searches the scene again.
	/// </summary>
	public static ScenarioUIMgr Instance
	{
		get 
		{ 
			if (_instance == null) 
			{
				_instance = FindObjectOfType(typeof(ScenarioUIMgr)) as ScenarioUIMgr;
			}
			return _instance;
		}
	}
	
	void Awake() 
	{
		DontDestroyOnLoad (this);
	}
	
	/// <summary>
	/// Activates the GameObjects of the scenario control, data and message managers through their
	/// Instance accessors.
	/// </summary>
	public void InitCamera(Camera cam)
	{
		ScenarioControlMgr.Instance.gameObject.SetActive(true);
		ScenarioDataMgr.Instance.gameObject.SetActive(true);
		ScenarioMsgMgr.Instance.gameObject.SetActive(true);
	}

	void OnDestroy()
	{
		_instance = null;
	}

	public GameObject GetScenarioObj ()
	{
		return _goScenario;
	}
	
	/// <summary>
	/// Order matters: InitControl must cache the references before Init, which dereferences them,
	/// and only then is the quest manager notified.
	/// </summary>
	public void SetScenarioRootObj(GameObject obj)
	{
		_goScenarioRoot = obj;
		InitControl ();
		
		Init ();
		
		GameManager.instance.questManager.VillageSenarioReady();
	}

	/// <summary>
	/// Each lookup runs only while its field is null, so a repeated call keeps the existing
	/// references. Transform.Find returns null for a missing path, so taking .gameObject then
	/// throws; the prefab must contain every path used here.
	/// </summary>
	void InitControl()
	{
		if (_goScenario == null && _goScenarioRoot != null)
			_goScenario = _goScenarioRoot.transform.Find ("Camera_Scenario/UI_Scenario").gameObject;
		if (_goLeft == null && _goScenario != null)
			_goLeft = _goScenario.transform.Find ("Anchor_BL/Panel/Object_Left").gameObject;
		if (_goRight == null && _goScenario != null)
			_goRight = _goScenario.transform.Find ("Anchor_BR/Panel/Object_Right").gameObject;
		if (_goCenter == null && _goScenario != null)
			_goCenter = _goScenario.transform.Find ("Anchor_CT/Panel/Object_Center").gameObject;

		if (_windowRight == null && _goScenario != null)
			_windowRight = _goScenario.transform.Find ("Window_BR").gameObject;
		if (_windowCenter == null && _goScenario != null)
			_windowCenter = _goScenario.transform.Find ("Window_CT").gameObject;
		if (_windowBottom == null && _goScenario != null)
			_windowBottom = _goScenario.transform.Find ("Window_BT").gameObject;
		if (_windowBTSprite == null)
			_windowBTSprite = _windowBottom.transform.Find("Object_Common/Sprite_BG/Sprite_BG").GetComponent<UISprite>();
	
		//------------------- log ---------------------------
		GameObject traget = jRes.LoadData<GameObject>("UI/M4_UI/WindowUI/Window_ScenarioLog");
		GameObject logWindow = null;
		if (traget != null)
		{
			// The clone is placed under _goScenario at the local origin with unit scale and kept
			// hidden until OnLog shows it.
			logWindow = (GameObject)Instantiate(traget);
			if(logWindow != null)
			{
				// Copying the name drops the "(Clone)" suffix that Unity's Instantiate appends.
				logWindow.name = traget.name;
				logWindow.transform.parent = _goScenario.transform;
				logWindow.transform.localPosition = Vector3.zero;
				logWindow.transform.localScale = Vector3.one;
	
				LogWindow = logWindow.GetComponent<ScenarioLogWindow>(); // UtileObject
				logWindow.SetActive(false);
			}
		}
		
		//--------------------------------------------------
		
		UIButton buttonNext = _windowBottom.transform.Find("Button_Next").GetComponent<UIButton>();
		if (buttonNext != null)
		{
			// These handlers live on ScenarioMsgMgr, so its Instance must be reachable when this
			// runs.
			buttonNext.onClick.Add(new EventDelegate(ScenarioMsgMgr.Instance.OnScenarioClick));
		}
		
		UIButton buttonSkip = _windowRight.transform.Find("Button_Skip").GetComponent<UIButton>();
		if (buttonSkip != null)
		{
			buttonSkip.onClick.Add(new EventDelegate(ScenarioMsgMgr.Instance.OnScenarioSkip));
		}
		
		_autoToggle = _windowBottom.transform.Find("Button_Auto").GetComponent<UIToggle>();
		if(_autoToggle != null)
		{
			_autoToggle.onChange.Add(new EventDelegate(ScenarioMsgMgr.Instance.OnToggleAuto));
		}        
		
		UIButton buttonLog = _windowRight.transform.Find("Button_Log").GetComponent<UIButton>();
		if (buttonLog != null)
		{
			buttonLog.onClick.Add(new EventDelegate(ScenarioMsgMgr.Instance.OnScenarioLog));
		}
		
		_inputAccountName = _windowCenter.transform.Find("AccountName/InputBox/Input_AccountName").GetComponent<UIInput>();
		_inputAccountName.value = string.Empty;
		// Points the OK button's NGUI UIButtonMessage at this GameObject, so the message it sends
		// is delivered here.
		_windowCenter.transform.Find("AccountName/InputBox/Btn_Ok").GetComponent<UIButtonMessage>().target = gameObject;
		
		if (_subBlockingObj == null)
			_subBlockingObj = _goScenarioRoot.transform.Find("SubBlocking/Obj").gameObject;
		
		GetDefaultImageTransform();
	}

	public List<Vector3> GetDefaultPosition()
	{
		return defaultValueList;
	}

	void GetDefaultImageTransform()
	{
		// The order of these Adds fixes the indices that ApplyDefaultImageTransform reads back.
		defaultValueList.Add(_goLeft.transform.Find("Texture_Character").localPosition);
		defaultValueList.Add(_goRight.transform.Find("Texture_Character").localPosition);
		defaultValueList.Add(_goCenter.transform.Find("Texture_Character").localPosition);
	}

	void ApplyDefaultImageTransform()
	{
		// Reads indices 0 to 2, so GetDefaultImageTransform must already have filled the list.
		_goLeft.transform.Find("Texture_Character").localPosition = defaultValueList[0];
		_goRight.transform.Find("Texture_Character").localPosition = defaultValueList[1];
		_goCenter.transform.Find("Texture_Character").localPosition = defaultValueList[2];
	}
	
	/// <summary>
	/// Resets the screen to a blank state and is called from setup, StartScenario and EndScenario.
	/// It hides the character textures, the bottom background, the skip button, the center
	/// background layers and the labels. It also resets the static helper scripts and the fade
	/// flag, hides the name input and reapplies the layout.
	/// </summary>
	void Init()
	{
		// 시나리오 UI 캐릭터/이펙트 Texture 객체들을 비활성화시킴
		if (_goLeft != null)
			InitObject (_goLeft);
		
		if (_goRight != null)
			InitObject (_goRight);
		
		if (_goCenter != null)
			InitObject (_goCenter);

		Transform spriteBgTf = _windowBottom.transform.Find("Object_Common/Sprite_BG");
		if(spriteBgTf)
			spriteBgTf.gameObject.SetActive(false);

		UIButton buttonSkip = _windowRight.transform.Find("Button_Skip").
			GetComponent<UIButton>();
		buttonSkip.gameObject.SetActive(false);

		// BG 비활성화시킴
		_windowCenter.transform.Find("Texture_BG").gameObject.SetActive(false);
		_windowCenter.transform.Find("Texture_BG_Fade").gameObject.SetActive(false);
		_windowCenter.transform.Find("StageTitle").gameObject.SetActive(false);
		_windowCenter.transform.Find("Texture_Img").gameObject.SetActive(false);

		_windowBottom.transform.Find("Label_Name").gameObject.SetActive(false);		
		_windowBottom.transform.Find("Label_BigText").gameObject.SetActive(false);
		_windowBottom.transform.Find("Label_SmallText").gameObject.SetActive(false);		


		IsPlayFadeList = false;
		
		ScenarioScript_Image.Init ();

		ScenarioScript_Text.Init ();
		
		ScenarioScript_BG.Init(_windowCenter);
		
		ActiveNameInput(false);

		// Re-running the layout here means each reset starts from the current orientation's anchor
		// positions.
		OnOrientationChanged();
	}
	
	void InitObject(GameObject obj)
	{
		GameObject tex = obj.transform.Find ("Texture_Character").gameObject;
		tex.SetActive(false);
	}
	
	// 시나리오 시작
	public void StartScenario(bool storyQuest)
	{
		// Without the cached scenario object the call is ignored entirely.
		if (_goScenario != null)
		{
			_isStoryQuestScenario = storyQuest;
			bActiveScenario = false;
			// With the default of 3, successive Updates bring the countdown to 2, 1 and 0, so the
			// scenario turns active on the third frame.
			_timeSetActive = SCENARIO_SET_ACTIVE_DELAY_FRAME;
			if (_timeSetActive == 0)
			{
				bActiveScenario = true;
			}
			
			// Init and the position reset run before SetActive(true), so content left from a
			// previous scenario is never shown.
			Init();
			
			ApplyDefaultImageTransform();
			
			_goScenario.SetActive(true);
			// Raises the blocking overlay and restarts its 15-frame hide countdown.
			if (!_subBlockingObj.activeSelf)
			{
				_subBlockingObj.SetActive(true);
			}
			_timeCloseSubBlocking = SCENARIO_CLOSE_DELAY_FRAME;

			// Skip, log, next and auto stay hidden until an sbgon command calls ActiveTextBgOn.
			ActiveDefaultButton(false);
		}
	}
	
	/// <summary>
	/// Skipping is refused while the activation countdown is still running.
	/// </summary>
	public bool CanSkip()
	{
		if (_timeSetActive > 0)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Cuts the activation delay short; it has no effect once the countdown has already reached
	/// zero.
	/// </summary>
	public void OnClickSetActiveNow()
	{
		if (_timeSetActive > 0)
		{
			_timeSetActive = 0;
			bActiveScenario = true;
		}
	}
	
	// 시나리오 끝
	public void EndScenario()
	{
		// Blocks input for 15 frames and clears both flags and the countdown. It then resets and
		// hides the screen and stops voice audio. BGM resumes one second later, and the used
		// assets are released and possibly unloaded.
		if (_goScenario != null)
		{
			if (!_subBlockingObj.activeSelf)
			{
				_subBlockingObj.SetActive(true);
			}
			_timeCloseSubBlocking = SCENARIO_CLOSE_DELAY_FRAME;
			_timeSetActive = 0;
			bActiveScenario = false;
			_isStoryQuestScenario = false;
			Init();
			SoundManager.instance.StopVoiceSound();

			ActiveDefaultButton(false);
			
			_goScenario.SetActive(false);
			// The coroutine runs on this component, so hiding the child _goScenario does not stop
			// it.
			StartCoroutine(CrtPlayLastPlayingDefinedBgm());
			
			ClearUsedResources();
			StartCoroutine(TryToUnloadResources());
		}
	}

	/// <summary>
	/// Destroys whatever was placed under each character slot and drops the background texture
	/// reference, so those assets can be unloaded.
	/// </summary>
	void ClearUsedResources()
	{
		NGUITools.DestroyChildren(_goLeft.transform.Find("Texture_Character"));
		NGUITools.DestroyChildren(_goRight.transform.Find("Texture_Character"));
		NGUITools.DestroyChildren(_goCenter.transform.Find("Texture_Character"));
		UITexture windowCenterTexture = _windowCenter.transform.Find("Texture_BG").
			GetComponent<UITexture>();
		windowCenterTexture.mainTexture = null;
	}

	public System.Collections.IEnumerator TryToUnloadResources()
	{
		// Runs only at low-memory level 1 or above. It clears the default and "UI"-tagged jRes
		// caches, waits five frames, then waits for Resources.UnloadUnusedAssets to finish.
		if (PlatformManager.Instance.GetLowMemoryLevel() >= 1)
		{
			jRes.ClearData_Default();
			jRes.ClearDataOfTag("UI");
			
			yield return null;
			yield return null;
			yield return null;
			yield return null;
			yield return null;
			
			yield return Resources.UnloadUnusedAssets(); 
		}
	}

	System.Collections.IEnumerator CrtPlayLastPlayingDefinedBgm()
	{
		// WaitForSeconds counts scaled game time, so a zero timeScale would hold the BGM back.
		yield return new WaitForSeconds(1.0f);
		PlayLastPlayingDefinedBgm();
	}
	public void PlayLastPlayingDefinedBgm()
	{
		// If no defined BGM was recorded it falls back to the village BGM, otherwise it replays
		// the last one.
		if(SoundManager.instance.lastPlayingDefinedBgm == null)
		{
			SoundManager.instance.PlayBGMVillage(true);
		}else
		{
			SoundManager.instance.PlayBGMLast();
		}
	}
	
	public void OnSkip()
	{
		EndScenario();
	}
	
	public void OnLog()
	{
		// Clears the auto toggle before the log window opens.
		if (_autoToggle != null && _autoToggle.value)
		{
			_autoToggle.value = false;
		}

		if (LogWindow != null)
		{
			LogWindow.gameObject.SetActive (true);
		}
	}
	
	void Start ()
	{
		SetScenarioRootObj(gameObject);
	}
	
	void Update () 
	{
		// On Escape, an open reward window takes priority; the log window closes only when no
		// reward window is active.
		if(Input.GetKeyUp(KeyCode.Escape))
		{
			if(WindowManager.instance.IsActiveWindow<WindowReward>())
			{
				WindowManager.instance.GetWindow<WindowReward>().OnClickBackButton();
			}
			else if(LogWindow != null && LogWindow.gameObject.activeSelf)
			{
				LogWindow.gameObject.SetActive(false);			
			}
		}

		if(IsPlayFadeList && fFadePlayTime > 0.0f)
		{
			// Uses TimerManager's unscaled delta; on overshoot the timer clamps to 0 and the fade
			// flag drops.
			fFadePlayTime -= TimerManager.instance.GetUnscaledDeltaTime();
			if(fFadePlayTime < 0.0f)
			{
				fFadePlayTime = 0.0f;
				IsPlayFadeList = false;
			}
		}
		
		if (fStopTime > 0.0f)
		{
			// Unscaled time keeps the stop running even at zero timeScale; ActiveStop(2) un-pauses
			// the scenario about two seconds later.
			fStopTime -= Time.unscaledDeltaTime;
			if (fStopTime < 0.0f)
			{
				fStopTime = 0.0f;
				ScenarioControlMgr.Instance.SetActiveScenarioPause(false);
			}
		}
		
		if (_timeCloseSubBlocking > 0)
		{
			--_timeCloseSubBlocking;

			// With 15 frames armed, the overlay disappears during the 15th Update after arming.
			if (_timeCloseSubBlocking <= 0)
			{
				_timeCloseSubBlocking = 0;
				_subBlockingObj.SetActive(false);
			}
		}
		
		if (_timeSetActive > 0)
		{
			--_timeSetActive;
			
			if (_timeSetActive <= 0)
			{
				_timeSetActive = 0;
				bActiveScenario = true;
			}
		}

		// The text helper is ticked every frame, whether or not a scenario is showing.
		ScenarioScript_Text.Update ();
	}
	
	public GameObject GetObjectPos(EPosition pos)
	{
		GameObject obj = null;
		
		if (pos == EPosition.eLeft)
			obj = _goLeft;
		else if (pos == EPosition.eRight)
			obj = _goRight;
		else if (pos == EPosition.eCenter)
			obj = _goCenter;
		
		// Null for any EPosition other than left, right and center.
		return obj;
	}

	// 사용함
	public GameObject GetWindowCenter ()
	{
		return _windowCenter;
	}
	
	// sclobj
	public void ActiveImgOn (sDataInfo data)
	{
		ScenarioScript_Image.ActiveImgOn (data);
	}
	
	// sclobjoff
	public void ActiveImgOff (sDataInfo data)
	{
		ScenarioScript_Image.ActiveImgOff (data);
	}
	
	// scltxt
	public void ActiveText (sDataInfo data)
	{
		ScenarioScript_Text.ActiveText (_windowBottom, data);
	}

	// scltxtoff
	public void ActiveTextOff()
	{
		ScenarioScript_Text.ActiveTextOff(_windowBottom);
	}
	// scltxt_shake
	public void ActiveTextShakeOn(float time)
	{
		ScenarioScript_Text.ActiveTextShakeOn(_windowBottom, time);
	}
	// scltxt_shakeoff
	public void ActiveTextShakeOff()
	{
		ScenarioScript_Text.ActiveTextShakeOff(_windowBottom);
	}
	
	// sbgon
	public void ActiveTextBgOn()
	{
		ScenarioScript_Text.ActiveTextBgOn(_windowBottom);
		// Showing the text background also shows all four default buttons.
		ActiveDefaultButton(true);
	}
	
	// sbgoff
	public void ActiveTextBgOff()
	{
		ScenarioScript_Text.ActiveTextBgOff(_windowBottom);
		// Hiding the background removes only next and auto; skip and log keep their current state.
		_windowBottom.transform.Find("Button_Next").gameObject.SetActive(false);
		_windowBottom.transform.Find("Button_Auto").gameObject.SetActive(false);
	}


	//BtnOn
	public void ActiveDefaultButton(bool active)
	{
		_windowRight.transform.Find("Button_Skip").gameObject.SetActive(active);
		_windowRight.transform.Find("Button_Log").gameObject.SetActive(active);
        _windowBottom.transform.Find("Button_Next").gameObject.SetActive(active);
        _windowBottom.transform.Find("Button_Auto").gameObject.SetActive(active);	
	}

	public bool IsActiveNextButton()
	{
		return _windowBottom.transform.Find("Button_Next").gameObject.activeSelf;
	}
	
	//btn
	public void ActiveEventButton (sDataInfo data)
	{
		ScenarioScript_EventButton.ActiveEventButton (data);
	}
	
	// sclbg
	public void ActiveScenesOn (sDataInfo data) 
	{
		ScenarioScript_BG.ActiveScenesOn (_windowCenter, data);
	}
	
	// sclbgoff
	public void ActiveScenesOff (sDataInfo data)
	{
		ScenarioScript_BG.ActiveScenesOff (_windowCenter, data);
	}

	// sclstitle
	public void ActiveStageTitle (sDataInfo data)
	{
		ScenarioScript_BG.ActiveStageTitle (_windowCenter, data);
	}
	
	// tchimg
	public void ActiveCenterItemOn (sDataInfo data)
	{
		ScenarioScript_BG.ActiveCenterItemOn (_windowCenter, data);
	}
	
	// tchimgoff
	public void ActiveCenterItemOff (sDataInfo data)
	{
		ScenarioScript_BG.ActiveCenterItemOff (_windowCenter, data);
	}
	
	// flash
	public void ActiveScenesFlash (sDataInfo data)
	{
		ScenarioScript_BG.ActiveBgFlash (_windowCenter, data);
	}
	
	// skipon
	public void ActiveSkipOn ()
	{
		ScenarioScript_SkipOnOff.ActiveSkipOn (_windowRight);
	}
	
	// skipoff
	public void ActiveSkipOff ()
	{
		ScenarioScript_SkipOnOff.ActiveSkipOff(_windowRight);
	}
	
	// sclobj_tween
	public void ActiveTweenOn (sDataInfo data, string[] tweenData)
	{
		ScenarioScript_Tween.ActiveTweenOn (data, tweenData);
	}
	
	// sclstop
    public void ActiveStop(int time)
	{
		// Only arms the timer; Update un-pauses ScenarioControlMgr when it runs out.
		fStopTime = time;
	}
	
	// lockbg
	public void ActiveLockBg()
	{
		if (_goCenter != null)
		{
			_goCenter.transform.Find ("Sprite_LockBG").gameObject.SetActive (true);
		}
	}
	
	// unlockbg
	public void ActiveUnLockBg()
	{
		if (_goCenter != null)
		{
			_goCenter.transform.Find ("Sprite_LockBG").gameObject.SetActive (false);
		}
	}
	
	// accountname
	public void ActiveNameInput(bool show)
	{
		if (_windowCenter != null)
		{
			_windowCenter.transform.Find("AccountName").gameObject.SetActive(show);
		}
	}
	
	/// <summary>
	/// An empty value gets the must-input toast. Whitespace-only text, or any text containing a
	/// space such as "a b", gets the NG-word toast. Otherwise the nickname request is sent.
	/// </summary>
	void OnMakeAccountName() 
	{
		if(string.IsNullOrEmpty(_inputAccountName.value))
		{
			Overlay.instance.ActivateToastMessageLocalized("GameUI_Popup_Error_MustInputAccountName");		
			return;
		}
		
		if(_inputAccountName.value.Trim().Length == 0 || _inputAccountName.value.Contains(" "))
		{
			Overlay.instance.ActivateToastMessageLocalized("GameUI_Popup_Error_CannotUseNgWord");		
			return;
		}
		
		// The same method is passed as both callbacks, so OnRecvUpdateNickname itself tells
		// success from failure.
		MetaNetworkManager.SendUpdateNickname(OnRecvUpdateNickname, OnRecvUpdateNickname, _inputAccountName.value, false);
	}

	public void OnRecvUpdateNickname(object req, ApiClient client)
	{
		MetaNetworkManager.Log(client.debugLogString);
		
		UpdateNickname sc = (UpdateNickname)req;
		if (sc != null)
		{
			// A reply with no response or with error text only clears the loading indicator,
			// leaving the name input open and the scenario paused.
			if (sc.response == null || string.IsNullOrEmpty(sc.responseErrorText) == false)
			{
				Overlay.instance.DeactivateLoadingIndicatorReq(req);
				return;
			}			
		}
		
		EventManager.Instance.TriggerCustomEvent("CUSTOMEVENT_PACKET_SUCCESS");
		Overlay.instance.DeactivateLoadingIndicatorReq(req);
		
		// Stores the name from the input box, then pushes it to the village HUD, chat and secure
		// prefs before closing the input and un-pausing.
		GameManager.instance.playerData.accountName = _inputAccountName.value;
		VillageHud.instance.GetVillageHudUI().UpdateAccountName();
		ChatManager.instance.SetMyName(GameManager.instance.playerData.accountName);
		GamePlayProperty.SecureSavePlayerPrefString("NickName", GameManager.instance.playerData.accountName);
		ActiveNameInput(false);
		
		ScenarioControlMgr.Instance.SetActiveScenarioPause(false);
	}

	public void OnOrientationChanged()
	{
		// Landscape anchors sit at half width and at the bottom edge; portrait ones move out to
		// 0.6 of the width and up to 0.2 of the height. For a portrait height of 1280 that puts
		// them at y -256.
		float uiWidth = RotationManager.Instance.uirootWidth;
		float uiHeight = RotationManager.Instance.uirootHeight;

		_windowBTSprite.width = (int)RotationManager.Instance.uirootWidth;						
		UILabel smallText = _windowBottom.transform.Find("Label_SmallText").GetComponent<UILabel>();
		if(RotationManager.Instance.isLandscape)
		{
			_goScenario.transform.Find("Anchor_BL").transform.localPosition = new Vector3(-(uiWidth * 0.5f), -(uiHeight * 0.5f), 0.0f);
			_goScenario.transform.Find("Anchor_BR").transform.localPosition = new Vector3(uiWidth * 0.5f, -(uiHeight * 0.5f), 0.0f);
			_goScenario.transform.Find("Anchor_CT").transform.localPosition = new Vector3(0.0f, -(uiHeight * 0.5f), 0.0f);
			
			_windowBTSprite.height = 220;
			// The prefab's landscape line count is captured on the first pass in either
			// orientation, while it is still 0. Later passes reuse it, because the portrait branch
			// has overwritten the label's own value with 11 by then.
			if(_textLineCount_Landscape == 0)
			{
				_textLineCount_Landscape = smallText.maxLineCount;
			}
			smallText.maxLineCount = _textLineCount_Landscape;
		}
		else
		{
			_goScenario.transform.Find("Anchor_BL").transform.localPosition = new Vector3(-(uiWidth * 0.6f), -(uiHeight * 0.2f), 0.0f);
			_goScenario.transform.Find("Anchor_BR").transform.localPosition = new Vector3(uiWidth * 0.6f, -(uiHeight * 0.2f), 0.0f);
			_goScenario.transform.Find("Anchor_CT").transform.localPosition = new Vector3(0.0f, -(uiHeight * 0.2f), 0.0f);
	
			_windowBTSprite.height = 550;
			if(_textLineCount_Landscape == 0)
			{
				_textLineCount_Landscape = smallText.maxLineCount;
			}
			smallText.maxLineCount = _textLineCount_Portrait;
		}

		// Offsets are measured from a 720-high layout. At a height of 1280 the bottom window sits
		// at y -280, and skip and log sit at y 1250.
		_windowBottom.transform.localPosition = new Vector3(0.0f, -(uiHeight - 720.0f) * 0.5f, 0.0f);
		_windowRight.transform.localPosition = new Vector3(uiWidth * 0.5f, -(uiHeight * 0.5f), 0.0f);
		_windowRight.transform.Find("Button_Skip").localPosition = new Vector3(-100.0f, 690.0f + (uiHeight - 720.0f), -5.0f);
		_windowRight.transform.Find("Button_Log").localPosition = new Vector3(-300.0f, 690.0f + (uiHeight - 720.0f), -5.0f);
	
		// force refresh ui label	
		_windowBottom.SetActive(false);
		_windowBottom.SetActive(true);
		
		// The background texture is refit to the new UI size.
		ScenarioScript_BG.SetBackgroundSize(_windowCenter.transform.Find("Texture_BG").GetComponent<UITexture>());
	}
	
	void OnEnable()
	{
		// Paired with OnDisable, so the layout follows rotation only while this component is
		// enabled.
		RotationManager.Instance.OnOrientationChanged += OnOrientationChanged;	
	}
    
	void OnDisable()
	{
		// Unsubscribing is skipped once GameManager reports shutdown.
		if(GameManager.isShuttingDown == false)
		{
			RotationManager.Instance.OnOrientationChanged -= OnOrientationChanged;
		}
    }	
}
