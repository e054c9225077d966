#region using

using System.Collections.Generic;

#endregion

#region Header Only Json

/// <summary>
///     상점 버전 요청 Json
/// </summary>
public class JsonShopVersion
{
    /// <summary>
    /// Sent so the server can compare the client's shop version, Ver, for ShopType.
    /// </summary>
    public string ShopType;
    public int Ver;
}

/// <summary>
///     패키지 상점 정보 수신 JSON
/// </summary>
public class JsonPackageShopInfo
{
    public int Ver;
    /// <summary>
    /// Starts as an empty list, so when a deserializer leaves the key unset the list is empty
    /// rather than null.
    /// </summary>
    public List<PackageShopTable> PackageShopList = new List<PackageShopTable>();
}

/// <summary>
///     다이아 상점 정보 수신 Json
/// </summary>
public class JsonDiaShopInfo
{
    public int Ver;
    public List<DiaShopTable> DiaShopList = new List<DiaShopTable>();
}

/// <summary>
///     크리스탈 상점 정보 수신 Json
/// </summary>
public class JsonCrystalShopInfo
{
    public int Ver;
    public List<CrystalShopTable> CrystalShopList = new List<CrystalShopTable>();
}

/// <summary>
///     이벤트 상점 정보 수신 Json
/// </summary>
public class JsonEventShopInfo
{
    public string LastRenewDate;
    public string NextRenewDate;
    public int Ver;
    /// <summary>
    /// Event shop items reuse the guild shop item shape, GuildShopData.
    /// </summary>
    public List<GuildShopData> EventShopData = new List<GuildShopData>();
}
#endregion

#region Shop Product Buy
/// <summary>
///     패키지 상품 구매 결과 Json
/// </summary>
public class JsonBuyPackageShop
{
    /// <summary>
    /// Underscore-prefixed names are the server's JSON keys and must not be renamed.
    /// </summary>
    public string _ostype;
    public string _productid;
    public int _shopid;
    public string _grouptype;
    /// <summary>
    /// Number of times this product has been bought.
    /// </summary>
    public int BuyProductCnt;

    public JsonPackageReward PackageReward;

    public string transaction_id;
    /// <summary>
    /// _cash and _free_cash hold the balances returned with the purchase result.
    /// </summary>
    public int _cash;
    public int _free_cash;
}

/// <summary>
///     다이아 상품 구매 결과 Json
/// </summary>
public class JsonBuyDiaShop
{
    public string _ostype;
    public string _productid;
    public int _shopid;
    public int _cashcount;
    public int _bonuscashcount;
    public int _viewprice;
    public int _buyprice;
    public int _cash;
    public int _free_cash;

    public string transaction_id;
}

/// <summary>
///     크리스탈 상점 상품 구매 결과
/// </summary>
public class JsonBuyCrystalShop
{
    public int _shopid;
    public string _namestring;
    public string _itemtype;
    public string _itemid;
    public int _buyprice;
    public int _amount;
    public int _crystal;
    /// <summary>
    /// _status and _msg carry this packet's result; it has no PacketBase success or err.
    /// </summary>
    public int _status;
    public string _msg;
    public int BuyProductCnt;
}

/// <summary>
///     열쇠 상점 구매 조회
/// </summary>
public class JsonBuykeyShop
{
    /// <summary>
    /// _pricetype names the currency paid, and _buyprice is the amount charged in it.
    /// </summary>
    public string _pricetype;
    public int _buyprice;
    public int _cash;
    public int _free_cash;
    public List<JsonItem> ItemDataList;
    public int _advpoint;
    public int _status;
    public string _msg;
}

#endregion
