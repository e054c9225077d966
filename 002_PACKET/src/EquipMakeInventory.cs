/*
 * Shows a popup that lists candidate equipment for one material slot, with a detail panel for the
 * highlighted piece. SetListView fills the icon grid, selects the first entry and builds its stat
 * rows. Clicking another icon clears and rebuilds the rows, and the select button sends the chosen
 * EquipData and slot index back to PopItemMake. Rows come from lazily loaded prefabs and are
 * stacked downward by GetStatInfoPos, which keeps the running position in fields. InitStatInfo
 * must therefore run before each rebuild, and the row builders run in a fixed order. The popup
 * also repositions itself when the screen orientation changes.
 */
using System.Text;
using System.Collections.Generic;
using UnityEngine;

public class EquipMakeInventory : MonoBehaviour
{
    private PopItemMake _popItemMake;
    /// <summary>
    /// Gap in local units between consecutive stat rows, added in GetStatInfoPos.
    /// </summary>
    private int _addGapStatInfoPosY = 15;

    /// <summary>
    /// Slot index from SetListView, returned to PopItemMake along with the chosen equipment.
    /// </summary>
    private int _selectSlotIndex;
	private GameObject _gridItemPrafab;
	
	private UIGrid _grid;
    private UILabel _levelLabel;
    private UILabel _gradeLabel;
    private UILabel _titleLabel;

    private GameObject _emptyObj;
	private GameObject _statScrollGridObj;
    /// <summary>
    /// Width of the StatusBox/GridBox sprite, read once in Awake; each row lays itself out against
    /// it.
    /// </summary>
    private int _statInfoGridBoxWidth;
	
	/// <summary>
	/// Currently highlighted icon; it is null after SetListView until an icon is selected, and
	/// OnSelected does nothing while it is null.
	/// </summary>
	private UIEquipIcon _selectUIEquipIcon;
	
	private UIScrollView _equipScrollView;
    private UIScrollView _statScrollView;
    private UISprite _backGroundSprite;

    private GameObject _statMainPrefab;
    private GameObject _statBasePrefab;
    private GameObject _statOptionPrefab;
    private GameObject _statDescPrefab;
    private GameObject _statLegendPrefab;
    private GameObject _statSocketPrefab;
    private GameObject _statEquipClassPrefab;
    private GameObject _statTitlePrefab;

    /// <summary>
    /// Position of the last placed stat row; its y only decreases as rows are added and returns to
    /// zero in InitStatInfo.
    /// </summary>
    private Vector3 _statInfoPos = Vector3.zero;
    /// <summary>
    /// Full height of the previous row, where zero means no row has been placed since InitStatInfo.
    /// </summary>
    private float _preStatInfoHeight;
    private StringBuilder cachedString = new StringBuilder();

    /// <summary>
    /// Each stat prefab is loaded on first use and kept in its field, so switching equipment does
    /// not load it again.
    /// </summary>
    private GameObject statMainPrefab
    {
        get
        {
            if (_statMainPrefab == null)
            {
                _statMainPrefab = jRes.LoadData<GameObject>("UI/M4_UI/ScrollViewItem/ItemStatInfo/Stat_Main", "None");
            }

            return _statMainPrefab;
        }
    }

    private GameObject statBasePrefab
    {
        get
        {
            if (_statBasePrefab == null)
            {
                _statBasePrefab = jRes.LoadData<GameObject>("UI/M4_UI/ScrollViewItem/ItemStatInfo/Stat_Base", "None");
            }

            return _statBasePrefab;
        }
    }

    private GameObject statOptionPrefab
    {
        get
        {
            if (_statOptionPrefab == null)
            {
                _statOptionPrefab = jRes.LoadData<GameObject>("UI/M4_UI/ScrollViewItem/ItemStatInfo/Stat_Option", "None");
            }

            return _statOptionPrefab;
        }
    }

    private GameObject statDescPrefab
    {
        get
        {
            if (_statDescPrefab == null)
            {
                _statDescPrefab = jRes.LoadData<GameObject>("UI/M4_UI/ScrollViewItem/ItemStatInfo/Stat_Desc", "None");
            }

            return _statDescPrefab;
        }
    }

