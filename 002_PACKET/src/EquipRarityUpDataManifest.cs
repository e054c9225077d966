/*
 * Pairs "EquipRarityUpData" with two static int fields starting at -1.
 */
using UnityEngine;

public class EquipRarityUpDataManifest {
	
	public EquipRarityUpDataManifest(){ }


	public const string DATA_NAME = "EquipRarityUpData";

	public static int EquipRarity = -1;
	public static int NeeGold = -1;
}
