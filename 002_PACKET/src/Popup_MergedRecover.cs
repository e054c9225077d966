/*
 * Runs one popup that, depending on a RECOVER_POPUP_TYPE, shows one of several child panels
 * offering to revive the whole party or one character, watch, retry or retire. Awake finds the
 * panels under this transform, attaches a SubPopup_RecoverBase to each and caches the revive costs
 * from GeneralSetting. Init then clears the handlers on every panel, wires the buttons and numbers
 * of the chosen panel, and shows that panel and its parent. A revive button checks the player's
 * items or cash, asks for confirmation, and sends SendQuestRevival; the response handler applies
 * the packet and restores actors in the scene through DoRevival or RecoverActor. Every path that
 * closes the popup goes through ForceClose, which resumes the timer if Init paused it and dequeues
 * the popup.
 */
using System.Collections.Generic;
using UnityEngine;
using Valtevik.GameInput;

[PopupPrefab(PopupPrefabPath.M4_UI__WindowUI__WindowRecover)]
public class Popup_MergedRecover : BasePopup
{
    /// <summary>
    /// Panel objects indexed by the integer value of RECOVER_POPUP_TYPE; Awake sizes this to 8, so
    /// every type used as an index must have a value below 8.
    /// </summary>
    private GameObject[] popupObj;
    /// <summary>
    /// Maps each popup type to the container its panel sits under; several types share one
    /// container, so the same GameObject is stored under more than one key.
    /// </summary>
    private Dictionary<RECOVER_POPUP_TYPE, GameObject> popupParent = new Dictionary<RECOVER_POPUP_TYPE, GameObject>();
    /// <summary>
    /// Button and number handlers, parallel to popupObj and indexed the same way.
    /// </summary>
    private SubPopup_RecoverBase[] popupComponents;

    /// <summary>
    /// Diamond cost of a party-wide revive: the per-character revive_dia multiplied by the party
    /// size read in Awake.
    /// </summary>
    private int revive_all_dia;

    /// <summary>
    /// Item id, required count (per-character revive_count times party size) and localized item
    /// name for a party-wide item revive.
    /// </summary>
    private int revive_all_item;
    private int revive_all_count;
    private string revive_all_item_name;

    /// <summary>
    /// Diamond cost of reviving one character; unlike revive_all_dia it is not scaled by party
    /// size.
    /// </summary>
    private int revive_crew_dia;

    /// <summary>
    /// Item id, count and name for a single-character revive; same table settings as the party
    /// values, but unscaled.
    /// </summary>
    private int revive_crew_item;
    private int revive_crew_count;
    private string revive_crew_item_name;

    /// <summary>
    /// Party position of the character targeted by a single revive. Only the FOR_STAGE_ONE branch
    /// of Init sets it, yet both revival response handlers read it, so for other popup types it
    /// holds its previous value, starting at 0.
    /// </summary>
    private int choicedActor = 0;
    /// <summary>
    /// Set when Init pauses TimerManager, so that ForceClose knows to resume it.
    /// </summary>
    private bool isTimePaused;

    /// <summary>
    /// Static, so it outlives any one popup instance. When true, Init turns a FOR_STAGE_ALL request
    /// into the retire-only FOR_DARKLAIR panel.
    /// </summary>
    public static bool isEnterByTutorial = false;

    public Popup_MergedRecover()
    {

    }

