/*
 * Lets the player choose which equipment an inventory box shows and how it is sorted. Checkbox
 * groups cover character class, equipment part, element, sort key and sort order.
 * SetCheckBoxGroupIndex must run first: it stores the EquipInventoryBox and loads that box's
 * current settings into the groups. OnApplyBtn later passes the selections back to the box's
 * FilterEquipInventory. Class filtering works on bit masks held in a static, lazily built table
 * that every instance and the static helpers share: each open class gets one bit from its
 * sortIndex, and each main class gets the OR of its subclasses' bits.
 */
#region IMPORTS

using System;
using System.Collections.Generic;
using UnityEngine;

#endregion

[WindowPrefabAttribute(WindowPrefabPath.M4_UI__WindowUI__WindowSort)]
public class WindowSort : BaseSubWindow
{
    GameObject _equipBoxObj = null;

    /// <summary>
    /// The selected index of each group is read directly as a filter mask, enum value or sort key.
    /// OnApplyBtn treats 0 in the first three groups as nothing chosen.
    /// </summary>
    UI_CheckBoxGroup _characterClassGroup = null;
    UI_CheckBoxGroup _characterEquipPartsGroup = null;
    UI_CheckBoxGroup _equipElementalTypeGroup = null;
    UI_CheckBoxGroup _equipSortTypeGroup = null;
    UI_CheckBoxGroup _equipSortOrderGroup = null;

    UIButton _btnClose = null;

    EquipInventoryBox _equipInventoryBox = null;

    // 캐릭터 분류 필터 만들 놈.
    GameObject _classCategoryObj = null;
    private UIGrid _categoryGrid = null;

    /// <summary>
    /// Toggle state of the three "all" buttons. True means the next press clears the group to 0,
    /// and false means it selects every value. SetCheckBoxGroupIndex seeds these flags from the
    /// box's current filters.
    /// </summary>
    bool _isCharacterClassTypeAll = false;
    bool _isCharacterEquipPartsTypeAll = false;
    bool _isEquipElementalTypeAll = false;

    /// <summary>
    /// Static caches that all instances share and that are built on first read. The class mask is
    /// not rebuilt once it is nonzero, and the class table is filled only while it is empty.
    /// </summary>
    static int _filterCharacterClassType_ALL = 0;
    static Dictionary<CharacterClassType, int> _characterFilterType = new Dictionary<CharacterClassType, int>();

    public static int FilterCharacterClassType_ALL
    {
        get
        {
            // Returns 0 when there is no GameManager or player data. Otherwise it ORs one bit per
            // owned character, shifting by sortIndex & 31 so the shift stays within an int. For
            // example, owned characters with sortIndex 0 and 3 give 1 | 8 = 9.
            if (GameManager.instance == null)
                return 0;

            if (GameManager.instance.playerData == null)
                return 0;

            if (_filterCharacterClassType_ALL == 0)
            {
                for (int i = 0; i < GameManager.instance.playerData.characterDataList.Count; ++i)
                {
                    var data = GameManager.instance.playerData.characterDataList[i];
                    _filterCharacterClassType_ALL |= (1 << (data.characterTable.sortIndex & 31));
                }
            }
            return _filterCharacterClassType_ALL;
        }
    }

    static Dictionary<CharacterClassType, int> characterFilterType
    {
        get
        {
            // When the table manager or CharacterTable is missing, the map is returned as it
            // stands, so callers may see it empty.
            if (TableManager.instance == null)
                return _characterFilterType;

            CharacterTable charTable = TableManager.instance.GetTable<CharacterTable>();
            if (charTable == null)
                return _characterFilterType;

            // The table is built only while empty. Each open class gets the bit 1 << sortIndex,
            // and closed classes and keys already present are skipped.
            if (_characterFilterType.Count == 0)
            {
                foreach (var item in charTable.characterCreateDataList)
                {
                    if (item.Value.isCharOpen == false)
                        continue;

                    if (_characterFilterType.ContainsKey(item.Key) == true)
                        continue;

                    int filterValue = 1 << item.Value.sortIndex;
                    _characterFilterType.Add(item.Key, filterValue);

                    // The main class collects the OR of its subclasses' bits. For example, a main
                    // class whose subclasses have sortIndex 1 and 2 maps to 2 | 4 = 6.
                    CharacterClassType mainClassType = StaticFunction.GetMainClassType(item.Key);
                    if (_characterFilterType.ContainsKey(mainClassType) == true)
                        _characterFilterType[mainClassType] |= filterValue;
                    else
                        _characterFilterType.Add(mainClassType, filterValue);
                }
            }
            return _characterFilterType;
        }
    }

