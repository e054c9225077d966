/*
 * Runs the shop menu window. Awake caches child widgets by hierarchy path, loads the page-icon and
 * banner prefabs, and binds the three clause buttons to their popups. Entering the window builds
 * the banner carousel once from the shop banner table and refreshes the cash labels; resuming
 * refreshes only the cash. The selected banner index is shared by the arrow methods, the page-dot
 * display in UpdatePageBox and the scroll-centering callback, with the temp flag making the
 * callback skip once after an arrow press. While enabled, the window follows orientation changes,
 * and back closes an open clause popup before leaving.
 */
using System.Collections.Generic;
using UnityEngine;


[WindowPrefab(WindowPrefabPath.M4_UI__WindowUI__WindowShopMenu)]
public class WindowShopMenu : BaseMainWindow
{
    /// <summary>
    /// Count labels in the cash info box under PopCaluse03; InitCashInfo fills them with total,
    /// paid and free cash.
    /// </summary>
    private UILabel _totalCashCountLabel;
    private UILabel _buyCashCountLabel;
    private UILabel _freeCashCountLabel;

    /// <summary>
    /// Prefabs loaded in Awake; InitShopBenner makes one instance of each per banner table row.
    /// </summary>
    private GameObject _pageIconPrefab;
    private GameObject _shopBannerPrefab;

    /// <summary>
    /// Found at the same path as _bannerGrid, so the centering component and the banner grid sit on
    /// one object; its onFinished callback reports which banner ended up centered.
    /// </summary>
    private UICenterOnChild _centerOnChild;
    /// <summary>
    /// Holds one page icon per banner, so its child count serves as the page count in NextBanner
    /// and UpdatePageBox.
    /// </summary>
    private UIGrid _pageBoxGrid;
    private UIGrid _bannerGrid;

    /// <summary>
    /// Clause popups, shown by the clause buttons and closed one at a time by OnClickBackButton.
    /// </summary>
    private GameObject _popCaluse01;
    private GameObject _popCaluse02;
    private GameObject _popCaluse03;

    private GameObject _titleBoxObj;
    private GameObject _bannerBoxObj;
    private GameObject _shopItemBoxObj;

    /// <summary>
    /// Widgets that OnOrientationChanged moves or resizes between the landscape and portrait
    /// layouts.
    /// </summary>
    private UITexture _backGroundTexture;
    private UISprite _bannerBackGroundSprite;
    private UISprite _shopItemBackGroundSprite;
    private UISprite _BtnPackageBackGroundSprite;
    private UISprite _BtnDiaBackGroundSprite;
    private UISprite _BtnKeyBackGroundSprite;
    private UISprite _BtnCrystalBackGroundSprite;
    private UISprite _BtnSlotBackGroundSprite;
    private UISprite _BtnEventBackGroundSprite;

	/// <summary>
	/// Selected banner page; it is the child index in both grids, because InitShopBenner fills the
	/// page and banner grids in the same loop order.
	/// </summary>
	private int _selectBannerPageIndex;
    /// <summary>
    /// Set once the grids are filled, so entering the window again does not add duplicate banners;
    /// it is reset only in Awake.
    /// </summary>
    private bool _isInitShopBanner;

    /// <summary>
    /// Added at runtime to each banner instance; Awake reads UIButton and UITexture from the same
    /// object, so the banner prefab needs both, and showType becomes the argument of OnClickBanner.
    /// </summary>
    public class ShopBanner : MonoBehaviour
    {
        public UIButton button;
        public UITexture BannerTexture;
        public ShopBannerData.ShowShopType showType;

        void Awake()
        {
            button = transform.GetComponent<UIButton>();
            BannerTexture = transform.GetComponent<UITexture>();
        }
    }


    public override E_MAIN_WINDOW_ID GetMainWindowID()
    {
        return E_MAIN_WINDOW_ID.MW_SHOP_MENU;
    }

    public override E_MAIN_WINDOW_GROUP GetMainWindowGroup()
    {
        return E_MAIN_WINDOW_GROUP.WG_SHOP;
    }