    /// <summary>
    /// Init indexes popupComponents and the cost fields without checks, so Awake must have run and
    /// filled all eight slots before Init is called.
    /// </summary>
    void Awake()
    {
        popupObj = new GameObject[8];
        popupComponents = new SubPopup_RecoverBase[8];

        // Containers are toggled as a group by SetDeactiveAll and SetActivePopup: both nest types
        // use PopNest, the three stage types use PopStage, and darklair and PvP use PopDarkRair.
        popupParent.Add(RECOVER_POPUP_TYPE.FOR_NEST_IMPOSSIBLE, transform.Find("PopNest").gameObject);
        popupParent.Add(RECOVER_POPUP_TYPE.FOR_NEST_POSSIBLE, transform.Find("PopNest").gameObject);
        popupParent.Add(RECOVER_POPUP_TYPE.FOR_STAGE_ALL, transform.Find("PopStage").gameObject);
        popupParent.Add(RECOVER_POPUP_TYPE.FOR_STAGE_ONE, transform.Find("PopStage").gameObject);
        popupParent.Add(RECOVER_POPUP_TYPE.FOR_STAGE_CHAPTER_NEST, transform.Find("PopStage").gameObject);
        popupParent.Add(RECOVER_POPUP_TYPE.FOR_PROMOTION, transform.Find("PopPromotion").gameObject);
        popupParent.Add(RECOVER_POPUP_TYPE.FOR_DARKLAIR, transform.Find("PopDarkRair").gameObject);
        popupParent.Add(RECOVER_POPUP_TYPE.FOR_USER_PVP, transform.Find("PopDarkRair").gameObject);

        // FOR_DARKLAIR and FOR_USER_PVP both point at the same PopDarkRair/Impossible object, so
        // either type shows the same panel.
        popupObj[(int)RECOVER_POPUP_TYPE.FOR_NEST_POSSIBLE] = transform.Find("PopNest/Possibility").gameObject;
        popupObj[(int)RECOVER_POPUP_TYPE.FOR_NEST_IMPOSSIBLE] = transform.Find("PopNest/Impossible").gameObject;
        popupObj[(int)RECOVER_POPUP_TYPE.FOR_STAGE_ALL] = transform.Find("PopStage/AllRecover").gameObject;
        popupObj[(int)RECOVER_POPUP_TYPE.FOR_STAGE_ONE] = transform.Find("PopStage/Recover").gameObject;
        popupObj[(int)RECOVER_POPUP_TYPE.FOR_STAGE_CHAPTER_NEST] = transform.Find("PopStage/ChapterRecover").gameObject;
        popupObj[(int)RECOVER_POPUP_TYPE.FOR_PROMOTION] = transform.Find("PopPromotion/Impossible").gameObject;
        popupObj[(int)RECOVER_POPUP_TYPE.FOR_DARKLAIR] = transform.Find("PopDarkRair/Impossible").gameObject;
        popupObj[(int)RECOVER_POPUP_TYPE.FOR_USER_PVP] = transform.Find("PopDarkRair/Impossible").gameObject;

        // Handlers are attached at runtime; each slot keeps a reference to the component added for
        // it.
        popupComponents[(int)RECOVER_POPUP_TYPE.FOR_NEST_POSSIBLE] = popupObj[(int)RECOVER_POPUP_TYPE.FOR_NEST_POSSIBLE].AddComponent<SubPopup_RecoverBase>();
        popupComponents[(int)RECOVER_POPUP_TYPE.FOR_NEST_IMPOSSIBLE] = popupObj[(int)RECOVER_POPUP_TYPE.FOR_NEST_IMPOSSIBLE].AddComponent<SubPopup_RecoverBase>();
        popupComponents[(int)RECOVER_POPUP_TYPE.FOR_STAGE_ALL] = popupObj[(int)RECOVER_POPUP_TYPE.FOR_STAGE_ALL].AddComponent<SubPopup_RecoverBase>();
        popupComponents[(int)RECOVER_POPUP_TYPE.FOR_STAGE_ONE] = popupObj[(int)RECOVER_POPUP_TYPE.FOR_STAGE_ONE].AddComponent<SubPopup_RecoverBase>();
        popupComponents[(int)RECOVER_POPUP_TYPE.FOR_STAGE_CHAPTER_NEST] = popupObj[(int)RECOVER_POPUP_TYPE.FOR_STAGE_CHAPTER_NEST].AddComponent<SubPopup_RecoverBase>();
        popupComponents[(int)RECOVER_POPUP_TYPE.FOR_PROMOTION] = popupObj[(int)RECOVER_POPUP_TYPE.FOR_PROMOTION].AddComponent<SubPopup_RecoverBase>();
        popupComponents[(int)RECOVER_POPUP_TYPE.FOR_DARKLAIR] = popupObj[(int)RECOVER_POPUP_TYPE.FOR_DARKLAIR].AddComponent<SubPopup_RecoverBase>();
        popupComponents[(int)RECOVER_POPUP_TYPE.FOR_USER_PVP] = popupObj[(int)RECOVER_POPUP_TYPE.FOR_USER_PVP].AddComponent<SubPopup_RecoverBase>();

        // Party size is read once here. The party-wide costs scale with it and are not recomputed
        // later; for example, revive_count 1 with a party of 4 gives revive_all_count 4.
        int partyCount = GameManager.instance.questManager.
            GetSelectedPartyCharacter(WindowTeam.TeamSelectType.NOMAL).Count;

        revive_all_item = TableManager.instance.GetTable<GeneralSetting>().revive_item;
        revive_all_count = TableManager.instance.GetTable<GeneralSetting>().revive_count * partyCount;
        revive_all_item_name = TableManager.instance.GetItemStringData(TableManager.instance.GetTable<ItemTableList>().GetEtcItem(revive_all_item).nameStringID);
        revive_all_dia = TableManager.instance.GetTable<GeneralSetting>().revive_dia * partyCount;

        // Same GeneralSetting values as the party-wide block, but left unmultiplied for a
        // single-character revive.
        revive_crew_item = TableManager.instance.GetTable<GeneralSetting>().revive_item;
        revive_crew_count = TableManager.instance.GetTable<GeneralSetting>().revive_count;
        revive_crew_item_name = TableManager.instance.GetItemStringData(TableManager.instance.GetTable<ItemTableList>().GetEtcItem(revive_crew_item).nameStringID);
        revive_crew_dia = TableManager.instance.GetTable<GeneralSetting>().revive_dia;
    }

    /// <summary>
    /// 특정 캐릭터의 이름을 호출한다.
    /// </summary>
    private string GetClassNameOfChoiceActor(int actorIndex)
    {
        // Follows party position to GUID, to the ally PlayerActor in the scene, to that actor's
        // CharacterData. Returns "Unknown" when no CharacterData is found.
        CharacterKeyType targetGuid = GameManager.instance.playerData.GetGuidByPartyPosition(actorIndex);
        PlayerActor targetActor = GameManager.instance.currentGameModeController.teamManager.GetPlayerActor((int)TeamID.ALLY, targetGuid);
        CharacterData targetCharacterData = GameManager.instance.playerData.GetCharacterData(targetActor.GetGUID());

        if (targetCharacterData != null)
        {
            return TableManager.instance.GetStringData(targetCharacterData.className);
        }

        return "Unknown";
    }

