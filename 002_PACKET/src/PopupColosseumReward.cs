/*
 * Lists the reward tiers of the selected colosseum in a scrolling grid, with a check box group
 * choosing which of two reward groups each tier row shows. UpdateCategory runs on every enable and
 * every tab change. It reads the rank rows, skips those whose MinBattlePoint is -1, fills pooled
 * RewardListItem rows in order and hides any leftovers. Rows are created from a prefab only when
 * the pool is too short and are never destroyed, so reopening the popup reuses them. Awake
 * resolves the grid, scroll view and prefab, and Unity runs it before the first OnEnable that
 * fills the list.
 */
using UnityEngine;
using System.Collections.Generic;

public class PopupColosseumReward : MonoBehaviour {

    UI_CheckBoxGroup _checkBoxGroup;

    GameObject _rewardPrefab;

    UIScrollView _scrollView;

    UIGrid _grid;

    void Awake()
    {
        if (_checkBoxGroup == null)
        {
            _checkBoxGroup = transform.Find("Window/CategoryBox").GetComponent<UI_CheckBoxGroup>();
            _checkBoxGroup.UpdateState = UpdateCategory;
            _checkBoxGroup.SetCheckBoxState(0, false);
        }

        if (_rewardPrefab == null)
        {
            _rewardPrefab = jRes.LoadData<GameObject>("UI/M4_UI/ScrollViewItem/PvpRewardListItem", "None");
        }

        if (_scrollView == null)
        {
            _scrollView = transform.Find("Window/RewardBox/Scroll View").GetComponent<UIScrollView>();
        }

        if (_grid == null)
        {
            _grid = transform.Find("Window/RewardBox/Scroll View/Grid").GetComponent<UIGrid>();
        }

        UIButton btnClose = transform.Find("Window/ButtonClose").GetComponent<UIButton>();
		if (btnClose.onClick.Count == 0) {
			btnClose.onClick.Add(new EventDelegate(this, "SetActive"));
			btnClose.onClick[0].parameters [0].value = false;
		}
    }

    private void OnEnable()
	{
		UpdateCategory();
	}

    public void SetActive(bool value)
    {
        gameObject.SetActive(value);
    }

    #region UI_ACTION

    List<RewardListItem> _rewardListItemList = new List<RewardListItem>();

    /// <summary>
    /// Returns the pooled row at index, or adds a new prefab child under the grid when the pool is
    /// too short. UpdateCategory asks for 0, 1, 2 and so on in order, so the pool grows one row at
    /// a time and the new row always lands at the requested index.
    /// </summary>
    RewardListItem GetRewardListItem(int index)
    {
        RewardListItem item = null;
        if(_rewardListItemList.Count > index)
        {
            item = _rewardListItemList[index];
        }
        else
        {
            
            GameObject obj = NGUITools.AddChild(_grid.gameObject, _rewardPrefab);
            item = new RewardListItem();
            item.Init(obj.transform);
            _rewardListItemList.Add(item);
        }
        return item;
    }

    /// <summary>
    /// A plain wrapper, not a component, that holds references to one row's child objects; Init
    /// must run before SetActive or SetData.
    /// </summary>
    public class RewardListItem
    {
        GameObject _listObj;

        GameObject _backgroundObj;

        UISprite _tierIconSprite;

        UIGrid _rewardItemGrid;

        UILabel _tierNameLabel;

        UILabel _pointTermsLabel;

        UILabel _rankTermsLabel;

        /// <summary>
        /// The null checks keep the first references if Init is called again on the same wrapper.
        /// </summary>
        public void Init(Transform trans)
        {
            if (_listObj == null)
            {
                _listObj = trans.gameObject;
            }
			if (_backgroundObj == null) {
				_backgroundObj = trans.Find ("BackGround").gameObject;
			}
            if (_tierIconSprite == null)
            {
                _tierIconSprite = trans.Find("TierIcon").GetComponent<UISprite>();
            }
            if (_rewardItemGrid == null)
            {
                _rewardItemGrid = trans.Find("RewardItemList").GetComponent<UIGrid>();
            }
            if (_tierNameLabel == null)
            {
                _tierNameLabel = trans.Find("Tier").GetComponent<UILabel>();
            }
            if (_pointTermsLabel == null)
            {
                _pointTermsLabel = trans.Find("PointTerms").GetComponent<UILabel>();
            }
            if (_rankTermsLabel == null)
            {
                _rankTermsLabel = trans.Find("RankTerms").GetComponent<UILabel>();
            }
        }

        public void SetActive(bool value)
        {
            _listObj.SetActive(value);
        }

