/*
 * Holds the name "PvpRankData" and twelve static int fields, every one -1 at type initialization.
 * The Int and Float suffixes on the two reward-range fields are only part of the names; both
 * fields are plain ints.
 */
using UnityEngine;

public class PvpRankDataManifest {
	
	public PvpRankDataManifest(){ }


	public const string DATA_NAME = "PvpRankData";

	public static int PvpRankID = -1;
	public static int ColosseumID = -1;
	public static int AiDifficulty = -1;
	public static int TierNameID = -1;
	public static int TierIcon = -1;
	public static int MinBattlePoint = -1;
	public static int ResetBattlePoint = -1;
	public static int RewardRange_Max_Int = -1;
	public static int RewardRange_Max_Float = -1;
	public static int CheckRewardRange = -1;
	public static int RewardGroupID = -1;
	public static int PlayReward = -1;
}
