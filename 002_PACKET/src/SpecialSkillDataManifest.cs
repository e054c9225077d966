/*
 * Holds the constant "SpecialSkillData" and static int fields starting at -1, with one count field
 * of 2 for the FaceMat group.
 */
using UnityEngine;

public class SpecialSkillDataManifest {
	
	public SpecialSkillDataManifest(){ }


	public const string DATA_NAME = "SpecialSkillData";

	public static int Skill_ID = -1;
	public static int Animation_ID = -1;
	public static int Skill_Name = -1;
	public static int PreviewAniName = -1;
	public static int PreviewBreakTime = -1;
	public static int Skill_Explanation = -1;
	public static int Category = -1;
	public static int Class_ID = -1;
	public static int Skill_Level = -1;
	public static int PromotionLevel = -1;
	public static int Icon_Img = -1;
	public static int Intro_Animation_ID = -1;
	public static int IntroCamPrefab = -1;
	public static int IntroCamAni = -1;
	/// <summary>
	/// 2 covers FaceMat1 and FaceMat2. FaceTime1, declared between them, belongs to no count field.
	/// </summary>
	public static int FaceMat_COUNT = 2;
	public static int FaceMat1 = -1;
	public static int FaceTime1 = -1;
	public static int FaceMat2 = -1;
}
