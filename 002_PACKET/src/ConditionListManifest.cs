/*
 * Pairs the name "ConditionList" with four static int fields that start at -1.
 */
using UnityEngine;

public class ConditionListManifest {
	
	public ConditionListManifest(){ }


	public const string DATA_NAME = "ConditionList";

	public static int ClassId = -1;
	public static int ConditionType = -1;
	public static int Parameter = -1;
	public static int Comparison = -1;
}
