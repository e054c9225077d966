/*
 * Runs the guild room HUD. It shows guild info, gold, cash and adventure points, and counts down
 * adventure point regeneration once a second. It routes the back, home, menu and shop buttons, and
 * pans the main camera sideways on drag within a radius of where it started. It also keeps one
 * chat balloon per room seat index and drives the guild treasure box cooldown, open and reward
 * flow. Player and guild state live in GameManager, not here. A seat only shows emoticons, text or
 * actor updates after AddTextBalloon has registered that index. UpdateGuildBox does nothing until
 * InitGuildBox has run.
 */
using UnityEngine;
using System.Collections.Generic;

public class GuildRoomHud : MonoBehaviour {
    /// <summary>
    /// Set by the first HUD to wake, which also survives scene loads. Later instances still run the
    /// rest of Awake but don't replace it. OnDestroy clears it only when it points at the instance
    /// being destroyed.
    /// </summary>
    public static GuildRoomHud instance;

    UILabel guildNameLabel;
    UILabel guildMemberCountLabel;
    UILabel guildMemberMaxCountLabel;
    UILabel guildPointLabel;
    UISprite guildEmblemIcon;
    UISprite guildRankIcon;

    UILabel GoldLabel;
    UILabel CashLabel;
    UILabel APLabel;
    UILabel ETLabel;

    /// <summary>
    /// Seconds gathered toward the next one-second adventure point tick in Update. It is zeroed in
    /// Start and when the app resumes.
    /// </summary>
    float m_fLateTime = 0;
    /// <summary>
    /// Single-bit layer mask for the "Unit" layer, used by the OnClick raycast; if "Unit" were
    /// layer 8 this would be 256.
    /// </summary>
    int _targetMask;
    GameObject moneyBoxObj;
    GameObject backBtnObj;
    GameObject shopBtnObj;
    GameObject homeBtnObj;
    GameObject menuBtnObj;
    GameObject boardBtnObj;

    BoxCollider screenRect;
    /// <summary>
    /// Camera position taken in Start; OnDragPreview clamps panning to a radius around this point.
    /// </summary>
    Vector3 _startCameraPosition;

    /// <summary>
    /// Chat balloons keyed by a user's room seat index (GuildRoomUserPositionInfo.index), filled
    /// only by AddTextBalloon.
    /// </summary>
    System.Collections.Generic.Dictionary<int, ChatBox> _textBallonList = new System.Collections.Generic.Dictionary<int, ChatBox>();

    /// <summary>
    /// Every Find path below must exist under this HUD, or the GetComponent call that follows
    /// throws.
    /// </summary>
    void Awake() {
        if (instance == null) {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }

        // 카메라 조작 처리.
        UIEventListener.Get(transform.Find("ScreenRect/Button").gameObject).onDrag += new UIEventListener.VectorDelegate(OnDragPreview);

        guildNameLabel = transform.Find("TopUi/AccountInfo/LabelAccountName").GetComponent<UILabel>();
        guildMemberCountLabel = transform.Find("TopUi/AccountInfo/bg/GuildMemberCount").GetComponent<UILabel>();
        guildMemberMaxCountLabel = transform.Find("TopUi/AccountInfo/bg/Label").GetComponent<UILabel>();
        guildPointLabel = transform.Find("TopUi/AccountInfo/bg/GuildPoint").GetComponent<UILabel>();
        guildEmblemIcon = transform.Find("TopUi/GaugeDecoBox/IconEmblem").GetComponent<UISprite>();
        guildRankIcon = transform.Find("TopUi/AccountInfo/IconGuildRank").GetComponent<UISprite>();

        GoldLabel = transform.Find("MoneyBox/GoldBox/LabelGoldCount").GetComponent<UILabel>();
        CashLabel = transform.Find("MoneyBox/CashBox/LabelCashCount").GetComponent<UILabel>();
        APLabel = transform.Find("MoneyBox/EnergyBox/LabelEnergyCount").GetComponent<UILabel>();
        ETLabel = transform.Find("MoneyBox/EnergyBox/TimerBox/Label_Time").GetComponent<UILabel>();

        moneyBoxObj = transform.Find("MoneyBox").gameObject;
        backBtnObj = transform.Find("ButtonBack").gameObject;
        shopBtnObj = transform.Find("Shop").gameObject;
        homeBtnObj = transform.Find("Home").gameObject;
        menuBtnObj = transform.Find("Menu").gameObject;
        boardBtnObj = transform.Find("GuildBoard").gameObject;
        screenRect = transform.Find("ScreenRect/Button").GetComponent<BoxCollider>();

        // LayerMask.NameToLayer gives a layer index, so shifting 1 by it builds the bitmask that
        // Physics.RaycastAll expects.
        _targetMask = 1 << LayerMask.NameToLayer("Unit");
            
        EventDelegate.Set(boardBtnObj.GetComponent<UIButton>().onClick, OnClickGuildBoard);

        // The Lua UI setup and the window-enter event only happen when the HUD wakes in guild room
        // mode.
        if (GameManager.instance.currentGameMode == GameManager.GameMode.GUILD_ROOM) {
            LuaScriptManager.Instance.OnInitializeUI("HUD_GUILD_ROOM");
            OnEnterGuildRoomHud();
        }
    }

