/// <summary>
/// A chat message as JSON text inside the relay SEND packet. mode tells its kind (30000 system,
/// 30003 party, ...).
/// </summary>
public class ChatPacket
{
    public int mode;
    public string name;
    public string message;
    public string sendPlayer;
    public string recvPlayer;
    public string imoticon;
    public string channel;
}