    private GameObject statLegendPrefab
    {
        get
        {
            if (_statLegendPrefab == null)
            {
                _statLegendPrefab = jRes.LoadData<GameObject>("UI/M4_UI/ScrollViewItem/ItemStatInfo/Stat_Legend", "None");
            }

            return _statLegendPrefab;
        }
    }

    private GameObject statSocketPrefab
    {
        get
        {
            if (_statSocketPrefab == null)
            {
                _statSocketPrefab = jRes.LoadData<GameObject>("UI/M4_UI/ScrollViewItem/ItemStatInfo/Stat_Socket", "None");
            }

            return _statSocketPrefab;
        }
    }

    private GameObject statEquipClassPrefab
    {
        get
        {
            if (_statEquipClassPrefab == null)
            {
                _statEquipClassPrefab = jRes.LoadData<GameObject>("UI/M4_UI/ScrollViewItem/ItemStatInfo/Stat_EquipClass", "None");
            }

            return _statEquipClassPrefab;
        }
    }

    private GameObject statTitlePrefab
    {
        get
        {
            if (_statTitlePrefab == null)
            {
                _statTitlePrefab = jRes.LoadData<GameObject>("UI/M4_UI/ScrollViewItem/ItemStatInfo/Stat_Title", "None");
            }

            return _statTitlePrefab;
        }
    }

	void Awake()
	{
        // Caches the owning popup and child references. If the object starts inactive, Unity runs
        // Awake at the SetActive(true) in SetListView, before that method's remaining steps use
        // these fields.
        if (_popItemMake == null)
        {
            // The PopItemMake that receives the selection comes from the WindowEquipMakeList
            // window returned by PeekWindow.
            _popItemMake = WindowManager.instance.PeekWindow<WindowEquipMakeList>().popItemMake;
        }

        if (_grid == null)
        {
            _grid = transform.Find("Scroll View/Grid").GetComponent<UIGrid>();
        }

        _gridItemPrafab = jRes.LoadData<GameObject>("UI/M4_UI/ItemUI/EquipIcon", "None");

        var _btnClose = transform.Find("BtnClose").GetComponent<UIButton>();
        if (_btnClose != null)
        {
            // Handlers are bound by method name, as is OnListItemClicked below, so renaming
            // OnClose, OnSelected or OnListItemClicked breaks these bindings.
            _btnClose.onClick.Add(new EventDelegate(this, "OnClose"));
        }

        var _btnSelect = transform.Find("BtnSelect").GetComponent<UIButton>();
        if (_btnSelect != null)
        {
            _btnSelect.onClick.Add(new EventDelegate(this, "OnSelected"));
        }

        if (_levelLabel == null)
        {
            _levelLabel = transform.Find("LevelBox/Level").GetComponent<UILabel>();
        }

        if (_gradeLabel == null)
        {
            _gradeLabel = transform.Find("GradeBox/Grade").GetComponent<UILabel>();
        }

        if (_titleLabel == null)
        {
            _titleLabel = transform.Find("TitleBox/Label").GetComponent<UILabel>();
        }

        if (_emptyObj == null)
        {
            _emptyObj = transform.Find("Empty Message").gameObject;
        }

        if (_statScrollGridObj == null)
        {
            _statScrollGridObj = transform.Find("StatusBox/Scroll View/Grid").gameObject;
        }

        _statInfoGridBoxWidth = transform.Find("StatusBox/GridBox").GetComponent<UISprite>().width;

        if (_equipScrollView == null)
        {
            _equipScrollView = transform.Find("Scroll View").GetComponent<UIScrollView>();
        }

        if (_statScrollView == null)
        {
            _statScrollView = transform.Find("StatusBox/Scroll View").GetComponent<UIScrollView>();
        }

        if (_backGroundSprite == null)
        {
            _backGroundSprite = transform.Find("BackGround").GetComponent<UISprite>();
        }
	}

	void OnEnable()
	{
		// The orientation handler stays subscribed only while the popup is active, so a hidden
		// popup does not move.
		RotationManager.Instance.OnOrientationChanged += OnOrientationChanged;
	}
	
