/*
 * Binds the constant "NormalWeaponCl" to eight static int fields at -1. Assigning one leaves the
 * same-named fields of sibling classes untouched.
 */
using UnityEngine;

public class NormalWeaponClManifest {
	
	public NormalWeaponClManifest(){ }


	public const string DATA_NAME = "NormalWeaponCl";

	public static int UniqueID = -1;
	public static int RewardType = -1;
	public static int RewardID = -1;
	public static int RewardCount = -1;
	public static int Ratio = -1;
	public static int IsPreview = -1;
	public static int IsPickUp = -1;
	public static int IsBonus = -1;
}
