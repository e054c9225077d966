/*
 * Hosts the team selection and team list boxes for the quest stored by SetTeamSelectData. It
 * starts that quest by saving the queued characters as the party and sending a start request. It
 * also opens the battle potion inventory, and switches the list to friends after loading friend
 * and recommended data through callbacks. From the friend list it can show a friend's details in
 * the user info window. The skip4userInfo flag links these paths: OnDetail sets it before leaving,
 * and the next activation in SetWindowActive reads and clears it so the saved selection is not
 * reloaded on return.
 */
#region USING

using UnityEngine;
using System.Collections.Generic;
using DayOfWeek = System.DayOfWeek;

#endregion // USING


[WindowPrefabAttribute(WindowPrefabPath.M4_UI__WindowUI__WindowTeamSelect)]
public class WindowTeamSelect : BaseUtilWindow
{
    #region MEMBER VARIABLES
    TeamSelectbox _teamSelectbox;
    TeamListBox _teamListBox;

    QuestInfo _questInfo;
    #endregion

    #region PUBLIC
    public TeamSelectbox teamSelectbox { get { return _teamSelectbox; } }
    public TeamListBox teamListBox { get { return _teamListBox; } }

    public override string GetTutorialWindowName()
    {
        return "WINDOW_TEAM_SELECT";
    }
    #endregion

    // Use this for initialization
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Finds the two child boxes by name. Both must exist under this object, or GetComponent is
    /// called on null.
    /// </summary>
    void Awake()
    {
        if( _teamSelectbox == null )
            _teamSelectbox = transform.Find( "TeamSelectbox" ).GetComponent< TeamSelectbox >();
        if( _teamListBox == null )
            _teamListBox = transform.Find( "TeamListBox" ).GetComponent< TeamListBox >();
    }

    void OnEnable()
    {
    }

    public override void Close()
    {}

    #region PUBLIC
    public void SetTeamSelectData( QuestInfo quest )
    {
        // A null quest keeps the previously stored one. The list box is initialized either way,
        // using the stored quest.
        QuestInfo tempQuestInfo = quest;
        if( tempQuestInfo != null )
        {
            _questInfo = tempQuestInfo;
        }
        // Initialization
        _teamListBox.Init( _questInfo );
    }

	public override void SetWindowActive(bool _active)
	{
		base.SetWindowActive (_active);
		// The window's unique ID comes from a Lua constant and is passed to the event manager on
		// enter and on exit.
		int uniqueID = LuaScriptManager.Instance.GetLuaConstValue("WINDOW_TEAM_SELECT");
		if (_active == true)
		{
            // The saved selection loads only outside tutorials and when no skip is pending. The
            // flag is then cleared, so one skip covers exactly one activation.
            if (GameManager.instance.IsTutorialWidgetActive() == false && skip4userInfo == false)
                LoadSelectedPlayerData();
            skip4userInfo = false;

			LuaScriptManager.Instance.OnInitializeUI("WINDOW_TEAM_SELECT");

			EventManager.Instance.LateTriggerWindowEnter(uniqueID);
		}
		else
		{
            EventManager.Instance.LatentTriggerEvent(E_EVENT_TYPE.WINDOW_EXIT, uniqueID);
		}
	}

    /// <summary>
    /// UserInfo에서 자신의 TeamEdit정보를 가져올때는, 초기화 루틴을 Skip해야 한다.
    /// </summary>
    void SetSkipForUserInfo()
    {
        skip4userInfo = true;
        _teamSelectbox.SetSkipResetData();
    }

    /// <summary>
    /// Opens the potion inventory only if the quest's AP key item check passes and at least one
    /// character is queued. Outside tutorials the stored potion is preselected.
    /// </summary>
    public void OnSelectPotion()
    {
        if (StaticFunction.CheckKeyItem(_questInfo.requireAP) == false)
            return;

        var myCharacterQueue = _teamSelectbox.myCharacterQueue;
        if (myCharacterQueue.Count == 0)
            return;

        WindowEtcInventory window = WindowManager.instance.GetWindow<WindowEtcInventory>();
        if (window != null)
        {
            window.SetInventory(ItemMenuType.SELECT_BATTLEPOTION, EtcItemUseType.BattlePotion, false);
            if (GameManager.instance.IsTutorialWidgetActive() == false)
                window.GetEtcInventoryBox().SetSelectedBattlePotionItem();
            window.SetWindowActive(true);
        }
    }

