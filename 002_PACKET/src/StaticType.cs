/// <summary>
/// Static flag held as an enum: NONE at 0 and STATIC at 1.
/// </summary>
public enum StaticType
{
	NONE,
	STATIC
}
