/*
 * Column positions for the "AvatarData" sheet, kept in static fields so every reader shares a
 * single set. The constructor does nothing, because all values live on the type itself and start
 * at -1.
 */
using UnityEngine;

/// <summary>
/// Column-index table for the AvatarData sheet. Each index is -1 until loaded.
/// </summary>
public class AvatarDataManifest {
	
	public AvatarDataManifest(){ }


	public const string DATA_NAME = "AvatarData";

	public static int AvatarID = -1;
	public static int EquipClass = -1;
	public static int EquipRank = -1;
	public static int EquipSlotType = -1;
	public static int FixedOptionID1 = -1;
	public static int FixedOptionID2 = -1;
	public static int FixedOptionID3 = -1;
	public static int GachaRatio = -1;
	public static int HideOtherParts = -1;
	public static int IsRandomDrop = -1;
	public static int NameStringID = -1;
	public static int SellingCrystalPrice = -1;
	public static int SellingPrice = -1;
	public static int SetOptionType = -1;
	/// <summary>
	/// The leading underscore lets a name that begins with a digit be a valid C# identifier.
	/// </summary>
	public static int _3Ddata = -1;
}
