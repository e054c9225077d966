/*
 * Binds the constant "EquipLevelTypeData" to five static int fields, each -1 until assigned
 * elsewhere.
 */
using UnityEngine;

public class EquipLevelTypeDataManifest {
	
	public EquipLevelTypeDataManifest(){ }


	public const string DATA_NAME = "EquipLevelTypeData";

	public static int LevelType = -1;
	public static int Level = -1;
	public static int LevelGoldCost = -1;
	public static int ADD_SupplyExp = -1;
	public static int Status = -1;
}
