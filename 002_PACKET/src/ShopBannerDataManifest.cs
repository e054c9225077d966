/*
 * Pairs "ShopBannerData" with three static int fields that start at -1.
 */
using UnityEngine;

public class ShopBannerDataManifest {
	
	public ShopBannerDataManifest(){ }


	public const string DATA_NAME = "ShopBannerData";

	public static int IndexId = -1;
	public static int ShowShop = -1;
	public static int BannerImg = -1;
}
