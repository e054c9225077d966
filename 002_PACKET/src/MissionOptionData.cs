/// <summary>
/// A mission limit (time, revivals, item use) and its value.
/// </summary>
public class MissionOptionData
{
    public MISSION_OPTION option;
    public int targetValue;

    public MissionOptionData(MISSION_OPTION option)
    {
        this.option = option;
    }
}
