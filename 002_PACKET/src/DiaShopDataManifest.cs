using UnityEngine;

/// <summary>
/// Column-index table for the DiaShopData sheet. Each index is -1 until loaded.
/// </summary>
public class DiaShopDataManifest {
	
	public DiaShopDataManifest(){ }


	public const string DATA_NAME = "DiaShopData";

	public static int BonusCashCount = -1;
	public static int BuyPrice = -1;
	public static int CashCount = -1;
	public static int EventChack = -1;
	public static int MoneyType = -1;
	public static int OsType = -1;
	public static int ProductID = -1;
	public static int ShopIcon = -1;
	public static int ShopId = -1;
	public static int ViewPrice = -1;
}
