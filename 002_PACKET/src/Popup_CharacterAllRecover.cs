/*
 * Runs the whole-party revive screen. Init takes a bool that decides whether the item and diamond
 * buttons are live or swapped for their "off" siblings, fills cost labels from GeneralSetting, and
 * wires four buttons. A revive click checks item count or cash and sends a party revival request.
 * OnReciveRevival applies the server result, then DoRevival brings back each dead party slot
 * through RecoverActor. Without processQuestInfo, no request is sent and DoRevival runs directly.
 * Restart and retire close the popup and hand over to QuestManager, and Close restores the HUD
 * restart UI.
 */
using UnityEngine;

[PopupPrefab(PopupPrefabPath.ScreenUI__Screen_AllRecover)]
public class Popup_CharacterAllRecover : BasePopup
{
    public UIButton recoverItemButton;
    public UIButton recoverDiaButton;
    public UIButton restartButton;
    public UIButton retireButton;
    public UILabel requireAPLabel;
    private int m_reviveItemID;
    private string m_reviveItemName;
    private int m_reviveItemCount = 0;

    public override void Init(object init)
    {
        // The init object must be a boxed bool; any other type throws on this cast.
        bool selectedPopup = (bool)init;
        EventDelegate.Set(recoverItemButton.onClick, new EventDelegate.Callback(OnClickRecoverItem));
        EventDelegate.Set(recoverDiaButton.onClick, new EventDelegate.Callback(OnClickRecoverDia));
        EventDelegate.Set(restartButton.onClick, new EventDelegate.Callback(OnClickRestart));
        EventDelegate.Set(retireButton.onClick, new EventDelegate.Callback(OnClickRetire));
        SetRecoverButtonActive(selectedPopup);
        
        // Item id, required count and localized name are cached for the check and the
        // not-enough-item message in OnClickRecoverItem.
        m_reviveItemID = TableManager.instance.GetTable<GeneralSetting>().revive_item;
        m_reviveItemCount = TableManager.instance.GetTable<GeneralSetting>().revive_count;
        m_reviveItemName = TableManager.instance.GetItemStringData(TableManager.instance.GetTable<ItemTableList>().GetEtcItem(m_reviveItemID).nameStringID);
        // Suppresses the HUD restart UI while this popup is open; Close sets it back to false.
        MissionClearQuestHud.instance.SetIgnoreRestartUI(true);

        if (requireAPLabel != null && QuestManager.instance.processQuestInfo != null)
        {
            requireAPLabel.text = string.Format("x {0}", QuestManager.instance.processQuestInfo.requireAP);
        }
        
        if (QuestManager.instance.processMissionInfo != null)
        {
            // A REVIVE_LIMIT mission option disables the diamond button and shows its lock icons
            // below.
            bool isLimited = QuestManager.instance.processMissionInfo.IsUseLimitMissionBy(MISSION_OPTION.REVIVE_LIMIT);

            // 회복아이템을 사용할때 아이템이 부족해도 UI는 숨기지 않아서 수량은 처리해줘야 함
            int recoverItemCount = TableManager.instance.GetTable<GeneralSetting>().revive_count;
            {
                // Find expects a child named ItemCount; if it is missing, the GetComponent call on
                // the result throws.
                var countTr = recoverItemButton.transform.Find("ItemCount");
                var textLabel = countTr.GetComponent<UILabel>();
                textLabel.text = string.Format("X {0}", recoverItemCount);
            }

            // 회복 다이아
            int recoverDiaCount = TableManager.instance.GetTable<GeneralSetting>().revive_dia;
            {
                recoverDiaButton.isEnabled = !isLimited;

                var lockTr = recoverDiaButton.transform.Find("LockIcon");
                lockTr.gameObject.SetActive(isLimited);
                var countTr = recoverDiaButton.transform.Find("ItemCount");
                var textLabel = countTr.GetComponent<UILabel>();
                textLabel.text = string.Format("X {0}", recoverDiaCount);

                // The "off" sibling shown by SetRecoverButtonActive(false) gets the same lock
                // state and count, so both variants agree whichever one is visible.
                var offTr = recoverDiaButton.transform.parent.Find("off");
                var lockTr2 = offTr.Find("LockIcon");
                lockTr2.gameObject.SetActive(isLimited);
                var countTr2 = offTr.Find("ItemCount");
                var textLabel2 = countTr2.GetComponent<UILabel>();
                textLabel2.text = string.Format("X {0}", recoverDiaCount);
            }

            // 다시하기
            if (QuestManager.instance.processQuestInfo != null)
            {
                var retryTr = restartButton.transform.Find("LabelCount");
                var textLabel = retryTr.GetComponent<UILabel>();
                textLabel.text = string.Format("x {0}", QuestManager.instance.processQuestInfo.requireAP);
            }
        }
    }

