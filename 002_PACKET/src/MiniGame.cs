/*
 * Runs a timed tap-to-attack minigame. Start builds the minigame prefab, step rows and warrior,
 * plays a countdown, then starts CrtCreateMonster, which spawns the _monsterSpawnData entries one
 * stage at a time. Update counts down the time limit, keeps the target marker on the first live
 * monster and turns taps into attacks. Unit callbacks such as MonsterDieStart, MonsterNeverDie and
 * ShowDamage feed kills, cleared steps and the combo back into shared fields. Clearing the last
 * entry or running out of time calls CompleteMiniGame, and only a successful server reply starts
 * the result screen, whose OK button raises OnMiniGameFinished and fades out.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class MiniGame : MonoBehaviour
{
    /// <summary>
    /// When true, Start waits for the UI bundle through ABDownloader and InstantiateAndAddTo loads
    /// through jRes.LoadData_UI; when false, it uses Resources.Load with the same path.
    /// </summary>
    public bool USEBUNDLE = true;

    /// <summary>
    /// One spawn group: totalCount units of unitType, with spawnGapTime seconds between the extra
    /// units of the group. spawnedCount is the only settable member and records progress through
    /// the group.
    /// </summary>
    public class MGSpawnData
    {
        public MGSpawnData(MGUnitType eUnitType, int nTotalCount, float fSpawnGapTime)
        {
            unitType = eUnitType;
            totalCount = nTotalCount;
            spawnGapTime = fSpawnGapTime;
            spawnedCount = 0;
        }

        public MGUnitType unitType { get; private set; }
        public int totalCount { get; private set; }
        public float spawnGapTime { get; private set; }
        public int spawnedCount { get; set; }
    }

    /// <summary>
    /// Set in Awake by a scene search, so it holds the first MiniGame found, not necessarily this
    /// component; the getter only logs a warning and still returns null when none was found.
    /// </summary>
    private static MiniGame s_instance;
    public static MiniGame Instance
    {
        get
        {
            if (null == s_instance)
            {
                GLog.Debug.LogWarning("Failed To Find MiniGame Instance");
            }
            return s_instance;
        }
    }

    // 외부에 열려 있음 - 클리어에 성공했는지 여부를 가져갈 수 있다.
    public bool isClear { get { return _isClear; } }

    /// <summary>
    /// Seconds CrtMiniGameFinish waits after starting its one-second fade to black.
    /// </summary>
    public const float MINIGAME_FINISH_FADE_DELAY = 1.5f;

	// Objects
    private GameObject _goMiniGame = null;                          // 미니게임 루트
    private Camera _mgCamera = null;
    /// <summary>
    /// Read back from the scene camera in Start; OnOrientationChanged applies this field of view on
    /// every orientation change.
    /// </summary>
    private float _mgFOVLandscape = 30f;
	private GameObject _goObjectList = null;						// 인/아군 유닛들 루트
    private GameObject _goEffectList = null;                        // 이펙트 루트
    private MGSoundStorage _soundStorage = null;
	/// <summary>
	/// Prefab cache for InstantiateAndAddTo, keyed by resource name only.
	/// </summary>
	private Dictionary<string, UnityEngine.Object> _dicPrefab = new Dictionary<string, UnityEngine.Object>();	

	// Game
    private MGUnitBase _mgPlayer = null;	                        // 미니게임 유닛 (때리는 놈)
    private MGSpawnData _currentSpawnData = null;                   // 현재 스폰되는 인/아군 유닛들의 스폰 데이터
	/// <summary>
	/// Kills within the current spawn group; reset when a new group starts and compared with its
	/// totalCount in MonsterDieStart.
	/// </summary>
	private int _currentSpawnedKill;								// 현재 스폰된 몬스터 중 죽인 수
    /// <summary>
    /// Accumulates scaled time since the last attack; a tap counts only once this reaches
    /// _touchTimeGap, so attacks are limited to one per 0.05 seconds of game time.
    /// </summary>
    private float _touchTime = 0f;                                  // 연타 쿨타임을 위한 변수
	private float _touchTimeGap = 0.05f;							// 연타하는 간격
	private float _currentTime = 0f;                                // 게임 타이머를 위한 변수
    private float _gameTimeLimit = 120f;                            // 게임 타이머 제한 시간 120초 = 2분
    /// <summary>
    /// Cleared when a unit of the last entry dies; CrtCreateMonster stops looping and skips
    /// enabling touch once it is false.
    /// </summary>
    private bool _createMonster = false;                            // 외부에서 몬스터 스폰을 컨트롤하기 위한 변수
    private bool _allowTouch = false;                               // 터치를 허용할지 안할지 결정하는 변수
	private int _monsterCreateIndex = 0;							// 현재 스폰된 몬스터 수
    private bool _timeOver = false;                                 // 타임 오버 여부
    private bool _isClear = false;                                  // 미니게임 클리어 여부
    private bool _downloadCompleted = false;                        // 리소스 다운로드 완료 여부
    /// <summary>
    /// Set once CompleteMiniGame runs; it freezes the timer, blocks taps and keeps later clear or
    /// timeout events from sending a second completion request.
    /// </summary>
    private bool _showResult = false;

    /// <summary>
    /// Invoked from CrtMiniGameFinish when the player confirms the result, before the closing fade
    /// starts.
    /// </summary>
    public delegate void MiniGameFinished();
    public MiniGameFinished OnMiniGameFinished;

    // UI
    private int _screenWidth = 0;
    private int _screenHeight = 0;
    /// <summary>
    /// UI units per screen pixel, from CalcScreenSize; used to map camera screen points onto the 2D
    /// UI root, whose origin is the screen centre.
    /// </summary>
    private float _widthRatio = 0f;
    private float _heightRatio = 0f;
    private GameObject _go2DRoot = null;                            // 2D UI 루트
	private GameObject _goFade = null;								// 시작과 끝냘을 알리는 fade 판
	private GameObject _goMonsterHpBar = null;						// 몬스터 hp 게이지
    private UISprite _monsterHpSprite = null;                       // 몬스터 hp 게이지 그려지는거
    private GameObject _goStart = null;                             // 미니게임 시작을 알리는 팝업
    private GameObject _goMonsterGrade = null;                      // 현재까지 잡은 몬스터들 리스트
    private GameObject _goStage = null;                             // 다음 몬스터 등장 팝업
    private GameObject _goTimer = null;                             // 게임 타이머
    private GameObject _goEncounter = null;                         // 유닛 조우 팝업
	private GameObject _goPartsBreak = null;						// 몬스터 부위 파괴시 효과
	private GameObject _goTarget = null;							// 타겟 UI
	private GameObject _goResultClear = null;						// 클리어 리절트
	private GameObject _goResultFail = null;						// 실패 리절트
    private UILabel _lblTimer = null;                               // 1분 30초 등 남은 시간을 보여줄 라벨
	/// <summary>
	/// Reward per step, filled from the setting table in dictionary enumeration order; the clear
	/// result sums the first _currentCompleteStep entries.
	/// </summary>
	private List<int> _completeStepRewards;							// 리절트에서 보여줄 단계별 보상 (계단형)
	private List<GameObject> _minigameStepList;						// 단계별로 표시되는 UI(단계와 보상 표시함)
	private string _completeStepName = "MinigameStep";				// 단계별 보상 UI 이름
	/// <summary>
	/// Number of cleared steps, never above the number of step rows; it is both the reward-sum
	/// length and the success flag sent to the server.
	/// </summary>
	private int _currentCompleteStep = 0;							// 현재 완료된 단계
    private int _ComboCount = 0;       // 몇 연속 공격하는지
    private float _ComboTime = 0f;     // 최근에 공격한 시간(콤보 깨지는 시간 체크용)
    private Transform _ComboRoot = null;     // 콤보 UI 루트 (콤보 UI는 InGameMain에 있는걸 그대로 사용하지만 이전 연출 제거하고 EffectBox 오브젝트 생성)
    private Transform _ComboEffect = null;     // 콤보 이펙트
    private UISprite _Num1 = null; // 1의 자리
    private UISprite _Num2 = null; // 10의 자리
    private UISprite _Num3 = null; // 100의 자리
    private UISprite _Num4 = null; // 1000의 자리
    private UISprite _ComboString = null; // 'Combo' 스트링
    /// <summary>
    /// Current alpha of the combo sprites; UpdateComboTime lowers it after three seconds without a
    /// hit.
    /// </summary>
    private float _ComboAlpha = 0f;

	// 몬스터
    private List<MGUnitMonster> _currentMonsterList = new List<MGUnitMonster>();
    /// <summary>
    /// Spawned in array order, one entry per stage. The last entry's unit type is what counts as
    /// clearing the game in MonsterDieStart and MonsterNeverDie, and the stage popup has labels for
    /// at most five entries.
    /// </summary>
    private MGSpawnData[] _monsterSpawnData = new MGSpawnData[]
    {
		new MGSpawnData(MGUnitType.CrazyDugRedStone, 1, 0f),
        new MGSpawnData(MGUnitType.GoblinTreasure, 1, 0f),
        new MGSpawnData(MGUnitType.TyphoonKim, 1, 0f),
        new MGSpawnData(MGUnitType.GrizzlyWhite, 1, 0f),
    };
    /// <summary>
    /// The monster, effect and UI pools all reuse an inactive object whose name matches the
    /// resource name it was given on creation.
    /// </summary>
    private List<MGUnitMonster> _monsterPool = new List<MGUnitMonster>();

    // 이펙트
    private List<GameObject> _effectPool = new List<GameObject>();

    // UI
    private List<GameObject> _uiPool = new List<GameObject>();

    // Sound - 각종 사운드는 MGSoundStorage에서 관리
    
    // Resource, Code Get Path
    Dictionary<Camera, CameraClearFlags> _OldCameraFlag = new Dictionary<Camera, CameraClearFlags>();
	// Effect Get Name
    string _effectNameArrow = "mg_arrow";
	string _effectNameArrowEmit = "mg_arrow_emit";
    string _effectNameArrowHit = "mg_arrow_hit";
    string _effectNameGoblinHit = "mg_goblin_hit";
    string _effectNameDeath = "mg_death";
    string _effectNameWarrior01 = "mg_eff_warrior_01";
    string _effectNamePartsBreak = "mg_eff_partsbreak";
    /// <summary>
    /// Offsets in the warrior's local frame where the sword and goblin hit effects appear, each
    /// later jittered by up to 0.3 units.
    /// </summary>
    Vector3 _effPosSwordHit = new Vector3(0.89f, 1.84f, 2.53f);
    Vector3 _effPosGoblinHit = new Vector3(1.8f, 4f, 0f);
    // UI Get Name
    string _uiNameDamage = "mg_show_damage";

    void Awake()
    {
        GLog.Debug.Log("[MiniGame] Awake");

        s_instance = FindObjectOfType(typeof(MiniGame)) as MiniGame;
    }

    /// <summary>
    /// Runs as a coroutine. After the optional bundle wait and setup, the one-second fade is
    /// followed by about 3.3 seconds of countdown before spawning starts, and 0.7 seconds more
    /// before the grade list and timer fade in.
    /// </summary>
    IEnumerator Start()
    {
        // Orientation Manager
        if (null == RotationManager.Instance)
        {
            gameObject.AddComponent<RotationManager>();
        }

        // BGM
        if (null != GameManager.instance)
        {
            SoundManager.instance.PlayBGMMinigame();
        }

        
		RenderSettings.ambientLight = new Color(173f / 255f, 178f / 255f, 198f / 255f, 1f);
		RenderSettings.ambientIntensity = 0.45f;

        MiniGameSettingTable table = new MiniGameSettingTable();
        table.LoadTable();
        Dictionary<int, MiniGameSettingData> minigameSettingList = table.minigameSettingList;
		_completeStepRewards = new List<int>();
		// Rewards are taken in the dictionary's enumeration order, which also fixes the order of
		// the step rows below.
		foreach (var step in minigameSettingList) {
			_completeStepRewards.Add(step.Value.Value);
		}

        if (USEBUNDLE)
        {
                // Start does not instantiate any prefab until this bundle load finishes.
                yield return ABDownloader.Instance.LoadBundleAsync("ui_prologue.unity3d", false);
        }


        // Every camera present before the minigame loads is switched to depth-only clearing, and
        // its old flag is recorded for RestoreCameraClearFlag. The minigame's own Camera3D is
        // created afterwards, so it is not in the record.
        Camera[] cam = FindObjectsOfType<Camera>();
        for(int i=0 ; i< cam.Length; i++)
        {
            _OldCameraFlag.Add(cam[i], cam[i].clearFlags);
            cam[i].clearFlags = CameraClearFlags.Depth;
        }

        // MiniGame
        _goMiniGame = InstantiateAndAddTo("MiniGame/", "MiniGame", null);
        _mgCamera = _goMiniGame.transform.FindChild("Camera3D").GetComponent<Camera>();
        _mgFOVLandscape = _mgCamera.fieldOfView;
		_goObjectList = _goMiniGame.transform.FindChild("ObjectList").gameObject;
        _goEffectList = _goMiniGame.transform.FindChild("EffectList").gameObject;
        _soundStorage = _goMiniGame.GetComponent<MGSoundStorage>();
        _go2DRoot = _goMiniGame.transform.FindChild("2DRoot").gameObject;
        _goFade = _go2DRoot.transform.FindChild("Fade").gameObject;
        _goMonsterHpBar = _go2DRoot.transform.FindChild("MonsterHpBar").gameObject;
        _monsterHpSprite = _goMonsterHpBar.transform.FindChild("Gauge_Hp/Front").GetComponent<UISprite>();
        Active(_goMonsterHpBar, false);
        // Needs _go2DRoot and its UIRoot, so it must follow that lookup.
        CalcScreenSize();
        _goStart = _go2DRoot.transform.FindChild("Start").gameObject;
        Active(_goStart, false);
        _goStage = _go2DRoot.transform.FindChild("Stage").gameObject;
        Active(_goStage, false);
        _goTimer = _go2DRoot.transform.FindChild("Timer").gameObject;
        _lblTimer = _goTimer.transform.Find("Label").GetComponent<UILabel>();
        Active(_goTimer, false);
        _goEncounter = _go2DRoot.transform.FindChild("Screen_Encounter").gameObject;
        Active(_goEncounter, false);
        _goTarget = _go2DRoot.transform.FindChild("Target").gameObject;
        Active(_goTarget, false);
        _goMonsterGrade = _go2DRoot.transform.FindChild("MonsterGrade").gameObject;
        Active(_goMonsterGrade, false);
        _goResultClear = _go2DRoot.transform.FindChild("Result_Clear").gameObject;
        Active(_goResultClear, false);
        _goResultFail = _go2DRoot.transform.FindChild("Result_Fail").gameObject;
        Active(_goResultFail, false);
        _goPartsBreak = _go2DRoot.transform.FindChild("Show_PartsBreak").gameObject;
        Active(_goPartsBreak, false);
        // Combo
        RefreshComboUI();

        // Monster Grade
        GameObject prefab = _goMonsterGrade.transform.FindChild(_completeStepName).gameObject;
		// 혹시 모르니 다 삭제하자.
		for (int i = 0; i < _goMonsterGrade.transform.childCount; i++) {
			// Removes every child except the template row and BackGround; Destroy takes effect at
			// the end of the frame, after this loop has finished indexing.
			if (prefab != _goMonsterGrade.transform.GetChild(i).gameObject && "BackGround" != _goMonsterGrade.transform.GetChild(i).gameObject.name) {
				Destroy(_goMonsterGrade.transform.GetChild(i).gameObject);
			}
		}
        // Subscribed here and removed in OnDestroy. The immediate call lays out the HUD for the
        // current orientation and needs _ComboRoot, which RefreshComboUI has just set.
        RotationManager.Instance.OnOrientationChanged += OnOrientationChanged;
        OnOrientationChanged();

		// ptotype!!
		_minigameStepList = new List<GameObject>();
		// Step rows are built only when there are at least two rewards; the first row reuses the
		// template and the rest are clones of it.
		if (1 < _completeStepRewards.Count) {
			for (int i = 0; i < _completeStepRewards.Count; i++) {
				GameObject go;
				if (0 < i) {
					go = (GameObject)Instantiate(prefab);
				} else {
					go = prefab;
				}
                go.name = _completeStepName + i.ToString();
                go.transform.parent = _goMonsterGrade.transform;
				go.transform.localScale = Vector3.one;
				// Rows are 100 units apart and centred on zero: with four rewards, i = 0..3 gives
				// y = 150, 50, -50, -150.
				go.transform.localPosition = new Vector3(-54.5f, -(i * 100) + (100 * (_completeStepRewards.Count - 1) * 0.5f), 0f);
				_minigameStepList.Add(go);
			}
		}

        // When the string table is not loaded it is added, but st stays null for this pass, so the
        // rows get the hard-coded format strings below.
        String2Table st = TableManager.instance.GetTable<String2Table>();
        if (st == null)        
            TableManager.instance.AddTable<String2Table>();

		for (int i = 0; i < _minigameStepList.Count; i++) {
			// 일단 끄고 시작
			_minigameStepList[i].transform.FindChild("Clear").gameObject.SetActive(false);
            if (st != null)
            {
                _minigameStepList[i].transform.FindChild("StepLabel").GetComponent<UILabel>().text = string.Format(st.GetStringData("GameUI_Common_Phase"), (i + 1));
                _minigameStepList[i].transform.FindChild("RewardCount").GetComponent<UILabel>().text = string.Format(st.GetStringData("GameUI_Common_Count"), _completeStepRewards[i].ToString());
            }
            else 
            {
                _minigameStepList[i].transform.FindChild("StepLabel").GetComponent<UILabel>().text = string.Format("{0}段階", (i+1));
                _minigameStepList[i].transform.FindChild("RewardCount").GetComponent<UILabel>().text = string.Format("{0}個", _completeStepRewards[i].ToString());
            }
		}
		// The background grows with the rows: four rows give 4 * 100 + 20 = 420.
		_goMonsterGrade.transform.Find("BackGround").GetComponent<UISprite>().height = (_minigameStepList.Count * 100) + 20;

        // 모의 전사 등장
        MGUnitType unitTypeWarrior = MGUnitType.Warrior;
        // The warrior prefab name is mg_ plus the lower-cased unit type, the same rule GetMonster
        // uses, and its behaviour component is added at runtime.
        _mgPlayer = InstantiateAndAddTo("MiniGame/", "mg_" + unitTypeWarrior.ToString().ToLower(), _goObjectList).AddComponent<MGUnitWarrior>();
        _mgPlayer.Initialize(unitTypeWarrior);
		// Default pose; Update returns the warrior to it whenever the target is not one of the
		// listed arm parts.
		_mgPlayer.transform.localPosition = new Vector3(-1.8f, 0f, 0f);
		_mgPlayer.transform.localEulerAngles = Vector3.zero;

		// Fade Out
		StartTweenAlpha(_goFade.transform, 1f, 0f, 1f);
        yield return new WaitForSeconds(1f);
        
		// 시작을 알리는 연출
		Active(_goStart, true);
		Transform countTransform = _goStart.transform.FindChild("Count");
        Active(countTransform.gameObject, true);
		Transform label3 = countTransform.FindChild("Label3");
        Active(label3.gameObject, false);
		Transform label2 = countTransform.FindChild("Label2");
        Active(label2.gameObject, false);
		Transform label1 = countTransform.FindChild("Label1");
        Active(label1.gameObject, false);
		Transform labelStart = countTransform.FindChild("LabelStart");
        Active(labelStart.gameObject, false);
		// Each countdown label fades in over 0.2 seconds while shrinking from double size, holds,
		// then fades out over 0.3 seconds before the next label replaces it.
		Active(label3.gameObject, true);
		StartTweenAlpha(_goStart.transform, 0f, 1f, 0.2f);
		StartTweenScale(_goStart.transform, 2f, 1f, 0.5f);
        yield return new WaitForSeconds(0.7f);
		StartTweenAlpha(_goStart.transform, 1f, 0f, 0.3f);
		yield return new WaitForSeconds(0.3f);
		Active(label3.gameObject, false);
		Active(label2.gameObject, true);
		StartTweenAlpha(_goStart.transform, 0f, 1f, 0.2f);
		StartTweenScale(_goStart.transform, 2f, 1f, 0.5f);
        yield return new WaitForSeconds(0.2f); // 사운드 타이밍을 맞추기 위해 0.2초 추가 딜레이 준 것
		yield return new WaitForSeconds(0.5f);
		StartTweenAlpha(_goStart.transform, 1f, 0f, 0.3f);
		yield return new WaitForSeconds(0.3f);
		Active(label2.gameObject, false);
		Active(label1.gameObject, true);
		StartTweenAlpha(_goStart.transform, 0f, 1f, 0.2f);
		StartTweenScale(_goStart.transform, 2f, 1f, 0.5f);
        yield return new WaitForSeconds(0.7f);
		StartTweenAlpha(_goStart.transform, 1f, 0f, 0.3f);
		yield return new WaitForSeconds(0.3f);
		Active(label1.gameObject, false);
		Active(labelStart.gameObject, true);
		StartTweenAlpha(_goStart.transform, 0f, 1f, 0.2f);
		StartTweenScale(_goStart.transform, 2f, 1f, 0.3f);
		yield return new WaitForSeconds(0.3f);
        // 몬스터 스폰 시작
        _createMonster = true;
    	// _createMonster is set first because the coroutine's loop exits at once while it is
    	// false. Starting it by name lets CrtCompleteMiniGame stop it with StopCoroutine(string).
    	StartCoroutine("CrtCreateMonster");
		yield return new WaitForSeconds(0.4f);
		StartTweenAlpha(_goStart.transform, 1f, 0f, 0.3f);
		yield return new WaitForSeconds(0.3f);
		Active(_goStart, false);		
		Active(_goMonsterGrade, true);
		StartTweenAlpha(_goMonsterGrade.transform, 0f, 1f, 0.3f);
		Active(_goTimer, true);
		StartTweenAlpha(_goTimer.transform, 0f, 1f, 0.3f);
    }

    void Update()
    {
        // 비활성화 상태에서 음수를 더하는 경우가 종종 있어서, Update 안쪽에 계산 넣음.
        float dTimeTmp = Time.deltaTime;
        // The timer runs only until a result is shown. It uses scaled time, so slow-motion phases
        // also slow the clock, and it counts from the first frame, so the opening countdown
        // already uses part of the limit.
        if(_showResult == false)
        {
            if (_currentTime < _gameTimeLimit)
            {
                _currentTime += dTimeTmp;
                // Clamped so the label never goes below 00:00; on the next frame the else branch
                // sees the limit reached.
                _currentTime = (_gameTimeLimit < _currentTime) ? _gameTimeLimit : _currentTime;
            }
            // timeover
            else if (_gameTimeLimit <= _currentTime)
            {
                // CompleteMiniGame sets _showResult, so this branch fires only once.
                _timeOver = true;
                // 일단 끝내고 본다.
                CompleteMiniGame();
            }
            if (null != _lblTimer)
            {
                // Example: after 45.3 seconds, 74.7 remain, giving nMinute 1 and nSecond 14 and
                // the label 01:14.
                int nMinute = (int)((_gameTimeLimit - _currentTime) / 60f);
                int nSecond = (int)((_gameTimeLimit - _currentTime) % 60f);
                _lblTimer.text = string.Format("{0}:{1}",
                    nMinute <= 9 ? string.Format("0{0}", nMinute) : nMinute.ToString(),
                    nSecond <= 9 ? string.Format("0{0}", nSecond) : nSecond.ToString());
            }
        }
        
        // Taps and the target marker both wait for the tap cooldown, and work only while touch is
        // allowed, no result is showing and the warrior exists.
        if (true == _allowTouch && false == _showResult && null != _mgPlayer)
        {
            // 연타의 쿨타임
            if (_touchTime < _touchTimeGap)
            {
                _touchTime += dTimeTmp;
            }
            else
            {
                if (0 < _currentMonsterList.Count)
                {
                    // 공격 가능한 몬스터(가장 최근에 스폰된 몬스터)의 partsTarget 따라다니기
                    MGPartsData targetParts = _currentMonsterList[0].GetTargetParts();
                    Vector3 vPosTarget = Vector3.zero;
                    if (null != targetParts)
                    {
                        vPosTarget = _mgCamera.WorldToScreenPoint(targetParts.boneTransform.position);
                    }
                    else
                    {
                        vPosTarget = _mgCamera.WorldToScreenPoint(_currentMonsterList[0].transform.position + new Vector3(0f, _currentMonsterList[0].data.height * 0.5f, 0f));
                    }
                    // Converts pixels to UI units with the origin at the screen centre: with a
                    // 1280-wide UI root on a 1920-pixel screen, pixel x 960 becomes 960 * 0.667 -
                    // 640 = 0.
                    vPosTarget.x *= _widthRatio;
                    vPosTarget.x -= _screenWidth * 0.5f;
                    vPosTarget.y *= _heightRatio;
                    vPosTarget.y -= _screenHeight * 0.5f;
                    vPosTarget.z = 0f;
                    _goTarget.transform.localPosition = vPosTarget;
                }

				// 연타
                if (StaticFunction.TouchDown(0) || StaticFunction.TouchDown(1) || StaticFunction.TouchDown(2))
                {
                    if (0 < _currentMonsterList.Count)
                    {
                        MGPartsData targetParts = _currentMonsterList[0].GetTargetParts();
                        if (null != targetParts)
                        {
                            // 타겟에 따라 모의전사의 위치와 각도를 조절
                            string partsName = targetParts.partsName;
                            if (null != partsName)
                            {
                                // Left-arm parts of both grizzly variants share one pose and
                                // right-arm parts share the other; any other part name, a null
                                // name or no part resets the warrior to its default pose.
                                Dictionary<string, int> dicCodeIndex = new Dictionary<string, int>(4)
                                {
                                    {"Grizzly_white_Arm_Left", 0},
                                    {"Grizzly_white_Arm_Right", 1},
                                    {"Grizzly_Black_Arm_Left", 2},
                                    {"Grizzly_Black_Arm_Right", 3}
                                };
                                int nIndex;
                                if (dicCodeIndex.TryGetValue(partsName, out nIndex))
                                {
                                    switch (nIndex)
                                    {
                                        case 0:
                                            _mgPlayer.transform.localPosition = new Vector3(-1.27f, 0f, 0.37f);
                                            _mgPlayer.transform.localEulerAngles = new Vector3(0f, 94.48f, 0f);
                                            break;
                                        case 1:
                                            _mgPlayer.transform.localPosition = new Vector3(-2.36f, 0f, 1.01f);
                                            _mgPlayer.transform.localEulerAngles = new Vector3(0f, -52.94f, 0f);
                                            break;
                                        case 2:
                                            _mgPlayer.transform.localPosition = new Vector3(-1.27f, 0f, 0.37f);
                                            _mgPlayer.transform.localEulerAngles = new Vector3(0f, 94.48f, 0f);
                                            break;
                                        case 3:
                                            _mgPlayer.transform.localPosition = new Vector3(-2.36f, 0f, 1.01f);
                                            _mgPlayer.transform.localEulerAngles = new Vector3(0f, -52.94f, 0f);
                                            break;
                                    }
                                }
                                else
                                {
                                    _mgPlayer.transform.localPosition = new Vector3(-1.8f, 0f, 0f);
                                    _mgPlayer.transform.localEulerAngles = Vector3.zero;
                                }
                            }
                            else
                            {
                                _mgPlayer.transform.localPosition = new Vector3(-1.8f, 0f, 0f);
                                _mgPlayer.transform.localEulerAngles = Vector3.zero;
                            }
                        }
                        else
                        {
                            _mgPlayer.transform.localPosition = new Vector3(-1.8f, 0f, 0f);
                            _mgPlayer.transform.localEulerAngles = Vector3.zero;
                        }

                        // An attack needs a living monster in the list, and the cooldown restarts
                        // only when one actually happens.
                        _mgPlayer.Attack(_currentMonsterList[0]);
                        _touchTime = 0f;
                    }
                }
            }
        }
        // Combo
        UpdateComboTime(dTimeTmp);
    }

    /// <summary>
    /// Eases the HP gauge toward hp / max each frame, only while exactly one monster is alive. At
    /// 60 fps the step is 15 * 0.0167 = 0.25 of the remaining gap, capped at a full jump when a
    /// frame lasts 1/15 second or more.
    /// </summary>
    void LateUpdate()
    {
        // Monster Hp Bar
		if (null != _goMonsterHpBar && 0 < _currentMonsterList.Count && 0 <= _currentMonsterList[0].hp && 1 == _currentMonsterList.Count) {
			float dstValue = (float)_currentMonsterList[0].hp / (float)_currentMonsterList[0].data.hp;
			float lerpValue = 15f * Time.deltaTime;
			lerpValue = (1f < lerpValue) ? 1f : lerpValue;
            _monsterHpSprite.fillAmount += (dstValue - _monsterHpSprite.fillAmount) * lerpValue;
		}
    }

    /// <summary>
    /// Puts back each recorded camera's clear flags, skipping cameras destroyed since, and empties
    /// the record so a second call does nothing.
    /// </summary>
    private void RestoreCameraClearFlag()
    {
        if(_OldCameraFlag.Count > 0)
        {
            foreach (var item in _OldCameraFlag)
            {
                if (item.Key != null)
                {
                    item.Key.clearFlags = item.Value;
                }
            }
            _OldCameraFlag.Clear();
        }
    }

    /// <summary>
    /// The time scale is reset because a slow-motion coroutine may be mid-run when this object goes
    /// away; the minigame root is destroyed along with it.
    /// </summary>
    void OnDestroy()
    {
        if (null != GameManager.instance)
        {
            SoundManager.instance.StopBgm();
        }

        RestoreCameraClearFlag();

        Time.timeScale = 1f;

        Destroy (_goMiniGame);

        RotationManager.Instance.OnOrientationChanged -= OnOrientationChanged;
    }

    /// <summary>
    /// The cache is keyed by resName alone, so the same name under another path reuses the first
    /// asset, and a failed load is cached as null, so later calls with that name also return null.
    /// Local position and scale are read before parenting and written back after, so the prefab's
    /// own local offsets survive reparenting. The instance is named resName, which the pools match
    /// on.
    /// </summary>
    public GameObject InstantiateAndAddTo(string resPath, string resName, GameObject parent, bool addDictionary = true)
    {
		UnityEngine.Object objResource;
		if (addDictionary) {
			if (false == _dicPrefab.ContainsKey (resName)) {
                if (USEBUNDLE)
                {
                    _dicPrefab.Add(resName, jRes.LoadData_UI<GameObject>(resPath + resName));
                }
                else
                {
				_dicPrefab.Add (resName, Resources.Load (resPath + resName));
			}
			}

			objResource = _dicPrefab [resName];
        } else if(USEBUNDLE) {            
            objResource = jRes.LoadData_UI<GameObject>(resPath + resName);
		} else {
			objResource = Resources.Load (resPath + resName);
		}

		if (null == objResource) {
			return null;
		}

		GameObject go = Instantiate(objResource) as GameObject;
		go.name = resName;
		Vector3 position = go.transform.localPosition;
		Vector3 scale = go.transform.localScale;
		if (parent != null) {
			go.transform.parent = parent.transform;
		}
        go.transform.localPosition = position;
        go.transform.localScale = scale;
		return go;
	}

    /// <summary>
    /// Reuses an inactive pooled monster with the same resource name; otherwise it instantiates one
    /// under ObjectList and adds a new MGUnitMonster component to it.
    /// </summary>
    private MGUnitMonster GetMonster(MGUnitType unitType)
    {
        string resName = "mg_" + unitType.ToString().ToLower();
        MGUnitMonster monster = null;

        for (int i = 0; i < _monsterPool.Count; i++)
        {
            if (false == _monsterPool[i].gameObject.activeSelf && resName == _monsterPool[i].gameObject.name)
            {
                GLog.Debug.Log("1");
                monster = _monsterPool[i];
                break;
            }
        }
        if (null == monster)
        {
            monster = InstantiateAndAddTo("MiniGame/", resName, _goObjectList).AddComponent<MGUnitMonster>();
            _monsterPool.Add(monster);
        }

        return monster;
    }

    /// <summary>
    /// Activates and places a monster by unit type; GrizzlyWhite and GrizzlyBlack2 are flagged
    /// neverdie. Yaw is 180 plus the x offset, so x = -0.5 gives 179.5 degrees, while TyphoonKim
    /// uses -160 instead.
    /// </summary>
    private MGUnitMonster CreateMonster(MGSpawnData spawnData)
    {
        MGUnitMonster monster = GetMonster(spawnData.unitType);
        monster.gameObject.SetActive(true);

        monster.neverdie = false;
        switch (spawnData.unitType)
        {
            case MGUnitType.CrazyDugRedStone:
                monster.transform.localPosition = new Vector3(-0.5f, 0f, 3.57f);
				monster.transform.localEulerAngles = new Vector3(0f, 180f + monster.transform.localPosition.x, 0f);
                break;
            case MGUnitType.CrazyDugRed:
                monster.transform.localPosition = new Vector3(-0.2f, 0f, 4.17f);
                monster.transform.localEulerAngles = new Vector3(0f, 180f + monster.transform.localPosition.x, 0f);
                break;
            case MGUnitType.GrizzlyWhite:
                monster.transform.localPosition = new Vector3(0f, 0f, 7f);
                monster.transform.localEulerAngles = new Vector3(0f, 180f + monster.transform.localPosition.x, 0f);
                monster.neverdie = true;
                break;
            case MGUnitType.GrizzlyBlack:
                monster.transform.localPosition = new Vector3(0f, 0f, 6.7f);
                monster.transform.localEulerAngles = new Vector3(0f, 180f + monster.transform.localPosition.x, 0f);
                break;
            case MGUnitType.GrizzlyBlack2:
                monster.transform.localPosition = new Vector3(0f, 0f, 7f);
                monster.transform.localEulerAngles = new Vector3(0f, 180f + monster.transform.localPosition.x, 0f);
                monster.neverdie = true;
                break;
            case MGUnitType.TyphoonKim:
                monster.transform.localPosition = new Vector3(0f, 0f, 6f);
                monster.transform.localEulerAngles = new Vector3(0f, -160f + monster.transform.localPosition.x, 0f);
                break;
            case MGUnitType.GoblinTreasure:
                monster.transform.localPosition = new Vector3(-0.2f, 0f, 4.17f);
                monster.transform.localEulerAngles = new Vector3(0f, 180f + monster.transform.localPosition.x, 0f);
                break;
        }

        // Jitter applies only to the second and later units of a multi-unit group. It reads
        // _currentSpawnData, which callers have set to the same object as spawnData, and turns the
        // yaw 5 degrees per unit of x offset.
        if (1 < spawnData.totalCount && 0 < _currentSpawnData.spawnedCount)
        {
            Vector3 tmp = new Vector3(UnityEngine.Random.Range(-2f, 2f), UnityEngine.Random.Range(0f, 0.5f), UnityEngine.Random.Range(-0.5f, 1f));
            monster.transform.localPosition += tmp;
            monster.transform.localEulerAngles += new Vector3(0f, tmp.x * 5f, 0f);
        }
        monster.Initialize(spawnData.unitType);
        // Units appear at a tenth of their scale and grow back to the original scale over 0.5
        // seconds.
        monster.SetAnimation(MGAniType.Appear);
        monster.hitable = true;
        Vector3 unitScale = monster.transform.localScale;
        monster.transform.localScale = Vector3.one * 0.1f;
        TweenScale.Begin(monster.gameObject, 0.5f, unitScale);

        // Advances the group's progress, which CrtCreateMonster checks to choose between spawning
        // more of the group and moving to the next entry.
        _currentSpawnData.spawnedCount += 1;

        return monster;
    }

    // 다 잡으면 다음꺼를 스폰하는 코루틴
    IEnumerator CrtCreateMonster()
    {
        // Loops once per frame until _createMonster is cleared or every entry has been used. A new
        // entry starts only when no monster is alive and the current group is fully spawned; on
        // the first pass _currentSpawnData is still null.
        int lastIndex = _monsterSpawnData.Length;
        while (_createMonster && lastIndex > _monsterCreateIndex)
        {
			// 전체가 죽으면 다음 몬스터를 생성 (1마리부터 시작하는 경우 currentSpawnData가 null임.)
			if (1 > _currentMonsterList.Count && (null == _currentSpawnData || _currentSpawnData.spawnedCount >= _currentSpawnData.totalCount)) {
					yield return new WaitForSeconds(1f);
					
					// 몇번째 몬스터인지 알려줌
					Active(_goStage, true);
					// The stage popup has Label1 to Label5; only the label for this entry's number
					// stays on.
					for (int i = 1; i <= 5; i++) {
						Active(_goStage.transform.Find("Count/Label" + i).gameObject, false);
					}
					Active(_goStage.transform.Find("Count/Label" + (_monsterCreateIndex + 1)).gameObject, true);
					StartTweenAlpha(_goStage.transform, 0f, 1f, 0.2f);
					StartTweenScale(_goStage.transform, 2f, 1f, 0.5f);
					yield return new WaitForSeconds(1f);
					StartTweenAlpha(_goStage.transform, 1f, 0f, 0.2f);
					Active(_goStage, false);
					
					// The entry index advances only after the spawn delay and only while spawning
					// is still on, so a game ended during the delay leaves it unchanged.
					_currentSpawnData = _monsterSpawnData[_monsterCreateIndex];
					MGUnitMonster monster = CreateMonster(_currentSpawnData);
					_currentMonsterList.Add(monster);
					
					// 마지막 유닛과 조우하는 경우
					if (lastIndex - 1 == _monsterCreateIndex) {
						Active(_goEncounter, true);
						StartTweenAlpha(_goEncounter.transform, 0f, 1f, 0.2f);
						StartTweenScale(_goEncounter.transform, 2f, 1f, 0.2f);
						yield return new WaitForSeconds(2f); // 유닛 조우 연출 시간 변경
						StartTweenAlpha(_goEncounter.transform, 1f, 0f, 0.3f);
					} else {
						yield return new WaitForSeconds(2f); // 유닛 스폰 후 해당 유닛이 별 문제 없이 정상적으로 초기화되기까지 기다리는 시간
					}
					
					if (_createMonster) {
		                // Touch is enabled only if no result is showing, so a timeout during the
		                // delay keeps taps off.
		                if (false == _showResult)
		                {
		                    _allowTouch = true;     // true 는 터치를 허용, false는 터치를 허용하지 않음
		                }

						_monsterCreateIndex++;
						// The kill counter restarts with each group, and the HP gauge is set to
						// full before it fades in.
						_currentSpawnedKill = 0;

						Active(_goMonsterHpBar, true);							
						_monsterHpSprite.fillAmount = 1f;
						StartTweenAlpha(_goMonsterHpBar.transform, 0f, 1f, 0.3f);
						yield return new WaitForSeconds(0.3f);
						
						Active(_goTarget, true);
						StartTweenAlpha(_goTarget.transform, 0f, 1f, 0.2f);
						StartTweenScale(_goTarget.transform, 2f, 1f, 0.2f);
					}
            }

            else if (_currentSpawnData != null && _currentSpawnData.spawnedCount < _currentSpawnData.totalCount) {
                // Spawns the remaining units of a multi-unit group, pausing spawnGapTime between
                // them; with the current table every group has one unit and this branch does not
                // run.
                MGUnitMonster monster = CreateMonster(_currentSpawnData);
                _currentMonsterList.Add(monster);
                _currentSpawnData.spawnedCount += 1;
				yield return new WaitForSeconds(_currentSpawnData.spawnGapTime);
            }

            // Yields one frame per pass so the conditions above are checked again each frame.
            yield return null;
        }
    }

    // 갔다와 -Main에서 리소스 다운로드를 완료하면 호출해줌. - 다운로드가 끝날때까지 Clear/Fail 팝업이 뜨지 않는다.
    public void OnDownloadComplete()
    {
        // Records completion and, if the game already ended by clear or timeout without a result
        // shown, requests completion now; with _showResult already set nothing more happens.
        _downloadCompleted = true;
        if(false == _showResult)
        {
            if(true == _isClear || _timeOver)
            {
                CompleteMiniGame();
            }
        }
    }

	/// <summary>
	/// Stops the timer and taps at once, then reports the cleared step count and whether any step
	/// was cleared; the result screen waits for OnRecvCompleteMiniGame.
	/// </summary>
	private void CompleteMiniGame()
    {
        _showResult = true;
        _allowTouch = false;

        GLog.Debug.Log("_currentCompleteStep : " + _currentCompleteStep);
        MetaNetworkManager.SendCompleteMiniGame(OnRecvCompleteMiniGame, _currentCompleteStep, _currentCompleteStep > 0);
    }

    // slow motion
    IEnumerator CrtSlowMotion()
    {
        // WaitForSeconds counts scaled time, so the 0.15-second wait lasts about 3 real seconds at
        // scale 0.05. The ramp then adds 0.1 per step, 0.15, 0.25 and so on up to 1.05 after ten
        // steps, and the scale is set to exactly 1 at the end.
        Time.timeScale = 0.05f;
        yield return new WaitForSeconds(0.15f);
        float tScale = Time.timeScale;
        while (1f > tScale)
        {
            tScale += 0.1f;
            Time.timeScale = tScale;
            yield return new WaitForSeconds(0.01f);
        }
        Time.timeScale = 1f;
    }

    /// <summary>
    /// Handles the server reply: it clears the loading indicator for this request and starts the
    /// result sequence only when the packet reports no error; on an error nothing further happens
    /// here.
    /// </summary>
    public void OnRecvCompleteMiniGame(object req, ApiClient client)
    {
        MetaNetworkManager.Log(client.debugLogString);

        Overlay.instance.DeactivateLoadingIndicatorReq(req);

        PktCompleteMiniGame pkt = req as PktCompleteMiniGame;

        if (pkt.IsError() == false)
        {
            StartCoroutine(CrtCompleteMiniGame());
        }
    }

    IEnumerator CrtCompleteMiniGame()
    {
        // Works because CrtCreateMonster was started by name; StopCoroutine(string) does not stop
        // coroutines started from an IEnumerator.
        StopCoroutine("CrtCreateMonster");

        _allowTouch = false;

        // 클리어 or 종료(Finish)
        // 뽀개기
        if (1 == _currentMonsterList.Count && 0 >= _currentMonsterList[0].hp)
        {
            MGUnitMonster monster = _currentMonsterList[0];
            monster.SetAnimation(MGAniType.DieStart);
			monster.Burn(0.5f);
        }

        // 몬스터 동작 정지
        for (int i = 0; i < _currentMonsterList.Count; i++)
        {
            // Every monster still in the list plays its death start and burns, ending the stage
            // visually whether or not the game was cleared.
            MGUnitMonster monster = _currentMonsterList[i];
            monster.SetAnimation(MGAniType.DieStart);
            monster.Burn(0.5f);
        }

        // The victory animation plays only when at least one step was cleared.
        if (0 < _currentCompleteStep)
        {
            _mgPlayer.SetAnimation(MGAniType.WinStart);
        }
        
        
		// slow motion
		yield return CrtSlowMotion();

        StartTweenAlpha(_goMonsterHpBar.transform, 1f, 0f, 0.5f);
		StartTweenAlpha(_goMonsterGrade.transform, 1f, 0f, 0.5f);
		StartTweenAlpha(_goTimer.transform, 1f, 0f, 0.5f);
		StartTweenAlpha(_goTarget.transform, 1f, 0f, 0.5f);
		StartTweenAlpha(_goEncounter.transform, 1f, 0f, 0.5f);

		// The result panel appears five seconds after the slow motion ends, once the HUD has faded
		// out.
		yield return new WaitForSeconds (5f);
        String2Table st = TableManager.instance.GetTable<String2Table>();

        if (st == null)
            TableManager.instance.AddTable<String2Table>();

        // Success is decided by cleared steps, not by _isClear, so a timeout after clearing
        // earlier steps still shows the clear result. Example: rewards 10, 20, 30, 40 with two
        // steps cleared give a count of 30.
        if (0 < _currentCompleteStep) // success
        {
            Active(_goResultClear, true);
			int rewardCount = 0;
			for (int i = 0; i < _currentCompleteStep; i++) {
				if (_completeStepRewards.Count > i) {
					rewardCount += _completeStepRewards[i];
				}
			}
			_goResultClear.transform.FindChild("Window/RewardBox/RewardCountBox/Count").GetComponent<UILabel>().text = rewardCount.ToString();
			GameObject goEffect = _goResultClear.transform.FindChild("Window/Effect").gameObject;
			goEffect.SetActive(false);
			// Turning the effect off and on again makes it run its enable behaviour anew.
			goEffect.SetActive(true);
			// delegate 설정
			_goResultClear.transform.FindChild("Window/BtnOk").GetComponent<UIButton>().onClick = new List<EventDelegate>();
			_goResultClear.transform.FindChild("Window/BtnOk").GetComponent<UIButton>().onClick.Add(new EventDelegate(OnClickFinish));
        }
        else // fail
        {
            Active(_goResultFail, true);
			GameObject goEffect = _goResultFail.transform.FindChild("Window/Effect").gameObject;
			goEffect.SetActive(false);
			goEffect.SetActive(true);
			// delegate 설정
			_goResultFail.transform.FindChild("Window/BtnOk").GetComponent<UIButton>().onClick = new List<EventDelegate>();
			_goResultFail.transform.FindChild("Window/BtnOk").GetComponent<UIButton>().onClick.Add(new EventDelegate(OnClickFinish));
        }
	}

    /// <summary>
    /// Empties both OK buttons' handlers first, so a second click cannot start another finish
    /// sequence.
    /// </summary>
    public void OnClickFinish()
    {
        if (null != _goResultClear)
        {
            _goResultClear.transform.FindChild("Window/BtnOk").GetComponent<UIButton>().onClick.Clear();
        }
        if (null != _goResultFail)
        {
            _goResultFail.transform.FindChild("Window/BtnOk").GetComponent<UIButton>().onClick.Clear();
        }

        StartCoroutine(CrtMiniGameFinish());
    }

	// 미니게임 종료
	private IEnumerator CrtMiniGameFinish()
	{
        // The callback runs before the fade starts; the coroutine itself does nothing after its
        // final wait.
        if (OnMiniGameFinished != null)
        {
            OnMiniGameFinished();
        }

        // Fade Out
        StartTweenAlpha(_goFade.transform, 0f, 1f, 1f);
		yield return new WaitForSeconds (MINIGAME_FINISH_FADE_DELAY);
	}

    /// <summary>
    /// Finds an inactive pooled effect by name; when every matching one is active, a new one is
    /// instantiated under EffectList, so the pool only grows.
    /// </summary>
    private GameObject GetEffect(string effectName)
    {
        GameObject effect = null;

        for (int i = 0; i < _effectPool.Count; i++)
        {
            if (false == _effectPool[i].activeSelf && effectName == _effectPool[i].name)
            {
                effect = _effectPool[i];
                break;
            }
        }
        if (null == effect)
        {
            effect = InstantiateAndAddTo("MiniGame/", effectName, _goEffectList);
            _effectPool.Add(effect);
        }

        return effect;
    }

    public void ShowArrowEmitEffect(Vector3 position)
    {
		GameObject effect = GetEffect(_effectNameArrowEmit);
		effect.SetActive(true);
		effect.transform.position = position;
    }

    public void ShowArrowHitEffect(Vector3 position)
    {
        GameObject effect = GetEffect(_effectNameArrowHit);
        effect.SetActive(true);
        effect.transform.position = position;

        // The hit spot also shows the death effect, so one arrow hit activates two pooled effects.
        effect = GetEffect(_effectNameDeath);
        effect.SetActive(true);
        effect.transform.position = position;
    }

    public void ShotArrow(MGUnitBase attacker, MGUnitBase target, Vector3 position)
    {
        // The pooled effect object gets a new MGArrrow component on each shot; the arrow carries
        // the attacker's atk, which HitArrow later applies to the target.
        MGArrrow arrow = GetEffect(_effectNameArrow).AddComponent<MGArrrow>();
        arrow.gameObject.SetActive(true);
        arrow.target = target;
        arrow.damage = attacker.atk;
        arrow.transform.position = position;
    }

    public void DestroyArrow(MGArrrow arrow)
    {
        // Only deactivates the object, which returns it to the effect pool.
        arrow.gameObject.SetActive(false);
    }

    public void ShowSwordEmitEffect(Vector3 position, Vector3 localEulerAngles)
    {
        GameObject effect = GetEffect(_effectNameWarrior01);
        effect.SetActive(true);
        effect.transform.position = position;
        effect.transform.localEulerAngles = localEulerAngles;
    }

    public void ShowSwordHitEffect()
    {
        GameObject effect = GetEffect(_effectNameArrowHit);
        effect.SetActive(true);
        // The offset is rotated by the warrior's local rotation so it follows its facing, plus a
        // random point within a 0.3-unit sphere.
        effect.transform.position = _mgPlayer.transform.position + (_mgPlayer.transform.localRotation * _effPosSwordHit) + (UnityEngine.Random.insideUnitSphere * 0.3f);
    }

    public void ShowGoblinHitEffect()
    {
        GameObject effect = GetEffect(_effectNameGoblinHit);
        effect.SetActive(true);
        effect.transform.position = _mgPlayer.transform.position + (_mgPlayer.transform.localRotation * _effPosGoblinHit) + (UnityEngine.Random.insideUnitSphere * 0.3f);
    }

    /// <summary>
    /// Same pooling as GetEffect, but new objects go under the 2D UI root.
    /// </summary>
    private GameObject GetUI(string uiName)
    {
        GameObject ui = null;

        for(int i=0; i<_uiPool.Count; i++)
        {
            if(false == _uiPool[i].activeSelf && uiName == _uiPool[i].name)
            {
                ui = _uiPool[i];
                break;
            }
        }
        if(null == ui)
        {
            ui = InstantiateAndAddTo("MiniGame/", uiName, _go2DRoot);
            _uiPool.Add(ui);
        }

        return ui;
    }

    /// <summary>
    /// Uses the same pixel-to-UI mapping as the target marker, places the pooled number before
    /// activating it, picks the critical sound by flag, and counts every call as one combo hit.
    /// </summary>
    public void ShowDamage(int damage, bool isCritical, Vector3 position)
    {
        GameObject uiDamage = GetUI(_uiNameDamage);
        if (isCritical)
        {
            uiDamage.GetComponent<GameDamage>().SetCritical(ActorType.MONSTER, damage, ElementalType.NONE, 0);
        }
        else 
        {
            uiDamage.GetComponent<GameDamage>().SetBasic(ActorType.MONSTER, damage, ElementalType.NONE, 0);
        }        

        Vector3 vPosDamage = _mgCamera.WorldToScreenPoint(position);
        vPosDamage.x *= _widthRatio;
        vPosDamage.x -= _screenWidth * 0.5f;
        vPosDamage.y *= _heightRatio;
        vPosDamage.y -= _screenHeight * 0.5f;
        vPosDamage.z = 0f;
        uiDamage.transform.localPosition = vPosDamage;
        uiDamage.SetActive(true);
		string sound = !isCritical ? "Hit_Elemental_Fire" : "Hit_Elemental_Fire_Critical";
		PlaySound(new MGSoundData(sound, 1f, 0f));

        // Combo
        _ComboCount++;
        // Stamped with Time.time, which UpdateComboTime compares against to decide when to start
        // fading.
        _ComboTime = Time.time;
        RefreshComboUI();

    }

    /// <summary>
    /// Arrow damage is applied as non-critical, then the hit effects play at the arrow's position
    /// before the arrow returns to the pool.
    /// </summary>
    public void HitArrow(MGArrrow arrow, MGUnitBase target)
    {
        target.Hit(arrow.damage, false);

        ShowArrowHitEffect(arrow.transform.position);

        DestroyArrow(arrow);
    }

    /// <summary>
    /// Ends the game as cleared when the reported monster has the last entry's unit type and the
    /// game is not yet cleared; the _isClear check makes repeated reports do nothing.
    /// </summary>
    public void MonsterNeverDie(MGUnitMonster monster)
    {
        if(false == _isClear && null != monster)
        {
            MGUnitType eUnitType = _monsterSpawnData[_monsterSpawnData.Length - 1].unitType;
            if(eUnitType == monster.data.unitType)
            {
                _isClear = true;
				// ptotype!! 게이지 다 찼으면 체크 마크 그려줌
				if (_minigameStepList.Count > _currentCompleteStep && false == _minigameStepList[_currentCompleteStep].transform.FindChild("Clear").gameObject.activeSelf) {
					Active(_minigameStepList[_currentCompleteStep].transform.FindChild("Clear").gameObject, true);
                    _currentCompleteStep++;																// 클리어하면 현재 완료된 것까지 증가
                    _currentCompleteStep = (_minigameStepList.Count >= _currentCompleteStep) ? _currentCompleteStep : _minigameStepList.Count;
				}

                // 일단 끝내고 본다.
                if(false == _showResult)
                {
                    CompleteMiniGame();
                }
            }
        }
    }

    /// <summary>
    /// Removes the dying monster from the live list, so targeting and the HP bar move on, and
    /// counts the kill against the current group.
    /// </summary>
    public void MonsterDieStart(MGUnitMonster monster)
    {
        GLog.Debug.Log("MonsterDieStart " + (null == monster));
        if (null != monster)
        {
            monster.SetAnimation(MGAniType.DieStart);
			monster.Burn(0.5f);

            _currentMonsterList.Remove(monster);
            _currentSpawnedKill++;
			// The group is finished once kills reach its totalCount: touch stops, the HP bar and
			// marker fade, and the row for this group is ticked.
			if (_currentSpawnedKill >= _currentSpawnData.totalCount) {
                _allowTouch = false;

				// ptotype!!
				StartTweenAlpha(_goMonsterHpBar.transform, 1f, 0f, 0.3f);
				StartTweenAlpha(_goTarget.transform, 1f, 0f, 0.3f);
				if (_minigameStepList.Count > _currentCompleteStep) {
					_minigameStepList [_currentCompleteStep].transform.FindChild ("Clear").gameObject.SetActive (true);
				}

                _currentCompleteStep++;																// 클리어하면 현재 완료된 것까지 증가
                // The clamp keeps the count within the rows: with four rows, a fifth clear leaves
                // it at 4.
                _currentCompleteStep = (_minigameStepList.Count >= _currentCompleteStep) ? _currentCompleteStep : _minigameStepList.Count;

                // Killing a unit of the last entry's type clears the game, and _createMonster is
                // turned off in both branches so no further spawn starts.
                MGUnitType eUnitType = _monsterSpawnData[_monsterSpawnData.Length - 1].unitType;
                if(eUnitType == monster.data.unitType)
                {
                    _isClear = true;
                    if (false == _showResult)
                    {
                        // ptotype!!
                        _createMonster = false;

                        CompleteMiniGame();
                    }
                    else
                    {
                        _createMonster = false;
                    }
                }
			}
        }
    }

    /// <summary>
    /// Hides the monster and removes every pool entry sharing its resource name, so GetMonster
    /// instantiates a new one for that type next time.
    /// </summary>
    public void MonsterDieEnd(MGUnitMonster monster)
	{
		if( null != monster)
		{
			string name = monster.gameObject.name;
			for(int i = _monsterPool.Count - 1 ; i >= 0; i-- )
			{
				if(_monsterPool[i].gameObject.name == name)
				{
					_monsterPool.RemoveAt(i);
					monster.gameObject.SetActive(false);
				}
			}
		}
	}

	public void MonsterPartsBreak(MGUnitMonster monster, MGPartsData partsData)
    {
        StartCoroutine(CrtMonsterPartsBreak(monster, partsData));
    }

    /// <summary>
    /// Uses the same slow-motion ramp as CrtSlowMotion, with touch blocked for its length. The
    /// popup is switched off and on so it replays when already visible, and the effect is placed by
    /// local position under EffectList.
    /// </summary>
    IEnumerator CrtMonsterPartsBreak(MGUnitMonster monster, MGPartsData partsData)
    {
        _allowTouch = false;
		Time.timeScale = 0.05f;
        PlaySound(new MGSoundData("Sound_Monster_Partsbreak", 1f, 0f));
		Active(_goPartsBreak, false);
        Active(_goPartsBreak, true);
        GameObject go = GetEffect(_effectNamePartsBreak);
        go.SetActive(true);
        go.transform.localPosition = partsData.breakEffectPosition;
        yield return new WaitForSeconds(0.15f);
        float tScale = Time.timeScale;
        while (1f > tScale)
        {
            tScale += 0.1f;
            Time.timeScale = tScale;
            yield return new WaitForSeconds(0.01f);
        }
        _allowTouch = true;
        Time.timeScale = 1f;
	}

    // Combo Effect

    private void RefreshComboUI()
    {
        // The root is looked up on every call, while the child sprites are found once and cached;
        // the root and effect are hidden at zero combo and shown otherwise.
        _ComboRoot = _go2DRoot.transform.FindChild("Combo");
        if (_ComboEffect == null)
        {
            _ComboEffect = _ComboRoot.transform.Find("EffectBox");
        }

        if (_Num1 == null)
        {
            _Num1 = _ComboRoot.transform.Find("ComboBox/Number/Num_1").GetComponent<UISprite>();
        }
        if (_Num2 == null)
        {
            _Num2 = _ComboRoot.transform.Find("ComboBox/Number/Num_2").GetComponent<UISprite>();
        }
        if (_Num3 == null)
        {
            _Num3 = _ComboRoot.transform.Find("ComboBox/Number/Num_3").GetComponent<UISprite>();
        }
        if (_Num4 == null)
        {
            _Num4 = _ComboRoot.transform.Find("ComboBox/Number/Num_4").GetComponent<UISprite>();
        }
        if (_ComboString == null)
        {
            _ComboString = _ComboRoot.transform.Find("ComboBox/Combo").GetComponent<UISprite>();
        }

        _ComboRoot.gameObject.SetActive(false);
        _ComboEffect.gameObject.SetActive(false);

        if (_ComboCount > 0)
        {
            _ComboRoot.gameObject.SetActive(true);
            _ComboEffect.gameObject.SetActive(true);
        }

        // Digits by place: 1234 gives 1, 2, 3, 4, while 57 hides the thousands and hundreds
        // sprites and shows 5 and 7. The ones digit always shows, and the alpha is reset to 1,
        // cancelling any fade.
        int Thousand = _ComboCount / 1000;
        _Num4.spriteName = string.Format("num_combo_{0}", Thousand);
        _Num4.gameObject.SetActive(_ComboCount >= 1000);

        int Hundred = (_ComboCount / 100) % 10;
        _Num3.spriteName = string.Format("num_combo_{0}", Hundred);
        _Num3.gameObject.SetActive(_ComboCount >= 100);

        int Ten = (_ComboCount / 10) % 10;
        _Num2.spriteName = string.Format("num_combo_{0}", Ten);
        _Num2.gameObject.SetActive(_ComboCount >= 10);

        int One = _ComboCount % 10;
        _Num1.spriteName = string.Format("num_combo_{0}", One);
        SetComboAlpha(1.0f);

    }
    /// <summary>
    /// All five sprites share one alpha; _ComboAlpha is stored even when the sprites have not been
    /// found yet.
    /// </summary>
    private void SetComboAlpha(float alpha) //| 콤보 UI 알파값 셋팅
    {
        if (_ComboString != null)
        {
            _ComboString.alpha = _Num1.alpha = _Num2.alpha = _Num3.alpha = _Num4.alpha = alpha;
        }
        _ComboAlpha = alpha;
    }
    public void UpdateComboTime(float deltaTime)
    {
        // After three seconds without a hit, alpha drops by 2 per second, so the combo fades out
        // in half a second; _ComboCount itself is not reset here.
        if (Time.time - _ComboTime > 3.0f)  //|콤보를 초당 2.0만큼씩 fadeOut 시킴
        {
            _ComboAlpha -= deltaTime * 2f;
            SetComboAlpha(_ComboAlpha);
        }
    }

	// helper
	private bool Active(GameObject _go, bool _active) {
		// Calls SetActive only on a real change and reports whether one happened.
		if (_active != _go.activeSelf) {
			_go.SetActive(_active);
			return true;
		}
		return false;
	}

    /// <summary>
    /// Ratio of the UI root's manual size to the pixel screen; recomputed on each orientation
    /// change because Screen.width and Screen.height change with it.
    /// </summary>
    private void CalcScreenSize()
    {
        UIRoot _uiRoot = _go2DRoot.GetComponent<UIRoot>();
        _screenWidth = _uiRoot.manualWidth;
        _screenHeight = _uiRoot.manualHeight;
        _widthRatio = (float)_screenWidth / (float)Screen.width;
        _heightRatio = (float)_screenHeight / (float)Screen.height;
    }

    private void StartTweenAlpha(Transform rootTransform, float from, float to, float duration)
    {
        StartCoroutine(CrtTweenAlpha(rootTransform, from, to, duration));
    }

    /// <summary>
    /// Components are collected once at the start, so children added or activated later keep their
    /// own alpha. Example: 0 to 1 over 0.2 seconds gives 0.25 at t = 0.05. The final value is
    /// written exactly after the loop, and a zero duration jumps straight to it.
    /// </summary>
    private IEnumerator CrtTweenAlpha(Transform rootTransform, float from, float to, float duration)
    {
        float t = 0f;

        UISprite[] sprites = rootTransform.GetComponentsInChildren<UISprite>();
        UITexture[] textures = rootTransform.GetComponentsInChildren<UITexture>();
		UILabel[] labels = rootTransform.GetComponentsInChildren<UILabel>();

        while(t < duration)
        {
            float alpha = from + ((to - from) * (t / duration));
            for (int i = 0; i < sprites.Length; i++)
            {
                sprites[i].alpha = alpha;
            }
            for (int i = 0; i < textures.Length; i++)
            {
                textures[i].alpha = alpha;
            }
			for (int i = 0; i < labels.Length; i++)
			{
				labels[i].alpha = alpha;
			}
            t += Time.deltaTime;
            yield return null;
        }

        for (int i = 0; i < sprites.Length; i++)
        {
            sprites[i].alpha = to;
        }
        for (int i = 0; i < textures.Length; i++)
        {
            textures[i].alpha = to;
        }
		for (int i = 0; i < labels.Length; i++)
		{
			labels[i].alpha = to;
		}
    }

    private void StartTweenScale(Transform rootTransform, float from, float to, float duration)
    {
        StartCoroutine(CrtTweenScale(rootTransform, from, to, duration));
    }

    /// <summary>
    /// Scales relative to the localScale at tween start, so 2 to 1 doubles the size and returns to
    /// the original; the end value is set exactly after the loop.
    /// </summary>
    private IEnumerator CrtTweenScale(Transform rootTransform, float from, float to, float duration)
    {
        float t = 0f;

        Vector3 scaleOrigin = rootTransform.localScale;
        while(t < duration)
        {
            float scale = from + ((to - from) * (t / duration));
            rootTransform.localScale = scaleOrigin * scale;
            t += Time.deltaTime;
            yield return null;
        }
        rootTransform.localScale = scaleOrigin * to;
    }

    public void PlaySound(MGSoundData soundData)
    {
        // Looks up the clip by name in the storage list, skipping null entries; an unknown name
        // plays nothing, and only the volume field of the data is used.
        AudioClip soundClip = _soundStorage.soundList.Find(x => null != x && x.name == soundData.soundName);
        if (null != soundClip)
        {
			SoundManager.instance.PlayClipAtTransform (soundClip, null, soundData.volumn);
        }
    }

    // Orientation Change
    public void OnOrientationChanged()
    {
        // UI root settings are applied before CalcScreenSize because it reads the root's manual
        // size. In portrait all units move 5.5 units along z and the HUD uses different design
        // positions through CalcPosScreenRatio.
        if(null == RotationManager.Instance)
        {
            return;
        }

        RotationManager rotationManager = RotationManager.Instance;

        // UI
        rotationManager.SetUIRootProperties(_go2DRoot.GetComponent<UIRoot>());
        CalcScreenSize();

        // Landscape / Portrait
        if (RotationManager.Instance.isLandscape)
        {
			_mgCamera.fieldOfView = _mgFOVLandscape;
            _goObjectList.transform.localPosition = Vector3.zero;
            _goMonsterHpBar.transform.localPosition = rotationManager.CalcPosScreenRatio(0f, 335f);
            _goTimer.transform.localPosition = rotationManager.CalcPosScreenRatio(0f, 285f);
            _goMonsterGrade.transform.localPosition = rotationManager.CalcPosScreenRatio(-540f, 19f);
            _goEncounter.transform.localPosition = rotationManager.CalcPosScreenRatio(255f, -233f);
            _ComboRoot.transform.localPosition = rotationManager.CalcPosScreenRatio(250f, 50f);
        }
        else
        {
			_mgCamera.fieldOfView = _mgFOVLandscape;
			_goObjectList.transform.localPosition = new Vector3(0f, 0f, 5.5f);
            _goMonsterHpBar.transform.localPosition = rotationManager.CalcPosScreenRatio(0f, 620f);
            _goTimer.transform.localPosition = rotationManager.CalcPosScreenRatio(0f, 570f);
            _goMonsterGrade.transform.localPosition = rotationManager.CalcPosScreenRatio(-261f, 320f);
            _goEncounter.transform.localPosition = rotationManager.CalcPosScreenRatio(0f, -513f);
            _ComboRoot.transform.localPosition = rotationManager.CalcPosScreenRatio(0f, 350f);
        }
    }
}
