/// <summary>
/// A character's contribution points in a nest run.
/// </summary>
public class NestContributionPoint
{
    public CharacterKeyType char_guid;
    public int point;
}
