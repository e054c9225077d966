/// <summary>
/// Kinds of actor.
/// </summary>
public enum ActorType
{
	UNKNOWN = 0,
	PLAYER,
	PLAYER_CONTROLLER,
	CHARACTER,
	ARMY,
	MONSTER,
	GHOST,
	AREA,
	TREASUREBOX
}
