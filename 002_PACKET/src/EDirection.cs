/// <summary>
/// The direction a scenario image moves in ("left", "right", "center", "up", "down" in scenario data).
/// </summary>
public enum EDirection
{
	eNone = 0,
	eLeft = 1,
	eRight = 2,
	eCenter = 3,
	eUp = 4,
	eDown = 5,
}
