/*
 * Holds the constant "EventBuffData" and four static int fields, each initialized to -1.
 */
using UnityEngine;

public class EventBuffDataManifest {
	
	public EventBuffDataManifest(){ }


	public const string DATA_NAME = "EventBuffData";

	public static int UniqueID = -1;
	public static int EventName = -1;
	public static int IconImg = -1;
	public static int Desc = -1;
}