        /// <summary>
        /// Re-activates the row first, because an earlier update with more tiers may have hidden
        /// it. isPlayReward chooses PlayReward over RewardGroupID as the group drawn into the row's
        /// item grid.
        /// </summary>
        public void SetData(PvpRankData rankData, bool isPlayReward, bool isShowBackGround)
        {
            SetActive(true);
            _tierIconSprite.spriteName = rankData.TierIcon;
            _tierNameLabel.SetTextByLocalizedString(rankData.TierNameID);
            _pointTermsLabel.SetTextByLocalizedString("GameUI_WindowColosseum_BPRoundUp", rankData.MinBattlePoint);

            _backgroundObj.SetActive(isShowBackGround);

            UIHelper.instance.SetPvpRewardData(_rewardItemGrid, isPlayReward ? rankData.PlayReward : rankData.RewardGroupID);

			// Fetches the row with the next lower PvpRankID and the same range type, whose maximum
			// serves as this tier's lower bound; null means there is no such row, so the range
			// starts from the beginning.
			PvpRankData nextPvpationRankData = TableManager.instance.GetTable<PvpRankTable>().GetPvpRankData(rankData.ColosseumID, rankData.PvpRankID - 1, rankData.CheckRewardRange);

            // Range type 0 shows ranking positions; any other value shows fractions as
            // percentages. With an integer example where the lower row's maximum is 10 and this
            // one's is 50, the label shows the ranking text for 11, a tilde, then the text for 50.
            if(rankData.CheckRewardRange == 0)
            {
				if (nextPvpationRankData == null) {
					_rankTermsLabel.SetTextByLocalizedString ("GameUI_WindowColosseum_PvpRanking", rankData.RewardRange_Max_Int);
				} 
				else {
					// The +1 starts this tier just after the lower row's last position.
					string nextRankValue = string.Format (TableManager.instance.GetStringData ("GameUI_WindowColosseum_PvpRanking"), nextPvpationRankData.RewardRange_Max_Int + 1);
					string currentRankValue = string.Format (TableManager.instance.GetStringData ("GameUI_WindowColosseum_PvpRanking"), rankData.RewardRange_Max_Int);
					string resultValue = string.Format ("{0} ～ {1}", nextRankValue, currentRankValue);
					_rankTermsLabel.SetText (resultValue);
				}
            }
            else
            {
				if (nextPvpationRankData == null) {
					// With no lower row the percent range starts at 0, so a maximum of 0.25 gives
					// "0 ～ 25%".
					string resultValue = string.Format ("0 ～ {0}%",  rankData.RewardRange_Max_Float * 100);
					_rankTermsLabel.SetTextByLocalizedString ("GameUI_WindowColosseum_RankRoundUp", resultValue);
				} else {
					// Both fractions are scaled to percent, so 0.25 and 0.5 give "25 ～ 50%".
					string resultValue = string.Format ("{0} ～ {1}%", nextPvpationRankData.RewardRange_Max_Float * 100, rankData.RewardRange_Max_Float * 100);
					_rankTermsLabel.SetTextByLocalizedString ("GameUI_WindowColosseum_RankRoundUp", resultValue);
				}
            }
        }
    }

	void UpdateCategory()
	{
		int checkBoxIndex = _checkBoxGroup.GetSelectCheckBoxIndex ();
		// Tab index 0 maps to isPlayReward false, meaning RewardGroupID; any other index shows
		// PlayReward.
		List<PvpRankData> rankDataList = TableManager.instance.GetTable<PvpRankTable>().GetPvpRankListData(ColosseumManager.Instance.selectedColossumID);
		int count = 0;
		for (int d = 0; d < rankDataList.Count; d++) 
		{
			if (rankDataList [d].MinBattlePoint == -1) 
			{
				continue;
			}
			RewardListItem item = GetRewardListItem (count);
			// The background alternates on the table index d rather than on the visible count, so
			// odd table indices get it. A skipped -1 row can therefore leave two adjacent visible
			// rows with the same background.
			bool isShowBackGround = d != 0 ? d % 2 == 1 : false;
			item.SetData (rankDataList [d], checkBoxIndex == 0 ? false : true, isShowBackGround);
			++count;
		}
		// Hides rows left over from a longer list; for example, with 8 pooled rows and 5 filled,
		// rows 5 to 7 are hidden.
		for(int b = count; b < _rewardListItemList.Count; ++b)
		{
			_rewardListItemList[b].SetActive(false);
		}

		// Repositions after the activations change so hidden rows leave no gaps, then returns the
		// scroll view to its start.
		_grid.Reposition ();
		_scrollView.ResetPosition ();
	}

    #endregion
}
