/*
 * Runs the package section of the cash shop. Package records arrive from the server through
 * RecvPackageShopInfo, which gives each one a sale state (on sale, sold out, or locked behind a
 * prerequisite package) and stores them in a static cache, a ShopId dictionary and a live
 * singleton UI. The category tabs filter the cache by packageType. RefreshPackageItem builds
 * banners for entries that are not locked and fall inside their time window, and selecting a
 * banner fills the right panel through SelectPackageUI and UpdatePackageInfo. BuyPackageItem pays
 * with in-game cash or through PaymentKitManager, and both paths call RecvBuyPackageItem, which
 * updates counts, recomputes sale states and redraws the selection. Static callbacks touch the UI
 * only while the singleton exists.
 */
using UnityEngine;
using System.Collections.Generic;

public class PackageShop : MonoBehaviour
{
    //UI obj
    GameObject _packageItemPrefab = null;
    UIGrid _packageInfoBoxGrid = null;
    GameObject _packageInfoItemPrefab = null;
    UIScrollView _packageInfoScrollView = null;

    /// <summary>
    /// Right-panel objects; UpdatePackageInfo hides _packageInfoObj while it rebuilds the rows,
    /// then shows it again.
    /// </summary>
    GameObject _packageInfoObj = null;
    GameObject _packageInfoCashObj = null;
    UILabel _packageInfoCashLabel = null;
    UILabel _packageInfoEmptyLabel = null;

    /// <summary>
    /// Shared by every instance and by the static server callbacks. It is null until the first
    /// SetPackageShopData call, and GetPackageShopList, SelectPackageUI and
    /// DeleteTimeOverPackageData read it without a null check. Expired entries are removed from it
    /// by DeleteTimeOverPackageData and by BuyPackageItem, but not from _dictPackShopData.
    /// </summary>
    public static List<PackageShopTable> s_lastPackageShopTable = null;

    /// <summary>
    /// Package shown in the right panel. CheckTime and BuyPackageItem read it, and
    /// RecvBuyPackageItem writes the new purchase count into it when its ShopId matches the
    /// response.
    /// </summary>
    PackageShopTable selectPackage = null;

    /// <summary>
    /// RecvPackageShopInfo resets this to None after it applies a reserved GroupType string.
    /// </summary>
    static private PACKAGE_TYPE _reservedPageType = PACKAGE_TYPE.None;
    public static PACKAGE_TYPE ReservedPageIndex
    {
        get { return PackageShop._reservedPageType; }
        set { PackageShop._reservedPageType = value; }
    }

	/// <summary>
	/// GroupType to preselect when shop data arrives; while it is not empty, RecvPackageShopInfo
	/// opens that package instead of the first tab.
	/// </summary>
	static private string _reservedPageTypeString = string.Empty;
	public static string ReservedPageTypeString
	{
		get { return PackageShop._reservedPageTypeString; }
		set { PackageShop._reservedPageTypeString = value; }
	}

    /// <summary>
    /// Passed to SelectPageIndex; when true, a reserved package that has reached its limit is
    /// swapped for a random package that can still be bought.
    /// </summary>
    static private bool _isRandomPackageShow = false;
    public static bool isRandomPackageShow
    {
        get { return PackageShop._isRandomPackageShow; }
        set { PackageShop._isRandomPackageShow = value; }
    }
    /// <summary>
    /// All returns the cache object itself, so changes made through the result change the cache,
    /// and the result is null before any data arrives. Any other type returns a new list with the
    /// matching entries in cache order; for example, a cache of [A Login, B Levelup, C Login] asked
    /// for LoginPackage gives [A, C]. This path throws if the cache is still null.
    /// </summary>
    private List<PackageShopTable> GetPackageShopList(PACKAGE_TYPE type)
    {
        List<PackageShopTable> ret = null;
        if (type == PACKAGE_TYPE.All)
        {
            ret = s_lastPackageShopTable;
        }
        else
        {
            ret = new List<PackageShopTable>();
            for (int i = 0; i < PackageShop.s_lastPackageShopTable.Count; i++)
            {
                if (PackageShop.s_lastPackageShopTable[i].packageType == type)
                {
                    ret.Add(PackageShop.s_lastPackageShopTable[i]);
                }
            }
        }
        return ret;
    }

    /// <summary>
    /// Lets the static server callbacks reach the live shop; it is null before Awake and after that
    /// instance is destroyed.
    /// </summary>
    public static PackageShop instance
    {
        get { return s_instance; }
    }

    private static PackageShop s_instance;

    //UI obj
    UIScrollView _bannerListScrollView = null;
    UIGrid _bannerListGrid = null;
    UI_CheckBoxGroup _categoryCheckBoxGroup = null;
    GameObject _rightBoxObj;

    GameObject _endMsgObj;

    //UI Select Package items
    UITexture _packageTexture = null;
    UIButton _buyPriceBtn = null;
    UILabel _buylimitLabel = null;
    UILabel _buyPriceLabel = null;
    UISprite _buyIconSprite = null;

    //Dragable obj
    GameObject _windowObj;
    UISprite _backGroundSprite;
    UISprite _packageListBoxBGSprite;
    Transform _packageListBoxTransform;
    Transform _caluseBoxTransform;
    UIGrid _categoryBoxGrid;
    Transform _titleBoxTransform;
    Transform _closeBtnTransform;

    #region MonoBehaviour Messages