	void OnDisable()
	{
		RotationManager.Instance.OnOrientationChanged -= OnOrientationChanged;
	}

    #region public
	/// <summary>
	/// Rebuilds the popup for one slot from scratch. Old icons, selection and stat rows are
	/// removed, and the level and grade boxes are hidden until an icon is selected. One icon is
	/// then created per equipment entry, with the title taken from itemId.
	/// </summary>
	public void SetListView(int itemId, List<EquipData> equipDataList, int slotIndex)
	{
        _selectSlotIndex = slotIndex;
        gameObject.SetActive(true);

        _selectUIEquipIcon = null;
        _grid.DeleteAllChild();

        _levelLabel.transform.parent.gameObject.SetActive(false);
        _gradeLabel.transform.parent.gameObject.SetActive(false);

        // Clears old stat rows and resets the stacking position before the first icon's rows are
        // built in the loop.
        InitStatInfo();

        for (int i = 0; i < equipDataList.Count; i++)
        {
            GameObject obj = NGUITools.AddChild(_grid.gameObject, _gridItemPrafab);
            UIEquipIcon equipIcon = obj.GetComponent<UIEquipIcon>();
            equipIcon.UpdateEquipData(equipDataList[i], IconDisplayType.RARITY);
            equipIcon.AddClickEvent(new EventDelegate(this, "OnListItemClicked"));

            // Each icon gets a navigator mark keyed by that equipment's guid.
            NavigatorManager.Instance.UpdateNavigatorObj(NavigatorManager.NAVIGATOR_TYPE.EQUIP_ITEM, NavigatorManager.NAVIGATOR_VIEW_TYPE.MARK, equipIcon.gameObject, equipDataList[i].guid);

            obj.AddComponent<UIDragScrollView>();

            // Only the first icon is selected automatically, so its stats show on open; with an
            // empty list nothing is selected and the level and grade boxes stay hidden.
            if (i == 0)
            {
                SetEquipInfo(equipIcon);
            }
        }

        EquipBaseTable equipBaseTable = TableManager.instance.GetTable<ItemTableList>().GetEquipBase(itemId);
        // An unknown itemId leaves the title label with its previous text.
        if (equipBaseTable != null)
        {
            UILabelExtensions.SetTextTag(_titleLabel, equipBaseTable.nameStringId + "(name)", TableManager.instance.GetItemStringData(equipBaseTable.nameStringId));
        }
        

        if (equipDataList.Count == 0)
        {
            _emptyObj.SetActive(true);
        }
        else
        {
            _emptyObj.SetActive(false);
        }

        // Grid and scroll views are reset after every child exists, so their positions reflect the
        // new content.
        _grid.Reposition();
        _equipScrollView.ResetPosition();
        _statScrollView.ResetPosition();
        // Applies the orientation layout now, since the handler only fires on later changes.
        OnOrientationChanged();
	}

    public void OnClose()
    {
        gameObject.SetActive(false);
    }

    public void OnSelected()
    {
        // Nothing happens until an icon is selected; otherwise the data goes back with the stored
        // slot index and the popup closes.
        if (_selectUIEquipIcon == null)
        {
            return;
        }

        _popItemMake.SelectEquipItem(_selectSlotIndex, _selectUIEquipIcon.GetEquipData());
        this.gameObject.SetActive(false);
    }

    public void OnListItemClicked(GameObject obj)
    {
        // Old rows must be removed and the position reset first, or the new rows would stack below
        // the previous ones.
        InitStatInfo();
        UIEquipIcon equipIcon = obj.GetComponent<UIEquipIcon>();
        SetEquipInfo(equipIcon);
    }

    public void OnOrientationChanged()
    {
        // Landscape puts the popup at (575, -20) with a 560 high background; portrait puts it at
        // (0, -596) with a 410 high background.
        if (RotationManager.Instance.isLandscape)
        {
            gameObject.transform.localPosition = new Vector3(575f, -20f);
            _backGroundSprite.height = 560;
        }
        else
        {
            gameObject.transform.localPosition = new Vector3(0f, -596f);
            _backGroundSprite.height = 410;
        }

        // 트윈 방지용...
        gameObject.SetActive(false);
        // Re-activating also passes through OnDisable and OnEnable, so the orientation handler is
        // removed and added again here.
        gameObject.SetActive(true);
    }
    #endregion

