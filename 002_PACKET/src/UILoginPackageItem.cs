/*
 * Shows one day of the login reward list. UpdateLoginPackageData binds the child widgets once,
 * writes the day and count, switches the received mark, and replaces the reward icon under the
 * Reward child.
 */
using UnityEngine;

/// <summary>
/// One day of the login package: the day number, its reward, and whether it was received.
/// </summary>
public class UILoginPackageItem : MonoBehaviour
{
    private UILabel _dayLabel;
    private UILabel _countLabel;
    private GameObject _receivedObj;
    private GameObject _rewardObj;

    private void Bind()
    {
        // The day label doubles as the "already bound" flag, so the four child lookups run only
        // once. The children must exist, because nothing here checks them.
        if (_dayLabel != null)
        {
            return;
        }

        _dayLabel = transform.Find("LabelDay").GetComponent<UILabel>();
        _countLabel = transform.Find("LabelCount").GetComponent<UILabel>();
        _receivedObj = transform.Find("Received").gameObject;
        _rewardObj = transform.Find("Reward").gameObject;
    }

    public void UpdateLoginPackageData(LoginRewardItem data, bool isReceived)
    {
        Bind();
        _dayLabel.text = data.Day.ToString();
        _countLabel.text = data.RewardCount.ToString("N0");
        _receivedObj.SetActive(isReceived);

        // Old icons are removed before the new one is added, so a reused row never stacks reward
        // icons.
        NGUITools.DestroyChildren(_rewardObj.transform);
        StaticFunction.AddMoneyIcon(_rewardObj, data.ItemId, data.RewardCount, true);
    }
}
