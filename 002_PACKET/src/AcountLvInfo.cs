
/// <summary>
/// Limits and rewards of an account level.
/// </summary>
public class AcountLvInfo
{
    public int acountLv;
    public int maxAp;
    public int rewardAP;
    public int maxFriend;
}
