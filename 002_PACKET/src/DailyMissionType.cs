/// <summary>
/// Mission and achievement counters; tables name them by these names.
/// </summary>
public enum DailyMissionType
{
	None = 0,
	Story_Clear,
	Equipment_Get,
	Equipment_Make,
	Equipment_Upgrade,
	Equipment_Evolution,
	Equipment_Compose,
	Equipment_Sell,
	Item_Compose,
	Gem_Compose,
	Gem_Enchant,
	Mether_Compose,
	Dranium_Compose,
	Gacha_Use,
	Gacha_PandoraBox,
	GuildBox_Open,
	AdventurePoint_Charge,
	Request_Job_Clear,
	DailyMission_Clear
}
