/// <summary>
/// How many of one monster were killed in a quest; sent with /quest/clear.
/// </summary>
public class KillMonsterInfo
{
    public string monsterId;
    public int killCnt;
}
