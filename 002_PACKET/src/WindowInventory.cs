/*
 * Shows the player's equipment or avatar items for one menu purpose, such as equipping, selling or
 * choosing upgrade materials, and adapts its header, sort buttons, icon badge type and action
 * buttons to that purpose. After Awake has resolved the child widgets, a caller opens it through
 * SetInventory, SetEquipInventory or SetAvatarInventory. Each of these resets the running sell
 * totals, reinitialises the InventoryBox for the menu type and records which entry point was used.
 * Filter choices arrive through ApplyEquipCategory or ApplyAvatarCategory, which relabel the sort
 * buttons and resort the box. In sell modes the OK button sends the box's selected item keys to
 * the server, and the receive handlers merge the reply into player data and rebuild the grid.
 */
using UnityEngine;
using System.Collections.Generic;

[WindowPrefab(WindowPrefabPath.M4_UI__WindowUI__WindowEquipInventory)]
public class WindowInventory : BaseUtilWindow
{
    /// <summary>
    /// Records which entry point opened the window: SetInventory sets NORMAL, while
    /// SetEquipInventory and SetAvatarInventory set CHARACTER_CLASS. GetInvenType reports it to
    /// other code.
    /// </summary>
    public enum InvenType
    {
        NORMAL,         // 캐릭터를 선택하지 않은 상태에서 여는 인벤토리
        CHARACTER_CLASS // 캐릭터 화면에서 캐릭터를 선택한 상태에서 여는 인베토로
    }

    /// <summary>
    /// Widget references start null and are looked up once in Awake by fixed child paths.
    /// </summary>
    private UILabel _inventoryTypeLabel;
    private GameObject _infoButtonObj;
    private UILabel _displayLabel;
    private UILabel _ownCrystalLabel;
    private UILabel _sellGoldLabel;
    private UILabel _sellCrystalLabel;
    /// <summary>
    /// Running sell totals that UpdateSellPrice adds to. They are zeroed on every Set* call and
    /// after each sale response.
    /// </summary>
    private int _sellGold = 0;
    private int _sellCrystal = 0;
    

    private InvenType _invenType = InvenType.NORMAL;
    // 내부에서 사용하는 타입
    private ItemMenuType _itemMenuType;
    // 아이흠의 우측 하단에 보여지는 버튼 타입.
    private IconDisplayType _iconDisplayType;
    /// <summary>
    /// Owns the item grid, the selection list (selectItemList), the temporary equip set and popups.
    /// This window only configures it and forwards commands to it.
    /// </summary>
    private InventoryBox _inventoryBox;

    // Button 타입.
    private GameObject _okButtonObj;
    private GameObject _priceButtonObj;
    private UILabel _sortClassLabel;
    private UILabel _sortPartsLabel;
    private UISprite _sortPartsSprite;

    public WindowInventory()
    {
    }

    /// <summary>
    /// Returns the same key that SetWindowActive passes to the Lua constant lookup and UI
    /// initialisation.
    /// </summary>
    public override string GetTutorialWindowName()
    {
        return "WINDOW_ITEM_INVENTORY";
    }


