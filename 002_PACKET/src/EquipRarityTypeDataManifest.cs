/*
 * Ties the constant "EquipRarityTypeData" to five static int fields, all -1 until other code
 * assigns them.
 */
using UnityEngine;

public class EquipRarityTypeDataManifest {
	
	public EquipRarityTypeDataManifest(){ }


	public const string DATA_NAME = "EquipRarityTypeData";

	public static int RarityType = -1;
	public static int Rarity = -1;
	public static int RarityGoldCost = -1;
	public static int ADD_SupplyExp = -1;
	public static int Status = -1;
}
