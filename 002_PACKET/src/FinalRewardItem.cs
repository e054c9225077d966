/*
 * Shows one daily final-mission reward slot. SetData stores the mission definition and the
 * player's progress record, fills the icon, amount and target labels, and then picks either the
 * reward view or the cleared mark. Child widgets are found by name on first access and cached, so
 * those child objects must exist under this transform.
 */
using UnityEngine;

public class FinalRewardItem : MonoBehaviour {

	UISprite _iconRewardEtcSprite;
	UILabel _rewardCountLabel;
	UILabel _clearCountLabel;
	GameObject _clearIconObj;

	DailyFinalMissionInfo _fmInfo;
	DailyFinalMissionData _fmData;

	public UISprite iconRewardEtcSprite {
		get {
			if(_iconRewardEtcSprite == null) {
				_iconRewardEtcSprite = transform.Find("Icon_Reward_Etc").GetComponent<UISprite>();
			}
			return _iconRewardEtcSprite;
		}
	}

	public UILabel rewardCountLabel {
		get {
			if(_rewardCountLabel == null) {
				_rewardCountLabel = transform.Find("Label_RewardCount").GetComponent<UILabel>();
			}
			return _rewardCountLabel;
		}
	}

	public UILabel clearCountLabel {
		get {
			if(_clearCountLabel == null) {
				_clearCountLabel = transform.Find("ClearCount").GetComponent<UILabel>();
			}
			return _clearCountLabel;
		}
	}

	public GameObject clearIconObj {
		get {
			if(_clearIconObj == null) {
				_clearIconObj = transform.Find("ClearIcon").gameObject;
			}
			return _clearIconObj;
		}
	}

	public DailyFinalMissionInfo fmInfo {
		get{ return _fmInfo; }
	}

	public DailyFinalMissionData fmData {
		get{ return _fmData; }
	}

	/// <summary>
	/// fmInfo must be non-null, while fmData may be null when there is no progress, which shows the
	/// slot as not cleared. Only the Etc and EtcItem reward types set the sprite, so other types
	/// keep the prefab's sprite. An amount of 1500 renders as "x 1,500" under a culture that groups
	/// with commas.
	/// </summary>
	public void SetData(DailyFinalMissionInfo fmInfo, DailyFinalMissionData fmData) {
		_fmInfo = fmInfo;
		_fmData = fmData;

		if(fmInfo.rewardType == DailyMissionRewardType.Etc || fmInfo.rewardType == DailyMissionRewardType.EtcItem) {
			iconRewardEtcSprite.spriteName = UIHelper.instance.GetRewardEtcTypeSpriteIconName_DailyMission(fmInfo.rewardId);
		}
		rewardCountLabel.text = string.Format("x {0:N0}", fmInfo.rewardAmount);
		clearCountLabel.text = fmInfo.termsValue.ToString();

		if(fmData == null) {
			SetVisibleClearIcon(false);
		}
		else {
			SetVisibleClearIcon(fmData.rewarded);
		}
	}

	/// <summary>
	/// The two views are exclusive: true shows the clear icon and hides the reward icon and count,
	/// and false does the reverse.
	/// </summary>
	public void SetVisibleClearIcon(bool active) {
		clearIconObj.SetActive(active);
		iconRewardEtcSprite.gameObject.SetActive(!active);
		rewardCountLabel.gameObject.SetActive(!active);
	}
}
