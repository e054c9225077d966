/// <summary>
/// The player's progress on one daily mission: count so far, count needed, and whether it is
/// complete and its reward claimed.
/// </summary>
public class DailyMissionData
{
	public int dailyMissionId;
	public int currentValue;
	public int completeValue;
	public bool complated;
	public bool rewarded;
}
