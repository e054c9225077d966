/// <summary>
/// Sort keys of costume lists; NEVER keeps the list order.
/// </summary>
public enum AvatarSortType
{
	NEVER = 0,
	RANK
}
