/*
 * Holds the constant "QuestInfoData", many single static int fields starting at -1, and five count
 * fields for numbered groups. Each count field holds 3 except OpenQuest_Vol_COUNT, which holds 2.
 */
using UnityEngine;

public class QuestInfoDataManifest {
	
	public QuestInfoDataManifest(){ }


	public const string DATA_NAME = "QuestInfoData";

	public static int Category = -1;
	public static int ChapterID = -1;
	public static int QuestID = -1;
	public static int DifficultyLevel = -1;
	public static int SuggestBattlePower = -1;
	public static int Type = -1;
	public static int QuestImage = -1;
	public static int StoryID = -1;
	public static int MissionID = -1;
	public static int MonLevel = -1;
	public static int QuestElemental = -1;
	public static int Repeat = -1;
	public static int SubjectID = -1;
	public static int DescriptionID = -1;
	public static int RewardID = -1;
	public static int RepeatRewardID = -1;
	/// <summary>
	/// 3 covers HardRewardID1 through HardRewardID3.
	/// </summary>
	public static int HardRewardID_COUNT = 3;
	public static int HardRewardID1 = -1;
	public static int HardRewardID2 = -1;
	public static int HardRewardID3 = -1;
	public static int Chest_RewardID = -1;
	public static int Gchest_RewardID = -1;
	/// <summary>
	/// The group prefix ends in 0, so the slot digit follows it: TreasureReward01, 02 and 03 make
	/// up the three.
	/// </summary>
	public static int TreasureReward0_COUNT = 3;
	public static int TreasureReward01 = -1;
	public static int TreasureReward02 = -1;
	public static int TreasureReward03 = -1;
	public static int AdventurePoint = -1;
	public static int MinAccountLevel = -1;
	public static int OpenQuest_Type = -1;
	/// <summary>
	/// 2 covers OpenQuest_Vol1 and OpenQuest_Vol2.
	/// </summary>
	public static int OpenQuest_Vol_COUNT = 2;
	public static int OpenQuest_Vol1 = -1;
	public static int OpenQuest_Vol2 = -1;
	public static int NextOpenQuestList = -1;
	public static int NextQuestID = -1;
	public static int AutoRunQuestID = -1;
	public static int AreaID = -1;
	/// <summary>
	/// ClearRank and RewardCash each count 3. They are declared interleaved by slot, rank before
	/// cash, from slot 1 to slot 3.
	/// </summary>
	public static int ClearRank_COUNT = 3;
	public static int ClearRank1 = -1;
	public static int RewardCash_COUNT = 3;
	public static int RewardCash1 = -1;
	public static int ClearRank2 = -1;
	public static int RewardCash2 = -1;
	public static int ClearRank3 = -1;
	public static int RewardCash3 = -1;
}
