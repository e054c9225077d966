/// <summary>
/// A chat channel and how many users are in it.
/// </summary>
public class channel_data
{
    public int channel;
    public int user_count;
}
