/*
 * Holds the name "RandomRewardData" and twenty-nine static int fields, each starting at -1. There
 * are no count fields, so every entry is named individually.
 */
using UnityEngine;

public class RandomRewardDataManifest {
	
	public RandomRewardDataManifest(){ }


	public const string DATA_NAME = "RandomRewardData";

	public static int UniqueID = -1;
	public static int ItemType = -1;
	public static int EquipmentID = -1;
	public static int ClassType = -1;
	/// <summary>
	/// Thirteen equipment-slot named fields follow, from Weapon to Tail.
	/// </summary>
	public static int Weapon = -1;
	public static int SubWeapon = -1;
	public static int Helmet = -1;
	public static int Body = -1;
	public static int Leg = -1;
	public static int Glove = -1;
	public static int Boots = -1;
	public static int Accessory = -1;
	public static int Hat = -1;
	public static int Dress = -1;
	public static int DecoWeapon = -1;
	public static int Wing = -1;
	public static int Tail = -1;
	/// <summary>
	/// Six rank fields, Rank_C through Rank_SSS, each a plain -1 int.
	/// </summary>
	public static int Rank_C = -1;
	public static int Rank_B = -1;
	public static int Rank_A = -1;
	public static int Rank_S = -1;
	public static int Rank_SS = -1;
	public static int Rank_SSS = -1;
	/// <summary>
	/// Six element-named fields close the class, Fire through Void.
	/// </summary>
	public static int Fire = -1;
	public static int Ice = -1;
	public static int Wind = -1;
	public static int Light = -1;
	public static int Dark = -1;
	public static int Void = -1;
}