    /// <summary>
    /// Each lookup runs only while its field is still null, so a second call does not search again.
    /// If a child is renamed or moved, Find returns null and the chained GetComponent or gameObject
    /// access throws. The Set* methods use these fields without null checks, so they depend on this
    /// having run.
    /// </summary>
    void Awake()
    {
        if (_inventoryTypeLabel == null)
        {
            _inventoryTypeLabel = transform.Find("TopMsgBox/BackGround/Label").GetComponent<UILabel>();
        }

        if (_infoButtonObj == null)
        {
            _infoButtonObj = transform.Find("ButtonInfo").gameObject;
        }

        if (_displayLabel == null)
        {
            _displayLabel = transform.Find("ButtonInfo/LabelEquipType").GetComponent<UILabel>();
        }


        if (_ownCrystalLabel == null)
        {
            _ownCrystalLabel = transform.Find("Button/SellPriceBox/OwnCrystal/LabelOwnCrystal").GetComponent<UILabel>();
        }

        if (_sellGoldLabel == null)
        {
            _sellGoldLabel = transform.Find("Button/SellPriceBox/SellGoldPrice/LabelSellGoldPrice").GetComponent<UILabel>();
        }

        if (_sellCrystalLabel == null)
        {
            _sellCrystalLabel = transform.Find("Button/SellPriceBox/SellCrystalPrice/LabelSellCrystalPrice").GetComponent<UILabel>();
        }

        if (_okButtonObj == null)
        {
            _okButtonObj = transform.Find("Button/ButtonOk").gameObject;
        }

        if (_priceButtonObj == null)
        {
            _priceButtonObj = transform.Find("Button/SellPriceBox").gameObject;
        }

        if (_inventoryBox == null)
        {
            _inventoryBox = transform.Find("InventoryBox").GetComponent<InventoryBox>();
        }

        if (_sortClassLabel == null)
        {
            _sortClassLabel = transform.Find("ButtonSort/ItemType/LabelItemType").GetComponent<UILabel>();
        }

        if (_sortPartsLabel == null)
        {
            _sortPartsLabel = transform.Find("ButtonSort/EquipCategory/LabelEquipCategory").GetComponent<UILabel>();
        }

        if (_sortPartsSprite == null)
        {
            _sortPartsSprite = transform.Find("ButtonSort/EquipCategory/IconEquipCategory").GetComponent<UISprite>();
        }

        // Starts the sort buttons on the "all classes, all parts" labels and icon until a Set*
        // call or a filter changes them.
        SetEquipSortButton(CharacterClassType.NONE, CharacterEquipParts.None);

        // 초기화.
        _sellGold = 0;
        _sellCrystal = 0;
    }

    /// <summary>
    /// Opens the inventory without a selected character. The menu type is stored first because
    /// SetButtonType and the switch below read the field, not the parameter.
    /// </summary>
    public void SetInventory(ItemMenuType type)
    {
        _itemMenuType = type;
        _inventoryTypeLabel.text = GetInventoryTypeString(_itemMenuType);

        _sellGold = 0;
        _sellCrystal = 0;
        // UpdateSellPrice adds to the totals, so calling it with zeros right after clearing the
        // fields only redraws both labels as "0".
        UpdateSellPrice(0,0,0);

        // The box is reinitialised before the badge type is chosen, so Init receives only the menu
        // type.
        _inventoryBox.Init(_itemMenuType);

        SetButtonType();

        // Chooses the badge shown on each icon. The avatar modes hide the info button and switch
        // the sort row to avatar labels. Every other type, including EQUIP and the SELECT_* types,
        // falls to the default and gets RARITY with equipment sort labels.
        switch (_itemMenuType)
        {
            case ItemMenuType.RARITYUP:
                _iconDisplayType = IconDisplayType.RARITY;
                _infoButtonObj.SetActive(true);
                SetEquipSortButton(CharacterClassType.NONE, CharacterEquipParts.None);
                break;
            case ItemMenuType.GRADEUP:
                _iconDisplayType = IconDisplayType.GRADE;
                _infoButtonObj.SetActive(true);
                SetEquipSortButton(CharacterClassType.NONE, CharacterEquipParts.None);
                break;
            case ItemMenuType.LEVELUP:
                _iconDisplayType = IconDisplayType.LEVEL;
                _infoButtonObj.SetActive(true);
                SetEquipSortButton(CharacterClassType.NONE, CharacterEquipParts.None);
                break;
            case ItemMenuType.SOCKET:
                _iconDisplayType = IconDisplayType.SOCKET;
                _infoButtonObj.SetActive(true);
                SetEquipSortButton(CharacterClassType.NONE, CharacterEquipParts.None);
                break;
            case ItemMenuType.AVATAR_EQUIP:
            case ItemMenuType.AVATAR_SELL:
                _iconDisplayType = IconDisplayType.RARITY;
                _infoButtonObj.SetActive(false);
                SetAvatarSortButton(CharacterClassType.NONE, CharacterAvatarParts.None);
                break;
            default:
                _iconDisplayType = IconDisplayType.RARITY;
                _infoButtonObj.SetActive(true);
                SetEquipSortButton(CharacterClassType.NONE, CharacterEquipParts.None);
                break;
        }

        // The label shows the enum member's name as text, not a localized string.
        _displayLabel.text = _iconDisplayType.ToString();
        // "N0" formats the balance with group separators and no decimals, so 12345 shows as
        // "12,345" under a culture that groups with commas.
        _ownCrystalLabel.text = GameManager.instance.playerData.crystal.ToString("N0");
        _invenType = InvenType.NORMAL;
    }

