/// <summary>
/// One objective of a mission (MissionData table): a target id and how many of it count. The
/// running count is kept here while the mission is played.
/// </summary>
public class MissionTypeData
{
    public bool isHardMode;
    public string targetId;
    public int targetCount;
    public int currentCount;

    public virtual bool IsClear()
    {
        return currentCount >= targetCount;
    }

    public void ResetCount()
    {
        currentCount = 0;
    }
}
