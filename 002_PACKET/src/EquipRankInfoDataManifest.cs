using UnityEngine;

/// <summary>
/// Column-index table for the EquipRankInfoData sheet. Each index is -1 until loaded.
/// </summary>
public class EquipRankInfoDataManifest {
	
	public EquipRankInfoDataManifest(){ }


	public const string DATA_NAME = "EquipRankInfoData";

	public static int MaxGrade = -1;
	public static int MaxRarity = -1;
	public static int Rank = -1;
	public static int SocketCount = -1;
}
