/// <summary>
/// Common reply fields: a success flag and an err string, inherited by the derived packets.
/// </summary>
public class PacketBase
{
    public bool success;
    public string err;
}
