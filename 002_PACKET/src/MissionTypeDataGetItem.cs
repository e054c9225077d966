/// <summary>
/// Item objective: targetCount pieces of item targetId picked up (id as text).
/// </summary>
public class MissionTypeDataGetItem : MissionTypeData
{
}