    public void OnQuestStart()
    {
        // Simulation mode skips all party handling and hands the quest to the simulation manager.
        if (GameTestProperty.bSimulationMode)
        {
            OnQuestStart_Simulation();
            return;
        }

        if (StaticFunction.CheckKeyItem(_questInfo.requireAP) == false)
            return;

        var myCharacterQueue = _teamSelectbox.myCharacterQueue;
        if (myCharacterQueue.Count == 0)
            return;

        // Party flags are cleared before the queued characters are marked, so characters not in
        // the queue stay out of the party.
        GameManager.instance.playerData.ResetPartyPosition();

        // The guid list keeps queue order, and the front of the queue becomes leader. The earlier
        // Count check keeps Peek from throwing on an empty queue.
        List<CharacterKeyType> guidList = new List<CharacterKeyType>();
        var listenumerator = myCharacterQueue.GetEnumerator();
        while( listenumerator.MoveNext() )
        {
            guidList.Add(listenumerator.Current);
            GameManager.instance.playerData.SetPartyPosition(listenumerator.Current, true);
        }

        GameManager.instance.playerData.leaderCharacterGuid = myCharacterQueue.Peek();

        // The selection and the chosen potion are saved before the start request is sent.
        SaveSelectedPlayerData();

        WindowEtcInventory window = WindowManager.instance.GetWindow<WindowEtcInventory>();
        if (window != null)
            window.GetEtcInventoryBox().SaveSelectedBattlePotionItem();


        // 부스터 아이템.
        List<ItemKeyType> boostItemGuidList = null;
        // Boost items are collected only from the normal quest stage window; anywhere else null is
        // sent.
        if (WindowManager.instance.GetCurrentMainWindowID() == E_MAIN_WINDOW_ID.MW_NORMAL_QUEST_STAGE)
        {
            WindowStage windowStage = WindowManager.instance.GetWindow<WindowStage>();
            boostItemGuidList = windowStage.GetSelectBoostItemGuidList();
        }

		MetaNetworkManager.SendQuestStart( _questInfo.chapterID, _questInfo.questID, guidList, null, boostItemGuidList ); //선택되어 있는 퀘스트에 대한 스타트 패킷을 보내줌.
    }

    private void OnQuestStart_Simulation()
    {
        if (StaticFunction.CheckKeyItem(_questInfo.requireAP) == false)
            return;

        SimulationManager.instance.SendStart(_questInfo.chapterID, _questInfo.questID);
    }

    //내ID리스트에 추가되어야 한다.
    public void SetTeamList( CharacterIcon inData )
    {
        // Switches the list to the team tab. If the list was already on that tab, the given
        // character is deselected instead.
        bool bChanged = _teamListBox.ChangeTeamType( TeamSelectType.TEAM );
        if( inData != null && !bChanged )
        {
            _teamListBox.OnMyCharacterDeSelect( inData.guid );
        }
    }

    //상대ID리스트에 추가, 나의 ID는 해제되어야 한다.
    public void SetFriendList(CharacterIcon inData)
    {
        // When the friend tab is already active, only the passed icon's character is deselected;
        // otherwise the icon is stored and friend data is loaded before switching tabs.
        if (_teamListBox.IsSelectedType(TeamSelectType.FRIEND) && inData != null)
        {
            PlayerKeyType characterKey = (PlayerKeyType)inData.guid.ToString();
            // 나의 ID는 해제되어야 한다.
            _teamListBox.OnMyCharacterDeSelect( inData.guid );
        }
        else
        {
            // The icon is kept in pTempCharacterIcon while friend info loads, and
            // LoadRecommandFriend runs when loading finishes.
            pTempCharacterIcon = inData;
            FriendManager.instance.LoadFrinedInfo(new System.Action(LoadRecommandFriend));
        }
    }

