/*
 * One row of a request-job list. Awake caches child labels, reward slots and buttons by fixed
 * path. SetRequestJobItem stores the job data, fills the name, description, count and two reward
 * icons, and chooses which of the accept, cancel and complete buttons to show. The button handlers
 * pass the stored job ID to the WindowRequestJob returned by PeekWindow, so SetRequestJobItem must
 * run before any handler, or _requestJobData is null.
 */
using UnityEngine;

public class UIRequestJobItem : MonoBehaviour
{
	UILabel _nameLabel;
	UILabel _countLabel;
	UILabel _descLabel;
	GameObject _rewardObj_1;
	GameObject _rewardObj_2;
	GameObject _acceptObj;
	GameObject _cancelObj;
	GameObject _completeObj;

	public ApiClient.OnRecvHandler onAccept;
	public ApiClient.OnRecvHandler onCancel;
	public ApiClient.OnRecvHandler onComplete;

	JsonRequestJobData _requestJobData = null;

	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}

	void Awake()
	{
		// Each reference is looked up only if it is not already set.
		if (_nameLabel == null)
			_nameLabel = transform.Find("TextBox/Title").GetComponent<UILabel>();

		if (_countLabel == null)
			_countLabel = transform.Find("TextBox/Count").GetComponent<UILabel>();

		if (_descLabel == null)
			_descLabel = transform.Find("TextBox/Desc").GetComponent<UILabel>();

		if (_rewardObj_1 == null)
			_rewardObj_1 = transform.Find("RewardItem/Reward01").gameObject;

		if (_rewardObj_2 == null)
			_rewardObj_2 = transform.Find("RewardItem/Reward02").gameObject;

		if (_acceptObj == null)
			_acceptObj = transform.Find("BtnAccept").gameObject;

		if (_cancelObj == null)
			_cancelObj = transform.Find("BtnCancel").gameObject;

		if (_completeObj == null)
			_completeObj = transform.Find("BtnComplete").gameObject;
	}



	/// <summary>
	/// This adds one reward icon under parent according to its type. The item, money and avatar
	/// icons hide their own count display, because the row shows the count on Label_RewardCount.
	/// Container adds no icon, and EquipItem ignores rewardCount.
	/// </summary>
	void SetRewardEventItem(GameObject parent, DailyMissionRewardType rewardType, int rewardID, int rewardCount)
	{
		switch (rewardType)
		{
			case DailyMissionRewardType.EquipItem:
				{
					var equipData = new EquipData(rewardID);
					var iconObject = StaticFunction.AddEquipIcon(parent, equipData);
					break;
				}

			case DailyMissionRewardType.EtcItem:
				{
					var itemData = new ItemData(rewardID, rewardCount);
					var iconObject = StaticFunction.AddEtcIcon(parent, itemData);
					var itemIcon = iconObject.GetComponent<UIEtcItemIcon>();
					if (itemIcon != null && itemIcon.itemSingleCountLabel != null)
						itemIcon.itemSingleCountLabel.gameObject.SetActive(false);
				}
				break;

			case DailyMissionRewardType.Etc:
				{
					var moneyObj = StaticFunction.AddMoneyIcon(parent, rewardID, rewardCount);
					var moneyIcon = moneyObj.GetComponent<UIEtcIcon>();

					if (moneyIcon != null && moneyIcon.itemCountLabel != null)
						moneyIcon.itemCountLabel.gameObject.SetActive(false);
				}
				break;

			case DailyMissionRewardType.Container:
				break;

			case DailyMissionRewardType.AvatarItem:
				{
					var avatarData = new AvatarData(rewardID);
					var iconObject = StaticFunction.AddAvatarIcon(parent, avatarData);
					var itemIcon = iconObject.GetComponent<UIAvatarIcon>();

					if (itemIcon != null && itemIcon.countObj != null)
						itemIcon.countObj.SetActive(false);
				}
				break;
		}
	}

	public void SetRequestJobItem(JsonRequestJobData requestJobData, bool isMyRequestJob = false)
	{
		_requestJobData = requestJobData;

		_nameLabel.SetTextByLocalizedString(requestJobData.RequestJobName);
		_descLabel.SetTextTag("multiple combined: requestJobTermsType", StaticFunction.GetTermsTypeString(requestJobData));

		// The parse ignores case, and it throws if RewardType1 is not a DailyMissionRewardType
		// name.
		var rewardType1 = (DailyMissionRewardType)System.Enum.Parse(typeof(DailyMissionRewardType), requestJobData.RewardType1, true);
		var parent1 = _rewardObj_1.transform.Find("IconBox").gameObject;
		// Earlier icons are destroyed so that a reused row does not stack rewards.
		NGUITools.DestroyChildren(parent1.transform);
		SetRewardEventItem(parent1, rewardType1, requestJobData.RewardID1, requestJobData.RewardCount1);

		// N0 groups digits with no decimals, so 1500 shows as "x 1,500" (the separator depends on
		// the culture).
		_rewardObj_1.transform.Find("Label_RewardCount").GetComponent<UILabel>().text = string.Format("x {0:N0}", requestJobData.RewardCount1);


		var rewardType2 = (DailyMissionRewardType)System.Enum.Parse(typeof(DailyMissionRewardType), requestJobData.RewardType2, true);
		var parent2 = _rewardObj_2.transform.Find("IconBox").gameObject;
		NGUITools.DestroyChildren(parent2.transform);
		SetRewardEventItem(parent2, rewardType2, requestJobData.RewardID2, requestJobData.RewardCount2);

		_rewardObj_2.transform.Find("Label_RewardCount").GetComponent<UILabel>().text = string.Format("x {0:N0}", requestJobData.RewardCount2);

		// For a job that is not the player's, progress always shows as 0 out of TermsValue and
		// only accept is visible. For the player's own job, Count 3 with TermsValue 5 shows
		// "(3/5)" and cancel, while Count 5 or more shows complete instead.
		if (isMyRequestJob == false)
		{
			_countLabel.SetText(string.Format("(0/{0})", requestJobData.TermsValue));

			_acceptObj.SetActive(true);
			_cancelObj.SetActive(false);
			_completeObj.SetActive(false);
		}
		else
		{
			if (requestJobData.Count < requestJobData.TermsValue)
			{
				_cancelObj.SetActive(true);
				_completeObj.SetActive(false);
			}
			else
			{
				_cancelObj.SetActive(false);
				_completeObj.SetActive(true);
			}

			_countLabel.SetText(string.Format("({0}/{1})", requestJobData.Count, requestJobData.TermsValue));

			_acceptObj.SetActive(false);
		}
	}

	public void OnAccept()
	{
		var windowRequestJob = WindowManager.instance.PeekWindow<WindowRequestJob>();

		// Accept also passes this row's transform, while cancel and clear pass only the ID.
		windowRequestJob.OnAccept(transform, _requestJobData.ID);
	}

	public void OnCancel()
	{
		var windowRequestJob = WindowManager.instance.PeekWindow<WindowRequestJob>();

		windowRequestJob.OnCancel(_requestJobData.ID);
	}

	public void OnClear()
	{
		var windowRequestJob = WindowManager.instance.PeekWindow<WindowRequestJob>();

		windowRequestJob.OnClear(_requestJobData.ID);
	}
}
