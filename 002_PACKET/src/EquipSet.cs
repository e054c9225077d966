/*
 * Shows one equipment set as a row of equipment icons, one for each equipment part from Helmet up
 * to but not including Max. Awake builds the icons once, under slot objects named after each part.
 * SetData then fills or hides each icon from a character's set at a given index, and
 * ChangeDisplayType restyles all of them. A click on an icon is passed up to the slot object that
 * holds it.
 */
using UnityEngine;
using System.Collections.Generic;

public class EquipSet : MonoBehaviour
{

    /// <summary>
    /// Icons are kept in part order: index 0 is the Helmet slot, so an index here equals the part's
    /// offset from Helmet.
    /// </summary>
    private List<UIEquipIcon> _equipItemList;

    private void Awake()
    {

        if (null == _equipItemList)
        {
            _equipItemList = new List<UIEquipIcon>();
			for (int i = (int)CharacterEquipParts.Helmet; i < (int)CharacterEquipParts.Max; ++i)
            {
                CharacterEquipParts parts = (CharacterEquipParts)i;

                // Each part needs a child at EquipSlot/<part name>. If one is missing, Find
                // returns null and the .gameObject access throws.
                GameObject obj = NGUITools.AddChild(transform.Find(string.Format("EquipSlot/{0}", parts.ToString())).gameObject, jRes.LoadData<GameObject>("UI/M4_UI/ItemUI/EquipIcon"));
                UIEquipIcon equipIcon = obj.GetComponent<UIEquipIcon>();
                // The handler is bound by method name, so renaming OnItemClick breaks the click.
                equipIcon.AddClickEvent(new EventDelegate(this, "OnItemClick"));
                equipIcon.AddHoldEvent(null);

                UIDragScrollView dragScroll = obj.GetComponent<UIDragScrollView>();
                // Removing the drag component stops drags on these icons from being forwarded to a
                // parent scroll view.
                Destroy(dragScroll);

                _equipItemList.Add(equipIcon);
            }
        }
    }

    public void OnItemClick(GameObject obj)
    {
        obj.transform.parent.SendMessage("OnClick");
    }

    public void SetData(CharacterData data, int index)
    {
        EquipItemSet itemSet = data.GetEquipItemSet(index);

        // The set's part index is used directly as the icon index, so partsList must follow the
        // same part order and be no longer than the icon list.
        for (int i = 0; i < itemSet.partsList.Count; i++)
        {
            if (itemSet.partsList[i].IsValid())
            {
                EquipData equipData = GameManager.instance.playerData.GetEquipData(itemSet.partsList[i]);
                if (equipData == null)
                {
                    GLog.Debug.LogError("not find equip data. " + itemSet.partsList[i]);
                    // Returns on the first missing equip data, so icons after that part keep
                    // whatever they showed before.
                    return;
                }

                _equipItemList[i].UpdateEquipData(equipData);
                _equipItemList[i].gameObject.SetActive(true);
            }
            else
            {
                _equipItemList[i].gameObject.SetActive(false);
            }
        }
    }

    public void FindInventory()
    {
        WindowInventory windowInventory = WindowManager.instance.GetWindow<WindowInventory>();
        if (null != windowInventory)
        {
            windowInventory.SetInventory(ItemMenuType.EQUIP);
            // Opens the inventory in equip mode, limited to one selection, with the default key
            // and part None.
            windowInventory.GetInventoryBox().selectMaxCount = 1;
            windowInventory.GetInventoryBox().SetEquipInventoryItem(EquipmentKeyType.DefaultValue, CharacterEquipParts.None);
            windowInventory.SetWindowActive(true);
        }
    }

    public void EquipParts(EquipData data)
    {
    }

    public void UnEquipParts(EquipData data)
    {

    }

    public void ChangeDisplayType(IconDisplayType type)
    {
        for (int i = 0; i < _equipItemList.Count; ++i)
        {
            _equipItemList[i].ChangeCategory(type);
        }
    }

}
