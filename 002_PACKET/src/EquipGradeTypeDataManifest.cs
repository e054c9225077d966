/*
 * Ties the constant "EquipGradeTypeData" to six static int fields, every one -1 until set from
 * outside this class.
 */
using UnityEngine;

public class EquipGradeTypeDataManifest {
	
	public EquipGradeTypeDataManifest(){ }


	public const string DATA_NAME = "EquipGradeTypeData";

	public static int GradeType = -1;
	public static int Grade = -1;
	public static int GradeGoldCost = -1;
	public static int ADD_SupplyExp = -1;
	public static int BaseRatio = -1;
	public static int BonusRatio = -1;
}
