/*
 * Names the data set "BaseSkillData" through a compile-time constant. Its other values sit in
 * static int fields that start at -1 and belong to the type, not to instances.
 */
using UnityEngine;

public class BaseSkillDataManifest {
	
	public BaseSkillDataManifest(){ }


	public const string DATA_NAME = "BaseSkillData";

	public static int Skill_ID = -1;
	public static int ChangeAniAttributeSkill = -1;
	public static int Animation_ID = -1;
	public static int AttributeConditional_Animation_ID = -1;
	public static int PreviewAniName = -1;
	public static int PreviewBreakTime = -1;
	public static int Skill_Name = -1;
	public static int Category = -1;
	public static int Class_ID = -1;
	public static int PromotionLevel = -1;
	public static int Require_Level = -1;
	public static int PromotionQuestID = -1;
	/// <summary>
	/// Set to 2, the number of numbered Skill_Attribute fields that follow, Skill_Attribute1 and
	/// Skill_Attribute2.
	/// </summary>
	public static int Skill_Attribute_COUNT = 2;
	public static int Skill_Attribute1 = -1;
	public static int Skill_Attribute2 = -1;
	public static int Skill_Explanation = -1;
	public static int Skill_Condition = -1;
	public static int Skill_Damage_Grade = -1;
	public static int Skill_Stun_Grade = -1;
	public static int Stamina_Consumption = -1;
	public static int Command_Img = -1;
	public static int Icon_Img = -1;
}
