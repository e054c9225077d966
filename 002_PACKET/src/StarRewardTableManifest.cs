/*
 * Pairs the constant "StarRewardTable" with eight static int fields, each -1 at type
 * initialization. The empty constructor gives instances no state of their own.
 */
using UnityEngine;

public class StarRewardTableManifest {
	
	public StarRewardTableManifest(){ }


	public const string DATA_NAME = "StarRewardTable";

	public static int UniqueID = -1;
	public static int Category = -1;
	public static int ChapterID = -1;
	public static int StarCount = -1;
	public static int IconName = -1;
	public static int RewardType = -1;
	public static int RewardID = -1;
	public static int RewardCount = -1;
}
