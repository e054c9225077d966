/// <summary>
/// Recover kinds: DIA at 0 and ITEM_1 at 1.
/// </summary>
public enum RECOVER_TYPE
{
	DIA,
	ITEM_1
}
