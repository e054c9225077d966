/*
 * Holds the constant "EquipMake", six plain static int fields and eight numbered material slots of
 * three fields each. Every field starts at -1 except the three count fields, which each hold 8.
 */
using UnityEngine;

public class EquipMakeManifest {
	
	public EquipMakeManifest(){ }


	public const string DATA_NAME = "EquipMake";

	public static int Category = -1;
	public static int GroupID = -1;
	public static int MakeID = -1;
	public static int ResultItemType = -1;
	public static int ResultItemID = -1;
	public static int GoldCost = -1;
	/// <summary>
	/// The three count fields are declared just before slot 1, each one ahead of its type, ID or
	/// amount field. All equal 8, for slots 1 through 8.
	/// </summary>
	public static int MaterialItemType__COUNT = 8;
	public static int MaterialItemType_1 = -1;
	public static int MaterialItemID__COUNT = 8;
	public static int MaterialItemID_1 = -1;
	public static int MaterialItemAmount__COUNT = 8;
	public static int MaterialItemAmount_1 = -1;
	/// <summary>
	/// From slot 2 onward the fields come in repeating triples of type, then ID, then amount,
	/// ending with slot 8.
	/// </summary>
	public static int MaterialItemType_2 = -1;
	public static int MaterialItemID_2 = -1;
	public static int MaterialItemAmount_2 = -1;
	public static int MaterialItemType_3 = -1;
	public static int MaterialItemID_3 = -1;
	public static int MaterialItemAmount_3 = -1;
	public static int MaterialItemType_4 = -1;
	public static int MaterialItemID_4 = -1;
	public static int MaterialItemAmount_4 = -1;
	public static int MaterialItemType_5 = -1;
	public static int MaterialItemID_5 = -1;
	public static int MaterialItemAmount_5 = -1;
	public static int MaterialItemType_6 = -1;
	public static int MaterialItemID_6 = -1;
	public static int MaterialItemAmount_6 = -1;
	public static int MaterialItemType_7 = -1;
	public static int MaterialItemID_7 = -1;
	public static int MaterialItemAmount_7 = -1;
	public static int MaterialItemType_8 = -1;
	public static int MaterialItemID_8 = -1;
	public static int MaterialItemAmount_8 = -1;
}
