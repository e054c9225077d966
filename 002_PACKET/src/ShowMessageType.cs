/// <summary>
/// Message kinds: NE_SP at 0 and NE_Stamina at 1.
/// </summary>
public enum ShowMessageType
{
	NE_SP,
	NE_Stamina
}
