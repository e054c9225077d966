/// <summary>
/// Which panel the skill info popup shows.
/// </summary>
public enum ESKILL_POPUP
{
	NONE,
	BASE,
	ATTRIBUTE,
	PASSIVE,
	SPECIAL,
}
