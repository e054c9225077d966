/// <summary>
/// Quest progress states in order: LOCKED at 0, then ABLE and PROCESS, then CLEARED at 3.
/// </summary>
public enum QuestProcess
{
	LOCKED,
	ABLE,
	PROCESS,
	CLEARED
}