    public override void Init(object init)
    {
        // The init argument must be a RecoverPopupParam; any other type makes this cast throw.
        RecoverPopupParam param = (RecoverPopupParam)init;
        // Hides every container and panel first, so that only the panel activated at the end of
        // Init is visible.
        SetDeactiveAll();

        // 초기화
        popupComponents[(int)RECOVER_POPUP_TYPE.FOR_NEST_POSSIBLE].SetupHandler(null, null, null, null, null);
        // Together with the line above, this empties all five callbacks on every panel, so a panel
        // left over from an earlier Init keeps no old button handler. Across the calls below, the
        // five slots are used in the same order: recover, cancel, watch, retry, retire.
        popupComponents[(int)RECOVER_POPUP_TYPE.FOR_NEST_IMPOSSIBLE].SetupHandler(null, null, null, null, null);
        popupComponents[(int)RECOVER_POPUP_TYPE.FOR_STAGE_ALL].SetupHandler(null, null, null, null, null);
        popupComponents[(int)RECOVER_POPUP_TYPE.FOR_STAGE_ONE].SetupHandler(null, null, null, null, null);
        popupComponents[(int)RECOVER_POPUP_TYPE.FOR_STAGE_CHAPTER_NEST].SetupHandler(null, null, null, null, null);
        popupComponents[(int)RECOVER_POPUP_TYPE.FOR_PROMOTION].SetupHandler(null, null, null, null, null);
        popupComponents[(int)RECOVER_POPUP_TYPE.FOR_DARKLAIR].SetupHandler(null, null, null, null, null);
        popupComponents[(int)RECOVER_POPUP_TYPE.FOR_USER_PVP].SetupHandler(null, null, null, null, null);

        // SetNumbers always takes eight ints in the order these calls pass them: AP, item count,
        // cash, revivals left, revival count, required AP, diamond cost and item cost. Zero fills
        // each slot the panel does not use.
        switch (param.popupType)
        {
            case RECOVER_POPUP_TYPE.FOR_NEST_POSSIBLE:
                {
                    // Ghost mode is turned on for both nest panels. OnReciveRevival turns it off
                    // after a successful revival.
                    MissionClearQuestHud.instance.SetGhostMode(true);
                    popupComponents[(int)RECOVER_POPUP_TYPE.FOR_NEST_POSSIBLE].SetupHandler(OnClickRecoverNest, null, OnClickWatch, null, OnClickRetire);
                    // The displayed diamond cost comes from GetRecoverDiaCount, which grows with
                    // the number of nest revivals already used.
                    popupComponents[(int)RECOVER_POPUP_TYPE.FOR_NEST_POSSIBLE].SetNumbers(0, 0, GetMyCash(), QuestManager.instance.missionRevivalCountLeft, QuestManager.instance.missionRevivalCount, 0, GetRecoverDiaCount(), 0);
                }
                break;

            case RECOVER_POPUP_TYPE.FOR_NEST_IMPOSSIBLE:
                {
                    MissionClearQuestHud.instance.SetGhostMode(true);
                    popupComponents[(int)RECOVER_POPUP_TYPE.FOR_NEST_IMPOSSIBLE].SetupHandler(null, null, OnClickWatch, null, OnClickRetire);
                    popupComponents[(int)RECOVER_POPUP_TYPE.FOR_NEST_IMPOSSIBLE].SetNumbers(0, 0, GetMyCash(), QuestManager.instance.missionRevivalCountLeft, QuestManager.instance.missionRevivalCount, 0, 0, 0);
                }
                break;

            case RECOVER_POPUP_TYPE.FOR_STAGE_ALL:
                {
                    // Changing param.popupType here also redirects the SetMyInfoPosition and
                    // SetActivePopup calls at the end of Init, so a tutorial entry shows the
                    // darklair panel with only an unconfirmed retire.
                    if (isEnterByTutorial)
                    {
                        param.popupType = RECOVER_POPUP_TYPE.FOR_DARKLAIR;
                        popupComponents[(int)RECOVER_POPUP_TYPE.FOR_DARKLAIR].SetupHandler(null, null, null, null, DoRetire);
                        popupComponents[(int)RECOVER_POPUP_TYPE.FOR_DARKLAIR].SetNumbers(0, 0, 0, 0, 0, 0, 0, 0);
                    }
                    else
                    {
                        // Offers a party revive by diamonds or item, plus retry and retire, and
                        // shows current AP against the quest's required AP.
                        popupComponents[(int)RECOVER_POPUP_TYPE.FOR_STAGE_ALL].SetupHandler(OnClickRecoverStage, null, null, OnClickRetry, OnClickRetire);
                        popupComponents[(int)RECOVER_POPUP_TYPE.FOR_STAGE_ALL].SetNumbers(GetMyAp(), GetMyItemAll(), GetMyCash(), 0, 0, GetRequireAp(), revive_all_dia, revive_all_count);
                    }
                }
                break;

            case RECOVER_POPUP_TYPE.FOR_STAGE_ONE:
                {
                    // Freezes the game timer while a single character is being revived; ForceClose
                    // resumes it because isTimePaused is set.
                    isTimePaused = true;
                    TimerManager.instance.pauseTime = true;

                    choicedActor = param.choicedActor;
                    string className = GetClassNameOfChoiceActor(this.choicedActor);

                    // The title and question labels use localized format keys with the chosen
                    // character's class name inserted.
                    popupObj[(int)RECOVER_POPUP_TYPE.FOR_STAGE_ONE].transform.Find("BackGround/TopMsg").GetComponent<UILabel>().SetTextByLocalizedString("GameUI_Recover_Character_Title", className);
                    popupObj[(int)RECOVER_POPUP_TYPE.FOR_STAGE_ONE].transform.Find("RecoverBox/Msgbox/AskLabel").GetComponent<UILabel>().SetTextByLocalizedString("GameUI_Recover_Character_Ask_Msg", className);
                    popupComponents[(int)RECOVER_POPUP_TYPE.FOR_STAGE_ONE].SetupHandler(OnClickRecoverStageOne, OnClickCancel, null, null, null);
                    popupComponents[(int)RECOVER_POPUP_TYPE.FOR_STAGE_ONE].SetNumbers(GetMyAp(), GetMyItemOne(), GetMyCash(), 0, 0, 0, revive_crew_dia, revive_crew_count);
                }
                break;

            case RECOVER_POPUP_TYPE.FOR_STAGE_CHAPTER_NEST:
                {
                    // Same party revive as FOR_STAGE_ALL, but with no retry button and AP shown as
                    // 0.
                    popupComponents[(int)RECOVER_POPUP_TYPE.FOR_STAGE_CHAPTER_NEST].SetupHandler(OnClickRecoverStage, null, null, null, OnClickRetire);
                    popupComponents[(int)RECOVER_POPUP_TYPE.FOR_STAGE_CHAPTER_NEST].SetNumbers(0, GetMyItemAll(), GetMyCash(), 0, 0, 0, revive_all_dia, revive_all_count);
                }
                break;

            case RECOVER_POPUP_TYPE.FOR_PROMOTION:
                {
                    // Retry or retire only; the panel shows only the required AP.
                    popupComponents[(int)RECOVER_POPUP_TYPE.FOR_PROMOTION].SetupHandler(null, null, null, OnClickRetry, OnClickRetire);
                    popupComponents[(int)RECOVER_POPUP_TYPE.FOR_PROMOTION].SetNumbers(0, 0, 0, 0, 0, GetRequireAp(), 0, 0);
                }
                break;

            case RECOVER_POPUP_TYPE.FOR_DARKLAIR:
                {
                    // Retire calls DoRetire directly, with no confirmation dialog; FOR_USER_PVP
                    // below does the same.
                    popupComponents[(int)RECOVER_POPUP_TYPE.FOR_DARKLAIR].SetupHandler(null, null, null, null, DoRetire);
                    popupComponents[(int)RECOVER_POPUP_TYPE.FOR_DARKLAIR].SetNumbers(0, 0, 0, 0, 0, 0, 0, 0);
                }
                break;

            case RECOVER_POPUP_TYPE.FOR_USER_PVP:
                {
                    popupComponents[(int)RECOVER_POPUP_TYPE.FOR_USER_PVP].SetupHandler(null, null, null, null, DoRetire);
                    popupComponents[(int)RECOVER_POPUP_TYPE.FOR_USER_PVP].SetNumbers(0, 0, 0, 0, 0, 0, 0, 0);
                }
                break;
        }

        // 특정 팝업 높이 조절
        popupComponents[(int)param.popupType].SetMyInfoPosition();
        // Shows the parent container first, then the panel itself.
        SetActivePopup(param.popupType);
    }

