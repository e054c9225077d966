/*
 * Holds the constant "DailyMissionData" and ten static int fields, each -1 from type
 * initialization. The fields live on the type, so the empty constructor adds nothing per instance.
 */
using UnityEngine;

public class DailyMissionDataManifest {
	
	public DailyMissionDataManifest(){ }


	public const string DATA_NAME = "DailyMissionData";

	public static int DailyMissionID = -1;
	public static int ContentsType = -1;
	public static int DailyMission_Name = -1;
	public static int DailyMission_Desc = -1;
	public static int IconName = -1;
	public static int MissionType = -1;
	public static int CompleteValue = -1;
	public static int RewardType = -1;
	public static int RewardID = -1;
	public static int RewardCount = -1;
}
