/*
 * Shows colosseum rules in two panels switched by a check box group: index 0 shows the general
 * rule scroll view and index 1 the rank table. Awake finds the children, wires the close button to
 * hide the popup and builds the rank rows once through InitRule. Rows are not pooled or rebuilt,
 * so they reflect the colosseum selected when Awake ran. OnEnable resets both scroll positions and
 * reapplies the current tab each time the popup opens.
 */
using UnityEngine;
using System.Collections.Generic;

public class PopupColosseumRule : MonoBehaviour {

    UI_CheckBoxGroup _checkBoxGroup;

    UIScrollView _pvpRuleScrollView;

    GameObject _rankRulePrefab;

    UIScrollView _pvpRankRuleScrollView;

    UIGrid _pvpRankRuleGrid;

    GameObject _ruleObj;

    GameObject _rankRuleObj;

    void Awake()
    {
        if(_checkBoxGroup == null)
        {
            _checkBoxGroup = transform.Find("Window/CategoryBox").GetComponent<UI_CheckBoxGroup>();
            _checkBoxGroup.UpdateState = UpdateCategory;
        }

        if(_pvpRuleScrollView == null)
        {
            _pvpRuleScrollView = transform.Find("Window/ScrollViewBox/PvpRule/Scroll View").GetComponent<UIScrollView>();
        }

        if(_rankRulePrefab == null)
        {
            _rankRulePrefab = jRes.LoadData<GameObject>("UI/M4_UI/ScrollViewItem/RankListItem", "None");
        }

        if(_pvpRankRuleScrollView == null)
        {
            _pvpRankRuleScrollView = transform.Find("Window/ScrollViewBox/PvpRankRule/Scroll View").GetComponent<UIScrollView>();
        }

        if(_pvpRankRuleGrid == null)
        {
            _pvpRankRuleGrid = transform.Find("Window/ScrollViewBox/PvpRankRule/Scroll View/Grid").GetComponent<UIGrid>();
        }

        if(_ruleObj == null)
        {
            _ruleObj = transform.Find("Window/ScrollViewBox/PvpRule").gameObject;
        }

        if(_rankRuleObj == null)
        {
            _rankRuleObj = transform.Find("Window/ScrollViewBox/PvpRankRule").gameObject;
        }

        UIButton btnClose = transform.Find("Window/ButtonClose").GetComponent<UIButton>();
		if (btnClose.onClick.Count == 0) {
			btnClose.onClick.Add(new EventDelegate(this, "SetActive"));
			btnClose.onClick[0].parameters [0].value = false;
		}

        // InitRule has to come after the lookups above because it uses the grid, the prefab and
        // the check box group.
        InitRule();


    }

    private void OnEnable()
    {
        _pvpRuleScrollView.ResetPosition();
        _pvpRankRuleScrollView.ResetPosition();
        UpdateCategory();
    }

    /// <summary>
    /// Adds one prefab row per rank entry in table order and skips entries whose MinBattlePoint is
    /// -1. Each row's wrapper is not kept after it is filled, so later code cannot change the rows.
    /// </summary>
    void InitRule()
    {
		List<PvpRankData> rankDataList = TableManager.instance.GetTable<PvpRankTable>().GetPvpRankListData(ColosseumManager.Instance.selectedColossumID);
        for (int d = 0; d < rankDataList.Count; d++ )
        {
            if(rankDataList[d].MinBattlePoint == -1)
            {
                continue;
            }
            GameObject obj = NGUITools.AddChild(_pvpRankRuleGrid.gameObject, _rankRulePrefab);
            RankRuleListItem item = new RankRuleListItem();
            item.Init(obj.transform);
            // Odd table indices get the background; because d also counts skipped entries, two
            // adjacent visible rows can match.
            bool isShowBackGround = d != 0 ? d % 2 == 1 : false;
            item.SetData(rankDataList[d], isShowBackGround);
        }

        // Runs only after the rows exist, since changing the check box state may call
        // UpdateCategory through UpdateState.
        _checkBoxGroup.SetCheckBoxState(0, false);
    }

