/*
 * Battle HUD for quest missions. Its screens and folders are resolved lazily: each property either
 * finds an existing child by path or calls LoadObject with a resource path, then caches the result
 * in a backing field so later reads reuse it. Awake must run first. It registers the static
 * instance, takes the UI camera, calls CalcScreenSize, attaches the scenario root, caches the
 * player data, and then calls ShowGameUI and InitGameUI. The fields further down hold widget
 * references and timing state that other parts of this partial class share.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using Ai;

public partial class MissionClearQuestHud : BattleHud
{
	/// <summary>
	/// Set only by the first Awake to run. Any later instance leaves it unchanged and is not marked
	/// DontDestroyOnLoad, but it still runs the rest of Awake.
	/// </summary>
	public static MissionClearQuestHud instance = null;
	
	private const string KEY_TARGET_CAMERA_STYLE	= "target_camera_style";
	private string stringRotationAuto				= string.Empty,
					 stringRotationLandscape		= string.Empty,
					 stringRotationPortraitLeft		= string.Empty,
					 stringRotationPortraitRight	= string.Empty;
	/// <summary>
	/// Shared by the comrade lookup, which clears it with Remove(0, Length) before each path.
	/// Without the clear, each slot's path would be appended to the previous one and Find would
	/// fail.
	/// </summary>
	private StringBuilder _tempStrBuilder			= new StringBuilder();
	private Transform _screenCharacterUi;
	private Transform _screenComradeUi;
	private Transform _screenRadarUi;
	private Transform _screenBossUi;
	private Transform _folderDamageUi;
	private Transform _folderDamageArmyUi;
	private Transform _folderImmuneUi;
	private Transform _folderDirectionArrowUi;
	private Transform _folderHitMeUi;
	private Transform _folderBubbleTextUi;
	private Transform _screenSliderUi;
	private Transform _screenFlashUi;
	private Transform _screenItemSlotUi;
	private Transform _screenAiUi;
	private Transform _screenRestartUi;
	private bool _ignoreRestartUI = false;
	private Transform _screenVillageMenuUi;
	private Transform _screenAutoUi;
	private Transform _screenRecodeUi;
	private Transform _screenWatchingRecover;
	private Transform _screenRotationUi;
	private Transform _screenOption;
	private Transform _screenShot;
	private Transform _screenView;
	private Transform _showTactics;
	private Transform _screenZoneCount;
	private Transform _screenZone;
	private Transform _screenHardModeBuff;
	private Transform _questMemberDialogUi;
	private Transform _screenComboUi;
	private Transform _screenKillUi;
	private Transform _screenBlindUi;
	private Transform _showMessageUi;
	private Transform _showMissionMsgUi;
	private Transform _screenMissionClearUi;
	private Transform _screenCutSceneTextUi;
	private Screen_PvpResult	_screenPvpResultWinUi;
	private Screen_PvpResult	_screenPvpResultLoseUi;
	private ScreenTraining		_screenTraining;
	private Transform _screenMission;
	private Transform _screenPVP;
	private Transform _monHp_TransformParent;
	private Transform _monPartsIndicator_TransformParent;
	private Transform _textBalloon_TransformParent;
	private Transform _screenPlayerName;
	private GameObject _screenEmoticonChatXYObj;
	private UILabel _screenShowMissionMsg;
    private Dictionary<string, GameObject> _emotionList = new Dictionary<string, GameObject>();
	private Transform _showChargingUi;
	
	public MissionClearQuestModeController missionClearQuestModeController
	{
		get;
		set;
	}

	public TutorialBattleModeController tutorialBattleModeController
	{
		get;
		set;
	}

	/// <summary>
	/// Each lazy property runs its lookup again whenever the cached field compares equal to null. A
	/// Unity object that was destroyed also compares equal to null, so a destroyed child is
	/// searched for again, and a missing child is searched for on every read.
	/// </summary>
	protected Transform screenCharacterUi {
		get {
			if (_screenCharacterUi == null) {
				_screenCharacterUi = transform.Find("Screen_Character_Status");
			}
			
			return _screenCharacterUi;
		}
	}
	
	/// <summary>
	/// On the first read this wires OnClicked and OnPressed on each team slot from 0 to
	/// MaxComradeCount - 1. With a count of 3 the paths are Show_Status/Team0/Bg_TeamStatus through
	/// Team2. If a slot path is missing, Find returns null and GetComponent throws.
	/// </summary>
	protected Transform screenComradeUi {
		get {
			if (_screenComradeUi == null) {
				_screenComradeUi = transform.Find("Screen_Team_Status");
	
				for (int i = 0; i < GameManager.instance.gameSetupTable.MaxComradeCount; i++) {
					_tempStrBuilder.Remove(0, _tempStrBuilder.Length);
					_tempStrBuilder.AppendFormat("Show_Status/Team{0}/Bg_TeamStatus", i);

					ButtonListener listener = _screenComradeUi.Find(_tempStrBuilder.ToString()).GetComponent<ButtonListener>();
					listener.OnClicked = OnClickedTeam;
					listener.OnPressed = OnPressedTeam;
				}
			}
			
			return _screenComradeUi;
		}
	}
	
	protected Transform screenRadarUi {
		get {
			if (_screenRadarUi == null) {
				_screenRadarUi = LoadObject("UI/ScreenUI/Screen_Radar");
			}
			
			return _screenRadarUi;
		}
	}

	protected Transform screenBossUi {
		get {
			if (_screenBossUi == null) {
				_screenBossUi = LoadObject("2D/ScreenUI/Screen_Boss_UI");
			}
			
			return _screenBossUi;
		}
	}

	protected Transform folderDamageUi {
		get {
			if (_folderDamageUi == null) {
				_folderDamageUi = LoadObject("UI/ScreenUI/Folder_Damage");
			}

			return _folderDamageUi;
		}
	}

	/// <summary>
	/// Loads the same Folder_Damage resource as folderDamageUi, then appends "_Army" to the loaded
	/// object's name so the two folders differ in the hierarchy. A loaded name N becomes N_Army.
	/// </summary>
	protected Transform folderDamageArmyUi {
		get {
			if (_folderDamageArmyUi == null) {
				_folderDamageArmyUi = LoadObject("UI/ScreenUI/Folder_Damage");
				_folderDamageArmyUi.gameObject.name = string.Format("{0}_Army", _folderDamageArmyUi.gameObject.name);
			}

			return _folderDamageArmyUi;
		}
	}

	/// <summary>
	/// A third copy of the Folder_Damage resource, renamed outright to Folder_Immune rather than
	/// suffixed.
	/// </summary>
	protected Transform folderImmuneUi {
		get {
			if (_folderImmuneUi == null) {
				_folderImmuneUi = LoadObject("UI/ScreenUI/Folder_Damage");
				_folderImmuneUi.gameObject.name = "Folder_Immune";
			}
			
			return _folderImmuneUi;
		}
	}

	protected Transform folderDirectionArrowUi {
		get {
			if (_folderDirectionArrowUi == null) {
				_folderDirectionArrowUi = LoadObject("UI/ScreenUI/Folder_DirectionArrow");
			}
			
			return _folderDirectionArrowUi;
		}
	}
	
	protected Transform folderHitMeUi {
		get {
			if (_folderHitMeUi == null) {
				_folderHitMeUi = LoadObject("UI/ScreenUI/Folder_HitMe");
			}
			
			return _folderHitMeUi;
		}
	}
	
	protected Transform folderBubbleTextUi
	{
		get
		{
			if (_folderBubbleTextUi == null) {
				_folderBubbleTextUi = LoadObject( "UI/ScreenUI/Folder_BubbleText" );
			}
			
			return _folderBubbleTextUi;
		}
	}

	public Transform screenSliderUi {
		get {
			if (_screenSliderUi == null) {
				_screenSliderUi = LoadObject("UI/ScreenUI/Screen_Slider");
			}
			
			return _screenSliderUi;
		}
	}

	public Transform screenFlashUi {
		get {
			if (_screenFlashUi == null) {
				_screenFlashUi = LoadObject("UI/ScreenUI/Screen_Flash");
			}
			
			return _screenFlashUi;
		}
	}

	protected Transform screenItemSlotUi {
		get {
			if (_screenItemSlotUi == null) {
				_screenItemSlotUi = transform.Find("Screen_ItemSlot");
			}

			return _screenItemSlotUi;
		}
	}

	protected Transform screenAiUi {
		get {
			if (_screenAiUi == null) {
				_screenAiUi = transform.Find("Screen_Tactics");
			}

			return _screenAiUi;
		}
	}

	/// <summary>
	/// Setup runs once, when the pause window is first loaded, but the key count below is refreshed
	/// on every read. Callers therefore always see the current adventurePoint value.
	/// </summary>
	public Transform screenRestartUi {
		get {
			if (_screenRestartUi == null) {
                _screenRestartUi = LoadObject("UI/M4_UI/WindowUI/WindowPause");

                UIGrid grid                 = _screenRestartUi.Find("Window/ButtonBox").GetComponent<UIGrid>();
                GameObject restartBtnObj    = _screenRestartUi.Find("Window/ButtonBox/BtnRestart").gameObject;
                GameObject restartOffBtnObj = _screenRestartUi.Find("Window/ButtonBox/BtnRestart_Off").gameObject;
                GameObject keyCountBoxObj   = _screenRestartUi.Find("Window/KeyCountBox").gameObject;

                // 가장 창구 스테이지는 키를 소비하지 않아야 하기 떄문에 별도 처리
                bool bLastStage = false;
                // bLastStage becomes true only when a quest is in progress, its chapter data is
                // found, that chapter has a nest quest, and the nest quest's id equals the current
                // quest's id. A null at any step leaves it false.
                if (QuestManager.instance.processQuestInfo != null)
                {
                    QuestTable.ChapterData chapterData = QuestManager.instance.GetCurrentChapterDataFromChapterID(QuestManager.instance.processQuestInfo.chapterID);
                    if (chapterData != null)
                    {
                        QuestInfo questInfoNest = chapterData.GetChapterNestQuestInfo();
                        if (questInfoNest != null && questInfoNest.questID == QuestManager.instance.processQuestInfo.questID)
                        {
                            bLastStage = true;
                        }
                    }
                }

                // All three objects are hidden first so that the switch only has to turn on the
                // combination for the current mode. Otherwise a state left over from the prefab
                // could stay visible.
                restartBtnObj.SetActive(false);
                restartOffBtnObj.SetActive(false);
                keyCountBoxObj.SetActive(false);

                // DarkLair, UserPVP and Training always get only the disabled restart button.
                // Every other mode gets the disabled button in simulation mode or on the last
                // stage, and otherwise gets the key count box plus the active restart button.
                switch (QuestManager.instance.GetMissionMode())
                {
                    case QuestManager.EMissionMode.DarkLair:
                    case QuestManager.EMissionMode.UserPVP:
                    case QuestManager.EMissionMode.Training:
                        restartOffBtnObj.SetActive(true);
                        break;

                    default:
                        if (GameTestProperty.bSimulationMode || bLastStage)
                        {
                            restartOffBtnObj.SetActive(true);
                        }
                        else
                        {
                            keyCountBoxObj.SetActive(true);
                            restartBtnObj.SetActive(true);
                        }
                        break;
                }

                // 키 시간표시 없음
                UILabel keyTimerLabel = keyCountBoxObj.transform.Find("TimerBox/Label_Time").GetComponent<UILabel>();
                keyTimerLabel.text = string.Empty;

                // Runs after the active set of buttons has changed, so that the grid lays out the
                // button box again for the buttons now shown.
                grid.Reposition();
			}

            UILabel keyCountLabel = _screenRestartUi.Find("Window/KeyCountBox/Count").GetComponent<UILabel>();
            // "N0" adds group separators and no decimals in the current culture. For example, 1234
            // shows as "1,234" under an English culture.
            keyCountLabel.text = GameManager.instance.playerData.adventurePoint.ToString("N0");

            // 최대치일 경우 남은 시간 표시 없음
            if( GameManager.instance.playerData.IsMaxAdventurePoint() )
            {
                UILabel keyTimerLabel = _screenRestartUi.transform.Find("Window/KeyCountBox/TimerBox/Label_Time").GetComponent<UILabel>();
                keyTimerLabel.text = string.Empty;
            }

			return _screenRestartUi;
		}
	}

	public Transform screenVillageMenuUi {
		get {
			if (_screenVillageMenuUi == null) {
				_screenVillageMenuUi = LoadObject("UI/ScreenUI/Screen_VilligeMenu");
			}

			return _screenVillageMenuUi;
		}
	}

	public Transform screenAutoUi {
		get {
			if (_screenAutoUi == null) {
				_screenAutoUi = transform.Find("Screen_Auto");
			}

			return _screenAutoUi;
		}
	}
	
	public Transform screenRecodeUi {
		get {
			if (_screenRecodeUi == null) {
				_screenRecodeUi = transform.Find("Screen_Recode");
			}
			
			return _screenRecodeUi;
		}
	}

	public Transform screenWatchingRecover {
		get {
			if (_screenWatchingRecover == null) {
				_screenWatchingRecover = transform.Find("Screen_WatchingRecover");
			}
			
			return _screenWatchingRecover;
		}
	}
	
	public Transform screenRotationUi {
		get {
			if (_screenRotationUi == null) {
				_screenRotationUi = transform.Find("Screen_Rotation");
			}

			return _screenRotationUi;
		}
	}

	public Transform screenOption {
		get {
			if (_screenOption == null) {
				_screenOption = transform.Find("Screen_Option");
			}

			return _screenOption;
		}
	}

	public Transform screenShot {
		get {
			if (_screenShot == null) {
				_screenShot = transform.Find("Screen_ScreenShot");
			}

			return _screenShot;
		}
	}

	private Transform screenView {
		get {
			if (_screenView == null) {
				_screenView = transform.Find("Screen_View");
			}
			
			return _screenView;
		}
	}

	public Transform showTactics {
		get {
			if (_showTactics == null) {
				_showTactics = transform.Find("Show_Tactics");
			}

			return _showTactics;
		}
	}

	public Transform screenZone {
		get {
			if (_screenZone == null) {
				_screenZone = transform.Find("Screen_Zone");
			}

			return _screenZone;
		}
	}

	public Transform screenHardModeBuff {
		get {
			if (_screenHardModeBuff == null) {
				_screenHardModeBuff = transform.Find("Screen_HardModeBuff");
			}

			return _screenHardModeBuff;
		}
	}

	public Transform questMemberDialogUi {
		get {
			if (_questMemberDialogUi == null) {
				_questMemberDialogUi = LoadObject("UI/PopupUI/Popup_TeamSelect");
			}
			
			return _questMemberDialogUi;
		}
	}

	public Transform screenComboUi {
		get {
			if (_screenComboUi == null) {
				_screenComboUi = LoadObject("UI/ScreenUI/Screen_Combo");

				// Called only once, right after the combo screen is loaded; later reads return the
				// cached transform without re-anchoring it.
				SetComboUiAnchor();
			}

			return _screenComboUi;
		}
	}

	public Transform screenKillUi {
		get {
			if (_screenKillUi == null) {
				_screenKillUi = LoadObject("UI/ScreenUI/Screen_Kill");
			}

			return _screenKillUi;
		}
	}
	
	public Transform screenBlindUi {
		get {
			if(_screenBlindUi == null) {
				_screenBlindUi = LoadObject("UI/ScreenUI/Screen_Blind");
			}
			
			return _screenBlindUi;
		}
	}

	public Transform showMessageUi {
		get {
			if (_showMessageUi == null) {
				_showMessageUi = LoadObject("UI/ShowUI/Show_Message");
			}

			return _showMessageUi;
		}
	}

	public Transform showMissionMsgUi {
		get {
			if (_showMissionMsgUi == null) {
				_showMissionMsgUi = LoadObject("UI/ShowUI/Show_MissionMsg");
			}

			return _showMissionMsgUi;
		}
	}

	public Transform screenMissionClearUi {
		get {
			if (_screenMissionClearUi == null) {
				_screenMissionClearUi = LoadObject("UI/ScreenUI/Screen_Clear");
			}

			return _screenMissionClearUi;
		}
	}

	public Transform screenCutSceneTextUi
	{
		get {
			if (_screenCutSceneTextUi == null) {
				_screenCutSceneTextUi = LoadObject("UI/M4_UI/WindowUI/WindowScenarioEffect");
			}
			
			return _screenCutSceneTextUi;
		}
	}

	public Screen_PvpResult	screenPvpResultWinUi
	{
		get
		{
			if (_screenPvpResultWinUi == null)
			{
				// The component is what gets cached, not the transform. If the loaded object lacks
				// Screen_PvpResult, the field stays null and every read loads the resource again.
				// The lose and training screens below behave the same way.
				_screenPvpResultWinUi = LoadObject("UI/ScreenUI/Screen_PvpResult_Win").GetComponent<Screen_PvpResult>();
			}

			return _screenPvpResultWinUi;
		}
	}

	public Screen_PvpResult screenPvpResultLoseUi
	{
		get
		{
			if (_screenPvpResultLoseUi == null)
			{
				_screenPvpResultLoseUi = LoadObject("UI/ScreenUI/Screen_PvpResult_Lose").GetComponent<Screen_PvpResult>();
			}

			return _screenPvpResultLoseUi;
		}
	}

	public ScreenTraining screenTraining
	{
		get
		{
			if (_screenTraining == null)
			{
				_screenTraining = LoadObject("UI/ScreenUI/Screen_Training").GetComponent<ScreenTraining>();
			}

			return _screenTraining;
		}
	}
	
	public Transform screenMission {
		get {
			if (_screenMission == null) {
				_screenMission = LoadObject("UI/ScreenUI/Screen_Mission");

				// Adds the protection HP prefab under the Defense_Hp child only when the mission
				// screen is first loaded, so repeated reads do not stack copies. The child is then
				// renamed to the prefab's own name instead of the name given at instantiation.
				GameObject prefab   = Resources.Load("UI/ShowUI/Show_MonHp_Protection", typeof(GameObject)) as GameObject;
				GameObject prefabUI = NGUITools.AddChild(_screenMission.Find("Defense_Hp").gameObject, prefab);
				prefabUI.name       = prefab.name;
			}
			
			return _screenMission;
		}
	}

	public Transform screenPVP {
		get {
			if (_screenPVP == null) {
				_screenPVP = LoadObject("UI/ScreenUI/Screen_PVP");
			}
			
			return _screenPVP;
		}
	}

	/// <summary>
	/// Creates an empty container on the UI layer as a child of the HUD. Its local position is half
	/// the UI root's width and height left and down from the HUD origin; with a 1280x720 root that
	/// is (-640, -360, 0). Local values are set after parenting, so they overwrite whatever the
	/// reparent produced. The parts indicator, text balloon and player name containers below follow
	/// the same steps.
	/// </summary>
	public Transform monHp_TransformParent {
		get {
			if (_monHp_TransformParent == null) {
				GameObject obj = new GameObject("HpBar");
				obj.layer = LayerMask.NameToLayer("UI");
				_monHp_TransformParent = obj.transform;
				_monHp_TransformParent.parent = transform;
				_monHp_TransformParent.localPosition = new Vector3((-RotationManager.Instance.uirootWidth * 0.5f), (-RotationManager.Instance.uirootHeight * 0.5f), 0);
				_monHp_TransformParent.localRotation = Quaternion.identity;
				_monHp_TransformParent.localScale = Vector3.one;
			}
			
			return _monHp_TransformParent;
		}
	}

	public Transform monPartsIndicator_TransformParent {
		get {
			if (_monPartsIndicator_TransformParent == null) {
				GameObject obj = new GameObject("PartsIndicator");
				obj.layer = LayerMask.NameToLayer("UI");
				_monPartsIndicator_TransformParent = obj.transform;
				_monPartsIndicator_TransformParent.parent = transform;
				_monPartsIndicator_TransformParent.localPosition = new Vector3((-RotationManager.Instance.uirootWidth * 0.5f), (-RotationManager.Instance.uirootHeight * 0.5f), 0f);
				_monPartsIndicator_TransformParent.localRotation = Quaternion.identity;
				_monPartsIndicator_TransformParent.localScale = Vector3.one;
			}
			
			return _monPartsIndicator_TransformParent;
		}
	}
	
	public Transform textBalloon_TransformParent {
		get {
			if (_textBalloon_TransformParent == null) {
				GameObject obj = new GameObject("TextBalloon");
				obj.layer = LayerMask.NameToLayer("UI");
				_textBalloon_TransformParent = obj.transform;
				_textBalloon_TransformParent.parent = transform;
				_textBalloon_TransformParent.localPosition = new Vector3((-RotationManager.Instance.uirootWidth * 0.5f), (-RotationManager.Instance.uirootHeight * 0.5f), 0);
				_textBalloon_TransformParent.localRotation = Quaternion.identity;
				_textBalloon_TransformParent.localScale = Vector3.one;
			}
			
			return _textBalloon_TransformParent;
		}
	}
	
	public Transform screenPlayerName {
		get {
			if (_screenPlayerName == null) {
				GameObject obj = new GameObject("PlayerName");
				obj.layer = LayerMask.NameToLayer("UI");
				_screenPlayerName = obj.transform;
				_screenPlayerName.parent = transform;
				_screenPlayerName.localPosition = new Vector3((-RotationManager.Instance.uirootWidth * 0.5f), (-RotationManager.Instance.uirootHeight * 0.5f), 0);
				_screenPlayerName.localRotation = Quaternion.identity;
				_screenPlayerName.localScale = Vector3.one;
			}
			
			return _screenPlayerName;
		}
	}

	private Transform _dropGoldTransform;
	/// <summary>
	/// Exposes only a getter. The transform must be assigned elsewhere in the class, and until then
	/// this returns null.
	/// </summary>
	public Transform dropGoldTransform {
		get {
			return _dropGoldTransform;
		}
	}
	private UILabel _dropGoldLabel;
	private TweenScale _dropGoldTS;
	private bool _dropGoldTS_isForward = true;
	/// <summary>
	/// Static, so the count is shared by all instances of the HUD and is kept across scene loads as
	/// long as the class stays loaded.
	/// </summary>
	private static int s_currentDropGold = 0;

	private Transform _dropItemTransform;
	public Transform dropItemTransform {
		get {
			return _dropItemTransform;
		}
	}
	private UILabel _dropItemLabel;
	private TweenScale _dropItemTS;
	private bool _dropItemTS_isForward = true;
	/// <summary>
	/// Static like s_currentDropGold, so it is likewise shared and kept across scene loads.
	/// </summary>
	private static int s_currentDropItem = 0;

	private GameObject _missionWaveObj;
	private UISprite _missionWaveStep;
	private UISprite _missionWaveMax;
	private GameObject _missionLastWaveObj;
	private UILabel _missionTimeElapsedLabel;
	private UILabel _missionTimeLimitLabel;
	private GameObject _missionFailedObj;
	private GameObject _missionFailedRewardObj;
	private UIGrid _missionFailedGrid;
	private UILabel _missionRevivalLabel;
	private UISlider _missionDefenseTargetHp;
	private GameObject _missionTypeDisplayEffectObject;

	public UILabel screenShowMissionMsg {
		get {
			if (_screenShowMissionMsg == null) {
				_screenShowMissionMsg = transform.Find(string.Empty).GetComponent<UILabel>();
			}
			
			return _screenShowMissionMsg;
		}
	}

	private PlayerData _playerData;

	public Transform showChargingUi {
		get {
			if (_showChargingUi == null) {
				_showChargingUi  = LoadObject("UI/ShowUI/Show_ChargeGauge");
			}
			
			return _showChargingUi;
		}
	}

	private bool _uiLoaded = false;
	/// <summary>
	/// Read-only from outside; only code inside this class can change _uiLoaded, which starts as
	/// false.
	/// </summary>
	public bool uiLoaded {
		get {
			return _uiLoaded;
		}
	}

	/// <summary>
	/// Assigned once in Awake from the Camera2D child; null until Awake has run.
	/// </summary>
	public UICamera uiCamera { get; private set; }
	private bool	_dontShowGameUI = false;

	private int _timeId { get; set; }
	public bool isLeftHand { get; private set; }
	public bool isTimeAttackRankType { get; private set; }
	public bool showBossHPBar { get; private set; }
	
	/// <summary>
	/// The order matters: the camera must be fetched before the scenario root is attached, because
	/// InitCamera receives its Camera component. The player data is cached before ShowGameUI and
	/// InitGameUI are called.
	/// </summary>
	private void Awake()
	{
		if (instance == null)
		{
			instance = this;
			DontDestroyOnLoad(gameObject);
		}
		
		// Requires a child named Camera2D that carries a UICamera. If it is missing, Awake throws
		// here, before any later setup runs.
		uiCamera        = transform.Find("Camera2D").GetComponent<UICamera>();
		Camera cam      = uiCamera.GetComponent<Camera>();
		
		CalcScreenSize();
		
		// 연출용
		GameObject prefab = jRes.LoadData<GameObject>("UI/UIScenarioRoot", "None");
		// The scenario root is optional. If LoadData returns null, the HUD skips it and InitCamera
		// is never called.
		if(prefab != null)
		{
			GameObject obj = GameObject.Instantiate(prefab) as GameObject;
			if(obj != null)
			{
				obj.name = prefab.name;
				// The object is reparented under the HUD and then reset to zero position and unit
				// scale, so it sits at the HUD origin whatever its world transform was at
				// instantiation.
				obj.transform.parent = transform;
				obj.transform.localPosition = Vector3.zero;
				obj.transform.localScale = Vector3.one;
				
				ScenarioUIMgr.Instance.InitCamera(cam);
			}
		}
		
		_playerData = GameManager.instance.playerData;
		
		// ShowGameUI runs before InitGameUI, with the arguments true and false.
		ShowGameUI(true, false);
		InitGameUI();
	}

	private float _buttonAlpha     = 1f;

	private float m_fLateTime = 0.0f;

	private bool m_bIgnoreChangeFatalSkillButton = false;
	
	//for 4shot =========
	GameObject _screenView0Obj = null;
	GameObject _screenView1Obj = null;
	GameObject _screenView2Obj = null;
	//===================
	
	GameObject _missionPVPCountObj = null;
	UISprite _missionPVPCountSprite = null;
	GameObject _missionPVPStartObj = null;
	UILabel _missionPVPTimeLimitLabel = null;
	
	private Transform _folderLockOnUi;
	private UILabel _lockOncLabel;
	private UIGrid _lockOnBuffGrid;
	
	UISprite _classIcon = null;
	private GameObject _autoNormal;
	private GameObject _autoActive;
	private GameObject _rotationUnlock;
	private GameObject _rotationLock;
	
	private UISlider _staminaBar;
	private UISlider _staminaBarEffect;
	private GameObject _staminaBarWarnning;
	private float _staminaTargetValue;
	private float _staminaRegenRate;
	private float _staminaGenTime;
	private UISlider _hpBar;
	private UISlider _hpBarEffect;
	private GameObject _hpBarWarnning;
	private UILabel _hpLabel;
	private float _hpTargetValue;
	private float _hpRegenRate;
	private float _hpGenTime;
	private UISprite _classSymbolNormal;
	private UISprite _classSymbolHit;
	private UISprite _classSymbolWarning;
	private UISprite _classSymbolDie;
	private UILabel _classLevel;
	private UISlider _fatalSkillBar;
	private int _lastSpecialKeySkillId = 0;
	private int _lastAttackKeySkillId = 0;
	private float _lastSpecialKeyEffectShowTime = 0.0f;
	private float _lastAttackKeyEffectShowTime = 0.0f;
	private float _fatalSkillBarOffset = 0.0f;
	/// <summary>
	/// One effect object per CharacterKeyType; a key can map to only one effect at a time.
	/// </summary>
	private Dictionary<CharacterKeyType, GameObject> _fatalSkillEffectList = new Dictionary<CharacterKeyType, GameObject>();
	private List<GameObject> _fatalSkillWaitList = new List<GameObject>();
	
	public bool refreshBuffIcon = false;
	private UIGrid _buffGrid;
	private GameBuffDetail _buffDetail;
	private GameObject _commandViewObject;
	private UILabel _commandViewSkillNameLabel;
	private GameObject[] _commandViewItemObjects;
	private UISprite[] _commandViewIconSprites;
	private UISprite[] _commandViewArrowSprites;
	
	private const int COMMANDVIEW_ITEM_COUNT	= 9;
	private const int POTION_SLOT_COUNT			= 2;
	
	private UISprite _blindSprite;
	private float _blindAlpha = 0.0f;
	private float _missionFailedBlindAlpha = 0.0f;
	
	private ShowMessage _showMessage;
	private ShowMissionMsg _showMissionMsg;
	
	private List<GameDirectionArrow> _directionArrowList = new List<GameDirectionArrow>();
	private List<Actor> _pawnList = new List<Actor>();
	private List<GameBubbleText> _bubbleTextList = new List<GameBubbleText>();
	private Dictionary<int, GameMonsterHp> _monsterHpBarList = new Dictionary<int, GameMonsterHp>();
	/// <summary>
	/// One chat box per PlayerKeyType, so a second balloon for the same key would have to replace
	/// the existing entry rather than add to it.
	/// </summary>
	private Dictionary<PlayerKeyType, ChatBox> _textBallonList = new Dictionary<PlayerKeyType, ChatBox>();
	private Dictionary<int, GameArmyHp> _armyHpBarList = new Dictionary<int, GameArmyHp>();

	private List<MonsterPartsIndicatorInfo> _monsterPartsIndicatorList = new List<MonsterPartsIndicatorInfo>();
	private List<UISlider> _itemSlotBlindSliderList = new List<UISlider>();
	private List<UILabel> _itemSlotBlindLabelList = new List<UILabel>();
	private List<UIEtcItemIcon> _itemSlotEtcItemIconList = new List<UIEtcItemIcon>();
	
	//team ui -------------------------------------

	private ComradeUi[] _comradeList;
	private ActorController _bossController;
	private Vector3 _teamDragLimit = new Vector3(-124, 0, 0);
	private float _teamDragDelta = 0f;
	private Camera _camera;

	//random ai -----------------------------------
	
	private Ai.AiType currentAiType;
	private float changeAiTypeTimeGap = 0.0f;
	private float prevDefenseTargetHpRatio = 1f;

	//boss monster hp -----------------------------
	
	private GameMonsterHp _bossMonsterHpBar;
	private UIGrid _bossBuffGrid;
	private GameBuffDetail _bossBuffDetail;

	//battle potion -------------------------------
	
	private bool _initializedBattlePotion = false;
		
	// 골드 표시 관련
	private bool m_bUpdateGold = false;
	/// <summary>
	/// Static float kept separately from the integer s_currentDropGold; like that field it is
	/// shared across instances.
	/// </summary>
	private static float s_displayDropGold = 0f;

	// 차지 게이지
	private UISlider _chargingSlider;
	private GameObject _chargingEffectObject;

	// PvP 

	private Dictionary<PlayerActor, Transform> _playerNameList = new Dictionary<PlayerActor, Transform>();

	// 디펜스 대상
	private ActorController _defenseTargetController = null;

	/// <summary>
	/// Starts false by default, as do the emotion flags below.
	/// </summary>
	private bool _ghostMode;
	
	private bool _bShowMyEmotion = false;
	private bool _bShowTeamEmotion = false;
	
	/// <summary>
	/// Starts at zero.
	/// </summary>
	private float _checkEmoticonShowTime = 0f;
}
