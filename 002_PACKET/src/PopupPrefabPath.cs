/// <summary>
/// Popup and screen prefab keys; each member's value is its position in the declaration,
/// M4_UI__PopupUI__PopupOK at 0 through M4_UI__PopupUI__PopupWindow0 at 24, so inserting or
/// reordering members changes the number behind every later key.
/// </summary>
public enum PopupPrefabPath
{
	M4_UI__PopupUI__PopupOK,
	M4_UI__PopupUI__PopupYesNo,
	ScreenUI__Screen_Recover,
	ScreenUI__Screen_AllRecover,
	ScreenUI__Screen_AllRecover_Nest,
	M4_UI__PopupUI__PopupAccountLevelUp,
	M4_UI__PopupUI__PopupCharacterLevelUp,
	M4_UI__PopupUI__PopupPayment,
	M4_UI__WindowUI__WindowRecover,
	M4_UI__PopupUI__PopupMissionFailedRecommend,
	M4_UI__PopupUI__PopupSellInfo,
	M4_UI__PopupUI__PopupBuyInventory,
	M4_UI__PopupUI__PopupLoudSpeaker,
	M4_UI__PopupUI__PopMaterialItemInfo,
	M4_UI__PopupUI__PopupChapterClear,
	M4_UI__PopupUI__PopupCheat4QA,
	M4_UI__PopupUI__PopupGuildLevelUp,
	M4_UI__PopupUI__PopSnsInputMsg,
	M4_UI__PopupUI__PopupBuyEmoticon,
	M4_UI__PopupUI__PopupAppraisal,
	M4_UI__PopupUI__PopupUseExpBook,
	M4_UI__PopupUI__PopSelectItem,
	M4_UI__PopupUI__PopupEndOk,
	M4_UI__PopupUI__PopEndMsg,
	M4_UI__PopupUI__PopupWindow0
}