    /// <summary>
    /// Each field is looked up only while still null, so values already assigned are kept; a path
    /// that does not match the prefab makes Find return null and the chained GetComponent call
    /// throw.
    /// </summary>
    void Awake()
    {
        if (_totalCashCountLabel == null)
        {
            _totalCashCountLabel = transform.Find("PopCaluse03/Window/CashInfoBox/TotalCash/CountLabel").GetComponent<UILabel>();
        }

        if (_buyCashCountLabel == null)
        {
            _buyCashCountLabel = transform.Find("PopCaluse03/Window/CashInfoBox/BuyCash/CountLabel").GetComponent<UILabel>();
        }

        if (_freeCashCountLabel == null)
        {
            _freeCashCountLabel = transform.Find("PopCaluse03/Window/CashInfoBox/FreeCash/CountLabel").GetComponent<UILabel>();
        }

        if (_pageIconPrefab == null)
        {
            _pageIconPrefab = jRes.LoadData<GameObject>("UI/M4_UI/ScrollViewItem/PageIcon", "None");
        }

        if (_shopBannerPrefab == null)
        {
            _shopBannerPrefab = jRes.LoadData<GameObject>("UI/M4_UI/ScrollViewItem/ShopBannerItem", "None");
        }

        if (_centerOnChild == null)
        {
            _centerOnChild = transform.Find("Window/BannerBox/BannerBox/Scroll View/Grid").GetComponent<UICenterOnChild>();
            // Every completed centering, from a user drag or from CenterOn in UpdatePageBox, now
            // calls BannerImageCenterOn.
            _centerOnChild.onFinished = BannerImageCenterOn;
        }
        if (_pageBoxGrid == null)
        {
            _pageBoxGrid = transform.Find("Window/BannerBox/BannerBox/PageBox/Grid").GetComponent<UIGrid>();
        }
        if (_bannerGrid == null)
        {
            _bannerGrid = transform.Find("Window/BannerBox/BannerBox/Scroll View/Grid").GetComponent<UIGrid>();
        }

        if (_popCaluse01 == null)
        {
            _popCaluse01 = transform.Find("PopCaluse01").gameObject;
        }
        if (_popCaluse02 == null)
        {
            _popCaluse02 = transform.Find("PopCaluse02").gameObject;
        }
        if (_popCaluse03 == null)
        {
            _popCaluse03 = transform.Find("PopCaluse03").gameObject;
        }
        if (_titleBoxObj == null)
        {
            _titleBoxObj = transform.Find("Window/TopTitleBox").gameObject;
        }
        if (_bannerBoxObj == null)
        {
            _bannerBoxObj = transform.Find("Window/BannerBox").gameObject;
        }
        if (_shopItemBoxObj == null)
        {
            _shopItemBoxObj = transform.Find("Window/ShopItemBox").gameObject;
        }

        if (_backGroundTexture == null)
        {
            _backGroundTexture = transform.Find("BackGround").GetComponent<UITexture>();
        }
        if (_bannerBackGroundSprite == null)
        {
            _bannerBackGroundSprite = transform.Find("Window/BannerBox/BackGround").GetComponent<UISprite>();
        }
        if (_shopItemBackGroundSprite == null)
        {
            _shopItemBackGroundSprite = transform.Find("Window/ShopItemBox/BackGround").GetComponent<UISprite>();
        }
        if (_BtnPackageBackGroundSprite == null)
        {
            _BtnPackageBackGroundSprite = transform.Find("Window/ShopItemBox/Scroll View/Grid/BtnPackage").GetComponent<UISprite>();
        }
        if (_BtnDiaBackGroundSprite == null)
        {
            _BtnDiaBackGroundSprite = transform.Find("Window/ShopItemBox/Scroll View/Grid/BtnDia").GetComponent<UISprite>();
        }
        if (_BtnKeyBackGroundSprite == null)
        {
            _BtnKeyBackGroundSprite = transform.Find("Window/ShopItemBox/Scroll View/Grid/BtnKey").GetComponent<UISprite>();
        }
        if (_BtnCrystalBackGroundSprite == null)
        {
            _BtnCrystalBackGroundSprite = transform.Find("Window/ShopItemBox/Scroll View/Grid/BtnCrystal").GetComponent<UISprite>();
        }
        if (_BtnSlotBackGroundSprite == null)
        {
            _BtnSlotBackGroundSprite = transform.Find("Window/ShopItemBox/Scroll View/Grid/BtnSlot").GetComponent<UISprite>();
        }
        if (_BtnEventBackGroundSprite == null)
        {
            _BtnEventBackGroundSprite = transform.Find("Window/ShopItemBox/Scroll View/Grid/BtnEvent").GetComponent<UISprite>();
        }

        // bind button event
        UIButton button = transform.Find("Window/BannerBox/CaluseBox/BtnCaluse01").GetComponent<UIButton>();
        // The Count check keeps a second delegate from being added when the button already has a
        // click handler.
        if (button != null && button.onClick.Count == 0)
        {
            button.onClick.Add(new EventDelegate(this, "OnShowPopCaluse01"));
        }
        button = transform.Find("Window/BannerBox/CaluseBox/BtnCaluse02").GetComponent<UIButton>();
        if (button != null && button.onClick.Count == 0)
        {
            button.onClick.Add(new EventDelegate(this, "OnShowPopCaluse02"));
        }
        button = transform.Find("Window/BannerBox/CaluseBox/BtnCaluse03").GetComponent<UIButton>();
        if (button != null && button.onClick.Count == 0)
        {
            button.onClick.Add(new EventDelegate(this, "OnShowPopCaluse03"));
        }

        _isInitShopBanner = false;
        _selectBannerPageIndex = 0;
    }

