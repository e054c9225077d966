/*
 * Main window listing boss equipment crafting entries by category. Awake caches child objects,
 * loads the list item prefab and sets the category group's UpdateState to OnCategoryClick.
 * ChangeCategory reads the selected index, fetches that category's entries from EquipMakeTable and
 * passes them to SetListView. SetListView creates the ListView once, refills it afterwards, and
 * removes it when the list is empty. OnOrientationChanged moves the panels, the NPC tween and the
 * background, and adjusts the list's geometry in place.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[WindowPrefabAttribute(WindowPrefabPath.M4_UI__WindowUI__WindowEquipMakeBossSelect)]
public class WindowEquipMakeBossSelect : BaseMainWindow
{
    public override E_MAIN_WINDOW_ID GetMainWindowID() { return E_MAIN_WINDOW_ID.MW_EQUIP_MAKE_BOSS_SELECT; }
    public override E_MAIN_WINDOW_GROUP GetMainWindowGroup() { return E_MAIN_WINDOW_GROUP.WG_ITEM; }

    private UIScrollBar _scrollbar;
    private GameObject _gridItemPrafab;
    private GameObject listViewGameObject;

    private UI_CheckBoxGroup _categoryCheckBox;

    private TweenPosition _npcTweenPos;

    private GameObject _windowObj;
    private GameObject _titleObj;
    private UITexture _backGroundTexture;
    private UISprite  _windowBG;

    private ListView _listView;
    
    private void Awake()
    {
        if (_scrollbar == null)
        {
            _scrollbar = transform.Find("Window/ScrollBar").GetComponent<UIScrollBar>();
        }
        if(_gridItemPrafab == null)
        {
            _gridItemPrafab = jRes.LoadData<GameObject>("UI/M4_UI/ScrollViewItem/EquipMakeBossBox", "None");
        }
        if(listViewGameObject == null)
        {
            listViewGameObject = transform.Find("Window/ListView").gameObject;
        }
        if (_categoryCheckBox == null)
        {
            _categoryCheckBox = transform.Find("Window/Category").GetComponent<UI_CheckBoxGroup>();
            // From this point a category selection calls OnCategoryClick, which rebuilds the list.
            _categoryCheckBox.UpdateState = OnCategoryClick;
        }
        if (_npcTweenPos == null)
        {
            _npcTweenPos = transform.Find("Npc").GetComponent<TweenPosition>();
        }
        if (_windowObj == null)
        {
            _windowObj = transform.Find("Window").gameObject;
        }
        if (_titleObj == null)
        {
            _titleObj = transform.Find("TopTitleBox").gameObject;
        }
        if(_backGroundTexture == null)
        {
            _backGroundTexture = transform.Find("BackGround").GetComponent<UITexture>();
        }
        if(_windowBG == null)
        {
            _windowBG = transform.Find("Window/BackGround").GetComponent<UISprite>();
        }
    }

    /// <summary>
    /// Subscribes while visible and lays the window out for the current orientation right away.
    /// </summary>
    private void OnEnable()
    {
        RotationManager.Instance.OnOrientationChanged += OnOrientationChanged;
        OnOrientationChanged();
    }

    private void OnDisable()
    {
        RotationManager.Instance.OnOrientationChanged -= OnOrientationChanged;
    }

    void Start ()
    {
	}
	
	void Update ()
    {
	}

    /// <summary>
    /// Selects the first category, index 0. The list itself is built in ChangeCategory.
    /// </summary>
    public void Init()
    {
        _categoryCheckBox.SetCheckBoxState(0, true);
    }

    public override void Close()
    {
    }

    public override void OnClickBackButton()
    {
    	TryToPopWindow();
    }
	
    private void ChangeCategory()
    {
        // The check box index is cast directly to EquipMakeCategory, so check box order must match
        // that enum's order.
        SetListView(TableManager.instance.GetTable<EquipMakeTable>().GetEquipMakeInfoData((EquipMakeCategory)_categoryCheckBox.GetSelectCheckBoxIndex()));
    }

    /// <summary>
    /// A null or empty list destroys the ListView component and resets the scrollbar to the top
    /// with a full-size bar, so the next non-empty list builds a new view. If a view already
    /// exists, its own item list is cleared, refilled and refreshed instead of being recreated.
    /// Each item gets its list index along with its table row.
    /// </summary>
    private void SetListView(List<EquipMakeBossInfoTable> mailDataList)
    {
        if (null == mailDataList || 0 >= mailDataList.Count)
        {
            if (null != _listView)
            {
                _listView.RemoveAllChild();
                GameObject.Destroy(_listView);
                _listView = null;
                _scrollbar.value = 0;
                _scrollbar.barSize = 1f;
            }
            return;
        }

        if (null != _listView)
        {
            List<ListItemData> itemDatas = _listView.GetItemDatas();
            itemDatas.Clear();

            itemDatas.Capacity = mailDataList.Count;
            for (int i = 0; i < mailDataList.Count; ++i)
            {
                EquipMakeBossInfoItemData data = new EquipMakeBossInfoItemData(i, mailDataList[i]);
                itemDatas.Add(data);
            }

            _listView.RefreshDatas(itemDatas);
            return;
        }

        _listView = listViewGameObject.AddComponent<ListView>();

        ListProperties prop = new ListProperties();
        prop.isVertical = true;             // 세로 스크롤 여부
        prop.max_lineCount = 7;             // 최대 라인 표시 갯수
        // Portrait starts 34 units shorter. OnOrientationChanged later overwrites listHeight and
        // itemTopPosition on the same properties object.
        if(RotationManager.Instance.isLandscape)
        {
            prop.listHeight = 530;              // 리스트 영역 세로 길이
            prop.itemTopPosition = 192f;   // 영역 상단의 첫 아이템 시작 지점
        }
        else
        {
            prop.listHeight = 530 - 34;              // 리스트 영역 세로 길이
            prop.itemTopPosition = 192f;   // 영역 상단의 첫 아이템 시작 지점
        }
        prop.listWidth = 644;               // 리스트 영역 가로 길이
        prop.itemWidth = 180;               // 아이템 가로 길이
        prop.itemHeight = 160 -5f;              // 아이템 세로 길이
        prop.itemPosZ = 0f;

        List<ListItemData> listDatas = new List<ListItemData>(mailDataList.Count);
        for (int i = 0; i < mailDataList.Count; ++i)
        {
            EquipMakeBossInfoItemData data = new EquipMakeBossInfoItemData(i, mailDataList[i]);
            listDatas.Add(data);
        }

        _listView.CreateList<EquipMakeBossInfoItem>(_gridItemPrafab, prop, listDatas, _scrollbar);

        // Registration runs only when the view is first created, not on refreshes.
        RegisterGridUIObjects();
    }

    /// <summary>
    /// Registers ten tutorial targets: ListItem0 to ListItem9 map to EQUIP_MAKE_CHAPTER_01 to _10,
    /// because the D2 format pads i + 1 to two digits.
    /// </summary>
    private void RegisterGridUIObjects()
    {
        for (int i = 0; i < 10; ++i)
        {
            string tutorial_name = string.Format("EQUIP_MAKE_CHAPTER_{0:D2}", (int)(i + 1));
            string relative_path = string.Format("Window/ListView/ListItem{0}", i);

            WindowManager.instance.RegisterNewSceneUIObject(gameObject, tutorial_name, relative_path, false);
        }
    }

    public void OnCategoryClick()
    {
        ChangeCategory();
    }
    /// <summary>
    /// Repositions the title, window, background and NPC tween for the current orientation. The
    /// property object from an existing list is edited in place and Redraw applies it; before a
    /// list exists only the layout objects move.
    /// </summary>
    public void OnOrientationChanged()
    {
        ListProperties prop = null;
        if(_listView != null)
        {
            prop = _listView.GetListProperty();    
        }

        if(RotationManager.Instance.isLandscape)
        {
            _backGroundTexture.width = RotationManager.Instance.uirootWidth;
            _backGroundTexture.height = RotationManager.Instance.uirootHeight;
            
            _titleObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-405, 327);
        	_backGroundTexture.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0,0);
        	_windowObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(184,0);
            _npcTweenPos.transform.localScale = new Vector3(1, 1, 1);
            _npcTweenPos.from = RotationManager.Instance.CalcPosScreenRatio(-1000,0);
            // Landscape slides the NPC in from the left at full scale, while portrait uses 0.8
            // scale near the top.
            _npcTweenPos.to = RotationManager.Instance.CalcPosScreenRatio(-400,0);
            _backGroundTexture.transform.Find("BackGroundPortrait").gameObject.SetActive(false);

            _windowBG.height = 594;

            // 리스트의 표시 부분을 넓힘
            if(null != prop)
            {
                prop.listHeight = 530f;
                prop.itemTopPosition = 180f;
            }
        }
        else
        {
            _backGroundTexture.width = 1280;
            _backGroundTexture.height = 720;
            
            _titleObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-112, 605);
        	_backGroundTexture.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0,278);
        	_windowObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0,-200);
            _npcTweenPos.transform.localScale = new Vector3(0.8f, 0.8f, 1.0f);
            _npcTweenPos.from = RotationManager.Instance.CalcPosScreenRatio(-580,341);
            _npcTweenPos.to = RotationManager.Instance.CalcPosScreenRatio(-182,341);
            _backGroundTexture.transform.Find("BackGroundPortrait").gameObject.SetActive(true);
            _backGroundTexture.transform.Find("BackGroundPortrait").GetComponent<UITexture>().width = RotationManager.Instance.uirootWidth;

            _windowBG.height = 560;

            // 리스트의 표시 부분을 넓힘
            if(null != prop)
            {
                prop.listHeight = 485f;
                prop.itemTopPosition = 180f;
            }
        }

        if(null != _listView)
        {
            _listView.Redraw();
        }

        // NGUI TweenUIPosition bug fix....
        _npcTweenPos.gameObject.SetActive(false);
        _npcTweenPos.gameObject.SetActive(true);
        _windowObj.gameObject.SetActive(false);
        _windowObj.gameObject.SetActive(true);
    }
}
