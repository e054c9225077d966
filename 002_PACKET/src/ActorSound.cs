/// <summary>
/// A sound played at frame.
/// </summary>
public class ActorSound : ActorFrameEvent
{
    public string soundName = string.Empty;
    public float soundVolume = 1f;
    public int play2D;
}
