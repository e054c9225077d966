/// <summary>
/// Lenient number conversion for hand-written data files.
/// </summary>
public static class NgConvert
{
    /// <summary>
    /// Reads the leading integer of the text (spaces and a sign allowed); text without one gives 0.
    /// </summary>
    public static int ToInt(string text)
    {
        if (string.IsNullOrEmpty(text))
            return 0;

        string trimmed = text.Trim();
        int end = 0;
        if (end < trimmed.Length && (trimmed[end] == '-' || trimmed[end] == '+'))
            ++end;
        while (end < trimmed.Length && char.IsDigit(trimmed[end]))
            ++end;

        int value;
        if (int.TryParse(trimmed.Substring(0, end), out value))
            return value;
        return 0;
    }
}
