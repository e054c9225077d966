/// <summary>
/// A ListView whose entries have their own heights (ListItemData.size), stacked one under another.
/// </summary>
public class StackListView : ListView
{
    protected override float GetItemStep(ListItemData itemData)
    {
        if (itemData != null && itemData.size > 0f)
        {
            return itemData.size;
        }

        return base.GetItemStep(itemData);
    }
}
