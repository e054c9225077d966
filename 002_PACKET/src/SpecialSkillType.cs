/// <summary>
/// Special skill kinds; NONE is an alias of None, both 0, and Charging is 1.
/// </summary>
public enum SpecialSkillType
{
	None,
	Charging,

	NONE = None
}
