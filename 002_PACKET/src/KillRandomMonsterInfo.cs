/// <summary>
/// A random (treasure) monster killed in a quest; sent with /quest/clear.
/// </summary>
public class KillRandomMonsterInfo
{
    public string zoneId;
    public int spawnId;
    public string monsterId;
}
