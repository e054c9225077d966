/*
 * Pairs the name string "AdvertisementData" with six static int fields, each starting at -1 until
 * other code assigns it.
 */
using UnityEngine;

public class AdvertisementDataManifest {
	
	public AdvertisementDataManifest(){ }


	public const string DATA_NAME = "AdvertisementData";

	public static int ID = -1;
	public static int IllustName = -1;
	public static int Start = -1;
	public static int End = -1;
	public static int Type = -1;
	public static int Value = -1;
}
