/*
 * Shows the previous season's result. Show looks up the rank row for the given colosseum and
 * previous grade. It then fills the tier icon and name, ranking, win/loss record, rank point, win
 * rate and reward grid, and activates the popup last. The children are found by path on first use
 * and cached. The OK button, wired in Awake, closes through SetActive(false), which also asks
 * VillageHud, when one exists, to refresh its mail list.
 */
using UnityEngine;

public class PopupColosseumSeasonResult : MonoBehaviour {

	UIScrollView _scrollView;

	UIScrollView scrollView
	{
		get 
		{
			if(_scrollView == null)
			{
				_scrollView = transform.Find("Window/RewardBox/Scroll View").GetComponent<UIScrollView>();
			}
			return _scrollView;
		}
	}

	UIGrid _grid;

	UIGrid grid
	{
		get 
		{
			if(_grid == null)
			{
				_grid = transform.Find("Window/RewardBox/Scroll View/Grid").GetComponent<UIGrid>();
			}
			return _grid;
		}
	}

	UISprite _tierIconSprite;

	UISprite tierIconSprite
	{
		get {
			if(_tierIconSprite == null)
			{
				_tierIconSprite = transform.Find("Window/TierIcon").GetComponent<UISprite>();
			}
			return _tierIconSprite;
		}
	}

	UILabel _rankingName;

	UILabel rankingName
	{
		get {
			if(_rankingName == null)
			{
				_rankingName = transform.Find("Window/TierName").GetComponent<UILabel>();
			}
			return _rankingName;
		}
	}

	UILabel _rankingLabel;

	UILabel rankingLabel
	{
		get {
			if(_rankingLabel == null)
			{
				_rankingLabel = transform.Find("Window/Raining").GetComponent<UILabel>();
			}
			return _rankingLabel;
		}
	}

	UILabel _rankPointLabel;

	UILabel rankPointLabel
	{
		get {
			if(_rankPointLabel == null)
			{
				_rankPointLabel = transform.Find("Window/RankPoint").GetComponent<UILabel>();
			}
			return _rankPointLabel;
		}
	}

	UILabel _recodeLabel;

	UILabel recodeLabel
	{
		get {
			if(_recodeLabel == null)
			{
				_recodeLabel = transform.Find("Window/Score").GetComponent<UILabel>();
			}
			return _recodeLabel;
		}
	}

	UILabel _winningRateLabel;

	UILabel winningRateLabel
	{
		get {
			if(_winningRateLabel == null)
			{
				_winningRateLabel = transform.Find("Window/WinningRate").GetComponent<UILabel>();
			}
			return _winningRateLabel;
		}
	}

	void Awake()
	{
		UIButton okBtn = transform.Find("Window/BtnOk").GetComponent<UIButton>();
		if (okBtn.onClick.Count == 0) {
			okBtn.onClick.Add(new EventDelegate(this, "SetActive"));
			okBtn.onClick[0].parameters [0].value = false;
		}
	}

	private void SetActive(bool value)
	{
		gameObject.SetActive(value);
		
		// The mail refresh runs only on hiding, so the SetActive(true) call at the end of Show
		// does not trigger it.
		if(value == false && VillageHud.instance != null)
		VillageHud.instance.UpdateMailList();
	}

    public void Show(PvpPrevInfo seasonRewardData)
	{
        // The rank row is looked up by the season's stored ColosseumID rather than by the
        // currently selected colosseum.
        PvpRankData data = TableManager.instance.GetTable<PvpRankTable>().GetPvpRankData(seasonRewardData.ColosseumID, seasonRewardData.PrevGrade);

		tierIconSprite.spriteName = data.TierIcon;
		rankingName.SetTextByLocalizedString(data.TierNameID);
        rankingLabel.SetTextByLocalizedString("GameUI_WindowColosseum_PvpRanking", seasonRewardData.PrevRanking.ToString("N0"));
        // Losses are derived as battles minus wins; 20 battles with 12 wins passes 20, 12 and 8.
        recodeLabel.SetTextByLocalizedString("GameUI_WindowColosseum_Score", seasonRewardData.PrevBattleCount.ToString("N0"), seasonRewardData.PrevWinCount.ToString("N0"), (seasonRewardData.PrevBattleCount - seasonRewardData.PrevWinCount).ToString("N0"));
		rankPointLabel.SetTextByLocalizedString("GameUI_WindowColosseum_RankPoint", seasonRewardData.PrevScore.ToString("N0"));
        // With 12 wins out of 20, 12/20×100 gives 60, shown as "60.00". Zero wins yields 0 without
        // dividing, and zero battles shows "-" instead of a rate.
        float rate = (seasonRewardData.PrevBattleCount != 0 && seasonRewardData.PrevWinCount != 0) ? ((float)seasonRewardData.PrevWinCount / (float)seasonRewardData.PrevBattleCount) * 100.0f : 0f;
        winningRateLabel.SetTextByLocalizedString("GameUI_WindowColosseum_WinningRate", seasonRewardData.PrevBattleCount != 0 ? rate.ToString("0.00") : "-");
       
        UIHelper.instance.SetPvpRewardData(grid, data.RewardGroupID);
		scrollView.ResetPosition();
        // Activation comes last, so every label and the reward grid are filled before the popup
        // appears.
        SetActive(true);
	}
}
