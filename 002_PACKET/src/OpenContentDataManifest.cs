/*
 * Pairs "OpenContentData" with three static int fields initialized to -1.
 */
using UnityEngine;

public class OpenContentDataManifest {
	
	public OpenContentDataManifest(){ }


	public const string DATA_NAME = "OpenContentData";

	public static int IndexId = -1;
	public static int OpenContentName = -1;
	public static int PreQuestID = -1;
}
