/// <summary>
/// A position message sent through the chat channel as JSON.
/// </summary>
public class relay_message
{
    public POSITION position;
    public PlayerKeyType user_index;
}
