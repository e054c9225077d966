/*
 * Binds the name "MonsterAppearTable" to four static int fields, all initialized to -1.
 */
using UnityEngine;

public class MonsterAppearTableManifest {
	
	public MonsterAppearTableManifest(){ }


	public const string DATA_NAME = "MonsterAppearTable";

	public static int Monster_ID = -1;
	public static int Camera_Name = -1;
	public static int UI_Prefab = -1;
	public static int Appear_Text = -1;
}
