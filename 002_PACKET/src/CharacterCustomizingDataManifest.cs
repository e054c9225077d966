/*
 * Pairs the constant "CharacterCustomizingData" with twelve static int fields starting at -1.
 */
using UnityEngine;

public class CharacterCustomizingDataManifest {
	
	/// <summary>
	/// The empty constructor creates instances with no state of their own, since every member is
	/// static or const.
	/// </summary>
	public CharacterCustomizingDataManifest(){ }


	public const string DATA_NAME = "CharacterCustomizingData";

	public static int UniqueID = -1;
	public static int ClassType = -1;
	public static int Type = -1;
	public static int Index = -1;
	public static int TypeValue = -1;
	public static int IconName = -1;
	public static int CostID = -1;
	public static int CostAmount = -1;
	public static int IsVisible = -1;
	public static int ColorType = -1;
	public static int HairShininess = -1;
	public static int HairIntensity = -1;
}
