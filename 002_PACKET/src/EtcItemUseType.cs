/// <summary>
/// Use categories for etc items; ALL (18) sits before ChangeEquipSetTicket (19), so it is not the
/// highest value.
/// </summary>
public enum EtcItemUseType
{
	NONE = 0,
	GradeRatioUp = 1,
	BattlePotion = 2,
	Socket = 3,
	Jewel = 4,
	Mether = 5,
	Dranium = 6,
	Material = 7,
	SkillReset = 8,
	EquipTicket = 9,
	PandoraTicket = 10,
	RandomBoxTicket = 11,
	KeyRechargeTicket = 12,
	AccountReNameTicket = 13,
	InvenExtendTicket = 14,
	APChargeTicket = 15,
	ExpUpTicket = 16,
	PickUpTicket = 17,
	ALL = 18,
	ChangeEquipSetTicket = 19,
}