    /// <summary>
    /// Opens from the character screen for one class and one equipment slot. The clicked item's key
    /// is passed on to the box for that slot.
    /// </summary>
    public void SetEquipInventory(ItemMenuType menuType, CharacterClassType classType, CharacterEquipParts partsType, EquipmentKeyType clickItemGuid)
    {
        _itemMenuType = menuType;
        _inventoryTypeLabel.text = GetInventoryTypeString(_itemMenuType);

        _sellGold = 0;
        _sellCrystal = 0;
        UpdateSellPrice(0, 0, 0);

        _inventoryBox.Init(_itemMenuType);

        SetButtonType();

        _infoButtonObj.SetActive(true);
        // Accessory2 is shown under the Accessory sort label. The box still receives the original
        // Accessory2 value on the next lines, so only the label is merged.
        CharacterEquipParts tempPartsType = partsType;
        if (tempPartsType == CharacterEquipParts.Accessory2)
        {
            tempPartsType = CharacterEquipParts.Accessory;
        }

        SetEquipSortButton(classType, tempPartsType);
        _inventoryBox.SetEquipInventoryItem(clickItemGuid, partsType);
        

        _invenType = InvenType.CHARACTER_CLASS;
    }

    /// <summary>
    /// Opens avatar items for one class and slot. The box gets no clicked item (null), a fixed
    /// RARITY badge and two true flags, and the info button stays hidden.
    /// </summary>
    public void SetAvatarInventory(ItemMenuType type, CharacterClassType classType, CharacterAvatarParts partsType)
    {
        _itemMenuType = type;
        _inventoryTypeLabel.text = GetInventoryTypeString(_itemMenuType);

        _sellGold = 0;
        _sellCrystal = 0;
        UpdateSellPrice(0, 0, 0);

        _inventoryBox.Init(_itemMenuType);

        SetButtonType();

        _infoButtonObj.SetActive(false);
        SetAvatarSortButton(classType, partsType);
        _inventoryBox.SetAvatarInventoryItem(null, partsType, classType, IconDisplayType.RARITY, true, true);
        _invenType = InvenType.CHARACTER_CLASS;
    }

    public override void Close()
    {
    }

    /// <summary>
    /// Each time the window becomes active, the badge type is re-derived from the stored menu type
    /// and the crystal balance is redrawn. Unlike SetInventory, this does not touch the info button
    /// or the sort labels, and it does not push the badge type to the box.
    /// </summary>
    void OnEnable()
    {
        switch (_itemMenuType)
        {
            case ItemMenuType.RARITYUP:
                _iconDisplayType = IconDisplayType.RARITY;
                break;
            case ItemMenuType.LEVELUP:
                _iconDisplayType = IconDisplayType.LEVEL;
                break;
            case ItemMenuType.GRADEUP:
                _iconDisplayType = IconDisplayType.GRADE;
                break;
            case ItemMenuType.SOCKET:
                _iconDisplayType = IconDisplayType.SOCKET;
                break;
            default:
                _iconDisplayType = IconDisplayType.RARITY;
                break;
        }

        _displayLabel.text = _iconDisplayType.ToString();
        _ownCrystalLabel.text = GameManager.instance.playerData.crystal.ToString("N0");
    }

    /// <summary>
    /// Each time the window is hidden, the new-item markers for both equipment and avatars are
    /// cleared, whichever mode was shown.
    /// </summary>
    void OnDisable()
    {
        NavigatorManager.Instance.DeleteNewEquipItem();
        NavigatorManager.Instance.DeleteNewAvatarItem();
    }

