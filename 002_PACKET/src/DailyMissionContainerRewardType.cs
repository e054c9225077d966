/// <summary>
/// Container rewards; ids as the reward tables write them.
/// </summary>
public enum DailyMissionContainerRewardType
{
	EquipItemContainer = 1,
	AvatarContainer = 2,
	EtcContainer = 3,
	FriendCount = 4
}
