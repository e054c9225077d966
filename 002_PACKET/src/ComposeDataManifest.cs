/*
 * Ties the constant "ComposeData" to six static int fields, each initialized to -1 and shared by
 * all code.
 */
using UnityEngine;

public class ComposeDataManifest {
	
	public ComposeDataManifest(){ }


	public const string DATA_NAME = "ComposeData";

	public static int Category = -1;
	public static int GoldCost = -1;
	public static int MaterialItemID = -1;
	public static int MaterialItemCount = -1;
	public static int ResultItemID = -1;
	public static int ResultItemCount = -1;
}