    void LoadRecommandFriend()
    {
        // The recommended list is loaded first only when it is empty, so the friend tab appears
        // after at most one extra request.
        if (FriendManager.instance.recommandedList.Count == 0)
        {
            FriendManager.instance.LoadRecommandFrinedInfo( new System.Action( DoSetFriendList ) );
            return;
        }

        DoSetFriendList();
    }

    void DoSetFriendList()
    {
        _teamListBox.ChangeTeamType( TeamSelectType.FRIEND );
    }
    #endregion

    CharacterIcon pTempCharacterIcon;

    void LoadSelectedPlayerData()
    {
    }

    public void SaveSelectedPlayerData()
    {
    }


    public void OnDetailHandler(FriendManager.FriendInfo inFriendInfo)
    {
        // Asks the friend manager for the user's details and continues in OnDetail.
        FriendManager.instance.ShowDetail(inFriendInfo.userID, new System.Action(OnDetail));
    }

    bool skip4userInfo = false;

    /// <summary>
    /// Does nothing when no player actor was found. Otherwise it adds the actor to team 0 and
    /// places it where team 1's selected character stands. It then runs village AI in idle and
    /// swaps the main window and this window for the user info window.
    /// </summary>
    void OnDetail()
    {
        if (FriendManager.instance.searchedPlayerActor != null)
        {
            PlayerActor user = FriendManager.instance.searchedPlayerActor;
            GameManager.instance.currentGameModeController.teamManager.AddActor(0, user);            

            user.gameObject.SetActive(true);

            PlayerActor player = GameManager.instance.currentGameModeController.teamManager.GetPlayerActor(1, GameManager.instance.playerData.selectedCharacterGuid);
            user.transform.position = player.transform.position;
            user.transform.rotation = player.transform.rotation;            

            user.actorAi.SetAI(user, "AI_Village");
            user.actorAi.ActiveAI();
            user.actorController.SetAnimation(ActionKind.IDLE, 0, 0f, 0f, 0, null, null, true, true);
            
            WindowManager.instance.GetCurrentMainWindow().SetWindowActive(false);
            SetWindowActive(false);
            // Set after hiding, since the flag is read only on the next activation.
            SetSkipForUserInfo();

            WindowUserInfo windowClass = WindowManager.instance.GetWindow<WindowUserInfo>();
            // Backing out of the user info window calls OnCloseUserInfoWindow instead of the
            // default back action.
            windowClass.OnBackOvrrideHandler = OnCloseUserInfoWindow;
            windowClass.SetUserInfo(user.actorController);
            windowClass.gameObject.SetActive(true);

            (GameManager.instance.currentGameModeController as VillageModeController).HideOtherUser(true, user.actorController, true);
            CameraController.camera3d.SetUserInfoOn(user.actorController);
            VillageHud.instance.Hide3dCamera(false);
            VillageHud.instance.ShowUI(false);
        }
    }

    /// <summary>
    /// Undoes OnDetail. It reopens the main window and this window, where the pending skip stops
    /// the saved selection from reloading. It reopens the stage info popup when the main window is
    /// a stage window, restores the 3D camera and hides the main menu buttons.
    /// </summary>
    void OnCloseUserInfoWindow()
    {
        WindowManager.instance.GetCurrentMainWindow().SetWindowActive(true);
        SetWindowActive(true);

        WindowStage pStageWindow = WindowManager.instance.GetCurrentMainWindow() as WindowStage;
        if (pStageWindow != null)
        {
            pStageWindow.OnOpenPopupStageInfo();
        }

        VillageHud.instance.Hide3dCamera(true);

        MainMenuButtonGroup curWin = WindowManager.instance.PeekWindow<MainMenuButtonGroup>();
        if (curWin != null)
        {
            curWin.SetWindowActive(false);
        }

        // The searched actor is hidden and removed from its team last. It must still be set here,
        // since it is used without a null check.
        FriendManager.instance.searchedPlayerActor.transform.gameObject.SetActive(false);
        GameManager.instance.currentGameModeController.teamManager.RemoveActor(FriendManager.instance.searchedPlayerActor.actorController.actor);              
    }
}