    /// <summary>
    /// Caches child references by fixed hierarchy paths and loads the class item prefab. If a path
    /// does not exist, Find returns null and the chained member access throws.
    /// </summary>
    void Awake()
    {
        if (_equipBoxObj == null)
            _equipBoxObj = transform.Find("Window/EquipBox").gameObject;

        if (_classCategoryObj == null)
            _classCategoryObj = jRes.LoadData<GameObject>("UI/M4_UI/ScrollViewItem/EquipSortClassItem", "None");

        if (_categoryGrid == null)
            _categoryGrid = transform.Find("Window/EquipBox/ClassCategoryBox/Grid").GetComponent<UIGrid>();

        if( _characterClassGroup == null )
            _characterClassGroup = transform.Find("Window/EquipBox/ClassCategoryBox").GetComponent<UI_CheckBoxGroup>();

        if( _characterEquipPartsGroup == null )
            _characterEquipPartsGroup = transform.Find("Window/EquipBox/EquipCategoryBox").GetComponent<UI_CheckBoxGroup>();

        if (_equipElementalTypeGroup == null )
            _equipElementalTypeGroup = transform.Find("Window/EquipBox/ElementalCategoryBox").GetComponent<UI_CheckBoxGroup>();

        if( _equipSortTypeGroup == null )
            _equipSortTypeGroup = transform.Find("Window/EquipBox/ArrayBox").GetComponent<UI_CheckBoxGroup>();

        if( _equipSortOrderGroup == null )
            _equipSortOrderGroup = transform.Find("Window/EquipBox/OrderBox").GetComponent<UI_CheckBoxGroup>();

        if (_btnClose == null)
        {
            _btnClose = transform.Find("Window/ButtonClose").GetComponent<UIButton>();
            if (_btnClose.onClick == null)
                _btnClose.onClick = new List<EventDelegate>();
            // The close handler is added only to an empty list, so it is registered once.
            if (_btnClose.onClick.Count == 0)
                _btnClose.onClick.Add(new EventDelegate(this, "OnCloseWindow"));
        }

        UIButton btn_ClassAll_Btn = transform.Find("Window/AllButtonBox/Btn_ClassAll").GetComponent<UIButton>();
        UIButton btn_EquipAll_Btn = transform.Find("Window/AllButtonBox/Btn_EquipAll").GetComponent<UIButton>();
        UIButton btn_ElementalAll_Btn = transform.Find("Window/AllButtonBox/Btn_ElementalAll").GetComponent<UIButton>();

        // Each "all" button alternates its group between empty and full through the matching
        // SetAllSelect method.
        btn_ClassAll_Btn.onClick.Add(new EventDelegate(this, "SetAllSelectCharacterClassType"));
        btn_EquipAll_Btn.onClick.Add(new EventDelegate(this, "SetAllSelectEquipPartsType"));
        btn_ElementalAll_Btn.onClick.Add(new EventDelegate(this, "SetAllSelectEquipElementalType"));

        // This runs after the class group has been found, because InitClassCategoryBox fills that
        // group's list.
        InitClassCategoryBox();
    }

