/*
 * Fills one day box of the attendance window. It sets the day's label, the received and today
 * marks, and the reward icon. The rewards come from DailyRewardTable's list for the window's
 * reward group, where day 1 maps to index 0. SetInfo stores the window that GetInfo and
 * SetLastRewardInfo read, so it has to run before them.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One day of the attendance sheet: the day's reward and the received / today marks.
/// </summary>
public class UIDailyRewardInfo : MonoBehaviour
{
    /// <summary>
    /// One-based day this box stands for. SetLastRewardInfo overwrites it with the list's length.
    /// </summary>
    public int dayNum = 1;

    private WindowAttendance _window;

    /// <summary>Puts the reward's icon (equipment, item or currency) under the parent.</summary>
    public static GameObject AddRewardIcon(GameObject parent, DailyRewardInfo info)
    {
        if (info == null)
        {
            return null;
        }

        // Only equipment and etc items get their own icon kinds. Every other reward type goes to
        // AddMoneyIcon with the type id and count.
        switch (info._rewardType)
        {
            case PandoraChestRewardType.EquipItem:
                return StaticFunction.AddEquipIcon(parent, new EquipData(info._rewardTypeId), IconDisplayType.RARITY);
            case PandoraChestRewardType.EtcItem:
                return StaticFunction.AddEtcIcon(parent, new ItemData(info._rewardTypeId, info._rewardCount), IconDisplayType.RARITY);
            default:
                return StaticFunction.AddMoneyIcon(parent, info._rewardTypeId, info._rewardCount, true);
        }
    }

    private DailyRewardInfo GetInfo(int day)
    {
        List<DailyRewardInfo> list = TableManager.instance.GetTable<DailyRewardTable>().GetDailyRewardInfoList(_window.dailyRewardGroup);
        // Days outside 1..Count give null, and AddRewardIcon then adds no icon. With 7 entries,
        // day 3 reads list[2], while day 0 or day 8 gives nothing.
        if (list == null || day < 1 || day > list.Count)
        {
            return null;
        }

        return list[day - 1];
    }

    /// <summary>Shows this day: received when before today (or today once checked).</summary>
    public void SetInfo(WindowAttendance window)
    {
        _window = window;
        int today = window.dailyRewardDay;
        // With today 4 and not yet checked, days 1 to 3 show received and day 4 shows only the
        // today mark. Once isChecked is set, day 4 shows received too.
        bool received = dayNum < today || (dayNum == today && window.isChecked);

        // The day label is optional, but Received, Today and Item are found without a null check.
        Transform dayLabel = transform.Find("LabelDay");
        if (dayLabel != null)
        {
            dayLabel.GetComponent<UILabel>().text = dayNum.ToString();
        }

        transform.Find("Received").gameObject.SetActive(received);
        transform.Find("Today").gameObject.SetActive(dayNum == today);

        GameObject rewardBox = transform.Find("Item").gameObject;
        // Old icons are removed first, so calling SetInfo again does not stack rewards.
        NGUITools.DestroyChildren(rewardBox.transform);
        AddRewardIcon(rewardBox, GetInfo(dayNum));
    }

    /// <summary>This box shows the sheet's last (biggest) reward instead.</summary>
    public void SetLastRewardInfo()
    {
        List<DailyRewardInfo> list = TableManager.instance.GetTable<DailyRewardTable>().GetDailyRewardInfoList(_window.dailyRewardGroup);
        if (list == null || list.Count == 0)
        {
            return;
        }

        // The box now stands for the last day. For a 7 entry list dayNum becomes 7.
        dayNum = list.Count;
        GameObject rewardBox = transform.Find("Item").gameObject;
        NGUITools.DestroyChildren(rewardBox.transform);
        AddRewardIcon(rewardBox, list[list.Count - 1]);
        // Marked received only when the current day is past the last one, for example
        // dailyRewardDay 8 or more with 7 entries.
        transform.Find("Received").gameObject.SetActive(_window.dailyRewardDay > dayNum);
    }
}