    /// <summary>
    /// Resolves every child by a fixed hierarchy path. If a path is missing, Transform.Find returns
    /// null and the chained GetComponent or gameObject access throws, so renaming the prefab's
    /// children requires changing these strings.
    /// </summary>
    void Awake()
    {
        s_instance = this;

        if (_packageItemPrefab == null)
            _packageItemPrefab = jRes.LoadData<GameObject>("UI/M4_UI/ScrollViewItem/PackageTitleItem");

        if (_bannerListGrid == null)
            _bannerListGrid = transform.Find("Window/PackageList/Scroll View/Grid").GetComponent<UIGrid>();
        if (_bannerListScrollView == null)
            _bannerListScrollView = transform.Find("Window/PackageList/Scroll View").GetComponent<UIScrollView>();
        if (_categoryCheckBoxGroup == null)
            _categoryCheckBoxGroup = transform.Find("Window/CategoryBox").GetComponent<UI_CheckBoxGroup>();
        if (_rightBoxObj == null)
            _rightBoxObj = transform.Find("Window/RightBox").gameObject;

        if (_endMsgObj == null)
            _endMsgObj = transform.Find("Window/RightBox/EndMsg").gameObject;

        if (_packageTexture == null)
            _packageTexture = transform.Find("Window/RightBox/TitleImg").GetComponent<UITexture>();
        if (_buyPriceBtn == null)
            _buyPriceBtn = transform.Find("Window/RightBox/ButtonBuy").GetComponent<UIButton>();
        if (_buylimitLabel == null)
            _buylimitLabel = transform.Find("Window/RightBox/LimitLabel").GetComponent<UILabel>();
        if (_buyPriceLabel == null)
            _buyPriceLabel = transform.Find("Window/RightBox/ButtonBuy/Label").GetComponent<UILabel>();
        if (_buyIconSprite == null)
            _buyIconSprite = transform.Find("Window/RightBox/ButtonBuy/Sprite").GetComponent<UISprite>();

        //RightBox Info
        if (_packageInfoBoxGrid == null)
        {
            // Right-panel scroll grid and row prefab that UpdatePackageInfo fills once for each
            // non-cash item in the package.
            _packageInfoBoxGrid = transform.Find("Window/RightBox/InfoBox/Scroll View/Grid").GetComponent<UIGrid>();
        }
        if (_packageInfoScrollView == null)
        {
            _packageInfoScrollView = transform.Find("Window/RightBox/InfoBox/Scroll View").GetComponent<UIScrollView>();
        }
        if (_packageInfoItemPrefab == null)
        {
            _packageInfoItemPrefab = jRes.LoadData<GameObject>("UI/M4_UI/ScrollViewItem/PackageItemView");
        }

        if (_packageInfoObj == null)
            _packageInfoObj = transform.Find("Window/RightBox/InfoBox").gameObject;
        if (_packageInfoCashObj == null)
            _packageInfoCashObj = transform.Find("Window/RightBox/InfoBox/BuyDia").gameObject;
        if (_packageInfoCashLabel == null)
            _packageInfoCashLabel = transform.Find("Window/RightBox/InfoBox/BuyDia/Label").GetComponent<UILabel>();
        if (_packageInfoEmptyLabel == null)
            _packageInfoEmptyLabel = transform.Find("Window/RightBox/InfoBox/Scroll View/EmptyLabel").GetComponent<UILabel>();

        // These layout references are always assigned and are used only by OnOrientationChanged.
        _windowObj = transform.Find("Window").gameObject;
        _backGroundSprite = transform.Find("Window/BackGround").GetComponent<UISprite>();
        _packageListBoxBGSprite = transform.Find("Window/PackageList/DragBox").GetComponent<UISprite>();
        _packageListBoxTransform = transform.Find("Window/PackageList");
        _caluseBoxTransform = transform.Find("Window/CaluseBox");

        _categoryBoxGrid = transform.Find("Window/CategoryBox").GetComponent<UIGrid>();
        _titleBoxTransform = transform.Find("Window/TitleBox");
        _closeBtnTransform = transform.Find("Window/BtnClose");
    }

    void Start()
    {
    }

    /// <summary>
    /// Set by RecvPackageShopInfo so the info grid is laid out again on the next Update; it is
    /// cleared once done, so this runs once per request.
    /// </summary>
    public bool gridReposition = false;
    void Update()
    {
        if (gridReposition)
        {
            // The grid is repositioned before the scroll view is reset so the view measures the
            // new children; SetDragAmount(0, 0) then scrolls back to the start.
            _packageInfoBoxGrid.Reposition();
            _packageInfoScrollView.ResetPosition();
            _packageInfoScrollView.SetDragAmount(0f, 0f, false);

            gridReposition = false;
        }
    }

    /// <summary>
    /// The current orientation is applied at once, because the orientation may have changed while
    /// the shop was disabled and no event was received then.
    /// </summary>
    void OnEnable()
    {
        RotationManager.Instance.OnOrientationChanged += OnOrientationChanged;
        OnOrientationChanged();
    }

    void OnDisable()
    {
        // Unsubscribing keeps RotationManager from calling into a disabled or destroyed shop.
        RotationManager.Instance.OnOrientationChanged -= OnOrientationChanged;
    }

    void OnDestroy()
    {
        // The static reference is cleared only when it still points at this object, so a newer
        // instance registered in its own Awake is not lost.
        if (s_instance == this)
            s_instance = null;
    }
    #endregion

    /// <summary>
    /// Stores the random flag and selects the first category. It rebuilds from the cache only when
    /// needToUpdatePackageShop is still true and data exists. UpdatePackageShop clears that flag
    /// and nothing here sets it back, so later calls only reset the tab and the flag.
    /// </summary>
    public void Init(bool isRandomShow = false)
    {
        PackageShop._isRandomPackageShow = isRandomShow;

        // 카테고리에서 선택된 장비 보여주기	
        _categoryCheckBoxGroup.SetCheckBoxState(0);

        if (needToUpdatePackageShop == true && PackageShop.s_lastPackageShopTable != null)
        {
            UpdatePackageShop(PackageShop.s_lastPackageShopTable);
        }
    }

    public void InitTab()
    {
        Init();
    }

