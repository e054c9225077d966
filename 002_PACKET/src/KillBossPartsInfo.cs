/// <summary>
/// A boss part broken in a quest; sent with /quest/clear.
/// </summary>
public class KillBossPartsInfo
{
    public string zoneId;
    public int spawnId;
    public string monsterId;
    public int partId;
}
