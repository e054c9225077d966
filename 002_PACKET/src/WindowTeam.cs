/*
 * Drives the team selection screen shown before a battle. It finds its child UI objects once, and
 * is then set up by one of three entry points (an ordinary quest, a dark lair mission or a
 * colosseum match) that all share InitData. The battle is started through a start routine chosen
 * per mode. _selectType picks both the start routine and the previous window to hide or restore,
 * so an entry point must run before the window is shown or the battle button is pressed. Character
 * and potion slots are handled by CharTeamSelectCtrl and PotionSelectCtrl components on the same
 * object. This class handles the list toggle, the mission-limit notice, the info box and the
 * layout for each orientation. Starting a battle writes the party and leader into the player data
 * and QuestManager, then sends the request; replies come back through the OnRecv handlers.
 */
using System.Collections.Generic;
using UnityEngine;

[WindowPrefab(WindowPrefabPath.M4_UI__WindowUI__WindowTeam)]
public class WindowTeam : BaseUtilWindow
{
	//--------------------------------------------------------
    // subClass
    //--------------------------------------------------------
    public enum ListType
    {
        /// <summary>
        /// Each value doubles as an index into _listObj, and MAX is the loop bound in SetListType,
        /// so a new value needs a matching entry in _listObj.
        /// </summary>
        CHARACTER = 0,
        ETC_ITEM,
        MAX,
    }

    public enum CharacterSlotType
    {
        /// <summary>
        /// SetTeamSelectData picks FRIEND_ADD for chapter-nest quests; every other quest, dark lair
        /// and colosseum use NORMAL.
        /// </summary>
        NORMAL = 0,
        FRIEND_ADD,
        MAX,
    }

    public enum TeamSelectType
    {
        /// <summary>
        /// Set by the three entry points and read by OnQuestStart and preWindowSetActive; NOMAL
        /// covers ordinary quests.
        /// </summary>
        NOMAL = 0,
        DARK_LAIR,
        COLOSSEUM,
        MAX,
    }

    //--------------------------------------------------------
    // constValue
    //--------------------------------------------------------
    private const int POTION_SLOT_MAX = 2;
	//--------------------------------------------------------

	//--------------------------------------------------------
	// changeView
	//--------------------------------------------------------
	private ListType                _listType;
	/// <summary>
	/// Filled in Awake with the character list at 0 and the item list at 1; SetListType leaves only
	/// the entry matching _listType active.
	/// </summary>
	private GameObject[]            _listObj;
    private UILabel                 _changeBtnOnLabel;
    private UILabel                 _changeBtnOffLabel;
    private UIButton                _changeBtn;
    private UIButton                _battleBtn;
    private PopupTeamFriendList     _popupTeamFriendList;
    //--------------------------------------------------------

    //--------------------------------------------------------
    // data
    //--------------------------------------------------------
    private QuestInfo               _questInfo;
    /// <summary>
    /// While true, closing the window clears the slots and friend choice and shows the previous
    /// window again; SetWindowActive(true) resets it to true, and SetCloseInitData lets a caller
    /// turn it off before closing.
    /// </summary>
    private bool                    _isCloseInitData;
	private CharTeamSelectCtrl 		_charTeamSelectCtrl;
	private PotionSelectCtrl        _potionSelectCtrl;
    private TeamSelectType          _selectType;
    private GameObject              _infoBoxObj;
    /// <summary>
    /// Three boost item icons, indexed in SetInfoBox by the int value of PopUpStageInfo.BoostItem.
    /// </summary>
    private UISprite[]              _buffItemIconSprite;
    private UILabel                 _gameModeLabel;
    private GameObject              _missionLimitInfoBoxObj;
    private UILabel                 _missionLimitDescLabel;
    private MissionInfo             _missionInfo;
    /// <summary>
    /// True when the mission forbids items or the mode is dark lair or colosseum; it blocks the
    /// list toggle and greys out the toggle button.
    /// </summary>
    private bool                    _isItemUseLimit;
    //--------------------------------------------------------
    public static bool              IsOpenSlot = false;
    //--------------------------------------------------------
    // block obj
    private GameObject _titleObj;
    private GameObject _windowObj;
    /// <summary>
    /// Same child as _infoBoxObj: this reference is only moved on orientation changes, while
    /// _infoBoxObj is only shown or hidden.
    /// </summary>
    private GameObject _InfoBoxObj;
    private GameObject _trigerSetObj;
    private GameObject _leaderSkillBox;
    //--------------------------------------------------------

    public TeamSelectType selectType
    {
        get
        {
            return _selectType;
        }
    }

    /// <summary>
    /// Same key that SetWindowActive passes to LuaScriptManager for the window index and the UI
    /// init.
    /// </summary>
    public override string GetTutorialWindowName()
    {
        return "WINDOW_NEW_TEAM_SELECT";
    }

