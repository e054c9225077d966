/*
 * Nest-mode variant of the whole-party revive popup. Init replaces the base setup entirely. It
 * finds its labels by path, shows either the revivals left or the no-more-revive group, shows the
 * diamond cost and current cash, and wires only the diamond, retire and exit buttons. Diamond
 * revives go out with the nest revive type and return through the inherited OnReciveRevival and
 * DoRevival.
 */
using UnityEngine;

[PopupPrefab(PopupPrefabPath.ScreenUI__Screen_AllRecover_Nest)]
public class Popup_CharacterAllRecover_Nest : Popup_CharacterAllRecover
{
	private UILabel _myCash;

	private UILabel _needCash;

	private UILabel _revivalCount;

	public GameObject _noMoreReviveGroup;

	public GameObject _canReviveGroup;

	public UIButton _exitBtn;

	public override void Init(object init)
	{
		if (_myCash == null)
		{
			_myCash = transform.Find("Window/CashBox/LabelCashCount").GetComponent<UILabel>();
		}
		if (_needCash == null)
		{
			_needCash = transform.Find("Window/CanRevivalGroup/DiaCount").GetComponent<UILabel>();
		}
		if (_revivalCount == null)
		{
			_revivalCount = transform.Find("Window/CanRevivalGroup/RecoverTitle").GetComponent<UILabel>();
		}
		SetContentsByRevivalCount(QuestManager.instance.missionRevivalCountLeft);
		int recoverDiaCount = TableManager.instance.GetTable<GeneralSetting>().nest_recover_count;
		// Outside simulation mode, the flat nest_recover_count is both shown and checked; only
		// simulation mode uses the escalating cost from GetRecoverDiaCount.
		if (GameTestProperty.bSimulationMode == true)
		{
			recoverDiaCount = GetRecoverDiaCount();
		}
		_needCash.text = "x" + recoverDiaCount;
		_myCash.text = GameManager.instance.playerData.cash.ToString();
		EventDelegate.Set(recoverDiaButton.onClick, new EventDelegate.Callback(OnClickRecoverDia));
		EventDelegate.Set(retireButton.onClick, new EventDelegate.Callback(OnClickRetire));
		EventDelegate.Set(_exitBtn.onClick, new EventDelegate.Callback(OnClickRetire));
		MissionClearQuestHud.instance.SetIgnoreRestartUI(true);
	}

	/// <summary>
	/// A count of 0 shows the no-more-revive group instead of the revive group. The count label
	/// stays visible only while missionRevivalCountLeft is above -1.
	/// </summary>
	private void SetContentsByRevivalCount(int inCount)
	{
		_revivalCount.SetTextByLocalizedString("GameUI_WindowNestResult_RecoverLimitCount", inCount);
		_revivalCount.gameObject.SetActive(QuestManager.instance.missionRevivalCountLeft > -1);
		_noMoreReviveGroup.SetActive(inCount == 0);
		_canReviveGroup.SetActive(!(inCount == 0));
	}

	protected override void OnClickRecoverDia()
	{
		if (QuestManager.instance.processQuestInfo != null)
		{
			int recoverDiaCount = TableManager.instance.GetTable<GeneralSetting>().nest_recover_count;
			if (GameTestProperty.bSimulationMode == true)
			{
				recoverDiaCount = GetRecoverDiaCount();
			}
			if (GameManager.instance.playerData.cash < recoverDiaCount)
			{
				PopupManager.instance.ShowOnebuttonPopupLocalized(string.Empty, "GameUI_Popup_Toast_NotEnoughDia", "GameUI_Common_Ok", null);
			}
			else
			{
				int questID = QuestManager.instance.processQuestInfo.questID;
				int chapterID = QuestManager.instance.processQuestInfo.chapterID;
				string key = QuestManager.instance.questKey;
				MetaNetworkManager.SendQuestRevival(OnReciveRevival, chapterID, questID, key, MetaNetworkManager.E_REVIVE_TYPE.nest, false);
			}
		}
		else
		{
			DoRevival();
		}
	}

	/// <summary>
	/// Escalates the nest revive cost with each revival, starting from extra = nestRevivalCount + 1
	/// - applyterms. For each extra step, the cost becomes floor(cost * magnification) +
	/// addcount_sum. For example, with base 10, applyterms 2, magnification 1.5 and sum 5, the cost
	/// is 20 at nestRevivalCount 2 and 35 at 3. While extra is 0 or less, the base cost is
	/// returned.
	/// </summary>
	private int GetRecoverDiaCount()
	{
		int recoverDiaCount = TableManager.instance.GetTable<GeneralSetting>().nest_recover_count;
		int extraCount = QuestManager.instance.nestRevivalCount + 1;
		int nest_recover_addcount_applyterms = TableManager.instance.GetTable<GeneralSetting>().nest_recover_addcount_applyterms;
		extraCount -= nest_recover_addcount_applyterms;
		if (extraCount > 0)
		{
			for (int i = 0; i < extraCount; i++)
			{
				float nest_recover_addcount_magnification = TableManager.instance.GetTable<GeneralSetting>().nest_recover_addcount_magnification;
				recoverDiaCount = Mathf.FloorToInt(recoverDiaCount * nest_recover_addcount_magnification) + TableManager.instance.GetTable<GeneralSetting>().nest_recover_addcount_sum;
			}
		}
		return recoverDiaCount;
	}

	/// <summary>
	/// Left empty, so DoRevival's switch to the off state when no revives remain leaves the nest
	/// layout unchanged.
	/// </summary>
	protected override void SetRecoverButtonActive(bool @set)
	{
	}
}
