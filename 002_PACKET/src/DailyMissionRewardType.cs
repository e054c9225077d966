/// <summary>
/// Kinds of reward of missions, achievements, attendance and guild boxes.
/// </summary>
public enum DailyMissionRewardType
{
	None = 0,
	EquipItem = 1,
	AvatarItem = 2,
	EtcItem = 3,
	Etc = 4,
	Container = 5,
	MAX
}
