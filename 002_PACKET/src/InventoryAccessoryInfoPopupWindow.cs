/*
 * Shows the details of one accessory item in a popup and sets which action buttons it offers. A
 * caller invokes SetAccessoryData with the item and an INFO_TYPE mode. That call stores the item,
 * refreshes the icon and name, points the sell button's first click delegate at the item, and
 * picks the buttons. It then fills up to four fixed-option labels and the legendary-option label,
 * and hands the random-option list to StaticFunction. Every UI element is found by a child path
 * the first time its property is read, then cached. Closing only deactivates the object, and
 * orientation changes move it.
 */
using System.Collections.Generic;
using UnityEngine;

public class InventoryAccessoryInfoPopupWindow : MonoBehaviour
{
    /// <summary>
    /// Number of fixed-option slots. Child objects FixOption1 to FixOption4 must exist under
    /// Window/StatusBox, because both label arrays and the reset loop index up to this count.
    /// </summary>
    private const int FIXOPTION_COUNT = 4;

    /// <summary>
    /// Mode for SetButtionType. INFO hides all three bottom buttons, EQUIP shows sell and equip,
    /// and EQUIP_CLEAR shows sell and equip-clear.
    /// </summary>
    public enum INFO_TYPE { INFO, EQUIP, EQUIP_CLEAR }

    private EquipData _accessoryData;
    private UILabel _accessoryNameLabel;
    private UILabel[] _fixOptionLabel;
    private UILabel[] _fixOptionValueLabel;

    private UILabel _setNameLabel;
    private UILabel _legendaryOptionLabel;

    private UIButton _uiButtonEquip;
    private UIButton _uiButtonEquipClear;
    private UIButton _uiSellButton;
    private UIEquipIcon _uiEquipIcon;

    private GameObject _randomOptionObj;
    private UIGrid _randomOptionGrid;
    private GameObject _randomOptionPrefab;
    private UIButton _optionInfoButton;

    /// <summary>
    /// One builder is shared by the array getters, which build lookup paths with it, and by
    /// GetOptionString, which receives it as an argument. Any new user must empty it first, as the
    /// getters do.
    /// </summary>
    System.Text.StringBuilder cachedString = new System.Text.StringBuilder();
    
    public EquipData accessoryData => _accessoryData;

