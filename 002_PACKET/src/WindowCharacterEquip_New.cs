using UnityEngine;

/// <summary>
/// The selected character's equipment screen: the character with what it wears, and the
/// equipment inventory (equip, sell, break), or, on its costume tab, the avatar inventory (put on,
/// take off) and a show switch per costume slot. Selling totals the chosen pieces and asks once.
/// </summary>
[WindowPrefab(WindowPrefabPath.M4_UI__WindowUI__WindowCharacterEquip_New)]
public class WindowCharacterEquip_New : BaseMainWindow
{
    /// <summary>Set when something changed what a character wears, so other screens refresh.</summary>
    public static bool IsEquipChanged = false;

    private EquipInventoryBox _inventoryBox;
    private UILabel _characterNameLabel;
    private UILabel _characterLevelLabel;
    private UILabel _sellGoldLabel;
    private UILabel _sellCrystalLabel;

    private int _sellGold;
    private int _sellCrystalMin;
    private int _sellCrystalMax;

    public override E_MAIN_WINDOW_ID GetMainWindowID()
    {
        return E_MAIN_WINDOW_ID.MW_CHARACTER_EQUIP;
    }

    public override E_MAIN_WINDOW_GROUP GetMainWindowGroup()
    {
        return E_MAIN_WINDOW_GROUP.WG_CHARACTER;
    }

    void Awake()
    {
        Transform box = transform.Find("EquipInventoryBox");
        if (box != null)
        {
            _inventoryBox = box.GetComponent<EquipInventoryBox>();
        }

        _characterNameLabel = transform.Find("Character/LabelName").GetComponent<UILabel>();
        _characterLevelLabel = transform.Find("Character/LabelLevel").GetComponent<UILabel>();
        _sellGoldLabel = transform.Find("SellBox/Gold/Label").GetComponent<UILabel>();
        _sellCrystalLabel = transform.Find("SellBox/Crystal/Label").GetComponent<UILabel>();
    }

    /// <summary>Removes a piece from whoever wears it (it was broken or replaced by the server).</summary>
    public static void UnEquipItem(EquipData equipData)
    {
        if (equipData == null || equipData.characterGUID.Equals(CharacterKeyType.DefaultValue))
        {
            return;
        }

        equipData.characterGUID = CharacterKeyType.DefaultValue;
        IsEquipChanged = true;
    }

    public override void Init(object init)
    {
        InitSellPrice();
        if (_inventoryBox != null)
        {
            _inventoryBox.Init(ItemMenuType.EQUIP);
        }
    }

    public override void OnEnterWindow(E_MAIN_WINDOW_ID prevWindowID)
    {
        Init(null);
        if (_inventoryBox != null)
        {
            // The list of every class's pieces, the selected character's set taken as the working set.
            _inventoryBox.SetEquipInventoryItem(WindowSort.FilterCharacterClassType_ALL);
        }
        RefreshCharacterWindow(INVENTORY_TYPE.EQUIP);
    }

    public override void OnResumeWindow(E_MAIN_WINDOW_ID prevWindowID)
    {
        RefreshCharacterWindow(INVENTORY_TYPE.EQUIP);
    }

    /// <summary>The equipment tab: the equipment inventory again.</summary>
    public void OnClickEquipTab()
    {
        OnEnterWindow(E_MAIN_WINDOW_ID.MW_NONE);
    }

    /// <summary>
    /// The costume tab: the box lists the avatar items, the selected character's avatar set taken
    /// as the working set; a tapped costume is put on or taken off through the item popup.
    /// </summary>
    public void OnClickAvatarTab()
    {
        if (_inventoryBox == null)
        {
            return;
        }
        _inventoryBox.CloseAllPopup();
        _inventoryBox.Init(ItemMenuType.AVATAR_EQUIP);
        _inventoryBox.SetAvatarInventoryItem(WindowSort.FilterCharacterClassType_ALL, FilterCharacterAvatarParts.ALL, IconDisplayType.RARITY, true);
        RefreshCharacterWindow(INVENTORY_TYPE.AVATAR);
    }

    /// <summary>
    /// A costume slot's show switch (AvatarShow/Hat, AvatarShow/Dress, ... named after the slot):
    /// flips whether that slot's costume is shown in the selected avatar set and sends the set's
    /// flags; the box applies the reply.
    /// </summary>
    public void OnClickAvatarShow(GameObject button)
    {
        CharacterData character = GameManager.instance.playerData.GetSelectedCharacterData();
        CharacterAvatarParts part;
        if (character == null || _inventoryBox == null || !System.Enum.TryParse(button.name, out part) || part <= CharacterAvatarParts.None || part >= CharacterAvatarParts.All)
        {
            return;
        }
        AvatarShowFlagSet flags = new AvatarShowFlagSet();
        flags.flagList = new System.Collections.Generic.List<int>(character.GetSelectAvatarShowFlagSet().flagList);
        int slot = (int)part - 1;
        flags.flagList[slot] = flags.flagList[slot] > 0 ? 0 : 1;
        MetaNetworkManager.SendAvatarShowFlags(_inventoryBox.OnRecvAvatarShowFlags, character.guid, character.selectAvatarItemSetIndex, flags);
    }

