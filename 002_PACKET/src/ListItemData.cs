/// <summary>
/// One entry of a ListView: its position in the list and, for lists of mixed heights, its size.
/// </summary>
public class ListItemData
{
    public int index;

    /// <summary>Height (vertical list) of this entry when it differs from the list's item height.</summary>
    public float size;
}
