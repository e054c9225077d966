/// <summary>
/// The tutorial steps a scenario can wait on, given by number in scenario data (the event command's
/// second field).
/// </summary>
public enum ETriggerCode
{
	eNone = 0,
	eNickNameView = 1,
	eAdventureBtn = 2,
	eEp01Btn = 3,
	eStage01Btn = 4,
	eGameStart = 5,
	eStrikerPopupStart = 6,
	eGameResult_Lobby = 7,
	eElementalBtn = 8,
	eElemental_Slot1 = 9,
	eElemental_Inven1 = 10,
	eElemental_Inven_Select = 11,
	eCharacterBtn = 12,
	eNormalSkillUpgrade = 13,
	eSkillUpgradeOk = 14,
}
