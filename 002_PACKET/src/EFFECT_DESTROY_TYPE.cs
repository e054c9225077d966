/// <summary>
/// When a looping effect goes away: never by itself, after destroyArgu seconds, or when the action
/// changes.
/// </summary>
public enum EFFECT_DESTROY_TYPE
{
    None = 0,
    Time = 1,
    ActionChange = 2
}
