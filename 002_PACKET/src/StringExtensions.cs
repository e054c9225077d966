using System;
using System.Collections.Generic;

/// <summary>
/// String helpers for table text. Table cells use "None" (any case) or an empty cell for "no value".
/// </summary>
public static class StringExtensions
{
    public static bool IsNoneOrEmpty(this string value)
    {
        if (string.IsNullOrEmpty(value))
            return true;

        string trimmed = value.Trim();
        return trimmed.Length == 0 || string.Equals(trimmed, "none", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Reads a list of integers separated by ',', ';', '|' or spaces. Empty parts are skipped;
    /// a part that is not a number throws, as int.Parse does.
    /// </summary>
    public static List<int> ToIntList(this string value)
    {
        List<int> result = new List<int>();
        if (value.IsNoneOrEmpty())
            return result;

        string[] parts = value.Split(new char[] { ',', ';', '|', ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < parts.Length; ++i)
            result.Add(int.Parse(parts[i].Trim()));
        return result;
    }
}
