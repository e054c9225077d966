/*
 * Holds the constant "EquipGradeUpData" and nine static int fields set to -1 at type
 * initialization. Because they are static, a value assigned once is shared by every reader.
 */
using UnityEngine;

public class EquipGradeUpDataManifest {
	
	public EquipGradeUpDataManifest(){ }


	public const string DATA_NAME = "EquipGradeUpData";

	public static int Rank = -1;
	public static int Grade = -1;
	public static int IncreaseWeight = -1;
	public static int NeedGold = -1;
	public static int Ratio = -1;
	public static int MaterialItemId = -1;
	public static int MaterialItemCount = -1;
	public static int JellyCount = -1;
	public static int EffectID = -1;
}
