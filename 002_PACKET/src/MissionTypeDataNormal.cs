/// <summary>
/// Kill objective: targetCount monsters of id targetId.
/// </summary>
public class MissionTypeDataNormal : MissionTypeData
{
    /// <summary>
    /// Counts one kill when the monster is this objective's target; true when it counted.
    /// </summary>
    public bool AddKill(string monsterId)
    {
        if (string.IsNullOrEmpty(targetId) || targetId != monsterId)
            return false;

        if (currentCount < targetCount)
            ++currentCount;

        return true;
    }
}
