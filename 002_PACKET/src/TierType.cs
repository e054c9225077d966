/// <summary>
/// Tiers from TIER_D at 0 to TIER_S at 4; TIER_TYPE_AMOUNT is 5.
/// </summary>
public enum TierType
{
	TIER_D,
	TIER_C,
	TIER_B,
	TIER_A,
	TIER_S,
	TIER_TYPE_AMOUNT
}
