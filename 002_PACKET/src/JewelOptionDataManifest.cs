/*
 * Pairs "JewelOptionData" with static int fields at -1 and two count fields, each 2, for the
 * weapon and armor option types.
 */
using UnityEngine;

public class JewelOptionDataManifest {
	
	public JewelOptionDataManifest(){ }


	public const string DATA_NAME = "JewelOptionData";

	public static int ItemId = -1;
	public static int WeaponOptionType_COUNT = 2;
	public static int WeaponOptionType1 = -1;
	/// <summary>
	/// Value sits between WeaponOptionType1 and WeaponOptionType2 and belongs to neither numbered
	/// group.
	/// </summary>
	public static int Value = -1;
	public static int WeaponOptionType2 = -1;
	public static int ArmorOptionType_COUNT = 2;
	public static int ArmorOptionType1 = -1;
	public static int ArmorOptionType2 = -1;
}
