/*
 * Holds "EquipLevelUpData" with static int fields starting at -1 and a count for the rarity group.
 */
using UnityEngine;

public class EquipLevelUpDataManifest {
	
	public EquipLevelUpDataManifest(){ }


	public const string DATA_NAME = "EquipLevelUpData";

	public static int EquipLevel = -1;
	/// <summary>
	/// Set to 7 because the numbered fields run zero-based from NeeGold_Rarity0 to NeeGold_Rarity6,
	/// so suffixes 0 through 6 give seven.
	/// </summary>
	public static int NeeGold_Rarity_COUNT = 7;
	public static int NeeGold_Rarity0 = -1;
	public static int NeeGold_Rarity1 = -1;
	public static int NeeGold_Rarity2 = -1;
	public static int NeeGold_Rarity3 = -1;
	public static int NeeGold_Rarity4 = -1;
	public static int NeeGold_Rarity5 = -1;
	public static int NeeGold_Rarity6 = -1;
}
