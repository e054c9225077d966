using UnityEngine;

/// <summary>
/// Column-index table for the EquipPromotionData sheet. Each index is -1 until loaded.
/// </summary>
public class EquipPromotionDataManifest {
	
	public EquipPromotionDataManifest(){ }


	public const string DATA_NAME = "EquipPromotionData";

	public static int EquipPromotionID = -1;
	public static int MaterialCount_1 = -1;
	public static int MaterialCount_2 = -1;
	public static int MaterialCount_3 = -1;
	public static int MaterialCount_4 = -1;
	public static int MaterialID_1 = -1;
	public static int MaterialID_2 = -1;
	public static int MaterialID_3 = -1;
	public static int MaterialID_4 = -1;
	public static int PromotionGoldCost = -1;
}
