/*
 * Binds the constant "PvpBotTable" to six static int fields, each -1 until other code stores a
 * value.
 */
using UnityEngine;

public class PvpBotTableManifest {
	
	public PvpBotTableManifest(){ }


	public const string DATA_NAME = "PvpBotTable";

	public static int UniqueID = -1;
	public static int BotNameString = -1;
	public static int BattlePowerRankMin = -1;
	public static int BattlePowerRankMax = -1;
	public static int BotTier = -1;
	public static int BotDataBattlePoint = -1;
}
