/*
 * Holds the per-row data for the equipment list and caches each row's icon and overlay objects
 * when the row is added.
 */
using UnityEngine;
using System;

public class InventoryEquipItemData : ListItemData
{
	public EquipData info;
	public Boolean isSelected;

	/// <summary>
	/// A null item is allowed; only a non-null item gets its new-item flag set from the navigator
	/// check on its guid.
	/// </summary>
	public InventoryEquipItemData(int _index, EquipData _info)
	{
		index = _index;
		info = _info;
        if (_info != null)
        {
            info.isNewItem = NavigatorManager.Instance.CheckNavigator(NavigatorManager.NAVIGATOR_TYPE.EQUIP_ITEM, _info.guid);
        }
    }
}

public class InventoryEquipListItem : ListItem {

	public UIEquipIcon equipIcon;
	public GameObject blindGameObject;
	public GameObject iconSelectObject;
	public GameObject IconSelectBaseObject;

	/// <summary>
	/// The child lookups run before the base call, so the overlay fields are already set when the
	/// base class handles the row.
	/// </summary>
	public override void OnItemAdd(ListItemData _data, ListView _listView)
	{
		equipIcon = gameObject.GetComponent<UIEquipIcon>();

		blindGameObject = transform.Find("Blind").gameObject;
		iconSelectObject = transform.Find("IconSelect").gameObject;
		IconSelectBaseObject = transform.Find("IconSelectBase").gameObject;

		base.OnItemAdd(_data, _listView);
    }
}
