/// <summary>
/// Who drives a character: the local player, a relayed (simulated) one or an AI comrade.
/// </summary>
public enum CharacterControllerType
{
	NONE = 0,
	PLAYER,
	SIMULATE,
	COMRADE
}
