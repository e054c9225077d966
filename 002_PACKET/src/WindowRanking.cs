/*
 * Shows a ranking window with a character tab and a PVP tab, switched through a check-box group
 * that calls ChangeCategory. The character tab requests one top entry per class and shows them as
 * grid cards. A card's button requests that class's list, which replaces the grid with a scrolling
 * list, the player's own point and rank, and a panel for the selected row. That panel can open a
 * 3D view in the user info window. The PVP tab requests the top list and shows the player's own
 * tier and record and the selected row's record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[WindowPrefab(WindowPrefabPath.M4_UI__WindowUI__WindowRanking)]
public class WindowRanking : BaseMainWindow
{
    /// <summary>
    /// Card prefab cloned once per class into _topRankGrid; the two prefabs below are row templates
    /// handed to the list views, all loaded in Awake.
    /// </summary>
    GameObject _topRankItemPrefab;
    GameObject _charRankItemPrefab;
    GameObject _pvpRankItemPrefab;

    UIButton _charRankTabButton;        //캐릭터 랭킹 이동 버튼
    UIButton _pvpRankTabButton;         //PVP 랭킹 이동 버튼

    //캐릭터 랭킹 관련
    GameObject _scrollTopRankList;        //캐릭터랭킹 상위 리스트
    GameObject _scrollCharRankList;       //캐릭터랭킹 리스트
    GameObject _scrollPvpRankList;        //PVP 랭킹 리스트

    //캐릭터 랭킹 전체
    UIGrid _topRankGrid;                  //전체 랭킹 리스트 그리드

    //캐릭터 랭킹
    UILabel _topClassLabel;
    /// <summary>
    /// Banner sprite set to "img_char_" plus the class name in RefreshClassRankList.
    /// </summary>
    UISprite _topClassSprite;
    GameObject _selectedInfoRootObject;   //클릭한 캐릭터 정보
    UILabel _selectedLevelLabel;          //선택 레벨
    UILabel _selectedTotalAtkLabel;       //선택 총 공격력
    UILabel _selectedTotalDefLabel;       //선택 총 방어력
    UIButton _selectedDetailButton;       //클릭 유닛 정보

    /// <summary>
    /// RefreshClassRankList writes the combined point into the first of these labels and the
    /// player's rank into the second.
    /// </summary>
    UILabel _myTotalAtkLabel;             //내 총 공격력
    UILabel _myTotalDefLabel;             //내 총 방어력

    //PVP 랭킹
    UILabel _myPvpRankingLabel;           //내 pvp 전체 랭킹
    UISprite _myPvpIconTierSprite;        //내 pvp 전체 티어 스프라이트
    UILabel _myPvpRankingPointLabel;      //내 pvp 전체 랭킹 포인트 라벨
    UILabel _myPvpScoreLabel;             //내 pvp 전체 데이터 라벨
    UILabel _myPvpWinningRateLabel;       //내 pvp 승률
    UILabel _selectedPvpScoreLabel;       //선택 pvp 전체 데이터 라벨
    UILabel _selectedPvpWinningRateLabel; //선택 pvp 승률
    /// <summary>
    /// Filled from the first three class ids in the selected entry's CharacterData;
    /// RefreshSelectedPvpInfo clears them before filling.
    /// </summary>
    UISprite _selectedPvpClassIconSprite1; //선택 pvp 클래스 이미지1
    UISprite _selectedPvpClassIconSprite2; //선택 pvp 클래스 이미지2
    UISprite _selectedPvpClassIconSprite3; //선택 pvp 클래스 이미지3
    GameObject _pvpInfoRootObject;          //pvp 정보창

    /// <summary>
    /// Index 0 is the character tab and 1 the PVP tab; its UpdateState is set to ChangeCategory in
    /// Awake.
    /// </summary>
    UI_CheckBoxGroup categoryGroup;

    GameObject _titleBoxObj;
    UITexture _backGroundTexture;
    GameObject _windowObj;
    UISprite _windowBackGroundSprite;

    GameObject _rankingListGameObject;
	/// <summary>
	/// Added as a component on _rankingListGameObject by SetListView, and destroyed and recreated
	/// on each call.
	/// </summary>
	ListView _rankingListView;
    UIScrollBar _rankingListScrollbar;
    Dictionary<string, GameObject> _emptyMessageObjectDic = new Dictionary<string, GameObject>();
    /// <summary>
    /// Index of the highlighted row; written by both row click handlers, read by both row types
    /// when refreshing their highlight, and reset to 0 by SetListView.
    /// </summary>
    int _selectedIndex;
    GameObject _rankingPvpListGameObject;
    ListView _rankingPvpListView;
    UIScrollBar _rankingPvpListScrollbar;
    GameObject _pvpEmptyMessageObject;
    int _selectedPvpIndex = 0;

    /// <summary>
    /// Class id sent by OnClickList, read back by RefreshClassRankList to title the banner, since
    /// the response handler does not carry the class itself.
    /// </summary>
    int _lastClass;
    /// <summary>
    /// Both this and the key below are filled by RefreshSelectedInfo and sent by OnClickCharDetail.
    /// </summary>
    string _selectedUserId = string.Empty;                      //선택한 유저 아이디
    CharacterKeyType _selectedCharacterKeyType = CharacterKeyType.DefaultValue;     //선택한 캐릭터 키
    /// <summary>
    /// Actor created in OnRecvCharDetail, kept so OnCloseUserInfoWindow can hide it and remove it
    /// from the team manager.
    /// </summary>
    PlayerActor _detailCharacter = null;

    /// <summary>
    /// Pairs a row's position with its server entry; index drives striping and the selection
    /// highlight, and equals the list position because SetListView numbers entries 0 to Count-1 in
    /// order.
    /// </summary>
    public class RankingListData : ListItemData
    {
        public RankingCharacterData info;
        public RankingListData(int _index, RankingCharacterData _info)
        {
            index = _index;
            info = _info;
        }
    }

    /// <summary>
    /// One character-ranking row; Awake caches child widgets by fixed names, so the row prefab must
    /// contain BackGround, RankIcon/Count, UserName, Point and Select children.
    /// </summary>
    public class RankingListItem : ListItem
    {
        UIButton _itemButton;
        GameObject _backgroundObject;
        UISprite _rankSprite;
        UILabel _rankLabel;
        UILabel _userNameLabel;
        UILabel _pointLabel;
        GameObject _selectObject;

        private void Awake()
        {
            _itemButton = transform.GetComponent<UIButton>();
            _backgroundObject = transform.Find("BackGround").gameObject;
            _rankSprite = transform.Find("RankIcon").GetComponent<UISprite>();
            _rankLabel = transform.Find("RankIcon/Count").GetComponent<UILabel>();
            _userNameLabel = transform.Find("UserName").GetComponent<UILabel>();
            _pointLabel = transform.Find("Point").GetComponent<UILabel>();
            _selectObject = transform.Find("Select").gameObject;
        }

        /// <summary>
        /// Called from OnListItemUpdated each time the list view binds or rebinds this row to data,
        /// so it resets every widget and replaces the click handler instead of adding one.
        /// </summary>
        public void SetItem(RankingCharacterData rankingCharacterData, WindowRanking windowRanking)
        {
            // Striped background: even indices show it, so rows 0, 2, 4 are shaded and rows 1, 3,
            // 5 are not.
            _backgroundObject.SetActive(GetData().index % 2 == 0);
            // Ranks 1 to 3 get their own sprites; every other value, including 0, falls to
            // icon_rank04.
            switch (rankingCharacterData.Ranking)
            { 
                case 1:
                    _rankSprite.spriteName = "icon_rank01";
                    break;
                case 2:
                    _rankSprite.spriteName = "icon_rank02";
                    break;
                case 3:
                    _rankSprite.spriteName = "icon_rank03";
                    break;
                default:
                    _rankSprite.spriteName = "icon_rank04";
                    break;
            }
            _rankLabel.text = rankingCharacterData.Ranking.ToString();
            _userNameLabel.text = rankingCharacterData.Nickname;
            // Point shown is Offensive × 0.0001 × Defensive, truncated to int; e.g. 20000 and
            // 15000 give 2 × 15000 = 30000, while 12345 and 100 give 123.45, shown as 123.
            UILabelExtensions.SetTextByLocalizedString(_pointLabel, "GameUI_WindowRanking_Point", (int)(rankingCharacterData.OffensivePoint * 0.0001f * rankingCharacterData.DefensivePoint));

            // NGUI EventDelegate resolves the target method by name at runtime, so renaming
            // OnClickCharListItem or changing its two parameter types breaks the click without a
            // compile error. Parameters 0 and 1 map to the row's data and this row's
            // RankingListData, in that order.
            EventDelegate itemEvent = new EventDelegate(windowRanking, "OnClickCharListItem");
            itemEvent.parameters[0] = new EventDelegate.Parameter(rankingCharacterData);
            itemEvent.parameters[1] = new EventDelegate.Parameter(GetData());
            // Cleared before adding because rows are rebound while scrolling; without it each
            // rebind would stack another handler.
            _itemButton.onClick.Clear();
            _itemButton.onClick.Add(itemEvent);

            // Applies the window's current selection so a row scrolled into view shows the right
            // highlight.
            RefrestSelectedState(windowRanking._selectedIndex);
        }

        /// <summary>
        /// Turns the Select object on only when this row's index equals selectedIndex. Inactive
        /// rows and rows not yet bound to data are skipped, so it can be called on every created
        /// item.
        /// </summary>
        public void RefrestSelectedState(int selectedIndex)
        {
            if (gameObject.activeSelf == false)
                return;

            if (GetData() == null)
                return;

            _selectObject.SetActive(selectedIndex == GetData().index);
        }
    }


    /// <summary>
    /// Component added to each top-rank card in RefreshTopRankList; it remembers the card's class
    /// so a later refresh can find and update that card instead of cloning a new one.
    /// </summary>
    private class TopRankItemData : MonoBehaviour
    {
        WindowRanking _windowRanking;

        CharacterKeyType _characterGUID;
        /// <summary>
        /// Compared against incoming RankingCharacterData.Class in RefreshTopRankList to decide
        /// whether a card is reused.
        /// </summary>
        int _Class;

        UILabel nameLabel;
        UISprite classIcon;
        UILabel classNameLabel;
        UIButton listButton;

        public CharacterKeyType characterGUID { get { return _characterGUID; } }

        public int Class
        {
            get
            {
                return _Class;
            }
        }

        /// <summary>
        /// Looks up child widgets only while the cached reference is null, so repeated SetInfo
        /// calls on the same card search the hierarchy once. The click handler is attached only
        /// when the button has none, so the class passed to OnClickList stays the one from the
        /// first call; cards are only reused for an entry with the same class, so that value still
        /// matches.
        /// </summary>
        private void InitUIComponent(GameObject inObject, RankingCharacterData rankingCharacterData, WindowRanking windowRanking)
        {
            if (nameLabel == null)
            {
                nameLabel = inObject.transform.Find("LabelCharcterName").GetComponent<UILabel>();
            }
            if (classIcon == null)
            {
                classIcon = inObject.transform.Find("CharIconSlot/Portrait").GetComponent<UISprite>();
            }
            if (classNameLabel == null)
            {
                classNameLabel = inObject.transform.Find("CharIconSlot/LabelTitle").GetComponent<UILabel>();
            }
            if (listButton == null)
            {
                listButton = inObject.transform.Find("BtnTotalRank").GetComponent<UIButton>();
            }
            if (listButton.onClick.Count == 0)
            {
                EventDelegate btnClickEvent = new EventDelegate(windowRanking, "OnClickList");
                btnClickEvent.parameters[0] = new EventDelegate.Parameter(rankingCharacterData.Class);
                listButton.onClick.Add(btnClickEvent);
            }
        }

        /// <summary>
        /// Stores key and class before InitUIComponent so the Class property is ready for matching,
        /// then fills the nickname, class icon and class title looked up from CharacterTable by the
        /// class id.
        /// </summary>
        public void SetInfo(GameObject inObject, RankingCharacterData rankingCharacterData, WindowRanking windowRanking)
        {
            _windowRanking = windowRanking;
            _characterGUID = (CharacterKeyType)rankingCharacterData.CharacterGUID;
            _Class = rankingCharacterData.Class;

            InitUIComponent(inObject, rankingCharacterData, windowRanking);

            // GetCharacterCreateData is dereferenced directly here, so every class id that reaches
            // a card must have a CharacterTable entry.
            string className = TableManager.instance.GetTable<CharacterTable>().GetCharacterCreateData((CharacterClassType)rankingCharacterData.Class).className;

            classIcon.spriteName = UIProperty.GetClassSpriteName(className);

            UILabelExtensions.SetTextByLocalizedString(classNameLabel, "GameUI_WindowRanking_No1", TableManager.instance.GetStringData(className));

            nameLabel.text = rankingCharacterData.Nickname;
        }
    }

    /// <summary>
    /// Same pairing as RankingListData, for PVP entries.
    /// </summary>
    public class RankingPvpListData : ListItemData
    {
        public PvpPlayerRankingData info;
        public RankingPvpListData(int _index, PvpPlayerRankingData _info)
        {
            index = _index;
            info = _info;
        }
    }

    /// <summary>
    /// PVP row with the same structure as RankingListItem, using TierIcon in place of RankIcon and
    /// taking the name from PlayerData.AccountName.
    /// </summary>
    public class RankingPvpListItem : ListItem
    {
        UIButton _itemButton;
        GameObject _backgroundObject;
        UISprite _rankSprite;
        UILabel _rankLabel;
        UILabel _userNameLabel;
        UILabel _pointLabel;
        GameObject _selectObject;

        private void Awake()
        {
            _itemButton = transform.GetComponent<UIButton>();
            _backgroundObject = transform.Find("BackGround").gameObject;
            _rankSprite = transform.Find("TierIcon").GetComponent<UISprite>();
            _rankLabel = transform.Find("TierIcon/Count").GetComponent<UILabel>();
            _userNameLabel = transform.Find("UserName").GetComponent<UILabel>();
            _pointLabel = transform.Find("Point").GetComponent<UILabel>();
            _selectObject = transform.Find("Select").gameObject;
        }

        public void SetItem(PvpPlayerRankingData rankingCharacterData, WindowRanking windowRanking)
        {
            _backgroundObject.SetActive(GetData().index % 2 == 0);
            // Tier icon comes from PvpRankTable keyed by the currently selected colosseum and the
            // row's Grade; with no entry, Tier_Unlank_01 is used, the same fallback
            // RefreshPvpMyRanking uses.
            PvpRankData data = TableManager.instance.GetTable<PvpRankTable>().GetPvpRankData(ColosseumManager.Instance.selectedColossumID, rankingCharacterData.Grade);

            if (data != null)
            {
                _rankSprite.spriteName = data.TierIcon;
            }
            else
            {
                _rankSprite.spriteName = "Tier_Unlank_01";
            }

            _rankLabel.text = rankingCharacterData.Ranking.ToString();
            _userNameLabel.text = rankingCharacterData.PlayerData.AccountName;
            // Shows the entry's BattlePoint through the colosseum rank-point string.
            UILabelExtensions.SetTextByLocalizedString(_pointLabel, "GameUI_WindowColosseum_RankPoint", rankingCharacterData.BattlePoint);

            // Same by-name binding as the character rows; the target OnClickCharPvpListItem takes
            // a PvpPlayerRankingData and a RankingPvpListData.
            EventDelegate itemEvent = new EventDelegate(windowRanking, "OnClickCharPvpListItem");
            itemEvent.parameters[0] = new EventDelegate.Parameter(rankingCharacterData);
            itemEvent.parameters[1] = new EventDelegate.Parameter(GetData());
            _itemButton.onClick.Clear();
            _itemButton.onClick.Add(itemEvent);

            // PVP rows compare against _selectedIndex, which OnClickCharPvpListItem sets.
            RefrestSelectedState(windowRanking._selectedIndex);
        }

        /// <summary>
        /// Same guards as the character row's version.
        /// </summary>
        public void RefrestSelectedState(int selectedIndex)
        {
            if (gameObject.activeSelf == false)
                return;

            if (GetData() == null)
                return;

            _selectObject.SetActive(selectedIndex == GetData().index);
        }
    }

    #region Function BaseMainWindow

    public override E_MAIN_WINDOW_ID GetMainWindowID()
    {
        return E_MAIN_WINDOW_ID.MW_RANKING;
    }

    public override E_MAIN_WINDOW_GROUP GetMainWindowGroup()
    {
        return E_MAIN_WINDOW_GROUP.WG_RANKING;
    }

    #endregion Function BaseMainWindow
    
    #region Function List

    /// <summary>
    /// Rebuilds the character list from scratch: any existing ListView component is emptied and
    /// destroyed and the scrollbar reset, then a new ListView is added to _rankingListGameObject
    /// with this window's callbacks, a fixed layout and one RankingListData per entry.
    /// _selectedIndex is reset to 0 so the first row is highlighted, matching RefreshClassRankList,
    /// which shows the first entry's details.
    /// </summary>
    private void SetListView(List<RankingCharacterData> rankingCharacterData)
    {
        _selectedIndex = 0;
        //스크롤
        ListView listView = _rankingListView;
        GameObject listObject = _rankingListGameObject;
        UIScrollBar scrollBar = _rankingListScrollbar;
        List<RankingCharacterData> runeDataList = rankingCharacterData;

        if (null != listView)
        {
            listView.RemoveAllChild();
            Destroy(listView);
            listView = null;

            if (scrollBar != null)
            {
                scrollBar.barSize = 1f; //스크롤바 사이즈 초기화
            }
        }

        if (null != listView)
        {
            List<ListItemData> itemDatas = listView.GetItemDatas();
            itemDatas.Clear();
            itemDatas.Capacity = runeDataList.Count;

            for (int i = 0; i < runeDataList.Count; ++i)
            {
                RankingListData data = new RankingListData(i, runeDataList[i]);
                itemDatas.Add(data);
            }

            listView.RefreshDatas(itemDatas);
        }
        else
        {
            // The field is replaced at once so callbacks such as OnListItemAdded read the new
            // view's properties.
            listView = listObject.AddComponent<ListView>();
            _rankingListView = listView;
            listView.onItemAdded = OnListItemAdded;
            listView.onItemUpdated = OnListItemUpdated;
            listView.onMoveStart = OnListMoveStart;
            listView.onItemPressed = OnListItemPressed;
            listView.onItemLongPressStart = OnListItemLongPressStart;
            listView.onItemLongPressed = OnListItemLongPressed;
            listView.onItemClicked = OnListItemClicked;

            // Layout: vertical list 640 wide and 398 tall with 630 × 50 items; both orientation
            // branches set the same height.
            ListProperties lp = new ListProperties();
            lp.isVertical = true;
            lp.max_lineCount = 9;
            lp.listWidth = 640f;

            if (RotationManager.Instance.isLandscape)
            {
                lp.listHeight = 398f;
            }
            else
            {
                lp.listHeight = 398f;
            }

            lp.itemWidth = 630f;
            lp.itemHeight = 50f;
            lp.itemPosZ = 0f;
            // Top position is the centre of the first item: 216 − 50 × 0.5 = 191.
            lp.itemTopPosition = 216f - lp.itemHeight * 0.5f;

            GameObject itemPrefab = _charRankItemPrefab;
            if (null != itemPrefab.GetComponent<UIDragScrollView>())
            {
                // The true argument lets Unity destroy a component on a loaded asset, so the
                // drag-scroll component is removed from the prefab itself and rows cloned
                // afterward lack it.
                DestroyImmediate(itemPrefab.GetComponent<UIDragScrollView>(), true);
            }

            // Each entry's index equals its position, e.g. entries A, B, C become rows 0, 1, 2.
            List<ListItemData> itemDatas = new List<ListItemData>(runeDataList.Count);
            for (int i = 0; i < runeDataList.Count; ++i)
            {
                RankingListData data = new RankingListData(i, runeDataList[i]);
                itemDatas.Add(data);
            }

            listView.CreateList<RankingListItem>(itemPrefab, lp, itemDatas, scrollBar);
        }
    }

    /// <summary>
    /// Runs for each newly created row: sizes its BoxCollider to the list's item size (630 × 50 ×
    /// 1) so the whole row takes touches, then binds data through OnListItemUpdated. The row prefab
    /// needs a BoxCollider for this.
    /// </summary>
    private void OnListItemAdded(ListItem _item)
    {
        ListView listView = _rankingListView;

        BoxCollider collider = _item.GetComponent<BoxCollider>();
        collider.size = new Vector3(listView.GetListProperty().itemWidth, listView.GetListProperty().itemHeight, 1f);

        OnListItemUpdated(_item);
    }

    /// <summary>
    /// The casts rely on rows built by CreateList&lt;RankingListItem&gt; over RankingListData
    /// entries, as SetListView does.
    /// </summary>
    private void OnListItemUpdated(ListItem _item)
    {
        RankingListItem item = _item as RankingListItem;
        item.SetItem((item.GetData() as RankingListData).info, this);
    }

    /// <summary>
    /// These touch callbacks only hide the screen touch loader effect, checking first that the
    /// effect instance exists.
    /// </summary>
    private void OnListMoveStart(float _moveDistance)
    {
        if (null != ScreenTouchEffect.Instance)
        {
            ScreenTouchEffect.Instance.HideLoaderEffect();
        }
    }

    /// <summary>
    /// Hides the effect on release only; press-down leaves it alone.
    /// </summary>
    private void OnListItemPressed(bool _isPress, ListItem _item)
    {
        if (false == _isPress)
        {
            if (null != ScreenTouchEffect.Instance)
            {
                ScreenTouchEffect.Instance.HideLoaderEffect();
            }
        }
    }

    private void OnListItemLongPressStart(ListItem _item)
    {
        if (null != ScreenTouchEffect.Instance)
        {
            ScreenTouchEffect.Instance.HideLoaderEffect();
        }
    }

    private void OnListItemLongPressed(ListItem _item)
    {
        if (null != ScreenTouchEffect.Instance)
        {
            ScreenTouchEffect.Instance.HideLoaderEffect();
        }
    }

    /// <summary>
    /// Refreshes the highlight on every created row against _selectedIndex, which
    /// OnClickCharListItem updates from the row's own button handler.
    /// </summary>
    private void OnListItemClicked(ListItem _item)
    {
        if (null != ScreenTouchEffect.Instance)
        {
            ScreenTouchEffect.Instance.HideLoaderEffect();
        }

        List<ListItem> itemList = _rankingListView.GetItems();
        for (int i = 0; i < itemList.Count; ++i)
        {
            (itemList[i] as RankingListItem).RefrestSelectedState(_selectedIndex);
        }
    }

    /// <summary>
    /// Same rebuild as SetListView for the PVP list, using _pvpRankItemPrefab and
    /// RankingPvpListItem rows, and it also toggles the empty message.
    /// </summary>
    private void SetPvpListView(List<PvpPlayerRankingData> rankingData)
    {
        _selectedPvpIndex = 0;
        //스크롤
        ListView listView = _rankingPvpListView;
        GameObject listObject = _rankingPvpListGameObject;
        UIScrollBar scrollBar = _rankingPvpListScrollbar;
        List<PvpPlayerRankingData> runeDataList = rankingData;

        if (null != listView)
        {
            listView.RemoveAllChild();
            Destroy(listView);
            listView = null;

            if (scrollBar != null)
            {
                scrollBar.barSize = 1f; //스크롤바 사이즈 초기화
            }
        }

        // Shown for an empty list and hidden otherwise, so a message from an earlier empty result
        // is cleared.
        _pvpEmptyMessageObject.SetActive(runeDataList.Count == 0);

        if (null != listView)
        {
            List<ListItemData> itemDatas = listView.GetItemDatas();
            itemDatas.Clear();
            itemDatas.Capacity = runeDataList.Count;

            for (int i = 0; i < runeDataList.Count; ++i)
            {
                RankingPvpListData data = new RankingPvpListData(i, runeDataList[i]);
                itemDatas.Add(data);
            }

            listView.RefreshDatas(itemDatas);
        }
        else
        {
            listView = listObject.AddComponent<ListView>();
            _rankingPvpListView = listView;
            listView.onItemAdded = OnPvpListItemAdded;
            listView.onItemUpdated = OnPvpListItemUpdated;
            listView.onMoveStart = OnPvpListMoveStart;
            listView.onItemPressed = OnPvpListItemPressed;
            listView.onItemLongPressStart = OnPvpListItemLongPressStart;
            listView.onItemLongPressed = OnPvpListItemLongPressed;
            listView.onItemClicked = OnPvpListItemClicked;

            ListProperties lp = new ListProperties();
            lp.isVertical = true;
            lp.max_lineCount = 9;
            lp.listWidth = 640f;

            if (RotationManager.Instance.isLandscape)
            {
                lp.listHeight = 398f;
            }
            else
            {
                lp.listHeight = 398f;
            }

            lp.itemWidth = 630f;
            lp.itemHeight = 50f;
            lp.itemPosZ = 0f;
            lp.itemTopPosition = 216f - lp.itemHeight * 0.5f;

            GameObject itemPrefab = _pvpRankItemPrefab;
            if (null != itemPrefab.GetComponent<UIDragScrollView>())
            {
                // Same prefab change as the character list, applied to the PVP row prefab.
                DestroyImmediate(itemPrefab.GetComponent<UIDragScrollView>(), true);
            }

            List<ListItemData> itemDatas = new List<ListItemData>(runeDataList.Count);
            for (int i = 0; i < runeDataList.Count; ++i)
            {
                RankingPvpListData data = new RankingPvpListData(i, runeDataList[i]);
                itemDatas.Add(data);
            }

            listView.CreateList<RankingPvpListItem>(itemPrefab, lp, itemDatas, scrollBar);
        }
    }

    /// <summary>
    /// PVP counterpart of OnListItemAdded: sizes the row's collider, then binds its data.
    /// </summary>
    private void OnPvpListItemAdded(ListItem _item)
    {
        ListView listView = _rankingPvpListView;

        BoxCollider collider = _item.GetComponent<BoxCollider>();
        collider.size = new Vector3(listView.GetListProperty().itemWidth, listView.GetListProperty().itemHeight, 1f);

        OnPvpListItemUpdated(_item);
    }

    private void OnPvpListItemUpdated(ListItem _item)
    {
        RankingPvpListItem item = _item as RankingPvpListItem;
        item.SetItem((item.GetData() as RankingPvpListData).info, this);
    }

    private void OnPvpListMoveStart(float _moveDistance)
    {
        if (null != ScreenTouchEffect.Instance)
        {
            ScreenTouchEffect.Instance.HideLoaderEffect();
        }
    }

    private void OnPvpListItemPressed(bool _isPress, ListItem _item)
    {
        if (false == _isPress)
        {
            if (null != ScreenTouchEffect.Instance)
            {
                ScreenTouchEffect.Instance.HideLoaderEffect();
            }
        }
    }

    private void OnPvpListItemLongPressStart(ListItem _item)
    {
        if (null != ScreenTouchEffect.Instance)
        {
            ScreenTouchEffect.Instance.HideLoaderEffect();
        }
    }

    private void OnPvpListItemLongPressed(ListItem _item)
    {
        if (null != ScreenTouchEffect.Instance)
        {
            ScreenTouchEffect.Instance.HideLoaderEffect();
        }
    }

    /// <summary>
    /// Refreshes PVP highlights against _selectedIndex, the same field the character list uses.
    /// </summary>
    private void OnPvpListItemClicked(ListItem _item)
    {
        if (null != ScreenTouchEffect.Instance)
        {
            ScreenTouchEffect.Instance.HideLoaderEffect();
        }

        List<ListItem> itemList = _rankingPvpListView.GetItems();
        for (int i = 0; i < itemList.Count; ++i)
        {
            (itemList[i] as RankingPvpListItem).RefrestSelectedState(_selectedIndex);
        }
    }

    #endregion Function List

    #region 유니티

    /// <summary>
    /// Loads the three item prefabs and caches every widget by hierarchy path, so the paths must
    /// match the prefab exactly as written, including PlaerInfoBox; a missing child makes Find
    /// return null and the following call throw. It also clears design-time grid cards, wires the
    /// detail button, and hooks the tab group to ChangeCategory.
    /// </summary>
    void Awake()
    {
        _topRankItemPrefab = jRes.LoadData_UI<GameObject>("UI/M4_UI/ScrollViewItem/CharTopRankBox");
        _charRankItemPrefab = jRes.LoadData_UI<GameObject>("UI/M4_UI/ScrollViewItem/CharRankingBox");
        _pvpRankItemPrefab = jRes.LoadData_UI<GameObject>("UI/M4_UI/ScrollViewItem/PvpRankingBox");
        _scrollTopRankList = transform.Find("Window/ScrollBox/ScrollTopRankList").gameObject;
        _scrollCharRankList = transform.Find("Window/ScrollBox/ScrollCharRankList").gameObject;
        _scrollPvpRankList = transform.Find("Window/ScrollBox/ScrollPvpRankList").gameObject;

        _topRankGrid = _scrollTopRankList.transform.Find("Scroll View/Grid").GetComponent<UIGrid>();
        // Empties cards placed in the grid in the prefab, so RefreshTopRankList only sees cards it
        // created.
        NGUITools.DestroyChildren(_topRankGrid.transform);

        _rankingListGameObject = _scrollCharRankList.transform.Find("Scroll View").gameObject;
        _rankingListScrollbar = _scrollCharRankList.transform.Find("Scrollbar").GetComponent<UIScrollBar>();

        _rankingPvpListGameObject = _scrollPvpRankList.transform.Find("Scroll View").gameObject;
        _rankingPvpListScrollbar = _scrollCharRankList.transform.Find("Scrollbar").GetComponent<UIScrollBar>();

        _topClassLabel = _scrollCharRankList.transform.Find("CharImgBanner/Title").GetComponent<UILabel>();
        _topClassSprite = _scrollCharRankList.transform.Find("CharImgBanner").GetComponent<UISprite>();

        _selectedInfoRootObject = _scrollCharRankList.transform.Find("PlayerInfoBox").gameObject;
        _selectedLevelLabel = _scrollCharRankList.transform.Find("PlayerInfoBox/PlayerInfo/LevelBox/Point").GetComponent<UILabel>();
        _selectedTotalAtkLabel = _scrollCharRankList.transform.Find("PlayerInfoBox/PlayerInfo/TotalAtkBox/Point").GetComponent<UILabel>();
        _selectedTotalDefLabel = _scrollCharRankList.transform.Find("PlayerInfoBox/PlayerInfo/TotalDefBox/Point").GetComponent<UILabel>();
        // A UIButton component is added at runtime to ButtonInfo and wired to OnClickCharDetail
        // below.
        _selectedDetailButton = _scrollCharRankList.transform.Find("PlayerInfoBox/PlayerInfo/ButtonInfo").gameObject.AddComponent<UIButton>();

        _myTotalAtkLabel = _scrollCharRankList.transform.Find("PlayerInfoBox/PlayerRank/PointBox/Point").GetComponent<UILabel>();
        _myTotalDefLabel = _scrollCharRankList.transform.Find("PlayerInfoBox/PlayerRank/PointBox (1)/Point").GetComponent<UILabel>();

        _selectedDetailButton.onClick.Add(new EventDelegate(OnClickCharDetail));

        _pvpEmptyMessageObject = _scrollPvpRankList.transform.Find("Empty Message").gameObject;
        _myPvpRankingLabel = _scrollPvpRankList.transform.Find("PlaerInfoBox/PlayerInfoBox/RankingBox/Ranking").GetComponent<UILabel>();
        _myPvpIconTierSprite = _scrollPvpRankList.transform.Find("PlaerInfoBox/PlayerInfoBox/RankingBox/IconTier").GetComponent<UISprite>();
        _myPvpRankingPointLabel = _scrollPvpRankList.transform.Find("PlaerInfoBox/PlayerInfoBox/RankingPointBox/RankingPoint").GetComponent<UILabel>();
        _myPvpScoreLabel = _scrollPvpRankList.transform.Find("PlaerInfoBox/PlayerInfoBox/RankingPointBox/Score").GetComponent<UILabel>();
        _myPvpWinningRateLabel = _scrollPvpRankList.transform.Find("PlaerInfoBox/PlayerInfoBox/RankingPointBox/WinningRate").GetComponent<UILabel>();
        _selectedPvpScoreLabel = _scrollPvpRankList.transform.Find("PlaerInfoBox/UserInfo/ScoreBox/Point").GetComponent<UILabel>();
        _selectedPvpWinningRateLabel = _scrollPvpRankList.transform.Find("PlaerInfoBox/UserInfo/WinningRateBox/Point").GetComponent<UILabel>();
        _selectedPvpClassIconSprite1 = _scrollPvpRankList.transform.Find("PlaerInfoBox/UserInfo/ClassBox/Icon01").GetComponent<UISprite>();
        _selectedPvpClassIconSprite2 = _scrollPvpRankList.transform.Find("PlaerInfoBox/UserInfo/ClassBox/Icon02").GetComponent<UISprite>();
        _selectedPvpClassIconSprite3 = _scrollPvpRankList.transform.Find("PlaerInfoBox/UserInfo/ClassBox/Icon03").GetComponent<UISprite>();
        _pvpInfoRootObject = _scrollPvpRankList.transform.Find("PlaerInfoBox").gameObject;

        _titleBoxObj = transform.Find("TitleBox").gameObject;
        _backGroundTexture = transform.Find("BackGround").GetComponent<UITexture>();
        _windowObj = transform.Find("Window").gameObject;
        _windowBackGroundSprite = transform.Find("Window/BackGround").GetComponent<UISprite>();

        categoryGroup = transform.Find("Window/CategoryBox").GetComponent<UI_CheckBoxGroup>();
        // Selecting a tab calls ChangeCategory, which reads the selected index.
        categoryGroup.UpdateState = ChangeCategory;
    }

    /// <summary>
    /// Unsubscribes so the disabled window is no longer repositioned by orientation events.
    /// </summary>
    void OnDisable()
    {
        RotationManager.Instance.OnOrientationChanged -= OnOrientationChanged;
    }

    /// <summary>
    /// Subscribes on each enable and applies the current orientation at once, since the screen may
    /// have rotated while the window was disabled.
    /// </summary>
    void OnEnable()
    {
        RotationManager.Instance.OnOrientationChanged += OnOrientationChanged;
        OnOrientationChanged();
    }

    public override void OnEnterWindow(E_MAIN_WINDOW_ID prevWindowID)
    {

    }

    public override void OnExitWindow()
    {
    }

    /// <summary>
    /// Handles back in priority order: ignored while the user info window is open, then a class
    /// list returns to the top-rank grid, then an open chat is closed, then the window stack is
    /// popped, and only if nothing was popped the game goes home. Each step returns, so one press
    /// does one thing.
    /// </summary>
    public override void OnClickBackButton()
    {
        WindowUserInfo userInfoWindow = WindowManager.instance.PeekWindow<WindowUserInfo>();
        if (userInfoWindow != null && userInfoWindow.IsWindowActive())
            return;

        // The class list is showing when the top grid is hidden and the class list visible; the
        // PVP tab hides both, so this step does not apply there.
        if (_scrollTopRankList.activeSelf == false && _scrollCharRankList.activeSelf)
        {
            _scrollTopRankList.SetActive(true);
            _scrollCharRankList.SetActive(false);
            return;
        }

        WindowChat windowChat = WindowManager.instance.PeekWindow<WindowChat>();
        if (windowChat != null && windowChat.IsWindowActive())
        {
            windowChat.SetWindowActive(false);
            return;
        }

        if (TryToPopWindow())
            return;

        WindowManager.instance.GotoHome();
    }

    #endregion //유니티

    #region Function Common

    /// <summary>
    /// Marks tab 0, shows only the top-rank grid and requests one top entry per class; the reply
    /// arrives in OnRecvTopRankingClasses.
    /// </summary>
    public void ShowCharacterRanking()
    {
        categoryGroup.SetCheckBoxState(0, false);

        _scrollTopRankList.SetActive(true);
        _scrollCharRankList.SetActive(false);
        _scrollPvpRankList.SetActive(false);

        MetaNetworkManager.SendRankingTopClasses(OnRecvTopRankingClasses);
    }

    /// <summary>
    /// Marks tab 1, shows only the PVP panel and requests the top list, handled by
    /// OnRecvPvpRankingTop100.
    /// </summary>
    public void ShowPvpRanking()
    {
        categoryGroup.SetCheckBoxState(1, false);

        _scrollTopRankList.SetActive(false);
        _scrollCharRankList.SetActive(false);
        _scrollPvpRankList.SetActive(true);

        // Resets the player's PVP panel to dashes before sending, so values from an earlier visit
        // do not show while the request is pending.
        RefreshPvpMyRanking(null);
        MetaNetworkManager.SendPvpRankingTop100(OnRecvPvpRankingTop100);
    }

    #endregion Function Common

    #region Function 서버 요청

    /// <summary>
    /// Reply for the per-class request. The loading indicator is turned off first so it is cleared
    /// on the error and null paths too; a failure is logged, and a null list leaves the grid
    /// unchanged.
    /// </summary>
    public void OnRecvTopRankingClasses(object req, ApiClient client)
    {
        Overlay.instance.DeactivateLoadingIndicatorReq(req);

        // The cast expects this callback to be registered only for PktRankingTopClasses requests;
        // any other packet type throws InvalidCastException.
        PktRankingTopClasses recvPacket = (PktRankingTopClasses)req;

        if (recvPacket.response.success == false)
        {
            GLog.Debug.LogError(recvPacket.response.err);
            return;
        }

        if (recvPacket.response.RankingData == null)
        {
            return;
        }

        RefreshTopRankList(recvPacket.response.RankingData);
    }

    /// <summary>
    /// Merges entries into the grid by class: a card with the same class is updated in place,
    /// otherwise a new card is cloned. Cards for classes absent from the new list stay, and entries
    /// with class 0 are skipped.
    /// </summary>
    public void RefreshTopRankList(List<RankingCharacterData> rankingDataList)
    {
        _scrollTopRankList.SetActive(true);
        _scrollCharRankList.SetActive(false);

        // Alphabetic sorting orders cards by GameObject name, which is why new cards are named by
        // table sort index below.
        _topRankGrid.sorting = UIGrid.Sorting.Alphabetic;

        bool isExistItem = false;
        Transform targetObj = null;
        TopRankItemData itemData = null;
        RankingCharacterData rankData = null;

        for (int i = 0; i < rankingDataList.Count; i++)
        {
            if (rankingDataList[i].Class == 0)
            {
                continue;
            }

            isExistItem = false;
            rankData = rankingDataList[i];

            // Linear search over the cards; each carries a TopRankItemData added when it was
            // cloned.
            for (int j = 0; j < _topRankGrid.transform.childCount; j++)
            {
                targetObj = _topRankGrid.transform.GetChild(j);
                itemData = targetObj.gameObject.GetComponent<TopRankItemData>();

                if (itemData.Class == rankData.Class)
                {
                    isExistItem = true;
                    itemData.SetInfo(targetObj.gameObject, rankData, this);
                    break;
                }
            }

            if (isExistItem == false)
            {
                GameObject go = NGUITools.AddChild(_topRankGrid.gameObject, _topRankItemPrefab);
                itemData = go.AddComponent<TopRankItemData>();
                itemData.SetInfo(go, rankData, this);
                // The name falls back to the entry's position i when CharacterTable has no data
                // for the class.
                int index = i;
                var table = TableManager.instance.GetTable<CharacterTable>().GetCharacterCreateData((CharacterClassType)rankData.Class);
                if (table != null)
                {
                    index = table.sortIndex;
                }
                // Zero-padding to three digits keeps alphabetic order equal to numeric order: sort
                // indexes 7 and 12 become "007" and "012" and sort correctly, whereas "7" and "12"
                // would put 12 first.
                go.name = string.Format("{0:000}", index);
            }
        }

        // Lays the cards out in the order GetChildList returns after adding or updating them.
        _topRankGrid.ResetPosition(_topRankGrid.GetChildList());
    }

    //해당 클래스의 랭킹 리스트
    public void OnClickList(int characterDataClass)
    {
        // Remembered so RefreshClassRankList can title the banner; the class id is sent to the
        // server as a string.
        _lastClass = characterDataClass;
        MetaNetworkManager.SendRankingTopClass(OnRecvTopRankingClass, characterDataClass.ToString());
    }

    /// <summary>
    /// Same pattern as the per-class reply: indicator off, failure logged, null list ignored;
    /// otherwise the player's own entry, which may be null, and the list go to
    /// RefreshClassRankList.
    /// </summary>
    public void OnRecvTopRankingClass(object req, ApiClient client)
    {
        Overlay.instance.DeactivateLoadingIndicatorReq(req);

        PktRankingTopClass recvPacket = (PktRankingTopClass)req;

        if (recvPacket.response.success == false)
        {
            GLog.Debug.LogError(recvPacket.response.err);
            return;
        }

        if (recvPacket.response.RankingData == null)
        {
            return;
        }

        RefreshClassRankList(recvPacket.response.MyRankingData, recvPacket.response.RankingData);
    }

    /// <summary>
    /// Switches from the grid to the class list, titles the banner from _lastClass, fills the
    /// player's point and rank or dashes when the player has no entry, rebuilds the list and shows
    /// the first entry in the detail panel. With an empty list the detail panel keeps its previous
    /// values.
    /// </summary>
    public void RefreshClassRankList(RankingCharacterData myRankingData, List<RankingCharacterData> rankingDataList)
    {
        _scrollTopRankList.SetActive(false);
        _scrollCharRankList.SetActive(true);

        // _lastClass must map to a CharacterTable entry; a missing entry makes the className
        // access throw.
        string className = TableManager.instance.GetTable<CharacterTable>().GetCharacterCreateData((CharacterClassType)_lastClass).className;

        UILabelExtensions.SetTextByLocalizedString(_topClassLabel, "GameUI_WindowRanking_TopPlayer", TableManager.instance.GetStringData(className));
        // Sprite name is "img_char_" plus the table class name, so the atlas needs one banner
        // sprite per class under that pattern.
        _topClassSprite.spriteName = string.Format("img_char_{0}", className);

        if (myRankingData == null)
        {
            UILabelExtensions.SetTextByLocalizedString(_myTotalAtkLabel, "GameUI_WindowRanking_Point", "-");
            UILabelExtensions.SetTextByLocalizedString(_myTotalDefLabel, "GameUI_WindowRanking_Rank", "-");
        }
        else
        {
            // Same combined point as the rows; e.g. 30000 and 5000 give 3 × 5000 = 15000.
            UILabelExtensions.SetTextByLocalizedString(_myTotalAtkLabel, "GameUI_WindowRanking_Point", (int)(myRankingData.OffensivePoint * 0.0001f * myRankingData.DefensivePoint));
            UILabelExtensions.SetTextByLocalizedString(_myTotalDefLabel, "GameUI_WindowRanking_Rank", myRankingData.Ranking);
        }

        SetListView(rankingDataList);

        if (rankingDataList.Count > 0)
        {
            RefreshSelectedInfo(rankingDataList[0]);
        }
    }

    /// <summary>
    /// Invoked by name from a row's button with that row's data; stores its index for highlighting
    /// and fills the detail panel.
    /// </summary>
    public void OnClickCharListItem(RankingCharacterData selectedRankingData, RankingListData listData)
    {
        _selectedIndex = listData.index;
        RefreshSelectedInfo(selectedRankingData);
    }

    /// <summary>
    /// Stores the user id and character key later sent by OnClickCharDetail, then shows level and
    /// the raw offensive and defensive points, which here are not combined as in the list.
    /// </summary>
    void RefreshSelectedInfo(RankingCharacterData selectedRankingData)
    {
        _selectedUserId = selectedRankingData.UserID;
        _selectedCharacterKeyType = (CharacterKeyType)selectedRankingData.CharacterGUID;

        _selectedLevelLabel.text = selectedRankingData.Level.ToString();
        UILabelExtensions.SetTextByLocalizedString(_selectedTotalAtkLabel, "GameUI_WindowRanking_Point", selectedRankingData.OffensivePoint);
        UILabelExtensions.SetTextByLocalizedString(_selectedTotalDefLabel, "GameUI_WindowRanking_Point", selectedRankingData.DefensivePoint);
    }

    /// <summary>
    /// Requests the selected character's full data with the id and key stored by
    /// RefreshSelectedInfo; the reply goes to OnRecvCharDetail.
    /// </summary>
    public void OnClickCharDetail()
    {
        var pkt = new PktCharacterSearchDistributed(_selectedUserId, (string)_selectedCharacterKeyType);
        ApiClient.instance.SendPacket(pkt, OnRecvCharDetail, true);
    }

    /// <summary>
    /// On success with at least one entry, builds an actor from the first entry, adds it to team 0,
    /// idles it, opens the user info window on it, hides other users, focuses the 3D camera on it
    /// and hides this window. The actor stays until OnCloseUserInfoWindow removes it.
    /// </summary>
    public void OnRecvCharDetail(object req, ApiClient client)
    {
        MetaNetworkManager.Log(client.debugLogString);
        Overlay.instance.DeactivateLoadingIndicatorReq(req);
        var pkt = req as PktCharacterSearchDistributed;

        if (!pkt.response.success)
        {
            GLog.Debug.LogError(pkt.response.err);
            return;
        }
        else if (pkt.response.NeighborDataList.Count == 0)
        {
            return;
        }

        //캐릭터 생성
        _detailCharacter = StaticFunction.CreateActorByNeighborData(pkt.response.NeighborDataList[0], true);
        PlayerActor actor = _detailCharacter;
        GameManager.instance.currentGameModeController.teamManager.AddActor(0, actor);

        //유저 데이터 정보 윈도우 오픈
        actor.transform.gameObject.SetActive(true);
        // The AI is set and then deactivated so the actor stands still in the info view.
        actor.actorAi.SetAI(actor, "AI_Village");
        actor.actorAi.DeactiveAI(true);

        actor.actorController.SetAnimation(ActionKind.IDLE, 0, 0, 0, 0, null, null, true, true);
        WindowUserInfo userInfoWindow = WindowManager.instance.GetWindow<WindowUserInfo>();
        // Closing the user info window runs OnCloseUserInfoWindow, which restores this window and
        // removes the actor.
        userInfoWindow.OnBackOvrrideHandler = OnCloseUserInfoWindow;
        userInfoWindow.SetUserInfo(actor.actorController);
        userInfoWindow.gameObject.SetActive(true);

        (GameManager.instance.currentGameModeController as VillageModeController).HideOtherUser(true, actor.actorController, true);

        CameraController.camera3d.SetUserInfoOn(actor.actorController);
        VillageHud.instance.Hide3dCamera(false);
        VillageHud.instance.ShowUI(false);

        // Deactivating also runs OnDisable, so orientation events stop until the window is shown
        // again.
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Fills the player's panel, rebuilds the list and shows the first entry's record, or dashes
    /// for an empty list. On failure or a null list the panel keeps the dashes ShowPvpRanking set.
    /// </summary>
    public void OnRecvPvpRankingTop100(object req, ApiClient client)
    {
        Overlay.instance.DeactivateLoadingIndicatorReq(req);

        PktPvpRankingTop100 recvPacket = (PktPvpRankingTop100)req;

        if (recvPacket.response.success == false)
        {
            GLog.Debug.LogError(recvPacket.response.err);
            return;
        }

        if (recvPacket.response.RankingData == null)
        {
            return;
        }

        RefreshPvpMyRanking(recvPacket.response.MyRankingData);
        SetPvpListView(recvPacket.response.RankingData);
        if(recvPacket.response.RankingData.Count > 0)
        {
            RefreshSelectedPvpInfo(recvPacket.response.RankingData[0]);
        }
        else
        {
            RefreshSelectedPvpInfo(null);
        }
    }

    /// <summary>
    /// null means the player has no ranking entry and every field shows a dash; otherwise rank,
    /// tier icon, battle points, record and win rate are filled.
    /// </summary>
    public void RefreshPvpMyRanking(PvpPlayerRankingData myRankingDataList)
    {
        if(myRankingDataList == null)
        {
            UILabelExtensions.SetTextByLocalizedString(_myPvpRankingLabel, "GameUI_WindowColosseum_PvpRanking", "-");
            _myPvpIconTierSprite.spriteName = "Tier_Unlank_01";
            UILabelExtensions.SetTextByLocalizedString(_myPvpRankingPointLabel, "GameUI_WindowColosseum_RankPoint", "-");
            UILabelExtensions.SetTextByLocalizedString(_myPvpScoreLabel, "GameUI_WindowColosseum_Score", "-", "-", "-");
            UILabelExtensions.SetText(_myPvpWinningRateLabel, "-%");
            return;
        }

        UILabelExtensions.SetTextByLocalizedString(_myPvpRankingLabel, "GameUI_WindowColosseum_PvpRanking", myRankingDataList.Ranking);
        PvpRankData data = TableManager.instance.GetTable<PvpRankTable>().GetPvpRankData(ColosseumManager.Instance.selectedColossumID, myRankingDataList.Grade);

        if (data != null)
        {
            _myPvpIconTierSprite.spriteName = data.TierIcon;
        }
        else
        {
            _myPvpIconTierSprite.spriteName = "Tier_Unlank_01";
        }

        UILabelExtensions.SetTextByLocalizedString(_myPvpRankingPointLabel, "GameUI_WindowColosseum_RankPoint", myRankingDataList.BattlePoint);
        // Record arguments are battles, wins and losses, with losses derived as battles minus
        // wins; e.g. 10 battles and 6 wins give 10, 6, 4.
        UILabelExtensions.SetTextByLocalizedString(_myPvpScoreLabel, "GameUI_WindowColosseum_Score",
                                                    myRankingDataList.PlayerData.BattleCount,
                                                    myRankingDataList.PlayerData.WinCount,
                                                    myRankingDataList.PlayerData.BattleCount - myRankingDataList.PlayerData.WinCount);

        // Zero battles shows "-%" instead of dividing by zero.
        if (myRankingDataList.PlayerData.BattleCount == 0)
        {
            UILabelExtensions.SetText(_myPvpWinningRateLabel, "-%");
        }
        else
        {
            // Float division times 100 with one decimal: 7 wins out of 9 gives 77.777…, shown as
            // "77.8%".
            UILabelExtensions.SetText(_myPvpWinningRateLabel, "{0:0.0}%", (float)myRankingDataList.PlayerData.WinCount / myRankingDataList.PlayerData.BattleCount * 100);
        }
    }

    /// <summary>
    /// Invoked by name from a PVP row; writes the row index into _selectedIndex, the field PVP rows
    /// read for their highlight, and shows that entry's record.
    /// </summary>
    public void OnClickCharPvpListItem(PvpPlayerRankingData selectedRankingData, RankingPvpListData listData)
    {
        _selectedIndex = listData.index;
        RefreshSelectedPvpInfo(selectedRankingData);
    }

    /// <summary>
    /// Same record and win-rate logic as RefreshPvpMyRanking for the selected row, then class icons
    /// from its CharacterData. A null entry sets dashes and returns before the icons are touched,
    /// so they keep their previous sprites.
    /// </summary>
    void RefreshSelectedPvpInfo(PvpPlayerRankingData selectedRankingData)
    {
        if(selectedRankingData == null)
        {
            UILabelExtensions.SetTextByLocalizedString(_selectedPvpScoreLabel, "GameUI_WindowColosseum_Score", "-", "-", "-");
            UILabelExtensions.SetText(_selectedPvpWinningRateLabel, "-%");
            return;
        }

        UILabelExtensions.SetTextByLocalizedString(_selectedPvpScoreLabel, "GameUI_WindowColosseum_Score", 
                                                    selectedRankingData.PlayerData.BattleCount,
                                                    selectedRankingData.PlayerData.WinCount,
                                                    selectedRankingData.PlayerData.BattleCount - selectedRankingData.PlayerData.WinCount);

        if (selectedRankingData.PlayerData.BattleCount == 0)
        {
            UILabelExtensions.SetText(_selectedPvpWinningRateLabel, "-%");
        }
        else
        {
            UILabelExtensions.SetText(_selectedPvpWinningRateLabel, "{0:0.0}%", (float)selectedRankingData.PlayerData.WinCount / selectedRankingData.PlayerData.BattleCount * 100);
        }

        // At most three class icons are set; further entries are ignored. Icons whose slot has no
        // entry are cleared.
        _selectedPvpClassIconSprite1.spriteName = string.Empty;
        _selectedPvpClassIconSprite2.spriteName = string.Empty;
        _selectedPvpClassIconSprite3.spriteName = string.Empty;
        for (int i = 0; i < selectedRankingData.CharacterData.Count; i++)
        {
            // Each CharacterData value is a class id; a class missing from CharacterTable throws
            // on the className access.
            CharacterClassType type = (CharacterClassType)selectedRankingData.CharacterData[i];
            string className = TableManager.instance.GetTable<CharacterTable>().GetCharacterCreateData(type).className;

            switch (i)
            {
                case 0:
                    _selectedPvpClassIconSprite1.spriteName = string.Format("symbol_{0}", className);
                    break;
                case 1:
                    _selectedPvpClassIconSprite2.spriteName = string.Format("symbol_{0}", className);
                    break;
                case 2:
                    _selectedPvpClassIconSprite3.spriteName = string.Format("symbol_{0}", className);
                    break;
            }
        }
    }

    #endregion //Function 서버 요청

    /// <summary>
    /// Called through the check-box group's UpdateState; index 0 opens character ranking, 1 opens
    /// PVP ranking, any other index does nothing.
    /// </summary>
    public void ChangeCategory()
    {
        switch (categoryGroup.GetSelectCheckBoxIndex())
        {
            case 0: 
                ShowCharacterRanking();
                break;
            case 1: 
                ShowPvpRanking();
                break;
        }
    }

    /// <summary>
    /// 유저 정보창 나갈 때 꼭 호출
    /// </summary>
    private void OnCloseUserInfoWindow()
    {
        // Undoes OnRecvCharDetail: shows this window again, which resubscribes to orientation
        // events, calls Hide3dCamera(true) against the false passed when opening, then hides and
        // removes the detail actor and clears the field. _detailCharacter must be set, so this
        // must follow a successful OnRecvCharDetail.
        this.gameObject.SetActive(true);
        VillageHud.instance.Hide3dCamera(true);

        _detailCharacter.transform.gameObject.SetActive(false);
        GameManager.instance.currentGameModeController.teamManager.RemoveActor(_detailCharacter);
        _detailCharacter = null;
    }

    //메인메뉴 업데이트
    private void UpdateNevigator()
    {
        // Asks the main menu button group, when one is open, to refresh its navigator icon.
        MainMenuButtonGroup windowMainMenu = WindowManager.instance.PeekWindow<MainMenuButtonGroup>();
        if (windowMainMenu != null)
        {
            windowMainMenu.UpdateNavigatorIcon();
        }
    }

    #region 가로세로UI변경

    /// <summary>
    /// Lays out the background, title, window and info panels for landscape or portrait, passing
    /// positions through CalcPosScreenRatio; runs on enable and on every orientation change while
    /// enabled.
    /// </summary>
    public void OnOrientationChanged()
    {
        if (RotationManager.Instance.isLandscape)
        {
            // Landscape stretches the background to the UI root size and hides the portrait
            // overlay; the detail panel sits left of the window at x -579.
            _backGroundTexture.width = RotationManager.Instance.uirootWidth;
            _backGroundTexture.height = RotationManager.Instance.uirootHeight;
            _titleBoxObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-405, 327);

            _backGroundTexture.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0, 0);
            _backGroundTexture.transform.Find("BackGroundPortrait").gameObject.SetActive(false);
            _windowObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(183, 0);
            _selectedInfoRootObject.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-579, 0);
            _pvpInfoRootObject.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0, 0);
            _windowBackGroundSprite.height = 600;
        }
        else
        {
            // Portrait fixes the main background at 1280 × 720, shifts it up and shows the
            // portrait overlay stretched to the UI root width; both info panels move above the
            // window at y 560.
            _backGroundTexture.width = 1280;
            _backGroundTexture.height = 720;
            _titleBoxObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-112, 605);

            _backGroundTexture.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0, 278);
            _backGroundTexture.transform.Find("BackGroundPortrait").gameObject.SetActive(true);
            _backGroundTexture.transform.Find("BackGroundPortrait").GetComponent<UITexture>().width = RotationManager.Instance.uirootWidth;
            _windowObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0, -195);
            _selectedInfoRootObject.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0, 560);
            _pvpInfoRootObject.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(579, 560);
            // Window background height is 600 in both layouts.
            _windowBackGroundSprite.height = 600;
        }
    }

    #endregion
}
