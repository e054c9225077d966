/// <summary>
/// Sources of a camera follow-speed change, most urgent last.
/// </summary>
public enum CameraSpeedType
{
    NONE = 0,
    ACTION_ENEMY,
    ACTION_ARMY,
    SKILL_ENEMY,
    SKILL_ARMY,
    DIE_ARMY
}
