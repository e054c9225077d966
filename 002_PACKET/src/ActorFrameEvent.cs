/// <summary>
/// Common part of a frame event: what it does and the frames it covers (frame is the single
/// trigger frame of one-shot events).
/// </summary>
public abstract class ActorFrameEvent : ActorJsonData
{
    public AniIdKind action;
    public int frame;
    public int frameStart;
    public int frameEnd;
}
