/// <summary>
/// Same contract as CharacterKeyType, for player (account) keys; "0", null and empty mean "no player".
/// </summary>
public struct PlayerKeyType
{
    /// <summary>
    /// Wraps the string without any checks, so any value, null included, is accepted.
    /// </summary>
    public PlayerKeyType(string value)
    {
        realValue = value;
    }

    /// <summary>
    /// Stays null in default(PlayerKeyType), which IsValid rejects along with empty and "0".
    /// </summary>
    private string realValue;

    public static readonly PlayerKeyType DefaultValue = new PlayerKeyType("0");

    public bool IsValid()
    {
        if (string.IsNullOrEmpty(realValue))
        {
            return false;
        }

        // Converts the string back to a key and compares it with "0" through the ordinal == below.
        if ((PlayerKeyType)realValue == PlayerKeyType.DefaultValue)
        {
            return false;
        }

        return true;
    }

    public static PlayerKeyType Parse(string s)
    {
        // Goes through the implicit conversion: no parsing or checking, so Parse(null) yields a
        // key holding null.
        return s;
    }

    public static implicit operator string(PlayerKeyType value)
    {
        return value.realValue;
    }

    public static implicit operator PlayerKeyType(string value)
    {
        return new PlayerKeyType(value);
    }

    public static bool operator ==(PlayerKeyType value1, PlayerKeyType value2)
    {
        // Ordinal string equality; two keys holding null are equal.
        return value1.realValue == value2.realValue;
    }

    public static bool operator !=(PlayerKeyType value1, PlayerKeyType value2)
    {
        return value1.realValue != value2.realValue;
    }

    public override bool Equals(object obj)
    {
        return obj is PlayerKeyType && ((PlayerKeyType)obj).realValue == realValue;
    }

    public override int GetHashCode()
    {
        // Null hashes to 0, which matches Equals treating two null keys as equal.
        return realValue == null ? 0 : realValue.GetHashCode();
    }

    public override string ToString()
    {
        return realValue;
    }
}
