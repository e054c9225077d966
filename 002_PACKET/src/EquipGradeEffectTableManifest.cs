/*
 * Uses the same four field names as EquipGradeEffectDataManifest, but under the name
 * "EquipGradeEffectTable" and with separate static storage, each starting at -1.
 */
using UnityEngine;

public class EquipGradeEffectTableManifest {
	
	public EquipGradeEffectTableManifest(){ }


	public const string DATA_NAME = "EquipGradeEffectTable";

	public static int EffectID = -1;
	public static int ClassType = -1;
	public static int Bone = -1;
	public static int EffectData = -1;
}
