/// <summary>
/// Implicit values run STORY 0 to EVENTNEST 5; insert new members only at the end.
/// </summary>
public enum QuestType
{
	STORY,
	NORMAL,
	MIDDLEBOSS,
	BOSS,
	CHAPTERNEST,
	EVENTNEST,
	CHAPTER,
	NONE,
	// The main story quests.
	Main = STORY
}
