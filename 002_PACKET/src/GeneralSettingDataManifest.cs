/*
 * Pairs the constant "GeneralSettingData" with four static int fields starting at -1.
 */
using UnityEngine;

public class GeneralSettingDataManifest {
	
	public GeneralSettingDataManifest(){ }


	public const string DATA_NAME = "GeneralSettingData";

	public static int ID = -1;
	public static int Category = -1;
	public static int Value = -1;
	public static int Description = -1;
}
