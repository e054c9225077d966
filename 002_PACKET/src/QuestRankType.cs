/// <summary>
/// Quest rank conditions, with None at 0; COUNT equals 25, the number of members above it, None
/// included.
/// </summary>
public enum QuestRankType
{
	None,
	StageClear,
	HiddenCard1,
	HiddenCard2,
	HiddenCard3,
	Combo5,
	Combo10,
	Combo15,
	Combo30,
	NeedWarrior,
	NeedArcher,
	NeedCleric,
	NeedSorceress,
	NeedAcademic,
	AllSurvive,
	DoNotDie,
	ClearPerson1,
	ClearPerson2,
	ClearPerson3,
	TimeAttack5,
	TimeAttack3,
	TimeAttack2,
	PartsDestroy,
	BossOverpower,
	LastHiddenCard,
	COUNT
}