    /// <summary>
    /// Builds two localization keys and one icon name. The "&gt; NONE" test relies on real classes
    /// ordering after NONE, and NONE or lower keeps "allclass", giving
    /// "GameUI_Common_Category_allclass". A class whose name ends in "_ALL" loses that suffix after
    /// lowercasing, so it reuses the key of the plain lowercased name.
    /// </summary>
    private void SetEquipSortButton(CharacterClassType characterClassType, CharacterEquipParts characterEquipParts)
    {
        string classString = "allclass";
        string partString = "GameUI_Common_All";

        if (characterClassType > CharacterClassType.NONE)
        {
            classString = characterClassType.ToString().ToLower().Replace("_all", string.Empty);
        }

        if (characterEquipParts > CharacterEquipParts.None)
        {
            partString = GameResource.GetEquipPartsString(characterEquipParts);
        }

        _sortClassLabel.text = TableManager.instance.GetTable<String2Table>().GetStringData(string.Format("GameUI_Common_Category_{0}", classString));
        _sortPartsLabel.text = TableManager.instance.GetTable<String2Table>().GetStringData(partString);
        // The icon comes from the parts value itself, not from the part string. MakePixelPerfect
        // resizes the sprite to its native size because the icons differ in dimensions.
        _sortPartsSprite.spriteName = GetSpriteNameForSortIcon(characterEquipParts);
        _sortPartsSprite.MakePixelPerfect();
    }

    /// <summary>
    /// Mirrors SetEquipSortButton for avatar slots, using GameResource.GetAvatarPartsString for the
    /// part key.
    /// </summary>
    private void SetAvatarSortButton(CharacterClassType characterClassType, CharacterAvatarParts characterAvatarParts)
    {
        string classString = "allclass";
        string partString = "GameUI_Common_All";

        if (characterClassType > CharacterClassType.NONE)
        {
            classString = characterClassType.ToString().ToLower().Replace("_all", string.Empty);
        }

        if (characterAvatarParts > CharacterAvatarParts.None)
        {
            partString = GameResource.GetAvatarPartsString(characterAvatarParts);
        }

        _sortClassLabel.text = TableManager.instance.GetTable<String2Table>().GetStringData(string.Format("GameUI_Common_Category_{0}", classString));
        _sortPartsLabel.text = TableManager.instance.GetTable<String2Table>().GetStringData(partString);
        _sortPartsSprite.spriteName = GetSpriteNameForSortIcon(characterAvatarParts);
        _sortPartsSprite.MakePixelPerfect();
    }

    /// <summary>
    /// Maps equipment slots to sort-icon sprite names, and both accessory slots share one sprite.
    /// Any value not listed returns an empty sprite name.
    /// </summary>
    private string GetSpriteNameForSortIcon(CharacterEquipParts parts)
    {
        switch (parts)
        {
            case CharacterEquipParts.None: return "icon_allparts";
            case CharacterEquipParts.Helmet: return "icon_helmet";
            case CharacterEquipParts.Armor: return "icon_upper";
            case CharacterEquipParts.Pants: return "icon_lower";
            case CharacterEquipParts.Boots: return "icon_boots";
            case CharacterEquipParts.Glove: return "icon_glove";
            case CharacterEquipParts.MainWeapon: return "icon_weapon";
            case CharacterEquipParts.SubWeapon: return "icon_subweapon";
            case CharacterEquipParts.Accessory: return "icon_accessory";
            case CharacterEquipParts.Accessory2: return "icon_accessory";
        }

        return string.Empty;
    }
    
    /// <summary>
    /// Avatar slots reuse the equipment icon set: Hat shows the helmet icon, Dress the upper-body
    /// icon, DecoWeapon the weapon icon, Wing the sub-weapon icon and Tail the accessory icon.
    /// </summary>
    private string GetSpriteNameForSortIcon(CharacterAvatarParts parts)
    {
        switch (parts)
        {
            case CharacterAvatarParts.None: return "icon_allparts";
            case CharacterAvatarParts.Hat: return "icon_helmet";
            case CharacterAvatarParts.Dress: return "icon_upper";
            case CharacterAvatarParts.DecoWeapon: return "icon_weapon";
            case CharacterAvatarParts.Wing: return "icon_subweapon";
            case CharacterAvatarParts.Tail: return "icon_accessory";
        }

        return string.Empty;
    }