    private int GetRequireAp()
    {
        return QuestManager.instance.processQuestInfo.requireAP;
    }

    private int GetMyAp()
    {
        return GameManager.instance.playerData.adventurePoint;
    }

    private int GetMyCash()
    {
        return GameManager.instance.playerData.cash;
    }

    /// <summary>
    /// Returns 0 when the player holds no ItemData for the crew revive item.
    /// </summary>
    private int GetMyItemOne()
    {
        int itemCount = 0;
        ItemData itemData = GameManager.instance.playerData.GetEtcItemData(revive_crew_item);
        if (itemData != null)
            itemCount = itemData.itemCount;
        return itemCount;
    }

    /// <summary>
    /// Same as GetMyItemOne, but for revive_all_item. Both ids come from the same revive_item
    /// setting, so the two results currently match.
    /// </summary>
    private int GetMyItemAll()
    {
        int itemCount = 0;
        ItemData itemData = GameManager.instance.playerData.GetEtcItemData(revive_all_item);
        if (itemData != null)
            itemCount = itemData.itemCount;
        return itemCount;
    }

    /// <summary>
    /// 부모도 검사하여서 popupObj 를 SetActive(false) 해준다.
    /// </summary>
    public void SetDeactiveAll()
    {
        // Shared containers are visited once per key; setting one inactive again has no further
        // effect.
        foreach (KeyValuePair<RECOVER_POPUP_TYPE, GameObject> item in popupParent)
        {
            item.Value.SetActive(false);
        }

        // Expects every slot to have been filled in Awake.
        for (int index = 0; index < popupObj.Length; ++index)
        {
            popupObj[index].SetActive(false);
        }
    }

    /// <summary>
    /// 부모도 검사하여서 popupObj 를 SetActive(true) 해준다.
    /// </summary>
    /// <param name="eType"></param>
    private void SetActivePopup(RECOVER_POPUP_TYPE eType)
    {
        // The guard skips parent activation for a type that has no container entry.
        if (popupParent.ContainsKey(eType))
        {
            popupParent[eType].SetActive(true);
        }

        popupObj[(int)eType].SetActive(true);
    }

    /// <summary>
    /// Only resets the HUD's ignore-restart flag. Resuming the timer and dequeuing happen in
    /// ForceClose instead.
    /// </summary>
    public override void Close()
    {
        MissionClearQuestHud.instance.SetIgnoreRestartUI(false);
    }

    /// <summary>
    /// Every button path that ends the popup comes through here. The timer is resumed only if this
    /// popup paused it.
    /// </summary>
    public void ForceClose()
    {
        if (isTimePaused)
        {
            TimerManager.instance.pauseTime = false;
        }
        PopupManager.instance.Dequeue();
    }

    private void OnClickCancel()
    {
        ForceClose();
    }

    /// <summary>
    /// Recover types other than DIA and ITEM_1 are ignored, and the popup stays open.
    /// </summary>
    private void OnClickRecoverStage(RECOVER_TYPE recoverType)
    {
        switch (recoverType)
        {
            case RECOVER_TYPE.DIA:
                RecoverDia();
                break;
            case RECOVER_TYPE.ITEM_1:
                RecoverItem();
                break;
        }
    }

