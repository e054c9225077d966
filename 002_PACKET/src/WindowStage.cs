/*
 * Runs a chapter's stage-select screen. Enabling the window sets the quest manager's update flag,
 * so the next Update rebuilds the chapter's stage buttons, scrolls the panel to a focused stage,
 * and may play a walking preview of the player's character between stage markers. ShowCharacter
 * borrows the live player actor into a render-texture camera, and HideSelectedCharacter restores
 * it on exit or pause. PlayerPrefs holds how far the walk has reached in each quest category, so
 * each advance is animated once. Picking a stage opens the info popup or starts a story quest, and
 * the popup's start button leads to team selection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[WindowPrefab(WindowPrefabPath.M4_UI__WindowUI__WindowStage)]
public class WindowStage : BaseMainWindow
{
	/// <summary>
	/// Area ID of the stage last picked in OnSelectStage. The team-select, chapter-nest and
	/// boost-list methods resolve their quest from it.
	/// </summary>
	private int _selectAreaID;
	private PopUpStageInfo _popupStageInfo;
	private Transform _trQuestBox;
	private UILabel _uiChapterNameLabel;
	private UIPanel _uiQuestBoxPanel;
	private UIScrollView _uiScrollView;
	private GameObject _hardObj;



	private GameObject _stageObj;
	private GameObject _popupNestOpenObj;
	private GameObject _modelObj;



	// preview refactoring
	private UITexture _modelViewTexture;
	private Camera _modelViewCamera;
	private Transform _modelPosition;
	private RenderTexture _modelCameraTexture;

	// GarageRefactoring
	private StageStarCountReward _stageStarCountReward;

	private UITexture _backGroundTexture;

	public static bool IsFadeInEffect;
	/// <summary>
	/// Instantiated chapter stage objects, keyed by object name. Each chapter prefab is
	/// instantiated once and reused, and DisableAllStageGameObject hides all of them before the
	/// selected one is shown.
	/// </summary>
	Dictionary<string, GameObject> _questGameObjectList = new Dictionary<string, GameObject>();
	/// <summary>
	/// Area ID to StageInfoItem for the chapter currently shown. UpdateStage clears and refills it,
	/// and the walk logic and SetPath look items up by area ID.
	/// </summary>
	private Dictionary<int, StageInfoItem> stageInfoItemDic;
	/// <summary>
	/// Area ID of the furthest ABLE or PROCESS stage, found in UpdateStage. CoMoveModel lights that
	/// item's character effect when the walk ends.
	/// </summary>
	private int _lastStageIndex;

	// Sequential Move
	private int moveSaveChapterNormal;
	private int moveSaveChapterHard;
	private int moveSaveAreaNormal;
	private int moveSaveAreaHard;

	/// <summary>
	/// One-shot flag raised by SetRestoreLast and cleared by InitStageWindow, which then adopts the
	/// village controller's cached chapter object.
	/// </summary>
	private static bool _bRestoreLast = false;
	/// <summary>
	/// Zero means focus the last unlocked stage in child order; otherwise the stage of this quest
	/// is focused if it is unlocked. UpdateStage resets it to zero.
	/// </summary>
	public static int FocusingQuestID = 0;
	public static bool AutoRunQuest = false;
	/// <summary>
	/// Raised when a quest still has needQuestOpen set. Update then runs the back-button logic
	/// once, after the refresh.
	/// </summary>
	private bool _needOnClickBackButton = false;

	// actor preview
	bool _showPreview = false;
	Transform _prevTransform = null;
	bool _prevActive = false;
	Vector3 _prevPosition = Vector3.zero;
	Quaternion _prevRotation = Quaternion.identity;
	UnityEngine.NavMeshAgent _prevNavMeshAgent = null;
	Vector3 _prevLookAt = Vector3.zero;

	ActorController _actorController;

	CharacterData _characterData;


	// Maintain
	Vector3 _latestPos = Vector3.zero;


	public override E_MAIN_WINDOW_ID GetMainWindowID()
	{
		return E_MAIN_WINDOW_ID.MW_NORMAL_QUEST_STAGE;
	}

	public override E_MAIN_WINDOW_GROUP GetMainWindowGroup()
	{
		return E_MAIN_WINDOW_GROUP.WG_QUEST;
	}

	public static void SetRestoreLast()
	{
		_bRestoreLast = true;
	}

	public static int SelectChapterID { get; set; }
	/// <summary>
	/// Minus one means no override. Any other value is used as a child index for ShowStage and then
	/// reset to minus one.
	/// </summary>
	public static int OverrideFocusLastArea = -1;

	/// <summary>
	/// Looks up child references once; each lookup runs only while its field is still null. The
	/// model position and model camera are detached from the window hierarchy, so they no longer
	/// follow the window's transform. The camera draws into a 512x512 render texture with a 16-bit
	/// depth buffer, which the quest box's ModelView texture displays.
	/// </summary>
	void Awake()
	{
		// BackGround
		if (_backGroundTexture == null)
		{
			_backGroundTexture = this.transform.Find("BackGround").GetComponent<UITexture>();
		}



		if (_popupStageInfo == null)
		{
			_popupStageInfo = this.transform.Find("PopUpStageInfo").GetComponent<PopUpStageInfo>();
			_popupStageInfo.gameObject.SetActive(false);

			// The start button gets a listener only when it has none, so a listener already set on
			// the prefab is kept.
			if (_popupStageInfo.startBtn.onClick == null)
				_popupStageInfo.startBtn.onClick = new List<EventDelegate>();

			if (_popupStageInfo.startBtn.onClick.Count == 0)
				_popupStageInfo.startBtn.onClick.Add(new EventDelegate(this, "OnGotoWindowTeamSelect"));

		}

		if (_trQuestBox == null)
		{
			_trQuestBox = this.transform.Find("QuestBox");
		}

		if (_modelPosition == null)
		{
			_modelPosition = this.transform.Find("ModelAndCamera/ModelPosition");

			_modelPosition.SetParent(null, false);
		}

		if (_modelCameraTexture == null)
		{
			_modelCameraTexture = new RenderTexture(512, 512, 16);
		}

		if (_modelObj == null)
		{
			_modelObj = _trQuestBox.Find("Model").gameObject;
		}

		if (_modelViewTexture == null)
		{
			_modelViewTexture = _trQuestBox.Find("Model/ModelView").GetComponent<UITexture>();
			_modelViewTexture.mainTexture = _modelCameraTexture;
		}

		if(_modelViewCamera == null)
		{
			_modelViewCamera = this.transform.Find("ModelAndCamera/ModelCamera").GetComponent<Camera>();
			_modelViewCamera.targetTexture = _modelCameraTexture;
			_modelViewCamera.gameObject.SetActive(false);

			_modelViewCamera.transform.SetParent(null, false);
		}

		if (_uiChapterNameLabel == null)
		{
			_uiChapterNameLabel = this.transform.Find("ChapterName").GetComponent<UILabel>();
		}

		if (_hardObj == null)
		{
			_hardObj = this.transform.Find("HardObj").gameObject;
		}

		if (_uiQuestBoxPanel == null)
		{
			_uiQuestBoxPanel = this.transform.Find("QuestBox").GetComponent<UIPanel>();
		}

		if (_uiScrollView == null)
		{
			_uiScrollView = this.transform.Find("QuestBox").GetComponent<UIScrollView>();
		}

		if (_stageStarCountReward == null)
		{
			// If StarCountBox has no StageStarCountReward, one is added at runtime.
			_stageStarCountReward = this.transform.Find("StarCountBox").GetComponent<StageStarCountReward>();

			if(_stageStarCountReward == null)
			{
				_stageStarCountReward = this.transform.Find("StarCountBox").gameObject.AddComponent<StageStarCountReward>();
			}
		}

		if (_popupNestOpenObj == null)
		{
			_popupNestOpenObj = this.transform.Find("PopupNestOpen").gameObject;
		}

		var nestButton = this.transform.Find("ButtonChapterNest/GoChapterNest").GetComponent<UIButton>();
		// Added without checking for existing listeners, unlike the start button above.
		nestButton.onClick.Add(new EventDelegate(this, "onShowChapterNestList"));

		_lastStageIndex = 0;
	}


	void onShowChapterNestList()
	{
		WindowChapterNest w = WindowManager.instance.GetWindow<WindowChapterNest>();
		w.SetWindowActive(true);
	}

	/// <summary>
	/// Mirrors OnEnable: it drops the orientation handler and re-applies the main weapon part if
	/// the preview is showing.
	/// </summary>
	void OnDisable()
	{
		RotationManager.Instance.OnOrientationChanged -= OnOrientationChanged;

		if (_showPreview && _characterData != null)
		{
			_characterData.GetActorBody().OnChangeParts(_characterData, CharacterPrefabParts.MainWeapon, string.Empty);
		}
	}

	void OnEnable()
	{
		// Subscribes, then applies the current orientation at once, so the layout is right before
		// any change event arrives.
		RotationManager.Instance.OnOrientationChanged += OnOrientationChanged;        OnOrientationChanged();


		// The next Update sees this flag and calls UpdateStage.
		GameManager.instance.questManager.isUpdateQuest = true;

		if (IsFadeInEffect)
		{
			StartCoroutine(Overlay.instance.FadeIn(0.5f, false));
			IsFadeInEffect = false;
		}

		if (_showPreview && _characterData != null)
		{
			_characterData.GetActorBody().forceHideWeaponGradeEffectObject = true;
			_characterData.GetActorBody().OnChangeParts(_characterData, CharacterPrefabParts.MainWeapon, string.Empty);
		}

	}
	
	/// <summary>
	/// Rebuilds the selected chapter's stage map. It loads the saved walk progress, shows the
	/// chapter object (loading it on first use), binds each stage button to its quest, chooses
	/// which stage to focus, and decides whether the preview model walks, stands or stays hidden.
	/// The focus and auto-run statics are consumed here.
	/// </summary>
	private void UpdateStage()
	{
		// Chapter IDs from 13 up switch the current season to SEASON_2. Lower IDs leave the season
		// unchanged.
		if (WindowStage.SelectChapterID >= 13)
			QuestManager.instance.currQuestSeason = QuestSeason.SEASON_2;

		// Walk progress must be loaded before the comparisons further down.
		LoadMoveModel();
		// Hides every cached chapter, so only the one fetched next is visible.
		DisableAllStageGameObject();

		_stageStarCountReward.SetStarCountData(SelectChapterID);

		GameObject obj;
		GetStageGameObject(out obj);

		ChapterDownloader Loader;
		// In bundle mode the chapter downloader is attached once per cached stage object. It is
		// attached only when a stage object was loaded.
		if (GameManager.IsUsingBundle() && obj != null)
		{
			Loader = obj.GetComponent<ChapterDownloader>();
			if (Loader == null)
			{
				Loader = obj.AddComponent<ChapterDownloader>();
				Loader.InitChpaterDownloader(SelectChapterID);
			}
		}

		_stageObj = obj;

		// If no chapter asset loaded, nothing else is refreshed.
		if(obj == null)
			return;

		if (!obj.activeSelf)
			obj.SetActive(true);

		Transform trObj = obj.transform;
		UITexture backGround = trObj.Find("BackGround").GetComponent<UITexture>();

		// MAIN uses an untinted background and hides the hard overlay, and HARD tints the
		// background red and shows it. Any other category leaves both as they were.
		if (QuestManager.instance.currentQuestCategory == QuestCategory.MAIN)
		{
			_hardObj.SetActive(false);
			backGround.color = new Color().SetFromHex("FFFFFFFF");
		}
		else if (QuestManager.instance.currentQuestCategory == QuestCategory.HARD)
		{
			_hardObj.SetActive(true);
			backGround.color = new Color().SetFromHex("BF2B2BFF");
		}

		QuestTable.ChapterData chapterData = QuestManager.instance.GetCurrentChapterDataFromChapterID(SelectChapterID);
		_uiChapterNameLabel.SetTextByLocalizedString(chapterData.chapterDescID);

		// Stage Image
		Transform stageTransform = trObj.transform.Find("Stage");
		QuestInfo latestNormalQuest = null; //ABLE 되거나 진행중인것중 최북단 에이리어 QuestInfo
		StageInfoItem focusingItem = null; // 포커스가 잡혀 스테이지 팝업이 따라가야할 스테이지
		if (stageInfoItemDic == null)
			stageInfoItemDic = new Dictionary<int, StageInfoItem>();

		stageInfoItemDic.Clear();

		// Each child of Stage must be named with its numeric area ID, because int.Parse throws on
		// any other name.
		for (int i = 0; i < stageTransform.childCount; i++)
		{
			Transform childTr = stageTransform.GetChild(i);
			StageInfoItem stageInfoItem = childTr.GetComponent<StageInfoItem>();
			if (stageInfoItem == null)
			{
				stageInfoItem = childTr.gameObject.AddComponent<StageInfoItem>();
			}


			int areaID = int.Parse(childTr.gameObject.name);

			QuestInfo qInfo = QuestManager.instance.GetCurrentChapterDataFromChapterID(SelectChapterID).GetQuestInfoFromAreaID(areaID);

			// A child with no quest for its area is hidden and skipped.
			if (qInfo == null)
			{
				GLog.Debug.LogWarning(string.Format(" Quest Info Null .. ChapterID : {0},  AreaID : {1} ", SelectChapterID, areaID));
				childTr.gameObject.SetActive(false);
				continue;
			}

			// The open request is consumed here, so it causes only one back-button press.
			if(qInfo.needQuestOpen)
			{
				qInfo.needQuestOpen = false;
				_needOnClickBackButton = true;
				
			}

			// Chapter-nest stages are not shown on the map. They are reached through the
			// chapter-nest button instead.
			if (qInfo.questType == QuestType.CHAPTERNEST)
			{
				childTr.gameObject.SetActive(false);
				continue;
			}

			

			// Sits inside the loop, so the nest-open popup stays as it was when no stage reaches
			// this point.
			_popupNestOpenObj.SetActive(false);

			if (stageInfoItem.uiButton.onClick == null)
				stageInfoItem.uiButton.onClick = new List<EventDelegate>();

			if (stageInfoItem.uiButton.onClick.Count == 0)
				stageInfoItem.uiButton.onClick.Add(new EventDelegate(this, "OnSelectStage"));

			// The listener is added once, but its first parameter is overwritten with this area ID
			// on every refresh. OnSelectStage receives it as its argument.
			stageInfoItem.uiButton.onClick[0].parameters[0].value = areaID;
			stageInfoItem.SetStageInfo(qInfo);

			// Without a focus quest, every unlocked stage overwrites focusingItem, so the last
			// unlocked child in order wins.
			if(FocusingQuestID == 0)
			{
				if(qInfo.questProcess != QuestProcess.LOCKED)
				{
					AutoRunQuest = false;
					focusingItem = stageInfoItem;
				}
			}
			else
			{
				if(qInfo.questID == FocusingQuestID && qInfo.questProcess != QuestProcess.LOCKED)
				{
					focusingItem = stageInfoItem;
				}
			}

			// The first child has no line boxes leading into it, so they are hidden.
			if(i == 0)
				stageInfoItem.SetLineBoxVisible(false, QuestProcess.LOCKED);
			else
				stageInfoItem.SetLineBoxVisible(true, qInfo.questProcess);

			// Because of overwriting, this ends as the last ABLE or PROCESS stage in child order.
			if(qInfo.questProcess == QuestProcess.ABLE || qInfo.questProcess == QuestProcess.PROCESS)
				latestNormalQuest = qInfo;

			// Uses the child index plus one, which also counts hidden children. If child 0 was
			// skipped, child 2 still registers as STAGE_MISSION_3.
			WindowManager.instance.RegisterNewSceneUIObject(stageInfoItem.gameObject, string.Format("STAGE_MISSION_{0}", i+1));
			// Dictionary.Add throws if two children share an area ID.
			stageInfoItemDic.Add(areaID, stageInfoItem);
		}

		if (OverrideFocusLastArea == -1)
		{
			// Focus 맞추기
			if (focusingItem != null)
			{
				if (focusingItem.iconSelectObj != null)
				{
					focusingItem.iconSelectObj.SetActive(true);
				}

				SetPanelPosition(focusingItem.transform.localPosition);
				// With auto-run set, the focused quest's stage is opened at once as if clicked.
				// The call is made only for a positive area ID.
				if (WindowStage.AutoRunQuest)
				{
					int areaID = QuestManager.instance.GetCurrentChapterDataFromChapterID(SelectChapterID).GetAreaIDFromQuestID(WindowStage.FocusingQuestID);
					if (0 < areaID)
						OnSelectStage(areaID);
				}
			}
		}
		else
		{
			ShowStage(OverrideFocusLastArea);

			OverrideFocusLastArea = -1;
		}

		// The model view stays hidden unless one of the walk cases below applies.
		_modelViewTexture.gameObject.SetActive(false);
		int lastChapter = TableManager.instance.GetTable<QuestTable>().GetLastOpenChapter(QuestManager.instance.currentQuestCategory);

		int saveChapter = QuestManager.instance.currentQuestCategory == QuestCategory.MAIN ? moveSaveChapterNormal : moveSaveChapterHard;
		int saveArea = QuestManager.instance.currentQuestCategory == QuestCategory.MAIN ? moveSaveAreaNormal : moveSaveAreaHard;

		// focusing 맞추기
		// 마지막 스테이지를 포커싱한다
		int latestArea = 0;
		if (latestNormalQuest != null)
		{
			latestArea = QuestManager.instance.GetCurrentChapterDataFromChapterID(SelectChapterID).GetAreaIDFromQuestID(latestNormalQuest.questID);

			if (latestNormalQuest.questType == QuestType.CHAPTERNEST)
			{
				latestArea--;
			}
		}

		_lastStageIndex = latestArea;

		bool needMove = false;

		// The walk only plays on the last open chapter of the current category. If the saved
		// chapter is older, the saved area counts as 1. For example, saved area 1 and latest area
		// 3 place the model on area 2, and one unscaled second later SetPath(2) walks it to area
		// 3. Area latestArea - 1 must be in stageInfoItemDic for this lookup.
		if (lastChapter == SelectChapterID)
		{
			if (saveChapter < SelectChapterID)
			{
				saveArea = 1;
			}
			
			if (saveArea < latestArea)
			{
				_modelViewTexture.gameObject.SetActive(true);
				_modelObj.transform.position = stageInfoItemDic[latestArea - 1].transform.position;
				TimerManager.instance.AddTimer(TimerManager.TimerType.UNSCALED_TIMER, false, 1f, false, ModelMoveTimer, latestArea - 1);
				needMove = true;
			}
			else if (saveArea == latestArea)
			{
				_modelViewTexture.gameObject.SetActive(true);
				_modelObj.transform.position = stageInfoItemDic[latestArea].transform.position;
				stageInfoItemDic[_lastStageIndex].stageCharEffectObj.SetActive(true);
				needMove = true;
			}

		}

		// Saving latestArea means the next refresh hits the equal case and shows the model
		// standing rather than walking again.
		if (needMove == true)
		{
			if (QuestManager.instance.currentQuestCategory == QuestCategory.MAIN)
			{
				moveSaveChapterNormal = WindowStage.SelectChapterID;
				moveSaveAreaNormal = latestArea;
			}
			else
			{
				moveSaveChapterHard = WindowStage.SelectChapterID;
				moveSaveAreaHard = latestArea;
			}

			SaveMoveModel();
		}

		// Focus and auto-run apply to a single refresh only.
		FocusingQuestID = 0;
		AutoRunQuest = false;

	}

	/// <summary>
	/// One-shot callback. It removes its own timer and unboxes the area ID that was passed to
	/// AddTimer.
	/// </summary>
	private void ModelMoveTimer(int timerId, object obj)
	{
		TimerManager.instance.RemoveTimer(timerId);
		this.SetPath((int)obj);
	}

	private void SaveMoveModel()
	{
		// Stored as chapterNormal;areaNormal;chapterHard;areaHard, the same order LoadMoveModel
		// splits it in.
		PlayerPrefs.SetString("ChapterMapMoveSave", moveSaveChapterNormal + ";" + moveSaveAreaNormal + ";" + moveSaveChapterHard + ";" + moveSaveAreaHard);
	}

	private void LoadMoveModel()
	{
		// With no saved value every field is 0. A stored string with fewer than four fields, or a
		// non-numeric field, makes the parsing below throw.
		var save = PlayerPrefs.GetString("ChapterMapMoveSave", "0;0;0;0");
		var saveDatas = save.Split(';');

		moveSaveChapterNormal = int.Parse(saveDatas[0]);
		moveSaveAreaNormal = int.Parse(saveDatas[1]);
		moveSaveChapterHard = int.Parse(saveDatas[2]);
		moveSaveAreaHard = int.Parse(saveDatas[3]);
	}

	/// <summary>
	/// stageIndex is a child position under Stage, not an area ID. Indexes past the last child are
	/// ignored.
	/// </summary>
	public void ShowStage(int stageIndex)
	{
		if (_stageObj != null)
		{
			Transform stageTransform = _stageObj.transform.Find("Stage");

			if (stageTransform != null)
			{
				if(stageIndex >= stageTransform.childCount)
					return;

				Transform stage = stageTransform.GetChild(stageIndex);
				if (stage != null)
				{
					SetPanelPosition(stage.transform.localPosition);
				}
			}
		}
	}

	/// <summary>
	/// Returns the cached instance for SelectChapterID, or instantiates its prefab under the quest
	/// box. Chapter 5, for example, loads UI/M4_UI/StageInfo/Chapter5. obj stays null when loading
	/// fails.
	/// </summary>
	private void GetStageGameObject(out GameObject obj)
	{
		obj = null;


		string questAssetPath = string.Format("UI/M4_UI/StageInfo/Chapter{0}", SelectChapterID);

		string objKey = PathUtility.GetObjectName(questAssetPath);

		if (_questGameObjectList.ContainsKey(objKey))
		{
			obj = _questGameObjectList[objKey];
		}
		else
		{
			
			GameObject loadedGo = jRes.LoadData<GameObject>(questAssetPath, "None");
			if (loadedGo)
			{
				
				obj = NGUITools.AddChild(_trQuestBox.gameObject, loadedGo);

				// The cache is keyed by the loaded prefab's name.
				_questGameObjectList.Add(loadedGo.name, obj);


			}
		}
	}

	private void DisableAllStageGameObject()
	{
		var iter = _questGameObjectList.GetEnumerator();
		while (iter.MoveNext())
		{
			var go = iter.Current.Value;
			go.SetActive(false);
		}
	}

	void Start()
	{
	}

	/// <summary>
	/// Order matters here. ShowCharacter runs first, so the preview actor can exist before
	/// UpdateStage may start a walk, and the back-button request is handled only after the refresh
	/// that raised it.
	/// </summary>
	public void Update()
	{
		ShowCharacter();

		if (GameManager.instance.questManager.isUpdateQuest)
		{
			GameManager.instance.questManager.isUpdateQuest = false;
			UpdateStage();

			// Fires once per refresh, not every frame.
			EventManager.Instance.TriggerWindowEnter((int)GetMainWindowID());

		}

		UpdateModelRotate();

		if (_needOnClickBackButton)
		{
			OnClickBackButton();
			_needOnClickBackButton = false;
		}
	}

	/// <summary>
	/// val is the area ID bound in UpdateStage, parsed through ToString. Combat stages open the
	/// info popup. A story stage needs one free inventory slot and then starts straight away
	/// through the network manager. Other quest types do nothing.
	/// </summary>
	public void OnSelectStage(object val)
	{

		_selectAreaID = int.Parse(val.ToString());

		QuestInfo qInfo = QuestManager.instance.GetCurrentChapterDataFromChapterID(SelectChapterID).GetQuestInfoFromAreaID(_selectAreaID);

		switch (qInfo.questType)
		{
			case QuestType.NORMAL:
			case QuestType.MIDDLEBOSS:
			case QuestType.BOSS:
				_popupStageInfo.SetStageInfo(qInfo);
				_popupStageInfo.SetActive(true);
				break;

			case QuestType.STORY:
				if (!StaticFunction.CheckInventoryRemain(ItemType.All, 1))
				{
					return;
				}

				MetaNetworkManager.SendQuestStart(qInfo.chapterID, qInfo.questID, null, null, null, false);
				break;
		}
	}

	/// <summary>
	/// Runs from the popup's start button. It stops if the inventory has no free slot, if a HARD
	/// quest not opened through a chapter nest has no selected effect, or if the quest's AP cost
	/// cannot be met. Otherwise it clears the nest type and opens team selection for the quest.
	/// </summary>
	public void OnGotoWindowTeamSelect()
	{
		// 인벤토리가 가득찼을 경우
		if (!StaticFunction.CheckInventoryRemain(ItemType.All, 1))
		{
			return;
		}

		QuestManager qm = QuestManager.instance;
		QuestInfo qInfo = qm.GetCurrentChapterDataFromChapterID(SelectChapterID).GetQuestInfoFromAreaID(_selectAreaID);

		if (qInfo.category == QuestCategory.HARD)
		{
			if (qInfo.openType != QuestOpenType.ChapterNest && qInfo.GetSelectEffectCount() == 0)
			{
				return;
			}
		}

		if (!StaticFunction.CheckKeyItem(qInfo.requireAP))
		{
			return;
		}
		else
		{
			SimulationManager.instance.nestType = NEST_TYPE.NONE;
			WindowTeam window = WindowManager.instance.GetWindow<WindowTeam>();
			window.SetTeamSelectData(qInfo);
			window.SetWindowActive(true);
		}
	}

	/// <summary>
	/// Same inventory gate as team selection, but it marks the nest type as CHAPTER_NEST and opens
	/// the merged waiting room for the selected quest.
	/// </summary>
	public void OnGotoChapterNestList()
	{
		// 인벤토리가 가득찼을 경우
		if (!StaticFunction.CheckInventoryRemain(ItemType.All, 1))
		{
			return;
		}

		QuestManager qm = QuestManager.instance;

		QuestInfo qInfo = qm.GetCurrentChapterDataFromChapterID(SelectChapterID).GetQuestInfoFromAreaID(_selectAreaID);

		if (qInfo == null)
		{
			return;
		}

		SimulationManager.instance.nestType = NEST_TYPE.CHAPTER_NEST;
		PopupManager.instance.windowMergedWaitingRoom.ShowAsChapterNest(qInfo);
	}

	public void OnOpenPopupStageInfo()
	{
		_popupStageInfo.SetActive(true);
	}

	/// <summary>
	/// Chapter-nest quests return null, so the popup's boost selection applies only to regular
	/// stages. The same holds for the ID list below.
	/// </summary>
	public List<ItemKeyType> GetSelectBoostItemGuidList()
	{
		QuestInfo qInfo = QuestManager.instance.GetCurrentChapterDataFromChapterID(SelectChapterID).GetQuestInfoFromAreaID(_selectAreaID);

		if(QuestType.CHAPTERNEST == qInfo.questType)
		{
			return null;
		}

		return _popupStageInfo.GetSelectBoostItemGuidList();
	}

	public List<int> GetSelectBoostItemIDList()
	{
		QuestInfo qInfo = QuestManager.instance.GetCurrentChapterDataFromChapterID(SelectChapterID).GetQuestInfoFromAreaID(_selectAreaID);

		if(QuestType.CHAPTERNEST == qInfo.questType)
		{
			return null;
		}

		return _popupStageInfo.GetSelectBoostItemIDList();
	}

	/// <summary>
	/// Scrolls so the given stage position is centred, clamped to the content bounds minus half the
	/// clip size. With an x extent of 1000 and a clip width of 1280, the limit is 360; pos.x 500
	/// clamps to 360, is negated to -360, and the view moves by the difference from its current x.
	/// </summary>
	private void SetPanelPosition(Vector3 pos)
	{
		_latestPos = pos;

		Vector2 topPosition = new Vector2();

		float xClampingMax = _uiScrollView.bounds.extents.x - _uiQuestBoxPanel.baseClipRegion.z / 2f;
		float yClampingMax = _uiScrollView.bounds.extents.y - _uiQuestBoxPanel.baseClipRegion.w / 2f;
		
		topPosition.x = xClampingMax;
		topPosition.y = yClampingMax;
		pos.x = Mathf.Clamp(pos.x, topPosition.x * -1, topPosition.x) * -1;
		pos.y = Mathf.Clamp(pos.y, topPosition.y * -1, topPosition.y) * -1;

		Vector3 clampValue = pos - _uiScrollView.transform.localPosition;
		
		_uiScrollView.MoveRelative(clampValue);
	}

	/// <summary>
	/// Runs on enter and resume. It does its work only once after SetRestoreLast.
	/// </summary>
	void InitStageWindow()
	{
		if (_bRestoreLast)
		{
			_bRestoreLast = false;

			// 캐쉬된 오브젝트가 있고 캐쉬된 시간이 스테이지 정보가 업데이트된 시간과 같은 경우
			// quest를 시작하기 전에 chapter 정보를 변경했으면 stage 오브젝트가 캐쉬에 등록되지 않는다.
			if (GameManager.instance.villageController != null &&
				GameManager.instance.villageController.cachedChpaterObject != null)
			{
				GameObject obj = GameManager.instance.villageController.cachedChpaterObject;
				// The adopted object has its local transform reset and is cached under its own
				// name, so GetStageGameObject can find it. The village reference is cleared so it
				// is adopted only once.
				obj.transform.parent = _trQuestBox;
				obj.transform.localPosition = Vector3.zero;
				obj.transform.localScale = Vector3.one;
				obj.transform.localRotation = Quaternion.identity;
				this._questGameObjectList.Add(obj.name, obj);
				GameManager.instance.villageController.cachedChpaterObject = null;
			}

			// Hide 3D Model Camera
			if (VillageHud.instance != null)
			{
				VillageHud.instance.Hide3dCamera();
			}

		}

	}

	public override void OnEnterWindow(E_MAIN_WINDOW_ID prevWindowID)
	{
		InitStageWindow();
		_popupStageInfo.gameObject.SetActive(false);

		// The chapter-nest list is reopened if it was saved for this window, unless a quest is
		// about to auto-run.
		if (WindowChapterNest.IsRestoreWindow(GetMainWindowID()) == true && AutoRunQuest == false)
		{
			onShowChapterNestList();
		}
	}

	public override void OnResumeWindow(E_MAIN_WINDOW_ID prevWindowID)
	{
		InitStageWindow();

		if (WindowChapterNest.IsRestoreWindow(GetMainWindowID()) == true && AutoRunQuest == false) {
			onShowChapterNestList();
		}
	}

	public override void OnExitWindow()
	{
		HideUtilWindowsForPause();
		HideSelectedCharacter();
	}

	/// <summary>
	/// Passes saveState true, so the chapter-nest restore info survives the pause.
	/// </summary>
	public override void OnPauseWindow()
	{
		HideUtilWindows(true, false);
		HideSelectedCharacter();
	}

	/// <summary>
	/// Closes open overlays in a fixed order: user info, etc inventory, team, chapter nest, then
	/// the stage popup. With hideOnlyFirst it returns after the first one it closes. Closing the
	/// popup always returns at once. When no chapter nest is open and saveState is false, the nest
	/// restore info is cleared. It returns whether anything was hidden.
	/// </summary>
	public override bool HideUtilWindows(bool saveState, bool hideOnlyFirst)
	{
		bool isHideWindow = false;

		if (IsActiveWindow<WindowUserInfo>())
		{
			WindowUserInfo w = WindowManager.instance.GetWindow<WindowUserInfo>();
			w.OnBack();
			isHideWindow = true;
			if (hideOnlyFirst)
				return true;
		}
		
		if (IsActiveWindow<WindowEtcInventory>())
		{
			HideActiveWindow<WindowEtcInventory>();
			isHideWindow = true;
			if (hideOnlyFirst)
				return true;
		}


		if(IsActiveWindow<WindowTeam>()) {
			HideActiveWindow<WindowTeam>();
			isHideWindow = true;
			if (hideOnlyFirst) {
				// Closing team selection by a back press goes back to the chapter-nest list if
				// that is where the player came from.
				if (WindowChapterNest.IsRestoreWindow(GetMainWindowID()) == true) {
					onShowChapterNestList();
				}
				return true;
			}
		}

		if( IsActiveWindow<WindowChapterNest>() )
		{
			WindowChapterNest w = WindowManager.instance.PeekWindow<WindowChapterNest>();

			if (hideOnlyFirst)
			{
				w.OnBack();
				return true;
			}
			else
			{
				w.SetWindowActive(false);
			}
		}
		else
		{
			if (saveState == false)
			{
				WindowChapterNest.clearRestoreWindowInfo();
			}
		}

		if (_popupStageInfo.gameObject.activeSelf)
		{
			_popupStageInfo.SetActive(false);
			// PopUp 화면이 계속 표시되도록 예외 처리
			PopupManager.instance.TryToHidePopupItemToolTip();
			return true;
		}

		return isHideWindow;
    }

    /// <summary>
    /// Back presses unwind in layers: one overlay first, then the window stack, and finally the
    /// world map.
    /// </summary>
    public override void OnClickBackButton()
	{
		if (HideUtilWindows(false, true))
		{
			return;
		}

		if (TryToPopWindow())
		{
			return;
		}

		WindowWorldMap w = WindowManager.instance.GotoWindow<WindowWorldMap>();

		if(w != null)
			w.SetTargetPosition();
	}
	
	/// <summary>
	/// Retried every frame until a player actor is found. The camera is switched on even when none
	/// exists yet. The actor is moved to the detached model position, faces the same way, and idles
	/// there with its weapon grade effect hidden.
	/// </summary>
	private void ShowCharacter()
	{
		if (_showPreview)
		{
			return;
		}

		_modelViewCamera.gameObject.SetActive(true);

		PlayerActor playerActor = GameManager.instance.currentGameModeController.teamManager.GetPlayerActor(1, GameManager.instance.playerData.mainCharacterGUID);

		if (playerActor != null)
		{
			_showPreview = true;

            _prevTransform = playerActor.transform;
			_prevActive = playerActor.actorController.gameObject.activeSelf;
			_prevPosition = playerActor.transform.position;
			_prevRotation = playerActor.transform.rotation;
            
             
            if (GameTestProperty.bSimulationMode == false)
            {
                // Outside simulation mode the agent is turned off, so it does not drive the
                // actor's transform while the actor stands at the preview spot.
                _prevNavMeshAgent = playerActor.actorController.navMeshAgent;
                _prevNavMeshAgent.enabled = false;
            }
			
			PlayerActor conPlayerActor = GameManager.instance.currentGameModeController.teamManager.GetPlayerControllerActor();
			if (conPlayerActor != null)
			{
				_prevLookAt = conPlayerActor.transform.position;
			}

			playerActor.actorController.gameObject.SetActive(true);

			playerActor.transform.position = _modelPosition.position;
            playerActor.transform.rotation = _modelPosition.rotation;

            playerActor.actorController.RunEnd();
            
			playerActor.actorController.SetAnimation(ActionKind.IDLE, 0);

			_characterData = playerActor.characterData;
			_characterData.GetActorBody().forceHideWeaponGradeEffectObject = true;
			_characterData.GetActorBody().OnChangeParts(playerActor.characterData, CharacterPrefabParts.MainWeapon, string.Empty);

			_actorController = playerActor.actorController;
		}
	}

	/// <summary>
	/// Reverses ShowCharacter. The Unity null check on _prevTransform also skips the restore if the
	/// actor has been destroyed. Clearing _showPreview lets ShowCharacter borrow the actor again on
	/// a later Update.
	/// </summary>
	void HideSelectedCharacter()
	{
		if (!(_showPreview && _prevTransform))
		{
			return;
		}

		if (GameTestProperty.bSimulationMode == false)
		{
			_prevNavMeshAgent.enabled = true;
			CameraController.camera3d.SetCharacterPreviewOff(_prevLookAt);
		}

		_prevTransform.position = _prevPosition;
		_prevTransform.rotation = _prevRotation;

		_prevTransform.gameObject.SetActive(_prevActive);

		_showPreview = false;
		_prevTransform = null;
		_prevNavMeshAgent = null;

		_modelViewCamera.gameObject.SetActive(false);

		_characterData.GetActorBody().OnChangeParts(_characterData, CharacterPrefabParts.MainWeapon, string.Empty);
		_actorController.SetAnimation(ActionKind.IDLE, 0);
	}

	/// <summary>
	/// Builds the walk's waypoints from area fromIndex to the next area. The post-increment means
	/// SetPath(2) uses area 2's item, then area 3's line boxes, then area 3's item. Stopping by
	/// name first replaces any walk already running.
	/// </summary>
	void SetPath(int fromIndex)
	{
		StopCoroutine("CoMoveModel");
		List<Transform> wayList = new List<Transform>();

		wayList.Add(stageInfoItemDic[fromIndex++].transform);

		for (int i = 0; i < stageInfoItemDic[fromIndex].uiLineBoxList.Length; i++)
		{
			wayList.Add(stageInfoItemDic[fromIndex].uiLineBoxList[i].transform);
		}

		wayList.Add(stageInfoItemDic[fromIndex].transform);

		StartCoroutine("CoMoveModel", wayList);
	}

	/// <summary>
	/// Moves the model along each segment at 0.65 world units per second of scaled time, in the XY
	/// plane only, and snaps to each waypoint at the end of its segment. At the end it faces 180,
	/// idles and lights the latest stage effect.
	/// </summary>
	private IEnumerator CoMoveModel(List<Transform> controlPosition)
	{
		_actorController.SetAnimation(ActionKind.RUN_01, 0);

		int i = 0;
		while ((i + 1 ) < (controlPosition.Count))
		{
			Vector3 pos1 = new Vector3(controlPosition[i].position.x, controlPosition[i].position.y);
			Vector3 pos2 = new Vector3(controlPosition[i + 1].position.x, controlPosition[i + 1].position.y);
			Vector3 dir = Vector3.Normalize(pos2 - pos1);

			float distance = Vector3.Distance(pos1, pos2);

			float fSt = Time.time;
			float fDt = 0f;

			_modelObj.transform.position = controlPosition[i].position;

			// Turns the screen direction into a facing angle. Moving right gives 0, which plus 90
			// is 90. Moving down gives an atan2 of -90, negated to 90, plus 90 is 180, the same as
			// the resting angle.
			targetAngle = (Mathf.Atan2(dir.y, dir.x)) * Mathf.Rad2Deg * -1;
			if (targetAngle < 0f)
			{
				targetAngle += 360f;
			}
			targetAngle += 90f;

			if (targetAngle > 360f)
			{
				targetAngle -= 360f;
			}
			

			while (true)
			{
				Vector3 newPos = controlPosition[i].position + dir * .65f * fDt;

				if (distance < Vector3.Distance(controlPosition[i].position, newPos))
					break;
				
				_modelObj.transform.position = newPos;
				yield return null;
				fDt = Time.time - fSt;
			}

			_modelObj.transform.position = controlPosition[i + 1].position;

			i++;
		}

		targetAngle = 180f;
		_actorController.SetAnimation(ActionKind.IDLE, 0);

		if (stageInfoItemDic.ContainsKey(_lastStageIndex))
			stageInfoItemDic[_lastStageIndex].stageCharEffectObj.SetActive(true);
	}

	/// <summary>
	/// Turns the preview actor toward targetAngle at 360 degrees per second, choosing the shorter
	/// way around. From 100 toward 180 at 60 fps it gains 6 degrees per frame until passing 180,
	/// then snaps to the target. The rotation is rebuilt from identity, so only the Y angle
	/// remains.
	/// </summary>
	void UpdateModelRotate()
	{
		if (_actorController == null)
			return;

		float curAngle = _actorController.transform.rotation.eulerAngles.y;

		float curValue = curAngle >= 0 ? curAngle : curAngle + 360;
		float targetValue = targetAngle >= 0 ? targetAngle : targetAngle + 360;

		if (curValue > targetValue - float.Epsilon && curValue < targetValue + float.Epsilon)
			return;

		float abs = 0;
		float flag = 0;
		if (targetValue > curValue)
		{
			if (targetValue - curValue > 180)
			{
				abs = curValue + 360 - targetValue;
				flag = -1;
			}
			else
			{
				abs = targetValue - curValue;
				flag = 1;
			}
		}
		else if(targetValue < curValue)
		{
			if (curValue - targetValue > 180)
			{
				abs = targetValue + 360 - curValue;
				flag = 1;
			}
			else
			{
				abs = curValue - targetValue;
				flag = -1;
			}
		}


		float delta = 360f * flag * Time.deltaTime;

		float rotateAngle = curAngle + delta;

		if (rotateAngle < 0)
		{
			rotateAngle += 360;
		}
		else if (rotateAngle > 360)
		{
			rotateAngle -= 360f;
		}

		if ((flag > 0 && rotateAngle > targetValue) || (flag < 0 && rotateAngle < targetValue))
		{
			rotateAngle = targetAngle;
		}

		_actorController.transform.rotation = Quaternion.identity;
		_actorController.transform.Rotate(0, rotateAngle, 0);
	}

	/// <summary>
	/// Facing in degrees that UpdateModelRotate turns toward. 180 is the resting pose.
	/// </summary>
	private float targetAngle = 180f;

	/// <summary>
	/// Places the chapter label, star box and nest button for the current orientation, and sizes
	/// the clip region and background to the UI root. The panel position is then reapplied, because
	/// its clamp depends on the clip size.
	/// </summary>
	public void OnOrientationChanged()
	{
		// stage label
		if (RotationManager.Instance.isLandscape)
		{
			_uiChapterNameLabel.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-405f, 327.0f);
			_stageStarCountReward.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-104f, -296f);
			transform.Find("ButtonChapterNest").localPosition = RotationManager.Instance.CalcPosScreenRatio(-535f, -227f);
		}
		else
		{
			_uiChapterNameLabel.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-112f, 604f);
			_stageStarCountReward.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-44f, -475f);
			transform.Find("ButtonChapterNest").localPosition = RotationManager.Instance.CalcPosScreenRatio(-262f, -330f);
		}

		// content area
		Vector4 cr = _uiQuestBoxPanel.baseClipRegion;
		cr.z = RotationManager.Instance.uirootWidth;
		cr.w = RotationManager.Instance.uirootHeight;
		_uiQuestBoxPanel.baseClipRegion = cr;

		// back ground texture
		_backGroundTexture.width = RotationManager.Instance.uirootWidth;
		_backGroundTexture.height = RotationManager.Instance.uirootHeight;

		SetPanelPosition(_latestPos);
	}
}
