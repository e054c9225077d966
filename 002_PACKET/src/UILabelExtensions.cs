using UnityEngine;

/// <summary>
/// The game's ways of filling labels: from a string-table ID, from a format, or from ready text
/// with a tag naming where it came from; and giving a label the locale font.
/// </summary>
public static class UILabelExtensions
{
    private static Font _localFont;

    /// <summary>Text of a string-table ID, formatted with the arguments when there are any.</summary>
    public static void SetTextByLocalizedString(this UILabel label, string stringID, params object[] args)
    {
        if (label == null)
        {
            return;
        }

        string text = LocalizeLabel.GetString(stringID);
        label.text = Format(text, args);
    }

    /// <summary>Ready text; the tag only names its source (string ID or what was combined).</summary>
    public static void SetTextTag(this UILabel label, string tag, string format, params object[] args)
    {
        if (label == null)
        {
            return;
        }

        label.text = Format(format, args);
    }

    public static void SetText(this UILabel label, string format, params object[] args)
    {
        if (label == null)
        {
            return;
        }

        label.text = Format(format, args);
    }

    private static string Format(string format, object[] args)
    {
        if (format == null)
        {
            return string.Empty;
        }

        if (args == null || args.Length == 0)
        {
            return format;
        }

        try
        {
            return string.Format(format, args);
        }
        catch (System.FormatException)
        {
            return format;
        }
    }

    /// <summary>Gives the label the locale's font; with force false a label that has one keeps it.</summary>
    public static void InitializeFont(this UILabel label, bool force = true)
    {
        if (label == null)
        {
            return;
        }

        if (!force && label.trueTypeFont != null)
        {
            return;
        }

        if (_localFont == null)
        {
            _localFont = jRes.LoadData_Font<Font>(UIProperty.GetLocalFontName());
        }

        if (_localFont != null)
        {
            label.trueTypeFont = _localFont;
        }
    }

    public static void CharacterClassToString(this UILabel label, CharacterClassType classType)
    {
        StaticFunction.CharacterClassToString(label, classType);
    }
}