    public override void OnExitWindow()
    {
        if (_inventoryBox != null)
        {
            _inventoryBox.CloseAllPopup();
        }
    }

    public override void OnClickBackButton()
    {
        if (_inventoryBox != null && _inventoryBox.ClosePopup())
        {
            return;
        }

        if (TryToPopWindow())
        {
            return;
        }

        WindowManager.instance.GotoHome();
    }

    /// <summary>Shows the selected character again and rebuilds the inventory list.</summary>
    public void RefreshCharacterWindow(INVENTORY_TYPE type)
    {
        CharacterData character = GameManager.instance.playerData.GetSelectedCharacterData();
        if (character != null)
        {
            _characterNameLabel.text = StaticFunction.CharacterClassToString(character.classType);
            _characterLevelLabel.text = "Lv." + character.level;

            // Each costume slot's show switch is checked while the slot's costume is shown.
            AvatarShowFlagSet flags = character.GetSelectAvatarShowFlagSet();
            for (int part = (int)CharacterAvatarParts.Hat; part < (int)CharacterAvatarParts.All && flags.flagList != null && part - 1 < flags.flagList.Count; part++)
            {
                transform.Find("AvatarShow/" + (CharacterAvatarParts)part + "/Check").gameObject.SetActive(flags.flagList[part - 1] > 0);
            }
        }

        if (_inventoryBox != null)
        {
            _inventoryBox.RefreshInventory();
        }
    }

    public void InitSellPrice()
    {
        _sellGold = 0;
        _sellCrystalMin = 0;
        _sellCrystalMax = 0;
        ShowSellPrice();
    }

    /// <summary>Adds (or, with negative values, removes) one piece's price from the sell total.</summary>
    public void UpdateSellPrice(int gold, int crystalMin, int crystalMax)
    {
        _sellGold = Mathf.Max(0, _sellGold + gold);
        _sellCrystalMin = Mathf.Max(0, _sellCrystalMin + crystalMin);
        _sellCrystalMax = Mathf.Max(0, _sellCrystalMax + crystalMax);
        ShowSellPrice();
    }

    private void ShowSellPrice()
    {
        if (_sellGoldLabel != null) _sellGoldLabel.text = _sellGold.ToString("N0");
        if (_sellCrystalLabel != null)
        {
            _sellCrystalLabel.text = _sellCrystalMax == 0 ? "0" : string.Format("{0}～{1}", _sellCrystalMin.ToString("N0"), _sellCrystalMax.ToString("N0"));
        }
    }

    /// <summary>Asks to sell the selected pieces for the totalled price.</summary>
    public void OnEquipAllSellOk()
    {
        if (_inventoryBox == null || _inventoryBox.selectItemList.Count == 0)
        {
            return;
        }

        PopupManager.instance.ShowPopupEquipSellInfo("GameUI_Popup_YesNo_SellInfo",
            new PopupSellInfo.SellInfo(_sellGold, _sellCrystalMin, _sellCrystalMax), DoSellSelected);
    }

    void DoSellSelected()
    {
        MetaNetworkManager.SendMultiSellEquipItem(RecvMultiSellEquipItem, _inventoryBox.selectItemList);
    }

    public void RecvMultiSellEquipItem(object req, ApiClient client)
    {
        MetaNetworkManager.Log(client.debugLogString);
        Overlay.instance.DeactivateLoadingIndicatorReq(req);

        PktSellEquipments packet = (PktSellEquipments)req;
        for (int i = 0; i < packet.response.EquipmentData.Count; ++i)
        {
            GameManager.instance.playerData.AddEquipData(packet.response.EquipmentData[i]);
        }

        GameManager.instance.playerData.UpdateGold(packet.response.Gold);
        GameManager.instance.playerData.needToUpdate = true;
        GameManager.instance.playerData.UpdateCrystal(packet.response.Crystal);

        _inventoryBox.Init(ItemMenuType.EQUIP);
        _inventoryBox.RefreshInventory();
        InitSellPrice();
    }

    /// <summary>A piece was broken from this screen: the character may have lost it.</summary>
    public void OnEquipBreakSuccess()
    {
        RefreshCharacterWindow(INVENTORY_TYPE.EQUIP);
    }
}
