/// <summary>
/// String key of a guild and other shared objects; converts to and from string like
/// CharacterKeyType.
/// </summary>
public struct CommonKeyType
{
	public CommonKeyType(string value)
	{
		realValue = value;
	}

	/// <summary>
	/// A default-constructed key holds null, not "0", so it is unequal to DefaultValue.
	/// </summary>
	private string realValue;

	public static readonly CommonKeyType DefaultValue = new CommonKeyType("0");

	/// <summary>
	/// A default key converts to a null string.
	/// </summary>
	public static implicit operator string (CommonKeyType value)
	{
		return value.realValue;
	}

	public static implicit operator CommonKeyType (string value)
	{
		return new CommonKeyType(value);
	}

	public static bool operator == (CommonKeyType value1, CommonKeyType value2)
	{
		// Compares the held strings by value, so two keys built from equal text are equal, and two
		// null keys are equal.
		return value1.realValue == value2.realValue;
	}

	public static bool operator != (CommonKeyType value1, CommonKeyType value2)
	{
		return value1.realValue != value2.realValue;
	}

	public override bool Equals(object obj)
	{
		return obj is CommonKeyType && ((CommonKeyType)obj).realValue == realValue;
	}

	public override int GetHashCode()
	{
		// A null value hashes to 0, which keeps hashing consistent with Equals for null keys.
		return realValue == null ? 0 : realValue.GetHashCode();
	}

	public override string ToString()
	{
		return realValue;
	}
}
