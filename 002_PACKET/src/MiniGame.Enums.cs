/// <summary>
/// Animation states and unit kinds for the mini game; MGAniType ends with End (14), after every
/// real state.
/// </summary>
public enum MGAniType
{
	None = 0,
	Appear = 1,
	Idle = 2,
	Run = 3,
	Attack1 = 4,
	Attack2 = 5,
	Attack3 = 6,
	Hit = 7,
	DieStart = 8,
	DieEnd = 9,
	DownIdle = 10,
	DownHit = 11,
	WinStart = 12,
	WinEnd = 13,
	End = 14
}

public enum MGUnitType
{
	Archer = 0,
	Warrior = 1,
	HoundNormal = 2,
	HoundBomb = 3,
	CrazyDugRed = 4,
	CrazyDugRedStone = 5,
	GrizzlyWhite = 6,
	GrizzlyBlack = 7,
	GrizzlyBlack2 = 8,
	TyphoonKim = 9,
	GoblinTreasure = 10
}
