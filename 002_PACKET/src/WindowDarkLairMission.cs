/*
 * Drives a screen where the player picks a floor of a 3D tower before entering a dungeon stage.
 * The tower is built from one instantiated middle piece per open mission in QuestManager's
 * processDarkLairInfo, stacked TOWER_HEIGHT apart under a scroll transform, and each piece plays
 * an animation and gets portal and torch effects based on whether its floor is cleared, is next,
 * or has a pending reward. Floors are chosen by dragging (snap to nearest), by raycasting a click
 * onto a middle piece, or by the reward popup advancing to the next floor. Every path ends in
 * StartScrollTowerToIndex, which moves the tower, and OnClickStageBox, which fills the info panel.
 * Update eases the scroll and fires the delayed open effect. After a clear, a restored entry shows
 * a reward popup that reveals items one by one.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

[WindowPrefab(WindowPrefabPath.M4_UI__WindowUI__WindowDarkLairMission)]
public class WindowDarkLairMission : BaseMainWindow
{
	/// <summary>
	/// Child names used to find reused tower pieces under the scroll transform; middle pieces get
	/// "_index" appended, so floor 3 is "tower_middle_3".
	/// </summary>
	private const string NAME_TOWER_BOTTOM = "tower_bottom";
	private const string NAME_TOWER_TOP = "tower_top";
	private const string NAME_TOWER_MIDDLE = "tower_middle";
	/// <summary>
	/// Vertical spacing between stacked middle pieces in local units; floor i sits at y = i * 16,
	/// and the scroll parent moves to y = -i * 16 to bring it into view.
	/// </summary>
	private const float TOWER_HEIGHT = 16.0f;

	[Header("드래그 해서 스크롤 할 때 스크롤 이동 비율")]
	public float m_TowerDragScrollRate = 0.3f;

	[Header("층을 선택 했을 때 자동으로 스크롤 이동하는 시간 비율")]
	public float m_TowerAutoScrollTimeRate = 3.0f;

	[Header("타워 closing 애니메이션 속도 비율")]
	public float m_TowerClosingAniRate = 0.2f;

	/// <summary>
	/// Update only counts this delay down while it is above zero, so a zero value would never call
	/// ShowOpenedFX.
	/// </summary>
	[Header("타워 문이 열릴 때 Open FX 실행할 Delay 시간 값, 0보다 커야 함")]
	public float m_TowerOpenFXDelay = 0.1f;

	private const string PORTAL_FX_DEFAULT = "FX_Darklair_portal_01_dark";
	/// <summary>
	/// Indexed directly by the integer value of a mission's ElementalType when building the "open"
	/// portal effect path.
	/// </summary>
	private string[] PORTAL_FX_ELEMENTAL =
	{
		"FX_Darklair_portal_01_dark",
		"FX_Darklair_portal_01_fire",
		"FX_Darklair_portal_01_ice",
		"FX_Darklair_portal_01_wind",
		"FX_Darklair_portal_01_light",
		"FX_Darklair_portal_01_dark",
		"FX_Darklair_portal_01_dark",
	};

	public float m_ScrollItemTopHeight   = 546.0f;
	public float m_ScrollItemMidHeight   = 118.0f;
	public float m_ScrollItemBottomHeight = 332.0f;
	private RewardTable _rewardTable;
	/// <summary>
	/// Lazily fetched from TableManager on first access and cached for later SetInfoBox calls.
	/// </summary>
	public RewardTable rewardTable
	{
		get {
			if(_rewardTable == null) {
				_rewardTable = TableManager.instance.GetTable<RewardTable>();
			}
			return _rewardTable;
		}
	}

	private RandomRewardTable _randomRewardTable;
	/// <summary>
	/// Same lazy caching as rewardTable, used when a reward entry has equipment groups.
	/// </summary>
	public RandomRewardTable randomRewardTable
	{
		get {
			if(_randomRewardTable == null) {
				_randomRewardTable = TableManager.instance.GetTable<RandomRewardTable>();
			}
			return _randomRewardTable;
		}
	}

	List<DarkLairInfo.DarkLairCharacterData>	m_CharacterSlotData = new List<DarkLairInfo.DarkLairCharacterData>();

	/// <summary>
	/// Guards the one-time lookup and wiring of child objects in InitWindowDarkLairMission; later
	/// entries only rebuild the tower state.
	/// </summary>
	bool m_bInitComponents = false;
	GameObject				m_StageGridObj;
	/// <summary>
	/// Shared reference to processDarkLairInfo.m_OpenDarkLairMissionData, assigned in
	/// InitStageScrollView3D; its Count bounds every floor index and the scroll clamp.
	/// </summary>
	List<DarkLairMissionData> m_MissionList;
	int						MaxStageItemCount = 100;	// 컴퓨넌트 초기화에서 인스턴트로 상용되어진 수량을 저장한다.
	GameObject				m_RewardUIObj;
	GameObject				m_RewardBackGround;
	GameObject				m_RewardPopup;
	GameObject				m_RewardItemBox;
	UILabel					m_RewardGoldLabel;
	UILabel					m_RewardDescLabel;
	UIGrid					m_RewardItemGrid;
	UIScrollView					m_RewardItemSV;
	/// <summary>
	/// Index into m_MissionList of the floor shown in the info panel; set only through
	/// OnClickStageBox, so it is already clamped.
	/// </summary>
	int						m_selectFloorIndex = 0;
	private float			checkTime		= 0.5f;
	private Vector3			prePos;
	private Vector3			targetPos;
	private float			currTime;
	/// <summary>
	/// Set when QuestManager holds reward data on entry; it chooses whether the next floor starts
	/// closed (waiting for the popup) or plays its opening.
	/// </summary>
	bool					m_isExistReward = false;

	/// <summary>
	/// State of the eased scroll run by Update; OnDragTower clears the flag so a manual drag
	/// overrides an animation in progress.
	/// </summary>
	bool					m_isScrollingTower = false;
	Vector3					m_towerScrollStartPos = Vector3.zero;
	Vector3					m_towerScrollEndPos = Vector3.zero;
	float					m_towerScrollDuration = 0f;
	float					m_towerScrollElapsed = 0f;
	GameObject				m_previewBaseObj;
	GameObject				m_previewCameraObj;			// 미리보기 Landscape Camera 오브젝트
	GameObject				m_previewCameraPotraitObj;	// 미리보기 Portrait Camera 오브젝트
	Camera					m_previewCameraLandScape;	// 미리보기 Landscape Camera 컴포넌트
	Camera					m_previewCameraPotrait;		// 미리보기 Portrait Camera 컴포넌트
	/// <summary>
	/// Picks the camera matching the current orientation; OnClickTower uses it to cast the click
	/// ray into the tower scene.
	/// </summary>
	Camera					m_previewCamera {			// 현재 활성화된 Camera
		get {
			if(RotationManager.Instance.isLandscape) {
				return m_previewCameraLandScape;
			}
			else {
				return m_previewCameraPotrait;
			}
		}
	}

	Transform			m_towerScrollParentTf;
	GameObject			m_openingTowerObj;
	GameObject			m_closingTowerObj;

	float				m_showOpenedFxTime = 0f;		// FX_Open 을 보여주기 위한 Delay 시간 값

	GameObject m_titleBoxObj;
	GameObject m_InfoBoxObj;
	GameObject m_monsterIllustObj;
	GameObject m_backgroundPortrait;
	GameObject m_drageBoxObj;

	/// <summary>
	/// Set from outside through SetRestoreLast before the window is entered, and consumed once in
	/// OnEnterWindow to restore the last floor and show the reward popup.
	/// </summary>
	public static bool _bRestoreLast = false;

	public static void SetRestoreLast()
	{
		_bRestoreLast = true;
	}


	//--------------------------------------------------------
	// 다크로어 층(스테이지) 선택 처리. 던전으로 진입 버튼 처리
	//--------------------------------------------------------
	public override E_MAIN_WINDOW_ID GetMainWindowID() { return E_MAIN_WINDOW_ID.MW_DARK_LAIR_MISSION; }
	public override E_MAIN_WINDOW_GROUP GetMainWindowGroup() { return E_MAIN_WINDOW_GROUP.WG_CHALLENGE; }

	public int GetSelectFloorIndex()
	{
		return m_selectFloorIndex;
	}

	/// <summary>
	/// Caches the layout roots moved by OnOrientationChanged and hooks the drag box's drag,
	/// drag-end and click events to the tower handlers.
	/// </summary>
	private void Awake()
	{
		m_titleBoxObj = transform.Find("TopTitleBox").gameObject;
		m_InfoBoxObj = transform.Find("InfoBox").gameObject;
		m_monsterIllustObj = transform.Find("InfoBox/MonsterIllust").gameObject;
		m_backgroundPortrait = transform.Find("InfoBox/BackGroundPortrait").gameObject;
		m_drageBoxObj = transform.Find("DragBox").gameObject;

		UIEventListener.Get(m_drageBoxObj).onDrag += OnDragTower;
		UIEventListener.Get(m_drageBoxObj).onDragEnd += OnDragTowerEnd;
		UIEventListener.Get(m_drageBoxObj).onClick += OnClickTower;
	}

	/// <summary>
	/// Subscribes to orientation changes and applies the current layout at once, so the window is
	/// positioned correctly even if the orientation changed while it was disabled.
	/// </summary>
	private void OnEnable()
	{
		RotationManager.Instance.OnOrientationChanged += OnOrientationChanged;

		OnOrientationChanged();
	}

	private void OnDisable()
	{
		RotationManager.Instance.OnOrientationChanged -= OnOrientationChanged;
	}

	/// <summary>
	/// 현재 윈도우에서 Tower 드래그나 클릭 이벤트를 무시해야하는 지 검사
	/// </summary>
	/// <returns></returns>
	bool IgnoreTouchTower()
	{
		// Touch on the tower is blocked while this tutorial event script is active, so the
		// tutorial controls floor selection.
		if(EventManager.Instance.IsExistActiveEventScript("Tutorial2ndDarkLair")) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Moves the tower directly with the finger: half the vertical drag delta times
	/// m_TowerDragScrollRate, clamped to the floor range. With rate 0.3, a 20-unit drag moves the
	/// tower 3 units.
	/// </summary>
	void OnDragTower(GameObject go, Vector2 delta)
	{
		if(IgnoreTouchTower()) {
			return;
		}
		if(m_towerScrollParentTf == null) {
			return;
		}
		Vector3 p = m_towerScrollParentTf.localPosition;
		p.y = p.y + delta.y * 0.5f * m_TowerDragScrollRate;
		p = ClampTowerScroll(p);
		m_towerScrollParentTf.localPosition = p;
		if(m_isScrollingTower) {
			m_isScrollingTower = false;
		}
	}

	/// <summary>
	/// On release, snaps to the floor nearest the current scroll position and selects it.
	/// </summary>
	void OnDragTowerEnd(GameObject go)
	{
		if(IgnoreTouchTower()) {
			return;
		}
		int indexTo;
		Vector3 p = m_towerScrollParentTf.localPosition;
		// The parent moves downward to show higher floors, so the negated y is the distance
		// climbed. Example: y = 44 gives indexCur = 2, and 44 is past the midpoint 2.5 * 16 = 40,
		// so indexTo = 3; y = 40 stays at 2.
		float y = -p.y;
		int indexCur = (int)(y / TOWER_HEIGHT);
		if(y > (indexCur + 0.5f) * TOWER_HEIGHT) {
			indexTo = indexCur + 1;
		}
		else {
			indexTo = indexCur;
		}
		// Rounding up on the top floor can give an index equal to Count, which is ignored rather
		// than scrolled to.
		if(indexTo < m_MissionList.Count) {
			StartScrollTowerToIndex(indexCur, indexTo, false);
			OnClickStageBox(indexTo);
		}
	}

	/// <summary>
	/// Selects the floor whose middle piece was clicked in the 3D view.
	/// </summary>
	void OnClickTower(GameObject go)
	{
		if(IgnoreTouchTower()) {
			return;
		}
		int layer = 1 << LayerMask.NameToLayer("Unit");
		RaycastHit hitInfo = new RaycastHit();
		// 마우스 위치에서 광선을 쏴서 맞은 Collider의 GameObject
		if(Physics.Raycast(m_previewCamera.ScreenPointToRay(Input.mousePosition), out hitInfo, layer)) {
			if(hitInfo.collider != null) {
				string name = hitInfo.collider.gameObject.name;
				// Only colliders whose name starts with the middle-piece name are floors; the text
				// after "tower_middle_" is parsed as the floor index, so "tower_middle_5" selects
				// floor 5.
				if(name.IndexOf(NAME_TOWER_MIDDLE) == 0) {
					string s = name.Substring(NAME_TOWER_MIDDLE.Length + 1);
					int index = Int32.Parse(s);
					StartScrollTowerToIndex(m_selectFloorIndex, index, false);
					OnClickStageBox(index);
				}
			}
		}
	}

	/// <summary>
	/// Scrolls the tower so floor indexTo is in view. When immediately is true the position is set
	/// at once (clamped); otherwise Update eases from the current position, with a duration that
	/// grows with the number of floors crossed.
	/// </summary>
	private void StartScrollTowerToIndex(int indexCur, int indexTo, bool immediately = false)
	{
		// indexCur 는 Tween애니메이션 효과를 현재의 시간으로 보여주기 위해 타워의 이동 시간을 조절한다.
		Vector3 p = Vector3.zero;
		p.y = -indexTo * TOWER_HEIGHT;
		if(immediately == false) {
			m_towerScrollStartPos = m_towerScrollParentTf.localPosition;
			m_towerScrollEndPos = p;
			m_towerScrollElapsed = 0f;
			float indexDiff = Mathf.Abs(indexTo - indexCur);
			// Duration is sqrt((diff + 1) * 0.15 * rate). Example: moving 2 floors with rate 3
			// gives sqrt(3 * 0.15 * 3) = sqrt(1.35), about 1.16 seconds.
			m_towerScrollDuration = Mathf.Sqrt(((float)(indexDiff + 1f) * 0.15f) * m_TowerAutoScrollTimeRate);
			m_isScrollingTower = true;

			// 스크롤 중에 너무 빠른 속도로 클릭하는 경우 ClearTowerFireTorchFX가 정확하게 이루어지지 않았고, 
			// 그래서 중복해서 fireFX가 붙어서 Play시 문제가 발생했었다.
			// 화면 이동을 하면 최근 클릭한 타워(indexCur) 과 지금 클릭한 타워(indexTo) 만 존재하도록 변경.
			GameObject towerObj = GetTowerMiddleObj(m_selectFloorIndex);
			// Torches are removed from the previously selected floor and rebuilt on the target, so
			// only the target keeps torches even when clicks arrive mid-scroll.
			ClearTowerFireTorchFX(towerObj);
			towerObj = GetTowerMiddleObj(indexTo);
			ClearTowerFireTorchFX(towerObj);
			AttachTowerFireTorchFX(towerObj);
		}
		else {
			m_towerScrollParentTf.localPosition = ClampTowerScroll(p);
		}
	}

	/// <summary>
	/// Clears per-visit animation and reward state; OnEnterWindow calls this after reading
	/// m_isExistReward, so the old flag still affects whether reward data is discarded.
	/// </summary>
	private void ResetWindowDarkLairVars()
	{
		m_openingTowerObj = null;
		m_closingTowerObj = null;
		m_showOpenedFxTime = 0f;
		m_isExistReward = false;
		m_isScrollingTower = false;
		m_towerScrollStartPos = Vector3.zero;
		m_towerScrollEndPos = Vector3.zero;
		m_towerScrollDuration = 0f;
		m_towerScrollElapsed = 0f;
	}

	/// <summary>
	/// Entry order matters: reward data is pruned first, selection and state are reset, the tower
	/// and info panel are built, then the restore branch may open the reward popup before the
	/// cameras are enabled.
	/// </summary>
	public override void OnEnterWindow( E_MAIN_WINDOW_ID prevWindowID = E_MAIN_WINDOW_ID.MW_NONE )
	{
		// Reward data survives only on a restore entry whose previous visit did not already flag a
		// reward.
		if(_bRestoreLast == false || m_isExistReward) {
			QuestManager.instance.rewardData = null;
		}

		ResetSelection();
		ResetWindowDarkLairVars();
		ResetUtilWindowOpenState();
		InitWindowDarkLairMission();

		// A restore entry hides the village HUD's 3D camera, movement UI and player names, then
		// shows the reward popup if reward data is still present.
		if(_bRestoreLast) {
			_bRestoreLast = false;
			if(VillageHud.instance != null) {
				VillageHud.instance.Hide3dCamera(true);
				VillageHud.instance.ShowControlMoveUI(false);
				VillageHud.instance.ShowScreenPlayerNames(false);
			}

			if(QuestManager.instance.rewardData != null) {
				InitDarkLairReward();
			}
		}

		// Resume and enter both re-enable the tower base and the orientation-matching camera that
		// pause and exit turn off.
		SetPreviewCameraActive(true);
		WindowDarkLairMain.CheckNoticeOpenDarkLair();
	}

	public override void OnResumeWindow( E_MAIN_WINDOW_ID prevWindowID = E_MAIN_WINDOW_ID.MW_NONE )
	{
		SetPreviewCameraActive(true);
		WindowDarkLairMain.CheckNoticeOpenDarkLair();
	}

	/// <summary>
	/// Turns off the tower preview so it does not render behind other windows while this one is
	/// paused.
	/// </summary>
	public override void OnPauseWindow()
	{
		SetPreviewCameraActive(false);
		HideUtilWindowsForPause();
	}

	public override void OnExitWindow()
	{
		SetPreviewCameraActive(false);
		HideUtilWindowsForExit();
	}

	public override void ResetUtilWindowOpenState() 
	{
	}

	/// <summary>
	/// Calls SetActive only when the state differs from the requested one.
	/// </summary>
	private void SetTowerBaseActive(bool active)
	{
		if(m_previewBaseObj != null) {
			if(m_previewBaseObj.activeSelf != active) {
				m_previewBaseObj.SetActive(active);
			}
		}
	}

	/// <summary>
	/// 다크로어 로비 카메라를 활성화 또는 비활성 처리. 우편함에서 레이더가 출력되는 현상으로 카메라를 활성 비활성
	/// </summary>
	/// <param name="active"></param>
	private void SetPreviewCameraActive(bool active)
	{
		// Both cameras are turned off first and then only the one for the current orientation is
		// set to active, so at most one preview camera is on.
		SetTowerBaseActive(active);
		if(m_previewCameraObj != null) {
			m_previewCameraObj.SetActive(false);
		}
		if(m_previewCameraPotraitObj != null) {
			m_previewCameraPotraitObj.SetActive(false);
		}

		if(RotationManager.Instance.isLandscape) {
			if(m_previewCameraObj != null) {
				m_previewCameraObj.SetActive(active);
			}
		}
		else {
			if(m_previewCameraPotraitObj != null) {
				m_previewCameraPotraitObj.SetActive(active);
			}
		}
	}

	/// <summary>
	/// Closes overlays in priority order: the reward popup first, then the team window. With
	/// hideOnlyFirst, it returns after the first one closed; otherwise it returns whether the team
	/// window was hidden.
	/// </summary>
	public override bool HideUtilWindows(bool saveState, bool hideOnlyFirst)
	{
		bool bHideWindow = false;

		if(m_RewardPopup.activeInHierarchy) {
			// Closing the reward popup also advances the tower to the next floor, or leaves the
			// screen if the whole lair is cleared.
			OnCllickRewardPopup();
			if(hideOnlyFirst) {
				return true;
			}
		}

		if(this.IsActiveWindow<WindowTeam>()) {
			this.HideActiveWindow<WindowTeam>();
			bHideWindow = true;
			if(hideOnlyFirst) {
				return true;
			}
		}

		return bHideWindow;
	}

	/// <summary>
	/// Back first closes an overlay and re-shows this window and its 3D view; with nothing to
	/// close, it pops the window stack or goes to the lair main window.
	/// </summary>
	public override void OnClickBackButton()
	{
		if(HideUtilWindows(true, true)) {
			SetWindowActive(true);
			SetPreviewCameraActive(true);
		}
		else {
			if(TryToPopWindow() == true) {
				return;
			}

			WindowManager.instance.GotoWindow<WindowDarkLairMain>();
		}
	}

	/// <summary>
	/// Clears any team or character selection left from a previous visit.
	/// </summary>
	void ResetSelection()
	{
		QuestManager.instance.processDarkLairInfo.ResetSelection();
		
		m_CharacterSlotData.Clear();
	}

	// 다크로어 입장하기 전에 선택할 수 있는 층(Floor) UI를 초기화 한다.
	public void InitWindowDarkLairMission()
	{
		// Without open mission data nothing is built, and the window keeps whatever state it had.
		if(QuestManager.instance.processDarkLairInfo.m_OpenDarkLairMissionData == null) {
			return;
		}

		if(m_bInitComponents == false) {
			// The mission count at first initialization becomes the upper bound for hiding
			// leftover middle pieces in InitStageScrollView3D.
			MaxStageItemCount = QuestManager.instance.processDarkLairInfo.m_OpenDarkLairMissionData.Count;
			m_StageGridObj = transform.Find("Quest View/Scroll View/StageList").gameObject;
			// Destroys design-time children of the 2D stage list on first use.
			NGUITools.DestroyChildren(m_StageGridObj.transform);

			UIButton btn = transform.Find("InfoBox/ButtonStart").GetComponent<UIButton>();
			// The start button delegate is added only if the list is empty, so repeated
			// initialization does not stack handlers.
			if(btn.onClick == null)
				btn.onClick = new List<EventDelegate>();
			if(btn.onClick.Count == 0)
				btn.onClick.Add(new EventDelegate(this, "OnGotoTeamSelecct"));

			m_RewardUIObj = transform.Find("PopReward").gameObject;
			m_RewardBackGround = m_RewardUIObj.transform.Find("BackGround").gameObject;
			m_RewardBackGround.GetComponent<UISprite>().height = RotationManager.Instance.uirootHeight;
			m_RewardBackGround.GetComponent<UISprite>().width = RotationManager.Instance.uirootWidth;
			// Sizes the reward backdrop and its collider to the whole UI root so touches behind
			// the popup are caught; OnOrientationChanged repeats this.
			m_RewardBackGround.GetComponent<BoxCollider>().size = new Vector3(RotationManager.Instance.uirootWidth, RotationManager.Instance.uirootHeight);
			m_RewardPopup = m_RewardUIObj.transform.Find("Reward").gameObject;
			m_RewardItemBox = m_RewardUIObj.transform.Find("ItemBox").gameObject;
			UIEventTrigger clickBg = m_RewardPopup.transform.Find("LabelTouchScreen").GetComponent<UIEventTrigger>();
			UIButton closeBtn = m_RewardPopup.transform.Find("ButtonClose").GetComponent<UIButton>();
			closeBtn.onClick.Clear();
			closeBtn.onClick.Add(new EventDelegate(this, "OnCllickRewardPopup"));
			m_RewardGoldLabel = m_RewardPopup.transform.Find("GoldBox/Gold").GetComponent<UILabel>();
			m_RewardItemSV = m_RewardPopup.transform.Find("RewardItemBox/Scroll View").GetComponent<UIScrollView>();
			m_RewardItemGrid = m_RewardPopup.transform.Find("RewardItemBox/Scroll View/Grid").GetComponent<UIGrid>();
			m_RewardDescLabel = m_RewardPopup.transform.Find("DescBox/DescLabel").GetComponent<UILabel>();
			m_RewardPopup.SetActive(false);
			m_RewardUIObj.SetActive(false);


			// The tower scene and its two cameras live in the village controller's preview object,
			// not under this window.
			m_previewBaseObj = GameManager.instance.villageController.GetDarkLairPreviewBaseObject();
			m_previewCameraObj = m_previewBaseObj.transform.Find("CameraPos/Camera3D (1)").gameObject;
			m_previewCameraLandScape = m_previewCameraObj.GetComponent<Camera>();
			m_previewCameraPotraitObj = m_previewBaseObj.transform.Find("CameraPos/Camera3D_POT").gameObject;
			m_previewCameraPotrait = m_previewCameraPotraitObj.GetComponent<Camera>();

			// Any existing children under the tower scroll parent are destroyed on first init, so
			// pieces are then only created by the GetTower*Obj methods.
			m_towerScrollParentTf = m_previewBaseObj.transform.Find("tower/scroll");
			NGUITools.DestroyChildren(m_towerScrollParentTf);

			m_bInitComponents = true;
		}

		// Recorded before the tower is built, because InitStageScrollView3D uses it to decide each
		// floor's animation and effects.
		if(QuestManager.instance.rewardData != null) {
			m_isExistReward = true;
		}

		SetTowerBaseActive(true);
		InitStageScrollView3D();

		int indexTo;
		// A restore with a reward starts on the floor just cleared, so the reward popup can later
		// animate the move up; otherwise it starts on the next playable floor, clamped to the last
		// mission.
		if(_bRestoreLast && m_isExistReward) {
			indexTo = GetLastFloorIndex();
		}
		else {
			indexTo = ClampStageIndex(GetLastFloorIndex() + 1);
		}

		// Jumps without easing on entry; indexCur 0 is only used for the easing duration, which is
		// skipped here.
		StartScrollTowerToIndex(0, indexTo, true);

		OnClickStageBox(indexTo);
	}

	/// <summary>
	/// Runs the eased tower scroll and the delayed open effect each frame.
	/// </summary>
	private void Update()
	{
		if(m_isScrollingTower) {
			m_towerScrollElapsed = m_towerScrollElapsed + Time.deltaTime;
			// Progress is clamped to 1, so a frame that overshoots the duration lands exactly on
			// the end position.
			Vector3 p = Vector3.Lerp(m_towerScrollStartPos, m_towerScrollEndPos, Mathf.Clamp01(m_towerScrollElapsed / m_towerScrollDuration));
			p = ClampTowerScroll(p);
			m_towerScrollParentTf.localPosition = p;
			if(m_towerScrollElapsed >= m_towerScrollDuration) {
				m_isScrollingTower = false;
				m_towerScrollElapsed = 0f;
				m_towerScrollDuration = 0f;
			}

		}

		// FX_Open 을 보여줄 시간 지났는 지 검사
		if(m_showOpenedFxTime > 0) {
			// Counts down the delay set by floor selection or the reward popup, then adds the
			// persistent open portal effect once.
			m_showOpenedFxTime -= Time.deltaTime;
			if(m_showOpenedFxTime <= 0) {
				ShowOpenedFX();
				m_showOpenedFxTime = 0f;
			}
		}
	}

	/// <summary>
	/// Finds or creates a tower piece by name under the scroll parent, so repeated builds reuse
	/// existing objects. New pieces come from a UI prefab placed at the parent's origin with unit
	/// scale.
	/// </summary>
	private GameObject GetTowerBottomObj()
	{
		Transform tf = m_towerScrollParentTf.Find(NAME_TOWER_BOTTOM);
		if(tf != null) {
			return tf.gameObject;
		}
		else {
			GameObject pref = jRes.LoadData_UI<GameObject>("NPC/DarklairTower/Darklair_tower_bottom");
			GameObject obj = GameObject.Instantiate<GameObject>(pref);
			obj.transform.parent = m_towerScrollParentTf;
			obj.transform.localPosition = Vector3.zero;
			obj.transform.localScale = Vector3.one;
			obj.name = NAME_TOWER_BOTTOM;
			return obj;
		}
	}

	private GameObject GetTowerTopObj()
	{
		Transform tf = m_towerScrollParentTf.Find(NAME_TOWER_TOP);
		if(tf != null) {
			return tf.gameObject;
		}
		else {
			GameObject pref = jRes.LoadData_UI<GameObject>("NPC/DarklairTower/Darklair_tower_top");
			GameObject obj = GameObject.Instantiate<GameObject>(pref);
			obj.transform.parent = m_towerScrollParentTf;
			obj.transform.localPosition = Vector3.zero;
			obj.transform.localScale = Vector3.one;
			obj.name = NAME_TOWER_TOP;
			return obj;
		}
	}

	private GameObject GetTowerMiddleObj(int index)
	{
		// Middle pieces are named with their floor index, which OnClickTower parses and
		// InitStageScrollView3D uses to hide extras.
		string s = string.Format("{0}_{1}", NAME_TOWER_MIDDLE, index);
		Transform tf = m_towerScrollParentTf.Find(s);
		if(tf != null) {
			return tf.gameObject;
		}
		else {
			GameObject pref = jRes.LoadData_UI<GameObject>("NPC/DarklairTower/Darklair_tower_middle");
			GameObject obj = GameObject.Instantiate<GameObject>(pref);
			obj.transform.parent = m_towerScrollParentTf;
			obj.transform.localPosition = Vector3.zero;
			obj.transform.localScale = Vector3.one;
			obj.name = s;
			// Automatic play is disabled so only the clip chosen by InitStageScrollView3D or the
			// reward popup runs.
			Animation anim = obj.GetComponent<Animation>();
			if(anim != null) {
				anim.playAutomatically = false;
			}
			return obj;
		}
	}

	/// <summary>
	/// Lays out the tower and sets each floor's look from its progress against the last cleared
	/// index. Floors up to that index are cleared; the one after it is the next playable floor;
	/// higher floors are closed.
	/// </summary>
	void InitStageScrollView3D()
	{		
		m_MissionList = QuestManager.instance.processDarkLairInfo.m_OpenDarkLairMissionData;
		int indexLast = GetLastFloorIndex();

		Vector3 p = Vector3.zero;

		if(m_MissionList != null) {
			for(int i = 0; i < m_MissionList.Count; i++) {

				// Bottom and top pieces are placed at the first and last floor positions, sharing
				// them with those floors' middle pieces.
				if(i == 0) {
					GameObject obj = GetTowerBottomObj();
					obj.transform.localPosition = p;
				}

				if(i == m_MissionList.Count - 1) {
					GameObject obj = GetTowerTopObj();
					obj.transform.localPosition = p;
				}

				bool bIsClear = false;
				bool bFirstNotClear = false;
				// Example with indexLast = 2: floors 0–2 are cleared, floor 3 is the first not
				// cleared, floors 4 and up are closed.
				if(i <= indexLast) {
					bIsClear = true;
				}
				if(i == indexLast + 1) {
					bFirstNotClear = true;
				}

				GameObject boxObj = GetTowerMiddleObj(i);
				boxObj.transform.localPosition = p;
				// Each floor is stacked 16 units above the previous one.
				p += new Vector3(0, TOWER_HEIGHT, 0);

				Animation anim = boxObj.GetComponent<Animation>();
				string aniClipNameCommon = string.Empty;
				string fxID = string.Empty;
				// Torches are stripped from every floor on each rebuild and then added back only
				// where a case below attaches them.
				ClearTowerFireTorchFX(boxObj);
				// With no pending reward, the next floor plays its opening at once and gets
				// torches, and the open portal effect is scheduled. With a pending reward it stays
				// closed until the reward popup plays the opening.
				if(bFirstNotClear) {
					if(m_isExistReward == false) {
						aniClipNameCommon = "opening";
						anim.GetClip(aniClipNameCommon).wrapMode = WrapMode.Clamp;
						fxID = "opening";
						m_openingTowerObj = boxObj;
						m_showOpenedFxTime = m_TowerOpenFXDelay;
						AttachTowerFireTorchFX(boxObj);
					}
					else {
						aniClipNameCommon = "closed";
						fxID = "closed";
					}
				}
				else if(bIsClear) {
					// The floor just cleared keeps its portal and torches while a reward is
					// pending; other cleared floors only play open, and their fxID stays empty so
					// AttachTowerFX just clears old effects.
					if(i == indexLast && m_isExistReward == true) {
						aniClipNameCommon = "open";
						fxID = "open";
						AttachTowerFireTorchFX(boxObj);
					}
					else {
						aniClipNameCommon = "open";
					}
				}
				else {
					aniClipNameCommon = "closed";
					fxID = "closed";
				}
				// Animation is played only when a clip was chosen; each branch above sets one.
				if(string.IsNullOrEmpty(aniClipNameCommon) == false) {
					anim.Play(aniClipNameCommon);
				}
				// "closed" and an empty fxID match no effect name in AttachTowerFX, so for those
				// floors this call only clears previous effects.
				AttachTowerFX(boxObj, m_MissionList[i].m_DarkLairElementalType, fxID, true);
			}


			// 나머지 Object들 안보이게 한다.
			for(int i = m_MissionList.Count; i < MaxStageItemCount; i++) {
				// Hides middle pieces for indices from the current mission count up to
				// MaxStageItemCount.
				string s = string.Format("{0}_{1}", NAME_TOWER_MIDDLE, i);
				Transform tf = m_towerScrollParentTf.transform.Find(s);
				if(tf != null) {
					tf.gameObject.SetActive(false);
				}
			}
		}
		else {
			// With no mission list, every tower piece is hidden.
			NGUITools.SetActiveChildren(m_towerScrollParentTf.gameObject, false);
		}
	}

	/// <summary>
	/// Adds one effect under the piece's fx_position child: the portal for "open" (chosen by
	/// element), the open burst for "opening", the close burst for "closing"; other ids add
	/// nothing. clearPrevFX false lets ShowOpenedFX add the portal alongside a running opening
	/// effect.
	/// </summary>
	private void AttachTowerFX(GameObject go, ElementalType elementalType, string fxID, bool clearPrevFX = true)
	{
		string fxName = string.Empty;
		if(fxID == "open") {
			fxName = "FX/FX_Prefab/Environment/" + PORTAL_FX_ELEMENTAL[(int)elementalType];
		}
		else if(fxID == "opening") {
			fxName = "FX/FX_Prefab/Environment/FX_Darklair_open_01";
		}
		else if(fxID == "closing") {
			fxName = "FX/FX_Prefab/Environment/FX_Darklair_close_01";
		}

		Transform parent = go.transform.Find("fx_position");
		if(clearPrevFX) {
			NGUITools.DestroyChildren(parent);
		}
		if(string.IsNullOrEmpty(fxName) == false) {
			GameObject pref = jRes.LoadData_FX<GameObject>(fxName);
			GameObject obj = GameObject.Instantiate<GameObject>(pref);
			GameUtility.ApplyLayer(obj, "Unit");
			obj.transform.parent = parent;
			obj.transform.localPosition = Vector3.zero;
			obj.transform.localScale = Vector3.one;
		}
	}

	private void AttachTowerFireTorchFX(GameObject go)
	{
		// Torches sit on two fixed mount points, left and right; one instance is created under
		// each.
		Transform[] firePointTfs =
		{
			go.transform.Find("fx_fire_pos_l"),
			go.transform.Find("fx_fire_pos_r"),
		};

		string fxName = "FX/FX_Prefab/Environment/FX_Darklair_EntranceFire01";
		GameObject pref = jRes.LoadData_FX<GameObject>(fxName);
		if(pref != null) {
			for(int i = 0; i < firePointTfs.Length; i++) {
				GameObject obj = GameObject.Instantiate<GameObject>(pref);
				GameUtility.ApplyLayer(obj, "Unit");
				obj.transform.parent = firePointTfs[i];
				obj.transform.localPosition = Vector3.zero;
				obj.transform.localScale = Vector3.one;
			}
		}
	}

	/// <summary>
	/// Removes torches by destroying everything under both mount points.
	/// </summary>
	private void ClearTowerFireTorchFX(GameObject go)
	{
		Transform[] firePointTfs =
		{
			go.transform.Find("fx_fire_pos_l"),
			go.transform.Find("fx_fire_pos_r"),
		};
		for(int i = 0; i < firePointTfs.Length; i++) {
			Transform parent = firePointTfs[i];
			NGUITools.DestroyChildren(parent);
		}
	}

	/// <summary>
	/// Fills one 2D list entry for a floor: the click handler carries the floor index as its
	/// parameter, the reward icon uses the "_open" variant when cleared, and the lock shows only
	/// when the floor is neither cleared nor selected.
	/// </summary>
	void SetStageScrollViewItem(Transform itemTf, int index, bool isClear, bool isSelected )
	{
		DarkLairMissionData misssionInfo = m_MissionList[index];
		
		UIButton button = itemTf.Find("BackGround").GetComponent<UIButton>();
		// EventDelegate.Set replaces the delegate list with this one, so the index parameter is
		// written into element 0.
		EventDelegate.Set(button.onClick, new EventDelegate(this, "OnClickStageBox"));
		button.onClick[0].parameters[0] = new EventDelegate.Parameter(index);
		
		UISprite icon = itemTf.Find("RewardIcon").GetComponent<UISprite>();
		if(!isClear)
			icon.spriteName = misssionInfo.m_RewardIcon;
		else
			icon.spriteName = misssionInfo.m_RewardIcon + "_open";

		string spriteName = string.Empty;

		UISprite elementalIcon = itemTf.Find("ElementalIconBox/ElementalIcon").GetComponent<UISprite>();
		if(misssionInfo.m_DarkLairElementalType != ElementalType.None) {
			spriteName = "icon_" + misssionInfo.m_DarkLairElementalType.ToString().ToLower();
			elementalIcon.spriteName = spriteName;
			elementalIcon.gameObject.SetActive(true);
		}
		else {
			elementalIcon.gameObject.SetActive(false);
		}

		GameObject openEffect = itemTf.Find("OpenEffect").gameObject;
		openEffect.SetActive(isSelected);

		GameObject lockIcon = itemTf.Find("Lock").gameObject;
		bool active = !isClear && !isSelected;
		lockIcon.SetActive(active);
	}


	/// <summary>
	/// Clamps into [0, Count - 1]. With 10 missions, 12 becomes 9 and -1 becomes 0; with an empty
	/// list the result is 0.
	/// </summary>
	int ClampStageIndex( int index ) 
	{
		if( m_MissionList.Count <= index )
			index = m_MissionList.Count - 1;
		
		if( index < 0 )
			index = 0;

		return index;
	}

	/// <summary>
	/// Keeps the scroll y between -(Count - 1) * 16 and -16. With 10 missions the range is [-144,
	/// -16].
	/// </summary>
	Vector3 ClampTowerScroll(Vector3 p)
	{
		float minY = -(m_MissionList.Count - 1) * TOWER_HEIGHT;
		if(p.y < minY) {
			p.y = minY;
		}
		float maxY = 0 - TOWER_HEIGHT;
		if(p.y > maxY) {
			p.y = maxY;
		}
		return p;
	}

	// 층(스테이지) 선택
	void OnClickStageBox( int index )
	{
		// Every selection path goes through this clamp, so m_selectFloorIndex stays inside the
		// mission list when it is not empty.
		index = ClampStageIndex(index);

		DarkLairMissionData mission = m_MissionList[index];
		
		GLog.Debug.Log( "OnClickStageBox, mission=" + mission.m_DarkLairMissionID );
		m_selectFloorIndex = index;
		// 스테이지 정보를 설정한다. 몬스터, 보상, ...
		SetInfoBox( mission );
	}

	// 스테이지 정보를 출력
	void SetInfoBox(DarkLairMissionData missionData)
	{
		Transform qinfoBox = null;
		
		// Each section lookup returns early when missing, so later sections of the panel are left
		// unchanged.
		qinfoBox = base.transform.Find( "InfoBox" );
		if( qinfoBox == null )
			return;
		
		Transform qInfoBoxTransform = qinfoBox;
		qinfoBox = qInfoBoxTransform.Find( "MissionNameBox" );
		if( qinfoBox == null )
			return;

		Transform qMissionNameBoxTransform = qinfoBox;

		// 다크로어 속성 (원소) 아이콘

		string spriteName = string.Empty;

		UISprite elementalIcon = qMissionNameBoxTransform.Find("ElementalIcon").GetComponent<UISprite>();
		if(missionData.m_DarkLairElementalType != ElementalType.None) {
			spriteName = "icon_elemental_" + missionData.m_DarkLairElementalType.ToString().ToLower();
			elementalIcon.spriteName = spriteName;
			elementalIcon.gameObject.SetActive(true);
		}
		else {
			elementalIcon.gameObject.SetActive(false);
		}

		// 다크로어 미션(층) 이름
		UILabel labelMissionName = qMissionNameBoxTransform.Find( "MissionName" ).GetComponent<UILabel>();
		labelMissionName.SetTextByLocalizedString( missionData.m_DarkLairMissionName );
		
		// 땅속 몇 층
		UILabel labelFloor = qMissionNameBoxTransform.Find( "Floor" ).GetComponent<UILabel>();
		// Floor numbers come from m_DarkLairFloor and are shown with an "F" suffix, for example 7
		// becomes "7F".
		labelFloor.text = string.Format("{0}F", missionData.m_DarkLairFloor);



		qinfoBox = qInfoBoxTransform.Find( "MonsterNameBox" );
		if( qinfoBox == null )
			return;

		Transform qMonsterNameBoxTransform = qinfoBox;
		// 몬스터 정보
		MonsterStat monsterStat = TableManager.instance.GetTable<ActorStatTable>().GetMonsterStat( missionData.m_MainMonID, missionData.m_MonsterLevel );
		// Monster name and species are filled only when the stat table has an entry for this
		// monster id and level.
		if( monsterStat != null )
		{
			// 주 등장 몬스터 이름
			UILabel labelMonsterName = qMonsterNameBoxTransform.Find( "MonsterType/MonsterName" ).GetComponent<UILabel>();
			labelMonsterName.SetTextByLocalizedString( monsterStat.monsterNameStringId );

			// 몬스터 종족  모습, 성격, ...
			UILabel labelMonsterType = qMonsterNameBoxTransform.Find( "MonsterType/Type" ).GetComponent<UILabel>();
			labelMonsterType.SetTextByLocalizedString( monsterStat.monsterSpecies.ToString() );

		}

		// 미션 설명
		qinfoBox = qInfoBoxTransform.Find( "MissionInfoBox" );
		if( qinfoBox == null )
			return;

		Transform qMissionInfoBoxTransform = qinfoBox;
		UILabel labelMissionDesc = qMissionInfoBoxTransform.Find( "Label" ).GetComponent<UILabel>();
		labelMissionDesc.SetTextByLocalizedString( missionData.m_DarkLairMissionDesc );


		// 보상 정보
		qinfoBox = qInfoBoxTransform.Find( "RewardBox" );
		if( qinfoBox == null )
			return;

		Transform qRewardBoxTransform = qinfoBox;
		UIScrollView uiScollView = qRewardBoxTransform.Find( "Scroll View" ).GetComponent<UIScrollView>();
		UIGrid uiGrid = qRewardBoxTransform.Find( "Scroll View/Grid" ).GetComponent<UIGrid>();
		// The reward grid is emptied on each selection before the new floor's rewards are added.
		uiGrid.DeleteAllChild();

		RewardData data = rewardTable.GetRewardData( missionData.m_DarkLairRewardID );
		if(data != null) {
			// A reward entry without equipment groups lists its fixed misc items; one with groups
			// lists the random reward set stored under the same reward id.
			if(data.equipGroupList.Count == 0) {
				SetRewardItem(uiGrid, data);
			} else {
				RandomItemInfo randomInfo = randomRewardTable.GetRandomRewardData(missionData.m_DarkLairRewardID);
				if(randomInfo != null) SetRewardItem(uiGrid, randomInfo);
			}
		}

		uiScollView.ResetPosition();

		// 보상 상자 아이콘
		UISprite rewardIcon = qRewardBoxTransform.Find( "RewardIcon" ).GetComponent<UISprite>();
		// m_DarkLairFloor is 1-based while indexLast is 0-based. With indexLast = 2, floors 1–3
		// show the open icon and floor 4 shows the closed icon.
		if( GetLastFloorIndex() < missionData.m_DarkLairFloor - 1 )
			rewardIcon.spriteName = missionData.m_RewardIcon;
		else
			rewardIcon.spriteName = missionData.m_RewardIcon + "_open";

		// 출발 버튼은 진행 가능한 스테이지만 활성화
		UIButton startButton = qInfoBoxTransform.Find( "ButtonStart" ).GetComponent<UIButton>();
		// Only the next floor can be started. With indexLast = 2, this holds only for
		// m_DarkLairFloor 4, that is index 3.
		if( GetLastFloorIndex() + 1 == missionData.m_DarkLairFloor - 1 )
			startButton.isEnabled = true;
		else
			startButton.isEnabled = false;

		UITexture monsterIllust = qInfoBoxTransform.Find( "MonsterIllust" ).GetComponent<UITexture>();
		monsterIllust.mainTexture = jRes.LoadData_UI<Texture>( "Textures/M4_Textures/UITextures/DarkLairBossImg/" + missionData.m_BossImgName );

	}


	/// <summary>
	/// Adds one misc item icon per id with its count label hidden, then repositions the grid.
	/// </summary>
	void SetRewardItem(UIGrid grid, RewardData info)
	{		
		for(int i = 0; i < info.etcItemIdList.Count; i++) {
			GameObject obj = NGUITools.AddChild(grid.gameObject, jRes.LoadData<GameObject>("UI/M4_UI/ItemUI/EtcIcon", "None"));
			ItemData data = new ItemData(info.etcItemIdList[i]);
			obj.GetComponent<UIEtcItemIcon>().UpdateItemData(data);
			obj.GetComponent<UIEtcItemIcon>().GetItemCountLabel().gameObject.SetActive(false);
		}

		grid.Reposition();
	}

	/// <summary>
	/// Adds icons in the order equipment, avatars, random parts, then misc items. Only the avatar
	/// icons get a drag forwarder added when missing.
	/// </summary>
	void SetRewardItem(UIGrid grid, RandomItemInfo info)
	{
		for(int i = 0; i < info.equipIdList.Count; i++) {
			GameObject obj = NGUITools.AddChild(grid.gameObject, jRes.LoadData<GameObject>("UI/M4_UI/ItemUI/EquipIcon", "None"));
			EquipData data = new EquipData(info.equipIdList[i]);
			obj.GetComponent<UIEquipIcon>().UpdateEquipData(data, IconDisplayType.RARITY);
		}

		for(int i = 0; i < info.avatarIdList.Count; i++) {
			GameObject obj = NGUITools.AddChild(grid.gameObject, jRes.LoadData<GameObject>("UI/M4_UI/ItemUI/AvatarIcon", "None"));
			AvatarData data = new AvatarData(info.avatarIdList[i]);
			obj.GetComponent<UIAvatarIcon>().UpdateAvatarData(data);

			if(obj.GetComponent<UIDragScrollView>() == null) // 부모 스크롤 뷰에 전달
			{				
				obj.AddComponent<UIDragScrollView>();
			}
		}

		for(int i = 0; i < info.randomItemList.Count; i++) {
			GameObject obj = NGUITools.AddChild(grid.gameObject, jRes.LoadData<GameObject>("UI/M4_UI/ItemUI/PartsIcon", "None"));
			obj.GetComponent<UIPartsIcon>().UpdatePartsData(info.randomItemList[i].equipParts, info.randomItemList[i].rank);
		}

		for(int i = 0; i < info.etcList.Count; i++) {
			GameObject obj = NGUITools.AddChild(grid.gameObject, jRes.LoadData<GameObject>("UI/M4_UI/ItemUI/EtcIcon", "None"));
			ItemData data = new ItemData(info.etcList[i]);
			obj.GetComponent<UIEtcItemIcon>().UpdateItemData(data);
			obj.GetComponent<UIEtcItemIcon>().GetItemCountLabel().gameObject.SetActive(false);
		}

		grid.Reposition();
	}
	
	//스테이지 정보에서 출발버튼
	//팀 세팅으로 이동
	public void OnGotoTeamSelecct()
	{
		// Start is refused when the inventory check for all item types fails.
		if(!StaticFunction.CheckInventoryRemain(ItemType.All))
			return;

		WindowTeam window = WindowManager.instance.GetWindow<WindowTeam>();
		// Passes the selected floor's mission to the team window, then hides the 3D tower so it
		// does not draw over the team screen.
		window.SetDarkLairTeamSelect(m_MissionList[m_selectFloorIndex]);
		window.SetWindowActive(true);
		SetPreviewCameraActive(false);
	}

	// 현재 다크로어 미션 인덱스(계단)
	int GetLastFloorIndex()
	{
		// Index of the highest cleared floor; the next playable floor is this plus one.
		int indexLast = QuestManager.instance.processDarkLairInfo.m_LastFloorIndex;
		return indexLast;
	}

	/// <summary>
	/// Disables the box button before the reveal so it cannot start a second sequence.
	/// </summary>
	private void OnClickRewardItemBox()
	{
		UIButton button = m_RewardItemBox.GetComponent<UIButton>();
		button.isEnabled = false;
		StartCoroutine(StartOpenBoxSequence());
	}

	/// <summary>
	/// Closes the reward popup. If the whole lair is cleared it leaves through the back path;
	/// otherwise it moves to the next floor and plays the floor-change effects.
	/// </summary>
	void OnCllickRewardPopup()
	{
		m_RewardUIObj.SetActive(false);

		if(QuestManager.instance.processDarkLairInfo != null && QuestManager.instance.processDarkLairInfo.IsClear()) {
			OnClickBackButton();
			return;
		}

		// The reward was for the floor at the last index, so the tower scrolls up one floor from
		// the current selection.
		int floorToMove = GetLastFloorIndex() + 1;
		StartScrollTowerToIndex(m_selectFloorIndex, floorToMove, false);

		OnClickStageBox(floorToMove);

		GameObject obj = null;
		Animation anim = null;

		

		// 타워가 열리는 Animation	

		obj = GetTowerMiddleObj(floorToMove);
		anim = obj.GetComponent<Animation>();
		// Clamp wrap mode holds the last frame, keeping the opened door shown after the clip ends.
		anim.GetClip("opening").wrapMode = WrapMode.Clamp;
		anim.Play("opening");
		AttachTowerFX(obj, m_MissionList[floorToMove].m_DarkLairElementalType, "opening", true);

		ClearTowerFireTorchFX(obj);
		AttachTowerFireTorchFX(obj);

		// Update adds the open portal on this floor after one second, layered on top of the
		// opening effect.
		m_openingTowerObj = obj;
		m_showOpenedFxTime = 1f;

		// 이전 층에 대한 Fx를 마지막 장면으로 설정
		obj = GetTowerMiddleObj(floorToMove - 1);

		// The floor just cleared gets the closing effect, which replaces its portal, and loses its
		// torches.
		m_closingTowerObj = obj;
		AttachTowerFX(m_closingTowerObj, m_MissionList[floorToMove - 1].m_DarkLairElementalType, "closing", true);
		ClearTowerFireTorchFX(obj);
	}

	/// <summary>
	/// Recomputes the next floor from the last cleared index rather than storing it, and adds its
	/// portal without clearing the opening effect.
	/// </summary>
	void ShowOpenedFX()
	{
		int floorToMove = GetLastFloorIndex() + 1;
		AttachTowerFX(m_openingTowerObj, m_MissionList[floorToMove].m_DarkLairElementalType, "open", false);
	}

	/// <summary>
	/// Shows the popup with an empty item grid and a clear announcement built from the lair title
	/// and the floor number (last index + 1), then waits for the item reveal to finish.
	/// </summary>
	IEnumerator StartOpenBoxSequence()
	{
		m_RewardPopup.SetActive(true);
		NGUITools.DestroyChildren(m_RewardItemGrid.transform);
		m_RewardItemGrid.Reposition();
		string strDesc = TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_DarkLair_ClearAnnounce");
		string darkLairTitle = TableManager.instance.GetTable<String2Table>().GetStringData(QuestManager.instance.processDarkLairInfo.m_OpenDarkLairSettingData.m_DarkLairTitleName);
		m_RewardDescLabel.SetTextTag("multiple combined: DarkLair_ClearAnnounce", strDesc, darkLairTitle, (GetLastFloorIndex() + 1));

		// Yielding the nested iterator runs UpdateRewardItem inside this coroutine, so the
		// sequence ends after the last item.
		yield return UpdateRewardItem();
	}

	/// <summary>
	/// Shows the reward layer with the popup and item box hidden, then starts the sequence that
	/// turns the popup on.
	/// </summary>
	void InitDarkLairReward()
	{
		m_RewardUIObj.SetActive(true);
		m_RewardPopup.SetActive(false);
		m_RewardItemBox.SetActive(false);
		StartCoroutine(StartOpenBoxSequence());
	}

	/// <summary>
	/// Reveals received rewards one icon at a time, half a second apart: equipment, then avatars,
	/// then misc items, each with a pickup effect drawn relative to the icon's texture.
	/// </summary>
	IEnumerator UpdateRewardItem()
	{
		// With no reward list the popup stays with only its description.
		if(QuestManager.instance.processQuestRecvItemData.IsNullRewardList)
			yield break;
		
		UIWidget targetWidget = null;
		int itemCount = 0;
		// 주운 장비
		List<EquipData> rewardEquipList = QuestManager.instance.processQuestRecvItemData.rewardEquipList;
		for(int i = 0; i < rewardEquipList.Count; i++) {
			// The running count across all three lists drives the scroll so the newest icon stays
			// in view.
			itemCount++;
			GameObject icon = StaticFunction.AddEquipIcon(m_RewardItemGrid.gameObject, rewardEquipList[i], IconDisplayType.RARITY);
			m_RewardItemGrid.Reposition();
			UpdateScrollViewPosition(itemCount);
			GameObject fxObj = NGUITools.AddChild(icon, jRes.LoadData_FX<GameObject>("FX/FX_Prefab/UI/Item_get_UI"));
			UI_EffectRenderQueue renderSort = fxObj.GetComponent<UI_EffectRenderQueue>();

			targetWidget = icon.transform.Find("IconItem").GetComponent<UITexture>();
			
			renderSort.targetWidget = targetWidget;
			fxObj.SetActive(true);

			yield return new WaitForSeconds(0.5f);
		}

		List<AvatarData> rewardAvatarList = QuestManager.instance.processQuestRecvItemData.rewardAvatarList;
		for(int i = 0; i < rewardAvatarList.Count; i++) {
			itemCount++;
			GameObject icon = StaticFunction.AddAvatarIcon(m_RewardItemGrid.gameObject, rewardAvatarList[i], IconDisplayType.RARITY);
			m_RewardItemGrid.Reposition();
			UpdateScrollViewPosition(itemCount);
			GameObject fxObj = NGUITools.AddChild(icon, jRes.LoadData_FX<GameObject>("FX/FX_Prefab/UI/Item_get_UI"));
			UI_EffectRenderQueue renderSort = fxObj.GetComponent<UI_EffectRenderQueue>();
			targetWidget = icon.transform.Find("IconItem").GetComponent<UITexture>();

			renderSort.targetWidget = targetWidget;
			fxObj.SetActive(true);

			yield return new WaitForSeconds(0.5f);
		}
		// 주운 기타 아이템
		List<JsonRewardItem> rewardItemList = QuestManager.instance.processQuestRecvItemData.rewardItemList;
		for(int i = 0; i < rewardItemList.Count; i++) {
			itemCount++;
			ItemData item = new ItemData(rewardItemList[i].ItemID, rewardItemList[i].ItemCount);
			GameObject icon = StaticFunction.AddEtcIcon(m_RewardItemGrid.gameObject, item, IconDisplayType.RARITY);
			// 기타 아이템 아이콘 획득
			NavigatorManager.Instance.AddNewEtcItem(rewardItemList[i].ItemID);
			// Each misc item id is also reported to the navigator as a new item.
			m_RewardItemGrid.Reposition();
			UpdateScrollViewPosition(itemCount);
			GameObject fxObj = NGUITools.AddChild(icon, jRes.LoadData_FX<GameObject>("FX/FX_Prefab/UI/Item_get_UI"));
			UI_EffectRenderQueue renderSort = fxObj.GetComponent<UI_EffectRenderQueue>();			
			targetWidget = icon.transform.Find("IconItem").GetComponent<UITexture>();
			
			renderSort.targetWidget = targetWidget;
			fxObj.SetActive(true);

			yield return new WaitForSeconds(0.5f);
		}
	}

	/// <summary>
	/// Keeps the newest reward icon visible, assuming each icon takes 180 units of width. No change
	/// is made while the user drags or before the panel exists.
	/// </summary>
	private void UpdateScrollViewPosition(int itemCount)
	{
		if(m_RewardItemSV.isDragging || m_RewardItemSV.panel == null) { return; }

		float addSize = 180f;
		float areaSize = 0f;

		areaSize = itemCount * addSize;

		// Example: 5 icons fill 900 units; with a 600-unit view and 4 units of softness the offset
		// is 304, so the panel clips from 304 and the scroll view moves to x = -304. When
		// everything fits, the view resets.
		if(areaSize > m_RewardItemSV.panel.GetViewSize().x) {
			float offsetX = areaSize - m_RewardItemSV.panel.GetViewSize().x + m_RewardItemSV.panel.clipSoftness.x;
			m_RewardItemSV.panel.clipOffset = new Vector3(offsetX, 0f);
			m_RewardItemSV.gameObject.transform.localPosition = new Vector3(offsetX * -1, m_RewardItemSV.transform.localPosition.y, 0);
		}
		else {
			m_RewardItemSV.ResetPosition();
		}
	}

	/// <summary>
	/// Moves the main layout blocks to orientation-specific positions scaled by the screen ratio,
	/// shows the portrait backdrop only in portrait, switches the preview camera, and resizes the
	/// reward backdrop.
	/// </summary>
	public void OnOrientationChanged()
	{
		if(RotationManager.Instance.isLandscape) {
			m_backgroundPortrait.SetActive(false);
			m_titleBoxObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-405, 327);
			m_drageBoxObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-267, -56);
			m_InfoBoxObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(175, 0);
			m_monsterIllustObj.transform.localPosition = new Vector3(22, -104);

		}
		else {
			m_backgroundPortrait.SetActive(true);
			m_backgroundPortrait.GetComponent<UITexture>().width = RotationManager.Instance.uirootWidth;
			m_titleBoxObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-112, 605);
			m_drageBoxObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0, 136);
			m_InfoBoxObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0, -170);
			m_monsterIllustObj.transform.localPosition = new Vector3(155, -104);
		}

		// Null checks are needed because this also runs from OnEnable, before the first
		// InitWindowDarkLairMission has looked these objects up.
		if(m_previewCameraObj != null) m_previewCameraObj.SetActive(RotationManager.Instance.isLandscape);
		if(m_previewCameraPotraitObj != null) m_previewCameraPotraitObj.SetActive(!RotationManager.Instance.isLandscape);

		// The backdrop exists only after first initialization; once it does, it is resized to the
		// new UI root size so it still covers the whole screen.
		if(m_RewardBackGround != null) {
			m_RewardBackGround.GetComponent<UISprite>().height = RotationManager.Instance.uirootHeight;
			m_RewardBackGround.GetComponent<UISprite>().width = RotationManager.Instance.uirootWidth;
			m_RewardBackGround.GetComponent<BoxCollider>().size = new Vector3(RotationManager.Instance.uirootWidth, RotationManager.Instance.uirootHeight);
		}
	}

}
