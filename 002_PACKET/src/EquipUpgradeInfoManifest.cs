/*
 * Binds the name "EquipUpgradeInfo" to six static int fields, Grade plus five letter-named ones,
 * all -1.
 */
using UnityEngine;

public class EquipUpgradeInfoManifest {
	
	public EquipUpgradeInfoManifest(){ }


	public const string DATA_NAME = "EquipUpgradeInfo";

	public static int Grade = -1;
	public static int C = -1;
	public static int B = -1;
	public static int A = -1;
	public static int S = -1;
	public static int SS = -1;
}
