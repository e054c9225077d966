/*
 * Ties the constant "SocialAchievementData" to five static int fields, each initialized to -1 and
 * shared across the process.
 */
using UnityEngine;

public class SocialAchievementDataManifest {
	
	public SocialAchievementDataManifest(){ }


	public const string DATA_NAME = "SocialAchievementData";

	public static int IndexId = -1;
	public static int Enum = -1;
	public static int aOSMarketKey = -1;
	public static int iOSMarketKey = -1;
	public static int Count = -1;
}
