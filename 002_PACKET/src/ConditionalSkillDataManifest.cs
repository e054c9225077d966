/*
 * Keeps the constant "ConditionalSkillData" alongside seven static int fields; each reads -1 until
 * some other code stores a value.
 */
using UnityEngine;

public class ConditionalSkillDataManifest {
	
	public ConditionalSkillDataManifest(){ }


	public const string DATA_NAME = "ConditionalSkillData";

	public static int SkillId = -1;
	public static int StatusEffectConditionID = -1;
	public static int CriticalRate = -1;
	public static int ElementalDamage = -1;
	public static int SkillDamage = -1;
	public static int BuffStatusEffect = -1;
	public static int DebuffStatusEffect = -1;
}
