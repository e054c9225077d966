/// <summary>
/// A friend's online state from the relay FRIEND_STATUS packet; handed to chat handlers as JSON.
/// </summary>
public class friend_status
{
    public string friend_guid;
    public int status;
    public int flag;
}
