/*
 * Lets the player pick avatar-equipment filter and sort options and applies them to an
 * EquipInventoryBox. Awake caches the four checkbox groups and buttons and builds one class
 * checkbox per character the player owns. SetCheckBoxGroupIndex must run before OnApplyBtn: it
 * stores the target box and copies its current filter, sort type and order into the groups.
 * OnApplyBtn reads the selected indices back, casts them to the filter and sort enums, and passes
 * them to that box. The two select-all buttons flip between the all value and index 0.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[WindowPrefabAttribute( WindowPrefabPath.M4_UI__WindowUI__WindowAvatarSort )]
public class WindowAvatarSort : BaseSubWindow
{
    GameObject _equipBoxObj = null;

    UI_CheckBoxGroup _characterClassGroup = null;
    UI_CheckBoxGroup _characterEquipPartsGroup = null;
    UI_CheckBoxGroup _equipSortTypeGroup = null;
    UI_CheckBoxGroup _equipSortOrderGroup = null;

    UIButton _btnClose;

    EquipInventoryBox _equipInventoryBox = null;

    GameObject _classCategoryObj;

    UIGrid _categoryGrid;

    /// <summary>
    /// Tracks whether the last select-all press chose the all value, so the next press clears it
    /// instead; SetCheckBoxGroupIndex resets it from the box's stored filter.
    /// </summary>
    bool _isCharacterClassTypeAll = false;
    bool _isCharacterEquipPartsTypeAll = false;
    #region MonoBehaviour
    void Awake()
    {
        if (_equipBoxObj == null)
            _equipBoxObj = transform.Find("Window/EquipBox").gameObject;

        if (_classCategoryObj == null)
            _classCategoryObj = jRes.LoadData<GameObject>( "UI/M4_UI/ScrollViewItem/EquipSortClassItem", "None" );

        if (_categoryGrid == null)
            _categoryGrid = transform.Find("Window/EquipBox/ClassCategoryBox/Grid").GetComponent<UIGrid>();

        if (_characterClassGroup == null)
            _characterClassGroup = transform.Find("Window/EquipBox/ClassCategoryBox").GetComponent<UI_CheckBoxGroup>();

        if (_characterEquipPartsGroup == null)
            _characterEquipPartsGroup = transform.Find("Window/EquipBox/EquipCategoryBox").GetComponent<UI_CheckBoxGroup>();

        if (_equipSortTypeGroup == null)
            _equipSortTypeGroup = transform.Find("Window/EquipBox/ArrayBox").GetComponent<UI_CheckBoxGroup>();

        if (_equipSortOrderGroup == null)
            _equipSortOrderGroup = transform.Find("Window/EquipBox/OrderBox").GetComponent<UI_CheckBoxGroup>();
        
        if (_btnClose == null)
        {
            _btnClose = transform.Find( "Window/ButtonClose" ).GetComponent<UIButton>();

            // Handlers are added only when the list is empty, so a close handler already set on
            // the prefab is kept and not doubled.
            if (_btnClose.onClick == null)
                _btnClose.onClick = new List<EventDelegate>();

            if (_btnClose.onClick.Count == 0)
                _btnClose.onClick.Add( new EventDelegate( this, "OnCloseWindow" ) );
        }

        var btnSelectAllCharacterClassType = transform.Find("Window/AllButtonBox/Btn_ClassAll").GetComponent<UIButton>();
        var btnSelectAllEquipPartsType = transform.Find("Window/AllButtonBox/Btn_EquipAll").GetComponent<UIButton>();

        btnSelectAllCharacterClassType.onClick.Add(new EventDelegate(this, "SetAllSelectCharacterClassType"));
        btnSelectAllEquipPartsType.onClick.Add(new EventDelegate(this, "SetAllSelectEquipPartsType"));

        InitClassCategoryBox();
    }

    /// <summary>
    /// Rebuilds the class checkboxes from scratch, so old children and old group entries must be
    /// removed first or stale boxes would remain.
    /// </summary>
    void InitClassCategoryBox()
    {
        _categoryGrid.DeleteAllChild();
        _characterClassGroup._checkBoxGroupList.Clear();

        _categoryGrid.sorting = UIGrid.Sorting.Alphabetic;

        for (int i = 0; i < GameManager.instance.playerData.characterDataList.Count; ++i)
        {
            GameObject categoryObj = NGUITools.AddChild(_categoryGrid.gameObject, _classCategoryObj);

            var characterData = GameManager.instance.playerData.characterDataList[i];

            // Zero-padding makes the grid's alphabetic order match numeric order: filter types 9
            // and 10 become "009" and "010", which sort correctly, whereas "9" would sort after
            // "10".
            categoryObj.name = string.Format("{0:000}", WindowSort.GetCharacterClassFilterType(characterData.classType));

            // Builds the icon name from the lowercased class enum name and sets it on both the on
            // and off states, so the icon stays the same when toggled.
            string spriteName = string.Format("symbol_{0}", characterData.classType.ToString().ToLower());

            categoryObj.transform.Find("ButtonOn/Icon").GetComponent<UISprite>().spriteName = spriteName;
            categoryObj.transform.Find("ButtonOff/Icon").GetComponent<UISprite>().spriteName = spriteName;

            UI_CheckBox checkBoxComp = categoryObj.GetComponent<UI_CheckBox>();
            checkBoxComp.parent = _characterClassGroup;

            _characterClassGroup._checkBoxGroupList.Add(checkBoxComp);
        }

        _categoryGrid.Reposition();
        // Sorting by the parsed numeric name keeps the group list in the same order as the grid
        // positions. Two characters with the same class type get equal names and compare as 0.
        _characterClassGroup._checkBoxGroupList.Sort(SortCharacterBoxGroup);
    }

    int SortCharacterBoxGroup(UI_CheckBox checkBoxA, UI_CheckBox checkBoxB)
    {
        int indexA = int.Parse(checkBoxA.name);
        int indexB = int.Parse(checkBoxB.name);

        if (indexA == indexB)
            return 0;
        else
            return indexA <= indexB ? -1 : 1;
    }

    /// <summary>
    /// Alternates between selecting the all value and selecting index 0. OnApplyBtn rejects index
    /// 0, so a second press leaves the window unable to apply until a class is picked.
    /// </summary>
    public void SetAllSelectCharacterClassType()
    {
        if (_isCharacterClassTypeAll)
        {
            _characterClassGroup.SetCheckBoxState(0, true);
        }
        else
        {
            _characterClassGroup.SetCheckBoxState(WindowSort.FilterCharacterClassType_ALL, true);
        }

        _isCharacterClassTypeAll = !_isCharacterClassTypeAll;
    }

    public void SetAllSelectEquipPartsType()
    {
        if (_isCharacterEquipPartsTypeAll)
        {
            _characterEquipPartsGroup.SetCheckBoxState(0, true);
        }
        else
        {
            _characterEquipPartsGroup.SetCheckBoxState(31, true);
        }

        _isCharacterEquipPartsTypeAll = !_isCharacterEquipPartsTypeAll;
    }

    /// <summary>
    /// Maps a parts value to the filter value with the same name, ignoring case; Enum.Parse throws
    /// ArgumentException if no such name exists.
    /// </summary>
    public static FilterCharacterAvatarParts GetAvatarPartsFilterType( CharacterAvatarParts type )
    {
        return (FilterCharacterAvatarParts)Enum.Parse(typeof(FilterCharacterAvatarParts), type.ToString(), true);
    }
    #endregion

    #region Callbacks
    public void SetCheckBoxGroupIndex( EquipInventoryBox equipInventoryBox )
    {
        _equipInventoryBox = equipInventoryBox;
        
        _characterClassGroup.SetCheckBoxState( _equipInventoryBox.setAvatarInventoryProperty.filter_ClassType, true );
        _characterEquipPartsGroup.SetCheckBoxState( (int)_equipInventoryBox.setAvatarInventoryProperty.filter_AvatarPartsType, true );
        _equipSortTypeGroup.SetCheckBoxState( (int)_equipInventoryBox.setAvatarInventoryProperty.sortType, true );
        // The order group uses index 0 for ascending and 1 for descending, matching how OnApplyBtn
        // reads it back.
        _equipSortOrderGroup.SetCheckBoxState( _equipInventoryBox.setAvatarInventoryProperty.isDescending == false ? 0: 1, true );

        _isCharacterClassTypeAll = _equipInventoryBox.setAvatarInventoryProperty.filter_ClassType == WindowSort.FilterCharacterClassType_ALL;
        _isCharacterEquipPartsTypeAll = _equipInventoryBox.setAvatarInventoryProperty.filter_AvatarPartsType == FilterCharacterAvatarParts.ALL;
    }

    public void OnCloseWindow()
    {
        SetWindowActive( false );
    }

    public override void Close()
    {
    }

    public void OnApplyBtn()
    {
        // Index 0 in either the class or parts group is treated as no selection, so a popup is
        // shown and nothing is applied.
        if (_characterClassGroup.GetSelectCheckBoxIndex() == 0 || _characterEquipPartsGroup.GetSelectCheckBoxIndex() == 0)
        {
            PopupManager.instance.ShowOnebuttonPopupLocalized( string.Empty, "GameUI_InvenFilter_SelectError", "GameUI_Common_Ok", null );
            return;
        }
        
        bool isDescending = _equipSortOrderGroup.GetSelectCheckBoxIndex() == 1 ? true : false;

        _equipInventoryBox.FilterAvatarInventory( _characterClassGroup.GetSelectCheckBoxIndex(), 
                                                  (FilterCharacterAvatarParts)_characterEquipPartsGroup.GetSelectCheckBoxIndex(), 
                                                  (AvatarSortType)_equipSortTypeGroup.GetSelectCheckBoxIndex(), 
                                                  isDescending );
        
        // Hides the object directly rather than through SetWindowActive as OnCloseWindow does.
        gameObject.SetActive( false );
    }
    #endregion
}