    /// <summary>
    /// Returns where the next row goes so row centres are spaced by half of each height plus the
    /// gap. The first row after InitStatInfo stays at zero. Example: previous height 40, new height
    /// 30, gap 15: y drops by 20 + 15 + 15 = 50, so the new row sits at -50. The Vector3 is
    /// returned by value.
    /// </summary>
    private Vector3 GetStatInfoPos(int height)
    {
        if (_preStatInfoHeight != 0.0f)
        {
            // The stored height is halved in place, but the new height overwrites it below, so
            // only this calculation sees the half.
            _preStatInfoHeight *= 0.5f;
            float curHeight = height * 0.5f;

            _statInfoPos.y -= (_preStatInfoHeight + curHeight + _addGapStatInfoPosY);
        }

        _preStatInfoHeight = height;
        return _statInfoPos;
    }

    #region statInfo
    private void InitStatInfo()
    {
        _preStatInfoHeight = 0.0f;
        _statInfoPos = Vector3.zero;

        // Children are destroyed from the last index down, so remaining indices stay valid even if
        // a child is removed at once.
        for (int i = _statScrollGridObj.transform.childCount - 1; i >= 0; --i)
        {
            var child = _statScrollGridObj.transform.GetChild(i);
            NGUITools.Destroy(child.gameObject);
        }
    }

    private void SetEquipInfo(UIEquipIcon equipIcon)
    {
        // The previous icon is unmarked only when a different one is chosen, so clicking the
        // current icon keeps it marked.
        if (_selectUIEquipIcon != null && _selectUIEquipIcon != equipIcon)
        {
            _selectUIEquipIcon.selectObj.SetActive(false);
        }

        _selectUIEquipIcon = equipIcon;
        _selectUIEquipIcon.selectObj.SetActive(true);

        EquipData equipData = equipIcon.GetEquipData();
        _levelLabel.transform.parent.gameObject.SetActive(true);
        UILabelExtensions.SetText(_levelLabel, equipData.level.ToString());

        _gradeLabel.transform.parent.gameObject.SetActive(true);
        UILabelExtensions.SetText(_gradeLabel, "+{0}", equipData.grade);

        // This call order sets the top-to-bottom order of the rows, because each builder appends
        // at the next position from GetStatInfoPos.
        SetBaseStat(equipData);
        SetOptionStat(equipData);
        SetSocketStat(equipData);
        SetLegendOptionStat(equipData);
        SetItemDescInfo(equipData);
        SetEquipClassInfo(equipData);
    }

    /// <summary>
    /// Shows at most three nonzero base stats; the first uses the main prefab and later ones the
    /// base prefab.
    /// </summary>
    private void SetBaseStat(EquipData equipData)
    {
        int count = 0;

        for (int i = 0; i < equipData.equipBaseTable.statType.addTypeList.Count; ++i)
        {
            IntStatType intStatType = IntStatType.None;
            FloatStatType floatStatType = FloatStatType.None;
            // Each entry maps to either an integer or a float stat type, and the other stays None.
            StatTypeHelper.ConvertStatType(equipData.equipBaseTable.statType.addTypeList[i], out intStatType, out floatStatType);

            if (intStatType != IntStatType.None)
            {
                var intStat = equipData.GetIntStat(intStatType, true);
                // Zero stats are skipped and do not count toward the limit. Example: five types
                // with the second at zero give rows for the first, third and fourth, and the fifth
                // is not shown.
                if (intStat != 0)
                {
                    if (count == 3)
                    {
                        break;
                    }

                    GameObject obj = null;

                    if (count == 0)
                    {
                       obj = NGUITools.AddChild(_statScrollGridObj, statMainPrefab);
                    }
                    else
                    {
                        obj = NGUITools.AddChild(_statScrollGridObj, statBasePrefab);
                    }

                    ItemStatInfoListItem listItem = obj.GetComponent<ItemStatInfoListItem>();
                    listItem.SetBaseStatInfo(intStatType, intStat, count == 0, equipData.CheckRarity(intStatType));
                    obj.transform.localPosition = GetStatInfoPos(listItem.GetItemHeight(false));
                    listItem.SetStatInfoPos(_statInfoGridBoxWidth);

                    count++;
                }
            }
            else if (floatStatType != FloatStatType.None)
            {
                var floatStat = equipData.GetFloatStat(floatStatType, true);
                if (floatStat != 0.0f)
                {
                    if (count == 3)
                    {
                        break;
                    }

                    GameObject obj = null;

                    if (count == 0)
                    {
                        obj = NGUITools.AddChild(_statScrollGridObj, statMainPrefab);
                    }
                    else
                    {
                        obj = NGUITools.AddChild(_statScrollGridObj, statBasePrefab);
                    }

                    ItemStatInfoListItem listItem = obj.GetComponent<ItemStatInfoListItem>();
                    listItem.SetBaseStatInfo(floatStatType, floatStat, count == 0, equipData.CheckRarity(floatStatType));
                    obj.transform.localPosition = GetStatInfoPos(listItem.GetItemHeight(false));
                    listItem.SetStatInfoPos(_statInfoGridBoxWidth);

                    count++;
                }
            }
        }
    }