    void Start() {
        // Loads the scenario UI root prefab, puts it under this HUD with an identity local
        // transform, and gives ScenarioUIMgr the sibling Camera2D. If loading or instantiating
        // fails, this is skipped without error.
        GameObject sceneSourceObject = jRes.LoadData<GameObject>("UI/UIScenarioRoot", "None");
        if (sceneSourceObject != null) {
            GameObject instance = Object.Instantiate(sceneSourceObject) as GameObject;
            if (instance != null) {
                instance.name = sceneSourceObject.name;
                instance.transform.parent = transform;
                instance.transform.localPosition = Vector3.zero;
                instance.transform.localScale = Vector3.one;

                ScenarioUIMgr.Instance.InitCamera(transform.parent.Find("Camera2D").GetComponent<Camera>());
            }
        }

        // Drag clamping is measured from this position, so any camera move made before Start
        // shifts the allowed pan range.
        _startCameraPosition = Camera.main.transform.position;

        m_fLateTime = 0.0f;
        // Subscribes first, then lays out once for the current orientation; OnDestroy removes the
        // subscription.
        RotationManager.Instance.OnOrientationChanged += OnOrientationChanged;
        OnOrientationChanged();
    }

    // HUD 초기화는 실행순서상 Awake 쪽에서 실행될 때가 있고, Start 쪽에서 실행될 때가 있으니
    // 이벤트를 발생시킬 때 실행순서에 관계없이 사용하는 함수를 따로 만들어 사용한다.
    public void OnEnterGuildRoomHud() {
        EventManager.Instance.LateTriggerWindowEnter(
            LuaScriptManager.Instance.GetLuaConstValue("HUD_GUILD_ROOM", false));
    }

    /// <summary>
    /// Refreshes guild and currency labels every time the HUD is enabled, not only on first show.
    /// </summary>
    void OnEnable() {
        SetGuildInfo();
        UpdateUserInfo();
    }

    /// <summary>
    /// Unity passes true when the app pauses and false when it resumes, so the request branch runs
    /// on resume. It zeroes the tick timer and asks the server for current adventure point data. At
    /// maximum points the timer label is cleared and no request is sent.
    /// </summary>
    void OnApplicationPause(bool hasFocus) {
        if (GameManager.instance.playerData.IsMaxAdventurePoint()) {
            ETLabel.text = string.Empty;
            return;
        }

        if (!hasFocus) {
            m_fLateTime = 0.0f;

            MetaNetworkManager.SendPlayerAP(OnRecvPlayerAP);
        }
    }

    /// <summary>
    /// The request object also carries the response. It is cast to PktPlayerAP, all adventure point
    /// fields are copied into playerData, and both labels are rebuilt. The timer label stays empty
    /// at maximum.
    /// </summary>
    void OnRecvPlayerAP(object req, ApiClient client) {
        Overlay.instance.DeactivateLoadingIndicatorReq(req);

        PktPlayerAP apPacket = (req as PktPlayerAP);
        GameManager.instance.playerData.UpdateAdventurePoint(apPacket.response.AdventurePoint);
        GameManager.instance.playerData.adventurePointMax = apPacket.response.AdventurePointMax;
        GameManager.instance.playerData.adventurePointNext = apPacket.response.AdventurePointNext;
        GameManager.instance.playerData.adventurePointCooltime = apPacket.response.AdventurePointCooltime;
        GameManager.instance.playerData.adventurePointRegen = apPacket.response.AdventurePointRegen;

        APLabel.text = GameManager.instance.playerData.GetAdventurePoint();

        if (GameManager.instance.playerData.IsMaxAdventurePoint())
            ETLabel.text = string.Empty;
        else
            ETLabel.text = GameManager.instance.playerData.GetAdventurePointTime();
    }

