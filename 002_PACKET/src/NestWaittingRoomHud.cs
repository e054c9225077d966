/*
 * Runs the nest waiting-room screen. Awake caches NGUI widgets by fixed child paths, fills the
 * title from the nest info that matches SimulationManager's nest type, and builds one
 * WaitRoomUserSlot per child of UserSlotBox, each paired with a landscape and a portrait spawn
 * area. It then refreshes slot open states and the whole UI. Public methods such as OnReady,
 * ClearUserSlot, CheckHostAFK and ShowTextBalloon push room changes back into the slots, and
 * button handlers send requests through SimulationManager. Every frame each slot widget is
 * projected over its actor or spawn area. Whether the local player's slot is ready decides which
 * buttons work, and a host-only timer counts down to drop an idle host from the room.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

// 네스트 대기실 툴
public class NestWaittingRoomHud : MonoBehaviour
{

    #region 대기실 네스트 인스턴스
    /// <summary>
    /// Assigned only by the first Awake and cleared in OnDestroy. Awake itself registers chat boxes
    /// through instance.AddTextBalloon, so the assignment has to run before the slot loop.
    /// </summary>
    public static NestWaittingRoomHud instance = null;

    /// <summary>
    /// These widget references are resolved once in Awake by fixed hierarchy paths. If a node is
    /// renamed, Transform.Find returns null and the chained GetComponent call throws.
    /// </summary>
    private UILabel _nestTitle = null;
    private UISprite _readyIcon = null;
    private UILabel _readyLabel = null;

    /// <summary>
    /// Cached in Awake but not read again in this class.
    /// </summary>
    private GameObject _inviteBtn = null;
    private UILabel _accountLevelLabel = null;
    private UILabel _accountNameLabel = null;
    private UISlider _expGauge = null;
    private UILabel _expLabel = null;

    private UILabel _roomNumberLabel = null;

    private UILabel _nestDifficultyLabel = null;

    private UIButton _startBtn = null;
    /// <summary>
    /// Points at the same node as _backBtn. This GameObject handle is shown or hidden by
    /// ShowBackButton, while the UIButton is enabled or disabled by SetChangeButton.
    /// </summary>
    private GameObject _backButton = null;
    private UIButton _backBtn = null;

    private UIButton _changeCharacterBtn = null;
    private UISprite _changeCharacterSprite = null;
    private UILabel _changeCharacterLabel = null;
    private UISprite _equipChangeSprite = null;
    private UILabel _equipChangeLabel = null;
    private UISprite _itemSelectSprite = null;
    private UILabel _itemSelectLabel = null;
    private UISprite _backButtonSprite = null;

    private UIButton _itemSelectBtn = null;
    private UIButton _equipChangeBtn = null;

    private UISprite _nestElementalIconSprite = null;

    private GameObject _hostAFKMessageObj = null;
    private UILabel _hostAFKMessage = null;
    /// <summary>
    /// A value of -1 means no AFK countdown is registered. CheckHostAFK only starts a new timer
    /// while this is -1, so a countdown that is already running is not restarted.
    /// </summary>
    private int afkTimerId = -1;
    /// <summary>
    /// The remaining-tick count at or below which the kick warning label is shown.
    /// </summary>
    private int afkKickMessageTime = 15;
    /// <summary>
    /// Silent ticks added before the warning window. StartHostAFKTimer sets the countdown to 15 +
    /// 10 = 25.
    /// </summary>
    private int afkWaitTime = 10;
    /// <summary>
    /// The countdown, decremented once per ShowHostAFKMessage call. The host leaves when it drops
    /// below zero.
    /// </summary>
    private int afkKickTime = 0;

    /// <summary>
    /// Set by OnClickBack just before it closes the equipment window. The next OnCategoryClick
    /// consumes the flag: it restores the toggle to the joined privacy state and sends no room
    /// reset.
    /// </summary>
    private bool _toggleCheckByBackButton = false;
    /// <summary>
    /// Holds the public/private room toggle. It is made visible only for the host.
    /// </summary>
    UI_ToggleBoxGroup _toggleBox = null;
    public UI_ToggleBoxGroup toggleBox { get { return _toggleBox; } }

    /// <summary>
    /// The local non-host ready flag. OnClickStart sends its negation, and only the private OnReady
    /// changes it.
    /// </summary>
    private bool _ready = false;
    #endregion

    #region 대기실 캐릭터 슬롯 관련
    private GameObject nestWaitRoomUIGroup = null;
    /// <summary>
    /// Slots are added in index order starting at 0, so list position equals slot index.
    /// RefreshSlotOpen and OnOrientationChanged rely on this.
    /// </summary>
    private List<WaitRoomUserSlot> _userSlot = new List<WaitRoomUserSlot>();
    public List<WaitRoomUserSlot> userSlot { get { return _userSlot; } }

    private Transform _screenPlayerName = null;
    /// <summary>
    /// Reads and writes of the backing field elsewhere depend on Awake having touched this property
    /// first.
    /// </summary>
    public Transform screenPlayerName
    {
        get
        {
            // On first access the existing UserSlotBox child is reparented under this object. It
            // is then moved down and left by half the UI root size so its origin sits at the
            // bottom-left corner, which matches the screen coordinates that AttachTarget2Anchor
            // writes into each slot.
            if (_screenPlayerName == null)
            {
                GameObject obj = transform.Find("UserSlotBox").gameObject;
                obj.layer = LayerMask.NameToLayer("UI");
                this._screenPlayerName = obj.transform;
                this._screenPlayerName.parent = this.transform;
                this._screenPlayerName.localRotation = Quaternion.identity;
                this._screenPlayerName.localScale = Vector3.one;
                this._screenPlayerName.localPosition = new Vector3(-RotationManager.Instance.uirootWidth * 0.5f, -RotationManager.Instance.uirootHeight * 0.5f, 0.0f);
            }
            return this._screenPlayerName;
        }
    }
    #endregion

    #region 포션 슬롯 관련
    /// <summary>
    /// Holds the two battle potion icons. RefreshPotion fills them in list order and blanks the
    /// rest.
    /// </summary>
    private UIEtcItemIcon[] battlePotion = new UIEtcItemIcon[2];
    #endregion

    #region 퀘스트 스폰 관련
    /// <summary>
    /// Returns the "UserTrigger" object's transform when one exists in the scene and falls back to
    /// GameManager's transform otherwise. Awake looks up the per-slot Trigger/UserNN areas under
    /// whichever transform is returned.
    /// </summary>
    private Transform GetSpawnTrans()
    {
        Transform spawnTrigger = GameManager.instance.transform;

        GameObject findActiveSpawnTrigger = UnityEngine.GameObject.Find("UserTrigger");
        if (findActiveSpawnTrigger != null)
        {
            spawnTrigger = findActiveSpawnTrigger.transform;
        }

        return spawnTrigger;
    }
    #endregion

    #region Init
    /// <summary>
    /// Order matters here: widgets first, then the toggle and labels, then the slots, then the
    /// potion icons, and only then actor creation, slot open states and RefreshUI, because those
    /// later steps index _userSlot and battlePotion.
    /// </summary>
    void Awake()
    {
        // A second waiting-room object does not replace an existing instance.
        if (instance == null)
        {
            instance = this;
        }

        // 대기실 UI
        if (_nestTitle == null)
        {
            _nestTitle = transform.Find("NestWaitRoomUI/TitleBox/NestName").GetComponent<UILabel>();
        }
        if (_readyIcon == null)
        {
            _readyIcon = transform.Find("NestWaitRoomUI/BtnStart/Ready").GetComponent<UISprite>();
        }
        if (_readyLabel == null)
        {
            _readyLabel = transform.Find("NestWaitRoomUI/BtnStart/Label").GetComponent<UILabel>();
        }
        if (_startBtn == null)
        {
            _startBtn = transform.Find("NestWaitRoomUI/BtnStart/BackGround").GetComponent<UIButton>();
        }
        if (_inviteBtn == null)
        {
            _inviteBtn = transform.Find("NestWaitRoomUI/BtnInvite").gameObject;
        }
        if (_accountLevelLabel == null)
        {
            _accountLevelLabel = transform.Find("TopUi/AccountInfo/LabelRank").GetComponent<UILabel>();
        }
        if (_accountNameLabel == null)
        {
            _accountNameLabel = transform.Find("TopUi/AccountInfo/AccountNameBox/LabelAccountName").GetComponent<UILabel>();
        }
        if (_expGauge == null)
        {
            _expGauge = transform.Find("TopUi/GaugeDecoBox").GetComponent<UISlider>();
        }
        if (_expLabel == null)
        {
            _expLabel = transform.Find("TopUi/GaugeDecoBox/LabelExp").GetComponent<UILabel>();
        }
        if (_backButton == null)
        {
            _backButton = transform.Find("BottomButton/ButtonBack").gameObject;
        }
        if (_nestDifficultyLabel == null)
        {
            _nestDifficultyLabel = transform.Find("NestWaitRoomUI/TitleBox/Difficulty").GetComponent<UILabel>();
        }
        if (_hostAFKMessageObj == null)
        {
            _hostAFKMessageObj = transform.Find("WaitingCount").gameObject;
        }
        if (_hostAFKMessage == null)
        {
            _hostAFKMessage = transform.Find("WaitingCount/Label").GetComponent<UILabel>();
        }
        if (_backBtn == null)
        {
            _backBtn = transform.Find("BottomButton/ButtonBack").GetComponent<UIButton>();
        }

        if (_changeCharacterBtn == null)
        {
            _changeCharacterBtn = transform.Find("NestWaitRoomUI/BtnCharacterSelect/BackGround").GetComponent<UIButton>();
        }
        if (_itemSelectBtn == null)
        {
            _itemSelectBtn = transform.Find("NestWaitRoomUI/BtnItemSelect/BackGround").GetComponent<UIButton>();
        }
        if (_equipChangeBtn == null)
        {
            _equipChangeBtn = transform.Find("NestWaitRoomUI/BtnEquipChange/BackGround").GetComponent<UIButton>();
        }
        if (_changeCharacterSprite == null)
        {
            _changeCharacterSprite = transform.Find("NestWaitRoomUI/BtnCharacterSelect/Icon_Characterchang").GetComponent<UISprite>();
        }
        if (_changeCharacterLabel == null)
        {
            _changeCharacterLabel = transform.Find("NestWaitRoomUI/BtnCharacterSelect/Label").GetComponent<UILabel>();
        }
        if (_equipChangeSprite == null)
        {
            _equipChangeSprite = transform.Find("NestWaitRoomUI/BtnEquipChange/Icon_ItemSelect").GetComponent<UISprite>();
        }
        if (_equipChangeLabel == null)
        {
            _equipChangeLabel = transform.Find("NestWaitRoomUI/BtnEquipChange/Label").GetComponent<UILabel>();
        }
        if (_itemSelectSprite == null)
        {
            _itemSelectSprite = transform.Find("NestWaitRoomUI/BtnItemSelect/Icon_ItemSelect").GetComponent<UISprite>();
        }
        if (_itemSelectLabel == null)
        {
            _itemSelectLabel = transform.Find("NestWaitRoomUI/BtnItemSelect/Label").GetComponent<UILabel>();
        }
        if (_backButtonSprite == null)
        {
            _backButtonSprite = transform.Find("BottomButton/ButtonBack/Icon").GetComponent<UISprite>();
        }

        if (_toggleBox == null)
        {
            _toggleBox = transform.Find("NestWaitRoomUI/ChangeRoomInfo").GetComponent<UI_ToggleBoxGroup>();
            // The change callback is wired before the initial index is set. The initial index
            // comes from whether the joined room is private.
            _toggleBox.UpdateState = OnCategoryClick;
            // 현재 private 상태이면 index=1 요소로 설정한다.
            _toggleBox.SetBoxState(SimulationManager.instance.joinedPrivate ? (int)UI_ToggleData.E_UI_CategoryType.PRIVATE : (int)UI_ToggleData.E_UI_CategoryType.PUBLIC, false);
            // Only the host sees the privacy toggle. SetPrivateButton shows it again on each
            // refresh for the host.
            _toggleBox.gameObject.SetActive(SimulationManager.instance.bHost);
        }

        if (_roomNumberLabel == null)
        {
            _roomNumberLabel = transform.Find("NestWaitRoomUI/RoomBox/RoomNumber").GetComponent<UILabel>();
            // The room number shown is SimulationManager's joined channel, formatted through the
            // localized string.
            _roomNumberLabel.SetTextByLocalizedString("GameUI_WindowNest_RoomNum", SimulationManager.instance.joinedChannel);
        }
        if (_nestElementalIconSprite == null)
        {
            _nestElementalIconSprite = transform.Find("NestWaitRoomUI/TitleBox/NestElementalIcon").GetComponent<UISprite>();
        }

        // For each known nest type with selected info present, the title, difficulty text and
        // elemental icon are filled. The sprite name is "icon_elemental_" plus the lower-cased
        // enum name. For NONE or any other type the difficulty label is hidden. When the info is
        // null, the labels keep their prefab text.
        switch (SimulationManager.instance.nestType)
        {
            case NEST_TYPE.NEST:
                var nestData = QuestManager.instance.selectedNestInfo;
                // The chapter table row is looked up only when nest info exists. It supplies the
                // title, while the nest info supplies the description and element.
                var _nestData = nestData != null ? TableManager.instance.GetTable<QuestTable>().GetNestChapterData(nestData.chapterID) : null;
                if (nestData != null)
                {
                    _nestTitle.SetTextByLocalizedString(_nestData.chapterNameID);
                    _nestDifficultyLabel.gameObject.SetActive(true);
                    _nestDifficultyLabel.SetTextByLocalizedString(nestData.descriptionID);
                    _nestElementalIconSprite.spriteName = string.Format("icon_elemental_{0}", nestData.elementalType.ToString().ToLower());
                }
                break;
            case NEST_TYPE.CHAPTER_NEST:
                if (QuestManager.instance.selectedChapterNestInfo != null)
                {
                    _nestTitle.SetTextByLocalizedString(QuestManager.instance.selectedChapterNestInfo.questNameID);
                    _nestDifficultyLabel.gameObject.SetActive(true);
                    _nestDifficultyLabel.SetTextByLocalizedString(QuestManager.instance.selectedChapterNestInfo.descriptionID);
                    _nestElementalIconSprite.spriteName = string.Format("icon_elemental_{0}", QuestManager.instance.selectedChapterNestInfo.elementalType.ToString().ToLower());
                }
                break;
            case NEST_TYPE.EVENT_NEST:
                if (QuestManager.instance.selectedEventNestInfo != null)
                {
                    _nestTitle.SetTextByLocalizedString(QuestManager.instance.selectedEventNestInfo.questNameID);
                    _nestDifficultyLabel.gameObject.SetActive(true);
                    _nestDifficultyLabel.SetTextByLocalizedString(QuestManager.instance.selectedEventNestInfo.descriptionID);
                    _nestElementalIconSprite.spriteName = string.Format("icon_elemental_{0}", QuestManager.instance.selectedEventNestInfo.elementalType.ToString().ToLower());
                }
                break;
            default:
                _nestDifficultyLabel.gameObject.SetActive(false);
                break;
        }


        if (nestWaitRoomUIGroup == null)
        {
            nestWaitRoomUIGroup = transform.Find("NestWaitRoomUI").gameObject;
        }
        // 대기실 슬롯
        Transform questSpawnTrans = GetSpawnTrans();
        // One slot is built for each child of UserSlotBox. For i = 0 it uses child UserSlot1 and
        // the areas Trigger/User01 and Trigger_POT/User01. The spawn transform must hold a
        // matching area for every child, or Find returns null and GetComponent throws.
        for (int i = 0; i < screenPlayerName.childCount; i++)
        {
            WaitRoomUserSlot slot = new WaitRoomUserSlot(i, this.screenPlayerName);
            // The landscape spawn area for this slot.
            GameArea area = questSpawnTrans.Find(string.Format("Trigger/User{0:00}", i + 1)).GetComponent<GameArea>();
            // The portrait spawn area for this slot. WaitRoomUserSlot.slotArea picks between the
            // two by current orientation.
            GameArea area_p = questSpawnTrans.Find(string.Format("Trigger_POT/User{0:00}", i + 1)).GetComponent<GameArea>();
            slot.SetSpwanTrigger(area, area_p);
            _userSlot.Add(slot);

            // Each slot's own chat box is registered under the slot index, which ShowEmoticon and
            // ShowTextBalloon later look up.
            instance.AddTextBalloon(i, slot.userSlot.transform.Find("Show_ChatBox").GetComponent<ChatBox>());
        }
        this.battlePotion[0] = this.nestWaitRoomUIGroup.transform.Find("BattlePotion/Potion_1/EtcIcon").GetComponent<UIEtcItemIcon>();
        this.battlePotion[1] = this.nestWaitRoomUIGroup.transform.Find("BattlePotion/Potion_2/EtcIcon").GetComponent<UIEtcItemIcon>();

        // Runs after all slots exist and before the slot states are refreshed.
        SimulationManager.instance.CreateAllWaitRoomSimulationActor();

        RefreshSlotOpen(SimulationManager.instance.slotOpenInfo);

        RefreshUI();
    }

    /// <summary>
    /// Scans every slot for an owner whose GUID equals the host GUID. If no slot holds the host,
    /// the room is broken up through SimulationManager.
    /// </summary>
    public void CheckHost()
    {
        bool exhostGuid = false;
        foreach (var slot in _userSlot)
        {
            if (slot.owner != null && slot.owner.GetGUID() == SimulationManager.instance.GetHostGUID())
            {
                exhostGuid = true;
            }
        }
        if (!exhostGuid)
        {
            SimulationManager.instance.OnRoomBreak();
        }
    }
    #endregion

    #region MonoBehaviour
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Re-projects each slot's widget every frame so the names and buttons track actors and
        // spawn areas as the 3D camera view changes.
        foreach (WaitRoomUserSlot slot in _userSlot)
        {
            slot.UpdateUIPosition();
        }
    }
    #endregion

    #region SetActive
    /// <summary>
    /// Shows or hides the slot widgets and the waiting-room UI group together. It uses the backing
    /// field directly, so the screenPlayerName property must already have run, as Awake ensures.
    /// </summary>
    public void SetActiveNestWaitRoomUIObject(bool active)
    {
        this._screenPlayerName.gameObject.SetActive(active);
        nestWaitRoomUIGroup.SetActive(active);

        // The chat window is adjusted only if one is already open. When the room UI becomes
        // visible again, party chat is refreshed as well.
        WindowChat chatWindow = WindowManager.instance.PeekWindow<WindowChat>();
        if (chatWindow != null)
        {
            chatWindow.SetActiveChattingWindow(active);

            if (active)
            {
                chatWindow.RefreshPartyChat();
            }
        }
    }
    #endregion

    #region OnClick Window
    /// <summary>
    /// Handles Back as a chain with a fixed priority. A missing local slot shows the out-of-sync
    /// popup. A ready player gets no action. Otherwise the first open sub-window among equipment,
    /// character select and the potion inventory is closed, and only when none is open does the
    /// player leave the room.
    /// </summary>
    public void OnClickBack()
    {
        WaitRoomUserSlot mySlot = GetMySlot();
        if (!CheckSlotData(mySlot))
        {
            return;
        }

        if (mySlot.isReady)
        {
            // 다 끄고 레디를 취소해야 나간다. 
            return;
        }

        WindowCharacterEquip_New windowEquip = WindowManager.instance.PeekWindow<WindowCharacterEquip_New>();
        if (windowEquip != null && windowEquip.IsWindowActive())
        {
            // The flag is set before closing so that the next toggle callback restores the privacy
            // state and does not send a room reset.
            _toggleCheckByBackButton = true;
            windowEquip.OnClickBackButton();
            return;
        }

        WindowCharacterSelect windowCharacterSelect = WindowManager.instance.PeekWindow<WindowCharacterSelect>();
        if (windowCharacterSelect != null && windowCharacterSelect.IsWindowActive())
        {
            windowCharacterSelect.SetWindowActive(false);
            return;
        }

        WindowEtcInventory windowEtcInvenPotion = WindowManager.instance.PeekWindow<WindowEtcInventory>();
        if (windowEtcInvenPotion != null && windowEtcInvenPotion.IsWindowActive())
        {
            // The chosen potions are saved before the window closes, and the icons are then
            // rebuilt from that saved list.
            windowEtcInvenPotion.GetEtcInventoryBox().SaveSelectedBattlePotionItem();
            windowEtcInvenPotion.OnBack();
            RefreshPotion();
            return;
        }

        if (!SimulationManager.instance.bHost)
        {
            this.OnLeaveWaittingRoom();
        }
        else
        {
            // 나말고 누가 들어 왔는지 확인 한다. 
            WaitRoomUserSlot slot = this._userSlot.Find((x) =>
            {
                // On the host, ShowKickButton activates a kick button only for owned slots that do
                // not hold one of the local player's characters. Any active kick button therefore
                // means another user is in the room.
                return x.objBtnKick.activeSelf == true;
            });

            if (slot == null)
            {
                // With no other users present, the host leaves without a confirmation popup.
                this.OnLeaveWaittingRoom();
            }
            else
            {
                // With other users present, the host must confirm that leaving breaks the room. Ok
                // calls OnLeaveWaittingRoom, and Cancel does nothing.
                PopupManager.instance.ShowTwobuttonPopupLocalized(
                    "GameUI_WindowNest_WarningBreakRoom"
                    , "GameUI_Common_Ok", new EventDelegate.Callback(OnLeaveWaittingRoom)
                    , "GameUI_Common_Cancel", null);



            }
        }
    }

    /// <summary>
    /// Also used as the popup callback from OnClickBack. The AFK timer is removed first, and
    /// nestType is reset to NONE before LeaveWaitRoom is called.
    /// </summary>
    public void OnLeaveWaittingRoom()
    {
        //서버로 대기실 나간다고 보내기
        RemoveHostAFKTimer();

        SimulationManager.instance.nestType = NEST_TYPE.NONE;
        SimulationManager.instance.LeaveWaitRoom();
    }

    /// <summary>
    /// A slot counts as free whenever it has no owner, so slots that are matching or inviting also
    /// allow the invite window to open.
    /// </summary>
    public void OnClickInvite()
    {
        // 추가할 슬롯이 없는 경우.
        if (this.GetEmptySlot() == null)
        {
            Overlay.instance.ActivateToastMessage(TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_Popup_Toast_UseAllUserSlot"));
            return;
        }
        WindowNestInvite window = WindowManager.instance.GetWindow<WindowNestInvite>();
        window.gameObject.SetActive(true);
        window.SetListView();
    }

    /// <summary>
    /// Blocked while the local slot is ready. The inventory opens in battle-potion selection mode
    /// with the current selection marked, and the selection is saved and applied when OnClickBack
    /// closes the window.
    /// </summary>
    public void OnClickSetPosion()
    {
        WaitRoomUserSlot mySlot = GetMySlot();
        if (!CheckSlotData(mySlot))
        {
            return;
        }

        if (mySlot.isReady)
        {
            // 다 끄고 레디를 취소해야 나간다. 
            return;
        }

        WindowEtcInventory windowEtcInvenPotion = WindowManager.instance.GetWindow<WindowEtcInventory>();
        windowEtcInvenPotion.SetInventory(ItemMenuType.SELECT_BATTLEPOTION, EtcItemUseType.BattlePotion, false);
        windowEtcInvenPotion.GetEtcInventoryBox().SetSelectedBattlePotionItem();
        windowEtcInvenPotion.SetWindowActive(true);
    }

    /// <summary>
    /// Blocked while the local slot is ready, like the other change buttons. It opens the equipment
    /// window on the character-equip page.
    /// </summary>
    public void OnClickSetEquip()
    {
        WaitRoomUserSlot mySlot = GetMySlot();
        if (!CheckSlotData(mySlot))
        {
            return;
        }

        if (mySlot.isReady)
        {
            // 다 끄고 레디를 취소해야 나간다. 
            return;
        }

        WindowCharacterEquip_New window = WindowManager.instance.GetWindow<WindowCharacterEquip_New>();
        window.SetWindowActive(true);
        window.OnEnterWindow(E_MAIN_WINDOW_ID.MW_CHARACTER_EQUIP);
    }

    public void ShowBackButton(bool isShow)
    {
        _backButton.SetActive(isShow);
    }

    #endregion

    #region OnClick Control
    /// <summary>
    /// The host starts the nest only when every guest is ready, sending the chapter and quest IDs
    /// from the info that matches the nest type, and a start also stops the AFK countdown. Any
    /// other nest type sends nothing. A guest sends the opposite of its current ready flag, and the
    /// label changes only when OnReady is called back.
    /// </summary>
    public void OnClickStart()
    {

        if (SimulationManager.instance.bHost)
        {
            // 호스트인 경우에만 시작
            // 모두가 레디인 경우에만 시작할 수 있는지 체크해서 시작
            if (this.GetIsAllReady() == true)
            {
                // 시작 시도
                switch (SimulationManager.instance.nestType)
                {
                    case NEST_TYPE.CHAPTER_NEST:
                        SimulationManager.instance.SendStart(QuestManager.instance.selectedChapterNestInfo.chapterID, QuestManager.instance.selectedChapterNestInfo.questID);
                        RemoveHostAFKTimer();
                        break;
                    case NEST_TYPE.NEST:
                        SimulationManager.instance.SendStart(QuestManager.instance.selectedNestInfo.chapterID, QuestManager.instance.selectedNestInfo.questID);
                        RemoveHostAFKTimer();
                        break;
                    case NEST_TYPE.EVENT_NEST:
                        SimulationManager.instance.SendStart(QuestManager.instance.selectedEventNestInfo.chapterID, QuestManager.instance.selectedEventNestInfo.questID);
                        RemoveHostAFKTimer();
                        break;
                }
            }
            else
            {
                // 준비중인 유저 토스트 출력
                Overlay.instance.ActivateToastMessageLocalized("GameUI_WindowNest_NotReadyAllUser");
            }
        }
        else
        {
            //레디 보내기
            SimulationManager.instance.SendReady(GameManager.instance.playerData.guid, !this._ready);
        }
    }

    /// <summary>
    /// Blocked while the local slot is ready. It opens the character select window, initialised
    /// with null.
    /// </summary>
    public void OnClickChangeCharacter()
    {
        WaitRoomUserSlot mySlot = GetMySlot();
        if (!CheckSlotData(mySlot))
        {
            return;
        }

        if (mySlot.isReady)
        {
            // 다 끄고 레디를 취소해야 나간다. 
            return;
        }

        WindowCharacterSelect window = WindowManager.instance.GetWindow<WindowCharacterSelect>();
        window.Init(null);
        window.SetWindowActive(true);
    }
    #endregion


    #region OnReady
    /// <summary>
    /// Updates the local ready flag and the start button label. The host's label always reads
    /// Start. A guest sees Ready while not ready and Cancel Ready while ready.
    /// </summary>
    void OnReady(bool bReady)
    {
        this._ready = bReady;

        // UI 처리
        LocalizeLabel labelLocalize = _readyLabel.GetComponent<LocalizeLabel>();
        if (SimulationManager.instance.bHost)
        {
            labelLocalize.StringID = "GameUI_Common_Start";
        }
        else
        {
            labelLocalize.StringID = this._ready == false ? "GameUI_Common_Ready" : "GameUI_Common_CancelReady";
        }
        labelLocalize.RefreshLocalizedLabel();
    }
    /// <summary>
    /// Applies a ready change to the slot owned by the given character. Local UI and buttons change
    /// only when that character belongs to the local player. An unknown GUID is ignored.
    /// </summary>
    public void OnReady(CharacterKeyType guid, bool bReady)
    {
        WaitRoomUserSlot slot = GetUserSlot(guid);
        if (slot != null)
        {
            slot.OnReady(bReady);
            if (GameManager.instance.playerData.GetCharacterData(slot.owner.GetGUID()) != null)
            {
                SetChangeButton();
                OnReady(bReady);
            }
        }
    }


    #endregion

    #region 호스트 자리 비움 탭

    /// <summary>
    /// Timer callback. Starting from 25, the first nine calls show nothing, the tenth shows 15, and
    /// the twenty-fifth shows 0. The twenty-sixth call reaches -1, stops the timer, stores the
    /// kick-by-time notice key and leaves the room.
    /// </summary>
    private void ShowHostAFKMessage(int timerId, object arg)
    {
        this.afkKickTime--;

        if (this.afkKickTime < 0)
        {
            RemoveHostAFKTimer();

            VillageModeController.noticeLocalizeKey = "GameUI_Popup_Ok_KickByTime";

            SimulationManager.instance.nestType = NEST_TYPE.NONE;
            SimulationManager.instance.LeaveWaitRoom();
        }
        else if (this.afkKickTime <= this.afkKickMessageTime)
        {
            this._hostAFKMessage.SetTextByLocalizedString("GameUI_Popup_Toast_BanLeader", afkKickTime);
            this._hostAFKMessageObj.SetActive(true);
        }
    }
    /// <summary>
    /// The countdown starts at the warning window plus the silent wait. The returned timer id is
    /// kept so RemoveHostAFKTimer can cancel it.
    /// </summary>
    private void StartHostAFKTimer()
    {
        this.afkKickTime = afkKickMessageTime + this.afkWaitTime;
        this.afkTimerId = TimerManager.instance.AddTimer(TimerManager.TimerType.UNSCALED_TIMER, false, 1.0f, true, this.ShowHostAFKMessage, null);
    }

    /// <summary>
    /// Used both to stop a running countdown and as a reset before a new one. It always hides the
    /// warning label and marks the timer as absent with -1.
    /// </summary>
    private void RemoveHostAFKTimer()
    {
        TimerManager.instance.RemoveTimer(this.afkTimerId);
        _hostAFKMessageObj.SetActive(false);
        this.afkTimerId = -1;
    }

    /// <summary>
    /// Returns true only when the host has at least one other member and all guests are ready, no
    /// slot is matching or inviting, and the room is public. For example, a public room with the
    /// host and one ready guest and no pending slots has 2 owned slots and returns true.
    /// </summary>
    private bool CheckHostAwayFromKeyboard()
    {
        // 전원레디 이고, 매칭 대기중인 캐릭터가 없고 초대 중인 캐릭터가 없어야 한다.
        if (
            this.GetIsAllReady() == true
            &&
            (this.GetSlotCountByState(WaitRoomUserSlot.WaitRoomUserSlotState.ON_MATCHING) + (this.GetSlotCountByState(WaitRoomUserSlot.WaitRoomUserSlotState.ON_INVITING))) == 0
            &&
            SimulationManager.instance.joinedPrivate == false
            &&
            this.GetSlotCountByState(WaitRoomUserSlot.WaitRoomUserSlotState.OWNED) > 1
            )
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Only the host is checked. While the idle conditions hold, a countdown is started once and
    /// left running. As soon as they fail, the countdown is stopped and the warning is hidden.
    /// </summary>
    public void CheckHostAFK()
    {
        if (SimulationManager.instance.bHost)
        {
            if (this.CheckHostAwayFromKeyboard())
            {
                // 자리 비움 처리를 한다.
                if (this.afkTimerId == -1)
                {
                    this.RemoveHostAFKTimer();
                    this.StartHostAFKTimer();
                }
            }
            else
            {
                this.RemoveHostAFKTimer();
            }
        }
    }

    #endregion


    #region Refresh
    /// <summary>
    /// Indexes _userSlot by list position, so slotOpenInfo must not be longer than the slot list.
    /// True puts an unowned slot into matching, and OnMatching ignores owned slots. False clears
    /// the slot, including its owner, back to EMPTY.
    /// </summary>
    private void RefreshSlotOpen(List<bool> slotOpenInfo)
    {
        for (int i = 0; i < slotOpenInfo.Count; i++)
        {
            if (slotOpenInfo[i] == true)
            {
                _userSlot[i].OnMatching();
            }
            else
            {
                _userSlot[i].SetSlot(null);
            }
        }
    }

    /// <summary>
    /// Because keepMatching is true, every slot ends up with no owner in ON_MATCHING, whatever
    /// state it was in before.
    /// </summary>
    public void ClearSlotInfo()
    {
        for (int i = 0; i < _userSlot.Count; i++)
        {
            // 매칭 대기중을 유지하면서 slot Open 상태
            _userSlot[i].SetSlot(null, true);
        }
    }
    /// <summary>
    /// Rebuilds account info, the experience gauge, every slot, the ready label, potions and
    /// buttons. It ends with SetChangeButton, so a refresh with no local slot raises the
    /// out-of-sync popup.
    /// </summary>
    public void RefreshUI()
    {
        _accountNameLabel.SetText(GameManager.instance.playerData.accountName);
        _accountLevelLabel.SetText("{0}", GameManager.instance.playerData.accountLevel.ToString());

        LvXpTable tableData = TableManager.instance.GetTable<ItemTableList>().GetLvXp(GameManager.instance.playerData.accountLevel);
        // A missing level row is shown as max level with a full gauge.
        if (tableData == null)
        {
            _expLabel.text = TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_Common_Max");
            _expGauge.value = GetExpGaugeValue(1.0f);
        }
        else
        {
            int curExp = GameManager.instance.playerData.accountExp;
            int nextExp = tableData.accountExp;
            _expLabel.text = string.Format("{0:N0}/{1:N0}", curExp, nextExp);
            // For example, 500 of 2000 experience gives a ratio of 0.25, and the gauge is set to
            // 0.38 + 0.4 × 0.25 = 0.48.
            _expGauge.value = GetExpGaugeValue(((float)curExp) / ((float)nextExp));
        }

        foreach (WaitRoomUserSlot slot in _userSlot)
        {
            slot.Refresh();
        }

        if (SimulationManager.instance.bHost)
        {
            // The host always shows the Start label, while a guest keeps its current ready state.
            OnReady(false);
        }
        else
        {
            OnReady(_ready);
        }
        RefreshPotion();
        SetStartButton();
        SetPrivateButton();

        SetChangeButton();
    }

    /// <summary>
    /// Toggle callback. Normally it asks the server to reset the room as private whenever the
    /// selected index is anything other than PUBLIC. After a Back-triggered close it instead clears
    /// the flag and snaps the toggle back to the joined state.
    /// </summary>
    public void OnCategoryClick()
    {
        // 사용자가 선택한 공개 여부로 방 정보를 재설정 요청한다.
        if (_toggleCheckByBackButton == false)
        {
            SimulationManager.instance.SendNestRoomReset(_toggleBox.GetSelectIndex() != (int)UI_ToggleData.E_UI_CategoryType.PUBLIC);
        }
        else
        {
            _toggleCheckByBackButton = false;
            _toggleBox.SetBoxState(SimulationManager.instance.joinedPrivate ? (int)UI_ToggleData.E_UI_CategoryType.PRIVATE : (int)UI_ToggleData.E_UI_CategoryType.PUBLIC, false);
        }

    }

    /// <summary>
    /// Maps a progress ratio in 0..1 onto the gauge range 0.38..0.78, so a ratio of 1.0 gives 0.78.
    /// The ratio is not clamped.
    /// </summary>
    private float GetExpGaugeValue(float ratio)
    {
        const float offset = 0.38f;
        const float max_value = 0.4f;
        float progess_value = (max_value * ratio);
        return offset + progess_value;
    }
    #endregion

    #region 슬롯에 유저 배치 / 슬롯 정보 얻기
    /// <summary>
    /// Returns the first slot whose owner's character GUID matches, or null when none does.
    /// </summary>
    public WaitRoomUserSlot GetUserSlot(CharacterKeyType guid)
    {
        WaitRoomUserSlot outslot = _userSlot.Find((x) =>
        {
            if (x.owner != null && x.owner.GetGUID() == guid)
            {
                return true;
            }
            return false;
        });

        return outslot;
    }

    /// <summary>
    /// Like GetUserSlot, but matches on the owner's player-level user_guid instead of the character
    /// GUID. The chat and emoticon lookups use this form.
    /// </summary>
    public WaitRoomUserSlot GetUserGuidToSlot(PlayerKeyType user_guid)
    {
        WaitRoomUserSlot outslot = _userSlot.Find((x) =>
        {
            if (x.owner != null && x.owner.user_guid == user_guid)
            {
                return true;
            }
            return false;
        });

        return outslot;
    }

    /// <summary>
    /// Matches by actor reference identity.
    /// </summary>
    public WaitRoomUserSlot GetUserSlot(PlayerActor playerActor)
    {
        WaitRoomUserSlot outslot = _userSlot.Find((x) =>
        {
            return x.owner == playerActor;
        });

        return outslot;
    }

    /// <summary>
    /// Matches on the slot's stored index. This is normally the same as its list position.
    /// </summary>
    public WaitRoomUserSlot GetUserSlot(int iIndex)
    {
        WaitRoomUserSlot outslot = _userSlot.Find((x) =>
        {
            return x.index == iIndex;
        });

        return outslot;
    }

    /// <summary>
    /// Returns the first slot with no owner, in index order. Matching and inviting slots qualify.
    /// </summary>
    public WaitRoomUserSlot GetEmptySlot()
    {
        foreach (WaitRoomUserSlot slot in this._userSlot)
        {
            if (slot.owner == null)
            {
                return slot;
            }
        }
        return null;
    }

    /// <summary>
    /// Finds the local player's slot as the first owned slot whose owner GUID is among the local
    /// player's characters. The host uses the same rule to skip its own slot in GetIsAllReady.
    /// </summary>
    private WaitRoomUserSlot GetMySlot()
    {
        foreach (WaitRoomUserSlot slot in this._userSlot)
        {
            if (slot.owner == null)
            {
                continue;
            }

            if (GameManager.instance.playerData.GetCharacterData(slot.owner.GetGUID()) != null)
            {
                return slot;
            }
        }
        return null;
    }

    /// <summary>
    /// Each overload resolves a slot and clears it through the private overload. A key with no
    /// matching slot does nothing.
    /// </summary>
    public void ClearUserSlot(CharacterKeyType guid)
    {
        ClearUserSlot(GetUserSlot(guid));
    }

    public void ClearUserSlot(PlayerActor playerActor)
    {
        ClearUserSlot(GetUserSlot(playerActor));
    }

    public void ClearUserSlot(int iIndex)
    {
        ClearUserSlot(GetUserSlot(iIndex));
    }
    /// <summary>
    /// Clears the owner and resets the slot to EMPTY, because keepMatching defaults to false.
    /// </summary>
    private void ClearUserSlot(WaitRoomUserSlot inSlot)
    {
        if (inSlot != null)
        {
            inSlot.SetSlot(null);
        }
    }

    /// <summary>
    /// Unlike ClearSlotInfo, this leaves every slot EMPTY and not matching.
    /// </summary>
    public void ClearAllUserSlot()
    {
        foreach (WaitRoomUserSlot slot in _userSlot)
        {
            slot.SetSlot(null);
        }
    }

    #endregion

    #region 도우미 함수
    /// <summary>
    /// Skips unowned slots and, when called on the host, the host's own characters. It returns
    /// false at the first remaining slot that is not ready. A room with no guests counts as all
    /// ready.
    /// </summary>
    bool GetIsAllReady()
    {
        foreach (WaitRoomUserSlot slot in _userSlot)
        {
            if (slot.owner == null)
            {
                continue;
            }

            if (SimulationManager.instance.bHost)
            {
                if (GameManager.instance.playerData.GetCharacterData(slot.owner.GetGUID()) != null)
                {
                    continue;
                }
            }

            if (slot.slotState == WaitRoomUserSlot.WaitRoomUserSlotState.EMPTY)
            {
                continue;
            }

            if (slot.isReady == false)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Counts slots in exactly the given state.
    /// </summary>
    private int GetSlotCountByState(WaitRoomUserSlot.WaitRoomUserSlotState slotState)
    {
        int iReturnCount = 0;
        foreach (WaitRoomUserSlot slot in _userSlot)
        {
            if (slot.slotState == slotState)
            {
                iReturnCount = iReturnCount + 1;
            }
        }
        return iReturnCount;
    }
    #endregion



    #region 버튼 Activate 처리
    public void SetStartButton()
    {

    }


    /// <summary>
    /// Non-host clients leave the toggle hidden as Awake set it. The host has it re-synced to the
    /// joined privacy and shown.
    /// </summary>
    public void SetPrivateButton()
    {
        // 호스트만 비공개 버튼을 출력
        if (SimulationManager.instance.bHost)
        {
            _toggleBox.SetBoxState(SimulationManager.instance.joinedPrivate ? (int)UI_ToggleData.E_UI_CategoryType.PRIVATE : (int)UI_ToggleData.E_UI_CategoryType.PUBLIC, false);
            _toggleBox.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// While the local slot is ready, the back, character, item and equipment buttons are disabled
    /// and their icons and labels are tinted grey (959595FF). Otherwise they are enabled and drawn
    /// in white.
    /// </summary>
    public void SetChangeButton()
    {

        WaitRoomUserSlot mySlot = GetMySlot();

        if (!CheckSlotData(mySlot))
        {
            return;
        }

        _backBtn.isEnabled = !mySlot.isReady;

        _changeCharacterBtn.isEnabled = !mySlot.isReady;
        _itemSelectBtn.isEnabled = !mySlot.isReady;
        _equipChangeBtn.isEnabled = !mySlot.isReady;

        Color color = mySlot.isReady ? ColorExtensions.SetFromHex(new Color(), "959595FF") : ColorExtensions.SetFromHex(new Color(), "FFFFFFFF");

        _changeCharacterSprite.color = color;
        _changeCharacterLabel.color = color;
        _equipChangeSprite.color = color;
        _equipChangeLabel.color = color;
        _itemSelectSprite.color = color;
        _itemSelectLabel.color = color;
        _backButtonSprite.color = color;
    }
    #endregion

    #region TextBalloon
    /// <summary>
    /// The static instance is left untouched while GameManager reports shutdown.
    /// </summary>
    void OnDestroy()
    {
        if (GameManager.isShuttingDown)
        {
            return;
        }

        instance = null;
    }

    private Transform _textBalloon_TransformParent = null;
    /// <summary>
    /// Created lazily as a new "TextBalloon" object under this object, offset to the same
    /// bottom-left origin as the slot box.
    /// </summary>
    public Transform textBalloon_TransformParent
    {
        get
        {
            if (_textBalloon_TransformParent == null)
            {
                GameObject obj = new GameObject("TextBalloon");
                obj.layer = LayerMask.NameToLayer("UI");
                this._textBalloon_TransformParent = obj.transform;
                this._textBalloon_TransformParent.parent = this.transform;

                this._textBalloon_TransformParent.localPosition = new Vector3(-RotationManager.Instance.uirootWidth * 0.5f, -RotationManager.Instance.uirootHeight * 0.5f, 0.0f);

                this._textBalloon_TransformParent.localRotation = Quaternion.identity;
                this._textBalloon_TransformParent.localScale = Vector3.one;
            }
            return this._textBalloon_TransformParent;
        }
    }

    /// <summary>
    /// Chat boxes keyed by slot index. The first registration for an index wins, and later ones are
    /// ignored.
    /// </summary>
    private Dictionary<int, ChatBox> _textBallonList = new Dictionary<int, ChatBox>();
    public void AddTextBalloon(int slotIndex, ChatBox chatBox)
    {
        if (!this._textBallonList.ContainsKey(slotIndex))
        {
            this._textBallonList.Add(slotIndex, chatBox);
        }
    }

    /// <summary>
    /// Maps the user to a slot and the slot index to its chat box. An unknown user or an
    /// unregistered index is silently ignored.
    /// </summary>
    public void ShowEmoticon(PlayerKeyType userGuid, string spriteName)
    {
        WaitRoomUserSlot slot = this.GetUserGuidToSlot(userGuid);

        if (slot == null)
        {
            return;
        }

        if (this._textBallonList.ContainsKey(slot.index))
        {
            ChatBox chatBox = this._textBallonList[slot.index];
            chatBox.ShowEmoticon(spriteName);
        }
    }

    /// <summary>
    /// Same lookup as ShowEmoticon, but shows a text balloon.
    /// </summary>
    public void ShowTextBalloon(PlayerKeyType userGuid, string text)
    {
        WaitRoomUserSlot slot = this.GetUserGuidToSlot(userGuid);

        if (slot == null)
        {
            return;
        }

        if (this._textBallonList.ContainsKey(slot.index))
        {
            ChatBox chatBox = this._textBallonList[slot.index];
            chatBox.ShowTextBalloon(text);
        }
    }

    /// <summary>
    /// A null slot shows a one-button popup whose Ok leaves the waiting room. The method returns
    /// false so callers stop at once.
    /// </summary>
    private bool CheckSlotData(WaitRoomUserSlot pSlot)
    {
        if (pSlot == null)
        {
            PopupManager.instance.ShowOnebuttonPopupLocalized(string.Empty, "GameUI_Popup_Ok_DataNotSync", "GameUI_Common_Ok", () => { SimulationManager.instance.LeaveWaitRoom(); });
        }
        return (pSlot != null);
    }
    #endregion

    /// <summary>
    /// Fills the icons from the selected battle potion list in order, showing items with a zero
    /// count as empty, and blanks the unused icons. The list can hold at most two entries, the size
    /// of battlePotion. The two icons' item data are then handed to the battle potion manager.
    /// </summary>
    private void RefreshPotion()
    {
        int index = 0;
        for (int i = 0; i < GameManager.instance.questManager.selectedBattlePotionItemList.Count; ++i)
        {
            ItemData data = GameManager.instance.playerData.GetEtcItemData(GameManager.instance.questManager.selectedBattlePotionItemList[i]);
            if (data != null && data.itemCount == 0)
            {
                data = null;
            }
            this.battlePotion[index].UpdateItemData(data);
            this.battlePotion[index].SetBattlePotionCount();

            index++;
        }

        for (int i = index; i < battlePotion.Length; ++i)
        {
            battlePotion[i].UpdateItemData(null);
        }

        GameManager.instance.battlePotionManager.InitializeBattlePotion(this.battlePotion[0].GetItemData(), this.battlePotion[1].GetItemData());
    }

    /// <summary>
    /// Re-anchors the slot box to the new UI root size. Each slot then moves its actor to the spawn
    /// area for the new orientation and shifts its info box.
    /// </summary>
    public void OnOrientationChanged()
    {
        this._screenPlayerName.localPosition = new Vector3(-RotationManager.Instance.uirootWidth * 0.5f, -RotationManager.Instance.uirootHeight * 0.5f, 0.0f);
        for (int i = 0; i < this._userSlot.Count; i++)
        {
            this._userSlot[i].OnOrientationChanged();
        }
    }

    #region WaitRoomUserSlot Class
    /// <summary>
    /// One seat in the room. It holds its widget handles, owning actor, ready flag and state, and
    /// SetState turns the state into widget visibility.
    /// </summary>
    public class WaitRoomUserSlot
    {

        /// <summary>
        /// A slot with an owner is always OWNED. Without an owner it is EMPTY, ON_INVITING or
        /// ON_MATCHING.
        /// </summary>
        public enum WaitRoomUserSlotState
        {
            EMPTY, OWNED, ON_INVITING, ON_MATCHING,
        }
        public int index = 0;
        public GameObject userSlot = null;

        public PlayerActor owner = null;
        /// <summary>
        /// SetSlot stores the outgoing owner here before assigning the new one, so SetOwned can
        /// tell a changed owner apart. It is set equal to owner again once SetState has run.
        /// </summary>
        private PlayerActor prevOwner = null;
        public bool isReady = false;
        WaitRoomUserSlotState _slotState = WaitRoomUserSlotState.EMPTY;
        public WaitRoomUserSlotState slotState { get { return _slotState; } }

        GameArea areaLandscape = null;
        GameArea areaPortrait = null;
        /// <summary>
        /// Picks the spawn area that matches the current screen orientation.
        /// </summary>
        public GameArea slotArea { get { return RotationManager.Instance.isLandscape ? areaLandscape : areaPortrait; } }

        public GameObject objMatching = null;
        public GameObject objBtnMatching = null;
        public GameObject objInviting = null;
        public GameObject objBtnKick = null;
        public GameObject objNameBox = null;

        public GameObject objBtnMatchingCancel = null;
        public GameObject objBtnInviteCancel = null;
        public GameObject objReady = null;
        public GameObject objHost = null;
        public GameObject objBlackListUser = null;
        /// <summary>
        /// Both effects are parented under Scene_Asset. The summon effect is made in the
        /// constructor and shown only while matching. The join effect is created at most once, the
        /// first time the slot receives a new owner.
        /// </summary>
        GameObject summonEffect = null;
        GameObject joinEffect = null;

        GameObject objUserInfoBox = null;
        UILabel labelLevel = null;
        UILabel labelAtkValue = null;
        UILabel labelDefValue = null;

        float checkEmoticonShowTime = 0.0f;
        bool isEmoticonShow = false;
        /// <summary>
        /// Reused buffer handed to the attack and defence label helpers.
        /// </summary>
        StringBuilder _cachedString = new StringBuilder();

        /// <summary>
        /// The slot's widgets live under the child named UserSlot{index+1}; for index 0 that is
        /// UserSlot1. Click handlers for match, cancel and kick are wired here. The constructor
        /// ends with SetSlot(null, true), so a new slot starts unowned in ON_MATCHING until
        /// RefreshSlotOpen sets its real state.
        /// </summary>
        public WaitRoomUserSlot(int inIndex, Transform parent)
        {
            index = inIndex;
            userSlot = parent.Find(string.Format("UserSlot{0}", inIndex + 1)).gameObject;
            objNameBox = userSlot.transform.Find("UserNameBox").gameObject;
            objMatching = userSlot.transform.Find("Matching").gameObject;
            objInviting = userSlot.transform.Find("Inviting").gameObject;
            objBtnMatching = userSlot.transform.Find("BtnMatching").gameObject;
            objBtnKick = userSlot.transform.Find("BtnKick").gameObject;
            objBtnMatchingCancel = objMatching.transform.Find("BtnCancel").gameObject;
            objHost = userSlot.transform.Find("Host").gameObject;
            objReady = userSlot.transform.Find("Ready").gameObject;
            objBlackListUser = userSlot.transform.Find("BlackListUser").gameObject;

            objBtnMatching.transform.Find("BackGround").GetComponent<UIButton>().onClick.Add(new EventDelegate(OnClickMatching));
            objBtnMatchingCancel.transform.Find("BackGround").GetComponent<UIButton>().onClick.Add(new EventDelegate(OnClickCancelMatching));

            objBtnKick.transform.Find("BackGround").GetComponent<UIButton>().onClick.Add(new EventDelegate(OnClickKick));

            var scene = GameObject.Find("Scene_Asset");
            var effectAsset = jRes.LoadData_FX<GameObject>("FX/FX_Prefab/UI/FX_Nest_Waiting01");
            this.summonEffect = NGUITools.AddChild(scene, effectAsset);

            this.objUserInfoBox = this.userSlot.transform.Find("UserInfobox").gameObject;
            this.labelLevel = this.objNameBox.transform.Find("Level").GetComponent<UILabel>();
            this.labelAtkValue = this.objUserInfoBox.transform.Find("AtkValue").GetComponent<UILabel>();
            this.labelDefValue = this.objUserInfoBox.transform.Find("DefValue").GetComponent<UILabel>();

            SetSlot(null, true);
        }

        /// <summary>
        /// Drops the owner and the ready flag. With keepMatching true the state becomes
        /// ON_MATCHING, and otherwise it becomes EMPTY.
        /// </summary>
        private void Reset(bool keepMatching)
        {
            owner = null;
            this._slotState = keepMatching == true ?
                                WaitRoomUserSlotState.ON_MATCHING : // 매칭 대기중 유지
                                WaitRoomUserSlotState.EMPTY;

            isReady = false;
        }
        public void Refresh()
        {
            SetState();
        }
        /// <summary>
        /// A null actor resets the slot and hides the blacklist mark and info box. An actor makes
        /// the slot OWNED, shows the blacklist mark when FriendManager reports the user, and fills
        /// the level, attack and defence.
        /// </summary>
        public void SetSlot(PlayerActor inActor, bool keepMatching = false)
        {
            prevOwner = owner;
            owner = inActor;
            string userName = string.Empty;

            if (owner == null)
            {
                Reset(keepMatching);
                this.objBlackListUser.SetActive(false);
                this.objUserInfoBox.SetActive(false);
            }
            else
            {
                userName = owner.characterData.name;
                _slotState = WaitRoomUserSlotState.OWNED;
                this.objBlackListUser.SetActive(FriendManager.instance.GetIsBlackList(owner.user_guid));

                this.objUserInfoBox.SetActive(true);

                // The level comes from the party member whose slotNum equals this slot's index. If
                // there is none, the level label keeps its previous text.
                NestPartyInfo slotMember = SimulationManager.instance.GetAllPartyMember().Find((x) =>
                {
                    return x.slotNum == this.index;
                });

                if (slotMember != null)
                {
                    this.labelLevel.SetTextByLocalizedString("GameUI_Common_Lv", slotMember.level);
                }

                UIHelper.instance.RefreshTotalAtk(inActor, this.labelAtkValue, null, this._cachedString);
                UIHelper.instance.RefreshTotalDef(inActor, this.labelDefValue, null, this._cachedString);
            }
            // The name label is cleared when the slot has no owner.
            this.objNameBox.transform.Find("UserName").GetComponent<UILabel>().text = userName;

            SetState();
            prevOwner = owner;
        }



        #region 버튼
        /// <summary>
        /// 매칭 버튼
        /// </summary>
        void OnClickMatching()
        {
            // 매칭 요청 = true
            SimulationManager.instance.SendSlotOpen(index, true);
        }
        /// <summary>
        /// Asks the server to close matching on this slot index.
        /// </summary>
        void OnClickCancelMatching()
        {
            // 매칭 요청 = false
            SimulationManager.instance.SendSlotOpen(index, false);
        }
        /// <summary>
        /// Shows a confirmation with the owner's character name filled into the localized text.
        /// </summary>
        void OnClickKick()
        {
            PopupManager.instance.ShowTwobuttonPopup(
                string.Format(TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_Popup_YesNo_BanUser"), owner.GetCharacterName())
                ,
                TableManager.instance.GetStringData("GameUI_Common_Ok"), new EventDelegate.Callback(OnAcceptKick),
                TableManager.instance.GetStringData("GameUI_Common_Cancel"), null);
        }

        /// <summary>
        /// Sends the ban request with the owner's GUID as read when Ok is pressed, together with
        /// this slot's index.
        /// </summary>
        void OnAcceptKick()
        {
            SimulationManager.instance.SendBanUser(owner.GetGUID(), this.index);
        }

        /// <summary>
        /// Owned slots keep their state.
        /// </summary>
        public void OnInvite()
        {
            if (owner != null)
            {
                // 캐릭터가 있으므로 오류
                return;
            }
            _slotState = WaitRoomUserSlotState.ON_INVITING;
            SetState();

        }

        /// <summary>
        /// Like OnInvite, this leaves owned slots unchanged and otherwise switches to matching
        /// visuals.
        /// </summary>
        public void OnMatching()
        {
            if (owner != null)
            {
                // 캐릭터가 있으므로 오류
                return;
            }
            _slotState = WaitRoomUserSlotState.ON_MATCHING;
            SetState();
        }

        /// <summary>
        /// Stores the flag and redraws. Only SetReadyMark reads it for display.
        /// </summary>
        public void OnReady(bool bReady)
        {
            isReady = bReady;
            SetState();
        }

        /// <summary>
        /// Applies the widget set for the current state, then the host and ready marks, which are
        /// evaluated for every state.
        /// </summary>
        void SetState()
        {
            switch (_slotState)
            {
                case WaitRoomUserSlotState.OWNED:
                    SetOwned(); break;
                case WaitRoomUserSlotState.ON_MATCHING:
                    SetOnMatching(); break;
                case WaitRoomUserSlotState.ON_INVITING:
                    SetOnInvite(); break;
                default:
                    SetEmpty(); break;
            }
            SetHostMark();
            SetReadyMark();
        }

        /// <summary>
        /// The crown is shown only when the owner's GUID equals the host GUID, and the comparison
        /// is logged first.
        /// </summary>
        void SetHostMark()
        {
            if (owner == null)
            {
                objHost.SetActive(false);
            }
            else
            {
                GLog.Debug.Log(string.Format("owner[{0}], host[{1}]", owner.GetGUID(), SimulationManager.instance.GetHostGUID()));
                objHost.SetActive(owner.GetGUID() == SimulationManager.instance.GetHostGUID());
            }
        }

        /// <summary>
        /// The host and empty slots never show the ready mark.
        /// </summary>
        void SetReadyMark()
        {
            if (owner == null || owner.GetGUID() == SimulationManager.instance.GetHostGUID())
            {
                objReady.SetActive(false);
            }
            else
            {
                objReady.SetActive(isReady);
            }
        }

        /// <summary>
        /// The matching button only appears on the host, through ShowMatchingButton.
        /// </summary>
        void SetEmpty()
        {
            ShowMatchingButton(true);
            ShowKickButton(false);
            objMatching.SetActive(false);
            objInviting.SetActive(false);
            objNameBox.SetActive(false);
            summonEffect.SetActive(false);
        }
        void SetOwned()
        {
            ShowMatchingButton(false);
            ShowKickButton(true);
            objMatching.SetActive(false);
            objInviting.SetActive(false);
            objNameBox.SetActive(true);
            summonEffect.SetActive(false);

            // A join effect is spawned only when none exists yet and the owner differs from the
            // previous one, so redraws of the same owner do not spawn another.
            if (this.joinEffect == null && this.owner != null && this.prevOwner != this.owner )
            {
                var scene = GameObject.Find("Scene_Asset");
                var effectAsset = jRes.LoadData_FX<GameObject>("FX/FX_Prefab/UI/FX_Nest_Waiting01_Start");
                this.joinEffect = NGUITools.AddChild(scene, effectAsset);
            }
        }
        void SetOnInvite()
        {
            ShowMatchingButton(false);
            ShowKickButton(false);
            objMatching.SetActive(false);
            objInviting.SetActive(true);
            objNameBox.SetActive(false);
            summonEffect.SetActive(false);
        }
        /// <summary>
        /// The cancel button is shown only to the host. The summon effect plays while the slot is
        /// matching.
        /// </summary>
        void SetOnMatching()
        {
            ShowMatchingButton(false);
            ShowKickButton(false);
            objMatching.SetActive(true);
            objBtnMatchingCancel.SetActive(SimulationManager.instance.bHost);
            objInviting.SetActive(false);
            objNameBox.SetActive(false);
            summonEffect.SetActive(true);
        }

        /// <summary>
        /// 킥 버튼 처리
        /// </summary>
        /// <param name="bShow"></param>
        void ShowKickButton(bool bShow)
        {
            // 호스트가 아니면 킥 처리로 처리하지 않는다.
            bool isShow = SimulationManager.instance.bHost ? bShow : false;

            // 방장이 아닌 유저가 방 멤버로 있는 경우 or 캐릭터 창에 진입하지 않은 경우
            if (owner != null)
            {
                // On the host, an owned slot shows a kick button for any character that is not the
                // local player's, whatever bShow was. Non-host clients never show it.
                if (SimulationManager.instance.bHost)
                {
                    isShow = GameManager.instance.playerData.GetCharacterData(owner.GetGUID()) != null ? false : true;
                }
            }
            objBtnKick.SetActive(isShow);
        }

        /// <summary>
        /// 호스트가 아니면 매칭 처리가 되지 않는다.
        /// </summary>
        /// <param name="bShow"></param>
        void ShowMatchingButton(bool bShow)
        {
            // Only the host can open matching, so bShow is overridden to false on other clients.
            bool isShow = bShow;

            if (!SimulationManager.instance.bHost)
            {
                isShow = false;
            }

            objBtnMatching.SetActive(isShow);
        }
        #endregion

        #region UpdateUIPosition
        /// <summary>
        /// An owned slot floats 0.5 units above the actor's head dummy. An empty slot floats 2
        /// units above its spawn area. Both effects stay on the spawn area.
        /// </summary>
        public void UpdateUIPosition()
        {
            if (this.owner != null)
            {
                AttachTarget2Anchor(userSlot.transform, owner.actorController.actorDummyHead, new Vector3(0, 0.5f, 0));
            }
            else
            {
                AttachTarget2Anchor(userSlot.transform, this.slotArea.transform, new Vector3(0, 2.0f, 0));

            }
            summonEffect.transform.position = this.slotArea.transform.position;
            if (this.joinEffect != null)
            {
                this.joinEffect.transform.position = this.slotArea.transform.position;
            }
        }

        /// <summary>
        /// Projects the anchor plus offset through the Screen3D/Camera3D camera into pixels, then
        /// multiplies x and y by the rotation manager's ratios to get local UI coordinates under
        /// the bottom-left-origin parent. Without that camera the position stays zero and the
        /// target sits at the origin.
        /// </summary>
        void AttachTarget2Anchor(Transform target, Transform anchor, Vector3 offset)
        {
            Vector3 ScreenPos = Vector3.zero;

            GameObject obj = GameObject.Find("Screen3D/Camera3D");
            if (null != obj)
            {
                Camera cam = obj.GetComponent<Camera>();
                ScreenPos = cam.WorldToScreenPoint(anchor.position + offset);
            }

            ScreenPos.x = ScreenPos.x * RotationManager.Instance.widthRatio;
            ScreenPos.y = ScreenPos.y * RotationManager.Instance.heightRatio;
            ScreenPos.z = 0;
            target.localPosition = new Vector3(ScreenPos.x, ScreenPos.y);
        }
        #endregion

        #region 회전
        /// <summary>
        /// Snaps the owner's actor to the new orientation's area and updates its target position
        /// and rotation as well, then places the info box at the fixed offset for landscape or
        /// portrait.
        /// </summary>
        public void OnOrientationChanged()
        {
            if (this.owner != null)
            {
                this.owner.transform.position = this.slotArea.transform.position;
                this.owner.transform.rotation = this.slotArea.transform.rotation;
                this.owner.targetPosition = slotArea.transform.position;
                this.owner.targetRotation = slotArea.transform.rotation;
            }

            if (RotationManager.Instance.isLandscape)
            {
                this.objUserInfoBox.transform.localPosition = new Vector3(105f, -14f);
            }
            else
            {
                this.objUserInfoBox.transform.localPosition = new Vector3(0, -250f);
            }
        }
        #endregion
        /// <summary>
        /// Called once from Awake with the two areas found for this slot index.
        /// </summary>
        public void SetSpwanTrigger(GameArea landscape, GameArea portrait)
        {
            this.areaLandscape = landscape;
            this.areaPortrait = portrait;
        }
    }
    #endregion
}
