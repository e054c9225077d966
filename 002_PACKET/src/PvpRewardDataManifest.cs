/*
 * Ties the constant "PvpRewardData" to five static int fields, each starting at -1.
 */
using UnityEngine;

public class PvpRewardDataManifest {
	
	public PvpRewardDataManifest(){ }


	public const string DATA_NAME = "PvpRewardData";

	public static int UniqueID = -1;
	public static int RewardGroupID = -1;
	public static int RewardType = -1;
	public static int RewardID = -1;
	public static int RewardCount = -1;
}
