using System.Collections.Generic;

/// <summary>
/// Composing: material item and count into a result item, for gold.
/// </summary>
public class ComposeTable
{
    public EtcItemUseType useType;
    public int goldCost;
    public int materialItemID;
    public int materialItemCount;
    public int resultItemID;
    public int resultItemCount;
}
