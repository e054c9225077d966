/// <summary>
/// Reference ids the data tables use.
/// </summary>
public static class TableReferenceEtc
{
	/// <summary>
	/// Ids of the plain (non-item) rewards, as UIHelper.DailyMissionEtcRewardType numbers them.
	/// </summary>
	public enum EtcRewardType
	{
		None = 0,
		Gold = 1,
		Cash = 2,
		Key = 3,
		Crystal = 4,
		SkillPoint = 5
	}
}