    /// <summary>
    /// The treasure box is updated every frame, even when adventure points are full and the
    /// regeneration countdown below stops.
    /// </summary>
    void Update() {
        UpdateGuildBox();

        if( true == GameManager.instance.playerData.IsMaxAdventurePoint() ) {
            return;
        }

        m_fLateTime += Time.deltaTime;

        // adventurePointNext counts whole seconds until the next point. Example with next=1 and
        // cooltime=300: after one second next becomes 0, is reset to 300, and one point is added.
        if(1.0f <= m_fLateTime) {
            GameManager.instance.playerData.adventurePointNext -= 1;
            if(GameManager.instance.playerData.adventurePointNext <= 0) {
                GameManager.instance.playerData.adventurePointNext = GameManager.instance.playerData.adventurePointCooltime;
                GameManager.instance.playerData.AddAdventurePoint(1);
                APLabel.text = GameManager.instance.playerData.GetAdventurePoint();
            }

            if( true == GameManager.instance.playerData.IsMaxAdventurePoint() ) {
                ETLabel.text = string.Empty;
            }
            else {
                ETLabel.text = GameManager.instance.playerData.GetAdventurePointTime();
            }
            // Subtracting one second instead of zeroing keeps the leftover fraction. For example,
            // 1.02 becomes 0.02. A long frame such as 2.5 seconds is paid off one tick per frame.
            m_fLateTime--;
        }
    }

    /// <summary>
    /// When the player has no guild the labels keep whatever they showed before.
    /// </summary>
    public void SetGuildInfo() {
        if (GameManager.instance.guild.isInGuild == false) {
            // 길드정보가 없으면 업데이트 X
            return;
        }

        GuildData guildData = GameManager.instance.guild.guildInfo;

        guildNameLabel.text = guildData.guildName;
        guildMemberCountLabel.text = guildData.guildMembers.ToString();
        // The maximum is written with a leading slash into its own label, so the pair reads like
        // "12" then "/30".
        guildMemberMaxCountLabel.text = string.Format("/{0}", guildData.GetMaxGuildMembers());
        // "N0" drops decimals and adds group separators for the current culture, e.g. 12345 shows
        // as "12,345".
        guildPointLabel.text = guildData.guildDonatePoint.ToString("N0");

        guildEmblemIcon.spriteName = guildData.GetEmblemSpriteName();
        guildRankIcon.spriteName = TableManager.instance.GetTable<GuildTable>().GetLevelIconName(guildData.guildLevel);
    }

    // UI정보 업데이트.
    public void UpdateUserInfo() {

        // Gold
        GoldLabel.SetText("{0:N0}", GameManager.instance.playerData.gold);
        // Cash
        CashLabel.SetText("{0:N0}", GameManager.instance.playerData.cash);
        // AP
        APLabel.SetText(GameManager.instance.playerData.GetAdventurePoint());
        // ET
        ETLabel.SetText(GameManager.instance.playerData.GetAdventurePointTime());  

        // 탐험력 최대치면 다음 충전시간 미표시
        if( true == GameManager.instance.playerData.IsMaxAdventurePoint() ) {
            // The timer text was set just above and is cleared again here, so the label ends up
            // empty at maximum.
            ETLabel.text = string.Empty;
        }
    }

    public void ShowDiaShop() {

        var cashShop = WindowManager.instance.GetWindow<WindowCashShop>();
        cashShop.ShowDiaPopup();
    }

    public void BuyKeyItem() {

        StaticFunction.BuyKeyItem(string.Empty);
    }

    /// <summary>
    /// While GameManager reports shutdown, both the event unsubscribe and the instance reset are
    /// skipped.
    /// </summary>
    void OnDestroy() {
        if (GameManager.isShuttingDown) {
            return;
        }
        RotationManager.Instance.OnOrientationChanged -= OnOrientationChanged;
        if (instance == this)
            instance = null;
    }

