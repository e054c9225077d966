/*
 * Holds the constant name "AttributeSkillData" and a set of static int fields shared across the
 * process. Every field starts at -1 except EffectValue_COUNT, and nothing here assigns them later.
 */
using UnityEngine;

public class AttributeSkillDataManifest {
	
	public AttributeSkillDataManifest(){ }


	/// <summary>
	/// DATA_NAME is const, so its value is compiled into any other assembly that reads it, and
	/// those callers need a rebuild after an edit.
	/// </summary>
	public const string DATA_NAME = "AttributeSkillData";

	public static int Skill_ID = -1;
	public static int Skill_Attribute_ID = -1;
	public static int Base_Skill_ID = -1;
	public static int Skill_Name = -1;
	public static int Skill_Explanation = -1;
	public static int Class_ID = -1;
	public static int Skill_Level = -1;
	public static int Max__Attribute = -1;
	public static int PromotionLevel = -1;
	public static int Require_Level = -1;
	public static int Consume_Gold = -1;
	public static int Consume_SP = -1;
	public static int ChangeAniName = -1;
	public static int PreviewAniName = -1;
	public static int PreviewBreakTime = -1;
	public static int EffectType = -1;
	/// <summary>
	/// Unlike its neighbours this starts at 2, matching EffectValue1 and EffectValue2 declared
	/// right after it. It is static and not const, so it can still be reassigned.
	/// </summary>
	public static int EffectValue_COUNT = 2;
	public static int EffectValue1 = -1;
	public static int EffectValue2 = -1;
	public static int UnconditionalStatusEffect = -1;
	public static int PerHitStatusEffect = -1;
	public static int PerHitStatusEffectRatio = -1;
	public static int PerKillStatusEffect = -1;
	public static int PerDamageStatusEffect = -1;
	public static int PerDamageStatusEffectRatio = -1;
	public static int Icon_Img = -1;
	public static int Skill_Condition = -1;
	public static int Skill_Damage_Grade = -1;
	public static int Skill_Stun_Grade = -1;
	public static int Stamina_Consumption = -1;
	public static int Command_Img = -1;
}
