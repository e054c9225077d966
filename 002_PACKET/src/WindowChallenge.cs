/*
 * Drives the challenge screen, which switches between three content boxes for weekly, event and
 * nest quests. Awake caches every box, grid, title, window, background and NPC tween.
 * OnEnterWindow then picks a box from the previous window ID, or from a saved ID when a restore
 * was requested through the static setters. It fills that box's list and starts a downloader for
 * its kind. Weekly and nest lists come from player data already held, while the event list is
 * fetched from the server first. Orientation changes lay out all three boxes together.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[WindowPrefab(WindowPrefabPath.M4_UI__WindowUI__WindowChallenge)]
public class WindowChallenge : BaseMainWindow
{
    //Box Object
    GameObject _weeklyBoxObject;
    /// <summary>
    /// Each grid holds the list items for its box. The items are tracked in the matching list below
    /// so they can be reused or cleared.
    /// </summary>
    UIGrid _weeklyGrid;
    GameObject _eventBoxObject;
    UIGrid _eventGrid;
    GameObject _nestBoxObject;
    UIGrid _nestGrid;
    /// <summary>
    /// The weekly list acts as a pool that is reused between refreshes, while the nest and event
    /// lists are emptied and rebuilt each time.
    /// </summary>
    List<ButtonWeeklyMissionItem> _weeklyMissionItemList = new List<ButtonWeeklyMissionItem>();
    List<ButtonNestMissionItem> _nestMissionItemList = new List<ButtonNestMissionItem>();
    List<ButtonEventMissionItem> _eventMissionItemList = new List<ButtonEventMissionItem>();

    // Navigater Icon
    bool _openChallengeMenu = false;
    GameObject _weeklyTitleBoxObj;
    GameObject _eventTitleBoxObj;
    GameObject _nestTitleBoxObj;

    GameObject _weeklyWindowObj;
    GameObject _eventWindowObj;
    GameObject _nestWindowObj;

    TweenPosition _weeklyNpcTweenPos;
    TweenPosition _eventNpcTweenPos;
    TweenPosition _nestNpcTweenPos;

    UITexture _weeklyBackGroundTexture;
    UITexture _eventBackGroundTexture;
    UITexture _nestBackGroundTexture;

    /// <summary>
    /// These are static, so the restore flag and the saved window ID outlive this instance and are
    /// shared by every WindowChallenge. SetRestoreLast arms a one-shot restore that OnEnterWindow
    /// consumes.
    /// </summary>
    static bool _bRestoreLast = false;
    static E_MAIN_WINDOW_ID _restorePrevWindowID;

    public override E_MAIN_WINDOW_ID GetMainWindowID()
    {
        return E_MAIN_WINDOW_ID.MW_CHALLENGE_MENU;
    }

    public override E_MAIN_WINDOW_GROUP GetMainWindowGroup()
    {
        return E_MAIN_WINDOW_GROUP.WG_CHALLENGE;
    }

    public static void SetRestoreLast()
    {
        _bRestoreLast = true;
    }

    /// <summary>
    /// The saved ID is read only while a restore is armed. OnEnterWindow also overwrites it with
    /// the previous ID on every entry that is not a restore.
    /// </summary>
    public static void SetRestorePrevWindowID(E_MAIN_WINDOW_ID prevID)
    {
        _restorePrevWindowID = prevID;
    }


    /// <summary>
    /// Caches child references by hierarchy path. Each field is looked up only while it is still
    /// null, so a reference already assigned is kept. Every path must exist under this transform,
    /// because Find returns null for a missing child and the member access then throws.
    /// </summary>
    void Awake()
    {
        {
            if (_weeklyTitleBoxObj == null)
            {
                _weeklyTitleBoxObj = transform.Find("WeeklyBox/TitleBox").gameObject;
            }
            if (_weeklyWindowObj == null)
            {
                _weeklyWindowObj= transform.Find("WeeklyBox/Window").gameObject;
            }
            if(_weeklyBackGroundTexture == null)
            {
                _weeklyBackGroundTexture = transform.Find("WeeklyBox/bgTexture").GetComponent<UITexture>();
            }
            if (_eventTitleBoxObj == null)
            {
                _eventTitleBoxObj = transform.Find("EventBox/TitleBox").gameObject;
            }
            if (_eventWindowObj == null)
            {
                _eventWindowObj = transform.Find("EventBox/Window").gameObject;
            }
            if (_eventBackGroundTexture == null)
            {
                _eventBackGroundTexture = transform.Find("EventBox/bgTexture").GetComponent<UITexture>();
            }
            if (_nestTitleBoxObj == null)
            {
                _nestTitleBoxObj = transform.Find("NestBox/TitleBox").gameObject;
            }
            if (_nestWindowObj == null)
            {
                _nestWindowObj = transform.Find("NestBox/Window").gameObject;
            }
            if(_weeklyNpcTweenPos == null)
            {
                _weeklyNpcTweenPos = transform.Find("WeeklyBox/Npc").GetComponent<TweenPosition>();
            }
            if(_eventNpcTweenPos == null)
            {
                _eventNpcTweenPos = transform.Find("EventBox/Npc").GetComponent<TweenPosition>();
            }
            if (_nestNpcTweenPos == null)
            {
                _nestNpcTweenPos = transform.Find("NestBox/Npc").GetComponent<TweenPosition>();
            }
            if (_nestBackGroundTexture == null)
            {
                _nestBackGroundTexture = transform.Find("NestBox/bgTexture").GetComponent<UITexture>();
            }
        }
        // SetBoxObjectActive toggles these box roots. The grids under Window/Scroll View receive
        // the list items.
        if (_weeklyBoxObject == null)
        {
            _weeklyBoxObject = transform.Find("WeeklyBox").gameObject;
        }
        if (_weeklyGrid == null)
        {
            _weeklyGrid = transform.Find("WeeklyBox/Window/Scroll View/Grid").GetComponent<UIGrid>();
        }

        if (_eventBoxObject == null)
        {
            _eventBoxObject = transform.Find("EventBox").gameObject;
        }

        if (_eventGrid == null)
        {
            _eventGrid = transform.Find("EventBox/Window/Scroll View/Grid").GetComponent<UIGrid>();
        }

        if (_nestBoxObject == null)
        {
            _nestBoxObject = transform.Find("NestBox").gameObject;
        }
        if (_nestGrid == null)
        {
            _nestGrid = transform.Find("NestBox/Window/Scroll View/Grid").GetComponent<UIGrid>();
        }
    }

    public override void Close()
    {

    }

    /// <summary>
    /// Subscribing on enable and unsubscribing on disable keeps the handler attached only while the
    /// window is active, so a hidden or destroyed window gets no orientation callbacks.
    /// </summary>
    void OnEnable()
    {
        RotationManager.Instance.OnOrientationChanged += OnOrientationChanged;
    }

    void OnDisable()
    {
        RotationManager.Instance.OnOrientationChanged -= OnOrientationChanged;
    }

    public void OnChallengeMenu()
    {
        _openChallengeMenu = true;
        // False for every box flag hides all three content boxes.
        SetBoxObjectActive(true, false, false, false);
    }

    /// <summary>
    /// Shows only the weekly box, refreshes its list from player data, then makes sure the weekly
    /// downloader exists.
    /// </summary>
    public void OnWeeklyDungeon()
    {
        SetBoxObjectActive(menuActive : false, nestActive : false, weeklyActive : true, eventActive : false);
        UpdateWeeklyList();
        CreateDownloader(downType : ChapterDownloader.BundleDownloadType.Weekly);
    }

    /// <summary>
    /// Adds at most one ChapterDownloader child per download type. The child is named after the
    /// type, and when Find already locates it nothing new is made. No downloader is created while a
    /// tutorial widget is active, when bundles are not in use, or for a type other than Nest, Event
    /// and Weekly.
    /// </summary>
    private void CreateDownloader(ChapterDownloader.BundleDownloadType downType)
    {
        if (GameManager.instance.IsTutorialWidgetActive(fullyCheck : false) == true)
        {
            return;
        }
        string downloadName;
        switch (downType)
        {
            case ChapterDownloader.BundleDownloadType.Nest:
                downloadName = "NestDownloader";
                break;
            case ChapterDownloader.BundleDownloadType.Event:
                downloadName = "EventDownloader";
                break;
            case ChapterDownloader.BundleDownloadType.Weekly:
                downloadName = "WeeklyDownloader";
                break;
            default:
                return;
        }

        if (GameManager.IsUsingBundle() == true)
        {
            var downder = base.transform.Find(downloadName);
            if (downder == null)
            {
                var downloaderObject = new GameObject(downloadName);
                downloaderObject.transform.parent = base.transform;
                downloaderObject.transform.localPosition = Vector3.zero;
                downloaderObject.transform.localScale = Vector3.one;

                // InitEtcDownloader runs once, right after the component is added, so a downloader
                // that already exists is not initialised again on later visits.
                ChapterDownloader comp = downloaderObject.AddComponent<ChapterDownloader>();
                comp.InitEtcDownloader(downType);
            }
        }
    }

    /// <summary>
    /// Reuses item objects by position instead of rebuilding them, and a null quest is skipped
    /// without taking a slot. Example: with 5 pooled items and quests [A, null, B, C], A, B and C
    /// fill items 0 to 2 and listIndex ends at 3. The trailing loop then destroys item 4 and then
    /// item 3.
    /// </summary>
    private void UpdateWeeklyList()
    {
        List<JsonWeeklyQuest> allList = GameManager.instance.playerData.weeklyQuestList;
        int listIndex = 0;
        for (int i = 0; i < allList.Count; ++i)
        {
            if (allList[i] == null)
            {
                continue;
            }

            JsonWeeklyQuest jsonData = allList[i];
            ButtonWeeklyMissionItem missionObj;
            // When the pool is shorter than the count so far, a new item is instantiated under the
            // grid and kept for later refreshes.
            if (_weeklyMissionItemList.Count <= listIndex)
            {
                GameObject obj = NGUITools.AddChild(_weeklyGrid.gameObject, jRes.LoadData<GameObject>("UI/M4_UI/ScrollViewItem/ButtonWeeklyMission"));
                missionObj = obj.GetComponent<ButtonWeeklyMissionItem>();
                _weeklyMissionItemList.Add(missionObj);
            }
            else
            {
                missionObj = _weeklyMissionItemList[listIndex];
            }

            missionObj.SetWeeklyData(jsonData);
            listIndex++;
        }

        _weeklyGrid.Reposition();


        // Surplus items are removed from the tail, so the indexes of the kept items never shift.
        while (listIndex < _weeklyMissionItemList.Count)
        {
            NGUITools.Destroy(_weeklyMissionItemList[_weeklyMissionItemList.Count - 1].gameObject);
            _weeklyMissionItemList.RemoveAt(_weeklyMissionItemList.Count - 1);
        }
    }

    public void OnNest()
    {
        // Shows only the nest box, rebuilds its list, then makes sure the nest downloader exists.
        SetBoxObjectActive(menuActive : false, nestActive : true, weeklyActive : false, eventActive : false);
        UpdateNestList();
        CreateDownloader(downType : ChapterDownloader.BundleDownloadType.Nest);
    }
    
    /// <summary>
    /// All grid children and tracked items are dropped first, so a null quest list leaves the grid
    /// empty.
    /// </summary>
    private void UpdateNestList()
    {
        _nestGrid.DeleteAllChild();
        _nestMissionItemList.RemoveRange(index : 0, count : _nestMissionItemList.Count);
        _nestMissionItemList.Clear();

        if (GameManager.instance.playerData.nestQuestList == null)
        {
            return;
        }

        ButtonNestMissionItem missionInfo;

        DateTime currentServerTime = TimerManager.instance.GetServerTime();
		int todayWeekday = (int)currentServerTime.DayOfWeek;
		// Maps DayOfWeek (Sunday 0 to Saturday 6) to a Monday-first index from 0 to 6 for
		// WeekDays. Sunday 0 becomes 6 and Wednesday 3 becomes 2, so WeekDays needs at least seven
		// entries.
		todayWeekday = (todayWeekday==0)? 6:todayWeekday-1;

        for (int i = 0; i < GameManager.instance.playerData.nestQuestList.Count; i++)
        {
			JsonNestQuest nestQuest = GameManager.instance.playerData.nestQuestList[i];
            // A zero entry for today hides the quest for the whole day.
            if(nestQuest.WeekDays[todayWeekday] == 0)
            {
                continue;
            }
			
			// from DB
			DateTime start = (nestQuest.Start.Trim()==string.Empty)? DateTime.MinValue : DateTime.Parse(nestQuest.Start);
			// A blank Start or End leaves that side open by using DateTime.MinValue or MaxValue.
			// Any other text goes to DateTime.Parse, which throws on text it cannot read.
			DateTime end   = (nestQuest.End.Trim()==string.Empty)  ? DateTime.MaxValue : DateTime.Parse(nestQuest.End);
            // A quest with no chapter data in QuestTable is logged and skipped before any item is
            // created for it.
            var data = TableManager.instance.GetTable<QuestTable>().GetNestChapterData(GameManager.instance.playerData.nestQuestList[i].NestID);
            if(data == null)
            {
                GLog.Debug.LogError("#### no nest info : " + GameManager.instance.playerData.nestQuestList[i].NestID);
                continue;
            }

			// check limits
			if( currentServerTime.Ticks > start.Ticks && currentServerTime.Ticks < end.Ticks)
			{
				// Both bounds are exclusive, so a server time exactly equal to the Start or End
				// ticks counts as outside the window.
				GameObject obj = NGUITools.AddChild(_nestGrid.gameObject, jRes.LoadData<GameObject>("UI/M4_UI/ScrollViewItem/ButtonNestMission"));
				missionInfo = obj.GetComponent<ButtonNestMissionItem>();
				_nestMissionItemList.Add(missionInfo);
				missionInfo.SetNestInfo(nestQuest);
			}
        }

        _nestGrid.Reposition();
    }

    public void OnDarklair()
    {
        // Dark lair has no box on this screen and pushes its own window on top instead.
        WindowManager.instance.PushWindow<WindowDarkLairMain>();
    }

    public void OnNestRoomList()
    {

        PopupManager.instance.windowMergedWaitingRoom.ShowAsNormalNest();
    }

    /// <summary>
    /// Each box root is set on its own, so callers pass every flag to hide the boxes they are not
    /// showing.
    /// </summary>
    void SetBoxObjectActive(bool menuActive, bool nestActive, bool weeklyActive, bool eventActive)
    {
        _nestBoxObject.SetActive(nestActive);
        _weeklyBoxObject.SetActive(weeklyActive);
        _eventBoxObject.SetActive(eventActive);
    }

    public void OnEventQuest()
    {
        SetBoxObjectActive(false, false, false, true);
        // Old event items are cleared at once. The grid stays empty until the reply handler fills
        // it.
        _eventGrid.DeleteAllChild();

        MetaNetworkManager.SendEventQuestList(OnRecvEventQuestList);
        // The downloader is created right after the request is sent, without waiting for the
        // reply.
        CreateDownloader(downType : ChapterDownloader.BundleDownloadType.Event);
    }

    public void OnRecvEventQuestList(object req, ApiClient client)
    {
        // The loading indicator is released before the success check, so it is also cleared when
        // the request fails.
        Overlay.instance.DeactivateLoadingIndicatorReq(req);

        PktEventQuestList recv = (PktEventQuestList)req;

        if (!recv.response.success)
        {
            // On failure the stored event list and the emptied grid are left as they are.
            GLog.Debug.LogError(recv.response.err);
            return;
        }

        GameManager.instance.playerData.eventQuestList = null;
        GameManager.instance.playerData.eventQuestList = recv.response.EventQuest;

        // The event box is shown on every successful reply, whichever box is open at that moment.
        _eventBoxObject.SetActive(true);

        UpdateEventQuestList();
    }

    /// <summary>
    /// Rebuilds the list with the same weekday and date filter as the nest list, but with no table
    /// lookup.
    /// </summary>
    void UpdateEventQuestList()
    {
        _eventGrid.DeleteAllChild();
        _eventMissionItemList.RemoveRange(index : 0, count : _eventMissionItemList.Count);
        _eventMissionItemList.Clear();

        if (GameManager.instance.playerData.eventQuestList == null)
        {
            return;
        }

        ButtonEventMissionItem eventInfo_;
        DateTime currentServerTime = TimerManager.instance.GetServerTime();
		int todayWeekday = (int)currentServerTime.DayOfWeek;
		todayWeekday = (todayWeekday==0)? 6:todayWeekday-1;

        for (int i = 0; i < GameManager.instance.playerData.eventQuestList.Count; i++)
        {
			JsonEventQuest eventQuest = GameManager.instance.playerData.eventQuestList[i];
            if(eventQuest.WeekDays[todayWeekday] == 0)
            {
                continue;
            }
			
			// from DB
			DateTime start = (eventQuest.Start.Trim()==string.Empty)? DateTime.MinValue : DateTime.Parse(eventQuest.Start);
			DateTime end   = (eventQuest.End.Trim()==string.Empty)  ? DateTime.MaxValue : DateTime.Parse(eventQuest.End);

			// check limits
			if( currentServerTime.Ticks > start.Ticks && currentServerTime.Ticks < end.Ticks)
			{
				GameObject obj = NGUITools.AddChild(_eventGrid.gameObject, jRes.LoadData<GameObject>("UI/M4_UI/ScrollViewItem/ButtonEventMission"));
				eventInfo_ = obj.GetComponent<ButtonEventMissionItem>();
				_eventMissionItemList.Add(eventInfo_);
                eventInfo_.SetEventChapterData(eventQuest);
			}
        }

        _eventGrid.Reposition();
    }

    /// <summary>
    /// Chooses the box from the window the player came from. A restore armed by SetRestoreLast
    /// swaps in the saved ID and disarms itself; otherwise the incoming ID is saved for a later
    /// restore. Example: entering from MW_NEST_QUEST opens the nest box and saves that ID. Any ID
    /// without a case hides all boxes.
    /// </summary>
    public override void OnEnterWindow (E_MAIN_WINDOW_ID prevWindowID)
    {
        _openChallengeMenu = false;
        UpdateNavigatorIcon();

        E_MAIN_WINDOW_ID prevMainWindowID = prevWindowID;

        if(_bRestoreLast == true)
        {
            prevMainWindowID = _restorePrevWindowID;
            _bRestoreLast = false;
        }
        else
        {
            _restorePrevWindowID = prevWindowID;
        }

        switch(prevMainWindowID)
        {
            case E_MAIN_WINDOW_ID.MW_WEEKLY_QUEST:
                OnWeeklyDungeon();
            break;

            case E_MAIN_WINDOW_ID.MW_NEST_QUEST:
                OnNest();
            break;

            case E_MAIN_WINDOW_ID.MW_EVENT_QUEST:
                OnEventQuest();
            break;

            case E_MAIN_WINDOW_ID.MW_DARK_LAIR:
                OnDarklair();
            break;

            default:
                OnChallengeMenu();
            break;
        }

        // Layout runs after the box is chosen, because the portrait branch shows each portrait
        // background only under a box that is active.
        OnOrientationChanged();
    }

    public override void OnResumeWindow (E_MAIN_WINDOW_ID prevWindowID)
    {
        // Resuming only reapplies the layout; the chosen box and its list stay as they were.
        OnOrientationChanged();
    }

    public override void OnClickBackButton()
    {
        if (TryToPopWindow() == false)
        {
            // When TryToPopWindow reports false, the window falls back to the home screen.
            WindowManager.instance.GotoHome();
        }
    }

    void UpdateNavigatorIcon()
    {
    }

    /// <summary>
    /// Lays out all three boxes the same way, whether they are shown or not, and routes every
    /// position through CalcPosScreenRatio.
    /// </summary>
    public void OnOrientationChanged()
    {
        if (RotationManager.Instance.isLandscape == true)
        {
            // In landscape each background is stretched to the UI root size and its portrait
            // background is hidden.
            _weeklyBackGroundTexture.width = RotationManager.Instance.uirootWidth;
            _weeklyBackGroundTexture.height = RotationManager.Instance.uirootHeight;
            _eventBackGroundTexture.width = RotationManager.Instance.uirootWidth;
            _eventBackGroundTexture.height = RotationManager.Instance.uirootHeight;
            _nestBackGroundTexture.width = RotationManager.Instance.uirootWidth;
            _nestBackGroundTexture.height = RotationManager.Instance.uirootHeight;

            _weeklyTitleBoxObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-405, 327);
            _eventTitleBoxObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-405, 327);
            _nestTitleBoxObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-405, 327);

            _weeklyWindowObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(185, 0);
            _eventWindowObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(185, 0);
            _nestWindowObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(185, 0);

            _weeklyBackGroundTexture.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0, 0);
            _weeklyBackGroundTexture.transform.Find("BackGroundPortrait").gameObject.SetActive(false);
            _eventBackGroundTexture.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0f, 0f);
            _eventBackGroundTexture.transform.Find("BackGroundPortrait").gameObject.SetActive(false);
            _nestBackGroundTexture.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0f, 0f);
            _nestBackGroundTexture.transform.Find("BackGroundPortrait").gameObject.SetActive(false);

            // Only the tween's from and to points change here; the NPC's current position is not
            // set directly.
            _weeklyNpcTweenPos.transform.localScale = Vector3.one;
            _weeklyNpcTweenPos.from = RotationManager.Instance.CalcPosScreenRatio(-1000 , 0);
            _weeklyNpcTweenPos.to = RotationManager.Instance.CalcPosScreenRatio(-400, 0);
            _eventNpcTweenPos.transform.localScale = Vector3.one;
            _eventNpcTweenPos.from = RotationManager.Instance.CalcPosScreenRatio(-1000 , 0);
            _eventNpcTweenPos.to = RotationManager.Instance.CalcPosScreenRatio(-400, 0);
            _nestNpcTweenPos.transform.localScale = Vector3.one;
            _nestNpcTweenPos.from = RotationManager.Instance.CalcPosScreenRatio(-1000 , 0);
            _nestNpcTweenPos.to = RotationManager.Instance.CalcPosScreenRatio(-400, 0);
        }
        else
        {
            // Portrait uses a fixed background size instead of the UI root size.
            _weeklyBackGroundTexture.width = 1280;
            _weeklyBackGroundTexture.height = 720;
            _eventBackGroundTexture.width = 1280;
            _eventBackGroundTexture.height = 720;
            _nestBackGroundTexture.width = 1280;
            _nestBackGroundTexture.height = 720;

            _weeklyTitleBoxObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-112, 605);
            _eventTitleBoxObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-112, 605);
            _nestTitleBoxObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-112, 605);

            _weeklyWindowObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0, -176);
            _eventWindowObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0, -176);
            _nestWindowObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0, -176);

            _weeklyBackGroundTexture.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0, 280);
            // The portrait background follows its box's own active state, so a hidden box keeps
            // its portrait background off.
            _weeklyBackGroundTexture.transform.Find("BackGroundPortrait").gameObject.SetActive(_weeklyBoxObject.activeSelf);
            _weeklyBackGroundTexture.transform.Find("BackGroundPortrait").GetComponent<UITexture>().width = RotationManager.Instance.uirootWidth;
            _eventBackGroundTexture.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0, 280);
            _eventBackGroundTexture.transform.Find("BackGroundPortrait").gameObject.SetActive(_eventBoxObject.activeSelf);
            _eventBackGroundTexture.transform.Find("BackGroundPortrait").GetComponent<UITexture>().width = RotationManager.Instance.uirootWidth;
            _nestBackGroundTexture.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0, 280);
            _nestBackGroundTexture.transform.Find("BackGroundPortrait").gameObject.SetActive(_nestBoxObject.activeSelf);
            _nestBackGroundTexture.transform.Find("BackGroundPortrait").GetComponent<UITexture>().width = RotationManager.Instance.uirootWidth;

            // In portrait the NPCs are scaled to 0.8, and each box gets its own tween path.
            _weeklyNpcTweenPos.transform.localScale = new Vector3(0.8f,0.8f,1f);
            _weeklyNpcTweenPos.from = RotationManager.Instance.CalcPosScreenRatio(-580 , 316);
            _weeklyNpcTweenPos.to = RotationManager.Instance.CalcPosScreenRatio(-90, 316);
            _eventNpcTweenPos.transform.localScale = new Vector3(0.8f,0.8f,1f);
            _eventNpcTweenPos.from = RotationManager.Instance.CalcPosScreenRatio(-580 , 308);
            _eventNpcTweenPos.to = RotationManager.Instance.CalcPosScreenRatio(-153, 308);
            _nestNpcTweenPos.transform.localScale = new Vector3(0.8f,0.8f,1f);
            _nestNpcTweenPos.from = RotationManager.Instance.CalcPosScreenRatio(-580 , 341);
            _nestNpcTweenPos.to = RotationManager.Instance.CalcPosScreenRatio(-46, 341);
        }


        // Turning each box off and back on makes the components under a shown box run their
        // disable and enable callbacks after the layout change. A box that was hidden stays
        // hidden.
        bool weeklyChecker = _weeklyBoxObject.activeSelf;
        _weeklyBoxObject.SetActive(false);
        _weeklyBoxObject.SetActive(weeklyChecker);

        bool eventChecker = _eventBoxObject.activeSelf;
        _eventBoxObject.SetActive(false);
        _eventBoxObject.SetActive(eventChecker);

        bool nestChecker = _nestBoxObject.activeSelf;
        _nestBoxObject.SetActive(false);
        _nestBoxObject.SetActive(nestChecker);
    }
}