    private void OnClickRecoverStageOne(RECOVER_TYPE recoverType)
    {
        switch (recoverType)
        {
            case RECOVER_TYPE.DIA:
                RecoverDiaOne();
                break;
            case RECOVER_TYPE.ITEM_1:
                RecoverItemOne();
                break;
        }
    }

    /// <summary>
    /// The recover type is ignored: a nest revive is always paid in diamonds.
    /// </summary>
    private void OnClickRecoverNest(RECOVER_TYPE recoverType)
    {
        RecoverDiaNest();
    }

    /// <summary>
    /// With an active quest, the player must hold at least revive_all_count of the item. Too few
    /// shows a notice; otherwise a confirmation dialog's OK sends a party revival with the item
    /// flag true, answered by OnReciveRevival. With no quest info, the party is revived locally
    /// through DoRevival and no request is sent.
    /// </summary>
    private void RecoverItem()
    {
        if (QuestManager.instance.processQuestInfo != null)
        {
            ItemData itemData = GameManager.instance.playerData.GetEtcItemData(revive_all_item);
            int count = (itemData == null) ? 0 : itemData.itemCount;
            if (count < revive_all_count)
            {
                var message = string.Format(TableManager.instance.GetStringData("GameUI_Popup_Toast_NotEnoughItem2"), revive_all_item_name);
                PopupManager.instance.ShowOnebuttonPopup(string.Empty,
                                                         message,
                                                         TableManager.instance.GetStringData("GameUI_Common_Ok"), null);
            }
            else
            {
                // Quest id, chapter id and quest key are read when OK is pressed, not when the
                // dialog opens.
                EventDelegate.Callback ok = new EventDelegate.Callback(() =>
                {
                    int questId = QuestManager.instance.processQuestInfo.questID;
                    int chapterId = QuestManager.instance.processQuestInfo.chapterID;
                    string extQuestKey = QuestManager.instance.questKey;
                    MetaNetworkManager.SendQuestRevival(OnReciveRevival, chapterId, questId, extQuestKey, MetaNetworkManager.E_REVIVE_TYPE.party, true);
                });
                PopupManager.instance.ShowTwobuttonPopup(string.Format(
                    TableManager.instance.GetStringData("GameUI_Popup_YesNo_ConfirmRevive"),
                    revive_all_item_name,
                    revive_all_count),
                    TableManager.instance.GetStringData("GameUI_Common_Ok"),
                    ok,
                    TableManager.instance.GetStringData("GameUI_Common_Cancel"),
                    null);
            }
        }
        else
        {
            DoRevival(false);
        }
    }

    /// <summary>
    /// Single-character version of RecoverItem: it sends E_REVIVE_TYPE.one, handles the reply in
    /// OnReciveRevivalOne, and with no quest info simply closes the popup.
    /// </summary>
    private void RecoverItemOne()
    {
        if (QuestManager.instance.processQuestInfo != null)
        {
            ItemData itemData = GameManager.instance.playerData.GetEtcItemData(revive_crew_item);
            int count = (itemData == null) ? 0 : itemData.itemCount;
            if (count < revive_crew_count)
            {
                var message = string.Format(TableManager.instance.GetStringData("GameUI_Popup_Toast_NotEnoughItem2"), revive_crew_item_name);
                PopupManager.instance.ShowOnebuttonPopup(string.Empty,
                                                         message,
                                                         TableManager.instance.GetStringData("GameUI_Common_Ok"), null);
            }
            else
            {
                EventDelegate.Callback ok = new EventDelegate.Callback(() =>
                {
                    int questId = QuestManager.instance.processQuestInfo.questID;
                    int chapterId = QuestManager.instance.processQuestInfo.chapterID;
                    string extQuestKey = QuestManager.instance.questKey;
                    MetaNetworkManager.SendQuestRevival(OnReciveRevivalOne, chapterId, questId, extQuestKey, MetaNetworkManager.E_REVIVE_TYPE.one, true);
                });
                PopupManager.instance.ShowTwobuttonPopup(string.Format(
                    TableManager.instance.GetStringData("GameUI_Popup_YesNo_ConfirmRevive"),
                    revive_crew_item_name,
                    revive_crew_count),
                    TableManager.instance.GetStringData("GameUI_Common_Ok"),
                    ok,
                    TableManager.instance.GetStringData("GameUI_Common_Cancel"),
                    null);
            }
        }
        else
        {
            OnClickCancel();
        }
    }

    /// <summary>
    /// Compares cash with revive_crew_dia. The last argument to SendQuestRevival is false, which
    /// marks a diamond payment rather than an item payment.
    /// </summary>
    private void RecoverDiaOne()
    {
        if (QuestManager.instance.processQuestInfo != null)
        {
            int count = revive_crew_dia;
            if (GameManager.instance.playerData.cash < count)
            {
                PopupManager.instance.ShowOnebuttonPopupLocalized(string.Empty, "GameUI_Popup_Toast_NotEnoughDia", "GameUI_Common_Ok", null);
            }
            else
            {
                EventDelegate.Callback ok = new EventDelegate.Callback(() =>
                {
                    int questId = QuestManager.instance.processQuestInfo.questID;
                    int chapterId = QuestManager.instance.processQuestInfo.chapterID;
                    string extQuestKey = QuestManager.instance.questKey;
                    MetaNetworkManager.SendQuestRevival(OnReciveRevivalOne, chapterId, questId, extQuestKey, MetaNetworkManager.E_REVIVE_TYPE.one, false);
                });
                PopupManager.instance.ShowTwobuttonPopup(string.Format(
                    TableManager.instance.GetStringData("GameUI_Popup_YesNo_ConfirmRevive"),
                    TableManager.instance.GetStringData("dia"),
                    revive_crew_dia),
                    TableManager.instance.GetStringData("GameUI_Common_Ok"),
                    ok,
                    TableManager.instance.GetStringData("GameUI_Common_Cancel"),
                    null);
            }
        }
        else
        {
            OnClickCancel();
        }
    }

