/*
 * Binds the name "DailyRewardData" to five static int fields, all starting at -1.
 */
using UnityEngine;

public class DailyRewardDataManifest {
	
	public DailyRewardDataManifest(){ }


	public const string DATA_NAME = "DailyRewardData";

	public static int RewardSet = -1;
	public static int Day = -1;
	public static int RewardType = -1;
	public static int RewardID = -1;
	public static int RewardCount = -1;
}
