/*
 * Pairs the constant string "false" with three static int fields that start at -1.
 */
using UnityEngine;

public class falseManifest {
	
	public falseManifest(){ }


	public const string DATA_NAME = "false";

	public static int RuneItemID = -1;
	public static int WeaponOptionID = -1;
	public static int ArmorOptionID = -1;
}
