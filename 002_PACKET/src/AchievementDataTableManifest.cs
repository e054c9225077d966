using UnityEngine;

/// <summary>
/// Column-index table for the AchievementDataTable sheet. Each index is -1 until loaded.
/// </summary>
public class AchievementDataTableManifest {
	
	public AchievementDataTableManifest(){ }


	public const string DATA_NAME = "AchievementDataTable";

	public static int AchievementID = -1;
	public static int Category = -1;
	public static int Grade = -1;
	public static int GroupID = -1;
	public static int RewardCount = -1;
	public static int RewardID = -1;
	public static int RewardStatus = -1;
	public static int RewardType = -1;
	public static int TermsType = -1;
	public static int TermsValue = -1;
}
