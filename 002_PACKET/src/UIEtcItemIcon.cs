/*
 * Fills one consumable or material icon from an ItemData. Every UpdateItemData overload funnels
 * into the single-argument one, which binds the widgets, stores the data, clears the select,
 * booster and double-count marks, then shows either the empty slot or the table's picture, frame
 * and owned count. Later calls layer extra displays on top: the selected/owned or have/need double
 * count, a coloured single count, the blind cover, or the owned battle-potion count. Each setter
 * quietly skips a widget that was neither assigned nor found.
 */
using UnityEngine;

/// <summary>
/// Icon of a consumable or material: picture, frame, count ("12", or "have/need" in red when
/// short), and the select, blind and booster marks.
/// </summary>
public class UIEtcItemIcon : UIItemIconToolTip
{
    /// <summary>
    /// The folder prefix that goes in front of the table's _2DIcon name to give the texture path.
    /// </summary>
    private const string ICON_PATH = "Textures/M4_Textures/Icon_EtcItem/";

    private ItemData _itemData;

    public UITexture itemTexture;
    public UISprite frameSprite;
    public UILabel itemCountLabel;
    public UILabel itemSingleCountLabel;
    public UILabel itemDoubleCountLabel;
    public GameObject countObj;
    public GameObject selectObj;
    public GameObject blindObj;
    public GameObject emptyIconObj;
    public GameObject boosterIconObj;

    void Awake()
    {
        BindChildren();
    }

    /// <summary>
    /// Only null fields are searched, so inspector references take priority. All three count labels
    /// sit under the "Count" child.
    /// </summary>
    private void BindChildren()
    {
        if (itemTexture == null) itemTexture = FindChild<UITexture>("Icon");
        if (frameSprite == null) frameSprite = FindChild<UISprite>("Frame");
        if (countObj == null) countObj = FindObject("Count");
        if (itemCountLabel == null) itemCountLabel = FindChild<UILabel>("Count/Label");
        if (itemSingleCountLabel == null) itemSingleCountLabel = FindChild<UILabel>("Count/SingleCount");
        if (itemDoubleCountLabel == null) itemDoubleCountLabel = FindChild<UILabel>("Count/DoubleCount");
        if (selectObj == null) selectObj = FindObject("IconSelect");
        if (blindObj == null) blindObj = FindObject("Blind");
        if (emptyIconObj == null) emptyIconObj = FindObject("Empty");
        if (boosterIconObj == null) boosterIconObj = FindObject("Booster");
    }

    public ItemData GetItemData()
    {
        return _itemData;
    }

    public override object GetIconItemData()
    {
        return _itemData;
    }

    public UILabel GetItemCountLabel()
    {
        return itemCountLabel;
    }

    public UILabel GetItemDoubleCountLabel()
    {
        return itemDoubleCountLabel;
    }

    public void UpdateItemData(int itemId, int itemCount)
    {
        // Wraps the id and count in a new ItemData and uses the main overload.
        UpdateItemData(new ItemData(itemId, itemCount));
    }

    // With a selection: the icon is marked and shows "selected/owned".
    public void UpdateItemData(ItemData data, int selectedCount)
    {
        // This must come first, because the main overload hides the select mark and the double
        // count that the lines below then set.
        UpdateItemData(data);
        if (data == null)
            return;
        SetActiveSelectIcon(selectedCount > 0);
        if (itemDoubleCountLabel != null)
        {
            // e.g. 3 selected of 10 owned shows "3/10". With nothing selected the text is still
            // written, but the label stays hidden.
            itemDoubleCountLabel.gameObject.SetActive(selectedCount > 0);
            itemDoubleCountLabel.text = string.Format("{0}/{1}", selectedCount, data.itemCount);
        }
    }

    public void UpdateItemData(ItemData data)
    {
        BindChildren();
        _itemData = data;
        // Clears the marks so a reused icon does not keep those of its previous item.
        SetActiveSelectIcon(false);
        if (boosterIconObj != null) boosterIconObj.SetActive(false);
        if (itemDoubleCountLabel != null) itemDoubleCountLabel.gameObject.SetActive(false);

        // A null item shows the empty-slot object with no picture and an empty count.
        if (data == null)
        {
            if (emptyIconObj != null) emptyIconObj.SetActive(true);
            if (itemTexture != null) itemTexture.mainTexture = null;
            if (itemCountLabel != null) itemCountLabel.text = string.Empty;
            return;
        }

        if (emptyIconObj != null) emptyIconObj.SetActive(false);

        EtcItemTable table = data.GetItemTable();
        if (table != null)
        {
            if (itemTexture != null) itemTexture.mainTexture = jRes.LoadData_UI<Texture>(ICON_PATH + table._2DIcon);
            // The frame sprite name is taken straight from the table.
            if (frameSprite != null) frameSprite.spriteName = table._2DIconFrame;
        }

        if (itemCountLabel != null)
        {
            itemCountLabel.gameObject.SetActive(true);
            // "N0" adds group separators for the current culture, e.g. 12345 gives "12,345" under
            // an English culture.
            itemCountLabel.text = data.itemCount.ToString("N0");
        }
    }

    public void SetActiveSelectIcon(bool active)
    {
        if (selectObj != null)
        {
            selectObj.SetActive(active);
        }
    }

    public void SetActiveBlind(bool active)
    {
        if (blindObj != null)
        {
            blindObj.SetActive(active);
        }
    }

    /// <summary>A single count, coloured (e.g. "[ff4242]") when asked.</summary>
    public void SetSingleItemCount(int count, string colorTag, bool useColor)
    {
        if (itemSingleCountLabel == null)
        {
            return;
        }

        itemSingleCountLabel.gameObject.SetActive(true);
        string text = count.ToString("N0");
        // The NGUI colour tag wraps the number and is closed by "[-]", e.g. 5 with "[ff4242]"
        // gives "[ff4242]5[-]". With useColor false or an empty tag, the plain number is shown.
        itemSingleCountLabel.text = useColor && !string.IsNullOrEmpty(colorTag) ? colorTag + text + "[-]" : text;
    }

    /// <summary>"have/need"; the owned count turns red when it is short.</summary>
    public void SetitemDoubleCount(int haveCount, int needCount, bool show)
    {
        if (itemDoubleCountLabel == null)
        {
            return;
        }

        itemDoubleCountLabel.gameObject.SetActive(show);
        // The plain count is hidden only when the double count is shown, so the two never overlap.
        if (itemCountLabel != null && show)
        {
            itemCountLabel.gameObject.SetActive(false);
        }

        string have = haveCount.ToString("N0");
        // Only a shortfall is coloured, e.g. 3 of 5 gives "[ff4242]3[-]/5", while 5 of 5 gives
        // "5/5".
        if (haveCount < needCount)
        {
            have = "[ff4242]" + have + "[-]";
        }

        itemDoubleCountLabel.text = have + "/" + needCount.ToString("N0");
    }

    /// <summary>Battle potions show how many the player owns.</summary>
    public void SetBattlePotionCount()
    {
        if (_itemData == null || itemCountLabel == null)
        {
            return;
        }

        // Uses the player's own stack of the same item id, not the count stored on this icon. If
        // nothing is owned, 0 is shown.
        ItemData owned = GameManager.instance.playerData.GetEtcItemData(_itemData.itemId);
        itemCountLabel.gameObject.SetActive(true);
        itemCountLabel.text = (owned != null ? owned.itemCount : 0).ToString("N0");
    }
}