    public InventoryBox GetInventoryBox()
    {
        return _inventoryBox;
    }

    /// <summary>
    /// Steps to the next badge type by its numeric value and wraps once the next index reaches 5.
    /// The member numbered 3 moves to 4, and 4 wraps back to RARITY. The new type is shown on the
    /// label and pushed to the box so the icons redraw.
    /// </summary>
    public void OnDisplayType()
    {
        int nextTypeIndex = (int)_iconDisplayType + 1;
        if (nextTypeIndex >= 5)
        {
            _iconDisplayType = IconDisplayType.RARITY; // 첫번째
        }
        else
        {
            _iconDisplayType = (IconDisplayType)nextTypeIndex;
        }

        _displayLabel.text = _iconDisplayType.ToString();
        _inventoryBox.ChangeDisplayType(_iconDisplayType);
    }

    public void OnCategoryBtn()
    {
        
    }

    /// <summary>
    /// Applies the filter chosen for equipment: it relabels the sort row, then resorts the box. The
    /// current badge type is passed along so the resorted grid keeps showing the same badge.
    /// Accessory2 is not merged into Accessory on this path.
    /// </summary>
    public void ApplyEquipCategory(CharacterEquipParts partsType, CharacterClassType classType, EquipSortType sortType, ElementalType elementalType, bool isDescending)
    {
        SetEquipSortButton(classType, partsType);
        _inventoryBox.SortEquipInventory(partsType, classType, sortType, _iconDisplayType, elementalType, isDescending);
    }

    /// <summary>
    /// Avatar counterpart of ApplyEquipCategory. It has no elemental filter.
    /// </summary>
    public void ApplyAvatarCategory(CharacterAvatarParts partsType, CharacterClassType classType, AvatarSortType sortType, bool isDescending)
    {
        SetAvatarSortButton(classType, partsType);
        _inventoryBox.SortAvatarInventory(partsType, classType, sortType, _iconDisplayType, isDescending);
    }

    /// <summary>
    /// Material-selection modes show only the OK button, and sell modes show only the price box
    /// with owned and pending totals. EQUIP, AVATAR_EQUIP and every unlisted type hide both. It
    /// reads the stored menu type, so that must be set before this is called.
    /// </summary>
    public void SetButtonType()
    {
        switch (_itemMenuType)
        {
            case ItemMenuType.SELECT_LEVELUP:
            case ItemMenuType.SELECT_RARITYUP:
                _priceButtonObj.SetActive(false);
                _okButtonObj.SetActive(true);
                break;

            case ItemMenuType.EQUIP:
                _priceButtonObj.SetActive(false);
                _okButtonObj.SetActive(false);
                break;

            case ItemMenuType.EQUIP_SELL:
                _priceButtonObj.SetActive(true);
                _okButtonObj.SetActive(false);
                break;

			case ItemMenuType.AVATAR_EQUIP:
				_priceButtonObj.SetActive(false);
				_okButtonObj.SetActive(false);
				break;

			case ItemMenuType.AVATAR_SELL:
				_priceButtonObj.SetActive(true);
				_okButtonObj.SetActive(false);
				break;

            default:
                _okButtonObj.SetActive(false);
                _priceButtonObj.SetActive(false);
                break;
        }
    }

