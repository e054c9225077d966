using UnityEngine;

/// <summary>
/// Column-index table for the StatusEffectData sheet. Each index is -1 until loaded.
/// </summary>
public class StatusEffectDataManifest {
	
	public StatusEffectDataManifest(){ }


	public const string DATA_NAME = "StatusEffectData";

	public static int BoneName_1 = -1;
	public static int BoneName_2 = -1;
	public static int BoneName_3 = -1;
	public static int CoolTime = -1;
	public static int DestroyOnHitAction = -1;
	public static int Duration = -1;
	public static int Duration_MaxOverlap = -1;
	public static int EffectOffsetY = -1;
	public static int EffectPrefab = -1;
	public static int EffectTypeID1 = -1;
	public static int Icon_Display = -1;
	public static int Icon_SpriteName = -1;
	public static int LoopEffect = -1;
	public static int NoApplySEList = -1;
	public static int PVP_EffectTypeID1 = -1;
	public static int RemoveSEList = -1;
	public static int StatusEffect_Group = -1;
	public static int StatusEffect_Group_LV = -1;
	public static int StatusEffect_ID = -1;
	public static int Text_DescID = -1;
	public static int Text_NameID = -1;
	public static int Text_Param1 = -1;
	public static int Text_Param2 = -1;
	public static int Text_Param3 = -1;
	public static int Text_Param4 = -1;
	public static int Text_Param5 = -1;
	public static int Type_Alignment = -1;
	public static int Type_Caster = -1;
	public static int WithRotation = -1;
	/// <summary>
	/// Fixed count of consecutive columns starting at EffectTypeID1, not a column index.
	/// </summary>
	public static int EffectTypeID_COUNT = 3;
	/// <summary>
	/// Fixed count of consecutive columns starting at PVP_EffectTypeID1, not a column index.
	/// </summary>
	public static int PVP_EffectTypeID_COUNT = 3;
}
