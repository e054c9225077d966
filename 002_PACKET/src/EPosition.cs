/// <summary>
/// Where a scenario portrait stands. Scenario commands carry the number as their last digit
/// ("#charOn1" is left, "#charOn2" right, "#charOn3" centre).
/// </summary>
public enum EPosition
{
	eNone = 0,
	eLeft = 1,
	eRight = 2,
	eCenter = 3,
}
