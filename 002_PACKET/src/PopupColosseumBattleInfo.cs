/*
 * Shows a popup describing one colosseum opponent. Init stores the given PvpTargetPlayerData and
 * writes the account name. It then looks up the tier icon for the opponent's grade in the
 * currently selected colosseum and shows the battle point. The labels, sprite and battle button
 * are found by child path on first access and cached, so they cannot be read before the popup's
 * children exist. Awake wires the close button to hide the popup rather than destroy it, so the
 * same instance can be shown again with another Init.
 */
using UnityEngine;

public class PopupColosseumBattleInfo : MonoBehaviour {
		
	UILabel _nameLabel;

	UILabel nameLabel {
		get {
			if (_nameLabel == null)
			{
				_nameLabel = transform.Find("Window/UserNameBox/UserName").GetComponent<UILabel>();
			}
			return _nameLabel;
		}
	}

	UILabel _rankingPointLabel;

	UILabel rankingPointLabel {
		get {
			if (_rankingPointLabel == null) {
				_rankingPointLabel = transform.Find ("Window/UserRpBox/RankingPoint").GetComponent<UILabel> ();
			}
			return _rankingPointLabel;
		}
	}

	UISprite _tierIconSprite;

	UISprite tierIconSprite{
		get {
			if (_tierIconSprite == null) {
				_tierIconSprite = transform.Find ("Window/UserRpBox/TierIcon").GetComponent<UISprite> ();
			}
			return _tierIconSprite;
		}
	}

	UIButton _startBtn;

	public UIButton startBtn {
		get {
			if (_startBtn == null) {
				_startBtn = transform.Find ("Window/ButtonBattle").GetComponent<UIButton> ();
        }
			return _startBtn;
		}
	}

	PvpTargetPlayerData _targetPlayerData;

	public PvpTargetPlayerData targetPlayerData {
		get {
			return _targetPlayerData;
		}
	}

	void Awake()
    {
		UIButton clostButton = transform.Find ("Window/ButtonClose").GetComponent<UIButton> ();
		// The delegate is added only when the click list is empty, so a button that already has
		// handlers is left alone. The EventDelegate binds SetActive by name, and its single bool
		// parameter is set to false so a click hides the popup.
		if (clostButton.onClick.Count == 0) {
			clostButton.onClick.Add(new EventDelegate(this, "SetActive"));
			clostButton.onClick[0].parameters [0].value = false;
		}
    }

	public void Init(PvpTargetPlayerData playerData)
    {
		_targetPlayerData = playerData;
		nameLabel.SetText(playerData.PlayerData.accountName);
		// This is the fallback sprite for when the rank table has no row for this colosseum and
		// grade; the miss is logged and the popup still opens.
		string iconName = "Tier_Unlank_01";
        PvpRankData rankData = TableManager.instance.GetTable<PvpRankTable>().GetPvpRankData(ColosseumManager.Instance.selectedColossumID, playerData.Grade);
        if(rankData != null)
		{
			iconName = rankData.TierIcon;
		}
		else
		{
			GLog.Debug.LogError(string.Format("PvpRankData 가 없음. ColossumID = {0}, grade = {1}", ColosseumManager.Instance.selectedColossumID, playerData.Grade));
		}
		tierIconSprite.spriteName = iconName;
		// "N0" adds group separators and no decimals, so 12345 becomes "12,345" in an English
		// culture.
		rankingPointLabel.SetTextByLocalizedString("GameUI_WindowColosseum_RankPoint", playerData.BattlePoint.ToString("N0"));
    }

	public void SetActive(bool value)
    {
		gameObject.SetActive(value);
    }

}