    /// <summary>
    /// Party-wide diamond revive: checks cash against revive_all_dia and falls back to a local
    /// DoRevival when there is no active quest.
    /// </summary>
    private void RecoverDia()
    {
        if (QuestManager.instance.processQuestInfo != null)
        {
            int count = revive_all_dia;
            if (GameManager.instance.playerData.cash < count)
            {
                PopupManager.instance.ShowOnebuttonPopupLocalized(string.Empty, "GameUI_Popup_Toast_NotEnoughDia", "GameUI_Common_Ok", null);
            }
            else
            {
                EventDelegate.Callback ok = new EventDelegate.Callback(() =>
                {
                    int questId = QuestManager.instance.processQuestInfo.questID;
                    int chapterId = QuestManager.instance.processQuestInfo.chapterID;
                    string extQuestKey = QuestManager.instance.questKey;
                    MetaNetworkManager.SendQuestRevival(OnReciveRevival, chapterId, questId, extQuestKey, MetaNetworkManager.E_REVIVE_TYPE.party, false);
                });
                PopupManager.instance.ShowTwobuttonPopup(string.Format(
                    TableManager.instance.GetStringData("GameUI_Popup_YesNo_ConfirmRevive"),
                    TableManager.instance.GetStringData("dia"),
                    revive_all_dia),
                    TableManager.instance.GetStringData("GameUI_Common_Ok"),
                    ok,
                    TableManager.instance.GetStringData("GameUI_Common_Cancel"),
                    null);
            }
        }
        else
        {
            DoRevival(false);
        }
    }

    private void RecoverDiaNest()
    {
        if (QuestManager.instance.processQuestInfo != null)
        {
            // The base nest cost is used outside simulation mode; in simulation mode the
            // escalating GetRecoverDiaCount value is used instead.
            int count = TableManager.instance.GetTable<GeneralSetting>().nest_recover_count;

            if (GameTestProperty.bSimulationMode)
                count = GetRecoverDiaCount();

            if (GameManager.instance.playerData.cash < count)
            {
                PopupManager.instance.ShowOnebuttonPopupLocalized(string.Empty, "GameUI_Popup_Toast_NotEnoughDia", "GameUI_Common_Ok", null);
            }
            else
            {
                EventDelegate.Callback ok = new EventDelegate.Callback(() =>
                {
                    int questId = QuestManager.instance.processQuestInfo.questID;
                    int chapterId = QuestManager.instance.processQuestInfo.chapterID;
                    string extQuestKey = QuestManager.instance.questKey;
                    // Uses the nest revive type; the response goes through the same
                    // OnReciveRevival as a party revive.
                    MetaNetworkManager.SendQuestRevival(OnReciveRevival, chapterId, questId, extQuestKey, MetaNetworkManager.E_REVIVE_TYPE.nest, false);
                });
                PopupManager.instance.ShowTwobuttonPopup(string.Format(
                    TableManager.instance.GetStringData("GameUI_Popup_YesNo_ConfirmRevive"),
                    TableManager.instance.GetStringData("dia"),
                    count),
                    TableManager.instance.GetStringData("GameUI_Common_Ok"),
                    ok,
                    TableManager.instance.GetStringData("GameUI_Common_Cancel"),
                    null);
            }
        }
        else
        {
            DoRevival(false);
        }
    }

    /// <summary>
    /// Starts from nest_recover_count and applies the multiply-and-add step once for each revival
    /// past the threshold. Example: base 10, applyterms 2, magnification 1.5, sum 5. With
    /// nestRevivalCount 2, the loop runs 2+1-2 = 1 time, giving floor(15)+5 = 20. With
    /// nestRevivalCount 3, it runs twice: 20, then floor(30)+5 = 35. When the loop count is 0 or
    /// less, the base is returned.
    /// </summary>
    private int GetRecoverDiaCount()
    {
        int count = TableManager.instance.GetTable<GeneralSetting>().nest_recover_count;
        int nestRecoverTimes = QuestManager.instance.nestRevivalCount + 1 - TableManager.instance.GetTable<GeneralSetting>().nest_recover_addcount_applyterms;
        if (nestRecoverTimes > 0)
        {
            for (int index = 0; index < nestRecoverTimes; ++index)
                count = Mathf.FloorToInt(count * TableManager.instance.GetTable<GeneralSetting>().nest_recover_addcount_magnification)
                        + TableManager.instance.GetTable<GeneralSetting>().nest_recover_addcount_sum;
        }

        return count;
    }

    private void OnReciveRevival(object req, ApiClient client)
    {
        // The loading indicator is cleared before checking for errors, so it is removed on both
        // success and failure.
        MetaNetworkManager.Log(client.debugLogString);
        Overlay.instance.DeactivateLoadingIndicatorReq(req);

        PktQuestRevival pkt = (PktQuestRevival)req;
        if (pkt.IsError() == false)
        {
            // Stores the server's revive count, which GetRecoverDiaCount reads for the next nest
            // price.
            QuestManager.instance.SetNestRevivalCount(pkt.response.ReviveCount);

            // Snapshots cash before applying the response. If cash is unchanged afterwards, the
            // revive was paid with an item, so DoRevival gets true and the REVIVE_01 animation
            // plays.
            int prevCash = GameManager.instance.playerData.cash;
            pkt.ApplyPacketResponse();

            // Clears the special-action state on the actor at choicedActor before the revival
            // runs.
            CharacterKeyType targetGuid = GameManager.instance.playerData.GetGuidByPartyPosition(choicedActor);
            PlayerActor targetActor = GameManager.instance.currentGameModeController.teamManager.GetPlayerActor((int)TeamID.ALLY, targetGuid);
            targetActor.SetPlayingSpecialAction(false);

            // DoRevival closes the popup and records the revival.
            DoRevival((prevCash == GameManager.instance.playerData.cash));
            MissionClearQuestHud.instance.SetGhostMode(false);
        }
        else
        {
            // On a server error, shows a notice and closes the popup without reviving anyone.
            PopupManager.instance.ShowOnebuttonPopupLocalized(string.Empty, "GameUI_Popup_Cannot_Revive_Error", "GameUI_Common_Ok", null);
            ForceClose();
        }
    }