    /// <summary>
    /// With set false, each button is hidden and its parent's "off" sibling is shown with its
    /// UI_TweenOnOff played. With set true it is the reverse, with no tween. Subclasses can
    /// override this to keep their own layout.
    /// </summary>
    protected virtual void SetRecoverButtonActive(bool @set)
    {
        var _recoveryDiaTween = recoverDiaButton.transform.parent.Find("off");
        recoverDiaButton.gameObject.SetActive(@set);
        _recoveryDiaTween.gameObject.SetActive(!@set);

        if (!@set)
        {
            _recoveryDiaTween.GetComponent<UI_TweenOnOff>().PlayOn();
        }

        var _recoveryItemTween = recoverItemButton.transform.parent.Find("off");
        recoverItemButton.gameObject.SetActive(@set);
        _recoveryItemTween.gameObject.SetActive(!@set);

        if (!@set)
        {
            _recoveryItemTween.GetComponent<UI_TweenOnOff>().PlayOn();
        }
    }

    protected void OnClickRecoverItem()
    {

        if (QuestManager.instance.processQuestInfo != null)
        {
            var _reviveItemData = GameManager.instance.playerData.GetEtcItemData(m_reviveItemID);
            // A player with no entry for the revive item counts as holding 0, so the check below
            // fails whenever revive_count is above 0.
            int numHave = _reviveItemData == null == true ? 0 : _reviveItemData.itemCount;

            if (numHave < m_reviveItemCount)
            {
                string content = string.Format(TableManager.instance.GetStringData("GameUI_Popup_Toast_NotEnoughItem2"), m_reviveItemName);
                PopupManager.instance.ShowOnebuttonPopup(string.Empty, content, TableManager.instance.GetStringData("GameUI_Common_Ok"), null);
                return;
            }
            else
            {
                // 부활 진행
                int questID = QuestManager.instance.processQuestInfo.questID;
                int chapterID = QuestManager.instance.processQuestInfo.chapterID;
                string questKey = QuestManager.instance.questKey;
                
                // The item path passes true as the last argument and the diamond path passes
                // false; the reply arrives in OnReciveRevival.
                MetaNetworkManager.SendQuestRevival(this.OnReciveRevival, chapterID, questID, questKey, MetaNetworkManager.E_REVIVE_TYPE.party, true);
            }
        }
        else
        {
            // Without active quest info, no request is sent and the party is revived locally.
            this.DoRevival();
        }
    }

    protected virtual void OnClickRecoverDia()
    {
        if (QuestManager.instance.processQuestInfo != null)
        {
            int recoverDiaCount = TableManager.instance.GetTable<GeneralSetting>().revive_dia;

            // Cash must be at least revive_dia; for example, with revive_dia 50 a player holding
            // 49 gets the not-enough popup and nothing is sent.
            if (GameManager.instance.playerData.cash < recoverDiaCount)
            {
                PopupManager.instance.ShowOnebuttonPopupLocalized(string.Empty, "GameUI_Popup_Toast_NotEnoughDia", "GameUI_Common_Ok", null);
                return;
            }
            else
            {
                int questID = QuestManager.instance.processQuestInfo.questID;
                int chapterID = QuestManager.instance.processQuestInfo.chapterID;
                string questKey = QuestManager.instance.questKey;

                MetaNetworkManager.SendQuestRevival(this.OnReciveRevival, chapterID, questID, questKey, MetaNetworkManager.E_REVIVE_TYPE.party, false);
            }            
        }
        else
        {
            this.DoRevival();
        }                
    }

    /// <summary>
    /// Shared server callback for both revive buttons. The loading indicator for this request is
    /// cleared before the result is checked, so it goes away on success and error alike.
    /// </summary>
    protected void OnReciveRevival(object req, ApiClient client)
    {
        MetaNetworkManager.Log.Invoke(client.debugLogString);
        Overlay.instance.DeactivateLoadingIndicatorReq(req);

        var req_revive = req as PktQuestRevival;
        {
            // On success, the server's revive count is stored before the response is applied and
            // the party revived; on error, the popup closes without reviving anyone.
            if (req_revive.IsError() == false)
            {
                // 부활횟수 저장
                QuestManager.instance.SetNestRevivalCount(req_revive.response.ReviveCount);

                // 돈이나 아이템 처리
                req_revive.ApplyPacketResponse();

                // 캐릭터 부활
                DoRevival();
            }
            else
            {
                PopupManager.instance.ShowOnebuttonPopupLocalized(string.Empty, "GameUI_Popup_Error_Cannot_Revive", "GameUI_Common_Ok", null);
                ForceClose();
            }
        }
    }

