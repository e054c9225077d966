/// <summary>
/// Defense objective: kill targetCount monsters of id targetId while the defense targets live.
/// </summary>
public class MissionTypeDataDefense : MissionTypeDataNormal
{
}
