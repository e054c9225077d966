/// <summary>
/// A window where the actor may turn (ROTATE_ABLE), be hit (HIT_ABLE) or play slower
/// (SPEED_REDUCE); multiplication is the turn or speed factor.
/// </summary>
public class ActorAble : ActorFrameEvent
{
    public float multiplication = 1f;
    public int rotateAfter;
}