    void Start()
    {
    }

    /// <summary>
    /// Applies the current orientation right away so the layout matches when the window appears;
    /// OnDisable removes the handler again.
    /// </summary>
    void OnEnable()
    {
        RotationManager.Instance.OnOrientationChanged += OnOrientationChanged;

        OnOrientationChanged();
    }

    void OnDisable()
    {
        RotationManager.Instance.OnOrientationChanged -= OnOrientationChanged;
    }

    public void OnShowPopCaluse01()
    {
        _popCaluse01.SetActive(true);
    }

    public void OnShowPopCaluse02()
    {
        _popCaluse02.SetActive(true);
    }

    public void OnShowPopCaluse03()
    {
        _popCaluse03.SetActive(true);
    }

    void Update()
    {
    }

    /// <summary>
    /// "N0" formats each amount with group separators and no decimals, e.g. 12345 becomes "12,345"
    /// under a culture that uses commas, and the result is passed to the GameUI_Common_Count string
    /// entry.
    /// </summary>
    private void InitCashInfo()
    {
        _totalCashCountLabel.text = TableManager.instance.GetStringData("GameUI_Common_Count", GameManager.instance.playerData.cash.ToString("N0"));
        _buyCashCountLabel.text = TableManager.instance.GetStringData("GameUI_Common_Count", GameManager.instance.playerData.payCash.ToString("N0"));
        _freeCashCountLabel.text = TableManager.instance.GetStringData("GameUI_Common_Count", GameManager.instance.playerData.freeCash.ToString("N0"));
    }

    /// <summary>
    /// The banner build runs first but only does work on the first entry; the cash is re-read on
    /// every entry.
    /// </summary>
    public override void OnEnterWindow(E_MAIN_WINDOW_ID prevWindowID)
    {
        InitShopBenner();
        InitCashInfo();
    }

    public override void OnResumeWindow(E_MAIN_WINDOW_ID prevWindowID)
    {
        InitCashInfo();
    }

    /// <summary>
    /// Builds the carousel once. For each table row it adds a page icon and a banner named by its
    /// index, so three rows give banners "0", "1" and "2", and BannerImageCenterOn parses that name
    /// back into the page index.
    /// </summary>
    private void InitShopBenner()
    {
        if (_isInitShopBanner)
        {
            return;
        }

        List<ShopBannerData> BannerDataList = 
            TableManager.instance.GetTable<ShopBannerTable>().GetBannerDataList();

        for (int i = 0; i < BannerDataList.Count; i++)
        {
            // 페이지
            NGUITools.AddChild(_pageBoxGrid.gameObject, _pageIconPrefab);

            // 배너
            GameObject BannerObj = NGUITools.AddChild(_bannerGrid.gameObject, _shopBannerPrefab);
            BannerObj.name = i.ToString();

            // AddComponent runs ShopBanner.Awake immediately, so button and BannerTexture are
            // already set when the lines below use them.
            ShopBanner banner = BannerObj.AddComponent<ShopBanner>();

            // 배너 이미지 로딩
            banner.BannerTexture.mainTexture =
                jRes.LoadData_UI<Texture>("Textures/M4_Textures/UITextures/PackageShopImg/" + BannerDataList[i].BannerImage);

            // 배너 타입 인식.
            banner.showType = BannerDataList[i].Type;

            // 배너 버튼 클릭 이벤트 등록.
            EventDelegate OnClickBannerEvent = new EventDelegate(this, "OnClickBanner");

            // The delegate names OnClickBanner, which takes one argument; parameters[0] binds this
            // banner's show type as the value passed on every click.
            OnClickBannerEvent.parameters[0] = new EventDelegate.Parameter(banner.showType);
            banner.button.onClick.Add(OnClickBannerEvent);
        }

        // Only the page grid is repositioned here; the first page is then marked without centering
        // the banner scroll.
        _pageBoxGrid.Reposition();
        _isInitShopBanner = true;

        _selectBannerPageIndex = 0;
        UpdatePageBox(false);
    }

