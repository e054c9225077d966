
/// <summary>
/// One floor of a dark lair.
/// </summary>
public class DarkLairMissionData
{
    /// <summary>
    /// DarkLairTable groups floors by this value and sorts each group by m_DarkLairFloor. Field
    /// names are given as strings in its ParseLine call.
    /// </summary>
    public int m_DarkLairGroup;
    public int m_DarkLairFloor;
    public string m_DarkLairMissionID;
    public string m_DarkLairMissionName;
    public string m_DarkLairMissionDesc;
    public ElementalType m_DarkLairElementalType;
    public string m_MainMonID;
    public int m_MonsterLevel;
    public string m_DarkLairRewardID;
    public string m_RewardIcon;
    public string m_BossImgName;
}
