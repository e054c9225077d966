/*
 * Shows one etc item's icon, name and description. Awake clears the item slot and places a newly
 * loaded icon prefab there. Init fills the icon from an ItemData passed as object, then looks up
 * the item's table entry and its two string entries. Awake must run before Init, since Init uses
 * the icon.
 */
using UnityEngine;

[WindowPrefab(WindowPrefabPath.M4_UI__WindowUI__WindowEtcItemInfo)]
public class WindowEtcItemInfo : BaseWindow
{
    GameObject _etcIconObj;
    UIEtcItemIcon _etcItemIcon;
    public UILabel etcInfoLabel;
    public UILabel etcDescLabel;

    void Start()
    {

    }

    void Update()
    {

    }

    void Awake()
    {
        if (_etcIconObj == null)
        {
            _etcIconObj = transform.Find("ItemInfoBox/Item").gameObject;
            NGUITools.DestroyChildren(_etcIconObj.transform);

            GameObject newObj = NGUITools.AddChild(_etcIconObj, jRes.LoadData<GameObject>("UI/M4_UI/ItemUI/EtcIcon"));
            _etcItemIcon = newObj.GetComponent<UIEtcItemIcon>();
        }
    }

    public override void Close()
    {

    }

    public override void Init(object init)
    {
        ItemData etcItemdata = (ItemData)init;

        // The count label is hidden even when the data is null; the cast above throws if init is
        // not an ItemData.
        _etcItemIcon.GetItemCountLabel().gameObject.SetActive(false);
        if (etcItemdata == null)
            return;

        
        _etcItemIcon.UpdateItemData(etcItemdata);

        EtcItemTable _etcItemTable = TableManager.instance.GetTable<ItemTableList>().GetEtcItem(etcItemdata.itemId);

        string[] resultList = TableManager.instance.GetTable<String2Table>().GetItemStringData(_etcItemTable.nameStringID);

        // Entry 0 holds the name and entry 1 the description, each tagged by nameStringID plus a
        // suffix.
        etcInfoLabel.SetTextTag(_etcItemTable.nameStringID+"(name)", resultList[0]);
        etcDescLabel.SetTextTag(_etcItemTable.nameStringID + "(desc)", resultList[1]);

    }
}
