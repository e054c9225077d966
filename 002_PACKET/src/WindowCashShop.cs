/*
 * Hosts five sub-shops (package, dia, crystal, inventory, event) and shows at most one at a time
 * through ShowShopObj. Each Show method first hides every shop, then prepares its own shop and,
 * for most shops, sends a request whose callback fills the shop. The package flow differs: the
 * window is activated only in RecvPackageShopInfo, after the reply. RecvShopVersion compares a
 * server version with the static version cache and either refetches the shop or shows it. Two
 * terms popups sit above the shops and are closed first by the back button.
 */
using UnityEngine;
using System;

[WindowPrefabAttribute(WindowPrefabPath.M4_UI__WindowUI__WindowCashShop)]
public class WindowCashShop : BaseMainWindow
{
    DiaShop         _diaShop;
    CrystalShop     _crystalShop;
    InventoryShop   _inventoryShop;
    EventShop       _eventShop;

    ShopTable _shopTable;
    PackageShop _packageShop;

    // 이용약관 팝업창
    GameObject _popCaluse01;
    GameObject _popCaluse02;
    UIScrollView _popCaluse01ScrollView;
    UIScrollView _popCaluse02ScrollView;
	/// <summary>
	/// Per-shop version cache indexed by the ShopTableType integer value; it holds four entries, so
	/// a type whose value is 4 or more would throw in RecvShopVersion.
	/// </summary>
	private static int[]	_shopTableVersion = new int[4];
	public static int[] shopTableVersion {
		get { return _shopTableVersion;}

	}

    public ShopTable shopTable
    {
        get
        {
            // Fetched from TableManager on first access and kept after that.
            if (_shopTable == null)
                _shopTable = TableManager.instance.GetTable<ShopTable>();

            return _shopTable;
        }
    }

    public PackageShop packageShop
    {
        get
        {
            return _packageShop;
        }
    }
       
    #region MonoBehaviour
    void Start()
    {

    }

    void Update()
    {

    }

    void OnEnable()
    {
        // Both the hud and its UI are checked because the window can be enabled or disabled when
        // no village hud exists.
        if (VillageHud.instance != null && VillageHud.instance.GetVillageHudUI() != null)
            VillageHud.instance.GetVillageHudUI().SetMainMenuButtonGroupState( WindowPrefabPath.M4_UI__WindowUI__WindowCashShop, true );
    }

    void OnDisable()
    {
        if (VillageHud.instance != null && VillageHud.instance.GetVillageHudUI() != null)
            VillageHud.instance.GetVillageHudUI().SetMainMenuButtonGroupState( WindowPrefabPath.M4_UI__WindowUI__WindowCashShop, false );
    }