    /// <summary>
    /// Rebuilds one class checkbox per owned character under the grid. Clearing the grid and the
    /// group's list first keeps the list matching the grid's children.
    /// </summary>
    void InitClassCategoryBox()
    {
        _categoryGrid.DeleteAllChild();
        _characterClassGroup._checkBoxGroupList.Clear();

        _categoryGrid.sorting = UIGrid.Sorting.Alphabetic;

        for (int i = 0; i < GameManager.instance.playerData.characterDataList.Count; ++i)
        {
            GameObject tempObj = NGUITools.AddChild(_categoryGrid.gameObject, _classCategoryObj);
            CharacterData data = GameManager.instance.playerData.characterDataList[i];

            // The item is named by its class bit, padded to three digits. This lets the alphabetic
            // grid lay items out in bit order for values below 1000 (bit 8 becomes "008"), and
            // lets SortCharacterBoxGroup parse the name back into a number.
            tempObj.name = string.Format("{0:000}", GetCharacterClassFilterType(data.classType));

            // The on and off states show the same sprite, named from the lowercased class type.
            string iconName = string.Format("symbol_{0}", data.classType.ToString().ToLower());
            tempObj.transform.Find("ButtonOn/Icon").GetComponent<UISprite>().spriteName = iconName;
            tempObj.transform.Find("ButtonOff/Icon").GetComponent<UISprite>().spriteName = iconName;

            UI_CheckBox comp = tempObj.GetComponent<UI_CheckBox>();
            comp.parent = _characterClassGroup;
            _characterClassGroup._checkBoxGroupList.Add(comp);
        }

        _categoryGrid.Reposition();

        // Sorting the list by the same numbers puts the checkboxes in ascending bit order,
        // matching the grid layout.
        _characterClassGroup._checkBoxGroupList.Sort(SortCharacterBoxGroup);
    }

    /// <summary>
    /// Orders two class checkboxes by the integer in their names, as set in InitClassCategoryBox. A
    /// name that is not a number makes int.Parse throw.
    /// </summary>
    int SortCharacterBoxGroup(UI_CheckBox checkBoxA, UI_CheckBox checkBoxB)
    {

        int charObjA = int.Parse(checkBoxA.name);
        int charObjB = int.Parse(checkBoxB.name);

        if( charObjA == charObjB )
        {
            return 0;
        }
        else
        {
            return charObjA <= charObjB ? -1 : 1;
        }

    }

    /// <summary>
    /// Tests whether a class passes a filter mask. For a type below MAX, it returns true if any
    /// table entry whose main class is that type has all its bits inside the mask, and false if no
    /// entry maps to that type. For other types it requires every bit of the type's own entry. A
    /// type absent from the table has key 0, so this second branch returns true for it.
    /// </summary>
    public static bool IsContainClassFilterValue(CharacterClassType type, int filterValue)
    {
        bool isContain = false;

        int key = 0;
        // Reading characterFilterType builds the table if needed, which is why the backing field
        // can be indexed directly on the next line.
        if (characterFilterType.ContainsKey(type) == true)
            key = _characterFilterType[type];
        if ((int)type < (int)CharacterClassType.MAX)
        {
            foreach (var item in characterFilterType)
            {
                if (StaticFunction.GetMainClassType(item.Key) != type)
                    continue;

                if ((filterValue & item.Value) != item.Value)
                    continue;

                isContain = true;
                break;
            }
        }
        else
        {
            isContain = ((filterValue & key) == key ? true : false);
        }

        return isContain;
    }

    /// <summary>
    /// Returns the class's bit mask, or 0 when the class is not in the table.
    /// </summary>
    static public int GetCharacterClassFilterType(CharacterClassType type)
    {
        if (characterFilterType.ContainsKey(type) == false)
            return 0;

        return _characterFilterType[type];
    }

    /// <summary>
    /// Maps an equipment part to the filter value with the same name, ignoring case. Enum.Parse
    /// throws when no such name exists.
    /// </summary>
    static public FilterCharacterEquipParts GetEquipPartsFilterType(CharacterEquipParts type)
    {
        return (FilterCharacterEquipParts)(Enum.Parse(typeof(FilterCharacterEquipParts), type.ToString(), true));
    }

    /// <summary>
    /// Alternates between clearing every class checkbox (0) and selecting the mask of all owned
    /// classes.
    /// </summary>
    public void SetAllSelectCharacterClassType()
    {
        if (_isCharacterClassTypeAll == true)
        {
            _characterClassGroup.SetCheckBoxState(0, true);
        }
        else
        {
            _characterClassGroup.SetCheckBoxState(FilterCharacterClassType_ALL, true);
        }
        _isCharacterClassTypeAll = !_isCharacterClassTypeAll;
    }

