/// <summary>
/// Wave objective: cleared once the last wave of the mission is beaten (count 1).
/// </summary>
public class MissionTypeDataWave : MissionTypeData
{
}