    /// <summary>
    /// Only SELECT_RARITYUP and the two sell modes act. Every other listed or unlisted type does
    /// nothing when OK is pressed.
    /// </summary>
    public void OnOkButton()
    {
        switch (_itemMenuType)
        {
            case ItemMenuType.SELECT_LEVELUP:
                break;

            case ItemMenuType.SELECT_RARITYUP:
                {
                    WindowRarityUp RarityUp = WindowManager.instance.GetWindow<WindowRarityUp>();
                    List<EquipData> selectedDataList = new List<EquipData>();
                    for (int i = 0; i < _inventoryBox.selectItemList.Count; i++)
                    {
                        selectedDataList.Add(GameManager.instance.playerData.GetEquipData((EquipmentKeyType)_inventoryBox.selectItemList[i]));
                    }
                    // Reactivates the rarity-up window and resets its util-window open state. This
                    // window is not hidden on this path.
                    RarityUp.SetWindowActive(true);
                    RarityUp.ResetUtilWindowOpenState();
                }
                break;

            case ItemMenuType.EQUIP_SELL:
                {
                    OnMultiSellEquipItem();
                }
                break;

            case ItemMenuType.EQUIP:
                break;

            case ItemMenuType.AVATAR_SELL:
                {
					OnMultiSellAvatarItem();
                }
                break;

            case ItemMenuType.AVATAR_EQUIP:
                break;

            case ItemMenuType.EQUIP_MAKE:
                break;

            case ItemMenuType.EQUIP_BREAK:
                break;
        }
    }