    /// <summary>
    /// Returns the first cached record whose GroupType equals the string, or null when none matches
    /// or nothing has been received yet.
    /// </summary>
    public PackageShopTable GetPackageTypeToIndex(string type)
    {
        if (s_lastPackageShopTable != null)
        {
            for (int i = 0; i < s_lastPackageShopTable.Count; i++)
            {
                if (s_lastPackageShopTable[i].GroupType == type)
                {
                    return s_lastPackageShopTable[i];
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Starts true and is cleared by the first UpdatePackageShop call.
    /// </summary>
    public bool needToUpdatePackageShop = true;
    /// <summary>
    /// Shows the package section of WindowCashShop and builds banners from the given list.
    /// SelectGridItem(0) then picks the first cache entry of the current tab, not the first entry
    /// of the list passed in.
    /// </summary>
    public void UpdatePackageShop(List<PackageShopTable> packageShopList)
    {
        needToUpdatePackageShop = false;

        WindowManager.instance.GetWindow<WindowCashShop>().ShowShopObj(ShopTableType.PackageConfig);
        RefreshPackageItem(packageShopList);
        SelectGridItem(0);
    }

    /// <summary>
    /// Fills the right panel for one record; it does nothing when the cache is empty. A Buylimit of
    /// 0 shows "∞" with the _1 text key. Otherwise the label shows bought and limit values: with
    /// limit 3, 2 bought stays white, and 3 bought turns red, disables the buy button and shows
    /// _endMsgObj.
    /// </summary>
    private void SelectPackageUI(PackageShopTable packageShopTable)
    {
        if (s_lastPackageShopTable.Count == 0) return;

        if (packageShopTable.Buylimit == 0)
        {
            _buylimitLabel.color = Color.white;
            _buylimitLabel.SetTextByLocalizedString("GameUI_Popup_YesNo_CountCharge_1", new object[] { "∞" });
        }
        else
        {
            if (packageShopTable.Buylimit > packageShopTable.BuyProductCnt)
            {
                _buylimitLabel.color = Color.white;
                _buylimitLabel.SetTextByLocalizedString("GameUI_Popup_YesNo_CountCharge", new object[] { packageShopTable.BuyProductCnt, packageShopTable.Buylimit });
            }
            else
            {
                _buylimitLabel.color = Color.red;
                _buylimitLabel.SetTextByLocalizedString("GameUI_Popup_YesNo_CountCharge", new object[] { packageShopTable.BuyProductCnt, packageShopTable.Buylimit });
            }
        }

        // N0 adds thousands separators from the current culture and no decimals; 12000 becomes
        // "12,000" under a comma-grouping culture.
        _buyPriceLabel.text = string.Format("{0:N0}", packageShopTable.BuyPrice);
        // IllustName is the large picture for the panel; banners use BannerName from the same
        // folder.
        _packageTexture.mainTexture = jRes.LoadData_UI<Texture>("Textures/M4_Textures/UITextures/EventImg/" + packageShopTable.IllustName);

        // Buylimit 0 means unlimited, so only a positive limit disables the button and shows the
        // end message.
        _buyPriceBtn.isEnabled = (packageShopTable.Buylimit > 0 && packageShopTable.BuyProductCnt >= packageShopTable.Buylimit) ? false : true;

        // A money type other than the three below leaves the sprite name empty.
        string iconName = string.Empty;
        switch (packageShopTable.MoneyType)
        {
            case MoneyType.Cash:
                iconName = "icon_dia";
                break;
            case MoneyType.Jpy:
                iconName = "icon_yen";
                break;
            case MoneyType.Usd:
                iconName = "icon_usd";
                break;
        }
        _buyIconSprite.spriteName = iconName;

        // The contents are rebuilt before the end message is toggled; the message uses the same
        // sold-out test as the buy button.
        UpdatePackageInfo(packageShopTable);

        _endMsgObj.SetActive(packageShopTable.Buylimit > 0 && packageShopTable.BuyProductCnt >= packageShopTable.Buylimit);
    }

    /// <summary>
    /// Clears the banners first, so a null list leaves the list empty and hides the right panel.
    /// Each banner is named with its ShopId string, which is how OnSelectGridItem and
    /// SelectGridItem find the banner to highlight. Right-panel visibility follows the Count of the
    /// list passed in, not how many banners passed the filters.
    /// </summary>
    public void RefreshPackageItem(List<PackageShopTable> packageShopList)
    {
        _bannerListGrid.DeleteAllChild();

        if (packageShopList == null)
        {
            _rightBoxObj.SetActive(false);
            return;
        }

        int i = 0;

        for (int idx = 0; idx < packageShopList.Count; ++idx)
        {
            PackageShopTable item = packageShopList[idx];

            //상품정보가 null이거나 구매불가능 상품은 노출 시키지 않는다.
            if (item == null || item.saleType == PACKAGE_SALETYPE.LOCK) continue;

            // DateTime.Parse uses the current culture and throws FormatException on text it cannot
            // read. A package is shown only when server time is within the window, including the
            // exact OpenTime and CloseTime ticks.
            System.DateTime curServerTime = TimerManager.instance.GetServerTime();
            System.DateTime OpenTime = System.DateTime.Parse(item.OpenTime);
            System.DateTime CloseTime = System.DateTime.Parse(item.CloseTime);

            //시간검사
            if (curServerTime.Ticks >= OpenTime.Ticks && curServerTime.Ticks <= CloseTime.Ticks)
            {
                GameObject obj = NGUITools.AddChild(_bannerListGrid.gameObject, _packageItemPrefab);
                obj.name = item.ShopId.ToString();

                obj.transform.Find("Img").GetComponent<UITexture>().mainTexture = jRes.LoadData_UI<Texture>("Textures/M4_Textures/UITextures/EventImg/" + item.BannerName);
                UIButton btn = obj.transform.Find("Img").GetComponent<UIButton>();

                // Clearing first leaves exactly one handler on the button.
                btn.onClick.Clear();
                // NGUI's EventDelegate finds the method by this name string, so renaming
                // OnSelectGridItem breaks the click without a compile error. parameters[0] binds
                // the record to its single parameter.
                EventDelegate d = new EventDelegate(this, "OnSelectGridItem");
                d.parameters[0] = new EventDelegate.Parameter(item);
                btn.onClick.Add(d);

                ++i;
            }
        }

        // Banners are laid out and the list is scrolled back to the start after all children are
        // added.
        _bannerListGrid.Reposition();
        _bannerListScrollView.SetDragAmount(0f, 0f, false);

        _rightBoxObj.SetActive(packageShopList.Count > 0);
    }

    /// <summary>
    /// Converts the tab index to a PACKAGE_TYPE by adding one; tab 2 becomes (PACKAGE_TYPE)3. The
    /// else branch runs only when GetPackageShopList returns null, which happens for All while no
    /// data has arrived.
    /// </summary>
    public void OnChangeCheckBox()
    {
        int selectIndex = _categoryCheckBoxGroup.GetSelectCheckBoxIndex();

        PACKAGE_TYPE type = (PACKAGE_TYPE)(selectIndex + 1);

        List<PackageShopTable> ret = GetPackageShopList(type);

        if (ret != null)
        {
            RefreshPackageItem(ret);
            SelectGridItem(0);
        }
        else
        {
            _rightBoxObj.SetActive(false);

            _bannerListGrid.DeleteAllChild();
            _bannerListScrollView.SetDragAmount(0f, 0f, false);
        }
    }

    /// <summary>
    /// Handles banner clicks and is also called after data arrives or a purchase completes. It
    /// highlights only the banner whose name matches data.ShopId. When no banner matches, for
    /// example because the record is locked, outside its time window or in another tab, it falls
    /// back to the first entry of the current tab.
    /// </summary>
    public void OnSelectGridItem(PackageShopTable data)
    {
        if (_bannerListGrid.transform.childCount == 0)
            return;

        selectPackage = data;

        bool found = false;

        for (int i = 0; i < _bannerListGrid.transform.childCount; i++)
        {
            Transform t = _bannerListGrid.GetChild(i);
            t.Find("Img/Select").gameObject.SetActive(t.name == data.ShopId.ToString());
            if (t.name == data.ShopId.ToString())
            {
                found = true;
            }
        }

        if (found)
        {
            SelectPackageUI(data);
        }
        else
        {
            SelectGridItem(0);
        }
    }

    /// <summary>
    /// The index refers to the current tab's entries in the cache, not to banner children. An
    /// out-of-range index, such as 0 on an empty tab, returns with the selection and panel
    /// unchanged. If the chosen entry has no banner, nothing is highlighted but the panel still
    /// shows it.
    /// </summary>
    public void SelectGridItem(int index)
    {
        int selectedCategoryIndex = _categoryCheckBoxGroup.GetSelectCheckBoxIndex();

        PACKAGE_TYPE type = (PACKAGE_TYPE)(selectedCategoryIndex + 1);

        List<PackageShopTable> packageList = GetPackageShopList(type);
        // Debug.Assert only logs and execution continues, so a null list would throw on the Count
        // below.
        Debug.Assert(packageList != null);

        if (packageList.Count <= index)
        {
            // when child count is over, just return;
            return;
        }

        selectPackage = packageList[index];

        for (int i = 0; i < _bannerListGrid.transform.childCount; i++)
        {
            Transform t = _bannerListGrid.GetChild(i);
            t.Find("Img/Select").gameObject.SetActive(t.name == selectPackage.ShopId.ToString());
        }

        SelectPackageUI(selectPackage);
    }
    

    /// <summary>
    /// Removes expired entries, then selects the first record with the given GroupType. It only
    /// sets selectPackage; the caller redraws the UI.
    /// </summary>
    public void SelectPageIndex(string type, bool isRandomShow = false)
    {
		DeleteTimeOverPackageData();

		selectPackage = GetPackageTypeToIndex(type);

		if(selectPackage == null)
		{
			return;
		}

        // The replacement pool comes from the tab selected at this moment, excluding the reserved
        // package itself and every package with a positive limit already reached. If the pool is
        // empty, the sold-out package stays selected.
        if (isRandomShow && selectPackage.Buylimit > 0 && selectPackage.BuyProductCnt >= selectPackage.Buylimit)
        {
            List<PackageShopTable> selectList = new List<PackageShopTable>();

            PACKAGE_TYPE type2 = (PACKAGE_TYPE)(_categoryCheckBoxGroup.GetSelectCheckBoxIndex() + 1);
            List<PackageShopTable> ret = GetPackageShopList(type2);

            for (int i = 0; i < ret.Count; ++i)
            {
                if (selectPackage.ShopId == ret[i].ShopId) continue;
                PackageShopTable item = ret[i];
                if (item.Buylimit > 0 && item.BuyProductCnt >= item.Buylimit) continue;

                selectList.Add(ret[i]);
            }

            if (selectList.Count > 0)
            {
                // The integer overload of Random.Range excludes the upper bound, so with 3
                // candidates the index is 0, 1 or 2.
                int randomIndex = UnityEngine.Random.Range(0, selectList.Count);
                selectPackage = selectList[randomIndex];
            }
        }    
    }

    /// <summary>
    /// Adds one row for each Equip, Avatar or Etc item and sums CASH and BONUSCASH into the cash
    /// line instead; other item types are skipped. For example, CASH 100, CASH 50 and BONUSCASH 20
    /// give a reward text built from 150 and 20. When both sums are 0, the cash box is hidden.
    /// </summary>
    void UpdatePackageInfo(PackageShopTable data)
    {
        _packageInfoObj.SetActive(false);

        _packageInfoBoxGrid.DeleteAllChild();
        _packageInfoEmptyLabel.gameObject.SetActive(false);

        PackageShopTable packageTable = data;
        int cashCount = 0;
        int bonusCount = 0;

        for (int i = 0; i < packageTable.package.Count; ++i)
        {
            GameObject obj = null;
            switch (packageTable.package[i].ItemType)
            {
                case ItemType.Equip:
                    obj = NGUITools.AddChild(_packageInfoBoxGrid.gameObject, _packageInfoItemPrefab);
                    obj.GetComponent<UIPackageItem>().SetEquipItem(packageTable.package[i].ItemId, packageTable.package[i].ItemCount);
                    break;

                case ItemType.Avatar:
                    obj = NGUITools.AddChild(_packageInfoBoxGrid.gameObject, _packageInfoItemPrefab);
                    obj.GetComponent<UIPackageItem>().SetAvatarItem(packageTable.package[i].ItemId, packageTable.package[i].ItemCount);
                    break;

                case ItemType.Etc:
                    obj = NGUITools.AddChild(_packageInfoBoxGrid.gameObject, _packageInfoItemPrefab);
                    obj.GetComponent<UIPackageItem>().SetEtcItem(packageTable.package[i].ItemId, packageTable.package[i].ItemCount);
                    break;

                case ItemType.CASH:
                    cashCount += packageTable.package[i].ItemCount;
                    break;
                case ItemType.BONUSCASH:
                    bonusCount += packageTable.package[i].ItemCount;
                    break;
                default:
                    break;
            }
        }

        // The empty label is reused as an explanation for these two groups; it is hidden at the
        // top of each call so it does not carry over to other packages.
        if (packageTable.GroupType.CompareTo("LevelupPackage") == 0)
        {
            _packageInfoEmptyLabel.SetTextByLocalizedString("GameUI_WindowShop_LevelupPackageMsg");
            _packageInfoEmptyLabel.gameObject.SetActive(true);
        }
        else if (packageTable.GroupType.CompareTo("LoginPackage") == 0)
        {
            _packageInfoEmptyLabel.SetTextByLocalizedString("GameUI_WindowShop_LoginPackageMsg");
            _packageInfoEmptyLabel.gameObject.SetActive(true);
        }

        if (cashCount == 0 && bonusCount == 0)
        {
            _packageInfoCashObj.SetActive(false);
        }
        else
        {
            _packageInfoCashLabel.SetTextByLocalizedString("GameUI_WindowShop_Package_RewardDia", new object[] { cashCount, bonusCount });
            _packageInfoCashObj.SetActive(true);
        }

        // The panel is re-enabled before the grid is laid out and the scroll view reset, so they
        // work with the rows just added.
        _packageInfoObj.SetActive(true);
        _packageInfoBoxGrid.Reposition();
        _packageInfoScrollView.ResetPosition();
        _packageInfoScrollView.SetDragAmount(0f, 0f, false);
    }

    /// <summary>
    /// Maps ShopId to the same record objects held in the cache. It is rebuilt from the full server
    /// list, so it keeps entries that DeleteTimeOverPackageData removed from the cache.
    /// </summary>
    private static Dictionary<int, PackageShopTable> _dictPackShopData = new Dictionary<int, PackageShopTable>();
    /// <summary>
    /// Linear search over the dictionary; if several records share a ProductId, the one returned
    /// depends on enumeration order. Returns null when none matches.
    /// </summary>
    public static PackageShopTable GetPackageShopTableByProductId(string productId)
    {
        foreach (KeyValuePair<int, PackageShopTable> entry in _dictPackShopData)
        {
            if (entry.Value.ProductId == productId)
            {
                return entry.Value;
            }
        }

        return null;
    }

    //서버에서 패키지샵 목록 리턴 받은 경우 호출
    public static void RecvPackageShopInfo(object req, ApiClient client)
    {
        // Order matters here. The cache must be filled before expired entries are removed from it,
        // the dictionary is built from the unfiltered list, and a reserved package is resolved
        // before any tab change redraws the UI.
        MetaNetworkManager.Log(client.debugLogString);

        Overlay.instance.DeactivateLoadingIndicatorReq(req);

        // The request object must be a PktPackageShopInfo or this cast throws
        // InvalidCastException.
        PktPackageShopInfo info = (PktPackageShopInfo)req;

        List<PackageShopTable> packageShopList = info.response.PackageShopList;

        //패키지 샵 데이터 저장
        PackageShop.SetPackageShopData(packageShopList, true);

        if (PackageShop.instance != null)
        {
            // UI를 갱신하기 전에, timover된 아이템들을 제거해야 한다.
            PackageShop.instance.DeleteTimeOverPackageData();
        }

        PackageShop.SetPackageShopDataDictionary(packageShopList);

        if (PackageShop.instance != null)
        {
            if (!StringExtensions.IsNoneOrEmpty(PackageShop._reservedPageTypeString))
            {
                // UI를 갱신하기 전에, SelectPageIndex를 호출하자.
                PackageShop.instance.SelectPageIndex(PackageShop._reservedPageTypeString, PackageShop._isRandomPackageShow);
                
                PackageShop._reservedPageType = PACKAGE_TYPE.None;

                // SelectPageIndex leaves selectPackage null when no entry has the reserved GroupType.
                PackageShopTable reservedPackage = PackageShop.instance.selectPackage;
                // The tab is switched only for Login and Levelup packages; otherwise the current
                // tab stays selected.
                if (reservedPackage != null && reservedPackage.packageType == PACKAGE_TYPE.LoginPackage)
                {
                    PackageShop.instance._categoryCheckBoxGroup.SetCheckBoxState(3, false); // Login
                }
                else if (reservedPackage != null && reservedPackage.packageType == PACKAGE_TYPE.LevelupPackage)
                {
                    PackageShop.instance._categoryCheckBoxGroup.SetCheckBoxState(4, false); // Level
                }
                // OnChangeCheckBox ends in SelectGridItem(0), which overwrites selectPackage. That
                // is why the reserved record was saved beforehand and is applied again just below.
                PackageShop.instance.OnChangeCheckBox();
                if (reservedPackage != null)
                {
                    PackageShop.instance.OnSelectGridItem(reservedPackage);
                }
            }
            else
            {
                PackageShop.instance._categoryCheckBoxGroup.SetCheckBoxState(0, false); // Package
                PackageShop.instance.OnChangeCheckBox();
            }
        }

        // 패키지 샵 데이터의 Version값을 WindowCashShop에 저장해야 한다.
        WindowCashShop.shopTableVersion[3] = info.response.Ver;

        // The info grid is laid out again in the next Update rather than here.
        if (PackageShop.instance != null)
        {
            PackageShop.instance.gridReposition = true;
        }
    }

    /// <summary>
    /// Gives every record in the list a sale state. Without a prerequisite, a record is on sale
    /// when the bought count is under the limit or the limit is 0, and sold out otherwise. With a
    /// prerequisite found in the same list, it is locked until that package's bought count equals
    /// its limit. After that it is on sale while its own count is under its limit, and
    /// SOLD_OUT_LAST otherwise. With addItem true, the cache is cleared and refilled with these
    /// records in order; with false, states change in place only.
    /// </summary>
    private static void SetPackageShopData(List<PackageShopTable> packageShopList, bool addItem = false)
    {
        if (PackageShop.s_lastPackageShopTable == null)
        {
            PackageShop.s_lastPackageShopTable = new List<PackageShopTable>();
        }

        if (addItem)
        {
            PackageShop.s_lastPackageShopTable.Clear();
        }

        for (int i = 0; i < packageShopList.Count; i++)
        {
            // Sold out is the default, and every branch below either keeps it or overrides it.
            packageShopList[i].saleType = PACKAGE_SALETYPE.SOLD_OUT;

            if (packageShopList[i].PreClearedShopId == 0)
            {
                //선행 구매 조건 없음
                if(packageShopList[i].BuyProductCnt < packageShopList[i].Buylimit || packageShopList[i].Buylimit == 0)
                {
                    packageShopList[i].saleType = PACKAGE_SALETYPE.SALE;
                }
            }
            else
            {
                // Only the passed list is searched. For example, A has limit 1 and 1 bought, and B
                // names A as its prerequisite with limit 2 and 0 bought, so B is on sale; with 0
                // bought on A, B is locked.
                PackageShopTable pdata = packageShopList.Find(x => x.ShopId == packageShopList[i].PreClearedShopId);
                if (pdata == null)
                {
                    // there is no data of preCheckedShopID. Just set on sale.
                    packageShopList[i].saleType = PACKAGE_SALETYPE.SALE;

                    if (addItem)
                    {
                        PackageShop.s_lastPackageShopTable.Add(packageShopList[i]);
                    }

                    // continue skips the add at the end of the loop body, so the add just above is
                    // what keeps this record in the cache.
                    continue;
                }

                //선행 구매 설정이 있으며, 조건 부합
                if (pdata.BuyProductCnt == pdata.Buylimit)
                {
                    if (packageShopList[i].BuyProductCnt < packageShopList[i].Buylimit)
                    {
                        packageShopList[i].saleType = PACKAGE_SALETYPE.SALE;
                    }
                    else
                    {
                        packageShopList[i].saleType = PACKAGE_SALETYPE.SOLD_OUT_LAST;
                    }
                }
                //선행 구매 설정이 있으며, 조건 부적합
                else
                {
                    packageShopList[i].saleType = PACKAGE_SALETYPE.LOCK;
                }
            }

            if (addItem)
            {
                PackageShop.s_lastPackageShopTable.Add(packageShopList[i]);
            }
        }
    }

    /// <summary>
    /// Returns false when nothing is selected. Otherwise it returns true only when server time is
    /// strictly between OpenTime and CloseTime, so the exact boundary ticks count as outside the
    /// window.
    /// </summary>
    bool CheckTime()
    {
        PackageShopTable data = selectPackage;

        if(data == null) return false;

        System.DateTime curServerTime = TimerManager.instance.GetServerTime();
        System.DateTime OpenTime = System.DateTime.Parse(data.OpenTime);
        System.DateTime CloseTime = System.DateTime.Parse(data.CloseTime);

        if (OpenTime.Ticks < curServerTime.Ticks && curServerTime.Ticks < CloseTime.Ticks)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Removes records whose window excludes the current server time; the boundary ticks count as
    /// inside. Decrementing i after RemoveAt makes the loop check the record that moved into the
    /// freed slot: with [expired A, B], A is removed, i goes back to 0 and B is checked. This
    /// throws if the cache is still null.
    /// </summary>
    private void DeleteTimeOverPackageData()
    {
        for(int i = 0; i < s_lastPackageShopTable.Count; i++)
        {
            System.DateTime curServerTime = TimerManager.instance.GetServerTime();
            System.DateTime OpenTime = System.DateTime.Parse(s_lastPackageShopTable[i].OpenTime);
            System.DateTime CloseTime = System.DateTime.Parse(s_lastPackageShopTable[i].CloseTime);

            if (curServerTime.Ticks < OpenTime.Ticks || curServerTime.Ticks > CloseTime.Ticks)
            {
                s_lastPackageShopTable.RemoveAt(i);
                i--;
            }
        }
    }

    public void ShowPopupBuyPackageItem()
    {
        PopupManager.instance.ShowPopupEnd();
    }

    /// <summary>
    /// An out-of-window or missing selection is removed from the cache and the shop is rebuilt.
    /// Removing a null selection finds nothing and still rebuilds. A package whose positive limit
    /// has been reached is refused with a toast. Money types other than Cash, Jpy and Usd do
    /// nothing.
    /// </summary>
    public void BuyPackageItem()
    {
		if (CheckTime() == false)
		{
            Overlay.instance.ActivateToastMessageLocalized("GameUI_Popup_Toast_NotPeriodOfUse");

            //로컬에 잘못된 데이터 삭제 후 갱신.
            s_lastPackageShopTable.Remove(selectPackage);
            // UpdatePackageShop then selects the first entry of the current tab in place of the
            // removed one.
            selectPackage = null;
            UpdatePackageShop(s_lastPackageShopTable);
			return;
		}

       
        PackageShopTable data = selectPackage;

        if (data.Buylimit > 0 && data.BuyProductCnt >= data.Buylimit)
        {
            Overlay.instance.ActivateToastMessageLocalized("GameUI_Popup_YesNo_GuildShop_NotEnoughCount");
            return;
        } 

        //1.Cash로 구입하는 경우
        if (data.MoneyType == MoneyType.Cash)
        {
            // Cash purchases first compare the player's cash with BuyPrice. When cash is short, a
            // two-button popup is shown, and its OK button opens the cash shop through VillageHud.
            if (GameManager.instance.playerData.cash >= data.BuyPrice)
            {
                //구입진행
                MetaNetworkManager.SendBuyPackageShop(RecvBuyPackageItem, selectPackage, null, null, null, 1);
            }
            else
            {
                //캐쉬가 부족할 때
                PopupManager.instance.ShowTwobuttonPopup(TableManager.instance.GetStringData("GameUI_Popup_YesNo_Gacha_BuyDia"),
                    TableManager.instance.GetStringData("GameUI_Common_Ok"), new EventDelegate.Callback(VillageHud.instance.OnCashShop),
                    TableManager.instance.GetStringData("GameUI_Common_Cancel"), null);
            }
        }
        else if (data.MoneyType == MoneyType.Jpy || data.MoneyType == MoneyType.Usd)
        {
            //구입진행
            if (PaymentKitManager.instance != null)
            {
                // Real-money purchases go through PaymentKitManager and nothing happens when it is
                // absent; the result still reaches RecvBuyPackageItem.
                PaymentKitManager.instance.StartBuyPackage(RecvBuyPackageItem, selectPackage);
            }
        }
    }

    /// <summary>
    /// Handles both cash and real-money purchase results. On success, it finishes the store
    /// transaction, copies the new bought count into the selection and the dictionary, takes
    /// account and reward data from the response, recomputes sale states and redraws the purchased
    /// package. On error, it shows a popup based on the server's error code.
    /// </summary>
    public static void RecvBuyPackageItem(object req, ApiClient client)
    {
        MetaNetworkManager.Log(client.debugLogString);

        Overlay.instance.DeactivateLoadingIndicatorReq(req);

        PktBuyPackageShop respPkt = (PktBuyPackageShop)req;

        if (respPkt.IsError() == false)
        {
            JsonBuyPackageShop recvData = respPkt.response;

            // 서버에 결제 결과 전달
            if (respPkt.packageTable.MoneyType == MoneyType.Jpy || respPkt.packageTable.MoneyType == MoneyType.Usd)
            {
                //구입진행
                if (PaymentKitManager.instance != null)
                {
                    // Only real-money purchases have a store transaction to finish, using the id
                    // from the server's response.
                    PaymentKitManager.instance.FinishPaymentTransaction(recvData.transaction_id);
                }
            }

            //패키지 상품 구매 갯수 갱신 해주자. 
            if (PackageShop.instance != null && PackageShop.instance.selectPackage != null && PackageShop.instance.selectPackage.ShopId == recvData._shopid)
            {
                // The selection and the dictionary entry are usually the same object; both are
                // updated so a selection outside the dictionary also gets the count.
                PackageShop.instance.selectPackage.BuyProductCnt = recvData.BuyProductCnt;
            }

            if (PackageShop._dictPackShopData.ContainsKey(recvData._shopid))
            {
                PackageShop._dictPackShopData[recvData._shopid].BuyProductCnt = recvData.BuyProductCnt;

                // 레벨업 보상이나 로그인 보상 정보를 업데이트 해줘야 한다.
                if (recvData.PackageReward != null && recvData.PackageReward.LoginReward != null)
                {
                    // Only one reward set is copied per response, and the login reward is checked
                    // first.
                    GameManager.instance.playerData.packageReward.LoginReward = recvData.PackageReward.LoginReward;
                }
                else if (recvData.PackageReward != null && recvData.PackageReward.LevelReward != null)
                {
                    GameManager.instance.playerData.packageReward.LevelReward = recvData.PackageReward.LevelReward;
                }
            }

            // The mail list is refreshed, presumably so purchased items appear there, and the gift
            // window is hidden.
            WindowGift windowGift = WindowManager.instance.GetWindow<WindowGift>();
            if (windowGift != null)
            {
                windowGift.UpdateMailList();
                windowGift.gameObject.SetActive(false);
            }
            
            // 캐쉬를 갱신해 준다.
            GameManager.instance.playerData.UpdatePayCash(recvData._cash);
            // Paid and free cash are replaced with the server's values, and needToUpdate is set so
            // the player data is refreshed elsewhere.
            GameManager.instance.playerData.UpdateFreeCash(recvData._free_cash);
            GameManager.instance.playerData.needToUpdate = true;

            //패키지 정보를 갱신해 주자.
            PackageShop.SetPackageShopData(PackageShop.s_lastPackageShopTable, false);
            // Recomputing states in place can unlock packages whose prerequisite just reached its
            // limit. OnSelectGridItem then redraws the panel with the new count.
            if (PackageShop.instance != null)
            {
                PackageShop.instance.OnSelectGridItem(respPkt.packageTable);
            }

            if (VillageHud.instance != null)
			{
				VillageHud.instance.UpdateAccountInfo();
			}

            // The package name is looked up from NameString and inserted into the success text's
            // format.
            if (respPkt.packageTable != null)
            {
                // "You have received Package A."
                string name = TableManager.instance.GetStringData(respPkt.packageTable.NameString);
                string message = string.Format(TableManager.instance.GetStringData("IAP_Success_Rewarded_Package"), name);

                PopupManager.instance.ShowOnebuttonPopup(string.Empty, message, TableManager.instance.GetStringData("GameUI_Common_Ok"), null);

                if (respPkt.packageTable.MoneyType == MoneyType.Jpy || respPkt.packageTable.MoneyType == MoneyType.Usd)
                {
                    // The currency string is the enum name in upper case, so Usd becomes "USD" and
                    // Jpy becomes "JPY".
                    MetapsAnalyticsScript.TrackPurchase(respPkt.packageTable.ProductId, respPkt.packageTable.BuyPrice, respPkt.packageTable.MoneyType.ToString().ToUpper());

                    // Event 트래킹.
                    string eventName = name;
                    // For example, a package named "X" priced 1200 gives the event name "X_1200".
                    eventName += "_" + respPkt.packageTable.BuyPrice.ToString();
                    MetapsAnalyticsScript.TrackEvent("PackageEvent", eventName);
                }
            }
        }
        else
        {
            // Existing popups are cleared so the error popup is shown on its own.
            GLog.Debug.Log("ERROR RecvBuyPackageItem: " + respPkt.responseErrorText);

            PopupManager.instance.ClearAll();

            // A generic key is used unless the response carries an error code, which is then
            // mapped to a UI string key through ErrorCodeTable.
            string strErr = "GameUI_Common_CodeError";;
            if (respPkt.baseRecvData != null)
                strErr = TableManager.instance.GetTable<ErrorCodeTable>().GetErrorCodeUIStringKey(respPkt.baseRecvData.err);
            
            Overlay.instance.DeactivateToastMessage();
            string err = TableManager.instance.GetStringData(strErr);
            err += "\n" + respPkt.responseErrorText;

            // The popup is localized from the strErr key.
            PopupManager.instance.ShowOnebuttonPopupLocalized("", strErr, "GameUI_Common_Ok", null);
        }
    }

    /// <summary>
    /// Dictionary.Add throws ArgumentException if two records share a ShopId.
    /// </summary>
    private static void SetPackageShopDataDictionary(List<PackageShopTable> packageShopList)
    {
        PackageShop._dictPackShopData.Clear();

        for (int i = 0; i < packageShopList.Count; i++)
        {
            PackageShop._dictPackShopData.Add(packageShopList[i].ShopId, packageShopList[i]);
        }
    }

    /// <summary>
    /// Returns one ProductId for each dictionary record, in enumeration order, keeping duplicates
    /// and null values.
    /// </summary>
    public static List<string> GetProductIDList()
    {
        List<string> list = new List<string>();
        foreach (PackageShopTable item in PackageShop._dictPackShopData.Values)
        {
            string productID = item.ProductId;
            list.Add(productID);
        }
        
        return list;
    }

    /// <summary>
    /// Applies one of two fixed layouts. In landscape, the category tabs are a horizontal row of
    /// 190-wide cells; in portrait, they are a vertical column of 55-high cells. Both layouts set
    /// the banner grid's x but keep its y, so the current list scroll position is preserved.
    /// </summary>
    public void OnOrientationChanged()
    {
        if (RotationManager.Instance.isLandscape == true)
        {
            _backGroundSprite.width = 1040;
            _backGroundSprite.height = 670;

            _packageListBoxBGSprite.width = 390;
            _packageListBoxBGSprite.height = 575;

            _packageListBoxTransform.localPosition = new Vector3(-308f, +0f);
            _bannerListGrid.transform.localPosition = new Vector3(0f, _bannerListGrid.transform.localPosition.y);
            _caluseBoxTransform.localPosition = new Vector3(202f, -298f);
            _rightBoxObj.transform.localPosition = new Vector3(0f, 0f);

            _categoryBoxGrid.transform.localPosition = new Vector3(-415f, +278f);
            _categoryBoxGrid.arrangement = UIGrid.Arrangement.Horizontal;
            _categoryBoxGrid.cellWidth = 190f;
            _categoryBoxGrid.cellHeight = 200f;
            _categoryBoxGrid.Reposition();

            _titleBoxTransform.localPosition = new Vector3(0f, +292f);
            _closeBtnTransform.localPosition = new Vector3(+492f, +308f);
        }
        else
        {
            _backGroundSprite.width = 648;
            _backGroundSprite.height = 1030;

            _packageListBoxBGSprite.width = 615;
            _packageListBoxBGSprite.height = 385;

            _packageListBoxTransform.localPosition = new Vector3(0f, 209f);
            _bannerListGrid.transform.localPosition = new Vector3(110f, _bannerListGrid.transform.localPosition.y);
            _caluseBoxTransform.localPosition = new Vector3(0f, -480f);
            _rightBoxObj.transform.localPosition = new Vector3(-202f, -180f);

            _categoryBoxGrid.transform.localPosition = new Vector3(-200f, +430f);
            _categoryBoxGrid.arrangement = UIGrid.Arrangement.Vertical;
            _categoryBoxGrid.cellWidth = 190f;
            _categoryBoxGrid.cellHeight = 55f;
            _categoryBoxGrid.Reposition();

            _titleBoxTransform.localPosition = new Vector3(0f, +472f);
            _closeBtnTransform.localPosition = new Vector3(+296f, +488f);
        }

        //apply.
        _windowObj.SetActive(false);
        // Turning the Window child off and on makes the components under it run OnDisable and
        // OnEnable again with the new sizes. Window is a child of this object, so PackageShop's
        // own OnEnable does not run again and this method is not re-entered.
        _windowObj.SetActive(true);
    }
}
