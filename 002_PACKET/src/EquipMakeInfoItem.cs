/*
 * Shows one craftable recipe as a list entry. OnItemUpdate takes an EquipMakeInfoItemData, caches
 * the item table and fills the first view. That view gets the result item's icon and name and up
 * to eight material slots. Etc material icons load at once, while equip material icons load
 * asynchronously, so those slots may fill a moment later. OnChangeView swaps between the two child
 * views, and the OK button marks this entry selected and hands its data to the OnMakeInfoOK
 * listener.
 */
using UnityEngine;
using System.Text;

public class EquipMakeInfoItem : ListItem 
{
    public UILabel view1NameLabel;
    public UIEquipIcon resultEquipItem;
    public UIAvatarIcon resultAvatarItem;
    /// <summary>
    /// Each entry needs children named Icon, Blind and Lock, and UpdateView1 indexes slots 0 to 7,
    /// so at least eight entries are required.
    /// </summary>
    public GameObject[] materialSlot;

    /// <summary>
    /// Fetched from TableManager on the first OnItemUpdate and reused afterwards; UpdateView1 reads
    /// etc and equip material rows from it.
    /// </summary>
    private ItemTableList _itemTableList;

    public UILabel view2NameLabel;
    public GameObject view2EquipGroup;
    public EquipStatLabel[] statLabel;
    public UILabel randomOptionCountLabel;
    public UILabel legendOptionLabel;

    public GameObject view2AvatarGroup;
    public GameObject selectSpriteObj;

    public EquipStatLabel[] fixOptionLabel;
    public UILabel setOptionNameLabel;

    private UILabel[] _setOptionLabel;

    /// <summary>
    /// Built on first access by finding Option1 to Option4 under View2/Avatar/OptionInfo, then
    /// cached; all four children must exist and carry a UILabel, or the lookup fails with an
    /// exception.
    /// </summary>
    public UILabel[] setOptionLabel
    {
        get
        {
            if (_setOptionLabel == null)
            {
                _setOptionLabel = new UILabel[4];

                for (int i = 0; i < 4; ++i)
                {
                    // The shared builder is emptied before each path so the previous index is not
                    // appended to.
                    cachedString.Remove(0, cachedString.Length);
                    cachedString.AppendFormat("View2/Avatar/OptionInfo/Option{0}", i + 1);
                    _setOptionLabel[i] = transform.Find(cachedString.ToString()).GetComponent<UILabel>();
                }
            }
            
            return _setOptionLabel;
        }
    }

    public GameObject view1;
    public GameObject view2;

    /// <summary>
    /// True while view1 is shown; only OnChangeView changes it.
    /// </summary>
    private bool _view1 = true;

    public MakeInfoOKListener OnMakeInfoOK;

    /// <summary>
    /// Shared by setOptionLabel for building child paths.
    /// </summary>
    private StringBuilder cachedString = new StringBuilder();

    public override void OnItemUpdate(ListItemData _data)
    {
        base.OnItemUpdate(_data);

        // The cast throws if the list supplied any other ListItemData type.
        var itemData = (EquipMakeInfoItemData)data;

        var equipMakeData = itemData.info;

        if (_itemTableList == null)
        {
            _itemTableList = TableManager.instance.GetTable<ItemTableList>();
        }

        // Only UpdateView1 runs on each update, whichever view is currently visible.
        UpdateView1(equipMakeData);
    }

