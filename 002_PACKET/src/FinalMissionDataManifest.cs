/*
 * Ties the name "FinalMissionData" to five static int fields, all -1 until set elsewhere.
 */
using UnityEngine;

public class FinalMissionDataManifest {
	
	public FinalMissionDataManifest(){ }


	public const string DATA_NAME = "FinalMissionData";

	public static int Grade = -1;
	public static int TermsValue = -1;
	public static int RewardType = -1;
	public static int RewardID = -1;
	public static int RewardCount = -1;
}
