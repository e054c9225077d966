/// <summary>
/// Reward pages in declaration order, from ACCOUNT at 0 through END at 3.
/// </summary>
public enum REWARD_PAGE
{
	ACCOUNT,
	CHARACTER,
	CLOSE,
	END
}
