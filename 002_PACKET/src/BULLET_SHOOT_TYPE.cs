/// <summary>
/// Flight path of a bullet.
/// </summary>
public enum BULLET_SHOOT_TYPE
{
	STRAIGHT = 0,
	CURVE
}
