using UnityEngine;

/// <summary>
/// Column-index table for the EventMonsterData sheet. Each index is -1 until loaded.
/// </summary>
public class EventMonsterDataManifest {
	
	public EventMonsterDataManifest(){ }


	public const string DATA_NAME = "EventMonsterData";

	public static int Count = -1;
	public static int CustomAI = -1;
	public static int CustomAnimation = -1;
	public static int DelayTime = -1;
	public static int GroupID = -1;
	public static int MonID = -1;
	public static int PrevRegen = -1;
	public static int RandomGroup = -1;
	public static int Ratio = -1;
	public static int RewardID = -1;
	public static int TriggerType = -1;
}
