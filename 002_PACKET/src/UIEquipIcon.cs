/*
 * Fills one equipment icon from an EquipData. UpdateEquipData binds the child widgets, stores the
 * data and clears the class, bonus and booster marks. It then either shows the empty slot or loads
 * the picture and rank frame, sets the lock, and hands the label text to ChangeCategory.
 * ChangeCategory does nothing until data is stored, and SetActiveEquipIcon falls back to the
 * stored data's owner only when no class is passed. Every setter quietly skips a widget that was
 * neither assigned nor found.
 */
using UnityEngine;

/// <summary>
/// Icon of one piece of equipment: picture, rank frame, a level / grade / rarity / socket or
/// promotion label depending on the screen, and the equipped-by-class, lock, select and booster
/// marks.
/// </summary>
public class UIEquipIcon : UIItemIconToolTip
{
    private EquipData _equipData;
    /// <summary>
    /// Defaults to RARITY. ChangeCategory overwrites it with each call.
    /// </summary>
    private IconDisplayType _displayType = IconDisplayType.RARITY;

    public UITexture itemTexture;
    public UISprite frameSprite;
    public UISprite equipIconSprite;
    public UILabel infoLabel;
    public UILabel expBonusLabel;
    public GameObject lockObj;
    public GameObject selectObj;
    public GameObject emptyIconObj;
    public GameObject boosterIconObj;

    void Awake()
    {
        BindChildren();
    }

    /// <summary>
    /// Only fields still null are searched for, so references assigned in the inspector take
    /// priority. The method is also called from UpdateEquipData, so the widgets are found even when
    /// that call comes before Awake has run.
    /// </summary>
    private void BindChildren()
    {
        if (itemTexture == null) itemTexture = FindChild<UITexture>("Icon");
        if (frameSprite == null) frameSprite = FindChild<UISprite>("Frame");
        if (equipIconSprite == null) equipIconSprite = FindChild<UISprite>("EquipIcon");
        if (infoLabel == null) infoLabel = FindChild<UILabel>("Label");
        if (expBonusLabel == null) expBonusLabel = FindChild<UILabel>("ExpBonus");
        if (lockObj == null) lockObj = FindObject("Lock");
        if (selectObj == null) selectObj = FindObject("IconSelect");
        if (emptyIconObj == null) emptyIconObj = FindObject("Empty");
        if (boosterIconObj == null) boosterIconObj = FindObject("Booster");
    }

    public EquipData GetEquipData()
    {
        return _equipData;
    }

    public override object GetIconItemData()
    {
        return _equipData;
    }

    public void UpdateEquipData(EquipData data, IconDisplayType displayType = IconDisplayType.RARITY)
    {
        BindChildren();
        // The data must be stored before the reset on the next lines, because SetActiveEquipIcon
        // reads it.
        _equipData = data;
        _displayType = displayType;

        // Resets the marks so a reused icon does not keep those of its previous item. With NONE
        // passed, the owner class may still be looked up, but the mark ends hidden either way
        // because state is false.
        SetActiveEquipIcon(false, CharacterClassType.NONE);
        if (expBonusLabel != null) expBonusLabel.gameObject.SetActive(false);
        if (boosterIconObj != null) boosterIconObj.SetActive(false);

        // A null item shows the empty-slot object with no picture, label or lock.
        if (data == null)
        {
            if (emptyIconObj != null) emptyIconObj.SetActive(true);
            if (itemTexture != null) itemTexture.mainTexture = null;
            if (infoLabel != null) infoLabel.text = string.Empty;
            if (lockObj != null) lockObj.SetActive(false);
            return;
        }

        if (emptyIconObj != null) emptyIconObj.SetActive(false);

        EquipBaseTable baseTable = data.equipBaseTable;
        if (baseTable != null)
        {
            if (itemTexture != null)
            {
                itemTexture.mainTexture = jRes.LoadData_UI<Texture>(baseTable.itemIconPath);
            }

            if (frameSprite != null)
            {
                // The sprite name is built from the rank, e.g. rank 3 gives "icon_frame_3".
                frameSprite.spriteName = "icon_frame_" + baseTable.equipRank;
            }
        }

        if (lockObj != null) lockObj.SetActive(data.IsLock);
        // The label is filled last, once the data and display type are stored.
        ChangeCategory(displayType);
    }

    /// <summary>What the icon's label shows: rarity, grade (+n), level (Lv n), sockets or promotion.</summary>
    public void ChangeCategory(IconDisplayType displayType)
    {
        _displayType = displayType;
        // The display type is stored first, but without a label or data nothing is written.
        if (infoLabel == null || _equipData == null)
        {
            return;
        }

        switch (displayType)
        {
            case IconDisplayType.GRADE:
                infoLabel.text = "+" + _equipData.grade;
                break;
            case IconDisplayType.LEVEL:
                infoLabel.text = "Lv." + _equipData.level;
                break;
            // Every type other than GRADE and LEVEL, RARITY included, falls through to the star
            // display.
            default:
                SetRarityData(_equipData.rarity, _equipData.GetMaxRarity());
                break;
        }
    }

    /// <summary>Shows the rarity as filled and empty stars, e.g. 3 of 5.</summary>
    public void SetRarityData(int rarity, int maxRarity)
    {
        if (infoLabel == null)
        {
            return;
        }

        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        // One character per possible star, e.g. rarity 3 of max 5 gives "★★★☆☆". A rarity above
        // the max still gives only maxRarity filled stars, and a max of 0 or less leaves the label
        // empty.
        for (int i = 0; i < maxRarity; ++i)
        {
            sb.Append(i < rarity ? '★' : '☆');
        }

        infoLabel.text = sb.ToString();
    }

    /// <summary>The "equipped by" class mark; with no class given, the owner's class.</summary>
    public void SetActiveEquipIcon(bool state, CharacterClassType inClassType = CharacterClassType.NONE)
    {
        if (equipIconSprite == null)
        {
            return;
        }

        CharacterClassType classType = inClassType;
        // A passed class wins. Otherwise the owner's class is looked up in player data through the
        // item's characterGUID.
        if (_equipData != null && classType == CharacterClassType.NONE)
        {
            classType = GameManager.instance.playerData.GetCharacterClass(_equipData.characterGUID);
        }

        // No class means no mark, whatever state asks for.
        if (classType == CharacterClassType.NONE)
        {
            equipIconSprite.gameObject.SetActive(false);
            return;
        }

        // The sprite name is built from the lower-cased enum name, e.g. ARCHER gives
        // "icon_equip_archer".
        equipIconSprite.spriteName = "icon_equip_" + classType.ToString().ToLower();
        equipIconSprite.gameObject.SetActive(state);
    }

    /// <summary>Experience bonus of this card as food for level up; 1 (or less) shows nothing.</summary>
    public void SetExpBonus(float ratio)
    {
        if (expBonusLabel == null)
        {
            return;
        }

        // A ratio of exactly 1 or below hides the label.
        bool show = ratio > 1f;
        expBonusLabel.gameObject.SetActive(show);
        if (show)
        {
            // The format keeps at most one decimal, e.g. 1.5 shows "x1.5" and 2 shows "x2".
            expBonusLabel.text = string.Format("x{0:0.#}", ratio);
        }
    }
}
