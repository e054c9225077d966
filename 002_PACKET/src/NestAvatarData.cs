using System.Collections.Generic;

/// <summary>
/// An avatar (costume) of a nest party member, as received from the relay.
/// </summary>
public class NestAvatarData
{
    public int AvatarID;
    public bool bShow;
    public List<NestOption> avatarOptions = new List<NestOption>();
}
