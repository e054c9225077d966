/// <summary>
/// A monster spawned in a nest run, kept so it can be created again.
/// </summary>
public class NestSpawnedMonsterInfo
{
    public int team;
    public CharacterKeyType guid;
    public string monsterID;
    public int level;
    public int triggerIdx;
    public bool effect;
    public string ai;
    public string customAni;
    public int spawnID;
}
