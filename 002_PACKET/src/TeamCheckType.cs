/// <summary>
/// Team scopes for a check; OtherTeam is 0 and so the default.
/// </summary>
public enum TeamCheckType
{
	OtherTeam,
	SameTeam,
	AllTeam
}
