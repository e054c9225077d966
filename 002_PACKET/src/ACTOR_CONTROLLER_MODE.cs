/// <summary>
/// What an actor controller is doing when its mode is set.
/// </summary>
public enum ACTOR_CONTROLLER_MODE
{
    NONE = 0,
    MOVE,
    ATTACK,
    DIE
}
