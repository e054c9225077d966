/*
 * Pairs the constant "EquipMakeInfo" with seven static int fields, each starting at -1 and shared
 * across the process.
 */
using UnityEngine;

public class EquipMakeInfoManifest {
	
	public EquipMakeInfoManifest(){ }


	public const string DATA_NAME = "EquipMakeInfo";

	public static int Category = -1;
	public static int QuestID = -1;
	public static int GroupID = -1;
	public static int GroupNameID = -1;
	public static int GroupDescID = -1;
	public static int GroupImageName = -1;
	public static int MakeTypeIcon = -1;
}
