/*
 * Pairs "MiniGameSettingData" with three static int fields that start at -1.
 */
using UnityEngine;

public class MiniGameSettingDataManifest {
	
	public MiniGameSettingDataManifest(){ }


	public const string DATA_NAME = "MiniGameSettingData";

	public static int ID = -1;
	public static int Category = -1;
	public static int Value = -1;
}