    /// <summary>
    /// Each getter here follows the same pattern: Transform.Find with a path relative to this
    /// object, then GetComponent, with the result cached in the backing field. Find returns null
    /// for a missing path, so the child must exist in the prefab.
    /// </summary>
    public UILabel accessoryNameLabel
    {
        get
        {
            if (_accessoryNameLabel == null)
                _accessoryNameLabel = transform.Find("Window/ItemName").GetComponent<UILabel>();

            return _accessoryNameLabel;
        }
    }
    public UILabel[] fixOptionLabel
    {
        get
        {
            if (_fixOptionLabel == null)
            {
                _fixOptionLabel = new UILabel[FIXOPTION_COUNT];
                for (int i = 0; i < FIXOPTION_COUNT; ++i)
                {
                    // Without emptying the builder first, the previous path would remain in front
                    // of the new one.
                    cachedString.Remove(0, cachedString.Length);
                    // The i + 1 makes the names 1-based, so i = 0 gives
                    // "Window/StatusBox/FixOption1".
                    cachedString.AppendFormat("Window/StatusBox/FixOption{0}", i + 1);
                    _fixOptionLabel[i] = transform.Find(cachedString.ToString()).GetComponent<UILabel>();
                }
            }
            return _fixOptionLabel;
        }
    }
    public UILabel[] fixOptionValueLabel
    {
        get
        {
            if (_fixOptionValueLabel == null)
            {
                _fixOptionValueLabel = new UILabel[FIXOPTION_COUNT];
                for (int i = 0; i < FIXOPTION_COUNT; ++i)
                {
                    cachedString.Remove(0, cachedString.Length);
                    // Each value label is the "Value" child of the fixed-option label with the
                    // same number.
                    cachedString.AppendFormat("Window/StatusBox/FixOption{0}/Value", i + 1);
                    _fixOptionValueLabel[i] = transform.Find(cachedString.ToString()).GetComponent<UILabel>();
                }
            }
            return _fixOptionValueLabel;
        }
    }
    public UILabel setNameLabel
    {
        get { if (_setNameLabel == null) _setNameLabel = transform.Find("Window/StatusBox/SetOptionBox/SetName").GetComponent<UILabel>(); return _setNameLabel; }
    }
    public UILabel legendaryOptionLabel
    {
        get { if (_legendaryOptionLabel == null) _legendaryOptionLabel = transform.Find("Window/StatusBox/SetOptionBox/Option1").GetComponent<UILabel>(); return _legendaryOptionLabel; }
    }
    public UIButton uiButtonEquip
    {
        get { if (_uiButtonEquip == null) _uiButtonEquip = transform.Find("Window/BottomBtnBox/BtnEquip").GetComponent<UIButton>(); return _uiButtonEquip; }
    }
    public UIButton uiButtonEquipClear
    {
        get { if (_uiButtonEquipClear == null) _uiButtonEquipClear = transform.Find("Window/BottomBtnBox/BtnEquipClear").GetComponent<UIButton>(); return _uiButtonEquipClear; }
    }
    public UIButton uiSellButton
    {
        get
        {
            // Unlike the other getters, this one allows BtnSell to be missing. It then returns
            // null, and the lookup is tried again on the next read.
            if (_uiSellButton == null)
            {
                Transform sellBtn = transform.Find("Window/BottomBtnBox/BtnSell");
                if (sellBtn != null)
                    _uiSellButton = sellBtn.GetComponent<UIButton>();
            }

            return _uiSellButton;
        }
    }
    public UIEquipIcon uiEquipIcon
    {
        get { if (_uiEquipIcon == null) _uiEquipIcon = transform.Find("Window/ItemBox/EquipIcon").GetComponent<UIEquipIcon>(); return _uiEquipIcon; }
    }
    public GameObject randomOptionObj
    {
        get { if (_randomOptionObj == null) _randomOptionObj = transform.Find("Window/OptionInfoBox").gameObject; return _randomOptionObj; }
    }
    public UIGrid randomOptionGrid
    {
        get { if (_randomOptionGrid == null) _randomOptionGrid = transform.Find("Window/OptionInfoBox/OptionListBox").GetComponent<UIGrid>(); return _randomOptionGrid; }
    }
    public GameObject randomOptionPrefab
    {
        // Loaded through jRes instead of found in the hierarchy. A null result is not cached, so
        // the load is tried again on the next read.
        get { if (_randomOptionPrefab == null) _randomOptionPrefab = jRes.LoadData<GameObject>("UI/M4_UI/ItemUI/RandomOption", "None"); return _randomOptionPrefab; }
    }
    public UIButton optionInfoButton
    {
        get { if (_optionInfoButton == null) _optionInfoButton = transform.Find("Window/BtnOptionInfo/Icon").GetComponent<UIButton>(); return _optionInfoButton; }
    }

    private void Awake()
    {
        UIButton close = transform.Find("BtnClose").GetComponent<UIButton>();
        if (close != null)
        {
            // Bound by method name through an NGUI EventDelegate, so renaming OnClose would
            // silently break the close button.
            close.onClick.Add(new EventDelegate(this, "OnClose"));
        }
    }

    public void OnClose()
    {
        // Deactivates rather than destroys, so the cached lookups and the sell delegate binding
        // remain for the next time the popup opens.
        gameObject.SetActive(false);
    }
    
