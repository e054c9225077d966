/// <summary>
/// What a bullet does on hit.
/// </summary>
public enum BULLET_HIT_TYPE
{
	BASIC = 0,
	PASS,
	BOMB
}