    /// <summary>
    /// Tells the chat server this player left the room before switching to village mode.
    /// </summary>
    public void OnClickHome() {
        ChatManager.instance.SendGuildRoomLeave(GameManager.instance.playerData.guid);
        GameManager.instance.ChangeMode(GameManager.GameMode.VILLAGE);
    }

    /// <summary>
    /// True only when neither the guild menu nor the guild shop window is active. UpdateUiPosition
    /// uses it to pick the portrait money box height.
    /// </summary>
    public bool IsRoomHome() {
        WindowGuildMenu menu = WindowManager.instance.PeekWindow<WindowGuildMenu>();
        if (menu != null && menu.IsWindowActive() == true) {
            return false;
        }

        WindowGuildShop shop = WindowManager.instance.PeekWindow<WindowGuildShop>();
        if (shop != null && shop.IsWindowActive() == true) {
            return false;
        }

        return true;
    }

    public void SetActiveBackButton(bool isActive) {
        backBtnObj.SetActive(isActive);
    }

    /// <summary>
    /// Closes things in a fixed order, one per press: the guild board popup, then the guild menu,
    /// then the guild shop, and with none open it leaves the room like Home. Closing the menu or
    /// shop changes IsRoomHome, so positions are recomputed.
    /// </summary>
    public void OnClickBack() {
        if (PopupManager.instance.IsActiveWindowGuildBoard() == true) {
            PopupManager.instance.windowGuildBoard.gameObject.SetActive(false);
            return;
        }

        WindowGuildMenu menu = WindowManager.instance.PeekWindow<WindowGuildMenu>();
        if (menu != null && menu.IsWindowActive() == true) {
            menu.OnClickBackButton();
            UpdateUiPosition();
            return;
        }

        WindowGuildShop shop = WindowManager.instance.PeekWindow<WindowGuildShop>();
        if (shop != null && shop.IsWindowActive() == true) {
            shop.OnClickBackButton();
            UpdateUiPosition();
            return;
        }

        OnClickHome();
    }

    /// <summary>
    /// Shows the back button so the menu can be closed through OnClickBack, then opens the menu and
    /// moves the money box for the non-home layout.
    /// </summary>
    public void OnClickMenu() {
        backBtnObj.gameObject.SetActive(true);
        WindowGuildMenu menu = WindowManager.instance.GetWindow<WindowGuildMenu>();
        menu.OnEnterWindow(E_MAIN_WINDOW_ID.MW_NONE);
        menu.SetWindowActive(true);

        UpdateUiPosition();
    }

    public void OnClickGuildBoard() {
        PopupManager.instance.windowGuildBoard.Init();
    }

    /// <summary>
    /// The horizontal drag is reversed and scaled by 1/4 and then 0.05, so the camera moves -0.0125
    /// units per pixel along its own right axis. An 80-pixel drag moves it 1 unit left. The
    /// vertical drag is ignored.
    /// </summary>
    void OnDragPreview(GameObject go, Vector2 delta) {

        delta.x = delta.x * -1.0f;
        delta.x = delta.x / 4.0f;

        Camera.main.transform.Translate(delta.x * 0.05f, 0, 0, Space.Self);

        // LandScape과 Portrait의 경우 카메라 FOV. 거리가 다르니 조건 분기로 처리
        if (true == RotationManager.Instance.isLandscape) {
            // If the camera moves more than 3 units (landscape) or 7 units (portrait) from its
            // start, it is pulled back onto the edge of that radius along the same direction.
            if (Vector3.Distance(Camera.main.transform.position, _startCameraPosition) > 3.0f) {
                Vector3 sub = Camera.main.transform.position - _startCameraPosition;
                Camera.main.transform.position = _startCameraPosition + sub.normalized * 3.0f;
            }
        }
        else {
            if (Vector3.Distance(Camera.main.transform.position, _startCameraPosition) > 7.0f) {
                Vector3 sub = Camera.main.transform.position - _startCameraPosition;
                Camera.main.transform.position = _startCameraPosition + sub.normalized * 7.0f;
            }
        }
    }

