/// <summary>
/// Skill training data kinds: Base, BaseCmd, Attr and AttrCmd, 0 to 3.
/// </summary>
public enum SkillTrainingDataType
{
	Base,
	BaseCmd,
	Attr,
	AttrCmd
}
