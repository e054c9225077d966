/*
 * Runs the equipment crafting list window. Awake caches child widgets by hierarchy path.
 * SetListView fills the grid with one item per crafting entry for a boss table's category and
 * group. Clicking an item calls back into OnMakeInfoOK, which shows that entry in the info panel
 * and clears the other items' selection icons. OnInventory passes the player's unlocked copies of
 * an equipment id to the inventory sub-panel. OnEnable subscribes to orientation changes and lays
 * out at once, OnDisable unsubscribes, and the last boss table is kept so RefreshListView can
 * rebuild the same list.
 */
using UnityEngine;
using System.Collections.Generic;

[WindowPrefab(WindowPrefabPath.M4_UI__WindowUI__WindowEquipMakeList)]
public class WindowEquipMakeList : BaseMainWindow
{
    GameObject _gridItemPrafab;
    GameObject _listViewGameObject;
    PopItemMake _popItemMake;
    public List<long> selectItemList;
    EquipMakeInventory _equipMakeInventory;
    EquipMakeBossInfoTable _currentBossInfoTable;

    UIGrid _grid;

    UIScrollView _scrollView;

    GameObject _titleObj;
    UITexture _backGroundTexture;
    GameObject _itemListBoxObj;
    UISprite _itemListBG;
    UISprite _infoBoxBG;
    GameObject _bottomBoxObj;
    bool _view1 = true;

    public PopItemMake popItemMake { get { return _popItemMake; } }

    public override E_MAIN_WINDOW_ID GetMainWindowID() { return E_MAIN_WINDOW_ID.MW_EQUIP_MAKE_LIST; }
    public override E_MAIN_WINDOW_GROUP GetMainWindowGroup() { return E_MAIN_WINDOW_GROUP.WG_ITEM; }

    void Awake()
    {
        // Each lookup runs only while its field is null, so every Find path must match the prefab
        // hierarchy; a missing path makes Find return null and the following GetComponent or
        // gameObject access throw.
        if (_gridItemPrafab == null)
        {
            _gridItemPrafab = jRes.LoadData<GameObject>("UI/M4_UI/ScrollViewItem/ItemMakeBox");
        }

        if (_grid == null)
        {
            _grid = transform.Find("ItemListBox/Scroll View/Grid").GetComponent<UIGrid>();
        }

        if (_listViewGameObject == null)
        {
            _listViewGameObject = transform.Find("ItemListBox/ListView").gameObject;
        }

        if (_popItemMake == null)
        {
            _popItemMake = transform.Find("InfoBox").GetComponent<PopItemMake>();
        }

        
        if (_equipMakeInventory == null)
        {
            _equipMakeInventory = transform.Find("InfoBox/Inventroy").GetComponent<EquipMakeInventory>();
        }

        if (_scrollView == null)
        {
            _scrollView = transform.Find("ItemListBox/Scroll View").GetComponent<UIScrollView>();
        }

        if (_titleObj == null)
        {
            _titleObj = transform.Find("TopTitleBox").gameObject;
        }

        if (_backGroundTexture == null)
        {
            _backGroundTexture = transform.Find("BackGround").GetComponent<UITexture>();
        }
        if (_itemListBoxObj == null)
        {
            _itemListBoxObj = transform.Find("ItemListBox").gameObject;
        }
        if (_itemListBG == null)
        {
            _itemListBG = transform.Find("ItemListBox/BackGround").GetComponent<UISprite>();
        }
        if (_infoBoxBG == null)
        {
            _infoBoxBG = transform.Find("InfoBox/BackGround").GetComponent<UISprite>();
        }
        if (_bottomBoxObj == null)
        {
            _bottomBoxObj = transform.Find("BottomBox").gameObject;
        }

        
    }

    void OnEnable()
    {
        RotationManager.Instance.OnOrientationChanged += OnOrientationChanged;
        // Called once right after subscribing so the layout matches the current orientation
        // without waiting for a change event.
        OnOrientationChanged();
    }

