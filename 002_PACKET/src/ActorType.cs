/// <summary>
/// Kinds of actor. PLAYER is the heroes' kind under another name: heroes are made as ARMY
/// (PlayerActor.InitActor) and the mission's input, death and party counts read them as PLAYER.
/// </summary>
public enum ActorType
{
	UNKNOWN = 0,
	ARMY,
	PLAYER = ARMY,
	PLAYER_CONTROLLER,
	CHARACTER,
	MONSTER,
	GHOST,
	AREA,
	TREASUREBOX
}
