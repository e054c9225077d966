using UnityEngine;

/// <summary>
/// One day of a countdown login bonus: day number, the reward icon, and the received / today
/// marks.
/// </summary>
public class UILoginBonusRewardItem : MonoBehaviour
{
    public void SetInfo(int day, DailyRewardInfo info, bool isReceived, bool isToday)
    {
        transform.Find("LabelDay").GetComponent<UILabel>().text = day.ToString();
        transform.Find("Received").gameObject.SetActive(isReceived);
        transform.Find("Today").gameObject.SetActive(isToday);

        GameObject rewardBox = transform.Find("ItemBox").gameObject;
        NGUITools.DestroyChildren(rewardBox.transform);
        UIDailyRewardInfo.AddRewardIcon(rewardBox, info);
    }
}