    private void UpdateView1(EquipMakeInfoTable equipMakeData)
    {
        string resultItemName = string.Empty;

        // Clears the selection mark so a refreshed entry starts unselected; OnClikOKButton sets it
        // again.
        SetSelectIcon(false);

        // Exactly one icon shows when the result is Equip or Avatar; for any other type both stay
        // hidden and resultItemName stays empty.
        resultEquipItem.gameObject.SetActive(equipMakeData.resultItemType == ItemType.Equip);
        resultAvatarItem.gameObject.SetActive(equipMakeData.resultItemType == ItemType.Avatar);

        if (equipMakeData.resultItemType == ItemType.Equip)
        {
            var equipData = new EquipData(equipMakeData.resultItemId);
            resultEquipItem.UpdateEquipData(equipData, IconDisplayType.RARITY);
            resultItemName = equipData.GetNameStringID();
        }
        else if (equipMakeData.resultItemType == ItemType.Avatar)
        {
            var avatarData = new AvatarData(equipMakeData.resultItemId);
            resultAvatarItem.UpdateAvatarData(avatarData);
            resultItemName = avatarData.GetNameStringID();
        }
        
        // set result item name
        var string2 = TableManager.instance.GetTable<String2Table>();
        // Element 0 of the string data is the display name, tagged with the name string id plus
        // (name); EquipMakeInventory uses element 1 with (desc) for the description.
        string[] resultName = string2.GetItemStringData(resultItemName);
        UILabelExtensions.SetTextTag(view1NameLabel, resultItemName + "(name)", resultName[0]);

        // reset material item
        for (int i = 0; i < 8; ++i)
        {
            // Every slot is first reset to locked with no icon or blind, so slots past this
            // recipe's materials stay locked; three materials, for example, leave slots 3 to 7
            // locked.
            materialSlot[i].transform.Find("Icon").gameObject.SetActive(false);
            materialSlot[i].transform.Find("Blind").gameObject.SetActive(false);
            materialSlot[i].transform.Find("Lock").gameObject.SetActive(true);
        }

        // materialItemInfo may hold at most eight entries, matching the reset loop above.
        for (int i = 0; i < equipMakeData.materialItemInfo.Count; ++i)
        {
            // set blind active true if don't have item
            var blind = materialSlot[i].transform.Find("Blind").gameObject;
            // Blind is shown when CheckInventoryItem reports the inventory does not hold the
            // required type, id and amount.
            blind.SetActive(!StaticFunction.CheckInventoryItem((ItemType)equipMakeData.materialItemInfo[i].itemType,
                                                                 equipMakeData.materialItemInfo[i].itemId,
                                                                 equipMakeData.materialItemInfo[i].itemAmount));

            materialSlot[i].transform.Find("Lock").gameObject.SetActive(false);
            materialSlot[i].transform.Find("Icon").gameObject.SetActive(true);

            var itemTexture = materialSlot[i].transform.Find("Icon").GetComponent<UITexture>();

            if ((ItemType)equipMakeData.materialItemInfo[i].itemType == ItemType.Etc)
            {
                var etcitem = _itemTableList.GetEtcItem(equipMakeData.materialItemInfo[i].itemId);
                // Etc icons load synchronously from the Icon_EtcItem folder using the table's
                // _2DIcon file name.
                itemTexture.mainTexture = jRes.LoadData_UI<Texture>(string.Format("Textures/M4_Textures/Icon_EtcItem/{0}", etcitem._2DIcon));
            }
            else if ((ItemType)equipMakeData.materialItemInfo[i].itemType == ItemType.Equip)
            {
                var equipBase = _itemTableList.GetEquipBase(equipMakeData.materialItemInfo[i].itemId);

                // Equip icons load asynchronously; useBundleEquip picks the asset bundle
                // downloader or the resource manager as the source.
                if (GameManager.instance.useBundleEquip)
                {
                    ABDownloader.LoadAssetCompleteListener<Texture> callback = delegate(Texture obj)
                    {
                        // The texture component can be destroyed before loading ends; Unity's
                        // overloaded null test catches that and the result is dropped.
                        if (itemTexture != null)
                        {
                            itemTexture.mainTexture = obj;
                        }
                    };

                    ABDownloader.Instance.LoadAssetAsync<Texture>(equipBase.itemIconPath, callback);
                }
                else
                {
                    ResourceManager.instance.LoadResourceAsync<Texture>(equipBase.itemIconPath, (obj) =>
                    {
                        if (itemTexture != null)
                        {
                            itemTexture.mainTexture = obj as Texture;
                        }
                    });
                }
            }
        }
    }

    private void UpdateView2(EquipMakeInfoTable equipMakeData)
    {
    }

    /// <summary>
    /// An id of 0 hides the label and returns. Otherwise the option's minValue is read as an
    /// integer, and the label is filled and shown only when that value is nonzero; a zero value
    /// leaves the label as it was.
    /// </summary>
    private void AvatarFixOpiton(EquipStatLabel label, int fixedOptionID)
    {
        if (fixedOptionID == 0)
        {
            label.gameObject.SetActive(false);
            return;
        }

        var itemTable = TableManager.instance.GetTable<ItemTableList>();
        var fixedOP = itemTable.GetItemOption(fixedOptionID);

        IntStatType intStat = fixedOP.optionAsIntStatType;
        FloatStatType floatStat = FloatStatType.None;

        if (intStat != IntStatType.None)
        {
            // int.Parse throws if minValue is not plain integer text.
            int val = int.Parse(fixedOP.minValue);
            if (val != 0)
            {
                label.SetData(StaticFunction.GetStatStringID(intStat), val, 0);
                label.gameObject.SetActive(true);
            }
        }
        else if (floatStat != FloatStatType.None)
        {
            float val = float.Parse(fixedOP.minValue, System.Globalization.CultureInfo.InvariantCulture);
            val *= 100f;
            if (val != 0)
            {
                label.SetData(StaticFunction.GetStatStringID(floatStat), val, 0f);
                label.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// true shows view1 and hides view2; false does the reverse.
    /// </summary>
    public void OnChangeView(bool type)
    {
        _view1 = type;

        if (_view1)
        {
            view1.SetActive(true);
            view2.SetActive(false);
        }
        else
        {
            view1.SetActive(false);
            view2.SetActive(true);
        }
    }

    public void OnClikOKButton()
    {
        // Without a listener the click does nothing, not even the selection mark.
        if (OnMakeInfoOK != null)
        {
            SetSelectIcon(true);
            OnMakeInfoOK((EquipMakeInfoItemData)data);
        }
    }

    public void SetSelectIcon(bool state)
    {
        selectSpriteObj.SetActive(state);
    }

    /// <summary>
    /// Receives the entry's data when its OK button is pressed.
    /// </summary>
    public delegate void MakeInfoOKListener(EquipMakeInfoItemData data);
}
