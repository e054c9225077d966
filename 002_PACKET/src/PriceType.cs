/// <summary>
/// Price kinds; Disable is 0, so an unset price reads Disable.
/// </summary>
public enum PriceType
{
	Disable,
	Gold,
	Cash,
	NormalTicket,
	PremiumTicket
}
