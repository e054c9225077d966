/*
 * Pairs the name "EquipGradeEffectData" with four static int fields starting at -1. They are kept
 * apart from the same-named fields of EquipGradeEffectTableManifest.
 */
using UnityEngine;

public class EquipGradeEffectDataManifest {
	
	public EquipGradeEffectDataManifest(){ }


	public const string DATA_NAME = "EquipGradeEffectData";

	public static int EffectID = -1;
	public static int ClassType = -1;
	public static int Bone = -1;
	public static int EffectData = -1;
}
