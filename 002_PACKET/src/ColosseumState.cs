/// <summary>
/// The colosseum season state, parsed by name (ignoring case) from the server's PvPStatus.
/// </summary>
public enum ColosseumState
{
	NONE,
	Batch,
	Match,
	SeasonOff,
}
