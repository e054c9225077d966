/// <summary>
/// Job request term kinds, numbered by declaration order from SocialFunction_Use at 0 to
/// Target_Stage_Play at 17; inserting a member renumbers every later one.
/// </summary>
public enum RequestJobTermsType
{
	SocialFunction_Use,
	Emoticon_Use,
	Target_StageClear_Without_Item,
	StageClear_Without_Item,
	Target_Skill_Use,
	HighDamage_Record,
	Target_Monster_Kill,
	Target_Species_Kill,
	Target_Elemental_Kill,
	MultiContents_Play,
	StageClear_MinimumDamaged,
	Skill_Use,
	Equipment_Compose_UltraSuccess,
	CrystalShop_Use,
	Gold_Use,
	Target_Item_Get,
	Target_Stage_Clear,
	Target_Stage_Play
}
