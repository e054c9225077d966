/// <summary>
/// Codes for friend notices and for answers to a friend invite.
/// </summary>
public enum FRIEND_FLAG
{
	FRIEND_STATUS = 1,
	FRIEND_LOGIN = 2,
	FRIEND_ADD = 3,
	FRIEND_REMOVE = 4
}

public enum FRIEND_INVITE
{
	ACCEPT = 1,
	REJECT = 2,
	ABSENSE = 3
}
