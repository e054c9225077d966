/// <summary>
/// Chest reward kinds, from EquipItem at 0 through Etc at 3.
/// </summary>
public enum PandoraChestRewardType
{
	EquipItem,
	AvatarItem,
	EtcItem,
	Etc
}