    void Awake()
    {
        if ( _packageShop == null )
            _packageShop = transform.Find("Shop_Package").GetComponent<PackageShop>();        
        
        // Switching each shop on and then off lets Unity run its Awake and OnEnable once while
        // this hierarchy is active, so later Init and receive calls find it set up, and then
        // leaves it hidden.
        _packageShop.gameObject.SetActive(true);
        _packageShop.gameObject.SetActive(false);

        if ( _diaShop == null )
            _diaShop = transform.Find("Shop_Dia").GetComponent<DiaShop>();
        
        _diaShop.gameObject.SetActive( true );
        _diaShop.gameObject.SetActive( false );

        if ( _crystalShop == null )
            _crystalShop = transform.Find("Shop_Crystal").GetComponent<CrystalShop>();
        
        _crystalShop.gameObject.SetActive(true);
        _crystalShop.gameObject.SetActive(false);

        if ( _inventoryShop == null )
            _inventoryShop = transform.Find("Shop_Inventory").GetComponent<InventoryShop>();
        
        _inventoryShop.gameObject.SetActive(true);
        _inventoryShop.gameObject.SetActive(false);

        if ( _eventShop == null )
            _eventShop = transform.Find("Shop_Event").GetComponent<EventShop>();
        
        _eventShop.gameObject.SetActive(true);
        _eventShop.gameObject.SetActive(false);

        if (_popCaluse01 == null)
            _popCaluse01 = transform.Find("PopCaluse01").gameObject;
        
        if (_popCaluse02 == null)
            _popCaluse02 = transform.Find("PopCaluse02").gameObject;

        if (_popCaluse01ScrollView == null)
            _popCaluse01ScrollView = transform.Find("PopCaluse01/Window/Scroll View").GetComponent<UIScrollView>();

        if (_popCaluse02ScrollView == null)
            _popCaluse02ScrollView = transform.Find("PopCaluse02/Window/Scroll View").GetComponent<UIScrollView>();


        UIButton btnCaluse01 = transform.Find("Shop_Dia/CaluseBox/BtnCaluse01").GetComponent<UIButton>();
        // The same two terms popups are reached from both the dia shop and the package shop boxes.
        if (btnCaluse01 != null)
            btnCaluse01.onClick.Add(new EventDelegate(this, "ShowPopCaluse01"));

        UIButton btnCaluse02 = transform.Find("Shop_Dia/CaluseBox/BtnCaluse02").GetComponent<UIButton>();
        if (btnCaluse02 != null)
            btnCaluse02.onClick.Add(new EventDelegate(this, "ShowPopCaluse02"));

        UIButton btnCaluse03 = transform.Find("Shop_Package/Window/CaluseBox/BtnCaluse01").GetComponent<UIButton>();
        if (btnCaluse03 != null)
            btnCaluse03.onClick.Add(new EventDelegate(this, "ShowPopCaluse01"));

        UIButton btnCaluse04 = transform.Find("Shop_Package/Window/CaluseBox/BtnCaluse02").GetComponent<UIButton>();
        if (btnCaluse04 != null)
            btnCaluse04.onClick.Add(new EventDelegate(this, "ShowPopCaluse02"));
	}
	/// <summary>
	/// Hides the dia, crystal, inventory and event shops but leaves the package shop as it is; each
	/// Show method calls ShowShopObj first to hide all five.
	/// </summary>
	public	void	Init()
	{
        if (_packageShop == null)
            _packageShop = transform.Find("Shop_Package").GetComponent<PackageShop>();

		if ( _diaShop == null )
			_diaShop = transform.Find("Shop_Dia").GetComponent<DiaShop>();
		
		if ( _crystalShop == null )
			_crystalShop = transform.Find("Shop_Crystal").GetComponent<CrystalShop>();
		
		if ( _inventoryShop == null )
			_inventoryShop = transform.Find("Shop_Inventory").GetComponent<InventoryShop>();
		
		if ( _eventShop == null )
			_eventShop = transform.Find("Shop_Event").GetComponent<EventShop>();
		
		_diaShop.gameObject.SetActive( false );
		_crystalShop.gameObject.SetActive(false);
		_inventoryShop.gameObject.SetActive(false);
		_eventShop.gameObject.SetActive(false);
	}
    #endregion

    #region Callbacks
    public void ShowPopCaluse01()
    {
        _popCaluse01.SetActive(true);
        _popCaluse01ScrollView.ResetPosition();
    }

    public void ShowPopCaluse02()
    {
        _popCaluse02.SetActive(true);
        _popCaluse02ScrollView.ResetPosition();
    }

    public void ShowPackagePopup( bool isRandomShow = false )
    {
        ShowShopObj(ShopTableType.None);
        Init();

        // The window stays inactive until the reply arrives in RecvPackageShopInfo, which
        // activates it.
        MetaNetworkManager.SendPackageShopInfo(RecvPackageShopInfo);
    }

    public void RecvPackageShopInfo(System.Object req, ApiClient client)
    {
		ShowShopObj( ShopTableType.PackageConfig );
        // Passes the reply on to the static PackageShop handler after making the package shop
        // visible.
        PackageShop.RecvPackageShopInfo(req, client);
        gameObject.SetActive(true);
    }

    public void ShowDiaPopup()
    {
        ShowShopObj( ShopTableType.None );
        Init();
        _diaShop.Init();
		// The dia reply goes to a static handler on DiaShop, while the crystal and event shops use
		// instance handlers.
		MetaNetworkManager.SendDiaShopInfo( DiaShop.RecvDiaShopInfo );
        gameObject.SetActive(true);
    }

    public void ShowCrystalPopup()
    {
        ShowShopObj( ShopTableType.None );
        Init();
        _crystalShop.Init();
		MetaNetworkManager.SendCrystalShopInfo( _crystalShop.RecvCrystalShopInfo );
        gameObject.SetActive(true);

    }

    public void ShowInventoryPopup()
    {
        ShowShopObj( ShopTableType.None );
        Init();
        _inventoryShop.Init();
        // Sends no request; the inventory shop is shown only after its Init.
        gameObject.SetActive(true);

    }