    private void SetButtionType(INFO_TYPE type)
    {
        switch (type)
        {   
            case INFO_TYPE.INFO:
                uiButtonEquip.gameObject.SetActive(false);
                uiSellButton.gameObject.SetActive(false);
                uiButtonEquipClear.gameObject.SetActive(false);
                break;
            case INFO_TYPE.EQUIP:
                uiSellButton.gameObject.SetActive(true);
                uiButtonEquip.gameObject.SetActive(true);
                uiButtonEquipClear.gameObject.SetActive(false);
                break;
            case INFO_TYPE.EQUIP_CLEAR:
                uiButtonEquip.gameObject.SetActive(false);
                uiSellButton.gameObject.SetActive(true);
                uiButtonEquipClear.gameObject.SetActive(true);
                break;
        }
    }

    public void SetAccessoryData(EquipData data, INFO_TYPE type)
    {
        _accessoryData = data;
        uiEquipIcon.UpdateEquipData(data, IconDisplayType.RARITY);

        if (uiSellButton.onClick.Count > 0)
            uiSellButton.onClick[0].parameters[0] = new EventDelegate.Parameter(_accessoryData);

        SetButtionType(type);

        // The first entry of the returned string array becomes the label text, tagged as
        // "<nameStringId>(name)".
        string[] itemName = TableManager.instance.GetTable<String2Table>().GetItemStringData(data.equipBaseTable.nameStringId);
        accessoryNameLabel.SetTextTag(data.equipBaseTable.nameStringId + "(name)", itemName[0]);

        RefreshEquipOptionInfo(_accessoryData._equipOptions, _accessoryData.equipBaseTable.equipClass);
        RefreshLegendaryOptionInfo(_accessoryData._legendaryOption, _accessoryData.equipBaseTable.equipClass);

        // The random-option box always starts hidden, but its grid is still filled for this item.
        randomOptionObj.SetActive(false);
        StaticFunction.SetRandomOptionInfo(data, randomOptionGrid, randomOptionPrefab);
    }

    /// <summary>
    /// Hides all four slots first so options from a previously shown item do not linger. It then
    /// fills slots in order from the list. The fixed-option value labels are hidden here and this
    /// method never shows them again.
    /// </summary>
    private void RefreshEquipOptionInfo(List<JsonEquipOptions> equipOptions, CharacterClassType classType)
    {
        int i = 0;
        for (; i < FIXOPTION_COUNT; ++i)
        {
            fixOptionLabel[i].gameObject.SetActive(false);
            fixOptionValueLabel[i].gameObject.SetActive(false);
        }

        int idx = 0;
        for (i = 0; i < equipOptions.Count; ++i)
        {
            // The cap is checked before the zero-id skip, so entries after four filled slots are
            // dropped. Example: ids [5, 0, 7] fill slot 0 with 5 and slot 1 with 7, and slots 2
            // and 3 stay hidden.
            if (idx == FIXOPTION_COUNT)
                break;

            // An OptionId of 0 is an empty entry and does not use up a label slot.
            if (equipOptions[i].OptionId == 0)
                continue;

            fixOptionLabel[idx].SetTextTag("multiple combined: fixOption", 
                StaticFunction.GetOptionString(cachedString, equipOptions[i].OptionId, equipOptions[i].OptionValue, 
                classType, equipOptions[i].Burning, equipOptions[i].BurningValue,false,false));
            fixOptionLabel[idx].gameObject.SetActive(true);
            ++idx;
        }
    }

    private void RefreshLegendaryOptionInfo(JsonEquipOptions legendaryOption, CharacterClassType classType)
    {
        // Hidden first, so an item without a legendary option (OptionId 0) leaves the label
        // hidden.
        legendaryOptionLabel.gameObject.SetActive(false);

        if (legendaryOption.OptionId == 0) 
            return;

        legendaryOptionLabel.SetTextTag("multiple combined: legendOption", StaticFunction.GetLegendaryOptionGroupString(legendaryOption.OptionId));
        legendaryOptionLabel.gameObject.SetActive(true);
    }

    /// <summary>
    /// In landscape the popup sits at (-176, 0) and in portrait at (0, 292), with both converted
    /// through CalcPosScreenRatio.
    /// </summary>
    public void OnOrientationChanged()
    {
        if (RotationManager.Instance.isLandscape)
            transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-176f, 0f);
        else
            transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0f, 292f);
    }
}
