/// <summary>
/// Team selection kinds; COUNT is 2, the number of entries before it, and NONE is 3.
/// </summary>
public enum TeamSelectType
{
	TEAM,
	FRIEND,
	COUNT,
	NONE
}
