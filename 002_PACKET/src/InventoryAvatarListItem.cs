/*
 * List row for an avatar. OnItemAdd caches its icon, Blind and IconSelect objects before the base
 * class takes the data.
 */
using UnityEngine;

public class InventoryAvatarListItem : ListItem
{
	public UIAvatarIcon avatarIcon;
	public GameObject blindGameObject;
	public GameObject iconSelectObject;

	public override void OnItemAdd(ListItemData _data, ListView _listView)
	{
		avatarIcon = gameObject.GetComponent<UIAvatarIcon>();
		blindGameObject = transform.Find("Blind").gameObject;
		iconSelectObject = transform.Find("IconSelect").gameObject;

		base.OnItemAdd(_data, _listView);
	}
}
