/*
 * Drives a PvP result screen by toggling the screen and its point box and by writing ranking
 * points into two optional labels.
 */
using UnityEngine;

public class Screen_PvpResult : MonoBehaviour {
	public GameObject pointBox;
	public UIScrollView scrollView;
	public UIGrid grid;
	public UILabel rankingPointLabel;
	public UILabel getRankPointLabel;

	public void ShowReward() {
		pointBox.SetActive(true);
	}

	public void SetActive(bool active, bool showReward) {
		gameObject.SetActive(active);
		// The point box follows showReward even when active is false.
		pointBox.SetActive(showReward);
	}

	public void SetActivePointBox(bool active) {
		pointBox.SetActive(active);
	}

	public void SetRankingPoint(float rankingPoint) {
		// Unassigned labels are skipped without error.
		if (rankingPointLabel != null) {
			rankingPointLabel.SetTextByLocalizedString("GameUI_WindowColosseum_RankPoint", rankingPoint);
		}
	}

	public void SetGetRankingPoint(int getRankingPoint) {
		if (getRankPointLabel != null) {
			// "N0" uses current-culture grouping without decimals, so 1500 shows as "+1,500" in an
			// English culture.
			getRankPointLabel.SetText(string.Format("+{0}", getRankingPoint.ToString("N0")));
		}
	}
}
