/// <summary>
/// Sends an AI transition command to every live monster with monsterId at frame.
/// </summary>
public class ActorTransition : ActorFrameEvent
{
    public string monsterId = string.Empty;
    public string command = string.Empty;
}
