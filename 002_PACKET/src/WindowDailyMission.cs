/*
 * Shows the daily mission list and the total-mission gauge with its staged final rewards, and
 * sends reward claims to the server. Awake finds the UI parts, fills the grid with 30 reusable
 * mission slots and places one reward marker per final mission row along the gauge.
 * InitDailyMissions then fills the slots and the gauge from the player's mission data. Claim
 * buttons go through the network manager, and each response handler marks the data as rewarded,
 * opens the reward window and redraws through the same refresh methods. m_FinalMissionClearList is
 * shared: the refresh fills it with claimable grades, the final claim sends it, and the final
 * response refills it with the grades the server cleared.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

[WindowPrefabAttribute(WindowPrefabPath.M4_UI__WindowUI__WindowDailyMission)]
public class WindowDailyMission : BaseSubWindow
{
    /// <summary>
    /// Template for one mission slot, cloned by CreateGridItems; it needs "BackGround", "BtnOk",
    /// "Reward", "Dim", "CountBox/LabelCount" and "Icon_DailyMission" children for
    /// SetDailyMissionItem to work.
    /// </summary>
    public GameObject m_GridMissionItemPrefab;
    private UIScrollView m_DailyMissionScrollView;
    private UIGrid m_DailyMissionGrid;

    private GameObject m_DailyFinalMissionRewardYObj;
    private GameObject m_DailyFinalMissionClearObj;
    private UISlider m_DailyFinalMissionSlider;
    private UILabel m_DailyFinalMissionCount;
    private UIButton m_DailyFinalRewardBtn;
    private UILabel m_DailyFinalRewardBtnLabel;

    /// <summary>
    /// One entry per final mission row, in table order; RefreshFinalDailyMissionItem walks it to
    /// update clear icons.
    /// </summary>
    private List<FinalRewardItem> m_FinalRewardItemList = new List<FinalRewardItem>();
    /// <summary>
    /// Grades of final missions that are completed but not yet rewarded; this is the list the final
    /// reward button sends.
    /// </summary>
    private List<int> m_FinalMissionClearList = new List<int>();

    /// <summary>
    /// Count of completed missions (claimable plus already rewarded), recomputed by
    /// RefreshDailyMissionItemAll.
    /// </summary>
    private int m_ClearCount = 0;
    /// <summary>
    /// Number of slots created under the grid; each mission takes one slot, filled in order.
    /// </summary>
    private int m_NumGridItems;

    void Awake()
    {
        m_DailyMissionScrollView = transform.Find( "Window/Scroll View" ).GetComponent<UIScrollView>();
        m_DailyMissionGrid = transform.Find( "Window/Scroll View/Grid" ).GetComponent<UIGrid>();

        // Each UI reference is looked up only when it is still null, so a reference set before
        // Awake is kept.
        if ( m_DailyFinalMissionRewardYObj == null ) {
            m_DailyFinalMissionRewardYObj = transform.Find( "Window/TotalMissionBox/RewardBox" ).gameObject;
        }

        if ( m_DailyFinalMissionClearObj == null ) {
            m_DailyFinalMissionClearObj = transform.Find( "Window/TotalMissionBox/ClearIcon" ).gameObject;
        }

        if ( m_DailyFinalMissionSlider == null ) {
            m_DailyFinalMissionSlider = transform.Find( "Window/TotalMissionBox/GaugeBox" ).GetComponent<UISlider>();
        }

        if ( m_DailyFinalMissionCount == null ) {
            m_DailyFinalMissionCount = transform.Find( "Window/TotalMissionBox/LabelCount" ).GetComponent<UILabel>();
        }

        if ( m_DailyFinalRewardBtn == null ) {
            m_DailyFinalRewardBtn = transform.Find( "Window/TotalMissionBox/BtnOk" ).GetComponent<UIButton>();

            if ( m_DailyFinalRewardBtn.onClick == null ) {
                m_DailyFinalRewardBtn.onClick = new List<EventDelegate>();
            }

            // The click handler is bound by method name, so renaming
            // OnClickDailyFinalMissionReward breaks the button silently; it is only added when the
            // button itself was looked up here.
            m_DailyFinalRewardBtn.onClick.Add( new EventDelegate( this, "OnClickDailyFinalMissionReward" ) );
        }

        if ( m_DailyFinalRewardBtnLabel == null ) {
            m_DailyFinalRewardBtnLabel = transform.Find( "Window/TotalMissionBox/BtnOk/Label" ).GetComponent<UILabel>();
        }

        //20152113
        //UIGird 설정값이 크기때문에 아이템을 나중에 생성해서 넣어준다.
        CreateGridItems(30);

        //20152112
        //기본 FinalReward 아이템을 만들어준다. (스플라인 위치도 설정해줌)
        CreateFinalRewardItem();
    }

    /// <summary>
    /// Does nothing; the window is hidden through OnOkButton or SetWindowActive instead.
    /// </summary>
    public override void Close()
    {
    }

    private void OnEnable()
    {
        // Tells the village HUD that this window is open so its main menu buttons match; skipped
        // when no HUD exists.
        if(VillageHud.instance != null && VillageHud.instance.GetVillageHudUI() != null) {
            VillageHud.instance.GetVillageHudUI().SetMainMenuButtonGroupState( WindowPrefabPath.M4_UI__WindowUI__WindowDailyMission, true );
        }
    }

    private void OnDisable()
    {
        // Reverses the HUD state set in OnEnable when the window is hidden.
        if(VillageHud.instance != null && VillageHud.instance.GetVillageHudUI() != null) {
            VillageHud.instance.GetVillageHudUI().SetMainMenuButtonGroupState( WindowPrefabPath.M4_UI__WindowUI__WindowDailyMission, false );
        }
    }

    public void OnOkButton()
    {
        gameObject.SetActive( false );
    }

    // 20152112
    // 데일리미션 윈도우 오픈 시 모든 초기값을 리셋해야 함.
    public void InitDailyMissions()
    {
        // Mission slots are refreshed before the gauge.
        RefreshDailyMissionItemAll();
        RefreshFinalDailyMissionItem();

        //스크롤 뷰 위치 리셋
        Vector3 offsetPos = new Vector3( -5f, -377f, 0f ) - m_DailyMissionScrollView.transform.localPosition;
        // MoveRelative takes a delta, so the target minus the current position is passed; for
        // example, from (-5, -600, 0) the delta is (0, 223, 0) and the view ends at (-5, -377, 0).
        m_DailyMissionScrollView.MoveRelative(offsetPos);
    }

    //20152012
    //최종 미션 보상 아이템 초기 생성
    void CreateFinalRewardItem()
    {
        // Markers are built only once; a second call finds children already under the reward box
        // and returns.
        if ( m_DailyFinalMissionRewardYObj.transform.childCount != 0 ) {
            return;
        }
        
        Dictionary<int, DailyFinalMissionInfo>.Enumerator enumerator = TableManager.instance.GetTable<DailyFinalMissionTable>().finalMissionInfoList.GetEnumerator();

        // The gauge is split into one section per daily mission row in the table.
        int totalCount = TableManager.instance.GetTable<DailyMissionTable>().missionInfoList.Count;

        float totalWidth = m_DailyFinalMissionSlider.transform.Find( "Front" ).GetComponent<UISprite>().width;
        // Markers are placed from the left edge of the gauge: for a 600-wide gauge at x 0 with 10
        // missions, startOffset is -300 and sectionSize is 60.
        float startOffset = (totalWidth / 2.0f * -1f) + m_DailyFinalMissionSlider.transform.localPosition.x;
        float sectionSize = (totalWidth / totalCount);

        while ( enumerator.MoveNext() ) {
            DailyFinalMissionInfo info = enumerator.Current.Value;

            // A final mission needing termsValue clears sits that many sections from the left;
            // with the numbers above, termsValue 5 gives x 0, the gauge center.
            float finalOffset = startOffset + (info.termsValue * sectionSize);
            GameObject resObj = jRes.LoadData<GameObject>( "UI/M4_UI/ScrollViewItem/DailyRewardCount", "None" );
            DailyFinalMissionData finalMissionData = GameManager.instance.playerData.GetPlayerDailyFinalMissionDataByGrade( info.grade );
            // When the marker prefab fails to load, no marker is added and that final mission has
            // no entry in m_FinalRewardItemList.
            if ( resObj != null ) {
                GameObject finalRewardItem = NGUITools.AddChild( m_DailyFinalMissionRewardYObj, resObj );
                finalRewardItem.transform.localPosition = new Vector3( finalOffset, 0f, 0f );
                FinalRewardItem itemScript = finalRewardItem.GetComponent<FinalRewardItem>();

                if ( itemScript == null ) {
                    itemScript = finalRewardItem.AddComponent<FinalRewardItem>();
                }

                itemScript.SetData( info, finalMissionData );

                m_FinalRewardItemList.Add( itemScript );
            }
        }
    }

    //20152012
    //최종 미션 보상 아이템 갱신
    void RefreshFinalDailyMissionItem()
    {
        // Rebuilt from scratch on each refresh so a grade already claimed is not sent again.
        m_FinalMissionClearList.Clear();

        m_DailyFinalMissionCount.text = string.Format(
            "{0} / {1}",
            GameManager.instance.playerData.GetPlayerClearDailyMissionRewardCount(),
            GameManager.instance.playerData.myDailyMissionInfo.Count );

        // Both counts are cast to float so the division is not integer division; 3 cleared out of
        // 10 gives 0.3.
        m_DailyFinalMissionSlider.value = (float)(GameManager.instance.playerData.GetPlayerClearDailyMissionRewardCount() / (float)GameManager.instance.playerData.myDailyMissionInfo.Count );

        m_DailyFinalMissionClearObj.SetActive( GameManager.instance.playerData.IsPlayerDailyFinalMissionClearAll() );

        bool enableBtn = false;

        for ( int i = 0; i < m_FinalRewardItemList.Count; ++ i ) {
            FinalRewardItem item = m_FinalRewardItemList[i];
            DailyFinalMissionData data = GameManager.instance.playerData.GetPlayerDailyFinalMissionDataByGrade( item.fmInfo.grade );

            // Clear icons are only updated for completed grades; an unrewarded completed grade
            // makes the final button claimable.
            if ( data.complated ) {
                item.SetVisibleClearIcon( data.rewarded );

                if ( !data.rewarded ) {
                    enableBtn = true;
                    m_FinalMissionClearList.Add( data.grade );
                }
            }
        }

        // The button is enabled exactly when m_FinalMissionClearList is not empty.
        if ( enableBtn ) {
            m_DailyFinalRewardBtn.isEnabled = true;
            m_DailyFinalRewardBtnLabel.color = Color.white;
        }
        else {
            m_DailyFinalRewardBtn.isEnabled = false;
            m_DailyFinalRewardBtnLabel.color = Color.gray;
        }
    }

    //20152112
    //보상수령시 보상 아이템들을 그리드 형태로 보여주는 UI 오브젝트 Prefab이 필요함.
    //Prefab를 Awake에서 생성해준다.
    void CreateGridItems( int numCreate )
    {
        m_NumGridItems = numCreate;

        for ( int i = 0; i < m_NumGridItems; ++i ) {
            // Slots are created inside the grid rather than placed in the scene ahead of time, and
            // start at zero position so Reposition lays them out.
            GameObject childItem = Instantiate( m_GridMissionItemPrefab );
            childItem.name = m_GridMissionItemPrefab.name + "_" + i;
            childItem.transform.parent = m_DailyMissionGrid.transform;
            childItem.transform.localScale = Vector3.one;
            childItem.transform.localPosition = Vector3.zero;
            // Holds the mission ID in int slot 0, which RefreshDailyMissionItemOfMissionID uses to
            // find the slot again.
            childItem.AddComponent<UICommonParam>();

            // Dragging a slot's background scrolls the list instead of being taken by the slot.
            UIDragScrollView scrollView = childItem.transform.Find( "BackGround" ).gameObject.AddComponent<UIDragScrollView>();

            scrollView.scrollView = m_DailyMissionScrollView;
        }
    }

    //20152112
    //기본 데일리미션 아이템 초기값을 세팅해준다.
    void SetDailyMissionItem( GameObject go, DailyMissionData data )
    {
        if ( false == go.activeSelf )
            go.SetActive( true );

        UICommonParam param = go.GetComponent<UICommonParam>();
        // Written before the table lookup, so the ID is set even when the table has no row for it.
        param.SetIntParam( 0, data.dailyMissionId );

        DailyMissionInfo missionInfo = TableManager.instance.GetTable<DailyMissionTable>().GetDailyMissionInfoByID(
            data.dailyMissionId );

        if ( missionInfo != null ) {
            go.transform.Find( "LabelTitle" ).GetComponent<UILabel>().SetTextByLocalizedString( missionInfo.dailyMissionNameId );
            go.transform.Find( "LabelDesc" ).GetComponent<UILabel>().SetTextByLocalizedString( missionInfo.dailyMissionDescId, data.completeValue );

            string valueCount = string.Format( "( {0} / {1} )", data.currentValue, data.completeValue );
            go.transform.Find( "CountBox/LabelCount" ).GetComponent<UILabel>().text = valueCount;

            go.transform.Find( "Icon_DailyMission" ).GetComponent<UISprite>().spriteName = missionInfo.iconName;

            GameObject btnOkObj = go.transform.Find( "BtnOk" ).gameObject;
            UIButton btnOk = btnOkObj.GetComponent<UIButton>();

            if ( btnOk == null )
                btnOk = btnOkObj.AddComponent<UIButton>();

            GameObject bg = go.transform.Find( "BackGround" ).gameObject;
            UIButton btnBg = bg.GetComponent<UIButton>();

            if ( btnBg == null )
                btnBg = bg.AddComponent<UIButton>();

            // Background handlers are cleared on every fill because slots are reused between
            // refreshes and would otherwise pile up trace handlers.
            btnBg.onClick.Clear();

            // Only a mission that is completed and not yet rewarded gets a working claim button;
            // parameters[0] binds this mission's data to OnClickDailyMissionReward's argument.
            if ( data.rewarded == false && data.complated == true ) {
                EventDelegate eventDel = new EventDelegate( this, "OnClickDailyMissionReward" );
                eventDel.parameters[0] = new EventDelegate.Parameter( data );
                btnOk.onClick.Clear();
                btnOk.onClick.Add( eventDel );
                btnOk.isEnabled = true;

                btnOkObj.transform.Find( "Label" ).GetComponent<UILabel>().color = Color.white;
                go.transform.Find( "Icon_DailyMission/DefaultFrame" ).gameObject.SetActive( false );
                go.transform.Find( "Icon_DailyMission/ComplateFrame" ).gameObject.SetActive( true );
            }
            else {
                // In every other state the button is disabled, so a handler left from an earlier
                // fill of this slot stays attached but the button cannot be pressed.
                btnOk.isEnabled = false;
                btnOkObj.transform.Find( "Label" ).GetComponent<UILabel>().color = Color.gray;
                go.transform.Find( "Icon_DailyMission/DefaultFrame" ).gameObject.SetActive( true );
                go.transform.Find( "Icon_DailyMission/ComplateFrame" ).gameObject.SetActive( false );
            }

            // Tapping the background offers to jump to the related content only for missions still
            // in progress that have a trace target.
            if ( missionInfo.contentsType != ContentsTraceType.NONE &&
                 data.rewarded == false &&
                 data.complated == false ) {
                EventDelegate traceDelegate = new EventDelegate( this, "OnClickDailyMissionTrace" );
                traceDelegate.parameters[0] = new EventDelegate.Parameter( missionInfo );
                btnBg.onClick.Add( traceDelegate );
            }

            Transform rewardItem = go.transform.Find( "Reward" );
            // The reward preview is hidden once the reward is taken or when the mission gives no
            // reward.
            if ( missionInfo.rewardType != DailyMissionRewardType.None ) {
                if ( data.rewarded == false ) {
                    rewardItem.transform.Find( "Icon_Reward_Item" ).GetComponent<UITexture>().mainTexture =
                        jRes.LoadData_UI<Texture>( UIHelper.instance.GetRewardIconTexturePath( missionInfo.rewardType, missionInfo.rewardId ) );
                    rewardItem.transform.Find( "Label_RewardCount" ).GetComponent<UILabel>().text = string.Format( "x {0:N0}", missionInfo.rewardCount );
                }
                else {
                    rewardItem.gameObject.SetActive( false );
                }
            }
            else {
                rewardItem.gameObject.SetActive( false );
            }

            Transform dim = go.transform.Find( "Dim" );
            // A dim overlay marks missions whose reward has been taken.
            if ( data.rewarded ) {
                dim.gameObject.SetActive( true );
            }
            else {
                dim.gameObject.SetActive( false );
            }
        }
    }

    //20152112
    //개별 미션 아이템 보상 수령 가능 상태 부터 
    void RefreshDailyMissionItemAll()
    {
        // Hides every slot first; slots not filled below stay hidden.
        ResetDailyMissions();

        int index = 0;
        m_ClearCount = 0;
        // Three passes set the display order: claimable missions first, then those in progress,
        // then those already rewarded at the bottom; index carries over from one pass to the next.
        foreach ( var item in GameManager.instance.playerData.myDailyMissionInfo ) {
            DailyMissionData data = item.Value;

            if ( data.complated && !data.rewarded ) {
                // Slots are taken by position, so the player can have no more missions than
                // m_NumGridItems.
                GameObject childItemObj = m_DailyMissionGrid.transform.GetChild( index ).gameObject;
                SetDailyMissionItem( childItemObj, data );
                index++;

                m_ClearCount++;
            }
        }

        foreach ( var item in GameManager.instance.playerData.myDailyMissionInfo ) {
            DailyMissionData data = item.Value;

            if ( data.complated == false ) {
                GameObject childItemObj = m_DailyMissionGrid.transform.GetChild( index ).gameObject;
                SetDailyMissionItem( childItemObj, data );
                index++;
            }
        }

        foreach ( var item in GameManager.instance.playerData.myDailyMissionInfo ) {
            DailyMissionData data = item.Value;

            if ( data.rewarded ) {
                GameObject childItemObj = m_DailyMissionGrid.transform.GetChild( index ).gameObject;
                SetDailyMissionItem( childItemObj, data );
                index++;

                // Rewarded missions also count as cleared, so m_ClearCount is the total of the
                // first and third passes.
                m_ClearCount++;
            }
        }

        // Stops any spring motion before the grid is laid out again.
        m_DailyMissionScrollView.DisableSpring();
        //스크롤 뷰 리포지션 시켜줌
        m_DailyMissionGrid.Reposition();
    }

    //20152112
    //최종 미션에 대한 개별 미션의 갯수를 갱신
    void RefreshFinalMissionItem()
    {
        // Held as a float so m_ClearCount / totalCount is a fraction; 4 of 10 gives 0.4.
        float totalCount = TableManager.instance.GetTable<DailyMissionTable>().missionInfoList.Count;
        m_DailyFinalMissionCount.text = string.Format( "{0} / {1}", m_ClearCount, totalCount );
        m_DailyFinalMissionSlider.value = m_ClearCount / totalCount;
    }

    //20152112
    //아이템 갱신. (상태가 변경되면 해당 아이템만 갱신해준다)
    void RefreshDailyMissionItemOfMissionID( int missionID )
    {
        // Scans slots in order and refreshes only the first whose stored ID matches; hidden slots
        // are scanned too.
        for ( int i = 0; i < m_DailyMissionGrid.transform.childCount; ++ i ) {
            UnityEngine.Transform child = m_DailyMissionGrid.transform.GetChild( i );

            if ( child.GetComponent<UICommonParam>().GetIntParam( 0 ) == missionID ) {
                DailyMissionData data = GameManager.instance.playerData.GetPlayerDailyMissionDataByID( missionID );
                SetDailyMissionItem( child.gameObject, data );

                break;
            }
        }
    }

    void ResetDailyMissions()
    {
        NGUITools.SetActiveChildren( m_DailyMissionGrid.gameObject, false );
    }

    //20152012
    //최종 보상 버튼 입력
    public void OnClickDailyFinalMissionReward()
    {
        // Nothing is sent when no grade is claimable, which includes after a failed final response
        // has emptied the list.
        if ( m_FinalMissionClearList.Count == 0 ) {
            return;
        }

        MetaNetworkManager.SendDailyFinalMissionClear(OnRecvDailyFinalMissionComplate, m_FinalMissionClearList);
    }

    //20152012
    //최종 보상 버튼 응답
    public void OnRecvDailyFinalMissionComplate( object req, ApiClient client )
    {
        // Emptied before the success check, so after a failed request the list is empty until the
        // next refresh.
        m_FinalMissionClearList.Clear();

        MetaNetworkManager.Log( client.debugLogString );

        PktDailyFinalMissionClear packet = (PktDailyFinalMissionClear)req;
        Overlay.instance.DeactivateLoadingIndicatorReq( req );

        if ( !packet.baseRecvData.success ) {
            return;
        }

        for ( int i = 0; i < packet.response.ClearedFinalMissionIDs.Count; ++ i ) {
            // Each server ID is read as the number after the first underscore; "abc_3" gives grade
            // 3, an ID with no underscore is parsed whole, and a non-number part makes int.Parse
            // throw.
            string tempStr = packet.response.ClearedFinalMissionIDs[i].Substring( packet.response.ClearedFinalMissionIDs[i].IndexOf( "_" ) + 1 );
            int missionID = int.Parse( tempStr );
            m_FinalMissionClearList.Add( missionID );
        }

        bool bNeedUpdateCount = false;

        for ( int i = 0; i < m_FinalMissionClearList.Count; ++ i ) {
            DailyFinalMissionData data =
                GameManager.instance.playerData.GetPlayerDailyFinalMissionDataByGrade( m_FinalMissionClearList[i] );

            if ( data != null ) {
                data.rewarded = true;

                // A grade whose requirement equals the player's full mission count is the one for
                // clearing every mission; claiming it counts toward the DailyMission_Clear
                // mission.
                if ( data.termsValue == GameManager.instance.playerData.myDailyMissionInfo.Count ) {
                    bNeedUpdateCount = true;
                }
            }
        }

        // Updates player data from the response before the reward window and gauge are redrawn.
        GameManager.instance.playerData.UpdateAchievementData( packet.response );

        //20152012
        //최종 보상 수령 시 보상 윈도우를 활성화 시켜준다.

        WindowReward rewardWindow = WindowManager.instance.GetWindow<WindowReward>();
        rewardWindow.SetDailyFinalMissionRewardList( m_FinalMissionClearList );
        rewardWindow.SetWindowActive( true );

        // Redraws the gauge and rebuilds m_FinalMissionClearList from the updated rewarded flags.
        RefreshFinalDailyMissionItem();

        // Counted after the redraw, with an increase of 1.
        if ( bNeedUpdateCount ) {
            // 모든 일일 미션 수령 시 미션 카운팅
            GameManager.instance.playerData.UpdatePlayerDailyMissionDataOfType( DailyMissionType.DailyMission_Clear, 1, false );
        }
    }

    //20152012
    //보상수령 버튼 입력
    public void OnClickDailyMissionReward( DailyMissionData data )
    {
        // The mission ID is sent as a string; the response handler parses ClearedDailyMissionID
        // back to an int.
        MetaNetworkManager.SendDailyMissionClear(OnRecvDailyMissionComplate, "" + data.dailyMissionId);
    }

    //20152012
    //보상수령 버튼 응답
    public void OnRecvDailyMissionComplate( object req, ApiClient client )
    {
        MetaNetworkManager.Log( client.debugLogString );
        PktDailyMissionClear packet = (PktDailyMissionClear)req;
        Overlay.instance.DeactivateLoadingIndicatorReq( req );

        if ( !packet.baseRecvData.success ) {
            return;
        }

        // The level is read before UpdateAchievementData so a level gained from this reward can be
        // detected.
        int baseLevel = GameManager.instance.playerData.accountLevel;
        DailyMissionData missionData =
            GameManager.instance.playerData.GetPlayerDailyMissionDataByID( int.Parse( packet.response.ClearedDailyMissionID ) );

        if ( missionData != null ) {
            // Marks the mission as rewarded locally so the following refresh moves it to the
            // rewarded group.
            missionData.rewarded = true;
        }

        GameManager.instance.playerData.UpdateAchievementData( packet.response );

        if ( baseLevel < GameManager.instance.playerData.accountLevel ) {
            PopupManager.instance.ShowPopupAccountLevelUp( null );
        }

        WindowReward rewardWindow = WindowManager.instance.GetWindow<WindowReward>();
        rewardWindow.SetDailyMissionReward( int.Parse( packet.response.ClearedDailyMissionID ) );
        rewardWindow.SetWindowActive( true );

        // Both the slots and the gauge are redrawn, since the rewarded flag changes slot order and
        // the cleared count.
        RefreshDailyMissionItemAll();
        RefreshFinalDailyMissionItem();

        if ( packet.baseRecvData.success ) {
            DailyMissionInfo missionInfo
                = TableManager.instance.GetTable<DailyMissionTable>().GetDailyMissionInfoByID( missionData.dailyMissionId );

            if ( missionInfo != null ) {
                string missionName = TableManager.instance.GetTable<String2Table>().GetStringData( missionInfo.dailyMissionNameId );
                // Records the claim with the localized mission name as the event label.
                MetapsAnalyticsScript.TrackEvent( "DailyMission", missionName );
            }
        }
    }

    //20152012
    //추적 버튼 입력
    public void OnClickDailyMissionTrace( DailyMissionInfo dmInfo )
    {
        if ( null == dmInfo )
            return;

        // Asks for confirmation first; the window is closed only if GotoContents reports that it
        // moved to the content.
        PopupManager.instance.ShowTwobuttonPopupLocalized( "GameUI_Popup_YesNo_RecheckTrace", "GameUI_Common_Yes", () => {
            bool gotoContentsResult = ContentsTraceManager.Instance.GotoContents( dmInfo.contentsType, 0, 0 );
            if ( false != gotoContentsResult ) {
                SetWindowActive( false );
            }
        }, "GameUI_Common_No" );
    }

    public override void OnClickBackButton()
    {
        // Back closes the reward window first if it is open, and only a second back closes this
        // window.
        if ( IsActiveWindow<WindowReward>() ) {
            WindowManager.instance.GetWindow<WindowReward>().SetWindowActive( false );
        }
        else {
            SetWindowActive( false );
        }
    }
}