    private void OnReciveRevivalOne(object req, ApiClient client)
    {
        MetaNetworkManager.Log(client.debugLogString);
        Overlay.instance.DeactivateLoadingIndicatorReq(req);

        PktQuestRevival pkt = (PktQuestRevival)req;
        if (pkt.IsError() == false)
        {
            // Same cash comparison as in OnReciveRevival to tell an item payment from a diamond
            // payment. No nest revive count is stored on this path.
            int prevCash = GameManager.instance.playerData.cash;
            pkt.ApplyPacketResponse();

            CharacterKeyType targetGuid = GameManager.instance.playerData.GetGuidByPartyPosition(choicedActor);
            PlayerActor targetActor = GameManager.instance.currentGameModeController.teamManager.GetPlayerActor((int)TeamID.ALLY, targetGuid);
            targetActor.SetPlayingSpecialAction(false);

            // Revives only the chosen character.
            RecoverActor(choicedActor, (prevCash == GameManager.instance.playerData.cash), true);
        }
        else
        {
            PopupManager.instance.ShowOnebuttonPopupLocalized(string.Empty, "GameUI_Popup_Cannot_Revive_Error", "GameUI_Common_Ok", null);
            OnClickCancel();
            // The early return skips the analysis event and the second close below, since
            // OnClickCancel has already closed the popup.
            return;
        }

        MissionClearQuestModeController missionClearQuestMC = GameManager.instance.currentGameModeController as MissionClearQuestModeController;
        if (missionClearQuestMC != null)
        {
            // Records one Revive_Character event only when the current mode is a
            // MissionClearQuestModeController.
            missionClearQuestMC.actionAnalysisManager.OnEvent(ActionAnalysisManager.eBattleRecordType.Revive_Character, 1);
        }

        ForceClose();
    }

    /// <summary>
    /// In simulation mode, reports the revive to SimulationManager and restores only party position
    /// 0, with the default animation. Otherwise it tries every party position. It then closes the
    /// popup, consumes one revival, adds one to the total revival count, and records the analysis
    /// event.
    /// </summary>
    void DoRevival(bool isItemRevival = false)
    {
        if (GameTestProperty.bSimulationMode)
        {
            SimulationManager.instance.SendReviveInfo();
            RecoverActor(0, false, false);
        }
        else
        {
            // The bound includes MaxComradeCount itself; for example, with MaxComradeCount 3,
            // positions 0 through 3 are tried. RecoverActor skips empty or living slots.
            for (int index = 0; index < GameManager.instance.gameSetupTable.MaxComradeCount + 1; ++index)
                RecoverActor(index, isItemRevival);
        }

        ForceClose();

        QuestManager.instance.ConsumeRevivalCount();
        QuestManager.instance.AddAllRevialCount(1);

        MissionClearQuestModeController missionClearQuestMC = GameManager.instance.currentGameModeController as MissionClearQuestModeController;
        if (missionClearQuestMC != null)
        {
            missionClearQuestMC.actionAnalysisManager.OnEvent(ActionAnalysisManager.eBattleRecordType.Revive_Character, 1);
        }
    }

