/*
 * Holds a static column index for each column of the EtcItemData sheet, so cells can be read by
 * field name. Nothing is stored per instance. DATA_NAME is the sheet name the indices are resolved
 * against.
 */
using UnityEngine;

/// <summary>
/// Column-index table for the EtcItemData sheet. Each index is -1 until loaded.
/// </summary>
public class EtcItemDataManifest {
	
	public EtcItemDataManifest(){ }


	/// <summary>
	/// The sheet name a lookup uses to resolve the indices above, as GeneralSetting does with its
	/// own manifest.
	/// </summary>
	public const string DATA_NAME = "EtcItemData";

	public static int BuyPrice = -1;
	public static int CashID = -1;
	public static int ElementalType = -1;
	public static int GachaTable = -1;
	public static int IsSellable = -1;
	public static int ItemCategory = -1;
	public static int ItemClass = -1;
	public static int ItemCoolTime = -1;
	public static int ItemID = -1;
	public static int MaxStackNumber = -1;
	public static int NameStringID = -1;
	public static int PossessMaxLimit = -1;
	public static int PotionStatusEffectID = -1;
	public static int PriceType = -1;
	public static int Rarity = -1;
	public static int SellPrice_Gold = -1;
	public static int SocketGoldCost = -1;
	public static int UseType = -1;
	public static int UseTypeTargetClass = -1;
	public static int UseTypeValue = -1;
	public static int _2DIcon = -1;
	public static int _2DIconFrame = -1;
}
