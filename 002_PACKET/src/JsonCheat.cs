/// <summary>
/// Plain data holders filled by JSON deserialization; JsonCheatLevelupPlayer extends MyData with a
/// success flag and error text, while the other three derive from PacketBase.
/// </summary>
public class JsonCheatReward : PacketBase
{
	public int Gold;
	public int Free_cash;
	public int AdventurePoint;
};

public class JsonCheatLevelupPlayer : MyData
{
	public bool success;
	public string err;
};

public class JsonCheatLevelupCharacter : PacketBase
{
	public string GUID;
	public int Level;
	public int EXP;
	public int SkillPoint;
};

public class JsonCheatSkillPoint : PacketBase
{
	public string GUID;
	public int Level;
	public int EXP;
	public int SkillPoint;
};
