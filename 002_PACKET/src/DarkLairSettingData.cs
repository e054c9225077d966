
/// <summary>
/// A dark lair: its group of floors, images, reward and unlock; the quest state is set at run time.
/// </summary>
public class DarkLairSettingData
{
    public int m_DarkLairID;
    public int m_DarkLairGroup;
    public string m_DarkLairTitleName;
    public string m_DarkLairCardImageName;
    public string m_RewardIcon;
    public int m_OpenQuest_Vol1;
    public QuestProcess m_QuestProcess = QuestProcess.LOCKED;
    public bool m_ReceivedReward;

    /// <summary>
    /// Back to the state before any quest or reward data was applied.
    /// </summary>
    public void OnResetDarkLair()
    {
        m_QuestProcess = QuestProcess.LOCKED;
        m_ReceivedReward = false;
    }
}