    public void SetActive(bool value)
    {
        gameObject.SetActive(value);
    }

    /// <summary>
    /// Any index other than 0 or 1 hides both panels.
    /// </summary>
    void UpdateCategory()
    {
        int checkBoxIndex = _checkBoxGroup.GetSelectCheckBoxIndex();
        _ruleObj.SetActive(checkBoxIndex == 0);
        _rankRuleObj.SetActive(checkBoxIndex == 1);
    }

    #region UI_ACTION

    /// <summary>
    /// Uses the same lookup and range-label rules as the reward rows, but without a reward grid or
    /// SetActive, so these rows are never hidden.
    /// </summary>
    public class RankRuleListItem
    {
        GameObject _backgroundObj;

        UISprite _tierIconSprite;

        UILabel _tierNameLabel;

        UILabel _rankPointLabel;

        UILabel _rankLabel;

        public void Init(Transform trans)
        {
            if(_backgroundObj == null)
            {
                _backgroundObj = trans.Find("BackGround").gameObject;
            }
            if(_tierIconSprite == null)
            {
                _tierIconSprite = trans.Find("TierIcon").GetComponent<UISprite>();
            }
            if(_tierNameLabel == null)
            {
                _tierNameLabel = trans.Find("TierName").GetComponent<UILabel>();
            }
            if(_rankPointLabel == null)
            {
                _rankPointLabel = trans.Find("RankPoint").GetComponent<UILabel>();
            }
			if(_rankLabel == null)
			{
				_rankLabel = trans.Find("Rank").GetComponent<UILabel>();
			}
        }

        public void SetData(PvpRankData rankData, bool isShowBackground)
        {
            _tierIconSprite.spriteName = rankData.TierIcon;
            _tierNameLabel.SetTextByLocalizedString(rankData.TierNameID);
            _rankPointLabel.SetTextByLocalizedString("GameUI_WindowColosseum_BPRoundUp",rankData.MinBattlePoint);
			// The row with the next lower PvpRankID and the same range type supplies the lower
			// bound; null means the range starts from the beginning.
			PvpRankData nextPvpationRankData = TableManager.instance.GetTable<PvpRankTable>().GetPvpRankData(rankData.ColosseumID, rankData.PvpRankID - 1, rankData.CheckRewardRange);

			// Range type 0 shows ranking positions. For example, if the lower row's maximum is 10
			// and this one's is 50, the label shows the ranking text for 11, a tilde, then the
			// text for 50. Other range types show percentages, so 0.25 and 0.5 give "25 ～ 50%".
			if (rankData.CheckRewardRange == 0) {
				if (nextPvpationRankData == null) {
					_rankLabel.SetTextByLocalizedString ("GameUI_WindowColosseum_PvpRanking", rankData.RewardRange_Max_Int);
				} else {
					string nextRankValue = string.Format (TableManager.instance.GetStringData ("GameUI_WindowColosseum_PvpRanking"), nextPvpationRankData.RewardRange_Max_Int + 1);
					string currentRankValue = string.Format (TableManager.instance.GetStringData ("GameUI_WindowColosseum_PvpRanking"), rankData.RewardRange_Max_Int);
					string resultValue = string.Format ("{0} ～ {1}", nextRankValue, currentRankValue);
					_rankLabel.SetText (resultValue);
				}
			} else {
				if (nextPvpationRankData == null) {
					string resultValue = string.Format ("0 ～ {0}%",  rankData.RewardRange_Max_Float * 100);
					_rankLabel.SetTextByLocalizedString ("GameUI_WindowColosseum_RankRoundUp", resultValue);
				} else {
					string resultValue = string.Format ("{0} ～ {1}%", nextPvpationRankData.RewardRange_Max_Float * 100, rankData.RewardRange_Max_Float * 100);
					_rankLabel.SetTextByLocalizedString ("GameUI_WindowColosseum_RankRoundUp", resultValue);
				}
			}

            _backgroundObj.SetActive(isShowBackground);
            
        }
    }

    #endregion
}
