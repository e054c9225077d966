/*
 * Drives the salon scene's HUD: it shows gold, cash and AP, moves the 3D customize camera between
 * framing presets, and routes the menu and back buttons to the salon windows. Awake caches the
 * labels, buttons, camera-anchor transforms and NPC by hierarchy path. Start adds the scenario UI,
 * subscribes to orientation changes and applies the current layout once. SetTargetTrans and the
 * zoom methods only choose a target pose and FOV, and Update eases the camera toward that target
 * every frame. Update also runs the local AP countdown, and OnApplicationPause pulls fresh AP
 * values from the server.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

/// <summary>
/// 미용실 씬 HUD
/// </summary>
public class SalonHud : MonoBehaviour
{
	#region static 변수

	/// <summary>
	/// Set only by the first SalonHud to run Awake, and cleared in OnDestroy.
	/// </summary>
	public static SalonHud instance = null;

	#endregion

	#region Component 정보

	// 획득 골드
	private UILabel GoldLabel = null;
	
	// 보유 DIA
	private UILabel CashLabel = null;

	// 보유 AP
	private UILabel APLabel = null;
	
	// AP 회복시간
	private UILabel ETLabel = null;

	#endregion

	// AP 갱신 경과 시간
	float					m_fLateTime = 0;


	/// <summary>
	/// Cached in Awake. OnOrientationChanged and UpdateUiPosition reposition these objects, and the
	/// Show* helpers toggle them.
	/// </summary>
	GameObject				moneyBoxObj = null;
	GameObject				titleBoxObj = null;
	GameObject				backBtnObj = null;
	GameObject				homeBtnObj = null;
	GameObject				menuBoxObj = null;
	GameObject				powderRoomBtnObj = null;
	GameObject				dressRoomBtnObj = null;



	#region salon 카메라 위치
	/// <summary>
	/// Each camera array holds two entries: index 0 is the landscape anchor and index 1 is the
	/// portrait anchor. SetTargetTrans and OnChangeZoomSlider pick the index from
	/// RotationManager.isLandscape.
	/// </summary>
	Transform[]				_cameraCenterTransform = null;
	
	Transform[]				_cameraTransform = null; // for Landscape, for portrait

	Transform[]				_cameraZoomTransform = null;

	/// <summary>
	/// Base FOV for each orientation, using the same index as the transform arrays. Awake fills
	/// both entries with 40.
	/// </summary>
	float[]					_fovValue = null;
	
	Transform				_characterPosTransform = null;
	
	Camera					_camera = null;
	#endregion
	
	GameObject				_npcObject = null;

	CharacterData			_characterData;
	bool					_isStartingCustomizeScene = false;

	CharacterClassType		selectedClass;

	GameObject				previewRectObject;

	/// <summary>
	/// Pose and FOV that Update eases _camera toward. They are written by SetTargetTrans and
	/// OnChangeZoomSlider.
	/// </summary>
	Vector3					_targetPosition;
	Quaternion				_targetRotation;
	float					_targetFOV;

	/// <summary>
	/// In SetTargetTrans, _centerCamera wins over _zoomIn, so the zoom flag only matters once
	/// centering is switched off.
	/// </summary>
	private bool			_centerCamera = false;
	private bool			_zoomIn = false;
	
	/// <summary>
	/// Captured once in Start. OnDragPreview clamps the main camera's drift around this point.
	/// </summary>
	Vector3					_startCameraPosition;

	
	
	void Awake()
	{
		// A later duplicate keeps the existing instance, but it still caches its own components
		// below.
		if (instance == null)
			instance = this;

		// 컴포넌트 정보 적정화(초기화)
		GoldLabel = transform.Find("MoneyBox/GoldBox/LabelGoldCount").GetComponent<UILabel>();
		CashLabel = transform.Find("MoneyBox/CashBox/LabelCashCount").GetComponent<UILabel>();
		APLabel = transform.Find("MoneyBox/EnergyBox/LabelEnergyCount").GetComponent<UILabel>();
		ETLabel = transform.Find("MoneyBox/EnergyBox/TimerBox/Label_Time").GetComponent<UILabel>();

		moneyBoxObj = transform.Find("MoneyBox").gameObject;
		titleBoxObj = transform.Find("TitleBox").gameObject;
		backBtnObj = transform.Find("ButtonBack").gameObject;
		homeBtnObj = transform.Find("Home").gameObject;
		menuBoxObj = transform.Find("MenuBox").gameObject;
		powderRoomBtnObj = menuBoxObj.transform.Find("ButtonPowderRoom").gameObject;
		dressRoomBtnObj = menuBoxObj.transform.Find("ButtonDressRoom").gameObject;

		#region salon 카메라 위치
		if (_fovValue == null)
		{
			_fovValue = new float[2];
			_fovValue[0] = 40.0f;
			_fovValue[1] = 40.0f;
		}
		
		if (_characterPosTransform == null)
		{
			_characterPosTransform = GameObject.Find("Customize/CharacterPos").transform;
		}
		
		if (_cameraCenterTransform == null)
		{
			_cameraCenterTransform = new Transform[2];
			_cameraCenterTransform[0] = GameObject.Find("Customize/CameraCenterPos").transform;
			_cameraCenterTransform[1] = GameObject.Find("Customize/CameraCenterPos_POT").transform;

			// The look-at target uses the anchor's own height, so each center anchor turns to face
			// the character horizontally without pitching up or down.
			_cameraCenterTransform[0].LookAt(new Vector3(_characterPosTransform.position.x, _cameraCenterTransform[0].position.y, _characterPosTransform.position.z));
			_cameraCenterTransform[1].LookAt(new Vector3(_characterPosTransform.position.x, _cameraCenterTransform[1].position.y, _characterPosTransform.position.z));
		}
		
		if (_cameraTransform == null)
		{
			_cameraTransform = new Transform[2];
			_cameraTransform[0] = GameObject.Find("Customize/CameraPos").transform;
			_cameraTransform[1] = GameObject.Find("Customize/CameraPos_POT").transform;
		}

		if (_cameraZoomTransform == null)
		{
			_cameraZoomTransform = new Transform[2];
			_cameraZoomTransform[0] = GameObject.Find("Customize/CameraZoomPos").transform;
			_cameraZoomTransform[1] = GameObject.Find("Customize/CameraZoomPos_POT").transform;
		}
		
		if (_camera == null)
		{
			_camera = GameObject.Find("Screen3D/Camera3D").GetComponent<Camera>();
		}
		#endregion
		
		// ShowNpc toggles this object when the powder or dress room opens and closes.
		_npcObject = GameObject.Find("Scene_Asset/Npc_SoceressPochetel").gameObject;
	}

	void Start()
	{
		// 시나리오 UIRoot를 뷰수준에서 로딩
		GameObject uiRoot = jRes.LoadData<GameObject>("UI/UIScenarioRoot", "None");
		// The scenario root is parented under this HUD with a reset local position and scale. The
		// sibling Camera2D is then handed to ScenarioUIMgr, so it only runs if the load and the
		// instantiate both succeed.
		if (uiRoot != null)
		{
			GameObject obj = UnityEngine.Object.Instantiate(uiRoot) as GameObject;
			if (obj != null)
			{
				obj.name = uiRoot.name;
				obj.transform.parent = this.transform;
				obj.transform.localPosition = Vector3.zero;
				obj.transform.localScale = Vector3.one;

				ScenarioUIMgr.Instance.InitCamera(transform.parent.Find("Camera2D").GetComponent<Camera>());
			}
		}

		LuaScriptManager.Instance.OnInitializeUI("HUD_SALON");

		OnEnterSalonHud();

		// Read before OnOrientationChanged is called below, which can snap _camera to a new pose.
		_startCameraPosition = UnityEngine.Camera.main.transform.position;
		
		m_fLateTime = 0.0f;

		// Subscribing and then calling the handler once makes the layout and camera match the
		// current orientation immediately. OnDestroy removes the subscription.
		RotationManager.Instance.OnOrientationChanged += this.OnOrientationChanged;
		OnOrientationChanged();

		WindowManager.instance.GotoHome();
	}


	public void OnEnterSalonHud()
	{
		EventManager.Instance.LateTriggerWindowEnter(LuaScriptManager.Instance.GetLuaConstValue("HUD_SALON", false));
	}
	
	/// <summary>
	/// Unity calls this after Awake, so the labels are already cached here. It refreshes the
	/// counters and retargets the camera to the center framing each time the HUD is enabled.
	/// </summary>
	void OnEnable()
	{
		UpdateUserInfo();
		
		OnCenter();
	}

	/// <summary>
	/// At max AP the timer label is cleared and no request is sent. When the argument is false,
	/// which Unity passes on resume, the one-second accumulator restarts and AP is requested from
	/// the server.
	/// </summary>
	void OnApplicationPause(bool hasFocus)
	{
		if (GameManager.instance.playerData.IsMaxAdventurePoint())
		{
			ETLabel.text = string.Empty;
			return;
		}
		if (!hasFocus)
		{
			m_fLateTime = 0.0f;
			
			MetaNetworkManager.SendPlayerAP(new ApiClient.OnRecvHandler(OnRecvPlayerAP));
		}
	}
	
	/// <summary>
	/// Clears the loading indicator, copies every AP field from the response into playerData, and
	/// redraws the AP count. The timer is blank when AP is at max.
	/// </summary>
	void OnRecvPlayerAP(object req, ApiClient client)
	{
		Overlay.instance.DeactivateLoadingIndicatorReq(req);
		
		PktPlayerAP	pktAP = req as PktPlayerAP;
		GameManager.instance.playerData.UpdateAdventurePoint(pktAP.response.AdventurePoint );
		
		GameManager.instance.playerData.adventurePointMax		= pktAP.response.AdventurePointMax;
		GameManager.instance.playerData.adventurePointNext		= pktAP.response.AdventurePointNext;
		GameManager.instance.playerData.adventurePointCooltime	= pktAP.response.AdventurePointCooltime;
		GameManager.instance.playerData.adventurePointRegen		= pktAP.response.AdventurePointRegen;
		
		APLabel.text = GameManager.instance.playerData.GetAdventurePoint();

		if (GameManager.instance.playerData.IsMaxAdventurePoint())
		{
			ETLabel.text = string.Empty;
		}
		else
		{
			ETLabel.text = GameManager.instance.playerData.GetAdventurePointTime();
		}
	}

	/// <summary>
	/// Chooses the target pose in this order: center, then zoom, then the default anchor. In
	/// landscape outside the center framing, the FOV grows by (uirootHeight - 720) / 20; for
	/// example, a height of 800 gives 40 + 4 = 44. Unless isSetCamera is true, nothing moves here,
	/// and Update eases the camera to the new target.
	/// </summary>
	void SetTargetTrans(bool isZoom, bool isCenter, bool isSetCamera = false)
	{
		int index = 0;
		if (RotationManager.Instance.isLandscape == false)
			index = 1;
		
		if (isCenter)
		{
			_targetPosition = _cameraCenterTransform[index].position;
			_targetRotation = _cameraCenterTransform[index].rotation;
		}
		else if (isZoom)
		{
			_targetPosition = _cameraZoomTransform[index].position;
			_targetRotation = _cameraZoomTransform[index].rotation;
		}
		else
		{
			_targetPosition = _cameraTransform[index].position;
			_targetRotation = _cameraTransform[index].rotation;
		}

		if (RotationManager.Instance.isLandscape)
		{
			_targetFOV = _fovValue[index];
			if (isCenter == false)
				_targetFOV += (float)((RotationManager.Instance.uirootHeight - 720) / 20.0f);
		}
		else
		{
			_targetFOV = _fovValue[index];
		}

		if (isSetCamera)
		{
			if (_camera != null)
			{
				_camera.transform.position = _targetPosition;
				_camera.transform.rotation = _targetRotation;
				_camera.fieldOfView = _targetFOV;
			}
		}
	}

	#region 카메라 포지션 값 받아오기(Zoom)
	/// <summary>
	/// Leaves _zoomIn as it is, so the zoom choice is kept while the center framing is active.
	/// </summary>
	public void OnCenter()
	{
		_centerCamera = true;
		SetTargetTrans(_zoomIn, _centerCamera);
	}

	public void OnZoomIn()
	{
		_centerCamera = false;
		_zoomIn = true;
		SetTargetTrans(_zoomIn, _centerCamera);
	}

	public void OnZoomOut()
	{
		_centerCamera = false;
		_zoomIn = false;
		SetTargetTrans(_zoomIn, _centerCamera);
	}

	/// <summary>
	/// Only the position changes; rotation and FOV keep their current targets. A slider value of 0
	/// aims 3.8 units ahead of the center anchor along its forward axis, 1 aims at the anchor
	/// itself, and 0.5 lands 1.9 units ahead.
	/// </summary>
	public void OnChangeZoomSlider(float sliderValue)
	{
		int index = 0;
		if (RotationManager.Instance.isLandscape == false)
			index = 1;

		_targetPosition = Vector3.Lerp(_cameraCenterTransform[index].position + _cameraCenterTransform[index].forward * 3.8f, _cameraCenterTransform[index].position, sliderValue);
	}
	#endregion

	/// <summary>
	/// Each frame the camera moves a deltaTime * 12 fraction of the remaining gap; at 60 fps that
	/// is 0.2 of the distance, so the motion eases out. The AP timer below stops advancing while AP
	/// is at max.
	/// </summary>
	void Update()
	{
		//-----------------------------
		// Camera Position Animation
		//-----------------------------
		_camera.transform.position = Vector3.Lerp(_camera.transform.position, _targetPosition, Time.deltaTime * 12);
		_camera.transform.rotation = Quaternion.Lerp(_camera.transform.rotation, _targetRotation, Time.deltaTime * 12);
		_camera.fieldOfView = Mathf.Lerp(_camera.fieldOfView, _targetFOV, Time.deltaTime * 12);
		//-----------------------------
		
		if (GameManager.instance.playerData.IsMaxAdventurePoint())
			return;
		
		// AP lastet Update
		m_fLateTime += Time.deltaTime;
		// One tick per frame at most: each whole second takes 1 off adventurePointNext. When it
		// reaches 0, it resets to the cooltime and one AP is added.
		if (1.0f <= m_fLateTime)
		{
			GameManager.instance.playerData.adventurePointNext -= 1;
			
			if (0 >= GameManager.instance.playerData.adventurePointNext)
			{
				GameManager.instance.playerData.adventurePointNext = GameManager.instance.playerData.adventurePointCooltime;
				
				// AP 증가
				GameManager.instance.playerData.AddAdventurePoint(1);
				APLabel.text = GameManager.instance.playerData.GetAdventurePoint();
			}
			
			if (GameManager.instance.playerData.IsMaxAdventurePoint())
			{
				ETLabel.text = string.Empty;
			}
			else
			{
				ETLabel.text = GameManager.instance.playerData.GetAdventurePointTime();
			}
			
			// Subtracting 1 instead of zeroing keeps the leftover fraction, so 1.03 seconds
			// carries 0.03 into the next second.
			m_fLateTime--;
		}
	}

	/// <summary>
	/// N0 formats with group separators and no decimals, so 1234567 shows as 1,234,567. The timer
	/// text is written first and then blanked if AP is at max.
	/// </summary>
	public void UpdateUserInfo()
	{
		GoldLabel.SetText("{0:N0}", GameManager.instance.playerData.gold);
		CashLabel.SetText("{0:N0}", GameManager.instance.playerData.cash);
		APLabel.SetText(GameManager.instance.playerData.GetAdventurePoint());
		ETLabel.SetText(GameManager.instance.playerData.GetAdventurePointTime());
		
		if (GameManager.instance.playerData.IsMaxAdventurePoint())
		{
			ETLabel.text = string.Empty;
		}
	}

	/// <summary>
	/// Opens the DIA purchase popup on the cash shop window.
	/// </summary>
	public void ShowDiaShop()
	{
		WindowCashShop cashShop = WindowManager.instance.GetWindow<WindowCashShop>();
		cashShop.ShowDiaPopup();
	}

	public void BuyKeyItem()
	{
		StaticFunction.BuyKeyItem(string.Empty);
	}

	/// <summary>
	/// While the game is shutting down, the handler stays subscribed and instance is left as it is.
	/// </summary>
	void OnDestroy()
	{
		if (GameManager.isShuttingDown)
			return;
		
		RotationManager.Instance.OnOrientationChanged -= this.OnOrientationChanged;
		instance = null;
	}

	#region 버튼 동작
	/// <summary>
	/// Closes an active powder room before saving MW_NONE as the last main window and switching to
	/// village mode.
	/// </summary>
	public void OnClickHome()
	{
		WindowPowderRoom powderRomm = WindowManager.instance.PeekWindow<WindowPowderRoom>();
		if (powderRomm != null && powderRomm.IsWindowActive())
		{
			powderRomm.OnExitWindow();
		}

		WindowManager.instance.SaveLastMainWindowID(E_MAIN_WINDOW_ID.MW_NONE);

		GameManager.instance.ChangeMode(GameManager.GameMode.VILLAGE);
	}
	
	/// <summary>
	/// The powder room uses the zoomed framing. The menu, NPC and title are hidden before the
	/// window is pushed.
	/// </summary>
	public void OnClickPowderRoom()
	{
		ShowMenuBox(false);
		ShowNpc(false);
		
		OnZoomIn();
		
		ShowTitleBox(false);
		
		WindowManager.instance.PushWindow<WindowPowderRoom>();
	}
	
	/// <summary>
	/// The dress room uses the default, non-zoomed framing.
	/// </summary>
	public void OnClickDressRoom()
	{
		ShowMenuBox(false);
		ShowNpc(false);
		
		OnZoomOut();
		
		ShowTitleBox(false);

		WindowManager.instance.PushWindow<WindowDressRoom>();
	}

	/// <summary>
	/// Restores the menu, NPC and title that the two room buttons hid, and recenters the camera.
	/// </summary>
	public void ChangeCenterMenu()
	{
		ShowMenuBox(true);
		ShowNpc(true);
		
		OnCenter();
		
		ShowTitleBox(true);
	}	
	#endregion
	
	void ShowTitleBox(bool show)
	{
		titleBoxObj.SetActive(show);
	}
	
	void ShowMenuBox(bool show)
	{
		menuBoxObj.SetActive(show);
	}
	
	void ShowNpc(bool show)
	{
		_npcObject.SetActive(show);
	}

	/// <summary>
	/// Built lazily on the first call from fixed child paths.
	/// </summary>
	List<Transform> _hideTransformList = null;
	public void HideMainMenu(bool hide)
	{
		if (_hideTransformList == null)
		{
			_hideTransformList = new List<Transform>();
			
			_hideTransformList.Add(transform.Find("MoneyBox"));
			_hideTransformList.Add(transform.Find("Home"));
			_hideTransformList.Add(transform.Find("ButtonBack"));
			_hideTransformList.Add(transform.Find("TitleBox"));
		}
		
		for (int i = 0; i < _hideTransformList.Count; ++i)
		{
			// When the main menu is being shown, TitleBox stays hidden while the powder or dress
			// room is active. This matches the room buttons, which hide it.
			if (_hideTransformList[i].name == "TitleBox" && !hide)
			{
				WindowPowderRoom powderRomm = WindowManager.instance.PeekWindow<WindowPowderRoom>();
				if (powderRomm != null && powderRomm.IsWindowActive())
				{
					continue;
				}
				WindowDressRoom dressRoom = WindowManager.instance.PeekWindow<WindowDressRoom>();
				if (dressRoom != null && dressRoom.IsWindowActive())
				{
					continue;
				}
			}
			
			_hideTransformList[i].gameObject.SetActive(!hide);
		}
		
		// The chat window is toggled together with the main menu.
		WindowChat chat = WindowManager.instance.GetWindow<WindowChat>();
		if (chat != null)
		{
			chat.SetActiveChattingWindow(!hide);
		}
	}
	
	public void SetActiveBackButton(bool isActive)
	{
		backBtnObj.SetActive(isActive);
	}
	
	/// <summary>
	/// Handled in priority order. An active character select is hidden, and the window named in its
	/// nextWindow is re-entered. Otherwise an active powder room or dress room handles the press
	/// itself. If none of these is active, the game returns to the village.
	/// </summary>
	public void OnClickBack()
	{
		WindowCharacterSelect characterSelect = WindowManager.instance.PeekWindow<WindowCharacterSelect>();
		if (characterSelect != null && characterSelect.IsWindowActive())
		{
			characterSelect.SetWindowActive(false);

			BaseWindow window = null;
			if (characterSelect.nextWindow == typeof(WindowPowderRoom))
			{
				window = WindowManager.instance.PeekWindow<WindowPowderRoom>();
			}
			else if (characterSelect.nextWindow == typeof(WindowDressRoom))
			{
				window = WindowManager.instance.PeekWindow<WindowDressRoom>();
			}
			
			if (window != null)
			{
				window.OnEnterWindow(E_MAIN_WINDOW_ID.MW_NONE);
				window.SetWindowActive(true);
			}
			return;
		}

		WindowPowderRoom powderRoom = WindowManager.instance.PeekWindow<WindowPowderRoom>();
		if (powderRoom != null && powderRoom.IsWindowActive())
		{
			powderRoom.OnClickBackButton();
			return;
		}

		WindowDressRoom dressRoom = WindowManager.instance.PeekWindow<WindowDressRoom>();
		if (dressRoom != null && dressRoom.IsWindowActive())
		{
			dressRoom.OnClickBackButton();
			return;
		}

		GameManager.instance.ChangeMode(GameManager.GameMode.VILLAGE);
	}
	
	/// <summary>
	/// Only horizontal drag moves the camera, sideways in its own space. A delta.x of 40 becomes
	/// -10 after the two steps below, which gives a 0.5-unit move to the left. The distance from
	/// _startCameraPosition is then clamped to 3 units in landscape or 7 in portrait.
	/// </summary>
	void OnDragPreview(GameObject go, Vector2 delta)
	{
		delta.x = delta.x * -1.0f;   // 좌우 로밍, 괜히 카메라 틀어짐 방지
		delta.x = delta.x / 4.0f;    // 펜으로 돌리면 보기 심들므로, 좀 작게
		
		UnityEngine.Camera.main.transform.Translate(delta.x * 0.05f, 0, 0, Space.Self);

		if (RotationManager.Instance.isLandscape)
		{
			if (Vector3.Distance(UnityEngine.Camera.main.transform.position, _startCameraPosition) > 3.0f)
			{
				Vector3 pos = UnityEngine.Camera.main.transform.position - _startCameraPosition;
				UnityEngine.Camera.main.transform.position = _startCameraPosition + pos.normalized * 3.0f;
			}
		}
		else
		{
			if (Vector3.Distance(UnityEngine.Camera.main.transform.position, _startCameraPosition) > 7.0f)
			{
				Vector3 pos = UnityEngine.Camera.main.transform.position - _startCameraPosition;
				UnityEngine.Camera.main.transform.position = _startCameraPosition + pos.normalized * 7.0f;
			}
		}
	}

	/// <summary>
	/// Places the money box through CalcPosScreenRatio, with one offset pair for landscape and
	/// another for portrait.
	/// </summary>
	public void UpdateUiPosition()
	{
		if (RotationManager.Instance.isLandscape)
		{
			moneyBoxObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(237, 344);
		}
		else
		{
			moneyBoxObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0, 557);
		}
	}

	/// <summary>
	/// Sets the main camera's FOV and repositions the title, back, home and menu objects for the
	/// new orientation. It then snaps _camera straight to the current target, so no eased
	/// transition plays after rotating.
	/// </summary>
	public void OnOrientationChanged()
	{
		if (RotationManager.Instance.isLandscape)
		{
			UnityEngine.Camera.main.fieldOfView = 42f;

			titleBoxObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-405, 327);
			backBtnObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-587, 330);
			homeBtnObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(587, 330);
			menuBoxObj.transform.localPosition = new Vector3(0, 0);

			powderRoomBtnObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(350, 0);
			dressRoomBtnObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-350, 0);
		}
		else
		{
			UnityEngine.Camera.main.fieldOfView = 50f;

			titleBoxObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-112, 605);
			backBtnObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-306, 608);
			homeBtnObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(306, 608);
			menuBoxObj.transform.localPosition = new Vector3(0, -390);

			powderRoomBtnObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(210, 0);
			dressRoomBtnObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-210, 0);
		}
		UpdateUiPosition();

		SetTargetTrans(_zoomIn, _centerCamera, true);
	}
}
