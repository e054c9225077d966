/*
 * Holds one banner record: an integer index, a ShowShopType value choosing one of six shop kinds,
 * and an image name string.
 */
using UnityEngine;
using System;

public class ShopBannerData
{
    public enum ShowShopType
    {
        DiaShop,
        PackageShop,
        CrystalShop,
        EventShop,
        InventoryShop,
        KeyShop
    }

    public int                      indexID;
    public ShopBannerData.ShowShopType  Type;
    public string                   BannerImage;
}
