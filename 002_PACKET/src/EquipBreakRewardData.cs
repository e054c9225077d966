using System.Collections.Generic;

/// <summary>
/// What breaking an equipment of a reward group gives and costs.
/// </summary>
public class EquipBreakRewardData
{
    public string m_GroupID;
    public int m_GoldCost;
    public List<int> m_EtcRewardIDs = new List<int>();
    public List<int> m_EtcRewardCounts = new List<int>();
}