    void OnDisable()
    {
        NavigatorManager.Instance.DeleteNewEquipItem();

        // The inventory sub-panel is hidden on disable, so it starts hidden when the window is
        // shown again.
        _equipMakeInventory.gameObject.SetActive(false);
        // Pairs with the += in OnEnable so re-enabling the window does not add a second handler to
        // the singleton's event.
        RotationManager.Instance.OnOrientationChanged -= OnOrientationChanged;
    }

    void Start()
    {
    }

    void Update()
    {
    }

    void Init()
    {
    }

    public override void OnClickBackButton()
    {
        TryToPopWindow();
    }

    public override void OnEnterWindow(E_MAIN_WINDOW_ID prevWindowID)
    {
        // Entering and resuming both reinitialise the info panel.
        _popItemMake.Init();
    }

    public override void OnResumeWindow(E_MAIN_WINDOW_ID prevWindowID)
    {
        _popItemMake.Init();
    }

    public void RefreshListView()
    {
        // Rebuilds from the table last given to SetListView; if that has not happened yet the
        // field is null and bossInfo.category throws.
        SetListView(_currentBossInfoTable);
    }

    public void SetListView(EquipMakeBossInfoTable bossInfo)
    {
        // Resets the scroll position before rebuilding, so a new list does not open at the old
        // list's offset.
        _scrollView.SetDragAmount(0,0,false);
        Init();
        _currentBossInfoTable = bossInfo;

        List<EquipMakeInfoTable> equipMakeInfoList = TableManager.instance.GetTable<EquipMakeTable>().GetEquipMakeData(bossInfo.category, bossInfo.groupId);

        // Old entries are removed first so repeated calls do not stack items in the grid.
        _grid.DeleteAllChild();

        for (int i = 0; i < equipMakeInfoList.Count; i++)
        {
            GameObject newObj = NGUITools.AddChild(_grid.gameObject, _gridItemPrafab);
            ListItemData data = new ListItemData();
            // Each item carries its index i, which OnMakeInfoOK compares against grid child
            // positions, so it relies on children keeping creation order.
            EquipMakeInfoItemData equipMakeInfoData = new EquipMakeInfoItemData(i, equipMakeInfoList[i]);
            data = equipMakeInfoData;
            EquipMakeInfoItem item = newObj.GetComponent<EquipMakeInfoItem>();
            item.OnItemUpdate(data);
            // Clicking an item reports back through this window's handler.
            item.OnMakeInfoOK = OnMakeInfoOK;
            item.SetSelectIcon(false);

            
        }

        // Lays out the newly added children in the grid.
        _grid.Reposition();

        RegisterGridUIObjects();
    }

    void RegisterGridUIObjects()
    {
        // Registers ten fixed names however many items exist; for example i = 0 maps
        // "EQUIP_MAKE_LIST_01" to ".../Grid/ListItem0", and i = 9 maps "EQUIP_MAKE_LIST_10" to
        // ListItem9.
        for (int i = 0; i < 10; i++)
        {
            // tutorial grid
            WindowManager.instance.RegisterNewSceneUIObject(gameObject, string.Format("EQUIP_MAKE_LIST_{0:D2}", i + 1), "ItemListBox/Scroll View/Grid/ListItem" + i, false);
        }
    }

    public void OnChangeView()
    {
        // The flag is pushed only to items present at the time of the toggle; items created later
        // by SetListView do not receive it here.
        _view1 = !_view1;
        for (int count = 0; count < _grid.transform.childCount; count++)
        {
            Transform child = _grid.transform.GetChild(count);
            child.GetComponent<EquipMakeInfoItem>().OnChangeView(_view1);
        }
        
    }

