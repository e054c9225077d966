/*
 * Single-character revive popup. Init takes the chosen character's party position as a boxed int,
 * fills item and diamond cost labels from GeneralSetting, and wires the item, diamond and cancel
 * buttons. Each revive click checks item count or cash and sends a one-character revival request.
 * OnReciveRevival applies the result, and RecoverActor brings back only that party slot, then
 * closes the popup and raises the member revival count.
 */
using UnityEngine;

[PopupPrefab(PopupPrefabPath.ScreenUI__Screen_Recover)]
public class Popup_CharacterRecover : BasePopup
{
	public UIButton recoverItemButton;

	public UIButton recoverDiaButton;

	public UIButton cancelButton;

	private int choicedActor;

	private int m_reviveItemID;

	private string m_reviveItemName;

	private int m_reviveItemCount;

	public override void Init(object init)
	{
		// choicedActor is the party position later passed to GetGuidByPartyPosition; a non-int
		// init object throws here.
		choicedActor = (int)init;
		m_reviveItemID = TableManager.instance.GetTable<GeneralSetting>().revive_item;
		m_reviveItemCount = TableManager.instance.GetTable<GeneralSetting>().revive_count;
		m_reviveItemName = TableManager.instance.GetItemStringData(TableManager.instance.GetTable<ItemTableList>().GetEtcItem(m_reviveItemID).nameStringID);
		int recover_item_count = TableManager.instance.GetTable<GeneralSetting>().revive_count;
		recoverItemButton.transform.Find("ItemCount").GetComponent<UILabel>().text = string.Format("X {0}", recover_item_count);
		int recover_dia = TableManager.instance.GetTable<GeneralSetting>().revive_dia;
		recoverDiaButton.transform.Find("ItemCount").GetComponent<UILabel>().text = string.Format("X {0}", recover_dia);
		EventDelegate.Set(recoverItemButton.onClick, new EventDelegate.Callback(OnClickRecoverItem));
		EventDelegate.Set(recoverDiaButton.onClick, new EventDelegate.Callback(OnClickRecoverDia));
		EventDelegate.Set(cancelButton.onClick, new EventDelegate.Callback(OnClickCancelButton));
	}

	private void SetRecoverButtonActive(bool @set)
	{
		var _recoveryDiaTween = recoverDiaButton.transform.parent.Find("off");
		recoverDiaButton.gameObject.SetActive(@set);
		_recoveryDiaTween.gameObject.SetActive(!@set);

		if (!@set)
		{
			_recoveryDiaTween.GetComponent<UI_TweenOnOff>().PlayOn();
		}

		var _recoveryItemTween = recoverItemButton.transform.parent.Find("off");
		recoverDiaButton.gameObject.SetActive(@set);
		_recoveryItemTween.gameObject.SetActive(!@set);

		if (!@set)
		{
			_recoveryItemTween.GetComponent<UI_TweenOnOff>().PlayOn();
		}
	}

	private void OnClickRecoverItem()
	{
		if (QuestManager.instance.processQuestInfo != null)
		{
			var _reviveItemData = GameManager.instance.playerData.GetEtcItemData(m_reviveItemID);
			// A missing item entry counts as 0 held.
			int numHave = _reviveItemData == null == true ? 0 : _reviveItemData.itemCount;

			if (numHave < m_reviveItemCount)
			{
				string content = string.Format(TableManager.instance.GetStringData("GameUI_Popup_Toast_NotEnoughItem2"), m_reviveItemName);
				PopupManager.instance.ShowOnebuttonPopup(string.Empty, content, TableManager.instance.GetStringData("GameUI_Common_Ok"), null);
				return;
			}
			else
			{
				int questID = QuestManager.instance.processQuestInfo.questID;
				int chapterID = QuestManager.instance.processQuestInfo.chapterID;
				string key = QuestManager.instance.questKey;
				// true marks the item path and false the diamond path; the reply goes to
				// OnReciveRevival.
				MetaNetworkManager.SendQuestRevival(OnReciveRevival, chapterID, questID, key, MetaNetworkManager.E_REVIVE_TYPE.one, true);
			}
		}
		else
		{
			// Unlike the whole-party popup, missing quest info revives nobody and just closes.
			OnClickCancelButton();
		}
	}

	private void OnClickRecoverDia()
	{
		if (QuestManager.instance.processQuestInfo != null)
		{
			int recoverDiaCount = TableManager.instance.GetTable<GeneralSetting>().revive_dia;

			// Cash must reach revive_dia before any request is sent.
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

				MetaNetworkManager.SendQuestRevival(this.OnReciveRevival, chapterID, questID, questKey, MetaNetworkManager.E_REVIVE_TYPE.one, false);
			}
		}
		else
		{
			this.OnClickCancelButton();
		}
	}

	private void OnClickCancelButton()
	{
		PopupManager.instance.Dequeue();
	}

	public override void Close()
	{
	}

	/// <summary>
	/// Clears the loading indicator for this request. On success it applies the response and
	/// revives the chosen actor; on error it shows a cannot-revive popup and closes. Unlike the
	/// whole-party popup, it stores no revive count from the response.
	/// </summary>
	private void OnReciveRevival(object req, ApiClient client)
	{
		MetaNetworkManager.Log.Invoke(client.debugLogString);
		Overlay.instance.DeactivateLoadingIndicatorReq(req);

		var req_revive = req as PktQuestRevival;
		{
			if (req_revive.IsError() == false)
			{
				// 돈이나 아이템 처리
				req_revive.ApplyPacketResponse();

				RecoverActor();
			}
			else
			{
				PopupManager.instance.ShowOnebuttonPopupLocalized(string.Empty, "GameUI_Popup_Error_Cannot_Revive", "GameUI_Common_Ok", null);
				this.OnClickCancelButton();
			}
		}
	}


	/// <summary>
	/// Uses the same party position, guid and actor lookup as the whole-party popup. An absent or
	/// living actor is only logged, so the popup stays open and the member count is not raised.
	/// </summary>
	private void RecoverActor()
	{
		CharacterKeyType guid = GameManager.instance.playerData.GetGuidByPartyPosition(choicedActor);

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
		QuestManager.instance.RemoveDieCharacter(component.GetGUID());

		MissionClearQuestHud.instance.SetArmyInfo();
		var mode = GameManager.instance.currentGameModeController as MissionClearQuestModeController;
		if (mode != null)
		{
			mode.actionAnalysisManager.OnEvent(ActionAnalysisManager.eBattleRecordType.Revive_Character, 1);
		}

		// A ghost for this guid is stopped and hidden, and the revived actor takes its position.
		PlayerActor ghost = GameManager.instance.currentGameModeController.teamManager.GetGhostActor(component.GetGUID());
		if (ghost != null)
		{
			ghost.actorAi.DeactiveAI(true);
			ghost.actorController.gameObject.SetActive(false);
			component.actorController.transform.position = ghost.transform.position;
		}

		// Closing and counting happen only after a successful revive; this path does not call
		// SetPlayerDead.
		OnClickCancelButton();
		QuestManager.instance.AddMemberRevialCount(1);
	}
}