    /// <summary>
    /// Each child lookup is skipped when its field is already set. Transform.Find returns null for
    /// a missing path, so a renamed child in the prefab makes the following gameObject or
    /// GetComponent call throw here.
    /// </summary>
    private void Awake()
    {
        // blockObj...
        if (_titleObj == null)
        {
            _titleObj = transform.Find("StageTitle").gameObject;
        }
        if (_windowObj == null)
        {
            _windowObj = transform.Find("Window").gameObject;
        }
        if (_InfoBoxObj == null)
        {
            _InfoBoxObj = transform.Find("InfoBox").gameObject;
        }
        if (_trigerSetObj == null)
        {
            _trigerSetObj = transform.Find("TrigerSet").gameObject;
        }
        if (_leaderSkillBox == null)
        {
            _leaderSkillBox = transform.Find("LeaderSkillBox").gameObject;
        }

        if (_charTeamSelectCtrl == null)
        {
            // Reuses a CharTeamSelectCtrl already on this object or adds one, so the prefab may
            // include the component or not.
            _charTeamSelectCtrl = transform.GetComponent<CharTeamSelectCtrl>();
            if (_charTeamSelectCtrl == null)
            {
                _charTeamSelectCtrl = gameObject.AddComponent<CharTeamSelectCtrl>();
            }
        }

        if (_potionSelectCtrl == null)
        {
            _potionSelectCtrl = transform.GetComponent<PotionSelectCtrl>();
            if (_potionSelectCtrl == null)
            {
                _potionSelectCtrl = gameObject.AddComponent<PotionSelectCtrl>();
            }
        }

        if (_listObj == null)
        {
            // Order must match ListType: CHARACTER at 0, ETC_ITEM at 1.
            _listObj = new GameObject[2];
            _listObj[0] = transform.Find("Window/SelectBox/CharacterList").gameObject;
            _listObj[1] = transform.Find("Window/SelectBox/ItemList").gameObject;
        }
        if (_changeBtnOnLabel == null)
        {
            _changeBtnOnLabel = transform.Find("Window/BtnChange/OnLabel").GetComponent<UILabel>();
            // The On label starts with the character caption and the Off label with the item
            // caption; SetListType swaps their texts on every real change.
            _changeBtnOnLabel.SetTextByLocalizedString("GameUI_Menu_Character");
        }
        if (_changeBtnOffLabel == null)
        {
            _changeBtnOffLabel = transform.Find("Window/BtnChange/OffLabel").GetComponent<UILabel>();
            _changeBtnOffLabel.SetTextByLocalizedString("GameUI_Menu_Item");
        }
        if (_changeBtn == null)
        {
            _changeBtn = transform.Find("Window/BtnChange").GetComponent<UIButton>();
            // Handlers are bound by method name, so renaming onChangeListType or OnQuestStart
            // breaks the buttons. A handler is added only to an empty list, which keeps
            // prefab-assigned handlers and avoids adding a second one.
            if (_changeBtn.onClick == null)
            {
                _changeBtn.onClick = new List<EventDelegate>();
            }
            if (_changeBtn.onClick.Count == 0)
            {
                _changeBtn.onClick.Add(new EventDelegate(this, "onChangeListType"));
            }
        }
        if (_battleBtn == null)
        {
            _battleBtn = transform.Find("Window/BtnBattle").GetComponent<UIButton>();
            if (_battleBtn.onClick == null)
            {
                _battleBtn.onClick = new List<EventDelegate>();
            }
            if (_battleBtn.onClick.Count == 0)
            {
                _battleBtn.onClick.Add(new EventDelegate(this, "OnQuestStart"));
            }
        }

        if (_popupTeamFriendList == null)
        {
            _popupTeamFriendList = transform.Find("PopFriendList").GetComponent<PopupTeamFriendList>();
            if (_popupTeamFriendList == null)
            {
                // If PopFriendList has no PopupTeamFriendList, one is added to that child.
                _popupTeamFriendList = transform.Find("PopFriendList").gameObject.AddComponent<PopupTeamFriendList>();
            }
        }

        if (_infoBoxObj == null)
        {
            _infoBoxObj = transform.Find("InfoBox").gameObject;
        }
        if (_buffItemIconSprite == null)
        {
            _buffItemIconSprite = new UISprite[3];
            string findStr = string.Empty;
            for (int i = 0; i < _buffItemIconSprite.Length; i++)
            {
                // D2 pads the 1-based index, giving BuffItemIcon01, BuffItemIcon02 and
                // BuffItemIcon03 for i = 0, 1, 2.
                findStr = string.Format("InfoBox/BuffItemBG/BuffItemIcon/BuffItemIcon{0:D2}", i + 1);
                _buffItemIconSprite[i] = transform.Find(findStr).GetComponent<UISprite>();
            }
        }
        if (_gameModeLabel == null)
        {
            _gameModeLabel = transform.Find("InfoBox/LevelBG/Label").GetComponent<UILabel>();
        }
        if (_missionLimitInfoBoxObj == null)
        {
            _missionLimitInfoBoxObj = transform.Find("MissionLimitInfoBox").gameObject;
        }
        if (_missionLimitDescLabel == null)
        {
            _missionLimitDescLabel = transform.Find("MissionLimitInfoBox/LimitDesc").GetComponent<UILabel>();
        }
    }

