/// <summary>
/// The player's state on one bonus grade of the daily missions: how many claimed daily missions
/// the grade needs, and whether it is reached and its reward claimed.
/// </summary>
public class DailyFinalMissionData
{
	public int grade;
	public int termsValue;
	public bool complated;
	public bool rewarded;
}
