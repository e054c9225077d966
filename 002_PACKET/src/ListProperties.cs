/// <summary>
/// Layout of a ListView: the visible area, the item size and where the first item sits.
/// </summary>
public class ListProperties
{
    public bool isVertical = true;
    /// <summary>Lines shown at once.</summary>
    public int max_lineCount;
    /// <summary>Items per line in a grid.</summary>
    public int max_gridCount = 1;
    public float listWidth;
    public float listHeight;
    public float itemWidth;
    public float itemHeight;
    /// <summary>Centre of the first item along the scroll axis.</summary>
    public float itemTopPosition;
    public float itemPosZ;
    /// <summary>Centre of the first column of a grid, across the scroll axis.</summary>
    public float offset_gridPosition;
}
