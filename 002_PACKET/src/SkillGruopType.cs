/// <summary>
/// Skill group kinds: NONE at 0, HIGH at 1, LOW at 2.
/// </summary>
public enum SkillGruopType
{
	NONE,
	HIGH,
	LOW
}
