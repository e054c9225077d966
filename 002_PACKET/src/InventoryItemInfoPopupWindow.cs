/*
 * Drives an NGUI popup that shows one equipment or avatar item: its icon, name, level, grade, a
 * vertical list of stat rows, and action and lock buttons. SetEquipData or SetAvatarData is the
 * entry point. Each one records the item and its kind, clears the old icon and rows through
 * InitItemData, then builds the sections in a fixed order. GetStatInfoPos places every row below
 * the previous one by carrying a running y position. Widgets are found by path on first use and
 * cached. Lock toggles go to the server, and the reply handlers write back the confirmed state and
 * refresh the views.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// Sits on the popup root and expects a Window child holding the widgets found by path below, plus
/// an optional BtnClose.
/// </summary>
public class InventoryItemInfoPopupWindow : MonoBehaviour
{
    /// <summary>
    /// Picks which bottom buttons SetButtionType shows: INFO hides equip, sell and unequip; EQUIP
    /// shows equip and sell; EQUIP_CLEAR shows sell and unequip.
    /// </summary>
    public enum INFO_TYPE
    {
        INFO,
        EQUIP,
        EQUIP_CLEAR
    }

    /// <summary>
    /// Says which of _equipData or _avatarData is on display; most methods branch on this rather
    /// than on which data field is non-null.
    /// </summary>
    public enum ITEM_TYPE
    {
        EQUIP,
        AVATAR
    }

    /// <summary>
    /// Upper bound on the base stat rows SetBaseStat adds; the first of them uses the main-stat
    /// prefab.
    /// </summary>
    public const int BASE_STAT_COUNT = 3;

    /// <summary>
    /// Set by SetEquipData or SetAvatarData before anything else; the other data field keeps
    /// whatever item was shown last.
    /// </summary>
    private ITEM_TYPE _ItemType = ITEM_TYPE.EQUIP;
    /// <summary>
    /// Icon objects created under the item box; the lock reply handlers update them in place so the
    /// icon reflects new data without a rebuild.
    /// </summary>
    private GameObject _equipItemObj = null;
    private GameObject _avatarItemObj = null;

    private EquipData _equipData = null;
    private AvatarData _avatarData = null;

    private UILabel _itemNameLabel = null;
    private GameObject _levelBoxObj = null;
    private UILabel _levelLabel = null;
    private GameObject _gradeBoxObj = null;
    private UILabel _gradeLabel = null;
    private GameObject _uiLeftBtnBoxObj = null;
    private UIButton _uiLevelUpButton = null;
    private UIButton _uiGradeButton = null;
    private UIButton _uiSocketButton = null;
    private UIButton _uiSellButton = null;
    private UIButton _uiButtonEquip = null;
    private UIButton _uiButtonEquipClear = null;

    private GameObject _itemBoxObj = null;

    /// <summary>
    /// Reused buffer handed to StaticFunction.GetOptionString for every option and set row.
    /// </summary>
    private StringBuilder cachedString = new StringBuilder();
    private GameObject _randomOptionObj = null;
    private UIGrid _randomOptionGrid = null;

    private GameObject _statScrollGridObj = null;
    private UIScrollView _statScrollView = null;

    private UI_CheckBoxGroup _uiAccSlotRadioBoxGroup = null;
    private GameObject _itemLockOnObj = null;
    private GameObject _itemLockOffObj = null;

    private GameObject _statAvatarSetOptionPrefab = null;

    /// <summary>
    /// Vertical gap GetStatInfoPos adds between consecutive stat rows.
    /// </summary>
    int _addGapStatInfoPosY = 15;
    /// <summary>
    /// Running local position of the next stat row; only its y changes, and InitStatInfoPos resets
    /// it to zero.
    /// </summary>
    Vector3 _statInfoPos = Vector3.zero;
    /// <summary>
    /// Height of the last placed row; zero means no row has been placed since the last reset.
    /// </summary>
    float _preStatInfoHeight = 0f;

    /// <summary>
    /// Cached width of the Window/GridBox sprite; zero means it has not been read yet.
    /// </summary>
    int _width = 0;

    /// <summary>
    /// Optional inventory view refreshed after a lock change; assigned from outside and may stay
    /// null.
    /// </summary>
    public EquipInventoryBox equipInventoryBox;

    /// <summary>
    /// Read-only views of the current item, used by the lock methods; either may hold an item of
    /// the kind not currently shown.
    /// </summary>
    public EquipData equipData { get { return _equipData; } }
    public AvatarData avatarData { get { return _avatarData; } }


    /// <summary>
    /// These getters resolve a child by fixed path on first access and cache it. Transform.Find
    /// returns null for a missing path, so most of them throw when the child is absent; only
    /// uiSellButton and uiAccSlotRadioBoxGroup return null instead.
    /// </summary>
    public UILabel itemNameLabel
    {
        get
        {
            if (_itemNameLabel == null)
            {
                _itemNameLabel = transform.Find("Window/ItemName").GetComponent<UILabel>();
            }
            return _itemNameLabel;
        }
    }

    GameObject levelBoxObj
    {
        get
        {
            if (_levelBoxObj == null)
            {
                _levelBoxObj = transform.Find("Window/LevelBox").gameObject;
            }
            return _levelBoxObj;
        }
    }

    public UILabel levelLabel
    {
        get
        {
            if (_levelLabel == null)
            {
                _levelLabel = transform.Find("Window/LevelBox/Level").GetComponent<UILabel>();
            }
            return _levelLabel;
        }
    }

    GameObject gradeBoxObj
    {
        get
        {
            if (_gradeBoxObj == null)
            {
                _gradeBoxObj = transform.Find("Window/GradeBox").gameObject;
            }
            return _gradeBoxObj;
        }
    }

    public UILabel gradeLabel
    {
        get
        {
            if (_gradeLabel == null)
            {
                _gradeLabel = transform.Find("Window/GradeBox/Grade").GetComponent<UILabel>();
            }
            return _gradeLabel;
        }
    }

    GameObject uiLeftBtnBoxObj
    {
        get
        {
            if (_uiLeftBtnBoxObj == null)
            {
                _uiLeftBtnBoxObj = transform.Find("Window/LeftBtnBox").gameObject;
            }
            return _uiLeftBtnBoxObj;
        }
    }

    public UIButton uiLevelUpButton
    {
        get
        {
            if (_uiLevelUpButton == null)
            {
                _uiLevelUpButton = transform.Find("Window/LeftBtnBox/BtnLevelUp").GetComponent<UIButton>();
            }
            return _uiLevelUpButton;
        }
    }

    public UIButton uiGradeButton
    {
        get
        {
            if (_uiGradeButton == null)
            {
                _uiGradeButton = transform.Find("Window/LeftBtnBox/BtnGradeUp").GetComponent<UIButton>();
            }
            return _uiGradeButton;
        }
    }

    public UIButton uiSocketButton
    {
        get
        {
            if (_uiSocketButton == null)
            {
                _uiSocketButton = transform.Find("Window/LeftBtnBox/BtnSocketUp").GetComponent<UIButton>();
            }
            return _uiSocketButton;
        }
    }

    /// <summary>
    /// The sell button is optional: without a BtnSell child this returns null, and the lookup is
    /// repeated on each access.
    /// </summary>
    public UIButton uiSellButton
    {
        get
        {
            if (_uiSellButton == null)
            {
                Transform sell = transform.Find("Window/BottomBtnBox/BtnSell");
                if (sell != null)
                {
                    _uiSellButton = sell.GetComponent<UIButton>();
                }
            }
            return _uiSellButton;
        }
    }

    public UIButton uiButtonEquip
    {
        get
        {
            if (_uiButtonEquip == null)
            {
                _uiButtonEquip = transform.Find("Window/BottomBtnBox/BtnEquip").GetComponent<UIButton>();
            }
            return _uiButtonEquip;
        }
    }

    public UIButton uiButtonEquipClear
    {
        get
        {
            if (_uiButtonEquipClear == null)
            {
                _uiButtonEquipClear = transform.Find("Window/BottomBtnBox/BtnEquipClear").GetComponent<UIButton>();
            }
            return _uiButtonEquipClear;
        }
    }

    GameObject itemBoxObj
    {
        get
        {
            if (_itemBoxObj == null)
            {
                _itemBoxObj = transform.Find("Window/ItemBox").gameObject;
            }
            return _itemBoxObj;
        }
    }

    public GameObject randomOptionObj
    {
        get
        {
            if (_randomOptionObj == null)
            {
                _randomOptionObj = transform.Find("Window/OptionInfoBox").gameObject;
            }
            return _randomOptionObj;
        }
    }

    public UIGrid randomOptionGrid
    {
        get
        {
            if (_randomOptionGrid == null)
            {
                _randomOptionGrid = transform.Find("Window/OptionInfoBox/OptionListBox").GetComponent<UIGrid>();
            }

            return _randomOptionGrid;
        }
    }

    GameObject statScrollGridObj
    {
        get
        {
            if (_statScrollGridObj == null)
            {
                _statScrollGridObj = transform.Find("Window/Scroll View/Grid").gameObject;
            }
            return _statScrollGridObj;
        }
    }

    UIScrollView statScrollView
    {
        get
        {
            if (_statScrollView == null)
            {
                _statScrollView = transform.Find("Window/Scroll View").GetComponent<UIScrollView>();
            }
            return _statScrollView;
        }
    }

    /// <summary>
    /// Returns null when the prefab has no AccSlotRadioBoxGroup, which is why callers test it
    /// before use.
    /// </summary>
    public UI_CheckBoxGroup uiAccSlotRadioBoxGroup
    {
        get
        {
            if (_uiAccSlotRadioBoxGroup == null)
            {
                Transform accSolt = transform.Find("Window/AccSlotRadioBoxGroup");
                if (accSolt != null)
                {
                    _uiAccSlotRadioBoxGroup = accSolt.GetComponent<UI_CheckBoxGroup>();
                }
            }
            return _uiAccSlotRadioBoxGroup;
        }
    }

    public GameObject itemLockOnObj
    {
        get
        {
            if(_itemLockOnObj == null)
            {
                _itemLockOnObj = transform.Find("Window/ItemLock/On").gameObject;
            }

            return _itemLockOnObj;
        }
    }

    public GameObject itemLockOffObj
    {
        get
        {
            if (_itemLockOffObj == null)
            {
                _itemLockOffObj = transform.Find("Window/ItemLock/Off").gameObject;
            }

            return _itemLockOffObj;
        }
    }

    /// <summary>
    /// Prefab for set-bonus rows, loaded through jRes.LoadData on first use and cached; a null
    /// result is requested again on the next access.
    /// </summary>
    GameObject statAvatarSetOptionPrefab
    {
        get
        {
            if (_statAvatarSetOptionPrefab == null)
            {
                _statAvatarSetOptionPrefab = jRes.LoadData<GameObject>("UI/M4_UI/ScrollViewItem/ItemStatInfo/Stat_SetOption", "None");
            }
            return _statAvatarSetOptionPrefab;
        }
    }

    /// <summary>
    /// Lets outside code tell whether equipData or avatarData is the item on display.
    /// </summary>
    public ITEM_TYPE GetItemType()
    {
        return _ItemType;
    }

    /// <summary>
    /// Reads the grid box sprite width once and passes it to every row's layout call; if the box or
    /// its sprite is missing it stays 0 and is looked up again each time.
    /// </summary>
    int width
    {
        get
        {
            if (_width == 0)
            {
                Transform boxTransform = transform.Find("Window/GridBox");
                if (boxTransform != null)
                {
                    UISprite boxSprite = boxTransform.GetComponent<UISprite>();
                    if (boxSprite != null)
                    {
                        _width = boxSprite.width;
                    }
                }
            }
            return _width;
        }
    }

    /// <summary>
    /// Must run before a new item's rows are laid out, or GetStatInfoPos would keep going below the
    /// previous item's rows.
    /// </summary>
    void InitStatInfoPos()
    {
        _preStatInfoHeight = 0f;
        _statInfoPos = Vector3.zero;
    }

    /// <summary>
    /// Returns where the next row goes and advances the running position. The step is half the
    /// previous height plus half this height plus the gap, which spaces centered rows 15 units
    /// apart edge to edge. Example: heights 40, 30, 60 give y 0, then 0-(20+15+15) = -50, then
    /// -50-(15+30+15) = -110. The first row after a reset is not moved, and a row of height 0
    /// leaves the next row at the same y.
    /// </summary>
    Vector3 GetStatInfoPos(int height)
    {
        if (_preStatInfoHeight != 0f)
        {
            // Halving the stored height in place is harmless because it is overwritten with the
            // new height just below.
            _preStatInfoHeight *= 0.5f;
            float height_1 = height * 0.5f;
            _statInfoPos.y -= (_preStatInfoHeight + height_1 + _addGapStatInfoPosY);
        }

        _preStatInfoHeight = height;
        return _statInfoPos;
    }

    /// <summary>
    /// Hooks the close buttons by method name through NGUI's EventDelegate, so renaming OnClose or
    /// OnRandomOptionClose breaks the binding. Both buttons are optional, and a missing child or
    /// component is skipped.
    /// </summary>
    void Awake()
    {
        Transform closeTransform = transform.Find("BtnClose");
        if(closeTransform != null)
        {
            UIButton closeBtn = closeTransform.GetComponent<UIButton>();
            if(closeBtn != null)
            {
                closeBtn.onClick.Add(new EventDelegate(this, "OnClose"));
            }
        }

        closeTransform = transform.Find("Window/OptionInfoBox/Close");
        if (closeTransform != null)
        {
            UIButton closeBtn = closeTransform.GetComponent<UIButton>();
            if (closeBtn != null)
            {
                closeBtn.onClick.Add(new EventDelegate(this, "OnRandomOptionClose"));
            }
        }
    }

    /// <summary>
    /// Each time the popup is shown, the stat scroll view goes back to its start and the option
    /// details box starts hidden.
    /// </summary>
    void OnEnable()
    {
        statScrollView.ResetPosition();
        randomOptionObj.SetActive(false);
    }

    /// <summary>
    /// Only deactivates the popup; its data and rows stay until the next SetEquipData or
    /// SetAvatarData call rebuilds them.
    /// </summary>
    public void OnClose()
    {
        gameObject.SetActive(false);
    }

    public void OnRandomOptionClose()
    {
        this.randomOptionObj.SetActive(false);
    }

    /// <summary>
    /// Shows or hides the accessory slot selector only when the selector exists and the current
    /// equip item is an accessory; in every other case the call does nothing.
    /// </summary>
    public void SetAccSlotRadioBoxGroupObjActive(bool isActive)
    {
        if (uiAccSlotRadioBoxGroup == null)
            return;

        if (_equipData == null)
            return;

        if (_equipData.equipBaseTable.equipSlotType != CharacterEquipParts.Accessory)
            return;

        this.uiAccSlotRadioBoxGroup.gameObject.SetActive(isActive);
    }

    /// <summary>
    /// Sets the three bottom buttons from the info type; a value outside the three cases leaves
    /// them as they were.
    /// </summary>
    void SetButtionType(INFO_TYPE type)
    {
        switch (type)
        {
            case INFO_TYPE.INFO:
                {
                    this.uiButtonEquip.gameObject.SetActive(false);
                    this.uiSellButton.gameObject.SetActive(false);
                    this.uiButtonEquipClear.gameObject.SetActive(false);
                }
                break;
            case INFO_TYPE.EQUIP:
                {
                    this.uiButtonEquip.gameObject.SetActive(true);
                    this.uiSellButton.gameObject.SetActive(true);
                    this.uiButtonEquipClear.gameObject.SetActive(false);
                }
                break;
            case INFO_TYPE.EQUIP_CLEAR:
                {
                    this.uiButtonEquip.gameObject.SetActive(false);
                    this.uiSellButton.gameObject.SetActive(true);
                    this.uiButtonEquipClear.gameObject.SetActive(true);
                }
                break;
        }
    }

    /// <summary>
    /// Destroys the previous icon and all stat rows. It iterates from the last child down, so a
    /// removal from the parent cannot shift the indices still to visit.
    /// </summary>
    void InitItemData()
    {
        InitStatInfoPos();

        for (int j = itemBoxObj.transform.childCount - 1; j >= 0; j--)
        {
            Transform child = itemBoxObj.transform.GetChild(j);
            NGUITools.Destroy(child.gameObject);
        }

        for (int i = statScrollGridObj.transform.childCount - 1; i >= 0; i--)
        {
            Transform child = statScrollGridObj.transform.GetChild(i);
            NGUITools.Destroy(child.gameObject);
        }
    }

    /// <summary>
    /// Order matters here. The type and data are stored first because InitItemData,
    /// SetButtonParameter and every section builder read them. Rows then stack in call order:
    /// options, set bonus, description. Level, grade and left buttons are hidden for avatars. data
    /// must not be null, since its icon and name are read at once.
    /// </summary>
    public void SetAvatarData(INFO_TYPE infoType, AvatarData data)
    {
        this._ItemType = ITEM_TYPE.AVATAR;
        this._avatarData = data;

        InitItemData();

        _avatarItemObj = StaticFunction.AddAvatarIcon(itemBoxObj, data, IconDisplayType.RARITY);
        
        UILabelExtensions.SetTextTag(itemNameLabel, data.GetNameStringID() + "(name)", data.GetNameString());

        SetButtonParameter();
        SetBoxObjectVisible(false);
        SetButtionType(infoType);

        SetOptionStat(false);
        SetAvatarSetOption();
        SetItemDescInfo();

        SetItemLockBtn();
    }

    /// <summary>
    /// When diffEquipData is given, it is another item whose base stats are compared row by row to
    /// tint this item's values. Level, grade and left buttons show only for items that have a class
    /// and are not accessories; accessories take the shorter SetAccessoryStat path.
    /// </summary>
    public void SetEquipData(INFO_TYPE infoType, EquipData data, EquipData diffEquipData = null)
    {
        this._ItemType = ITEM_TYPE.EQUIP;
        this._equipData = data;

        InitItemData();

        _equipItemObj = StaticFunction.AddEquipIcon(itemBoxObj, data, IconDisplayType.RARITY);
        UILabelExtensions.SetTextTag(itemNameLabel, data.GetNameStringID() + "(name)", data.GetNameString());

        // A maxed item shows the localized Max text in place of its level number.
        if (_equipData.IsMaxLevel())
        {
            UILabelExtensions.SetTextByLocalizedString(levelLabel, "GameUI_Common_Max");
        }
        else
        {
            levelLabel.SetText(_equipData.level.ToString());
        }


        SetButtonParameter();
        SetBoxObjectVisible(_equipData.equipBaseTable.equipClass != CharacterClassType.NONE &&
                            _equipData.equipBaseTable.equipSlotType != CharacterEquipParts.Accessory);

        SetButtionType(infoType);
        SetItemLockBtn();

        // Accessories skip grade, base stats, sockets and set bonus.
        if (data.equipBaseTable.equipSlotType == CharacterEquipParts.Accessory)
            SetAccessoryStat();
        else
            SetEquipStat(diffEquipData);
    }

    /// <summary>
    /// Level and grade boxes follow isActive in every game mode. Only in the village mode can the
    /// left buttons show. There the socket button appears only for an equip with at least one gem
    /// option, and the accessory slot selector is hidden for non-accessory equips and for avatars
    /// but left alone for accessories. Outside the village the left buttons, socket button and slot
    /// selector are all hidden.
    /// </summary>
    void SetBoxObjectVisible(bool isActive)
    {
        this.levelBoxObj.SetActive(isActive);
        this.gradeBoxObj.SetActive(isActive);

        if (GameManager.instance.currentGameMode == GameManager.GameMode.VILLAGE)
        {
            this.uiLeftBtnBoxObj.SetActive(isActive);

            if (isActive && _ItemType == ITEM_TYPE.EQUIP)
            {
                if (_equipData.gemOptions.Count == 0)
                {
                    this.uiSocketButton.gameObject.SetActive(false);
                }
                else
                {
                    this.uiSocketButton.gameObject.SetActive(true);
                }
            }

            if (_ItemType == ITEM_TYPE.EQUIP)
            {
                if (uiAccSlotRadioBoxGroup != null)
                {
                    if (_equipData.equipBaseTable.equipSlotType != CharacterEquipParts.Accessory)
                    {
                        this.uiAccSlotRadioBoxGroup.gameObject.SetActive(false);
                    }
                }
            }
            else
            {
                if (uiAccSlotRadioBoxGroup != null)
                {
                    this.uiAccSlotRadioBoxGroup.gameObject.SetActive(false);
                }
            }
        }
        else
        {
            this.uiLeftBtnBoxObj.SetActive(false);

            if (uiSocketButton != null)
            {
                this.uiSocketButton.gameObject.SetActive(false);
            }

            if (uiAccSlotRadioBoxGroup != null)
            {
                this.uiAccSlotRadioBoxGroup.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Replaces the first parameter of each button's first onClick delegate with the current item,
    /// so handlers set up on the prefab receive the item now on display. Each such delegate must
    /// already have at least one parameter. For avatars only equip, unequip and sell are rebound;
    /// level, grade and socket keep the item they last held. The lock reply handlers call this
    /// again after re-adding the data.
    /// </summary>
    void SetButtonParameter()
    {
        if (_ItemType == ITEM_TYPE.EQUIP)
        {
            if (uiLevelUpButton.onClick.Count != 0)
            {
                uiLevelUpButton.onClick[0].parameters[0] = new EventDelegate.Parameter(_equipData);
            }
            if (uiGradeButton.onClick.Count != 0)
            {
                uiGradeButton.onClick[0].parameters[0] = new EventDelegate.Parameter(_equipData);
            }
            if (uiSocketButton.onClick.Count != 0)
            {
                uiSocketButton.onClick[0].parameters[0] = new EventDelegate.Parameter(_equipData);
            }
            if (uiButtonEquip.onClick.Count != 0)
            {
                uiButtonEquip.onClick[0].parameters[0] = new EventDelegate.Parameter(_equipData);
            }
            if (uiButtonEquipClear.onClick.Count != 0)
            {
                uiButtonEquipClear.onClick[0].parameters[0] = new EventDelegate.Parameter(_equipData);
            }
            if (uiSellButton.onClick.Count != 0)
            {
                uiSellButton.onClick[0].parameters[0] = new EventDelegate.Parameter(_equipData);
            }
        }
        else
        {
            if (uiButtonEquip.onClick.Count != 0)
            {
                uiButtonEquip.onClick[0].parameters[0] = new EventDelegate.Parameter(_avatarData);
            }
            if (uiButtonEquipClear.onClick.Count != 0)
            {
                uiButtonEquipClear.onClick[0].parameters[0] = new EventDelegate.Parameter(_avatarData);
            }
            if (uiSellButton.onClick.Count != 0)
            {
                uiSellButton.onClick[0].parameters[0] = new EventDelegate.Parameter(_avatarData);
            }
        }
    }

    /// <summary>
    /// Builds the non-accessory sections in display order: base stats, random options, sockets,
    /// legendary option, set bonus, description. The grade shows as +N inside NGUI italic markup.
    /// </summary>
    void SetEquipStat(EquipData diffEquipData = null)
    {
        gradeLabel.SetText("[i]+{0}[/i]", _equipData.grade);
        
        SetBaseStat(diffEquipData);
        SetOptionStat(true);
        SetSocketStat();
        SetLegendOptionStat();
        SetEquipSetOption();
        SetItemDescInfo();
    }

    /// <summary>
    /// Accessories show only options, the legendary option and the description, and their options
    /// use the plain OPTION title.
    /// </summary>
    void SetAccessoryStat()
    {
        SetOptionStat(false);
        SetLegendOptionStat();
        SetItemDescInfo();
    }

    /// <summary>
    /// Walks the equip's stat type list, maps each entry to an int or float stat, and adds a row
    /// for each non-zero value, up to BASE_STAT_COUNT rows. A zero value is skipped without using a
    /// slot. Example: values 0, 12, 5, 3, 7 give rows for 12 (main prefab), 5 and 3, and the loop
    /// stops on 7. With a comparison item, a higher value here passes downColor, a lower one
    /// upColor, and an equal one no color.
    /// </summary>
    void SetBaseStat(EquipData diffEquipData = null)
    {
        string upColor = "FF0000FF";
        string downColor = "63ABFFFF";

        int count = 0;
        for (int i = 0; i < _equipData.equipBaseTable.statType.addTypeList.Count; ++i)
        {
            IntStatType intStatType;
            FloatStatType floatStatType;
            StatTypeHelper.ConvertStatType(_equipData.equipBaseTable.statType.addTypeList[i], out intStatType, out floatStatType);

            if (intStatType != IntStatType.None)
            {
                int statValue = _equipData.GetIntStat(intStatType, true);
                if (statValue != 0)
                {
                    // The count check sits after the zero test, so zero stats never end the loop;
                    // it stops on the fourth non-zero stat.
                    if (count == BASE_STAT_COUNT)
                        break;

                    GameObject obj = null;
                    // The first shown stat, not the first list entry, gets the main prefab and the
                    // main flag.
                    if (count == 0)
                    {
                        obj = NGUITools.AddChild(statScrollGridObj, UIHelper.instance.statMainPrefab);
                    }
                    else
                    {
                        obj = NGUITools.AddChild(statScrollGridObj, UIHelper.instance.statBasePrefab);
                    }

                    ItemStatInfoListItem stat = obj.GetComponent<ItemStatInfoListItem>();

                    if (diffEquipData == null)
                    {
                        stat.SetBaseStatInfo(intStatType, statValue, count==0, _equipData.CheckRarity(intStatType));
                    }
                    else
                    {
                        int diffEquipStatValue = diffEquipData.GetIntStat(intStatType, true);
                        if (statValue == diffEquipStatValue)
                        {
                            stat.SetBaseStatInfo(intStatType, statValue, count == 0, _equipData.CheckRarity(intStatType));
                        }
                        else if (statValue > diffEquipStatValue)
                        {
                            stat.SetBaseStatInfo(intStatType, statValue, count==0, _equipData.CheckRarity(intStatType), downColor);
                        }
                        else
                        {
                            stat.SetBaseStatInfo(intStatType, statValue, count==0, _equipData.CheckRarity(intStatType), upColor);
                        }
                    }

                    // The row is positioned only after its content is set, because GetStatInfoPos
                    // uses the height the row reports.
                    obj.transform.localPosition = GetStatInfoPos(stat.GetItemHeight(false));
                    stat.SetStatInfoPos(width);
                    
                    count++;
                }
                else
                {
                    continue;
                }
            }
            else if (floatStatType != FloatStatType.None)
            {
                float statValue = _equipData.GetFloatStat(floatStatType, true);
                if (statValue != 0)
                {
                    if (count == BASE_STAT_COUNT)
                        break;

                    GameObject obj = null;
                    if (count == 0)
                    {
                        obj = NGUITools.AddChild(statScrollGridObj, UIHelper.instance.statMainPrefab);
                    }
                    else
                    {
                        obj = NGUITools.AddChild(statScrollGridObj, UIHelper.instance.statBasePrefab);
                    }

                    ItemStatInfoListItem stat = obj.GetComponent<ItemStatInfoListItem>();

                    if (diffEquipData == null)
                    {
                        stat.SetBaseStatInfo(floatStatType, statValue, count == 0, _equipData.CheckRarity(floatStatType));
                    }
                    else
                    {
                        float diffEquipStatValue = diffEquipData.GetFloatStat(floatStatType, true);
                        if (statValue == diffEquipStatValue)
                        {
                            stat.SetBaseStatInfo(floatStatType, statValue, count == 0, _equipData.CheckRarity(floatStatType));
                        }
                        else if (statValue > diffEquipStatValue)
                        {
                            stat.SetBaseStatInfo(floatStatType, statValue, count == 0, _equipData.CheckRarity(floatStatType), downColor);
                        }
                        else
                        {
                            stat.SetBaseStatInfo(floatStatType, statValue, count == 0, _equipData.CheckRarity(floatStatType), upColor);
                        }
                    }

                    obj.transform.localPosition = GetStatInfoPos(stat.GetItemHeight(false));
                    stat.SetStatInfoPos(width);

                    count++;
                }
                else
                {
                    continue;
                }
            }
        }
    }

    /// <summary>
    /// Adds the option section from the avatar's or equip's rolled option list; an empty list adds
    /// nothing, not even the title. isEquipItem is true only from SetEquipStat and selects the
    /// RANDOM_OPTION title, so accessories and avatars get the OPTION title. Either way the title
    /// is linked to the option details box, which SetAvatarOptionInfo or SetEquipOptionInfo refills
    /// first with the possible options.
    /// </summary>
    void SetOptionStat(bool isEquipItem)
    {
        List<JsonEquipOptions> optionList = null;
        if (_ItemType == ITEM_TYPE.AVATAR)
        {
            optionList = _avatarData.equipOptions;
        }
        else
        {
            optionList = _equipData._equipOptions;
        }

        // Checked before the title is created, so a list holding only id 0 entries still gets a
        // title but no rows.
        if (optionList.Count == 0)
            return;
        
        GameObject titleObj = NGUITools.AddChild(statScrollGridObj, UIHelper.instance.statTitlePrefab);
        ItemStatTitleListItem titleInfoLine = titleObj.GetComponent<ItemStatTitleListItem>();
        if (_ItemType == ITEM_TYPE.AVATAR)
        {
            SetAvatarOptionInfo(_avatarData.avatarTable);
        }
        else
        {
            SetEquipOptionInfo(_equipData.equipBaseTable);
        }

        if (isEquipItem && _ItemType != ITEM_TYPE.AVATAR)
        {
            titleInfoLine.SetTitleType(ItemStatTitleListItem.TITLE_TYPE.RANDOM_OPTION);
            titleInfoLine.SetRandomOptionObj(randomOptionObj);
        }
        else
        {
            titleInfoLine.SetTitleType(ItemStatTitleListItem.TITLE_TYPE.OPTION);
            titleInfoLine.SetOptionListInfoObj(randomOptionObj);
        }

        if (_ItemType != ITEM_TYPE.AVATAR)
        {
            // For burning option items the title's details box link is turned off through
            // DisableRandomOptionObj.
            if (_equipData.equipBaseTable.isBurningOptionItem)
                titleInfoLine.DisableRandomOptionObj();
        }

        titleObj.transform.localPosition = GetStatInfoPos(titleInfoLine.GetItemHeight());
        titleInfoLine.SetTitlePos(width);

        CharacterClassType equipClass = CharacterClassType.NONE;
        if (_ItemType == ITEM_TYPE.AVATAR)
        {
            equipClass = _avatarData.avatarTable.equipClass;
        }
        else
        {
            equipClass = _equipData.equipBaseTable.equipClass;
        }

        string optionStat = string.Empty;
        for (int i = 0; i < optionList.Count; ++i)
        {
            // Id 0 marks an empty option slot and gets no row.
            if (optionList[i].OptionId == 0)
                continue;
            
            GameObject statObj = NGUITools.AddChild(statScrollGridObj, UIHelper.instance.statOptionPrefab);

            ItemStatInfoListItem stat = statObj.GetComponent<ItemStatInfoListItem>();

            if (_ItemType == ITEM_TYPE.AVATAR)
            {
                optionStat = StaticFunction.GetOptionString(cachedString, optionList[i].OptionId, optionList[i].OptionValue, equipClass);
                stat.SetOptionStatInfo(optionStat, false, false, false);
            }
            else
            {
                // Equips also pass the burning flag and value and whether the item is a burning
                // option item. CheckRarity is asked by list index i, which matches this row's
                // option.
                optionStat = StaticFunction.GetOptionString(cachedString, optionList[i].OptionId, optionList[i].OptionValue, equipClass, optionList[i].Burning, optionList[i].BurningValue, false, _equipData.equipBaseTable.isBurningOptionItem);
                stat.SetOptionStatInfo(optionStat, isEquipItem, _equipData.CheckRarity(i), _equipData._equipOptions[i].Burning);
            }

            statObj.transform.localPosition = GetStatInfoPos(stat.GetItemHeight(false));
            stat.SetStatInfoPos(width);
        }
    }

    /// <summary>
    /// Refills the details grid with the avatar's three fixed options; AddOptionObject skips any id
    /// of 0. Reposition runs after the children are added so the grid lays them out.
    /// </summary>
    void SetAvatarOptionInfo(AvatarTable avatarTable)
    {
        randomOptionGrid.DeleteAllChild();

        AddOptionObject(avatarTable.equipClass, avatarTable.fixedOptionID1);
        AddOptionObject(avatarTable.equipClass, avatarTable.fixedOptionID2);
        AddOptionObject(avatarTable.equipClass, avatarTable.fixedOptionID3);

        randomOptionGrid.Reposition();
    }

    /// <summary>
    /// Lists every option id of the equip's option type in the details grid; an option type missing
    /// from the table leaves the grid empty.
    /// </summary>
    void SetEquipOptionInfo(EquipBaseTable equipBaseTable)
    {
        randomOptionGrid.DeleteAllChild();

        ItemOptionTypeTable optionTypeData = TableManager.instance.GetTable<ItemTableList>().GetItemOptionType(equipBaseTable.optionType);
        if (optionTypeData != null)
        {
            for (int i = 0; i < optionTypeData.optionIdList.Count; ++i)
            {
                int optionID = optionTypeData.optionIdList[i];
                if (optionID == 0)
                    continue;

                AddOptionObject(equipBaseTable.equipClass, optionID);
            }
        }

        randomOptionGrid.Reposition();
    }

    /// <summary>
    /// Formats one possible option as text and adds it to the details grid. Stat options show a min
    /// to max range; skill options show a skill name followed by a localized effect line. An id
    /// with no table entry adds nothing.
    /// </summary>
    void AddOptionObject(CharacterClassType equipClass, int optionID)
    {
        if (optionID == 0)
            return;

        string optionStr = string.Empty;
        ItemOptionTable itemOptionTable;
        if (ItemOptionTable.IsStatOption(optionID))
        {
            itemOptionTable = TableManager.instance.GetTable<ItemTableList>().GetItemOption(optionID);
            if (itemOptionTable == null)
                return;

            string value = string.Empty;
            if (itemOptionTable.optionAsIntStatType != IntStatType.None)
            {
                // Int ranges print the table's min and max strings as they are.
                value = string.Format("{0}～{1}", itemOptionTable.minValue, itemOptionTable.maxValue);
            }
            else if (itemOptionTable.optionAsFloatStatType != FloatStatType.None)
            {
                // Float values are parsed with the invariant culture so a dot decimal reads the
                // same under any device locale, then scaled by 100 and shown to one decimal: 0.05
                // and 0.125 become 5.0～12.5.
                value = string.Format("{0:0.0}～{1:0.0}", (float.Parse(itemOptionTable.minValue, System.Globalization.CultureInfo.InvariantCulture) * 100f), (float.Parse(itemOptionTable.maxValue, System.Globalization.CultureInfo.InvariantCulture) * 100f));
            }

            // The option name string is a format pattern whose {0} receives the range.
            string data = TableManager.instance.GetStringData(itemOptionTable.optionNameId);
            optionStr = string.Format(data, value);
        }
        else if (ItemOptionTable.IsSkillOption(optionID))
        {
            SkillOptionData skillOptionTable = TableManager.instance.GetTable<SkillOptionTable>().GetSkillOptionData(optionID);
            if (skillOptionTable == null)
                return;

            string skillName = string.Empty;
            // The skill is first looked up under the item's own class.
            BaseSkillTableData baseSkillTableData = TableManager.instance.GetTable<SkillTable>().GetBaseSkillData(equipClass, skillOptionTable.baseSkillId);
            if(baseSkillTableData != null)
            {
                skillName = TableManager.instance.GetStringData(baseSkillTableData.skillName);
            }
            else
            {
                // Fallback tries class ids from main class × 100 + 1 through + 3, skips the item's
                // own class, and takes the first that has the skill. A main class value of 2 tries
                // 201, 202 and 203. If none has it, skillName stays empty.
                CharacterClassType mainClassType = StaticFunction.GetMainClassType(equipClass);
                CharacterClassType classType = (CharacterClassType)((int)mainClassType*100 + 1);
                for(int i = (int)classType; i < (int)classType + 3; i++)
                {
                    if (i == (int)equipClass)
                        continue;

                    baseSkillTableData = TableManager.instance.GetTable<SkillTable>().GetBaseSkillData((CharacterClassType)i, skillOptionTable.baseSkillId);
                    if(baseSkillTableData != null)
                    {
                        skillName = TableManager.instance.GetStringData(baseSkillTableData.skillName);
                        break;
                    }
                }
            }

            string changeChar = string.Format(" {0}", TableManager.instance.GetStringData("GameUI_Common_Series"));
            // The Roman numeral Ⅰ in the skill name is replaced by a space and the localized
            // series word.
            skillName = skillName.Replace("Ⅰ",changeChar);

            string value = string.Empty;
            value = string.Format("{0:0.0}～{1:0.0}", (skillOptionTable.minValue*100f), (skillOptionTable.maxValue*100f));

            // The effect format key is Option_Skill followed by the option type's enum name, so
            // each skill option type needs a matching string entry.
            string data = string.Format("Option_Skill{0}", skillOptionTable.optionType.ToString());
            string addOptionString = string.Format(TableManager.instance.GetStringData(data), value);

            // The NGUI color tag colors the whole line and is closed by [-].
            string addString = string.Format("[00CCFF]{0} {1}[-]", skillName, addOptionString);
            optionStr = addString;
        }

        GameObject optionObj = NGUITools.AddChild(randomOptionGrid.gameObject, UIHelper.instance.randomOptionPrefab);
        UILabelExtensions.SetTextTag(optionObj.GetComponent<UILabel>(), "multiple combined: Option", optionStr);
    }

    /// <summary>
    /// Adds the set bonus section only when the equip belongs to a set, that set exists in
    /// SetOptionTable and a character is selected. The worn piece count comes from the selected
    /// character's equipped set parts, not from this item, so an unequipped item still shows how
    /// many pieces the character wears.
    /// </summary>
    void SetEquipSetOption()
    {
        if (string.IsNullOrEmpty(_equipData.equipBaseTable.setOptionType) == true)
            return;

        SetOptionData setOptionData = TableManager.instance.GetTable<SetOptionTable>().GetSetOptionData(_equipData.equipBaseTable.setOptionType);
        if (setOptionData == null)
            return;

        CharacterData characterData = GameManager.instance.playerData.GetSelectedCharacterData();
        if (characterData == null)
            return;

        CharacterClassType classType = characterData.classType;
        Dictionary<string, List<CharacterEquipParts>> setPartsDic = characterData.equipSetItemDictionary;

        GameObject titleObj = NGUITools.AddChild(statScrollGridObj, UIHelper.instance.statTitlePrefab);
        ItemStatTitleListItem titleInfoLine = titleObj.GetComponent<ItemStatTitleListItem>();
        titleInfoLine.SetTitleType(ItemStatTitleListItem.TITLE_TYPE.EQUIP_SET, setOptionData.setOptionNameStringId);
        titleObj.transform.localPosition = GetStatInfoPos(titleInfoLine.GetItemHeight());
        titleInfoLine.SetTitlePos(width);

        int setItemCount = 0;
        if (setPartsDic != null && setPartsDic.ContainsKey(_equipData.equipBaseTable.setOptionType))
        {
            setItemCount = setPartsDic[_equipData.equipBaseTable.setOptionType].Count;
        }

        // Lights one symbol for each part of this set the character wears; parts from Helmet up to
        // MAX are visited, and each uses the slot at its enum value minus one.
        for (CharacterEquipParts itemIndex = CharacterEquipParts.Helmet; itemIndex < CharacterEquipParts.MAX; ++itemIndex)
        {
            bool isActive = false;

            if (setPartsDic != null && setPartsDic.ContainsKey(_equipData.equipBaseTable.setOptionType))
            {
                if (setPartsDic[_equipData.equipBaseTable.setOptionType].Contains(itemIndex))
                {
                    isActive = true;
                }
            }

            titleInfoLine.SetEquipSymbolSpriteState((int)itemIndex - 1, isActive);
        }

        SetSetOptionStat(setOptionData, setItemCount, classType);
    }

    /// <summary>
    /// Avatar counterpart of SetEquipSetOption, using the avatar set dictionary and parts from Hat
    /// up to MAX; the section is skipped when no set data is found for the avatar's set type.
    /// </summary>
    void SetAvatarSetOption()
    {
        SetOptionData setOptionData = TableManager.instance.GetTable<SetOptionTable>().GetSetOptionData(_avatarData.avatarTable.setOptionType);
        if (setOptionData == null)
            return;

        CharacterData characterData = GameManager.instance.playerData.GetSelectedCharacterData();
        if (characterData == null)
            return;

        CharacterClassType classType = characterData.classType;
        Dictionary<string, List<CharacterAvatarParts>> setPartsDic = characterData.avatarSetItemDictionary;

        GameObject titleObj = NGUITools.AddChild(statScrollGridObj, UIHelper.instance.statTitlePrefab);
        ItemStatTitleListItem titleInfoLine = titleObj.GetComponent<ItemStatTitleListItem>();
        titleInfoLine.SetTitleType(ItemStatTitleListItem.TITLE_TYPE.AVATAR_SET, setOptionData.setOptionNameStringId);
        titleObj.transform.localPosition = GetStatInfoPos(titleInfoLine.GetItemHeight());
        titleInfoLine.SetTitlePos(width);

        int setItemCount = 0;
        if (setPartsDic != null && setPartsDic.ContainsKey(_avatarData.avatarTable.setOptionType))
        {
            setItemCount = setPartsDic[_avatarData.avatarTable.setOptionType].Count;
        }

        for (CharacterAvatarParts itemIndex = CharacterAvatarParts.Hat; itemIndex < CharacterAvatarParts.MAX; ++itemIndex)
        {
            bool isActive = false;

            if (setPartsDic != null && setPartsDic.ContainsKey(_avatarData.avatarTable.setOptionType))
            {
                if (setPartsDic[_avatarData.avatarTable.setOptionType].Contains(itemIndex))
                {
                    isActive = true;
                }
            }

            titleInfoLine.SetAvatarSymbolSpriteState((int)itemIndex - 1, isActive);
        }

        SetSetOptionStat(setOptionData, setItemCount, classType);
    }

    /// <summary>
    /// Row i describes the bonus for i + 2 pieces and is marked active once the worn count reaches
    /// that number. Example: with 3 pieces worn, rows 0 and 1 (2 and 3 pieces) are active and row 2
    /// (4 pieces) is not. A skipped zero id still advances i, so thresholds follow list position.
    /// The value shown is the option's minimum, parsed with the invariant culture.
    /// </summary>
    void SetSetOptionStat(SetOptionData setOptionData, int setItemCount, CharacterClassType classType)
    {
        for (int i = 0; i < setOptionData.setOptionIdList.Count; ++i)
        {
            if (setOptionData.setOptionIdList[i] == 0)
                continue;

            ItemOptionTable itemOptionTable = TableManager.instance.GetTable<ItemTableList>().GetItemOption(setOptionData.setOptionIdList[i]);
            if (itemOptionTable == null)
                continue;

            // Set rows for both equips and avatars use the prefab from statAvatarSetOptionPrefab.
            GameObject setObj = NGUITools.AddChild(statScrollGridObj, statAvatarSetOptionPrefab);
            ItemStatInfoListItem setOption = setObj.GetComponent<ItemStatInfoListItem>();
            string valueStr = StaticFunction.GetOptionString(cachedString, setOptionData.setOptionIdList[i], float.Parse(itemOptionTable.minValue, System.Globalization.CultureInfo.InvariantCulture), classType);

            setOption.SetSetOptionInfo(i + 2, valueStr, (setItemCount >= (i + 2)));

            setObj.transform.localPosition = GetStatInfoPos(setOption.GetItemHeight(true));
            setOption.SetStatInfoPos(width);
        }
    }

    /// <summary>
    /// Needs at least one socket, a class and a non-accessory slot; one row per socket index
    /// follows the title.
    /// </summary>
    void SetSocketStat()
    {
        if (_equipData.GetGemSocketCount() == 0 || _equipData.equipBaseTable.equipClass == CharacterClassType.NONE || _equipData.equipBaseTable.equipSlotType == CharacterEquipParts.Accessory)
        {
            return;
        }

        GameObject titleObj = NGUITools.AddChild(statScrollGridObj, UIHelper.instance.statTitlePrefab);
        ItemStatTitleListItem titleInfoLine = titleObj.GetComponent<ItemStatTitleListItem>();
        titleInfoLine.SetTitleType(ItemStatTitleListItem.TITLE_TYPE.SOKET);
        titleObj.transform.localPosition = GetStatInfoPos(titleInfoLine.GetItemHeight());
        titleInfoLine.SetTitlePos(width);

        for (int i = 0; i < _equipData.GetGemSocketCount(); ++i)
        {
            GameObject obj = NGUITools.AddChild(statScrollGridObj, UIHelper.instance.statSocketPrefab);
            ItemStatInfoListItem socket = obj.GetComponent<ItemStatInfoListItem>();
            socket.SetSoketOptionStatInfo(_equipData.GetGemSocket(i));

            obj.transform.localPosition = GetStatInfoPos(socket.GetItemHeight(false));
            socket.SetStatInfoPos(width);
        }
    }

    /// <summary>
    /// A legendary option id of 0 means none, and the whole section is skipped.
    /// </summary>
    void SetLegendOptionStat()
    {
        if (_equipData._legendaryOption.OptionId == 0)
            return;

        GameObject titleObj = NGUITools.AddChild(statScrollGridObj, UIHelper.instance.statTitlePrefab);
        ItemStatTitleListItem titleInfoLine = titleObj.GetComponent<ItemStatTitleListItem>();
        titleInfoLine.SetTitleType(ItemStatTitleListItem.TITLE_TYPE.LEGEND);
        titleObj.transform.localPosition = GetStatInfoPos(titleInfoLine.GetItemHeight());
        titleInfoLine.SetTitlePos(width);

        GameObject legendObj = NGUITools.AddChild(statScrollGridObj, UIHelper.instance.statLegendPrefab);

        ItemStatInfoListItem legendLine = legendObj.GetComponent<ItemStatInfoListItem>();
        legendLine.SetStatLegendInfo("multiple combined: legendOption", StaticFunction.GetLegendaryOptionGroupString(_equipData._legendaryOption.OptionId));
        legendObj.transform.localPosition = GetStatInfoPos(legendLine.GetItemHeight(false));
        legendLine.SetStatInfoPos(width);
    }

    /// <summary>
    /// Every caller runs this last, so the description always ends the list. The text is the DESC
    /// entry of the item's string array, found again in the tables by the id held on the data.
    /// </summary>
    void SetItemDescInfo()
    {
        GameObject titleObj = NGUITools.AddChild(statScrollGridObj, UIHelper.instance.statTitlePrefab);
        ItemStatTitleListItem titleInfoLine = titleObj.GetComponent<ItemStatTitleListItem>();
        titleInfoLine.SetTitleType(ItemStatTitleListItem.TITLE_TYPE.DESC);
        titleObj.transform.localPosition = GetStatInfoPos(titleInfoLine.GetItemHeight());
        titleInfoLine.SetTitlePos(width);

        GameObject descObj = NGUITools.AddChild(statScrollGridObj, UIHelper.instance.statDescPrefab);
        ItemStatInfoListItem descInfo = descObj.GetComponent<ItemStatInfoListItem>();

        if (_ItemType == ITEM_TYPE.AVATAR)
        {
            AvatarTable avatarTable = TableManager.instance.GetTable<ItemTableList>().GetAvatar(_avatarData.avatartId);
            descInfo.SetDescInfo(avatarTable.nameStringId + "(desc)", TableManager.instance.GetTable<String2Table>().GetItemStringData(avatarTable.nameStringId)[(int)ItemStringType.DESC]);
        }
        else
        {
            EquipBaseTable equipBaseTable = TableManager.instance.GetTable<ItemTableList>().GetEquipBase(_equipData.equipmentId);
            descInfo.SetDescInfo(equipBaseTable.nameStringId + "(desc)", TableManager.instance.GetTable<String2Table>().GetItemStringData(equipBaseTable.nameStringId)[(int)ItemStringType.DESC]);
        }

        descObj.transform.localPosition = GetStatInfoPos(descInfo.GetItemHeight(false));
        descInfo.SetStatInfoPos(width);
    }

    /// <summary>
    /// Moves the popup opposite to the given offset: in landscape only the negated x is used, in
    /// portrait only the negated y, each converted through RotationManager's screen ratio.
    /// </summary>
    public void OnOrientationChanged(Vector3 pos)
    {
        pos *= -1;
        if (RotationManager.Instance.isLandscape == true)
        {
            transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(pos.x, 0f);
        }
        else
        {
            transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0f, pos.y);
        }
    }

    /// <summary>
    /// Flips the lock flag locally before the request goes out and sends that new value; the reply
    /// handler then overwrites it with the server's value. The lock toggles are updated in the
    /// handler, not here.
    /// </summary>
    public void OnEquipLock()
    {
        if (_ItemType == ITEM_TYPE.EQUIP)
        {
            if (equipData != null)
            {
                equipData.IsLock = !equipData.IsLock;
                MetaNetworkManager.SendEquipmentLock(OnRecvEquipmentLock, equipData.guid, equipData.IsLock);
            }
        }
        else
        {
            if(avatarData != null)
            {
                avatarData.IsLock = !avatarData.IsLock;
                MetaNetworkManager.SendAvatarLock(OnRecvAvatarLock, avatarData.guid, avatarData.IsLock);
            }
        }
    }

    void SetItemLockBtn()
    {
        if (_ItemType == ITEM_TYPE.EQUIP)
        {
            if (equipData != null)
            {
                itemLockOnObj.SetActive(equipData.IsLock);
                itemLockOffObj.SetActive(!equipData.IsLock);
            }
        }
        else
        {
            if (avatarData != null)
            {
                itemLockOnObj.SetActive(avatarData.IsLock);
                itemLockOffObj.SetActive(!avatarData.IsLock);
            }
        }
    }

    /// <summary>
    /// Handles the equipment lock reply. req must be a PktSetEquipmentLock whose response holds at
    /// least one item, and the first item's lock state is taken as final. The data is re-added to
    /// player data, then the inventory, icon, button parameters and lock toggles are refreshed.
    /// </summary>
    public void OnRecvEquipmentLock(object req, ApiClient client)
    {
        MetaNetworkManager.Log(client.debugLogString);

        // The loading indicator tied to this request is cleared before any data is touched.
        Overlay.instance.DeactivateLoadingIndicatorReq(req);

        var realReq = (PktSetEquipmentLock)req;

        _equipData.IsLock = realReq.response.EquipmentData[0].IsLock;

        GameManager.instance.playerData.AddEquipData(_equipData);

        if(equipInventoryBox != null)
        {
            equipInventoryBox.RefreshInventory();
        }

        if (_equipItemObj != null)
        {
            _equipItemObj.GetComponent<UIEquipIcon>().UpdateEquipData(_equipData, IconDisplayType.RARITY);
        }

        SetButtonParameter();
        SetItemLockBtn();

        //Equip
        var playerData = GameManager.instance.playerData;
        var characterData = playerData.GetSelectedCharacterData();

        // If the item is in the selected character's current equip set, the character equip window
        // is refreshed, once per matching entry; this needs a selected character.
        for(int i = 0; i < characterData.equipItemSetData[characterData.selectEquipItemSetIndex].partsList.Count; ++i)
        {
            if(characterData.equipItemSetData[characterData.selectEquipItemSetIndex].partsList[i] == _equipData.guid)
            {
                var equipWindow = WindowManager.instance.GetWindow<WindowCharacterEquip_New>();
                equipWindow.RefreshCharacterWindow(INVENTORY_TYPE.EQUIP);
            }
        }
    }

    /// <summary>
    /// Avatar counterpart of OnRecvEquipmentLock, reading a PktSetAvatarLock reply and checking the
    /// selected character's current avatar set.
    /// </summary>
    public void OnRecvAvatarLock(object req, ApiClient client)
    {
        MetaNetworkManager.Log(client.debugLogString);

        Overlay.instance.DeactivateLoadingIndicatorReq(req);

        var realReq = (PktSetAvatarLock)req;

        // The first avatar in the response gives the confirmed lock state, replacing the value
        // OnEquipLock set before sending.
        _avatarData.IsLock = realReq.response.AvatarData[0].IsLock;

        GameManager.instance.playerData.AddAvatarData(_avatarData);

        if(equipInventoryBox != null)
        {
            equipInventoryBox.RefreshInventory();
        }

        if (_avatarItemObj != null)
        {
            _avatarItemObj.GetComponent<UIAvatarIcon>().UpdateAvatarData(_avatarData);
        }

        SetButtonParameter();
        SetItemLockBtn();

        //Avatar
        var playerData = GameManager.instance.playerData;
        var characterData = playerData.GetSelectedCharacterData();

        for (int i = 0; i < characterData.avatarItemSetData[characterData.selectAvatarItemSetIndex].partsList.Count; ++i)
        {
            if (characterData.avatarItemSetData[characterData.selectAvatarItemSetIndex].partsList[i] == _avatarData.guid)
            {
                var equipWindow = WindowManager.instance.GetWindow<WindowCharacterEquip_New>();
                equipWindow.RefreshCharacterWindow(INVENTORY_TYPE.AVATAR);
            }
        }
    }
}