    /// <summary>
    /// Needs the current mode controller to be a GuildRoomModeController. Nothing happens for users
    /// without a seat or for seats with no registered balloon.
    /// </summary>
    public void ShowEmoticon(PlayerKeyType userGuid, string spriteName) {
        GuildRoomModeController modeController = (GuildRoomModeController)GameManager.instance.currentGameModeController;
        if (modeController != null) {
            GuildRoomModeController.GuildRoomUserPositionInfo posInfo = modeController.GetUserPositionInfo(userGuid);
            if (posInfo == null) {
                // 방에 없는 유저
                return;
            }

            if (_textBallonList.ContainsKey(posInfo.index) == true) {
                ChatBox chatBox = _textBallonList[posInfo.index];
                chatBox.ShowEmoticon(spriteName);
            }
        }
    }

    /// <summary>
    /// Uses the same seat lookup as ShowEmoticon but shows text. Unseated users and unregistered
    /// seats are skipped without error.
    /// </summary>
    public void ShowTextBalloon(PlayerKeyType userGuid, string text) {
        GuildRoomModeController modeController = (GuildRoomModeController)GameManager.instance.currentGameModeController;
        if (modeController != null) {
            GuildRoomModeController.GuildRoomUserPositionInfo posInfo = modeController.GetUserPositionInfo(userGuid);
            if (posInfo == null) {
                // 방에 없는 유저
                return;
            }

            if (_textBallonList.ContainsKey(posInfo.index) == true) {
                ChatBox chatBox = _textBallonList[posInfo.index];
                chatBox.ShowTextBalloon(text);
            }
        }
    }

    private Transform _textBalloon_TransformParent = null;
    /// <summary>
    /// Created on first access as a UI-layer child of this HUD. It sits at minus half the UI root
    /// width and height, e.g. (-640, -360) for 1280x720, so balloons are placed from that corner.
    /// It isn't moved again after orientation changes.
    /// </summary>
    public Transform textBalloon_TransformParent {
        get {
            if (_textBalloon_TransformParent == null) {
                GameObject go = new GameObject("TextBalloon");
                go.layer = LayerMask.NameToLayer("UI");
                _textBalloon_TransformParent = go.transform;
                _textBalloon_TransformParent.parent = transform;
                _textBalloon_TransformParent.localPosition = new Vector3(-RotationManager.Instance.uirootWidth * 0.5f,
                                                                         -RotationManager.Instance.uirootHeight * 0.5f, 0);

                _textBalloon_TransformParent.localRotation = Quaternion.identity;
                _textBalloon_TransformParent.localScale = Vector3.one;
            }

            return _textBalloon_TransformParent;
        }
    }

    /// <summary>
    /// Binds a seat's balloon to the actor standing there. Indexes with no balloon are skipped.
    /// </summary>
    public void UpdateChatBoxActor(int index, PlayerActor playerActor) {
        if (_textBallonList.ContainsKey(index) == true) {
            _textBallonList[index].SetActor(playerActor, false, true);
        }
    }

    /// <summary>
    /// Instantiates a hidden chat box under the balloon parent. It copies the prefab's local
    /// position and scale, because reparenting would otherwise leave world-derived values. If the
    /// index is already registered, the existing ChatBox stays in the dictionary.
    /// </summary>
    public void AddTextBalloon(int index) {
        GameObject objChatBox = jRes.LoadData<GameObject>("UI/ShowUI/Show_ChatBox", "None");
        GameObject objWork = null;
        if ((objWork = Instantiate(objChatBox) as GameObject) == null) {
            return;
        }
        objWork.transform.parent = textBalloon_TransformParent;
        objWork.transform.localPosition = objChatBox.transform.localPosition;
        objWork.transform.localScale = objChatBox.transform.localScale;
        objWork.SetActive(false);

        if (!_textBallonList.ContainsKey(index)) {
            _textBallonList.Add(index, objWork.GetComponent<ChatBox>());
        }
    }

