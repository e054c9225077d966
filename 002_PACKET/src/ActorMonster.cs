/// <summary>
/// A monster-only marker at frame.
/// </summary>
public class ActorMonster : ActorFrameEvent
{
}