    protected void DoRevival()
    {
        // Simulation mode reports the revive and restores only party slot 0. Otherwise slots 0
        // through MaxComradeCount are tried, so MaxComradeCount 3 tries four slots, and
        // RecoverActor skips any slot whose actor is missing or alive.
        if (GameTestProperty.bSimulationMode == true)
        {
            SimulationManager.instance.SendReviveInfo();
            RecoverActor(0);
        }
        else
        {
            for (int i = 0; i < GameManager.instance.gameSetupTable.MaxComradeCount + 1; i++)
            {
                RecoverActor(i);
            }
        }

        ForceClose();

        // Each DoRevival call consumes one revive and raises the all-revive total by 1, however
        // many slots actually came back.
        QuestManager.instance.ConsumeRevivalCount();
        QuestManager.instance.AddAllRevialCount(1);
        var mode = GameManager.instance.currentGameModeController as MissionClearQuestModeController;
        if (mode != null)
        {
            mode.actionAnalysisManager.OnEvent(ActionAnalysisManager.eBattleRecordType.Revive_Character, 1);
        }

        // When no revives remain, the buttons switch to their off state.
        if (QuestManager.instance.CanPlayerRevive() == false)
        {
            SetRecoverButtonActive(false);
        }
    }

    protected void OnClickRestart()
    {
        if (GameTestProperty.bSimulationMode == true)
        {
            return;
        }

        // With active quest info, restart goes ahead only when CheckKeyItem accepts requireAP;
        // without quest info, it restarts at once.
        if (QuestManager.instance.processQuestInfo != null && StaticFunction.CheckKeyItem(QuestManager.instance.processQuestInfo.requireAP) == false)
        {
            return;
        }

        ForceClose();
        QuestManager.instance.RestartMission(true);
    }


    protected void OnClickRetire()
    {
        // Yes runs DoRecoverButton4; No is given no callback.
        PopupManager.instance.ShowTwobuttonPopup(TableManager.instance.GetStringData("GameUI_Popup_YesNo_GiveUp"), TableManager.instance.GetStringData("GameUI_Common_Yes"), new EventDelegate.Callback(DoRecoverButton4), TableManager.instance.GetStringData("GameUI_Common_No"), null);
    }

    protected void DoRecoverButton4()
    {
        // In simulation mode the host stays while SimulationManager reports it cannot leave; in
        // every other case the popup closes and the mission-failed sequence starts.
        if (GameTestProperty.bSimulationMode == true && SimulationManager.instance.bHost == true && SimulationManager.instance.CanHostOut() == false)
        {
            return;
        }

        ForceClose();

        QuestManager.instance.StartMissionFailedSequence();
    }

    protected void OnClickCancelButton()
    {
        ForceClose();
    }

    public void ForceClose()
    {
        PopupManager.instance.Dequeue();
    }

    /// <summary>
    /// Undoes the restart-UI suppression from Init and tells QuestManager the recover popup is
    /// gone.
    /// </summary>
    public override void Close()
    {
        MissionClearQuestHud.instance.SetIgnoreRestartUI(false);
        QuestManager.instance.HideRecoverPopup();
    }

    /// <summary>
    /// Revives the actor at one party position by looking up party position, then guid, then the
    /// team manager's actor. An absent or living actor is logged and left alone.
    /// </summary>
    private void RecoverActor(int uiNumber)
    {
        CharacterKeyType guid = GameManager.instance.playerData.GetGuidByPartyPosition(uiNumber);

        PlayerActor component = GameManager.instance.currentGameModeController.teamManager.GetPlayerActor(1, guid);
        if (component == null || !component.dead)
        {
            GLog.Debug.Log("CharacterRecover::OnClickRecoverButton1 - 일어날수 없는 경우.");
            return;
        }

        component.InitStat();

        component.actorController.Restart();
        component.actorController.gameObject.SetActive(true);

        component.actorController.SetAnimation(ActionKind.REVIVE);
        // The quest's dead list and the army HUD are updated to match the revived actor, and
        // SetPlayerDead(false) clears the mode's dead flag when in a
        // MissionClearQuestModeController.
        QuestManager.instance.RemoveDieCharacter(component.GetGUID());
        
        MissionClearQuestHud.instance.SetArmyInfo();
        MissionClearQuestModeController mode = GameManager.instance.currentGameModeController as MissionClearQuestModeController;
        if (mode != null)
        {
            mode.SetPlayerDead(false);
        }

        // If a ghost actor exists for this guid, its AI is stopped and it is hidden, and the
        // revived actor is moved to the ghost's position.
        PlayerActor ghost = GameManager.instance.currentGameModeController.teamManager.GetGhostActor(component.GetGUID());
        if (ghost != null)
        {
            ghost.actorAi.DeactiveAI(true);
            ghost.actorController.gameObject.SetActive(false);
            component.actorController.transform.position = ghost.transform.position;
        }
    }
}
