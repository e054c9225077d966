/*
 * Pairs the name "EquipGrowData" with static int fields that start at -1, plus one count field for
 * the numbered Level_ group.
 */
using UnityEngine;

public class EquipGrowDataManifest {
	
	public EquipGrowDataManifest(){ }


	public const string DATA_NAME = "EquipGrowData";

	public static int GrowType = -1;
	public static int Rarity = -1;
	public static int StatusType = -1;
	public static int CalcType = -1;
	public static int BaseWeight = -1;
	/// <summary>
	/// Holds 10, the size of the Level_1 through Level_10 run below; unlike the other fields it
	/// starts positive.
	/// </summary>
	public static int Level__COUNT = 10;
	public static int Level_1 = -1;
	public static int Level_2 = -1;
	public static int Level_3 = -1;
	public static int Level_4 = -1;
	public static int Level_5 = -1;
	public static int Level_6 = -1;
	public static int Level_7 = -1;
	public static int Level_8 = -1;
	public static int Level_9 = -1;
	public static int Level_10 = -1;
}
