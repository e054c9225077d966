/// <summary>
/// Quest opening requirement kinds, from NONE at 0 through ChapterNest at 6.
/// </summary>
public enum QuestOpenType
{
	NONE,
	PreClearedQuestID,
	ClassLv,
	AccountLv,
	EtcItemGet,
	EquipItemGet,
	ChapterNest
}
