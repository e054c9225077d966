/*
 * Fills one content row of a package offer. Each Set method builds the data for its item kind and
 * adds an icon under a freshly cleared IconRoot. SetTexts then writes the localized name and the
 * count.
 */
using UnityEngine;

/// <summary>
/// One content line of a package offer: the item's icon, name and count.
/// </summary>
public class UIPackageItem : MonoBehaviour
{
    /// <summary>
    /// Clears the previous icon each time, so calling a Set method again replaces the icon rather
    /// than adding a second one.
    /// </summary>
    private GameObject IconRoot()
    {
        Transform root = transform.Find("IconRoot");
        NGUITools.DestroyChildren(root);
        return root.gameObject;
    }

    private void SetTexts(string nameStringID, int count)
    {
        string[] names = TableManager.instance.GetTable<String2Table>().GetItemStringData(nameStringID);
        // The label gets the text tag "<id>(name)". Its fallback text is the first string found
        // for the id, or the raw id when none is found.
        transform.Find("LabelName").GetComponent<UILabel>().SetTextTag(nameStringID + "(name)", names != null && names.Length > 0 ? names[0] : nameStringID);
        // Shows a group-separated count, e.g. 1200 gives "x1,200" under an English culture.
        transform.Find("LabelCount").GetComponent<UILabel>().text = "x" + count.ToString("N0");
    }

    public void SetEquipItem(int itemId, int count)
    {
        EquipData equipData = new EquipData(itemId);
        StaticFunction.AddEquipIcon(IconRoot(), equipData, IconDisplayType.RARITY);
        SetTexts(equipData.equipBaseTable.nameStringId, count);
    }

    public void SetAvatarItem(int itemId, int count)
    {
        AvatarData avatarData = new AvatarData(itemId);
        StaticFunction.AddAvatarIcon(IconRoot(), avatarData, IconDisplayType.RARITY);
        SetTexts(avatarData.avatarTable.nameStringId, count);
    }

    public void SetEtcItem(int itemId, int count)
    {
        ItemData itemData = new ItemData(itemId, count);
        StaticFunction.AddEtcIcon(IconRoot(), itemData, IconDisplayType.RARITY);
        SetTexts(itemData.GetItemTable().nameStringID, count);
    }
}