    /// <summary>
    /// Resets a dead ally at a party position back into play. When a ghost exists, the actor is
    /// moved to where the ghost stands and the ghost is hidden.
    /// </summary>
    void RecoverActor(int uiNumber, bool isItemRecover = false, bool isRecoverOne = false)
    {
        CharacterKeyType targetGuid = GameManager.instance.playerData.GetGuidByPartyPosition(uiNumber);
        PlayerActor targetActor = GameManager.instance.currentGameModeController.teamManager.GetPlayerActor((int)TeamID.ALLY, targetGuid);

        // Only a dead actor that exists is revived. Missing or living actors are logged and
        // skipped, which lets DoRevival pass every slot.
        if (targetActor == null || targetActor.dead == false)
        {
            GLog.Debug.Log("CharacterRecover::OnClickRecoverButton1 - 일어날수 없는 경우.");
            return;
        }

        // Also skips actors whose GUID has no CharacterData.
        if (GameManager.instance.playerData.GetCharacterData(targetActor.GetGUID()) == null)
            return;

        // Stats are reset before the controller restarts and the object is shown again.
        targetActor.InitStat();

        targetActor.actorController.Restart();
        targetActor.actorController.gameObject.SetActive(true);

        // Outside simulation mode, a player-controlled actor becomes the team's controlled actor
        // again.
        if (GameTestProperty.bSimulationMode == false)
        {
            if (targetActor.controllerType == CharacterControllerType.PLAYER)
            {
                GameManager.instance.currentGameModeController.teamManager.SetPlayerControllerActor(targetActor);
            }
        }

        // REVIVE_01 is used for item revivals and REVIVE for the others.
        if (isItemRecover)
        {
            targetActor.actorController.SetAnimation(ActionKind.REVIVE_01, 0, 0, 0, 0);
        }
        else
        {
            targetActor.actorController.SetAnimation(ActionKind.REVIVE, 0, 0, 0, 0);
        }

        // Removes the actor from the quest's dead list, refreshes the HUD army info and clears the
        // mode's player-dead flag.
        QuestManager.instance.RemoveDieCharacter(targetActor.GetGUID());

        MissionClearQuestHud.instance.SetArmyInfo();

        MissionClearQuestModeController missionClearQuestMC = GameManager.instance.currentGameModeController as MissionClearQuestModeController;
        if (missionClearQuestMC != null)
        {
            missionClearQuestMC.SetPlayerDead(false);
        }

        // If a ghost exists for this GUID, its AI is deactivated and its object hidden, and the
        // revived actor is placed at the ghost's position.
        PlayerActor ghostActor = GameManager.instance.currentGameModeController.teamManager.GetGhostActor(targetActor.GetGUID());
        if (ghostActor != null)
        {
            ghostActor.actorAi.DeactiveAI(true);
            ghostActor.actorController.gameObject.SetActive(false);
            targetActor.actorController.transform.position = ghostActor.transform.position;
            if (missionClearQuestMC != null)
            {
                // Registers a TouchGameInput for the ghost actor with the mode's input manager,
                // passing false.
                missionClearQuestMC.gameInputManager.AddInput<Valtevik.GameInput.TouchGameInput>(ghostActor, false);

                if (GameTestProperty.bSimulationMode)
                {
                    // In simulation mode, control is handed to the revived actor here, after the
                    // ghost has been hidden, and its run is ended.
                    if (targetActor.controllerType == CharacterControllerType.PLAYER)
                    {
                        missionClearQuestMC.teamManager.SetPlayerControllerActor(targetActor);
                        targetActor.actorController.RunEnd();
                    }
                }
            }
        }
    }

    /// <summary>
    /// In simulation mode, a host that cannot leave gets a notice and no confirmation dialog.
    /// Otherwise a yes/no dialog leads to DoRetire.
    /// </summary>
    private void OnClickRetire()
    {
        if (GameTestProperty.bSimulationMode)
        {
            if (SimulationManager.instance.bHost)
            {
                if (!SimulationManager.instance.CanHostOut())
                {
                    PopupManager.instance.ShowOnebuttonPopupLocalized(string.Empty, "GameUI_Popup_HostRetireFail", "GameUI_Common_Yes", null);
                    return;
                }
            }
        }

        PopupManager.instance.ShowTwobuttonPopup(
            TableManager.instance.GetStringData("GameUI_Popup_YesNo_GiveUp"),
            TableManager.instance.GetStringData("GameUI_Common_Yes"),
            DoRetire,
            TableManager.instance.GetStringData("GameUI_Common_No"),
            null);
    }

    /// <summary>
    /// Repeats the host check because the darklair and PvP panels call this method directly,
    /// without going through OnClickRetire. Then it closes the popup and exits the game through the
    /// HUD.
    /// </summary>
    void DoRetire()
    {
        if (GameTestProperty.bSimulationMode)
        {
            if (SimulationManager.instance.bHost)
            {
                if (!SimulationManager.instance.CanHostOut())
                {
                    return;
                }
            }
        }

        ForceClose();
        MissionClearQuestHud.instance.OnGameExit();
    }

    /// <summary>
    /// Does nothing in simulation mode. Otherwise it confirms with the give-up text before calling
    /// DoRetry.
    /// </summary>
    void OnClickRetry()
    {
        if (GameTestProperty.bSimulationMode)
        {
            return;
        }

        PopupManager.instance.ShowTwobuttonPopup(TableManager.instance.GetStringData("GameUI_Popup_YesNo_GiveUp"),
            TableManager.instance.GetStringData("GameUI_Common_Yes"), DoRetry,
            TableManager.instance.GetStringData("GameUI_Common_No"), null);
    }

    /// <summary>
    /// With an active quest, StaticFunction.CheckKeyItem must accept the required AP; if it does
    /// not, the popup stays open. Without quest info, the mission restarts with no check.
    /// </summary>
    void DoRetry()
    {
        if (QuestManager.instance.processQuestInfo != null)
        {
            if (!StaticFunction.CheckKeyItem(QuestManager.instance.processQuestInfo.requireAP))
            {
                return;
            }
        }

        ForceClose();
        QuestManager.instance.RestartMission(true);
    }

    /// <summary>
    /// Asks for confirmation before switching to watch mode through DoWatch.
    /// </summary>
    void OnClickWatch()
    {
        PopupManager.instance.ShowTwobuttonPopup(TableManager.instance.GetStringData("GameUI_Popup_YesNo_NestWatch"),
            TableManager.instance.GetStringData("GameUI_Common_Yes"), DoWatch,
            TableManager.instance.GetStringData("GameUI_Common_No"), null);
    }

    /// <summary>
    /// If the HUD instance is missing, nothing happens and the popup stays open.
    /// </summary>
    void DoWatch()
    {
        if (MissionClearQuestHud.instance != null)
        {
            MissionClearQuestHud.instance.screenWatchingRecover.gameObject.SetActive(true);
            ForceClose();
        }
    }

    /// <summary>
    /// Repositions the info area on every panel, not only the visible one, so a panel shown later
    /// is already laid out. Returns early if Awake has not yet created the array.
    /// </summary>
    public void OnOrientationChanged()
    {
        if (popupComponents == null)
        {
            return;
        }
        for (int index = 0; index < popupComponents.Length; ++index)
        {
            popupComponents[index].SetMyInfoPosition();
        }
    }
}