    /// <summary>
    /// Sets the same click handler as SetListView; the cast throws if the item is not an
    /// EquipMakeInfoItem.
    /// </summary>
    void OnListItemAdded(ListItem listItem)
    {
        ((EquipMakeInfoItem)listItem).OnMakeInfoOK = OnMakeInfoOK;
    }

    public void OnMakeInfoOK(EquipMakeInfoItemData makeInfoItem)
    {
        // Any click hides the inventory panel first; an entry with null info leaves the info panel
        // unchanged.
        _equipMakeInventory.gameObject.SetActive(false);

        if (makeInfoItem.info != null)
        {
            _popItemMake.gameObject.SetActive(true);
            _popItemMake.OnItemUpdate(makeInfoItem.info);

            //selected item
            for (int count = 0; count < _grid.transform.childCount; count++)
            {
                // The clicked item's icon is left as it is, and every other item is cleared.
                if (makeInfoItem.index == count)
                {
                    continue;
                }
                
                Transform child = _grid.transform.GetChild(count);
                child.GetComponent<EquipMakeInfoItem>().SetSelectIcon(false);
                
            }

            
        }
    }

    public void OnInventory(int itemId, int slotIndex)
    {
        // Keeps the inventory entries whose equipmentId matches itemId and that are not locked, in
        // inventory order. For example, three copies with one locked yield two entries, and no
        // matches pass an empty list.
        List<EquipData> invenEquipItemList = new List<EquipData>();

        List<EquipData> inventoryEquipItemList = GameManager.instance.playerData.inventoryEquipItemList;
        for (int count = 0; count < inventoryEquipItemList.Count; count++)
        {
            if (inventoryEquipItemList[count].equipmentId == itemId)
            {
                if (!inventoryEquipItemList[count].IsLock)
                {
                    invenEquipItemList.Add(inventoryEquipItemList[count]);
                }
            }
        }

        _equipMakeInventory.SetListView(itemId, invenEquipItemList, slotIndex);
    }

    public void OnDisableEquipMakeInventory()
    {
        _equipMakeInventory.gameObject.SetActive(false);
    }

    public void OnOrientationChanged()
    {
        // In landscape the background fills the UI root and the portrait overlay is hidden. In
        // portrait the background is a fixed 1280x720, moved up, with the overlay stretched to the
        // root width and the info panel placed above the list.
        if (RotationManager.Instance.isLandscape)
        {
            _backGroundTexture.width = RotationManager.Instance.uirootWidth;
            _backGroundTexture.height = RotationManager.Instance.uirootHeight;

            _titleObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio( -405, 327);
            _backGroundTexture.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0, 0);
            _backGroundTexture.transform.Find("BackGroundPortrait").gameObject.SetActive(false);

            _popItemMake.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-395, 0);

            _infoBoxBG.width = 472;
            _itemListBoxObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(183, 0);
            _itemListBG.height = 595;
        }
        else
        {
            _backGroundTexture.width = 1280;
            _backGroundTexture.height = 720;

            _titleObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-112, 605);
            _backGroundTexture.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0, 278);
            _backGroundTexture.transform.Find("BackGroundPortrait").gameObject.SetActive(true);
            _backGroundTexture.transform.Find("BackGroundPortrait").GetComponent<UITexture>().width = RotationManager.Instance.uirootWidth;

            _popItemMake.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0, 235);
            
            
            _infoBoxBG.width = 664;
            _itemListBoxObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0, -380);
            _itemListBG.height = 385;
        }

        //frame update 
        _popItemMake.gameObject.SetActive(false);
        // Switching off and on runs each panel's disable and enable handlers after the resize. It
        // also leaves the info panel active even if it was hidden before.
        _popItemMake.gameObject.SetActive(true);
        _popItemMake.UpdateStatPos();

        _itemListBoxObj.SetActive(false);
        _itemListBoxObj.SetActive(true);

        _bottomBoxObj.SetActive(false);
        _bottomBoxObj.SetActive(true);


    }
}
