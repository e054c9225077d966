/// <summary>
/// Survive objective: cleared once the mission's time limit has run out with the party alive
/// (count 1).
/// </summary>
public class MissionTypeDataSurvive : MissionTypeData
{
}