    void OnEnable()
    {
        // Subscribes and applies the current orientation at once, so the layout is right on every
        // enable, not only after the next rotation.
        RotationManager.Instance.OnOrientationChanged += new RotationManager.OrientationChangedListener(OnOrientationChanged);
        OnOrientationChanged();
    }

    void OnDisable()
    {
        // A new delegate instance still removes the one added in OnEnable, because delegates
        // compare by target and method.
        RotationManager.Instance.OnOrientationChanged -= new RotationManager.OrientationChangedListener(OnOrientationChanged);
    }

	public void onChangeListType()
	{
        // With items blocked, the button only shows a toast and the list stays on characters.
        if (_isItemUseLimit != false)
        {
            Overlay.instance.ActivateToastMessage(TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_Popup_Toast_CannotPotionItem"));

            return;
        }

		if (_listType == ListType.CHARACTER)
		{
			SetListType(ListType.ETC_ITEM);
		}
		else if	(_listType == ListType.ETC_ITEM)
		{
			SetListType(ListType.CHARACTER);
		}
	}

	public void SetListType(ListType listType)
	{
		// Returning early on the current type keeps the label swap below tied to a real change, so
		// the captions stay in step with the visible list.
		if (listType == _listType)
			return;

        // 스왑을 하기 위한 임시 변수.
        if (_listType != listType)
        {
            string labelSwap = _changeBtnOffLabel.text;
            _changeBtnOffLabel.text = _changeBtnOnLabel.text;
            _changeBtnOnLabel.text = labelSwap;
        }

		_listType = listType;
		for (int i = 0; i < (int)ListType.MAX; ++i)
		{
			_listObj[i].SetActive((int)_listType == i);
		}

        if (_listType == ListType.ETC_ITEM)
        {
            // The item grid is repositioned each time it becomes the visible list.
            _potionSelectCtrl.UpdateGridReposition();
        }
	}

	//--------------------------------------------------------
	// choice utility
	//--------------------------------------------------------
    private PopUpStageInfo.BoostItem GetBoostItemEnum(int itemID)
    {
        // Maps 11005 to EXP, 11006 to GOLD and 11007 to ITEM; any other ID falls back to EXP, so
        // it lights the EXP icon.
        int itemIDValue = itemID;
        switch (itemIDValue)
        {
            case 11005:
                return PopUpStageInfo.BoostItem.EXP;
            case 11006:
                return PopUpStageInfo.BoostItem.GOLD;
            case 11007:
                return PopUpStageInfo.BoostItem.ITEM;
        }

        return PopUpStageInfo.BoostItem.EXP;
    }

    private void SetInfoBox(QuestInfo quest)
    {
        // BoostItemIcon
        for (int i = 0; i < _buffItemIconSprite.Length; i++)
        {
            // All icons are hidden first so icons from an earlier quest do not linger.
            _buffItemIconSprite[i].gameObject.SetActive(false);
        }

        List<int> selectBoostItemList = null;
        // The category test reads _questInfo while the chapter-nest test reads the quest argument,
        // so SetTeamSelectData assigns _questInfo before calling this.
        if ((_questInfo.category == QuestCategory.MAIN) || (_questInfo.category == QuestCategory.HARD))
        {
            if (quest.questType != QuestType.CHAPTERNEST)
            {
                // 선택한 보스작 아이템 리스트 받음.
                WindowStage stageWindow = WindowManager.instance.GetWindow<WindowStage>();
                selectBoostItemList = stageWindow.GetSelectBoostItemIDList();

                if (selectBoostItemList != null)
                {
                    int popUpItemIndex = 0;
                    PopUpStageInfo.BoostItem selBoostItem;
                    // GOLD, CP, TICKET
                    for (int i = 0; i < selectBoostItemList.Count; ++i)
                    {
                        // ItemID로 찾아서 그 인덱스에 해당하는 버튼(= PopUpItem)을 활성화 함.
                        selBoostItem = GetBoostItemEnum(selectBoostItemList[i]);
                        popUpItemIndex = (int)selBoostItem;
                        // Two selected items that map to the same enum value just activate the
                        // same icon twice.
                        _buffItemIconSprite[popUpItemIndex].gameObject.SetActive(true);
                    }
                }
            }
        }

        // set game mode
        string modeText = string.Empty;
        // EVENT and WEEK show the quest's own description as the mode, HARD shows the hard label,
        // and every other category, MAIN included, shows the normal label.
        switch (quest.category)
        {
            case QuestCategory.EVENT:
                modeText = string.Format(TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_Popup_TeamSelect_Mode"), TableManager.instance.GetTable<String2Table>().GetStringData(quest.descriptionID));
                break;
            case QuestCategory.WEEK:
                modeText = string.Format(TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_Popup_TeamSelect_Mode"), TableManager.instance.GetTable<String2Table>().GetStringData(quest.descriptionID));
                break;
            case QuestCategory.HARD:
                modeText = string.Format(TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_Popup_TeamSelect_Mode"), TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_WindowWorldMap_Hard"));
                break;
            case QuestCategory.NEST:
            case QuestCategory.PROMOTION:
            default:
                modeText = string.Format(TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_Popup_TeamSelect_Mode"), TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_WindowWorldMap_Normal"));
                break;
        }
        _gameModeLabel.SetTextTag("multiple combined: gameMode", modeText);
           
    }

    /// <summary>
    /// Shared setup for all three modes: resets the accompanying friend, loads mission options,
    /// returns to the character list, decides the item and revive limits and shows the matching
    /// notice. When GetMissionInfo gives null, as the colosseum's 0 may, both limits start false.
    /// </summary>
    private void InitData(int missionID)
    {
        FriendManager.instance.InitAccompanyFriend();
        _missionInfo = TableManager.instance.GetTable<QuestTable>().GetMissionInfo(missionID);
        // SetListType does not look at _isItemUseLimit, so the list always resets to characters
        // here, even before the new limit is known.
        SetListType(ListType.CHARACTER);

        _isItemUseLimit = false;
        bool isNoReviveLimit = false;
        if (_missionInfo != null)
        {
            _isItemUseLimit = _missionInfo.IsUseLimitMissionBy(MISSION_OPTION.ITEM_USE_LIMIT);
            isNoReviveLimit = _missionInfo.IsUseLimitMissionBy(MISSION_OPTION.REVIVE_LIMIT);
        }

        // These modes force both limits whatever the mission data says.
        if (_selectType == TeamSelectType.DARK_LAIR || _selectType == TeamSelectType.COLOSSEUM)
        {
            _isItemUseLimit = true;
            isNoReviveLimit = true;
        }

        if (_isItemUseLimit == true)
        {
            _changeBtnOnLabel.color = Color.gray;
            _changeBtnOffLabel.color = Color.gray;
            _changeBtn.transform.Find("BackGround/Sprite").GetComponent<UISprite>().color = Color.gray;
            _changeBtn.defaultColor = Color.gray;
        }
        else
        {
            // Enabled colors: gold for the On label, white for the Off label and the button.
            _changeBtnOnLabel.color = new Color(1.0f, 0.82f, 0.25f);
            _changeBtnOffLabel.color = Color.white;
            _changeBtn.transform.Find("BackGround/Sprite").GetComponent<UISprite>().color = Color.white;
            _changeBtn.defaultColor = Color.white;
        }

        // The potion control gets the same flag so its slots match the blocked or open state.
        _potionSelectCtrl.InitEtcItemSlot(_isItemUseLimit);

        if (_isItemUseLimit == false && isNoReviveLimit == false)
        {
            _missionLimitInfoBoxObj.SetActive(false);
        }
        else
        {
            _missionLimitInfoBoxObj.SetActive(true);
            string locString = string.Empty;
            // Example: dark lair forces both flags, so BlockAll is shown; a normal mission with
            // only ITEM_USE_LIMIT gets BlockUseItem.
            if (_isItemUseLimit == true && isNoReviveLimit == true)
            {
                locString = "GameUI_Popup_TeamSelect_BlockAll";
            }
            else if (_isItemUseLimit == true)
            {
                locString = "GameUI_Popup_TeamSelect_BlockUseItem";
            }
            else if (isNoReviveLimit == true)
            {
                locString = "GameUI_Popup_TeamSelect_BlockRevival";
            }
            _missionLimitDescLabel.SetTextByLocalizedString(locString);
        }
    }

	/// <summary>
	/// Entry point for ordinary quests. InitData runs first to reset the list and limits.
	/// _questInfo is set before SetInfoBox, the start routine and the friend popup read it. The
	/// friend choice is cleared last.
	/// </summary>
	public void SetTeamSelectData(QuestInfo quest)
	{
        _infoBoxObj.SetActive(true);
        _selectType = TeamSelectType.NOMAL;

        InitData(quest.missionID);

        _questInfo = quest;

        if (quest.questType == QuestType.CHAPTERNEST)
        {
            _charTeamSelectCtrl.InitCharacterSlot(CharacterSlotType.FRIEND_ADD,_selectType);
        }
        else
        {
            _charTeamSelectCtrl.InitCharacterSlot(CharacterSlotType.NORMAL,_selectType);
        }

        SetInfoBox(quest);

        _popupTeamFriendList.selectFriendGUID = PlayerKeyType.DefaultValue;
	}

    public void SetDarkLairTeamSelect(DarkLairMissionData darkLairData)
    {
        // Entry point for dark lair. int.Parse throws FormatException on a non-numeric mission ID.
        // _questInfo is left as it was.
        _infoBoxObj.SetActive(false);
        _selectType = TeamSelectType.DARK_LAIR;

        InitData(int.Parse(darkLairData.m_DarkLairMissionID));

        _charTeamSelectCtrl.InitCharacterSlot(CharacterSlotType.NORMAL, _selectType);
    }

    public void SetColosseumTeamSelect()
    {
        _infoBoxObj.SetActive(false);
        _selectType = TeamSelectType.COLOSSEUM;

        // Colosseum has no mission row, so 0 is passed and the limits come from the mode check in
        // InitData.
        InitData(0);

        _charTeamSelectCtrl.InitCharacterSlot(CharacterSlotType.NORMAL, _selectType);
    }

    public void UpdateFriendCharSlotData(FriendManager.FriendInfo info)
    {
        _charTeamSelectCtrl.UpdateFriendCharSlotData(info);
    }

    public void OnShowPopFriendList(GameObject obj)
    {
        // The popup is opened from the callback handed to the friend load, not directly here.
        FriendManager.instance.LoadRecommandFrinedInfo(DoShowPopFriendList);
    }

    private void DoShowPopFriendList()
    {        
        _popupTeamFriendList.OnShowFriendList(_questInfo);
    }

    public bool IsCharacterSelected(CharacterData charData)
    {
        return _charTeamSelectCtrl.IsCharacterSelected(charData);
    }

    public void ForceSelectCharacter(CharacterData charData)
    {
        _charTeamSelectCtrl.ForceSelectCharListItem(charData);
    }

    public void SetCloseInitData(bool value)
    {
        _isCloseInitData = value;
    }

    /// <summary>
    /// Shows or hides the window and sets the main menu, village UI and idle motion to the opposite
    /// state. On open it resets _isCloseInitData to true, runs the Lua UI init and fires the enter
    /// event. On close it clears selections only while the flag is true, then fires the exit event.
    /// The previous window is hidden on open and shown on close only under the same flag, so
    /// SetCloseInitData(false) before closing keeps the selection and leaves the previous window
    /// hidden.
    /// </summary>
    public override void SetWindowActive(bool active)
	{        
		gameObject.SetActive(active);

        StaticFunction.SetMainMenuButtonGroup(!active);

		VillageHud.instance.SetActiveVillageUIObject(!active);

		VillageModeController temp = GameManager.instance.currentGameModeController as VillageModeController;
		// Only the village mode controller has idle motions to pause; in other modes the cast
		// gives null and this is skipped.
		if(temp != null)
			temp.SetActorUpdateIdleMotion(!active);

        int windowIndex = LuaScriptManager.Instance.GetLuaConstValue("WINDOW_NEW_TEAM_SELECT", false);

        if (active)
        {
            _isCloseInitData = true;
            LuaScriptManager.Instance.OnInitializeUI("WINDOW_NEW_TEAM_SELECT");
            EventManager.Instance.LateTriggerWindowEnter(windowIndex);
        }
        else
        {
            if (_isCloseInitData == true)
            {
                _charTeamSelectCtrl.ClearCharacterSlot();
                _popupTeamFriendList.ResetSelectData();
            }

            EventManager.Instance.LatentTriggerEvent(E_EVENT_TYPE.WINDOW_EXIT, windowIndex);
        }

        _charTeamSelectCtrl.SetLight(active);

        if (_isCloseInitData == true)
        {
            preWindowSetActive(!active);
        }

        if (!active)
        {
            // The 3D camera is restored on every close, whatever the flag.
            CameraController.camera3d.RestoreCameraPosition();
        }
	}

    private void preWindowSetActive(bool active)
    {
        // 튜토리얼일 경우 자원은 윈도우가 바뀌고 나서
        // 기다림처리해서 없어질때 켜주고 있다.
        // 그래서 여기서 액티브를 다루지 말아야 한다.

        // 타입에 따른 창을 활성화/비활성화 한다.
		if (_selectType == TeamSelectType.NOMAL)
		{
			// For ordinary quests the window depends on the category: event and weekly windows are
			// peeked from the window stack, and anything else is the current main window.
			switch (_questInfo.category)
			{
				case QuestCategory.EVENT:
				{
					WindowEventQuest ui = WindowManager.instance.PeekWindow<WindowEventQuest>();
					ui.gameObject.SetActive(active);
				}
				break;
				case QuestCategory.WEEK:
				{
					WindowWeeklyQuest ui = WindowManager.instance.PeekWindow<WindowWeeklyQuest>();
					ui.gameObject.SetActive(active);
				}
				break;
				default:
				{
					BaseWindow ui = WindowManager.instance.GetCurrentMainWindow();
					ui.gameObject.SetActive(active);
				}
				break;
			}
		}
        else if (_selectType == TeamSelectType.DARK_LAIR)
        {
            WindowDarkLairMission ui = WindowManager.instance.PeekWindow<WindowDarkLairMission>();
            ui.gameObject.SetActive(active);
        }
        else if (_selectType == TeamSelectType.COLOSSEUM)
        {
            WindowColosseum ui = WindowManager.instance.PeekWindow<WindowColosseum>();
            ui.gameObject.SetActive(active);
        }
    }

	public void OnQuestStart()
	{
        // Sets the tutorial flag, then dispatches to the start routine for _selectType and hands
        // the selected potions to the battle potion manager. The potion step runs even when the
        // start routine returned early on a failed check.
        if (GameManager.instance.IsTutorialWidgetActive(false) == true)
        {
            Popup_MergedRecover.isEnterByTutorial = true;
        }

		if (_selectType == TeamSelectType.NOMAL)
		{
            NormalGameStart();
		}
        else if (_selectType == TeamSelectType.DARK_LAIR)
        {
            DarkLairGameStart();
        }
        else if (_selectType == TeamSelectType.COLOSSEUM)
        {
            ColosseumGameStart();
        }

        // 선택된 포션 아이템 넣어줌.
        ItemData uniqueItem = null;
        ItemData multiItem  = null;
        _potionSelectCtrl.GetSelectPostionItem(out uniqueItem, out multiItem);
        GameManager.instance.battlePotionManager.InitializeBattlePotion(uniqueItem, multiItem);
	}

    private void NormalGameStart()
    {
		// Simulation mode skips every check below and sends a start through SimulationManager
		// instead.
		if (GameTestProperty.bSimulationMode == true)
		{
			OnQuestStart_Simulation();
			return;
		}

		// The AP key item check and the empty-team check can each stop the start with no request
		// sent.
		if (StaticFunction.CheckKeyItem(_questInfo.requireAP) == false)
			return;

        if (_charTeamSelectCtrl.IsAllEmptyCharSlot() == true)
        {
            Overlay.instance.ActivateToastMessage(TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_Popup_Toast_MustSelectCharacter"));
            return;
        }

        List<CharacterKeyType> tempList = new List<CharacterKeyType>();
		_charTeamSelectCtrl.GetSelectedGuidListData(tempList);

        // 캐릭터 포지션 유지를 위해 set해주는 부분
        GameManager.instance.playerData.ResetPartyPosition();
        // Positions are reset first so characters from an earlier party do not stay marked.
        for (int i = 0; i < tempList.Count; i++)
        {
            GameManager.instance.playerData.SetPartyPosition(tempList[i], true);
        }

        GameManager.instance.playerData.leaderCharacterGuid = _charTeamSelectCtrl.GetSelectedLeaderGuid();

        // During the tutorial the selected characters and potions are not saved.
        if (GameManager.instance.IsTutorialWidgetActive(false) == false)
        {
            _charTeamSelectCtrl.SaveSelectedPlayerData();

            bool isLimitChecked = _missionInfo != null && _missionInfo.IsUseLimitMissionBy(MISSION_OPTION.ITEM_USE_LIMIT);

            if (_selectType == TeamSelectType.DARK_LAIR)
            {
                isLimitChecked = true;
            }
            
            if (isLimitChecked != true)
            {
                _potionSelectCtrl.SaveSelectedBattlePotionItem();
            }
        }

        List<ItemKeyType> boostItemList = null;        
        // Boost items apply only to main and hard quests outside chapter nests, the same rule
        // SetInfoBox uses for the icons; otherwise null is stored and sent.
        if ((_questInfo.category == QuestCategory.MAIN) || (_questInfo.category == QuestCategory.HARD))
        {
            if (_questInfo.questType != QuestType.CHAPTERNEST)
            {
                WindowStage stageWindow = WindowManager.instance.GetWindow<WindowStage>();
                boostItemList = stageWindow.GetSelectBoostItemGuidList();
            }
        }

        QuestManager.instance.selectedCharacterGuidList = tempList;
        QuestManager.instance.selectedBoostItemGuidList = boostItemList;

        // One ChapterDownloader is reused per window object.
        ChapterDownloader cd = GetComponent<ChapterDownloader>();

        if (cd == null)
        {
            cd = gameObject.AddComponent<ChapterDownloader>();
        }

        // The start request is wrapped in a callback for the downloader; it captures tempList and
        // boostItemList, so those are the lists it sends.
        System.Action gameStart = () =>
        {
            MetaNetworkManager.SendQuestStart(_questInfo.chapterID, _questInfo.questID, tempList, null, boostItemList, false);
        };

        cd.InitSingleQuestDownloader(_questInfo.questID, gameStart);
    }

    private void DarkLairGameStart()
    {
        // Same party setup as the normal start, but with no simulation or AP check and no tutorial
        // test before saving. The request goes through SendQuestStart_DarkLair with
        // OnRecvQuestStart as the reply handler.
        if (_charTeamSelectCtrl.IsAllEmptyCharSlot() == true)
        {
            Overlay.instance.ActivateToastMessage(TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_Popup_Toast_MustSelectCharacter"));
            return;
        }

        List<CharacterKeyType> tempList = new List<CharacterKeyType>();
        _charTeamSelectCtrl.GetSelectedGuidListData(tempList);

        // 캐릭터 포지션 유지를 위해 set해주는 부분
        GameManager.instance.playerData.ResetPartyPosition();
        for (int i = 0; i < tempList.Count; i++)
        {
            GameManager.instance.playerData.SetPartyPosition(tempList[i], true);
        }

        GameManager.instance.playerData.leaderCharacterGuid = _charTeamSelectCtrl.GetSelectedLeaderGuid();

        _charTeamSelectCtrl.SaveSelectedPlayerData();

        bool isLimitChecked = _missionInfo != null && _missionInfo.IsUseLimitMissionBy(MISSION_OPTION.ITEM_USE_LIMIT);

        if (_selectType == TeamSelectType.DARK_LAIR)
        {
            isLimitChecked = true;
        }

        if (isLimitChecked != true)
        {
            _potionSelectCtrl.SaveSelectedBattlePotionItem();
        }

        WindowDarkLairMission darkLairWindow = WindowManager.instance.GetWindow<WindowDarkLairMission>();
        // The floor comes from the dark lair window's current selection; OnRecvQuestStart repeats
        // the same lookup.
        DarkLairMissionData darkLairData = QuestManager.instance.processDarkLairInfo.GetDarkLairMissionDataOfFloorIndex(darkLairWindow.GetSelectFloorIndex());

        int fakeChapterID = 999;
        // Packs group, floor and mission into one ID. Example: group 2, floor 3 and mission "45"
        // give 900000000000 + 20000000000 + 300000000 + 45 = 920300000045. Each field stays
        // separate only while the floor is below 100 and the mission number is below 100000000.
        long fakeQuestID = 900000000000L + (10000000000L * darkLairData.m_DarkLairGroup) + (100000000L * darkLairData.m_DarkLairFloor) + long.Parse(darkLairData.m_DarkLairMissionID);

        QuestManager.instance.selectedCharacterGuidList = tempList;

        ChapterDownloader cd = GetComponent<ChapterDownloader>();

        if (cd == null)
        {
            cd = gameObject.AddComponent<ChapterDownloader>();
        }

        System.Action gameStart = () =>
        {
            MetaNetworkManager.SendQuestStart_DarkLair(fakeChapterID, fakeQuestID, tempList, OnRecvQuestStart);
        };

        cd.InitSingleDarkLairDownloader(darkLairData, gameStart);
    }

    private void ColosseumGameStart()
    {
        // Needs a non-empty team with at least PartyMemberLimit members. Example: with a limit of
        // 3 and two slots filled, the toast shows 3 and nothing is sent.
        if (_charTeamSelectCtrl.IsAllEmptyCharSlot() == true)
        {
            Overlay.instance.ActivateToastMessage(TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_Popup_Toast_MustSelectCharacter"));
            return;
        }

        // 파라메타 정리.

        ColosseumData clsData = TableManager.instance.GetTable<ColosseumTable>().GetColosseumData(ColosseumManager.Instance.selectedColossumID);

        if (_charTeamSelectCtrl.GetSelectedSlotCount() < clsData.PartyMemberLimit)
        {
            Overlay.instance.ActivateToastMessage(string.Format(TableManager.instance.GetStringData("GameUI_Popup_Toast_AlertPartyMemberLimit"), clsData.PartyMemberLimit));
            return;
        }

        // Unlike the other modes, the player data is saved before the GUID list is read.
        _charTeamSelectCtrl.SaveSelectedPlayerData();

        List<CharacterKeyType> tempList = new List<CharacterKeyType>();
        _charTeamSelectCtrl.GetSelectedGuidListData(tempList);

        // 캐릭터 포지션 유지를 위해 set해주는 부분
        GameManager.instance.playerData.ResetPartyPosition();
        for (int i = 0; i < tempList.Count; i++)
        {
            GameManager.instance.playerData.SetPartyPosition(tempList[i], true);
        }

        GameManager.instance.playerData.leaderCharacterGuid = _charTeamSelectCtrl.GetSelectedLeaderGuid();

        List<CharacterKeyType> cskT = tempList;

        // The tier test (Batch) state sends a tier test start, and the Match state starts a fight
        // against the selected target. In any other state, no request is sent.
        if (ColosseumManager.Instance.currColosseumState == ColosseumState.Batch)
        {
            MetaNetworkManager.SendPvpTierTestStart(OnRecvPvpTierTestStart, cskT);
        }
        else if( ColosseumManager.Instance.currColosseumState == ColosseumState.Match )
        {
            // PvpStart 패킷을 보낸다.
            MetaNetworkManager.SendPvpStart(
                OnRecvPvpStart
              , ColosseumManager.Instance.selectTargetPlayerData.PlayerData.userId
              , cskT
            );
        }
    }
    /// <summary>
    /// Reply handler for the tier test. It clears the loading indicator for this request in every
    /// case. Only on success does it store the opponent party and pass the reply to QuestManager;
    /// on error nothing else happens here.
    /// </summary>
    private void OnRecvPvpTierTestStart(object req, ApiClient client)
    {
        // 로딩 인디케이터를 종료한다.
        Overlay.instance.DeactivateLoadingIndicatorReq(req);

        // 인풋 블록 패킷을 형변환한다.
        PktPvpTierTestStart clsReqPTTStart = (PktPvpTierTestStart)req;

        // 에러가 없는 경우...
        if (!clsReqPTTStart.IsError())
        {
            // 상대편의 파티 정보를 파라메타로 저장한다.
            ColosseumManager.Instance.selectPlayerData = clsReqPTTStart.response.PartyData;

            // 퀘스트를 시작한다.
            QuestManager.instance.OnRecvQuestStart(req, client);
        }
    }
    /// <summary>
    /// Same as the tier test handler, but it also stores the PvP key from the reply before
    /// starting.
    /// </summary>
    private void OnRecvPvpStart(object req, ApiClient client)
    {
        // 로딩 인디케이터를 종료한다.
        Overlay.instance.DeactivateLoadingIndicatorReq(req);

        // 인풋 블록 패킷을 형변환한다.
        PktPvpStart clsReqPvpStart = (PktPvpStart)req;

        // 에러가 없는 경우...
        if (!clsReqPvpStart.IsError())
        {
            // 컬오세오 PvP키와 상대편의 파티 정보를 파라메타로 저장한다.
            ColosseumManager.Instance.pvpKey = clsReqPvpStart.response.PVPKey;
            ColosseumManager.Instance.selectPlayerData = clsReqPvpStart.response.PartyData;

            // 퀘스트를 시작한다.
            QuestManager.instance.OnRecvQuestStart(req, client);
        }
    }
    public void OnRecvQuestStart(object req, ApiClient client)
    {
        // 다크레어 관련 로직에 따라 fakeQuest 뿐만이 아닌 실제 층 값도 서버에 알려주어야 하지만 
        // 혹시 몰라 추후 확장용으로 남겨 둠
        WindowDarkLairMission darkLairWindow = WindowManager.instance.GetWindow<WindowDarkLairMission>();
        // Records the floor selected in the dark lair window on the dark lair progress, then
        // forwards the reply to the quest manager's usual handler.
        QuestManager.instance.processDarkLairInfo.SetCurrentFloorIndex(darkLairWindow.GetSelectFloorIndex());

        GameManager.instance.questManager.OnRecvQuestStart(req, client);
    }

	private void OnQuestStart_Simulation()
	{
		// Reached only from NormalGameStart in simulation mode; sends the chapter and quest IDs
		// without any team data.
		SimulationManager.instance.SendStart(_questInfo.chapterID, _questInfo.questID);
	}

	public void OnOrientationChanged()
	{
		// Moves each block to a fixed landscape or portrait position scaled through
		// CalcPosScreenRatio. Landscape splits the blocks left and right, while portrait stacks
		// them vertically around x = 0. The block references from Awake must already be set.
		if(RotationManager.Instance.isLandscape == true)
		{
			_titleObj.transform.localPosition = 		RotationManager.Instance.CalcPosScreenRatio(  -405.0f, 327.0f);
			_windowObj.transform.localPosition = 		RotationManager.Instance.CalcPosScreenRatio(   295.0f,	0.0f);
			_InfoBoxObj.transform.localPosition = 		RotationManager.Instance.CalcPosScreenRatio(   347.0f, 340.0f);
            _trigerSetObj.transform.localPosition =     RotationManager.Instance.CalcPosScreenRatio(  -337.0f,   0.0f);
		    _leaderSkillBox.transform.localPosition =   RotationManager.Instance.CalcPosScreenRatio(  -340.0f, 210.0f);
		    _missionLimitInfoBoxObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(  -340.0f, 231.0f);
		}
		else
		{
			_titleObj.transform.localPosition = 		RotationManager.Instance.CalcPosScreenRatio(    -112.0f, 605.0f);
			_windowObj.transform.localPosition = 		RotationManager.Instance.CalcPosScreenRatio(       0.0f,-284.0f);
			_InfoBoxObj.transform.localPosition = 		RotationManager.Instance.CalcPosScreenRatio(       0.0f, 550.0f);
            _trigerSetObj.transform.localPosition =     RotationManager.Instance.CalcPosScreenRatio(       0.0f, 276.0f);
            _leaderSkillBox.transform.localPosition =   RotationManager.Instance.CalcPosScreenRatio(       0.0f, 470.0f);

            _missionLimitInfoBoxObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(       0.0f, 458.0f);
		}

		// 현재 3d플레이어 레이아웃이 USelecitveSprite.cs에서 window가 켜지고 나서, 계산이 된다. 
		_windowObj.SetActive(false); _windowObj.SetActive(true);
		
		// Called last so the character control lays itself out after the window has been
		// re-enabled.
		_charTeamSelectCtrl.OnOrientationChanged();
	}
}