    /// <summary>
    /// Alternates between clearing the part checkboxes and selecting FilterCharacterEquipParts.ALL.
    /// </summary>
    public void SetAllSelectEquipPartsType()
    {
        if (_isCharacterEquipPartsTypeAll == true)
        {
            _characterEquipPartsGroup.SetCheckBoxState(0, true);
        }
        else
        {
            _characterEquipPartsGroup.SetCheckBoxState((int)FilterCharacterEquipParts.ALL, true);
        }
        _isCharacterEquipPartsTypeAll = !_isCharacterEquipPartsTypeAll;
    }

    /// <summary>
    /// Alternates between clearing the element checkboxes and selecting FilterElementalType.ALL.
    /// </summary>
    public void SetAllSelectEquipElementalType()
    {
        if (_isEquipElementalTypeAll == true)
        {
            _equipElementalTypeGroup.SetCheckBoxState(0, true);
        }
        else
        {
            _equipElementalTypeGroup.SetCheckBoxState((int)FilterElementalType.ALL, true);
        }
        _isEquipElementalTypeAll = !_isEquipElementalTypeAll;
    }

    public override void Close()
    {
    }

    /// <summary>
    /// Must be called before OnApplyBtn, which uses the stored box. It shows the box's current
    /// class mask, part, element, sort type and order (0 ascending, 1 descending). It then sets
    /// each "all" flag to whether that filter already equals ALL, so the first press of an "all"
    /// button clears a full selection.
    /// </summary>
    public void SetCheckBoxGroupIndex(EquipInventoryBox invenBox)
    {
        _equipInventoryBox = invenBox;
		
        _characterClassGroup.SetCheckBoxState(_equipInventoryBox.setEquipInventoryProperty.filter_ClassType, true);
        _characterEquipPartsGroup.SetCheckBoxState((int)_equipInventoryBox.setEquipInventoryProperty.filter_EquipPartsType, true);
        _equipElementalTypeGroup.SetCheckBoxState((int)_equipInventoryBox.setEquipInventoryProperty.filter_ElementalType, true);
        _equipSortTypeGroup.SetCheckBoxState((int)_equipInventoryBox.setEquipInventoryProperty.sortType, true);
        _equipSortOrderGroup.SetCheckBoxState(_equipInventoryBox.setEquipInventoryProperty.isDescending == false ? 0 : 1, true);
        
        _isCharacterClassTypeAll = (_equipInventoryBox.setEquipInventoryProperty.filter_ClassType == WindowSort.FilterCharacterClassType_ALL);
        _isCharacterEquipPartsTypeAll = (_equipInventoryBox.setEquipInventoryProperty.filter_EquipPartsType == FilterCharacterEquipParts.ALL);
        _isEquipElementalTypeAll = (_equipInventoryBox.setEquipInventoryProperty.filter_ElementalType == FilterElementalType.ALL);
    }

    public void OnCloseWindow()
    {
        SetWindowActive(false);
    }

    /// <summary>
    /// Refuses to apply while any of the three filter groups has index 0, showing a localized error
    /// popup instead. Otherwise it passes every selection to the stored inventory box, where order
    /// index 1 means descending.
    /// </summary>
    public void OnApplyBtn()
    {
        if (_characterClassGroup.GetSelectCheckBoxIndex() == 0
            || _characterEquipPartsGroup.GetSelectCheckBoxIndex() == 0
            || _equipElementalTypeGroup.GetSelectCheckBoxIndex() == 0)
        {
            PopupManager.instance.ShowOnebuttonPopupLocalized(
                     "", "GameUI_InvenFilter_SelectError"
                   , "GameUI_Common_Ok", null);

            return;
        }

        bool isDescending = _equipSortOrderGroup.GetSelectCheckBoxIndex() == 1 ? true : false;
        _equipInventoryBox.FilterEquipInventory(_characterClassGroup.GetSelectCheckBoxIndex(), (FilterCharacterEquipParts)_characterEquipPartsGroup.GetSelectCheckBoxIndex(), (FilterElementalType)_equipElementalTypeGroup.GetSelectCheckBoxIndex(), (EquipSortType)_equipSortTypeGroup.GetSelectCheckBoxIndex(), isDescending);
        // Hides the object directly rather than going through SetWindowActive, as OnCloseWindow
        // does.
        gameObject.SetActive(false);
    }
}