    /// <summary>
    /// Returns true only when the box reports that it closed one of its popups. This window has no
    /// popup of its own to close.
    /// </summary>
    public bool ClosePopup()
    {
        if (_inventoryBox.ClosePopup() == true)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// The base handler runs first. The window that led here is then reactivated according to the
    /// menu type, and finally this window is hidden.
    /// </summary>
    public override void OnBack()
    {
        base.OnBack();
        switch (_itemMenuType)
        {
            case ItemMenuType.EQUIP:
                {
                    CharacterData selectCharacter = GameManager.instance.playerData.GetSelectedCharacterData();
                    EquipItemSet selectItemSet = selectCharacter.GetSelectEquipItemSet();

                    for (int i = 0; i < selectItemSet.partsList.Count; i++)
                    {
                        if (selectItemSet.partsList[i] == _inventoryBox.tempEquipItemSet.partsList[i])
                        {
                            continue;
                        }
                        
                        EquipmentKeyType first = selectItemSet.partsList[i];
                        if (first.IsValid())
                        {
                        }

                        if (_inventoryBox.tempEquipItemSet.partsList[i].IsValid())
                        {
                        }
                    }

                    // Returning from equipment mode refreshes the character window with true,
                    // while avatar mode below passes false.
                    WindowCharacterEquip window = WindowManager.instance.GetWindow<WindowCharacterEquip>();
                    window.gameObject.SetActive(true);
                    window.RefreshCharacterWindow(true);
                }
                break;

            case ItemMenuType.SELECT_LEVELUP:
                {
                    WindowManager.instance.GetWindow<WindowLevelUp>().gameObject.SetActive(true);
                }
                break;

            case ItemMenuType.SELECT_RARITYUP:
                {
                    WindowManager.instance.GetWindow<WindowRarityUp>().gameObject.SetActive(true);
                }
                break;

			case ItemMenuType.AVATAR_EQUIP:
				{
					WindowCharacterEquip window = WindowManager.instance.GetWindow<WindowCharacterEquip>();

					window.gameObject.SetActive(true);
					window.RefreshCharacterWindow(false);
				}
				break;
        }

        // This hide runs for every menu type, including ones with no case above, which reactivate
        // nothing.
        gameObject.SetActive(false);
    }

    /// <summary>
    /// The arguments are deltas added to the running totals, not new values, and a negative
    /// argument lowers a total. Starting from zero, UpdateSellPrice(100) and then
    /// UpdateSellPrice(250, 3) show "350" gold and "3" crystal.
    /// </summary>
    public void UpdateSellPrice(int gold, int crystal = 0, int crystalmax = 0)
    {
        _sellGold += gold;
        _sellGoldLabel.text = _sellGold.ToString("N0");

        _sellCrystal += crystal;
        _sellCrystalLabel.text = _sellCrystal.ToString("N0");
    }

    /// <summary>
    /// Maps a menu type to its localized header string. Types not listed here, such as GRADEUP,
    /// EQUIP_MAKE and EQUIP_BREAK, fall back to the raw enum name.
    /// </summary>
    private string GetInventoryTypeString(ItemMenuType type)
    {
        switch (type)
        {
            case ItemMenuType.EQUIP:
                return TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_M4_Inventory_Equip"); //"장비 장착하기";
            case ItemMenuType.AVATAR_EQUIP:
                return TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_M4_Inventory_Avatar"); //"장비 장착하기";
            case ItemMenuType.LEVELUP:
                return TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_M4_Inventory_LEVELUP"); //"강화하기";
            case ItemMenuType.RARITYUP:
                return TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_M4_Inventory_RARITYUP"); //"진화하기";
            case ItemMenuType.SELECT_LEVELUP:
                return TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_M4_Inventory_SELECT_LEVELUP"); //"강화 재료 선택하기";
            case ItemMenuType.GRADEUP_TIERUP:
                return TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_M4_Inventory_GRADEUP_TIERUP"); //"등급 재료 선택하기";
            case ItemMenuType.SOCKET:
                return TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_M4_Inventory_SOCKET"); //"보석홈 재료 선택하기";
            case ItemMenuType.EQUIP_SELL:
                return TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_M4_Inventory_EQUIP_SELL"); //"판매하기";
            case ItemMenuType.AVATAR_SELL:
                return TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_M4_Inventory_AVATAR_SELL"); //"판매하기";
            case ItemMenuType.ETC_SELL:
                return TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_M4_Inventory_ETC_SELL"); //"판매하기";
            case ItemMenuType.SELECT_RARITYUP:
                return TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_M4_Inventory_SELECT_RARITYUP"); //"강화 재료 선택하기";
        }

        return type.ToString();
    }

    public ItemMenuType GetItemMenuType()
    {
        return _itemMenuType;
    }

    /// <summary>
    /// The Lua constant index for this window is looked up on both activation and deactivation.
    /// Activating registers the grid slots before Lua initialises the UI, so the scripts can reach
    /// them by name. The window-enter trigger fires after that, and deactivating fires a latent
    /// WINDOW_EXIT event with the same index.
    /// </summary>
    public override void SetWindowActive(bool _active)
    {
        base.SetWindowActive(_active);

        int luaTableIndex = LuaScriptManager.Instance.GetLuaConstValue("WINDOW_ITEM_INVENTORY");

        if (_active == true)
        {
            RegisterGridUIObjects();

            LuaScriptManager.Instance.OnInitializeUI("WINDOW_ITEM_INVENTORY");

            EventManager.Instance.LateTriggerWindowEnter(luaTableIndex);
        }
        else
        {
            EventManager.Instance.LatentTriggerEvent(E_EVENT_TYPE.WINDOW_EXIT, luaTableIndex);
        }
    }

    /// <summary>
    /// Registers the first nine grid slots under names with two-digit padding: i = 0 gives
    /// "INVEN_ITEM_01" for the path ".../ListItem0", and i = 8 gives "INVEN_ITEM_09" for
    /// "ListItem8".
    /// </summary>
    void RegisterGridUIObjects()
    {
        for (int i = 0; i < 9; i++)
        {
            WindowManager.instance.RegisterNewSceneUIObject(this.gameObject,
                                                            string.Format("INVEN_ITEM_{0:D2}", (i + 1)),
                                                            string.Format("InventoryBox/Scroll View/ListItem{0}", i),
                                                            false);
        }
    }

    /// <summary>
    /// Handles the server's reply to an equipment sale. It logs the exchange, clears the loading
    /// indicator for this request and casts it to the equipment-sell packet. Each equipment entry
    /// in the reply goes to AddEquipData, and the gold and crystal figures from the reply go to the
    /// player data. The crystal label is set from the reply's crystal value.
    /// </summary>
    public void RecvMultiSellEquipItem(object req, ApiClient client)
    {
        MetaNetworkManager.Log(client.debugLogString);
        Overlay.instance.DeactivateLoadingIndicatorReq(req);

        PktSellEquipments packet = (PktSellEquipments)req;

		for( int i = 0; i < packet.response.EquipmentData.Count; ++i )
		{
			GameManager.instance.playerData.AddEquipData( packet.response.EquipmentData[ i ] );
		}

		GameManager.instance.playerData.UpdateGold(packet.response.Gold );
		GameManager.instance.playerData.needToUpdate = true;
		GameManager.instance.playerData.UpdateCrystal(packet.response.Crystal );
		_ownCrystalLabel.text = packet.response.Crystal.ToString("N0");

		// The box is rebuilt and refreshed from the updated player data, which drops the sold
		// items from the grid and its selection.
		_inventoryBox.Init( _itemMenuType );
		_inventoryBox.RefreshInventory();

		_sellGold = 0;
		_sellCrystal = 0;
		UpdateSellPrice(0, 0, 0);

        // Credits the equipment-sell daily mission with the number of equipment entries the reply
        // returned.
        GameManager.instance.playerData.UpdatePlayerDailyMissionDataOfType(DailyMissionType.Equipment_Sell, packet.response.EquipmentData.Count);
    }

    /// <summary>
    /// An empty selection sends nothing. When HasOverRankItem finds an item over the threshold of 4
    /// in the selection, a Yes/No popup appears, Yes runs the sale and No passes null. Otherwise
    /// the sale is sent at once.
    /// </summary>
    void OnMultiSellEquipItem()
    {
        if (_inventoryBox.selectItemList.Count == 0) { return; }

        if (GameManager.instance.playerData.HasOverRankItem(_inventoryBox.selectItemList, 4))
        {
            PopupManager.instance.ShowTwobuttonPopup(
                TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_Popup_YesNo_RankS_Warning"),
                TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_Common_Yes"),
                DoMultiSellEquipItem,
                TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_Common_No"), null);
        }
        else
        {
            DoMultiSellEquipItem();
        }
    }

    /// <summary>
    /// Sends the box's selection list as it stands when this runs. On the popup path, that is the
    /// moment Yes is pressed.
    /// </summary>
    void DoMultiSellEquipItem()
    {
        MetaNetworkManager.SendMultiSellEquipItem(RecvMultiSellEquipItem, _inventoryBox.selectItemList);
    }

    /// <summary>
    /// Avatar counterpart of RecvMultiSellEquipItem. It merges the returned avatar entries, updates
    /// gold and crystal, rebuilds the box and zeroes the totals, but credits no daily mission.
    /// </summary>
    public void RecvMultiSellAvatarItem(object req, ApiClient client)
    {
        MetaNetworkManager.Log(client.debugLogString);
        Overlay.instance.DeactivateLoadingIndicatorReq(req);

        PktSellAvatars packet = (PktSellAvatars)req;

        for (int i = 0; i < packet.response.AvatarData.Count; ++i)
        {
            GameManager.instance.playerData.AddAvatarData(packet.response.AvatarData[i]);
        }

        GameManager.instance.playerData.UpdateGold(packet.response.Gold);
        GameManager.instance.playerData.needToUpdate = true;
        GameManager.instance.playerData.UpdateCrystal(packet.response.Crystal);
        _ownCrystalLabel.text = packet.response.Crystal.ToString("N0");

        _inventoryBox.Init(_itemMenuType);
        _inventoryBox.RefreshInventory();

        _sellGold = 0;
        _sellCrystal = 0;
        UpdateSellPrice(0, 0, 0);
    }

    /// <summary>
    /// Follows the same guard and confirmation flow as OnMultiSellEquipItem, but checks the
    /// selection with HasOverRankAvatar.
    /// </summary>
    void OnMultiSellAvatarItem()
    {
        if (_inventoryBox.selectItemList.Count == 0) { return; }

        if (GameManager.instance.playerData.HasOverRankAvatar(_inventoryBox.selectItemList, 4))
        {
            PopupManager.instance.ShowTwobuttonPopup(
                TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_Popup_YesNo_RankS_Warning"),
                TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_Common_Yes"),
                DoMultiSellAvatarItem,
                TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_Common_No"), null);
        }
        else
        {
            DoMultiSellAvatarItem();
        }
    }

    void DoMultiSellAvatarItem()
    {
        GLog.Debug.Log("TODO DoMultiSellAvatarItem");
        // Sends the box's selection list as it stands when this runs, with RecvMultiSellAvatarItem
        // as the callback.
        MetaNetworkManager.SendMultiSellAvatarItem(RecvMultiSellAvatarItem, _inventoryBox.selectItemList);
    }

    public InvenType GetInvenType()
    {
        return _invenType;
    }
}
