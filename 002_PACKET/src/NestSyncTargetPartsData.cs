/// <summary>
/// State of one boss part (hp, broken) synced at a zone clear.
/// </summary>
public class NestSyncTargetPartsData
{
    public int id;
    public int hp;
    public bool isBreak;
}
