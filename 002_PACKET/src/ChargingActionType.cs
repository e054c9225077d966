/// <summary>
/// Charge states of a held attack.
/// </summary>
public enum ChargingActionType
{
	None = 0,
	Charging,
	FullChargingA,
	FullChargingB
}
