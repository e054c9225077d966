/*
 * Loads the break reward sheet from Resources, either at once or as a coroutine. Each row is
 * parsed into an EquipBreakRewardData keyed by its group id. GetEquipBreakReward then returns the
 * rewards for a group.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Equipment break rewards per reward group: gold cost, item ids and counts ('|' separated, in
/// matching order).
/// </summary>
public class EquipBreakRewardTable : Table
{
    const string TABLE_FILE_NAME = "Xmls/Tables/EquipBreakRewardTable";

    private Dictionary<string, EquipBreakRewardData> _equipBreakRewardList = new Dictionary<string, EquipBreakRewardData>();

    public override void LoadTable()
    {
        ParseTableNew(Resources.Load(TABLE_FILE_NAME) as TextAsset, ParseEquipBreakReward);
    }

    public override IEnumerator LoadTableAsync()
    {
        yield return LoadAsyncAndParse(TABLE_FILE_NAME, ParseEquipBreakReward);
    }

    private void ParseEquipBreakReward(string[] data)
    {
        EquipBreakRewardData item = new EquipBreakRewardData();
        // A row is kept only when ParseLine fills the four fields and there are as many reward ids
        // as counts; a row with 3 ids and 2 counts is dropped.
        if (ParseLine(data, item,
                        new DataFieldDesc("m_GroupID"),
                        new DataFieldDesc("m_GoldCost"),
                        new DataFieldDesc("m_EtcRewardIDs"),
                        new DataFieldDesc("m_EtcRewardCounts")) == true
            && item.m_EtcRewardIDs.Count == item.m_EtcRewardCounts.Count)
        {
            // A repeated group id overwrites the earlier row, so the last row in the file wins.
            _equipBreakRewardList[item.m_GroupID] = item;
        }
    }

    public EquipBreakRewardData GetEquipBreakReward(string groupId)
    {
        EquipBreakRewardData item;
        // A null or unknown group id returns null instead of throwing.
        if (groupId != null && _equipBreakRewardList.TryGetValue(groupId, out item))
            return item;
        return null;
    }
}
