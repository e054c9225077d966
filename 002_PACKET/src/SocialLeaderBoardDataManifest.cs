/*
 * Binds the name "SocialLeaderBoardData" to five static int fields, all -1 until assigned by code
 * outside this class.
 */
using UnityEngine;

public class SocialLeaderBoardDataManifest {
	
	public SocialLeaderBoardDataManifest(){ }


	public const string DATA_NAME = "SocialLeaderBoardData";

	public static int LeaderBoardId = -1;
	public static int aOSLeaderBoardkey = -1;
	public static int iOSLeaderBoardkey = -1;
	public static int Enum = -1;
	public static int Point = -1;
}
