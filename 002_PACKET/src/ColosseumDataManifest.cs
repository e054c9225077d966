/*
 * Holds the constant name "ColosseumData" and eight static int fields, all -1 at type
 * initialization. Because they are static, one assignment is seen by every reader in the process.
 */
using UnityEngine;

public class ColosseumDataManifest {
	
	public ColosseumDataManifest(){ }


	public const string DATA_NAME = "ColosseumData";

	public static int ColosseumID = -1;
	public static int PartyMemberLimit = -1;
	public static int MissionID = -1;
	public static int PvpListUpdateCoolTime = -1;
	public static int PvpListUpdateCostCount = -1;
	public static int MatchPvpListCount = -1;
	public static int BattleTimeLimit = -1;
	public static int PvpListResetCount = -1;
}
