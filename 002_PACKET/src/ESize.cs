/// <summary>
/// Scenario dialogue text size, given as a number in scenario data: 0 is the small text label, 1 the big one.
/// </summary>
public enum ESize
{
	eSmall = 0,
	eBig = 1,
}