    /// <summary>
    /// The options list must not be null. A random option title is added whenever the list has
    /// entries, then one row per option with a nonzero id.
    /// </summary>
    private void SetOptionStat(EquipData equipData)
    {
        List<JsonEquipOptions> options = null;
        options = equipData._equipOptions;

        if (options.Count == 0)
        {
            return;
        }

        GameObject obj = NGUITools.AddChild(_statScrollGridObj, statTitlePrefab);
        ItemStatTitleListItem titleListItem = obj.GetComponent<ItemStatTitleListItem>();
        titleListItem.SetTitleType(ItemStatTitleListItem.TITLE_TYPE.RANDOM_OPTION);
        titleListItem.SetRandomOptionObj(null);
        obj.transform.localPosition = GetStatInfoPos(titleListItem.GetItemHeight());
        titleListItem.SetTitlePos(_statInfoGridBoxWidth);

        CharacterClassType oriClass = equipData.equipBaseTable.equipClass;
        string optionString = string.Empty;

        for (int i = 0; i < options.Count; i++)
        {
            // Skipped entries still advance i, so CheckRarity(i) and the Burning flag use the
            // position in the full list.
            if (options[i].OptionId == 0)
            {
                continue;
            }
            
            obj = NGUITools.AddChild(_statScrollGridObj, statOptionPrefab);
            ItemStatInfoListItem listItem = obj.GetComponent<ItemStatInfoListItem>();
            optionString = StaticFunction.GetOptionString(cachedString, options[i].OptionId, options[i].OptionValue, oriClass, options[i].Burning, options[i].BurningValue, false, false);
            listItem.SetOptionStatInfo(optionString, true, equipData.CheckRarity(i), equipData._equipOptions[i].Burning);
            obj.transform.localPosition = GetStatInfoPos(listItem.GetItemHeight(false));
            listItem.SetStatInfoPos(_statInfoGridBoxWidth);
        }
    }

    private void SetSocketStat(EquipData equipData)
    {
        // No socket section for items with no sockets, with class NONE, or in the accessory slot.
        if (equipData.GetGemSocketCount() == 0 || equipData.equipBaseTable.equipClass == CharacterClassType.NONE || equipData.equipBaseTable.equipSlotType == CharacterEquipParts.Accessory)
        {
            return;
        }

        GameObject titleObj = NGUITools.AddChild(_statScrollGridObj, statTitlePrefab);
        ItemStatTitleListItem titleListItem = titleObj.GetComponent<ItemStatTitleListItem>();
        titleListItem.SetTitleType(ItemStatTitleListItem.TITLE_TYPE.SOKET);
        titleObj.transform.localPosition = GetStatInfoPos(titleListItem.GetItemHeight());
        titleListItem.SetTitlePos(_statInfoGridBoxWidth);

        for (int i = 0; i < equipData.GetGemSocketCount(); i++)
        {
            GameObject socketObj = NGUITools.AddChild(_statScrollGridObj, statSocketPrefab);
            ItemStatInfoListItem socketListItem = socketObj.GetComponent<ItemStatInfoListItem>();
            socketListItem.SetSoketOptionStatInfo(equipData.GetGemSocket(i));
            socketObj.transform.localPosition = GetStatInfoPos(socketListItem.GetItemHeight(false));
            socketListItem.SetStatInfoPos(_statInfoGridBoxWidth);
        }
    }

