/*
 * Holds the constant "RewardData", eight single static int fields and two numbered families: four
 * reward-group slots and twelve Etc slots, each slot made of three fields. The count fields hold 4
 * or 12, and every other field starts at -1.
 */
using UnityEngine;

public class RewardDataManifest {
	
	public RewardDataManifest(){ }


	public const string DATA_NAME = "RewardData";

	public static int RewardID = -1;
	public static int Gold = -1;
	public static int Cash = -1;
	public static int Crystal = -1;
	public static int AP = -1;
	public static int AccountEXP = -1;
	public static int CharacterEXP = -1;
	public static int CharacterSP = -1;
	/// <summary>
	/// Each of the first family's three count fields equals 4 and sits just before its slot-1
	/// field. Slot 1 therefore reads group, count and ratio, with a count field ahead of each.
	/// </summary>
	public static int RewardGroup_COUNT = 4;
	public static int RewardGroup1 = -1;
	public static int ItemCount_COUNT = 4;
	public static int ItemCount1 = -1;
	public static int ItemRatio_COUNT = 4;
	public static int ItemRatio1 = -1;
	/// <summary>
	/// From slot 2 the triples repeat without count fields, in the order group, count, ratio,
	/// through slot 4.
	/// </summary>
	public static int RewardGroup2 = -1;
	public static int ItemCount2 = -1;
	public static int ItemRatio2 = -1;
	public static int RewardGroup3 = -1;
	public static int ItemCount3 = -1;
	public static int ItemRatio3 = -1;
	public static int RewardGroup4 = -1;
	public static int ItemCount4 = -1;
	public static int ItemRatio4 = -1;
	/// <summary>
	/// The Etc family has the same layout with size 12: item ID, count and ratio per slot for slots
	/// 1 to 12, thirty-six numbered fields in all.
	/// </summary>
	public static int EtcItemID_COUNT = 12;
	public static int EtcItemID1 = -1;
	public static int EtcCount_COUNT = 12;
	public static int EtcCount1 = -1;
	public static int EtcRatio_COUNT = 12;
	public static int EtcRatio1 = -1;
	public static int EtcItemID2 = -1;
	public static int EtcCount2 = -1;
	public static int EtcRatio2 = -1;
	public static int EtcItemID3 = -1;
	public static int EtcCount3 = -1;
	public static int EtcRatio3 = -1;
	public static int EtcItemID4 = -1;
	public static int EtcCount4 = -1;
	public static int EtcRatio4 = -1;
	public static int EtcItemID5 = -1;
	public static int EtcCount5 = -1;
	public static int EtcRatio5 = -1;
	public static int EtcItemID6 = -1;
	public static int EtcCount6 = -1;
	public static int EtcRatio6 = -1;
	public static int EtcItemID7 = -1;
	public static int EtcCount7 = -1;
	public static int EtcRatio7 = -1;
	public static int EtcItemID8 = -1;
	public static int EtcCount8 = -1;
	public static int EtcRatio8 = -1;
	public static int EtcItemID9 = -1;
	public static int EtcCount9 = -1;
	public static int EtcRatio9 = -1;
	public static int EtcItemID10 = -1;
	public static int EtcCount10 = -1;
	public static int EtcRatio10 = -1;
	public static int EtcItemID11 = -1;
	public static int EtcCount11 = -1;
	public static int EtcRatio11 = -1;
	public static int EtcItemID12 = -1;
	public static int EtcCount12 = -1;
	public static int EtcRatio12 = -1;
}
