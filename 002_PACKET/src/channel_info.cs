/// <summary>
/// A channel's user list, as reported to the USER_LIST chat handler (JSON).
/// </summary>
public class channel_info
{
    public channel_data channel;
    public bool is_guild_channel;
    public user_data[] user_datas;
}