    private void SetLegendOptionStat(EquipData equipData)
    {
        // An option id of 0 means no legendary option, so neither a title nor a row is added.
        if (equipData._legendaryOption.OptionId == 0)
        {
            return;
        }

        GameObject titleObj = NGUITools.AddChild(_statScrollGridObj, statTitlePrefab);
        ItemStatTitleListItem titleListItem = titleObj.GetComponent<ItemStatTitleListItem>();
        titleListItem.SetTitleType(ItemStatTitleListItem.TITLE_TYPE.LEGEND);
        titleObj.transform.localPosition = GetStatInfoPos(titleListItem.GetItemHeight());
        titleListItem.SetTitlePos(_statInfoGridBoxWidth);

        GameObject obj = NGUITools.AddChild(_statScrollGridObj, statLegendPrefab);
        ItemStatInfoListItem listItem = obj.GetComponent<ItemStatInfoListItem>();
        listItem.SetStatLegendInfo("multiple combined: legendOption", StaticFunction.GetLegendaryOptionGroupString(equipData._legendaryOption.OptionId));
        obj.transform.localPosition = GetStatInfoPos(listItem.GetItemHeight(false));
        listItem.SetStatInfoPos(_statInfoGridBoxWidth);
    }

    private void SetItemDescInfo(EquipData equipData)
    {
        // Always adds a description title and a row whose text is element 1 of the item's string
        // data, tagged with the name string id plus (desc).
        GameObject titleObj = NGUITools.AddChild(_statScrollGridObj, statTitlePrefab);
        ItemStatTitleListItem titleListItem = titleObj.GetComponent<ItemStatTitleListItem>();
        titleListItem.SetTitleType(ItemStatTitleListItem.TITLE_TYPE.DESC);
        titleObj.transform.localPosition = GetStatInfoPos(titleListItem.GetItemHeight());
        titleListItem.SetTitlePos(_statInfoGridBoxWidth);

        GameObject descObj = NGUITools.AddChild(_statScrollGridObj, statDescPrefab);
        ItemStatInfoListItem descListItem = descObj.GetComponent<ItemStatInfoListItem>();

        var itemTable = TableManager.instance.GetTable<ItemTableList>();
        var string2Table = TableManager.instance.GetTable<String2Table>();

        // The equip base row is looked up again by equipmentId and must exist for the description
        // to be read.
        EquipBaseTable equipTable = itemTable.GetEquipBase(equipData.equipmentId);
        descListItem.SetDescInfo(equipTable.nameStringId + "(desc)", string2Table.GetItemStringData(equipTable.nameStringId)[1]);
        descObj.transform.localPosition = GetStatInfoPos(descListItem.GetItemHeight(false));
        descListItem.SetStatInfoPos(_statInfoGridBoxWidth);
    }

    /// <summary>
    /// Called last from SetEquipInfo, so this row ends the stack.
    /// </summary>
    private void SetEquipClassInfo(EquipData equipData)
    {
        // Equipment usable class info
        GameObject obj = NGUITools.AddChild(_statScrollGridObj, statEquipClassPrefab);
        ItemStatInfoListItem listItem = obj.GetComponent<ItemStatInfoListItem>();
        EquipBaseTable equipBaseTable = TableManager.instance.GetTable<ItemTableList>().GetEquipBase(equipData.equipmentId);
        listItem.SetEquipClassTypeInfo(equipBaseTable);
        obj.transform.localPosition = GetStatInfoPos(listItem.GetItemHeight(false));
        listItem.SetStatInfoPos(_statInfoGridBoxWidth);
    }
    #endregion
}