    /// <summary>
    /// Routes a banner's show type to the matching WindowCashShop popup, or to a key purchase for
    /// KeyShop; any other type does nothing.
    /// </summary>
    public void OnClickBanner(ShopBannerData.ShowShopType type)
    {
        switch (type)
        {
            case ShopBannerData.ShowShopType.DiaShop:
                {
                    ShowDiaShop();
                }
                break;

            case ShopBannerData.ShowShopType.PackageShop:
                {
                    ShowPackageShop();
                }
                break;

            case ShopBannerData.ShowShopType.CrystalShop:
                {
                    ShowCrystalShop();
                }
                break;

            case ShopBannerData.ShowShopType.EventShop:
                {
                    ShowEventShop();
                }
                break;

            case ShopBannerData.ShowShopType.InventoryShop:
                {
                    ShowInventoryShop();
                }
                break;

            case ShopBannerData.ShowShopType.KeyShop:
                {
                    BuyKeyItem();
                }
                break;
        }
    }
    
    /// <summary>
    /// 페이지박스 업데이트
    /// </summary>
    /// <param name="centerOnImg"> 이미지도 가운데로 옮길것인지 </param>
    private void UpdatePageBox(bool centerOnImg = true)
    {
        // Turns on the "On" child of the selected icon and "Off" on every other icon. When
        // centerOnImg is true it also centers banner i, which relies on both grids having the same
        // child order.
        int childCount = _pageBoxGrid.transform.childCount;
        for (int i = 0; i < childCount; i++)
        {
            Transform TargetPageObj = _pageBoxGrid.GetChild(i);
            TargetPageObj.Find("On").gameObject.SetActive(i == _selectBannerPageIndex);
            TargetPageObj.Find("Off").gameObject.SetActive(i != _selectBannerPageIndex);

            if (centerOnImg == true
                && i == _selectBannerPageIndex)
            {
                _centerOnChild.CenterOn(_bannerGrid.GetChild(i));
            }
        }
    }

    /// <summary>
    /// Set by the arrow methods so the next BannerImageCenterOn call, caused by their own CenterOn,
    /// returns without re-reading the index.
    /// </summary>
    bool temp = false;
    /// <summary>
    /// Moves one page back; on the first page the index stays 0 and nothing is re-centered.
    /// </summary>
    public void BeforeBanner()
    {
        temp = true;
        // 이전 페이지
        if (_selectBannerPageIndex <= 0)
        {
            _selectBannerPageIndex = 0; 
            return; // 가장 앞
        }

        _selectBannerPageIndex--;
        UpdatePageBox();
    }

    /// <summary>
    /// Moves one page forward; on the last page the index is clamped to childCount - 1, so with 3
    /// pages at index 2 it stays 2 and nothing is re-centered.
    /// </summary>
    public void NextBanner()
    {
        temp = true;
        // 다음 페이지
        int childCount = _pageBoxGrid.transform.childCount;

        if ((_selectBannerPageIndex + 1) >= childCount)
        {
            _selectBannerPageIndex = (childCount - 1); 
            return; // 가장 뒤.
        }

        _selectBannerPageIndex++;
        UpdatePageBox();
    }

    /// <summary>
    /// Called when centering ends. After a drag it reads the index from the centered banner's name,
    /// e.g. "2" gives 2, and then refreshes the icons with false so no new centering is started.
    /// </summary>
    public void BannerImageCenterOn()
    {
        if (temp == true)
        {
            temp = false;
            return;
        }
        _selectBannerPageIndex = int.Parse(_centerOnChild.centeredObject.name);
        UpdatePageBox(false);
    }