    /// <summary>
    /// Landscape uses one fixed money box spot. Portrait puts it at 508 in the plain room and at
    /// 558 while the guild menu or shop is open. The chat window is then told to reposition if one
    /// exists.
    /// </summary>
    public void UpdateUiPosition() {
        if (true == RotationManager.Instance.isLandscape) {
            moneyBoxObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(237, 344);
        }
        else {
            if (IsRoomHome() == true) {
                moneyBoxObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0, 508);
            }
            else {
                moneyBoxObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0, 558);
            }
        }

        WindowChat windowChat = WindowManager.instance.PeekWindow<WindowChat>();
        if (windowChat != null) {
            windowChat.UpdateTalkWindowPosition();
        }
    }

    /// <summary>
    /// Serialized so they can be assigned in the editor; InitGuildBox looks them up only when the
    /// icon is unassigned.
    /// </summary>
    [SerializeField]
    UITexture _guildBoxIcon;
    [SerializeField]
    List<Texture> _guildBoxTextures;
    [SerializeField]
    UILabel _guildBoxRemainTime;
    /// <summary>
    /// The earliest time the treasure box can be opened: the member's lastBoxDate plus the level's
    /// cooltime in seconds.
    /// </summary>
    System.DateTime _nextBoxDate;
    bool isInitialize = false;
    public void InitGuildBox() {
        if (null == _guildBoxIcon) {
            _guildBoxIcon = transform.FindChild("ButtonGuildBox/BoxIcon").GetComponent<UITexture>();
            _guildBoxTextures = _guildBoxIcon.gameObject.GetComponent<TextureStorage>().textureList;
            _guildBoxRemainTime = transform.FindChild("ButtonGuildBox/Timer").GetComponent<UILabel>();
        }

        GuildExpData expData = TableManager.instance.GetTable<GuildTable>().GetExpData(GameManager.instance.guild.guildInfo.guildLevel);

        // Textures come in pairs per guild level. The first of the pair is shown normally and the
        // second just after a box is received. Level 3 uses index 4 here and 5 in OnRecvGuildBox.
        _guildBoxIcon.mainTexture = _guildBoxTextures[(expData.level - 1) * 2];
        _nextBoxDate = GameManager.instance.guild.GetMyData().lastBoxDate;
        _nextBoxDate = _nextBoxDate.AddSeconds(expData.guildBoxCoolTime);
        // Lets UpdateGuildBox start ticking the treasure box timer label.
        isInitialize = true;

        GameManager.instance.guild.guildTreasureBox.InitGuildTreasureBox();
    }

    /// <summary>
    /// Rebuilds the treasure box by destroying it and then initializing it again.
    /// </summary>
    public void RefreshGuildBox() {
        GameManager.instance.guild.guildTreasureBox.Destroy();
        GameManager.instance.guild.guildTreasureBox.InitGuildTreasureBox();
    }

    void UpdateGuildBox() {
        if (!isInitialize)
            return;
        GameManager.instance.guild.guildTreasureBox.Update(_guildBoxRemainTime);
    }

    /// <summary>
    /// Uses the first touch. With no touch the ray starts from screen point (0,0). Rays reach 100
    /// units and hit the Unit layer only. The first hit collider without an ActorController counts
    /// as the box and ends the loop.
    /// </summary>
    public void OnClick() {
        Vector3 pos = Vector3.zero;

        if (Input.touchCount > 0) {
            pos.x = Input.GetTouch(0).position.x;

            pos.y = Input.GetTouch(0).position.y;
        }

        Ray lineRay = Camera.main.ScreenPointToRay(pos);
        RaycastHit[] raycastHits = Physics.RaycastAll(lineRay, 100f, _targetMask);

        for (int i = 0; i < raycastHits.Length; i++) {
            ActorController cam = raycastHits[i].collider.GetComponent<ActorController>();
            if (cam == null) {
                OnClickGuildBox();
                break;
            }
        }
    }

    public void OnClickGuildBox() {
        // Opening needs server time strictly after _nextBoxDate; equal ticks are refused.
        if (TimerManager.instance.GetServerTime().Ticks <= _nextBoxDate.Ticks)
            return;
        GameManager.instance.guild.guildTreasureBox.OpenGuildTreasureBox();
    }

    /// <summary>
    /// Turns each received reward id into table data, skipping ids the table doesn't know, and
    /// shows the reward window.
    /// </summary>
    public void OnRecvGuildBox(object req, ApiClient client) {
        MetaNetworkManager.Log(client.debugLogString);
        Overlay.instance.DeactivateLoadingIndicatorReq(req);

        var res = ((PktGuildBox)req).response;

        var table = TableManager.instance.GetTable<GuildTable>();
        List<GuildBoxRewardData> reward = new List<GuildBoxRewardData>(res.ReceivedGuildBox.Count);
        for (int i = 0; i < res.ReceivedGuildBox.Count; i++) {
            var data = table.GetGuildBoxRewardData(res.ReceivedGuildBox[i]);
            if (data == null)
                continue;
            reward.Add(data);
        }

        WindowRewardGuildBox windowReward = WindowManager.instance.GetWindow<WindowRewardGuildBox>();
        windowReward.SetGuildBoxRewardInfo(reward);

        // The hero point gain shown is the response total minus the local HeroPoint value as it
        // stands at this point.
        windowReward.SetHeroPointText(res.HeroPoint - GameManager.instance.playerData.HeroPoint, res.BonusHeroPoint);
        windowReward.SetWindowActive(true);
        // The OK button calls OnClickWindowReward, looked up by method name through EventDelegate.
        windowReward.okBtn.onClick.Add(new EventDelegate(this, "OnClickWindowReward"));

        GameManager.instance.playerData.UpdateAchievementData(res);

        GameManager.instance.playerData.UpdatePlayerDailyMissionDataOfType(DailyMissionType.GuildBox_Open ,quantity: 1);

        // Refreshes this member's data from the response, then rebuilds the cooldown from the new
        // lastBoxDate and switches to the received texture.
        GuildMemberData data2 = new GuildMemberData(res.GuildMember);

        GameManager.instance.guild.GetMyData().RefreshData(data2);
        GuildExpData expData = table.GetExpData(GameManager.instance.guild.guildInfo.guildLevel);
        _guildBoxIcon.mainTexture = _guildBoxTextures[(expData.level - 1) * 2+1];
        _nextBoxDate = GameManager.instance.guild.GetMyData().lastBoxDate;
        _nextBoxDate = _nextBoxDate.AddSeconds(expData.guildBoxCoolTime);
        UpdateUserInfo();
    }

    /// <summary>
    /// After the reward window's OK, goes back to the level's first texture and closes the treasure
    /// box.
    /// </summary>
    public void OnClickWindowReward() {
        GuildExpData expData = TableManager.instance.GetTable<GuildTable>().GetExpData(GameManager.instance.guild.guildInfo.guildLevel);

        _guildBoxIcon.mainTexture = _guildBoxTextures[(expData.level - 1) * 2];

        GameManager.instance.guild.guildTreasureBox.CloseGuildTreasureBox();
    }

	/// <summary>
	/// Landscape uses a field of view of 42 and portrait 50. Each layout places TopUi and the
	/// buttons from its own coordinates through CalcPosScreenRatio, then updates the money box and
	/// chat window.
	/// </summary>
	public void OnOrientationChanged() {
		Transform t = transform;

		if (RotationManager.Instance.isLandscape) {
			Camera.main.fieldOfView = 42;

			t.FindChild("TopUi").localPosition = RotationManager.Instance.CalcPosScreenRatio(-640, 360);

			backBtnObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-587, 330);
			homeBtnObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(587, 330);

			shopBtnObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-568, -288);
			menuBtnObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-448, -288);
            boardBtnObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-328, -288);

        } else {
			Camera.main.fieldOfView = 50;

			t.FindChild("TopUi").localPosition = RotationManager.Instance.CalcPosScreenRatio(-360, 640);

			backBtnObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-306, 608);
			homeBtnObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(306, 608);

			shopBtnObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-288, -565);
			menuBtnObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-168, -565);
            boardBtnObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-48, -565);
        }

        UpdateUiPosition();

		// Resizes the drag collider to the whole UI root, so drags anywhere on screen reach
		// OnDragPreview.
		screenRect.size = new Vector3(RotationManager.Instance.uirootWidth, RotationManager.Instance.uirootHeight);
	}

    /// <summary>
    /// Like OnClickMenu: shows the back button, opens the guild shop, and moves the money box for
    /// the non-home layout.
    /// </summary>
    public void OnGuildShop() {
        backBtnObj.gameObject.SetActive(true);
        WindowGuildShop shop = WindowManager.instance.GetWindow<WindowGuildShop>();
        shop.SetWindowActive(true);

        UpdateUiPosition();
    }
}
