/// <summary>
/// Lua constant ids of the custom events the code triggers by keyword.
/// </summary>
public static class CustomEventKeyword
{
	public const string CUSTOMEVENT_BOSS_MONSTER_SET_TARGET = "CUSTOMEVENT_BOSS_MONSTER_SET_TARGET";
	public const string CUSTOMEVENT_MONSTER_SET_TARGET = "CUSTOMEVENT_MONSTER_SET_TARGET";
}
