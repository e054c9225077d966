using System.Collections.Generic;

/// <summary>
/// The boss state (hp, stun, parts) synced at a zone clear and applied when the boss appears again.
/// </summary>
public class NestSyncTargetMonsterData
{
    public int hp;
    public float stunValues;
    public List<NestSyncTargetPartsData> partsDatas = new List<NestSyncTargetPartsData>();

    public void Clear()
    {
        hp = 0;
        stunValues = 0f;
        partsDatas.Clear();
    }

    public void AddPartsData(NestSyncTargetPartsData data)
    {
        partsDatas.Add(data);
    }
}
