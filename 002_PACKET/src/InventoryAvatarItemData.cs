/// <summary>
/// List entry wrapping AvatarData with a position. A non-null item's isNewItem flag is refreshed
/// from NavigatorManager by its guid.
/// </summary>
public class InventoryAvatarItemData : ListItemData
{
	public AvatarData info;
	public bool isSelected = false;

	public InventoryAvatarItemData(int _index, AvatarData _info)
	{
		index = _index;
		info = _info;
        if (info != null)
        {
            info.isNewItem = NavigatorManager.Instance.CheckNavigator(NavigatorManager.NAVIGATOR_TYPE.AVATAR_ITEM, _info.guid);
        }
	}
}
