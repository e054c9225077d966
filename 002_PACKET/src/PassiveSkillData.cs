/// <summary>
/// A passive skill a character has learned, as the server sends it with the character.
/// </summary>
public class PassiveSkillData
{
	public int passiveSkillId;
	public int level;
}
