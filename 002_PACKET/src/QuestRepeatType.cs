/// <summary>
/// Quest repeat modes: ONCE is 0 and the default, REPEAT is 1.
/// </summary>
public enum QuestRepeatType
{
	ONCE,
	REPEAT
}
