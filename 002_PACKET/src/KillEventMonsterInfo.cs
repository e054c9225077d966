/// <summary>
/// An event monster killed in a quest; sent with /quest/clear.
/// </summary>
public class KillEventMonsterInfo
{
    public string zoneId;
    public int spawnId;
    public string monsterId;
}