    /// <summary>
    /// Landscape stretches the background to the UI root size, places the banner box left and the
    /// item box right, and sets the buttons to 460 wide. Portrait uses a fixed 1280 by 720
    /// background raised by 278, shows the portrait background at root width, stacks the banner box
    /// above the item box, and sets the buttons to 640. All positions pass through
    /// CalcPosScreenRatio.
    /// </summary>
    public void OnOrientationChanged()
    {
        if (RotationManager.Instance.isLandscape == true)
        {
            _backGroundTexture.width = RotationManager.Instance.uirootWidth;
            _backGroundTexture.height = RotationManager.Instance.uirootHeight;
            _titleBoxObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-405.0f, 327.0f);
            _backGroundTexture.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0.0f, 0.0f);
            _backGroundTexture.transform.Find("BackGroundPortrait").gameObject.SetActive(false);
            _bannerBoxObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-300.0f, 0.0f);
            _shopItemBoxObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(280.0f, 0.0f);
            _bannerBackGroundSprite.width = 650;
            _shopItemBackGroundSprite.height = 600;
            _shopItemBackGroundSprite.width = 478;
            _BtnPackageBackGroundSprite.width = 460;
            _BtnDiaBackGroundSprite.width = 460;
            _BtnKeyBackGroundSprite.width = 460;
            _BtnCrystalBackGroundSprite.width = 460;
            _BtnSlotBackGroundSprite.width = 460;
            _BtnEventBackGroundSprite.width = 460;
        }
        else
        {
            _backGroundTexture.width = 1280;
            _backGroundTexture.height = 720;
            _titleBoxObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-112.0f, 605.0f);
            _backGroundTexture.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0.0f, 278.0f);
            _backGroundTexture.transform.Find("BackGroundPortrait").gameObject.SetActive(true);
            _backGroundTexture.transform.Find("BackGroundPortrait").GetComponent<UITexture>().width = RotationManager.Instance.uirootWidth;
            _bannerBoxObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0.0f, 225.0f);
            _shopItemBoxObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0.0f, -400.0f);
            _bannerBackGroundSprite.width = 667;
            _shopItemBackGroundSprite.height = 380;
            _shopItemBackGroundSprite.width = 665;
            _BtnPackageBackGroundSprite.width = 640;
            _BtnDiaBackGroundSprite.width = 640;
            _BtnKeyBackGroundSprite.width = 640;
            _BtnCrystalBackGroundSprite.width = 640;
            _BtnSlotBackGroundSprite.width = 640;
            _BtnEventBackGroundSprite.width = 640;
        }
        // Deactivating and reactivating each box makes Unity call OnDisable and OnEnable on its
        // components, so its widgets run their enable logic again after the size and position
        // changes.
        _bannerBoxObj.SetActive(false);
        _bannerBoxObj.SetActive(true);
        _shopItemBoxObj.SetActive(false);
        _shopItemBoxObj.SetActive(true);
    }

    public override void Close()
    {
    }

    /// <summary>
    /// Back-button order: close the first open clause popup in the order 01, 02, 03; otherwise let
    /// TryToPopWindow handle it; if that returns false, go home.
    /// </summary>
    public override void OnClickBackButton()
    {
        if (_popCaluse01.activeSelf == true)
        {
            _popCaluse01.SetActive(false);
            return;
        }
        if (_popCaluse02.activeSelf == true)
        {
            _popCaluse02.SetActive(false);
            return;
        }
        if (_popCaluse03.activeSelf == true)
        {
            _popCaluse03.SetActive(false);
            return;
        }
        if (TryToPopWindow() == true)
        {
            return;
        }

        WindowManager.instance.GotoHome();
    }

    public void ShowDiaShop()
    {
        WindowCashShop window = WindowManager.instance.GetWindow<WindowCashShop>();
        window.ShowDiaPopup();
    }

    public void ShowPackageShop()
    {
        WindowCashShop window = WindowManager.instance.GetWindow<WindowCashShop>();

        // Clears PackageShop.ReservedPageTypeString before ShowPackagePopup(false), so no page
        // type stored earlier carries into this opening.
        PackageShop.ReservedPageTypeString = string.Empty;
        window.ShowPackagePopup(false);
    }

    public void ShowCrystalShop()
    {
        WindowCashShop window = WindowManager.instance.GetWindow<WindowCashShop>();
        window.ShowCrystalPopup();
    }

    public void ShowInventoryShop()
    {
        WindowCashShop window = WindowManager.instance.GetWindow<WindowCashShop>();
        window.ShowInventoryPopup();
    }

    public void ShowEventShop()
    {
        WindowCashShop window = WindowManager.instance.GetWindow<WindowCashShop>();
        window.ShowEventPopup();
    }

    public void BuyKeyItem()
    {
        StaticFunction.BuyKeyItem(string.Empty);
    }


}
