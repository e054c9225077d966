using UnityEngine;

/// <summary>
/// Column-index table for the AchievementInfoTable sheet. Each index is -1 until loaded.
/// </summary>
public class AchievementInfoTableManifest {
	
	public AchievementInfoTableManifest(){ }


	public const string DATA_NAME = "AchievementInfoTable";

	public static int AchievementDescID = -1;
	public static int AchievementNameID = -1;
	public static int Category = -1;
	public static int ContentsType = -1;
	public static int GroupID = -1;
	public static int IconName = -1;
	public static int TermsFooterDescID = -1;
}
