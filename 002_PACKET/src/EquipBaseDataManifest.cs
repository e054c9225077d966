/*
 * Maps each column of the EquipBaseData sheet to a static column index, so cells can be read by
 * field name instead of by position. All members are static, so instances carry no state.
 * DATA_NAME is the sheet the indices are resolved for, the same way GeneralSetting passes its own
 * manifest's DATA_NAME to TableManager.GetDataColumnIndices.
 */
using UnityEngine;

/// <summary>
/// Column-index table for the EquipBaseData sheet. Each index is -1 until loaded.
/// </summary>
public class EquipBaseDataManifest {
	
	public EquipBaseDataManifest(){ }


	public const string DATA_NAME = "EquipBaseData";

	public static int BreakRewardGroup = -1;
	public static int ElementalType = -1;
	public static int EquipClass = -1;
	public static int EquipPromotionID = -1;
	public static int EquipRank = -1;
	public static int EquipSlotType = -1;
	public static int EquipmentID = -1;
	public static int FixedOptionID = -1;
	public static int GrowType = -1;
	public static int HideOtherParts = -1;
	public static int IsEquip = -1;
	public static int IsMake = -1;
	public static int LegendaryOptionID = -1;
	public static int NameStringID = -1;
	public static int OptionCount = -1;
	public static int OptionType = -1;
	public static int PromotionTargetID = -1;
	public static int SellingCrystalPrice = -1;
	public static int SellingPrice = -1;
	public static int SetOptionType = -1;
	public static int Status = -1;
	public static int SupplyExp = -1;
	public static int _3Ddata = -1;
}
