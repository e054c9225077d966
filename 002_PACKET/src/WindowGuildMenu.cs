/*
 * Runs the guild menu window, which has four tabs: guild info, member management, contribution,
 * and join-request approval. A check box group picks the tab, and ChangeCategory shows that tab's
 * panel and fills it from GameManager.instance.guild and the tables. Popups for renaming, policy,
 * donation, rank info and member details collect input and open a yes/no confirmation. Each
 * confirmation's handler sends a MetaNetworkManager request. Each OnRecv callback clears the
 * loading indicator, passes the reply to the guild model and rebuilds the UI. The selected member
 * and the pending emblem and approve choice are kept in fields between opening a popup,
 * confirming, and receiving the reply.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[WindowPrefab((int)WindowPrefabPath.M4_UI__WindowUI__WindowGuildMenu)]
public class WindowGuildMenu : BaseWindow
{
    /// <summary>
    /// Tab selector; its selected index (0 to 3) picks which entry of guildMenuGroupObj is shown
    /// and which panel ChangeCategory fills.
    /// </summary>
    UI_CheckBoxGroup guildMenuGroup;
    /// <summary>
    /// The four tab panels, in the same order as the check boxes: info, member, contribution,
    /// acceptance.
    /// </summary>
    GameObject[] guildMenuGroupObj = new GameObject[4];
    GameObject guildApproveRequestJoinButtonObj;
    GameObject guildEmblemPrefab;
    GameObject guildMemberInfoPrefab;
    /// <summary>
    /// Emblem items built by UpdateGuildEmblemList; SetSelectEmblem walks this list to mark the
    /// chosen one.
    /// </summary>
    List<GuildEmblemItem> guildEmblemList = new List<GuildEmblemItem>();
    /// <summary>
    /// Emblem index chosen in the rename popup; HandlerGuildNameChange sends it together with the
    /// typed name.
    /// </summary>
    int guildEmblemSelectIndex = 0;
    /// <summary>
    /// Approve mode being edited in the policy popup; it is copied from guild info when the popup
    /// opens, flipped by ToggleGuildApproveButton, and only sent on confirmation.
    /// </summary>
    Guild_ApproveType guildApproveType;
    /// <summary>
    /// Kept so OnClickBackButton can close the dismiss window before closing this one.
    /// </summary>
    WindowGuildDismiss windowGuildDismiss;
    /// <summary>
    /// Member the open popup or pending confirmation refers to; kick, appoint, accept and reject
    /// handlers and their reply callbacks all read it, so it must be set before the confirmation is
    /// shown.
    /// </summary>
    GuildMemberData selectedMemberData;
    /// <summary>
    /// Character model shown in the member info popup; reused while the same player is shown and
    /// cleared by OnClickCloseMemberInfoPopup.
    /// </summary>
    PlayerActor selectedGuildMasterActor = null;
    Transform selectedGuildMasterModelTransform;
    /// <summary>
    /// Render target shared by modelCamera and modelViewTexture, so whatever the camera sees
    /// appears inside the popup.
    /// </summary>
    RenderTexture targetTexture;
    UITexture modelViewTexture;
    Camera modelCamera;
    /// <summary>
    /// Empty-list message objects, looked up by the name of the list's parent object (see
    /// CreateMemberList).
    /// </summary>
    Dictionary<string, GameObject> _emptyMessageObjectDic;


    #region INFO_PANEL
    UILabel infoGuildNameLabel;
    UILabel infoGuildMemberCount;
    UILabel infoGuildRankLabel;
    UILabel infoGuildDonateLabel;
    UILabel infoGuildPolicyLabel;
    UILabel infoGuildActivityHourLabel;
    UILabel infoGuildApproveTypeLabel;
    UILabel infoGuildCommentLabel;
    UISprite infoGuildEmblemIcon;
    UISprite infoGuldRankIcon;
    GameObject infoGuildChangeNameObj;
    GameObject infoGuildChangeInfoObj;
    GameObject[] infoGuildApproveChangeObj = new GameObject[2];
    GameObject manageGuildDismissObj;
    GameObject infoGuildRankPopupObj;
    #endregion

    #region  MANAGE_MEMBER
    UIScrollView manageGuildMemberScrollview;
    UIGrid manageGuildMemberGrid;
    #endregion

    #region CONTRIBUTE
    UILabel contributeGuildRankLabel;
    UILabel contributeGuildPointLabel;
    UISprite contributeGuildRankIcon;
    UISprite contributeGuildRankPointRateBar;
    UIScrollView contributeGuildMemberScrollview;
    UIGrid contributeGuildMemberGrid;

    #endregion


    #region JOIN_REQUEST
    UIScrollView approveGuildJoinRequestScrollview;
    UIGrid approveGuildJoinRequestGrid;


    #endregion

    #region MEMBER_INFO_POPUP
    GameObject manageGuildMemberInfoPopupObj;
    UILabel manageGuildMemberNameLabel;
    UILabel manageGuildMemberAccountLevelLabel;
    UILabel manageGuildMemberLastActiveLabel;
    UILabel manageGuildMemberContributePointLabel;
    GameObject manageGuildMemberKickButtonObj;
    GameObject manageGuildMemberAppointViceMasterButtonObj;
    GameObject manageGuildMemberDismissViceMasterButtonObj;
    GameObject manageGuildMemberAppointMasterButtonObj;
    #endregion

    #region CONTRIBUTE_POPUP
    GameObject contributeInfoPopupObj;
    UILabel contributeItemHaveCountLabel;
    UILabel contributeAccumulatePointLabel;
    UILabel contributeAcquirePointLabel;
    UI_SliderBox contributeItemSlider;
    UITexture contributeItemIcon;

    #endregion

    #region INFOCHANGE_POPUP
    #region NAMECHANGE_POPUP
    GameObject infoGuildNamePopupObj;
    UIInput infoGuildNameChangeInput;
    UIScrollView infoGuildNameChangeEmblemScrollView;
    UIGrid infoGuildNameChangeEmblemGrid;
    #endregion


    #region POLICYCHANGE_POPUP
    GameObject infoGuildChangePopupObj;
    UIInput infoGuildCommentChangeInput;
    UI_CheckBoxGroup infoGuildPolicyChangeGroup;
    UI_CheckBoxGroup infoGuildActivityHourChangeGroup;
    #endregion
    #endregion

    /// <summary>
    /// Name under which the tutorial system finds this window; SetWindowActive uses the same string
    /// as its Lua constant key.
    /// </summary>
    public override string GetTutorialWindowName()
    {
        return "WINDOW_GUILD_MENU";
    }

    GameObject _mainWindowObj;
    TweenPosition _npcTweenPos;
    GameObject _titleObj;
    GameObject _btnGuildCloseObj;
    GameObject _btnContributionObj;
    UITexture _backGroundTexture;
    /// <summary>
    /// Caches every widget by hierarchy path. Each Find assumes the child exists, so renaming or
    /// moving an object in the prefab makes this throw. It also builds the model render texture and
    /// clears any placeholder rows left in the three member grids.
    /// </summary>
    void Awake()
    {
        _mainWindowObj = transform.Find("Window").gameObject;
        _titleObj = transform.Find("TitleBox").gameObject;
        _npcTweenPos = transform.Find("Npc").GetComponent<TweenPosition>();
        _btnGuildCloseObj = transform.Find("Window/CategoryItem/ScrollGuildInfo/BtnGuildClose").gameObject;
        _btnContributionObj = transform.Find("Window/CategoryItem/ScrollGuildContribution/BtnContribution").gameObject;
        _backGroundTexture = transform.Find("BackGround").GetComponent<UITexture>();

        guildMenuGroup = transform.Find("Window/CategoryBox").GetComponent<UI_CheckBoxGroup>();

        guildMenuGroupObj[0] = transform.Find("Window/CategoryItem/ScrollGuildInfo").gameObject;
        guildMenuGroupObj[1] = transform.Find("Window/CategoryItem/ScrollGuildMember").gameObject;
        guildMenuGroupObj[2] = transform.Find("Window/CategoryItem/ScrollGuildContribution").gameObject;
        guildMenuGroupObj[3] = transform.Find("Window/CategoryItem/ScrollGuildAcceptance").gameObject;

        guildApproveRequestJoinButtonObj = transform.Find("Window/CategoryBox/BtnGuildAcceptance").gameObject;

        infoGuildNameLabel = transform.Find("Window/CategoryItem/ScrollGuildInfo/GuildNameBox/GuildName").GetComponent<UILabel>();
        infoGuildEmblemIcon = transform.Find("Window/CategoryItem/ScrollGuildInfo/GuildNameBox/GuildEmblem").GetComponent<UISprite>();
        infoGuildChangeNameObj = transform.Find("Window/CategoryItem/ScrollGuildInfo/GuildNameBox/BtnChange").gameObject;
        infoGuildMemberCount = transform.Find("Window/CategoryItem/ScrollGuildInfo/GuildNameBox/GuildMemberCountBox/GuildMemberCount").GetComponent<UILabel>();
        infoGuildRankLabel = transform.Find("Window/CategoryItem/ScrollGuildInfo/GuildRankBox/GuildRank").GetComponent<UILabel>();
        infoGuildDonateLabel = transform.Find("Window/CategoryItem/ScrollGuildInfo/GuildRankBox/GuildPointBox/PointCount").GetComponent<UILabel>();
        infoGuldRankIcon = transform.Find("Window/CategoryItem/ScrollGuildInfo/GuildRankBox/GuildRankIcon").GetComponent<UISprite>();
        infoGuildPolicyLabel = transform.Find("Window/CategoryItem/ScrollGuildInfo/GuildInfoBox/GuildPolicyBox/Policy").GetComponent<UILabel>();
        infoGuildActivityHourLabel = transform.Find("Window/CategoryItem/ScrollGuildInfo/GuildInfoBox/GuildActivityBox/Activity").GetComponent<UILabel>();
        infoGuildApproveTypeLabel = transform.Find("Window/CategoryItem/ScrollGuildInfo/GuildInfoBox/GuildApprobationBox/Approbation").GetComponent<UILabel>();
        infoGuildCommentLabel = transform.Find("Window/CategoryItem/ScrollGuildInfo/GuildInfoBox/GuildCommentBox/Approbation").GetComponent<UILabel>();
        infoGuildChangeInfoObj = transform.Find("Window/CategoryItem/ScrollGuildInfo/GuildInfoBox/BtnChange").gameObject;

        manageGuildDismissObj = transform.Find("Window/CategoryItem/ScrollGuildInfo/BtnGuildClose").gameObject;
        infoGuildNamePopupObj = transform.Find("Window/CategoryItem/ScrollGuildInfo/PopGuildChangeName").gameObject;
        infoGuildNameChangeInput = transform.Find("Window/CategoryItem/ScrollGuildInfo/PopGuildChangeName/Window/NameChangeBox/InputBox").GetComponent<UIInput>();
        infoGuildNameChangeEmblemScrollView = transform.Find("Window/CategoryItem/ScrollGuildInfo/PopGuildChangeName/Window/Scroll View").GetComponent<UIScrollView>();
        infoGuildNameChangeEmblemGrid = transform.Find("Window/CategoryItem/ScrollGuildInfo/PopGuildChangeName/Window/Scroll View/Grid").GetComponent<UIGrid>();


        infoGuildChangePopupObj = transform.Find("Window/CategoryItem/ScrollGuildInfo/PopGuildChangePolicy").gameObject;
        infoGuildCommentChangeInput = transform.Find("Window/CategoryItem/ScrollGuildInfo/PopGuildChangePolicy/Window/Scroll View/Grid/GuildNameBox/GuildComment/InputBox").GetComponent<UIInput>();
        infoGuildPolicyChangeGroup = transform.Find("Window/CategoryItem/ScrollGuildInfo/PopGuildChangePolicy/Window/Scroll View/Grid/ChangePolicy/PolicyBox/List").GetComponent<UI_CheckBoxGroup>();
        infoGuildActivityHourChangeGroup = transform.Find("Window/CategoryItem/ScrollGuildInfo/PopGuildChangePolicy/Window/Scroll View/Grid/ChangePolicy/ActivityBox/List").GetComponent<UI_CheckBoxGroup>();
        infoGuildApproveChangeObj[0] = transform.Find("Window/CategoryItem/ScrollGuildInfo/PopGuildChangePolicy/Window/Scroll View/Grid/ChangePolicy/ApprobationBox/Button/BtnOn").gameObject;
        infoGuildApproveChangeObj[1] = transform.Find("Window/CategoryItem/ScrollGuildInfo/PopGuildChangePolicy/Window/Scroll View/Grid/ChangePolicy/ApprobationBox/Button/BtnOff").gameObject;

        infoGuildRankPopupObj = transform.Find("Window/CategoryItem/ScrollGuildInfo/PopGuildInfo").gameObject;

        manageGuildMemberScrollview = transform.Find("Window/CategoryItem/ScrollGuildMember/Scroll View").GetComponent<UIScrollView>();
        manageGuildMemberGrid = transform.Find("Window/CategoryItem/ScrollGuildMember/Scroll View/Grid").GetComponent<UIGrid>();
        manageGuildMemberInfoPopupObj = transform.Find("Window/CategoryItem/ScrollGuildMember/PopMamberInfo").gameObject;
        manageGuildMemberNameLabel = transform.Find("Window/CategoryItem/ScrollGuildMember/PopMamberInfo/Window/Scroll View/NameBox/MasterName").GetComponent<UILabel>();
        manageGuildMemberAccountLevelLabel = transform.Find("Window/CategoryItem/ScrollGuildMember/PopMamberInfo/Window/Scroll View/PlayerInfoBox/AccountLevelBox/AccountLevel").GetComponent<UILabel>();
        manageGuildMemberLastActiveLabel = transform.Find("Window/CategoryItem/ScrollGuildMember/PopMamberInfo/Window/Scroll View/PlayerInfoBox/TimeBox/Time").GetComponent<UILabel>();
        manageGuildMemberContributePointLabel = transform.Find("Window/CategoryItem/ScrollGuildMember/PopMamberInfo/Window/Scroll View/PlayerInfoBox/ContributionBox/Contribution").GetComponent<UILabel>();
        manageGuildMemberKickButtonObj = transform.Find("Window/CategoryItem/ScrollGuildMember/PopMamberInfo/Window/Scroll View/OperatorButtonBox/ButtonKick").gameObject;
        manageGuildMemberAppointViceMasterButtonObj = transform.Find("Window/CategoryItem/ScrollGuildMember/PopMamberInfo/Window/Scroll View/OperatorButtonBox/ButtonSubMasterAppoint").gameObject;
        manageGuildMemberDismissViceMasterButtonObj = transform.Find("Window/CategoryItem/ScrollGuildMember/PopMamberInfo/Window/Scroll View/OperatorButtonBox/ButtonSubMasterDismissal").gameObject;
        manageGuildMemberAppointMasterButtonObj = transform.Find("Window/CategoryItem/ScrollGuildMember/PopMamberInfo/Window/Scroll View/OperatorButtonBox/ButtonMasterAppoint").gameObject;
        selectedGuildMasterModelTransform = transform.Find("Window/CategoryItem/ScrollGuildMember/PopMamberInfo/ModelPosition");
        modelViewTexture = transform.Find("Window/CategoryItem/ScrollGuildMember/PopMamberInfo/Window/Scroll View/Character/ModelViewTexture").GetComponent<UITexture>();
        modelCamera = transform.Find("Window/CategoryItem/ScrollGuildMember/PopMamberInfo/Camera").GetComponent<Camera>();


        contributeGuildRankLabel = transform.Find("Window/CategoryItem/ScrollGuildContribution/GuildRankBox/GuildRank").GetComponent<UILabel>();
        contributeGuildPointLabel = transform.Find("Window/CategoryItem/ScrollGuildContribution/GuildRankBox/GuildExpBox/GuildExp").GetComponent<UILabel>();
        contributeGuildRankIcon = transform.Find("Window/CategoryItem/ScrollGuildContribution/GuildRankBox/GuildRankIcon").GetComponent<UISprite>();
        contributeGuildRankPointRateBar = transform.Find("Window/CategoryItem/ScrollGuildContribution/GuildRankBox/GaugeExp/Front").GetComponent<UISprite>();
        contributeGuildMemberScrollview = transform.Find("Window/CategoryItem/ScrollGuildContribution/Scroll View").GetComponent<UIScrollView>();
        contributeGuildMemberGrid = transform.Find("Window/CategoryItem/ScrollGuildContribution/Scroll View/Grid").GetComponent<UIGrid>();
        contributeInfoPopupObj = transform.Find("Window/CategoryItem/ScrollGuildContribution/PopGuildMakeInfo").gameObject;
        contributeItemHaveCountLabel = transform.Find("Window/CategoryItem/ScrollGuildContribution/PopGuildMakeInfo/Window/ItemInfoBox/ItemIcon/Count").GetComponent<UILabel>();
        contributeAccumulatePointLabel = transform.Find("Window/CategoryItem/ScrollGuildContribution/PopGuildMakeInfo/Window/ItemInfoBox/TotalCountBox/Count").GetComponent<UILabel>();
        contributeAcquirePointLabel = transform.Find("Window/CategoryItem/ScrollGuildContribution/PopGuildMakeInfo/Window/ItemInfoBox/AcquisitionCountBox/Count").GetComponent<UILabel>();
        contributeItemSlider = transform.Find("Window/CategoryItem/ScrollGuildContribution/PopGuildMakeInfo/Window/SliderBox").GetComponent<UI_SliderBox>();
        contributeItemIcon = transform.Find("Window/CategoryItem/ScrollGuildContribution/PopGuildMakeInfo/Window/ItemInfoBox/ItemIcon/EtcIcon/IconItem").GetComponent<UITexture>();

        approveGuildJoinRequestScrollview = transform.Find("Window/CategoryItem/ScrollGuildAcceptance/Scroll View").GetComponent<UIScrollView>();
        approveGuildJoinRequestGrid = transform.Find("Window/CategoryItem/ScrollGuildAcceptance/Scroll View/Grid").GetComponent<UIGrid>();


        // Row prefabs are loaded once here and instantiated for every emblem and member row later.
        guildEmblemPrefab = jRes.LoadData<GameObject>("UI/M4_UI/ScrollViewItem/GuildEmblemList");
        guildMemberInfoPrefab = jRes.LoadData<GameObject>("UI/M4_UI/ScrollViewItem/GuildMemberList");
        // 420x480 colour buffer with a 16-bit depth buffer, so the 3D model draws with correct
        // depth inside the UI texture.
        targetTexture = new RenderTexture(420, 480, 0);
        targetTexture.depth = 16;
        modelCamera.targetTexture = targetTexture;
        modelViewTexture.mainTexture = targetTexture;

        approveGuildJoinRequestGrid.DeleteAllChild();
        contributeGuildMemberGrid.DeleteAllChild();
        manageGuildMemberGrid.DeleteAllChild();

        // Aims the model camera at the model anchor. OnOrientationChanged later moves the camera
        // again for each layout.
        StaticFunction.SetModelViewCamera(modelCamera.transform, selectedGuildMasterModelTransform);

        _emptyMessageObjectDic = StaticFunction.GetEmptyMessageObjectForListView(gameObject);
    }

    /// <summary>
    /// Rebuilds the emblem picker from the guild table, keeping only emblems whose window contains
    /// the current server time. Both differences must be strictly positive, so an emblem is
    /// excluded at exactly its start or end second. For example, with start 10:00, end 12:00 and
    /// server time 11:00, both spans are +1h and the emblem is shown. The start and end strings go
    /// through DateTime.Parse, which throws on text it cannot parse.
    /// </summary>
    void UpdateGuildEmblemList()
    {
        // Old rows are removed and the list is cleared first, so opening the popup again never
        // duplicates emblems.
        infoGuildNameChangeEmblemGrid.DeleteAllChild();
        guildEmblemList.Clear();
        List<GuildEmblemData> emblemList = TableManager.instance.GetTable<GuildTable>().GetEmbleDataList();
        DateTime serverTime = TimerManager.instance.GetServerTime();
        for (int i = 0; i < emblemList.Count; i++)
        {
            GuildEmblemData emblemData = emblemList[i];
            DateTime startTime = DateTime.Parse(emblemData.startTime);
            TimeSpan timeFromNow = serverTime - startTime;
            // Not started yet; skip without parsing endTime.
            if (timeFromNow.TotalSeconds <= 0) continue;
            DateTime endTime = DateTime.Parse(emblemData.endTime);
            timeFromNow = endTime - serverTime;
            if (timeFromNow.TotalSeconds <= 0) continue;

            GuildEmblemItem guildEmblemItem = NGUITools.AddChild(infoGuildNameChangeEmblemGrid.gameObject, guildEmblemPrefab).GetComponent<GuildEmblemItem>();
            guildEmblemItem.SetGuildEmblemData(emblemData);
            guildEmblemItem.SetSelect(false);
            // Clicking an emblem routes its index back to SetSelectEmblem.
            guildEmblemItem.clickHandler = SetSelectEmblem;
            guildEmblemList.Add(guildEmblemItem);
        }
        // Layout is refreshed after all rows are added, and the scroll is reset to its start.
        infoGuildNameChangeEmblemGrid.Reposition();
        infoGuildNameChangeEmblemScrollView.ResetPosition();
    }

    /// <summary>
    /// Subscribes while enabled and applies the current layout right away, since the orientation
    /// may have changed while the window was hidden.
    /// </summary>
    void OnEnable()
    {
        RotationManager.Instance.OnOrientationChanged += OnOrientationChanged;
        OnOrientationChanged();
    }

    /// <summary>
    /// Unsubscribes so a disabled window does not receive orientation changes.
    /// </summary>
    void OnDisable()
    {
        RotationManager.Instance.OnOrientationChanged -= OnOrientationChanged;
    }
    
    /// <summary>
    /// Shows only the panel matching the selected check box, and shows master-only controls
    /// (dismiss, join approval tab, info edit, rename) only when the local member's rank is MASTER.
    /// It then fills the chosen panel; indices outside 0 to 3 hide every panel and fill none. Every
    /// reply callback that changes guild data calls this to redraw.
    /// </summary>
    public void ChangeCategory()
    {
        for (int i = 0; i < guildMenuGroupObj.Length; i++)
        {
            guildMenuGroupObj[i].SetActive(guildMenuGroup.GetSelectCheckBoxIndex() == i);
        }
        manageGuildDismissObj.SetActive(GameManager.instance.guild.GetMyData().memberRank == GUILD_MEMBER_RANK.MASTER);
        guildApproveRequestJoinButtonObj.SetActive(GameManager.instance.guild.GetMyData().memberRank == GUILD_MEMBER_RANK.MASTER);
        infoGuildChangeInfoObj.SetActive(GameManager.instance.guild.GetMyData().memberRank == GUILD_MEMBER_RANK.MASTER);
        infoGuildChangeNameObj.SetActive(GameManager.instance.guild.GetMyData().memberRank == GUILD_MEMBER_RANK.MASTER);
        switch (guildMenuGroup.GetSelectCheckBoxIndex())
        {
            case 0:
                SetGuildInfoPanel();
                break;
            case 1:
                SetManageMemberPanel();
                break;
            case 2:
                SetContributePanel();
                break;
            case 3:
                SetApproveJoinRequestPanel();
                break;
        }
    }

    /// <summary>
    /// Copies guild info into the info tab. Member count is formatted as current and maximum.
    /// Policy and activity text come from string keys built from the enum's integer value, e.g. a
    /// policy of 2 reads "GameUI_WindowGuildLobby_Policy_Type2".
    /// </summary>
    void SetGuildInfoPanel()
    {
        infoGuildNameLabel.text = GameManager.instance.guild.guildInfo.guildName;
        infoGuildEmblemIcon.spriteName = GameManager.instance.guild.guildInfo.GetEmblemSpriteName();
        infoGuildMemberCount.SetTextByLocalizedString("GameUI_Guild_MemberCount", GameManager.instance.guild.guildInfo.guildMembers, GameManager.instance.guild.guildInfo.GetMaxGuildMembers());
        infoGuildRankLabel.SetTextByLocalizedString(GameManager.instance.guild.guildInfo.GetGuildRankStringID());
        infoGuildDonateLabel.text = GameManager.instance.guild.guildInfo.guildDonatePoint.ToString("N0");
        infoGuldRankIcon.spriteName = TableManager.instance.GetTable<GuildTable>().GetLevelIconName(GameManager.instance.guild.guildInfo.guildLevel);
        infoGuildPolicyLabel.SetTextByLocalizedString(string.Format("GameUI_WindowGuildLobby_Policy_Type{0}", (int)GameManager.instance.guild.guildInfo.guildPolicy));
        infoGuildActivityHourLabel.SetTextByLocalizedString(string.Format("GameUI_WindowGuildLobby_Activity_Type{0}", (int)GameManager.instance.guild.guildInfo.guildActiveTime));
        // Shows "ON" only for automatic approval; every other approve type shows "OFF".
        infoGuildApproveTypeLabel.text = GameManager.instance.guild.guildInfo.guildApproveType != Guild_ApproveType.Auto ? "OFF" : "ON";
        infoGuildCommentLabel.text = GameManager.instance.guild.guildInfo.guildComment;
    }

    /// <summary>
    /// The emblem list must be rebuilt before SetSelectEmblem, because selection is applied only to
    /// items already in guildEmblemList.
    /// </summary>
    void SetGuildInfoPanelChangeNamePopup()
    {
        UpdateGuildEmblemList();
        infoGuildNamePopupObj.SetActive(true);
        infoGuildNameChangeInput.value = GameManager.instance.guild.guildInfo.guildName;
        SetSelectEmblem(GameManager.instance.guild.guildInfo.guildEmblemIndex);
        guildEmblemSelectIndex = GameManager.instance.guild.guildInfo.guildEmblemIndex;
    }

    /// <summary>
    /// Fills the policy popup from guild info. Policy and activity enums are 1-based while check
    /// box indices are 0-based, hence the -1. HandlerGuildPolicyChange adds the 1 back: a policy of
    /// 3 selects box 2 and is sent as 3.
    /// </summary>
    void SetGuildInfoPanelChangePolicyPopup()
    {
        infoGuildChangePopupObj.SetActive(true);
        infoGuildCommentChangeInput.value = GameManager.instance.guild.guildInfo.guildComment;
        infoGuildPolicyChangeGroup.SetCheckBoxState((int)GameManager.instance.guild.guildInfo.guildPolicy - 1);
        infoGuildActivityHourChangeGroup.SetCheckBoxState((int)GameManager.instance.guild.guildInfo.guildActiveTime - 1);
        SetGuildApproveButton(infoGuildApproveChangeObj, GameManager.instance.guild.guildInfo.guildApproveType);
        // Starts the editable approve mode from the saved one so toggling begins from the current
        // setting.
        guildApproveType = GameManager.instance.guild.guildInfo.guildApproveType;
    }

    void SetGuildInfoPanelShowRankInfoPopup()
    {
        infoGuildRankPopupObj.SetActive(true);
    }

    /// <summary>
    /// Each item compares the index with its own emblem and sets its selected look. The index is
    /// stored even when no item matches it.
    /// </summary>
    void SetSelectEmblem(int index)
    {
        foreach(GuildEmblemItem item in guildEmblemList)
        {
            item.SetSelectByIndex(index);
        }
        guildEmblemSelectIndex = index;
    }

    /// <summary>
    /// Exactly one of the two objects is active: element 0 for Auto, element 1 for any other type.
    /// </summary>
    void SetGuildApproveButton(GameObject[] approveObj, Guild_ApproveType approveType)
    {
        approveObj[0].SetActive(approveType == Guild_ApproveType.Auto);
        approveObj[1].SetActive(approveType != Guild_ApproveType.Auto);
    }

    /// <summary>
    /// Flips between Auto and Consent. A starting value that is neither becomes Auto.
    /// </summary>
    public void ToggleGuildApproveButton()
    {
        if (guildApproveType == Guild_ApproveType.Auto)
            guildApproveType = Guild_ApproveType.Consent;
        else
            guildApproveType = Guild_ApproveType.Auto;
        SetGuildApproveButton(infoGuildApproveChangeObj, guildApproveType);
    }

    /// <summary>
    /// Builds the member list sorted by level.
    /// </summary>
    void SetManageMemberPanel()
    {
        CreateMemberList(MEMBERLIST_TYPE.MANAGE);
    }

    /// <summary>
    /// Opens the member popup in two steps: it asks the server for the member's main character by
    /// userId, and the popup itself is built in the reply. If the request fails or no character
    /// comes back, no popup appears.
    /// </summary>
    void SetManageMemberPopup(GuildMemberData data)
    {
        selectedMemberData = data;
        var api = new PktMainCharacterSearchDistributed(selectedMemberData.userId);
        ApiClient.instance.SendPacket(api, OnRecvGuildMasterInfo);
    }

    /// <summary>
    /// Only the first result is used. With an empty NeighborDataList the loading indicator is
    /// cleared and nothing else happens.
    /// </summary>
    private void OnRecvGuildMasterInfo(object req, ApiClient client)
    {
        Overlay.instance.DeactivateLoadingIndicatorReq(req);

        PktMainCharacterSearchDistributed api = req as PktMainCharacterSearchDistributed;
        if (api.response.NeighborDataList.Count > 0)
        {
            MakeSearchResult(api.response.NeighborDataList[0]);
        }
    }

    /// <summary>
    /// Builds or reuses the 3D model, then fills and shows the member popup. If the current model
    /// already has this player's guid, it is kept, so reopening the same member does not create a
    /// second actor.
    /// </summary>
    private void MakeSearchResult(JsonNeighbor inJsonNeighbor, bool isForVillage = true)
    {
        bool isRefresh = true;

        if (null != selectedGuildMasterActor)
        {
            if (selectedGuildMasterActor.id == inJsonNeighbor.PlayerData.guid)
            {
                isRefresh = false;
            }
        }
        if (isRefresh)
        {
            selectedGuildMasterActor = StaticFunction.CreateActorByNeighborData(inJsonNeighbor, true);
            // The nav mesh agent is turned off so the actor stays at the model anchor rather than
            // being moved by navigation.
            selectedGuildMasterActor.actorController.navMeshAgent.enabled = false;
            selectedGuildMasterActor.actorController.transform.position = selectedGuildMasterModelTransform.position;
            // Turned 180 degrees about Y so the model faces the camera.
            selectedGuildMasterActor.actorController.transform.Rotate(new Vector3(0, 180, 0));
            selectedGuildMasterActor.actorController.SetAnimation(ActionKind.IDLE, 0, 0.0f, 0.0f, 0, null, null, true, true);
            // Registered with team 0 of the current game mode; OnClickCloseMemberInfoPopup removes
            // it again.
            GameManager.instance.currentGameModeController.teamManager.AddActor(0, selectedGuildMasterActor);
        }

        manageGuildMemberInfoPopupObj.SetActive(true);
        manageGuildMemberNameLabel.text = selectedMemberData.nickName;
        manageGuildMemberAccountLevelLabel.text = selectedMemberData.level.ToString();
        manageGuildMemberLastActiveLabel.text = StaticFunction.GetElapseTimeFromNowString(selectedMemberData.latestActiveTime);
        manageGuildMemberContributePointLabel.text = selectedMemberData.donatePoint.ToString();
        // All four management buttons are hidden first, so a non-master never sees buttons left
        // over from an earlier view.
        manageGuildMemberKickButtonObj.SetActive(false);
        manageGuildMemberAppointViceMasterButtonObj.SetActive(false);
        manageGuildMemberDismissViceMasterButtonObj.SetActive(false);
        manageGuildMemberAppointMasterButtonObj.SetActive(false);
        if(GameManager.instance.guild.GetMyGuildRank() == GUILD_MEMBER_RANK.MASTER)
        {
            manageGuildMemberKickButtonObj.SetActive(true);
            manageGuildMemberAppointMasterButtonObj.SetActive(true);
            // Appoint and dismiss vice master are mutually exclusive and depend on the selected
            // member's current rank.
            manageGuildMemberAppointViceMasterButtonObj.SetActive(selectedMemberData.memberRank != GUILD_MEMBER_RANK.VICE_MASTER);
            manageGuildMemberDismissViceMasterButtonObj.SetActive(selectedMemberData.memberRank == GUILD_MEMBER_RANK.VICE_MASTER);
        }
    }

    /// <summary>
    /// Fills the contribution tab. The label shows "exp / max" only while max is above exp;
    /// otherwise exp alone. For example, 1500 of 3000 gives "1,500 / 3,000" (separators follow the
    /// current culture) and a bar fill of 0.5.
    /// </summary>
    void SetContributePanel()
    {
        contributeGuildRankLabel.SetTextByLocalizedString(GameManager.instance.guild.guildInfo.GetGuildRankStringID());
        if (GameManager.instance.guild.guildInfo.gulidMaxExp > GameManager.instance.guild.guildInfo.guildExp)
        {
            contributeGuildPointLabel.text = string.Format("{0} / {1}", GameManager.instance.guild.guildInfo.guildExp.ToString("N0"), GameManager.instance.guild.guildInfo.gulidMaxExp.ToString("N0"));
        }
        else
        {
            contributeGuildPointLabel.text = GameManager.instance.guild.guildInfo.guildExp.ToString("N0");
        }
        contributeGuildRankIcon.spriteName = TableManager.instance.GetTable<GuildTable>().GetLevelIconName(GameManager.instance.guild.guildInfo.guildLevel);
        contributeGuildRankPointRateBar.fillAmount = (float)GameManager.instance.guild.guildInfo.guildExp / (float)GameManager.instance.guild.guildInfo.gulidMaxExp;
        // Builds the member list sorted by contribution points.
        CreateMemberList(MEMBERLIST_TYPE.CONTRIBUTE);
    }

    /// <summary>
    /// Opens the donation popup with the owned count of the configured donation item (0 if the
    /// player has none) and the player's accumulated donation points. The icon is loaded only when
    /// the item exists in the item table, so a missing entry leaves the icon empty.
    /// </summary>
    void SetContributePopup()
    {
        var myData = GameManager.instance.guild.GetMyData();
        contributeInfoPopupObj.SetActive(true);
        var itemdata = GameManager.instance.playerData.GetEtcItemData(TableManager.instance.GetTable<GeneralSetting>().guild_donate_item);
        int itemCount = 0;
        if (itemdata != null)
        {
            itemCount = itemdata.itemCount;
        }
        contributeItemHaveCountLabel.text = itemCount.ToString("N0");
        contributeAccumulatePointLabel.text = myData.donatePoint.ToString("N0");

        Texture iconTexture = null;
        var etcItemTable = TableManager.instance.GetTable<ItemTableList>().GetEtcItem(TableManager.instance.GetTable<GeneralSetting>().guild_donate_item);
        if (etcItemTable != null)
            iconTexture = jRes.LoadData_UI<Texture>(string.Format("Textures/M4_Textures/Icon_EtcItem/{0}", etcItemTable._2DIcon));
        contributeItemIcon.mainTexture = iconTexture;

        // The callbacks are assigned, not added, so reopening the popup does not stack handlers.
        contributeItemSlider.onMinusFunction = OnSliderValueChange;
        contributeItemSlider.onPlusFunction = OnSliderValueChange;
        contributeItemSlider.SetEmptyString("GameUI_Popup_Guild_HaveNoDonateItem");
        // The owned count and 1 are passed to the slider. The empty string key set just above is
        // the text shown when nothing is owned.
        contributeItemSlider.UpdateSliderBox(itemCount, 1);
        // Called once by hand so the points label matches the slider before the user touches it.
        OnSliderValueChange();
    }

    /// <summary>
    /// Expected points are the slider count times guild_donate_point: 4 items at 25 points each
    /// show "100".
    /// </summary>
    void OnSliderValueChange()
    {
        contributeAcquirePointLabel.text = (contributeItemSlider.GetMakeCount() * TableManager.instance.GetTable<GeneralSetting>().guild_donate_point).ToString("N0");
    }

    /// <summary>
    /// Join requests are always fetched fresh from the server; the list is drawn in the reply.
    /// </summary>
    void SetApproveJoinRequestPanel()
    {
        MetaNetworkManager.SendGuildJoinRequestList_Master(OnRecvGuildJoinRequestList_Master, GameManager.instance.guild.guildInfo.guildGUID);
    }

    /// <summary>
    /// The guild model stores the request list first, so CreateMemberList reads the updated
    /// guildJoinRequestList.
    /// </summary>
    void OnRecvGuildJoinRequestList_Master(object req, ApiClient client)
    {
        Overlay.instance.DeactivateLoadingIndicatorReq(req);
        GameManager.instance.guild.OnRecvGuildJoinRequestList_Master(req, client);
        CreateMemberList(MEMBERLIST_TYPE.APPROVE);
    }

    /// <summary>
    /// Shared list builder for the three member tabs. Manage and contribute both show
    /// guildMemberList, but the guild first sorts it in place by level or by contribution, and the
    /// rows follow that order. Approve shows guildJoinRequestList unsorted and is the only type
    /// that toggles an empty-list message.
    /// </summary>
    void CreateMemberList(MEMBERLIST_TYPE listType)
    {
        UIGrid targetGrid = null;
        UIScrollView targetScrollView = null;
        List<GuildMemberData> memberList = null;

        bool isNullable = false;
        Transform checkEmptyTransform = null;
        switch(listType)
        {
            case MEMBERLIST_TYPE.MANAGE:
                targetGrid = manageGuildMemberGrid;
                targetScrollView = manageGuildMemberScrollview;
                memberList = GameManager.instance.guild.guildMemberList;
                GameManager.instance.guild.SortMemberListByLevel();
                break;
            case MEMBERLIST_TYPE.CONTRIBUTE:
                targetGrid = contributeGuildMemberGrid;
                targetScrollView = contributeGuildMemberScrollview;
                memberList = GameManager.instance.guild.guildMemberList;
                GameManager.instance.guild.SortMemberListByContributePoint();
                break;
            case MEMBERLIST_TYPE.APPROVE:
                targetGrid = approveGuildJoinRequestGrid;
                targetScrollView = approveGuildJoinRequestScrollview;
                memberList = GameManager.instance.guild.guildJoinRequestList;
                isNullable = true;
                checkEmptyTransform = approveGuildJoinRequestScrollview.transform;
                break;
        }
        // Old rows are deleted so rebuilding after each reply never duplicates members.
        targetGrid.DeleteAllChild();
        for (int i = 0; i < memberList.Count; i++)
        {
            GuildMemberListItem guildMemberListItem = NGUITools.AddChild(targetGrid.gameObject, guildMemberInfoPrefab).GetComponent<GuildMemberListItem>();
            guildMemberListItem.SetData(memberList[i]);
            // Every row gets all four handlers; the Set* call below decides which buttons that row
            // presents.
            guildMemberListItem.onClickAcceptJoinHandler = OnClickAcceptJoinGuild;
            guildMemberListItem.onClickleaveGuildHandler = OnClickLeaveGuild;
            guildMemberListItem.onClickRejectJoinHandler = OnClickRejectJoinGuild;
            guildMemberListItem.onClickShowMemberInfoHandler = OnClickShowMemberInfo;
            switch (listType)
            {
                case MEMBERLIST_TYPE.MANAGE:
                    guildMemberListItem.SetAsMemberList();
                    break;
                case MEMBERLIST_TYPE.CONTRIBUTE:
                    // Contribution ranks are 1-based, taken from the sorted position: the top
                    // contributor shows 1.
                    guildMemberListItem.SetAsContributeList(i + 1);
                    break;
                case MEMBERLIST_TYPE.APPROVE:
                    guildMemberListItem.SetAsJoinRequestList();
                    break;
            }
        }
        // Grid layout and scroll position are reset only after all rows exist.
        targetGrid.Reposition();
        targetScrollView.ResetPosition();
        if(isNullable)
        {
            // The message is keyed by the name of the scroll view's parent object and shown only
            // when there are no requests.
            StaticFunction.SetEmptyMessageObjectActive(_emptyMessageObjectDic, checkEmptyTransform.parent.name, memberList.Count == 0);
        }
    }

    /// <summary>
    /// Does nothing while a tutorial widget is active. Otherwise it opens the dismiss window and
    /// keeps a reference for the back button.
    /// </summary>
    public void OnClickGuildDismiss()
    {
        if (GameManager.instance.IsTutorialWidgetActive())
        {
            return;
        }
        windowGuildDismiss = WindowManager.instance.GetWindow<WindowGuildDismiss>();
        windowGuildDismiss.SetWindowActive(true);
    }

    public void OnClickChangeGuildName()
    {
        SetGuildInfoPanelChangeNamePopup();
    }

    /// <summary>
    /// Rejects the request when both the name and the emblem are unchanged. CompareTo is a
    /// culture-aware comparison, not an ordinal one. Cost rules: if a cash price is configured,
    /// only cash is checked, and a shortfall offers the cash shop. Gold is checked only when the
    /// cash price is 0. If both are 0 the change is free. Nothing is spent here; the confirmation
    /// leads to HandlerGuildNameChange.
    /// </summary>
    public void OnClickDoChangeGuildName()
    {
        if(infoGuildNameChangeInput.value.CompareTo(GameManager.instance.guild.guildInfo.guildName) == 0
            && GameManager.instance.guild.guildInfo.guildEmblemIndex == guildEmblemSelectIndex)
        {
            PopupManager.instance.ShowOnebuttonPopup(string.Empty, TableManager.instance.GetStringData("GameUI_Popup_Error_DuplicatedGuildName"), TableManager.instance.GetStringData("GameUI_Common_Ok"), null);
            return;
        }
        if (TableManager.instance.GetTable<GeneralSetting>().guild_update_cash != 0)
        {
            if (GameManager.instance.playerData.cash < TableManager.instance.GetTable<GeneralSetting>().guild_update_cash)
            {
                // On "Yes" the cash shop opens its diamond popup; the rename request is not sent
                // in this branch.
                PopupManager.instance.ShowTwobuttonPopup(TableManager.instance.GetStringData("GameUI_Popup_YesNo_Gacha_BuyDia"), TableManager.instance.GetStringData("GameUI_Common_Yes"), () => {
                    WindowCashShop windowCashShop = WindowManager.instance.GetWindow<WindowCashShop>();
                    windowCashShop.ShowDiaPopup();
                    }, TableManager.instance.GetStringData("GameUI_Common_No"), null);
                return;
            }
        }
        else if (TableManager.instance.GetTable<GeneralSetting>().guild_update_gold != 0)
        {
            if (GameManager.instance.playerData.gold < TableManager.instance.GetTable<GeneralSetting>().guild_update_gold)
            {
                PopupManager.instance.ShowOnebuttonPopup(string.Empty, TableManager.instance.GetStringData("GameUI_Popup_Toast_NotEnoughGold"), TableManager.instance.GetStringData("GameUI_Common_Ok"), null);
                return;
            }
        }
        PopupManager.instance.ShowTwobuttonPopup(TableManager.instance.GetStringData("GameUI_Popup_YesNo_Guild_NameChange"), TableManager.instance.GetStringData("GameUI_Common_Yes"), HandlerGuildNameChange, TableManager.instance.GetStringData("GameUI_Common_No"), null);
    }

    public void OnClickChangeGuildPolicy()
    {
        SetGuildInfoPanelChangePolicyPopup();
    }

    public void OnClickDoChangeGuildPolicy()
    {
        PopupManager.instance.ShowTwobuttonPopup(TableManager.instance.GetStringData("GameUI_Popup_YesNo_Guild_PolicyChange"), TableManager.instance.GetStringData("GameUI_Common_Yes"), HandlerGuildPolicyChange, TableManager.instance.GetStringData("GameUI_Common_No"), null);
    }

    public void OnClickShowGuildPointInfo()
    {
        SetGuildInfoPanelShowRankInfoPopup();
    }

    /// <summary>
    /// Stores the member before the request so the reply can fill the popup with this member's
    /// data.
    /// </summary>
    public void OnClickShowMemberInfo(GuildMemberData data)
    {
        selectedMemberData = data;
        SetManageMemberPopup(data);
    }

    /// <summary>
    /// The row's member is ignored; the message uses the guild name, and the leave request applies
    /// to the local player's guild.
    /// </summary>
    public void OnClickLeaveGuild(GuildMemberData data)
    {
        PopupManager.instance.ShowTwobuttonPopup(string.Format(TableManager.instance.GetStringData("GameUI_Popup_YesNo_Guild_Leave"), GameManager.instance.guild.guildInfo.guildName), TableManager.instance.GetStringData("GameUI_Common_Yes"),HandlerGuildLeave, TableManager.instance.GetStringData("GameUI_Common_No"), null);
    }

    /// <summary>
    /// Stores the applicant so HandlerAcceptJoin and OnRecvAcceptJoin use the same player.
    /// </summary>
    public void OnClickAcceptJoinGuild(GuildMemberData data)
    {
        selectedMemberData = data;
        PopupManager.instance.ShowTwobuttonPopup(string.Format(TableManager.instance.GetStringData("GameUI_Popup_YesNo_Guild_JoinRequestAccept"), selectedMemberData.nickName), TableManager.instance.GetStringData("GameUI_Common_Yes"), HandlerAcceptJoin, TableManager.instance.GetStringData("GameUI_Common_No"), null);
    }

    public void OnClickRejectJoinGuild(GuildMemberData data)
    {
        selectedMemberData = data;
        PopupManager.instance.ShowTwobuttonPopup(string.Format(TableManager.instance.GetStringData("GameUI_Popup_YesNo_Guild_JoinRequestReject"), selectedMemberData.nickName), TableManager.instance.GetStringData("GameUI_Common_Yes"), HandlerRejectJoin, TableManager.instance.GetStringData("GameUI_Common_No"), null);
    }

    public void OnClickDonate()
    {
        SetContributePopup();
    }

    /// <summary>
    /// Checks the owned donation items again and blocks a donation of nothing with a message. The
    /// amount sent is the slider's count, read only when the confirmation is accepted.
    /// </summary>
    public void OnClickDoDonate()
    {
        var item = GameManager.instance.playerData.GetEtcItemData(TableManager.instance.GetTable<GeneralSetting>().guild_donate_item);
        int haveItemCount = 0;
        if (item != null)
            haveItemCount = item.itemCount;

        if (haveItemCount == 0)
        {
            PopupManager.instance.ShowOnebuttonPopup(string.Empty, TableManager.instance.GetStringData("GameUI_Popup_Guild_HaveNoDonateItem"), TableManager.instance.GetStringData("GameUI_Common_Yes"), null);
            return;
        }
        PopupManager.instance.ShowTwobuttonPopup(TableManager.instance.GetStringData("GameUI_Popup_YesNo_Guild_Donate"), TableManager.instance.GetStringData("GameUI_Common_Yes"), HandlerDonate, TableManager.instance.GetStringData("GameUI_Common_No"), null);
    }

    /// <summary>
    /// Kick and the three appoint actions all act on selectedMemberData, which was set when the
    /// member popup was opened.
    /// </summary>
    public void OnClickKickMember()
    {
        PopupManager.instance.ShowTwobuttonPopup(string.Format(TableManager.instance.GetStringData("GameUI_Popup_YesNo_Guild_KickMember"), selectedMemberData.nickName), TableManager.instance.GetStringData("GameUI_Common_Yes"), HandlerKickMember, TableManager.instance.GetStringData("GameUI_Common_No"), null);
    }

    public void OnClickAppointMemberToViceMaster()
    {
        PopupManager.instance.ShowTwobuttonPopup(string.Format(TableManager.instance.GetStringData("GameUI_Popup_YesNo_Guild_AppointViceMaster"), selectedMemberData.nickName), TableManager.instance.GetStringData("GameUI_Common_Yes"), HandlerAppointViceMaster, TableManager.instance.GetStringData("GameUI_Common_No"), null);
    }

    public void OnClickAppointMemberToMember()
    {
        PopupManager.instance.ShowTwobuttonPopup(string.Format(TableManager.instance.GetStringData("GameUI_Popup_YesNo_Guild_AppointMember"), selectedMemberData.nickName), TableManager.instance.GetStringData("GameUI_Common_Yes"), HandlerAppointMember, TableManager.instance.GetStringData("GameUI_Common_No"), null);
    }

    public void OnClickAppointmemberToMaster()
    {
        PopupManager.instance.ShowTwobuttonPopup(string.Format(TableManager.instance.GetStringData("GameUI_Popup_YesNo_Guild_AppointMaster"), selectedMemberData.nickName), TableManager.instance.GetStringData("GameUI_Common_Yes"), HandlerAppointMaster, TableManager.instance.GetStringData("GameUI_Common_No"), null);
    }

    /// <summary>
    /// Hides the popup and removes the model actor from the team. Nulling the field makes the next
    /// MakeSearchResult create a new actor instead of reusing this one.
    /// </summary>
    public void OnClickCloseMemberInfoPopup()
    {
        manageGuildMemberInfoPopupObj.SetActive(false);
        if (null != selectedGuildMasterActor)
        {
            selectedGuildMasterActor.transform.gameObject.SetActive(false);
            GameManager.instance.currentGameModeController.teamManager.RemoveActor(selectedGuildMasterActor);
            selectedGuildMasterActor = null;
        }
    }

    public void OnClickCloseDonatePopup()
    {
        contributeInfoPopupObj.SetActive(false);
    }

    public void OnClickCloseChangeNamePopup()
    {
        infoGuildNamePopupObj.SetActive(false);
    }

    public void OnClickCloseChangePolicyPopup()
    {
        infoGuildChangePopupObj.SetActive(false);
    }

    public void OnClickCloseGuildRankInfoPopup()
    {
        infoGuildRankPopupObj.SetActive(false);
    }

    #region PACKET

    /// <summary>
    /// Confirmation handlers: each sends one request with the guild GUID and, for member actions,
    /// selectedMemberData.playerId. The matching OnRecv method handles the reply.
    /// </summary>
    void HandlerGuildLeave()
    {
        MetaNetworkManager.SendGuildLeftGuild(OnRecvLeaveGuild, GameManager.instance.guild.guildInfo.guildGUID);
    }

    void HandlerAcceptJoin()
    {
        MetaNetworkManager.SendGuildJoinAccept(OnRecvAcceptJoin, GameManager.instance.guild.guildInfo.guildGUID, selectedMemberData.playerId);
    }

    void HandlerRejectJoin()
    {
        MetaNetworkManager.SendGuildJoinReject(OnRecvRejectJoin, GameManager.instance.guild.guildInfo.guildGUID, selectedMemberData.playerId);
    }

    void HandlerAppointViceMaster()
    {
        MetaNetworkManager.SendGuildChangeViceMaster(OnRecvAppointViceMaster, GameManager.instance.guild.guildInfo.guildGUID, selectedMemberData.playerId);
    }

    /// <summary>
    /// "Appoint member" means removing vice master rank, so it sends the dismiss request.
    /// </summary>
    void HandlerAppointMember()
    {
        MetaNetworkManager.SendGuildDismissViceMaster(OnRecvAppointMember, GameManager.instance.guild.guildInfo.guildGUID, selectedMemberData.playerId);
    }

    void HandlerAppointMaster()
    {
        MetaNetworkManager.SendGuildChangeMaster(OnRecvAppointMaster, GameManager.instance.guild.guildInfo.guildGUID, selectedMemberData.playerId);
    }
    
    void HandlerKickMember()
    {
        MetaNetworkManager.SendGuildKickMember(OnRecvKickMember, GameManager.instance.guild.guildInfo.guildGUID, selectedMemberData.playerId);
    }

    /// <summary>
    /// Guild level just before a donation. OnRecvDonate compares it with the new level to decide
    /// whether to show the level-up popup.
    /// </summary>
    int beforeRank;
    void HandlerDonate()
    {
        beforeRank = GameManager.instance.guild.guildInfo.guildLevel;
        // Sends the current slider count; the slider is read when confirmed, not when the popup
        // opened.
        MetaNetworkManager.SendGuildDonate(OnRecvDonate, GameManager.instance.guild.guildInfo.guildGUID, contributeItemSlider.GetMakeCount());
    }

    void HandlerGuildNameChange()
    {
        MetaNetworkManager.SendGuildUpdate_Name_Emblem(OnRecvChangeGuildName, GameManager.instance.guild.guildInfo.guildGUID, infoGuildNameChangeInput.value, guildEmblemSelectIndex);
    }

    /// <summary>
    /// Converts check box indices back to the 1-based values used by guild info, and approve mode
    /// to a bool that is true only for Auto.
    /// </summary>
    void HandlerGuildPolicyChange()
    {
        MetaNetworkManager.SendGuildUpdate_Setting(OnRecvChangeGuildPolicy, GameManager.instance.guild.guildInfo.guildGUID, infoGuildCommentChangeInput.value, infoGuildActivityHourChangeGroup.GetSelectCheckBoxIndex() + 1, infoGuildPolicyChangeGroup.GetSelectCheckBoxIndex() + 1, guildApproveType == Guild_ApproveType.Auto);
    }

    /// <summary>
    /// After the guild model applies the new name and emblem, the popup closes and ChangeCategory
    /// redraws the info tab.
    /// </summary>
    void OnRecvChangeGuildName(object req, ApiClient client)
    {
        Overlay.instance.DeactivateLoadingIndicatorReq(req);
        PktGuildUpdate_Name_Emblem packet = (PktGuildUpdate_Name_Emblem)req;
        GameManager.instance.guild.OnRecvGuildUpdate_Name_Emblem(req, client);
        infoGuildNamePopupObj.SetActive(false);
        PopupManager.instance.ShowOnebuttonPopup(string.Empty, TableManager.instance.GetStringData("GameUI_Popup_Guild_NameChanged"), TableManager.instance.GetStringData("GameUI_Common_Yes"), null);
        ChangeCategory();
    }

    void OnRecvChangeGuildPolicy(object req, ApiClient client)
    {
        Overlay.instance.DeactivateLoadingIndicatorReq(req);
        PktGuildUpdate_Setting packet = (PktGuildUpdate_Setting)req;
        GameManager.instance.guild.OnRecvGuildUpdate_Setting(req, client);
        infoGuildChangePopupObj.SetActive(false);
        PopupManager.instance.ShowOnebuttonPopup(string.Empty, TableManager.instance.GetStringData("GameUI_Popup_Guild_PolicyChanged"), TableManager.instance.GetStringData("GameUI_Common_Yes"), null);
        ChangeCategory();
    }

    /// <summary>
    /// After the model updates, the request list is redrawn from its data; no new list is fetched
    /// from the server.
    /// </summary>
    void OnRecvAcceptJoin(object req, ApiClient client)
    {
        Overlay.instance.DeactivateLoadingIndicatorReq(req);
        PktGuildJoinAccept packet = (PktGuildJoinAccept)req;
        GameManager.instance.guild.OnRecvGuildJoinAccept(req, client);
        PopupManager.instance.ShowOnebuttonPopup(string.Empty, TableManager.instance.GetStringData("GameUI_Popup_Guild_JoinAccepted"), TableManager.instance.GetStringData("GameUI_Common_Yes"), null);
        CreateMemberList(MEMBERLIST_TYPE.APPROVE);
    }

    void OnRecvRejectJoin(object req, ApiClient client)
    {
        Overlay.instance.DeactivateLoadingIndicatorReq(req);
        PktGuildJoinReject packet = (PktGuildJoinReject)req;
        GameManager.instance.guild.OnRecvGuildJoinReject(req, client);
        PopupManager.instance.ShowOnebuttonPopup(string.Empty, TableManager.instance.GetStringData("GameUI_Popup_Guild_JoinRejected"), TableManager.instance.GetStringData("GameUI_Common_Yes"), null);
        CreateMemberList(MEMBERLIST_TYPE.APPROVE);
    }

    /// <summary>
    /// After leaving, the player goes back to the village only when they dismiss the confirmation
    /// popup.
    /// </summary>
    void OnRecvLeaveGuild(object req, ApiClient client)
    {
        Overlay.instance.DeactivateLoadingIndicatorReq(req);
        PktGuildLeftGuild packet = (PktGuildLeftGuild)req;
        GameManager.instance.guild.OnRecvGuildLeftGuild(req, client);
        PopupManager.instance.ShowOnebuttonPopup(string.Empty, TableManager.instance.GetStringData("GameUI_Popup_Guild_Leave"), TableManager.instance.GetStringData("GameUI_Common_Yes"), () => {
            GameManager.instance.ChangeMode(GameManager.GameMode.VILLAGE);
        });
    }

    /// <summary>
    /// Refreshes everything donation touches: tabs, the donation popup (with new item count and
    /// points), and the guild room HUD. If the level rose above beforeRank, the HUD guild box is
    /// refreshed and a level-up popup is shown.
    /// </summary>
    void OnRecvDonate(object req, ApiClient client)
    {
        Overlay.instance.DeactivateLoadingIndicatorReq(req);
        PktGuildDonate packet = (PktGuildDonate)req;
        GameManager.instance.guild.OnRecvGuildDonate(req, client);
        PopupManager.instance.ShowOnebuttonPopup(string.Empty, TableManager.instance.GetStringData("GameUI_Popup_Guild_Donate"), TableManager.instance.GetStringData("GameUI_Common_Yes"), null);
        ChangeCategory();
        SetContributePopup();
        GuildRoomHud.instance.SetGuildInfo();
        if (beforeRank < GameManager.instance.guild.guildInfo.guildLevel)
        {
            GuildRoomHud.instance.RefreshGuildBox();
            PopupManager.instance.ShowPopupGuildLevelUp(GameManager.instance.guild.guildInfo.guildLevel);
        }
    }

    /// <summary>
    /// The message uses selectedMemberData before the popup closes. ChangeCategory redraws the list
    /// without the kicked member, and closing the popup removes the model actor.
    /// </summary>
    void OnRecvKickMember(object req, ApiClient client)
    {
        Overlay.instance.DeactivateLoadingIndicatorReq(req);
        PktGuildKickMember packet = (PktGuildKickMember)req;
        GameManager.instance.guild.OnRecvGuildKickMember(req, client);
        PopupManager.instance.ShowOnebuttonPopup(string.Empty, string.Format(TableManager.instance.GetStringData("GameUI_Popup_Guild_KickMember"), selectedMemberData.nickName), TableManager.instance.GetStringData("GameUI_Common_Yes"), null);
        ChangeCategory();
        OnClickCloseMemberInfoPopup();
    }

    /// <summary>
    /// Stops after the model update if the server reports failure, so no message is shown and the
    /// popup is not rebuilt.
    /// </summary>
    void OnRecvAppointViceMaster(object req, ApiClient client)
    {
        Overlay.instance.DeactivateLoadingIndicatorReq(req);
        PktGuildChangeViceMaster packet = (PktGuildChangeViceMaster)req;
        GameManager.instance.guild.OnRecvGuildChangeViceMaster(req, client);
        if (!packet.response.success) return;
        PopupManager.instance.ShowOnebuttonPopup(string.Empty, string.Format(TableManager.instance.GetStringData("GameUI_Popup_Guild_AppointViceMaster"), selectedMemberData.nickName), TableManager.instance.GetStringData("GameUI_Common_Yes"), null);
        ChangeCategory();
        // Re-requests the member's character so the popup is rebuilt. The actor is reused because
        // the guid matches.
        SetManageMemberPopup(selectedMemberData);
    }

    /// <summary>
    /// Reply to removing vice master rank: shows the message, redraws the tabs and rebuilds the
    /// member popup.
    /// </summary>
    void OnRecvAppointMember(object req, ApiClient client)
    {
        Overlay.instance.DeactivateLoadingIndicatorReq(req);
        PktGuildDismissViceMaster packet = (PktGuildDismissViceMaster)req;
        GameManager.instance.guild.OnRecvGuildDismissViceMaster(req, client);
        PopupManager.instance.ShowOnebuttonPopup(string.Empty, string.Format(TableManager.instance.GetStringData("GameUI_Popup_Guild_DismissViceMaster"), selectedMemberData.nickName), TableManager.instance.GetStringData("GameUI_Common_Yes"), null);
        ChangeCategory();
        SetManageMemberPopup(selectedMemberData);
    }

    /// <summary>
    /// Reply to handing over master rank. ChangeCategory then shows or hides master-only controls
    /// according to the local player's rank as the guild model now reports it.
    /// </summary>
    void OnRecvAppointMaster(object req, ApiClient client)
    {
        Overlay.instance.DeactivateLoadingIndicatorReq(req);
        PktGuildChangeMaster packet = (PktGuildChangeMaster)req;
        GameManager.instance.guild.OnRecvGuildChangeMaster(req, client);
        PopupManager.instance.ShowOnebuttonPopup(string.Empty, string.Format(TableManager.instance.GetStringData("GameUI_Popup_Guild_AppointMaster"), selectedMemberData.nickName), TableManager.instance.GetStringData("GameUI_Common_Yes"), null);
        ChangeCategory();
        SetManageMemberPopup(selectedMemberData);
    }
    #endregion

    public override void Close()
    {
    }

    /// <summary>
    /// Besides the base toggle, opening runs the Lua UI init and queues a window-enter event.
    /// Closing queues a window-exit event and returns control to the guild room HUD.
    /// </summary>
    public override void SetWindowActive(bool _active)
    {
        base.SetWindowActive(_active);

        int windowId = LuaScriptManager.Instance.GetLuaConstValue("WINDOW_GUILD_MENU");
        if (_active)
        {
            LuaScriptManager.Instance.OnInitializeUI("WINDOW_GUILD_MENU");
            EventManager.Instance.LateTriggerWindowEnter(windowId);
        }
        else
        {
            EventManager.Instance.LatentTriggerEvent(E_EVENT_TYPE.WINDOW_EXIT, windowId);
            GuildRoomHud.instance.OnEnterGuildRoomHud();
        }
    }
    /// <summary>
    /// Every entry starts on the info tab.
    /// </summary>
    public override void OnEnterWindow(E_MAIN_WINDOW_ID prevWindowID)
    {
        guildMenuGroup.SetCheckBoxState(0);
        ChangeCategory();
    }

    public override void OnResumeWindow(E_MAIN_WINDOW_ID prevWindowID)
    {
    }

    /// <summary>
    /// Each press closes one layer, checked in a fixed order: donation, policy, rename, member info
    /// (which also removes the model), rank info, then the dismiss window. Only when none is open
    /// does the window itself close and the HUD back button get hidden.
    /// </summary>
    public override void OnClickBackButton()
    {
        if(contributeInfoPopupObj.activeSelf)
        {
            contributeInfoPopupObj.SetActive(false);
            return;
        }

        if(infoGuildChangePopupObj.activeSelf)
        {
            infoGuildChangePopupObj.SetActive(false);
            return;
        }
        if(infoGuildNamePopupObj.activeSelf)
        {
            infoGuildNamePopupObj.SetActive(false);
            return;
        }
        if(manageGuildMemberInfoPopupObj.activeSelf)
        {
            OnClickCloseMemberInfoPopup();
            return;
        }
        if(infoGuildRankPopupObj.activeSelf)
        {
            infoGuildRankPopupObj.SetActive(false);
            return;
        }

        if (null != windowGuildDismiss && windowGuildDismiss.gameObject.activeSelf)
        {
            windowGuildDismiss.gameObject.SetActive(false);
            return;
        }

        SetWindowActive(false);
        if (null != GuildRoomHud.instance)
        {
            GuildRoomHud.instance.SetActiveBackButton(false);
        }
    }

    /// <summary>
    /// Lays the window out for the current orientation and keeps the model actor at its anchor.
    /// Popups are placed at the negated main window offset, so they move opposite to the window's
    /// shift. In landscape only x is mirrored and y is fixed at 56; in portrait both axes are
    /// mirrored. The model camera is placed higher and farther away in portrait than in landscape.
    /// </summary>
    public void OnOrientationChanged()
    {
        if (null != selectedGuildMasterActor)
        {
            // The anchor may move with the layout, so the model is put back on it.
            selectedGuildMasterActor.actorController.transform.position = selectedGuildMasterModelTransform.position;
        }

        if (RotationManager.Instance.isLandscape)
        {

            _backGroundTexture.width = RotationManager.Instance.uirootWidth;
            _backGroundTexture.height = RotationManager.Instance.uirootHeight;
            _titleObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-405, 327);
            _backGroundTexture.gameObject.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0, 0);
            // The portrait-only background is hidden in landscape and sized to the UI root width
            // in portrait.
            _backGroundTexture.transform.Find("BackGroundPortrait").gameObject.SetActive(false);
            _npcTweenPos.transform.localScale = new Vector3(1.2f, 1.2f, 1f);
            _npcTweenPos.from = RotationManager.Instance.CalcPosScreenRatio(-1000, 0);
            _npcTweenPos.to = RotationManager.Instance.CalcPosScreenRatio(-350, 0);
            _mainWindowObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(184, 0);
            _btnGuildCloseObj.transform.localPosition = new Vector3(392, -100);
            _btnContributionObj.transform.localPosition = new Vector3(392, -100);
            var mainWindowObjectPos = _mainWindowObj.transform.localPosition;
            var popupPos = new Vector3(-mainWindowObjectPos.x, 56);
            infoGuildNamePopupObj.transform.localPosition = popupPos;
            infoGuildChangePopupObj.transform.localPosition = popupPos;
            infoGuildRankPopupObj.transform.localPosition = popupPos;
            contributeInfoPopupObj.transform.localPosition = popupPos;
            manageGuildMemberInfoPopupObj.transform.localPosition = popupPos;
            // Only the camera is repositioned here; the model anchor is used as the reference for
            // both layouts.
            if (null != modelCamera)
            {
                modelCamera.transform.localPosition = new Vector3(selectedGuildMasterModelTransform.localPosition.x, selectedGuildMasterModelTransform.localPosition.y + 600, -3000f);
            }
        }
        else
        {
            _backGroundTexture.width = 1280;
            _backGroundTexture.height = 720;
            _titleObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-112, 605);
            _backGroundTexture.gameObject.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0, 278);
            _backGroundTexture.transform.Find("BackGroundPortrait").gameObject.SetActive(true);
            _backGroundTexture.transform.Find("BackGroundPortrait").GetComponent<UITexture>().width = RotationManager.Instance.uirootWidth;
            _npcTweenPos.transform.localScale =  new Vector3(1.1f, 1.1f, 1f);
            _npcTweenPos.from = RotationManager.Instance.CalcPosScreenRatio(-580, 285);
            _npcTweenPos.to = RotationManager.Instance.CalcPosScreenRatio(-115, 285);
            _mainWindowObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0, -274);
            _btnGuildCloseObj.transform.localPosition = new Vector3(263, 374);
            _btnContributionObj.transform.localPosition = new Vector3(263, 374);
            var mainWindowObjectPos = _mainWindowObj.transform.localPosition;
            var popupPos = new Vector3(-mainWindowObjectPos.x, -_mainWindowObj.transform.localPosition.y);
            infoGuildNamePopupObj.transform.localPosition = popupPos;
            infoGuildChangePopupObj.transform.localPosition = popupPos;
            infoGuildRankPopupObj.transform.localPosition = popupPos;
            contributeInfoPopupObj.transform.localPosition = popupPos;
            manageGuildMemberInfoPopupObj.transform.localPosition = popupPos;

            if (null != modelCamera)
            {
                modelCamera.transform.localPosition = new Vector3(selectedGuildMasterModelTransform.localPosition.x, selectedGuildMasterModelTransform.localPosition.y + 800, -4000f);
            }
        }
        // Turning the objects off and on again makes their components re-run their enable-time
        // setup with the new positions, such as the NPC tween using its new from and to values.
        _npcTweenPos.gameObject.SetActive(false);
        _npcTweenPos.gameObject.SetActive(true);
        _mainWindowObj.gameObject.SetActive(false);
        _mainWindowObj.gameObject.SetActive(true);
    }
}