    public void ShowEventPopup()
    {
        ShowShopObj( ShopTableType.None );
        Init();
        _eventShop.Init();
        MetaNetworkManager.SendEventShopInfo( _eventShop.OnRecvEventShopInfo );
        gameObject.SetActive(true);
    }
   
    /// <summary>
    /// Hiding all five shops before the switch ensures at most one is visible; a type with no case,
    /// such as None, leaves every shop hidden.
    /// </summary>
    public void ShowShopObj( ShopTableType type )
    {
        _packageShop.gameObject.SetActive(false);
        _diaShop.gameObject.SetActive( false );
		_crystalShop.gameObject.SetActive(false);
		_inventoryShop.gameObject.SetActive(false);
		_eventShop.gameObject.SetActive(false);
        
		switch( type )
		{
			case ShopTableType.PackageConfig:
                _packageShop.gameObject.SetActive( true );
				break;
			case ShopTableType.DiaShopTable:
	            _diaShop.gameObject.SetActive( true );
				break;
			
			case ShopTableType.CrystalShopTable:
	            _crystalShop.gameObject.SetActive( true );
				break;
			
			case ShopTableType.InventoryTable:
		        _inventoryShop.gameObject.SetActive( true );
				break;
			
			case ShopTableType.EventShopTable:
		        _eventShop.gameObject.SetActive( true );
				break;
		}
    }

    void BuyCrystal( GameObject obj )
    {
        GLog.Debug.Log( "BuyCrystal : " + obj.name );
    }


    /// <summary>
    /// Closes in layers: an open terms popup first, then whatever the crystal shop handles itself
    /// (it returns true when it did), and only then the whole window.
    /// </summary>
    public override void OnClickBackButton()
    {
        if(_popCaluse01.activeSelf)
        {
            _popCaluse01.SetActive(false);
            return;
        }
        else if (_popCaluse02.activeSelf)
        {
            _popCaluse02.SetActive(false);
            return;
        }
        else if( _crystalShop.OnClickBackButton() )
		        return;

        if (gameObject.activeSelf != false)
            gameObject.SetActive(false);
    }
	
	public	void	GetShopVersion(ShopTableType shopType)//진입시점에 각 상점마다 Ver보내서 확인해보자
	{
		MetaNetworkManager.SendShopVersion( RecvShopVersion, shopType );
	}
	
	public	void	RecvShopVersion( System.Object req, ApiClient client )
	{
		MetaNetworkManager.Log( client.debugLogString );
		Overlay.instance.DeactivateLoadingIndicatorReq( req );
		PktShopVersion	packet = (PktShopVersion)req;
		// The server's type string is uppercased and parsed ignoring case, so any casing maps to
		// the matching enum name; an unknown name makes Enum.Parse throw.
		ShopTableType	shopType = (ShopTableType)Enum.Parse( typeof( ShopTableType ), packet.response.ShopType.ToUpper(), true );
		
		if( packet.response.Ver != _shopTableVersion[ (int)shopType ] )//다르다면???
		{
			// Only the package, dia and crystal shops are refetched when versions differ; other
			// types fall through and nothing is shown.
			switch( shopType )
			{
				case ShopTableType.PackageConfig:
					MetaNetworkManager.SendPackageShopInfo( PackageShop.RecvPackageShopInfo );
					break;
					
				case ShopTableType.DiaShopTable:
					MetaNetworkManager.SendDiaShopInfo( DiaShop.RecvDiaShopInfo );
					break;

				case ShopTableType.CrystalShopTable:
					MetaNetworkManager.SendCrystalShopInfo( _crystalShop.RecvCrystalShopInfo );
					break;
			}
		}
		else
		{
            // A page reserved before entry is selected once, then cleared so it is not applied
            // again, and the package shop is marked for update and reinitialised.
            if (!PackageShop.ReservedPageTypeString.IsNoneOrEmpty())
            {
                _packageShop.SelectPageIndex(PackageShop.ReservedPageTypeString, PackageShop.isRandomPackageShow);
                PackageShop.ReservedPageTypeString = string.Empty;
                _packageShop.needToUpdatePackageShop = true;
                _packageShop.Init(false);
            }

            ShowShopObj(shopType);
		}
	}
    #endregion
}
