/// <summary>
/// Anything a team list can show in a box: an own character or a friend.
/// </summary>
public interface ITeamListData
{
}
