// Stand-in for NGUI: NGUIText, text helpers (alignment, markup stripping).
using System.Text;

public static class NGUIText
{
    public enum Alignment
    {
        Automatic,
        Left,
        Center,
        Right,
        Justified,
    }

    // Removes NGUI markup: colours [rrggbb] / [rrggbbaa], [-], and the style tags
    // [b] [i] [u] [s] [c] [sub] [sup] [url=...] with their closing forms.
    public static string StripSymbols(string text)
    {
        if (text == null) return null;
        StringBuilder sb = null;
        int i = 0;
        while (i < text.Length)
        {
            int len = SymbolLength(text, i);
            if (len > 0)
            {
                if (sb == null) sb = new StringBuilder(text, 0, i, text.Length);
                i += len;
                continue;
            }
            if (sb != null) sb.Append(text[i]);
            i++;
        }
        return sb == null ? text : sb.ToString();
    }

    // Length of the markup symbol starting at index, or 0 when there is none.
    internal static int SymbolLength(string text, int index)
    {
        if (text[index] != '[') return 0;
        int close = text.IndexOf(']', index + 1);
        if (close < 0) return 0;
        string inner = text.Substring(index + 1, close - index - 1);
        switch (inner)
        {
            case "-":
            case "b": case "/b":
            case "i": case "/i":
            case "u": case "/u":
            case "s": case "/s":
            case "c": case "/c":
            case "sub": case "/sub":
            case "sup": case "/sup":
            case "/url":
                return inner.Length + 2;
        }
        if (inner.StartsWith("url=")) return inner.Length + 2;
        if ((inner.Length == 6 || inner.Length == 8) && IsHex(inner)) return inner.Length + 2;
        return 0;
    }

    static bool IsHex(string s)
    {
        for (int i = 0; i < s.Length; i++)
        {
            char c = s[i];
            bool hex = (c >= '0' && c <= '9') || (c >= 'a' && c <= 'f') || (c >= 'A' && c <= 'F');
            if (!hex) return false;
        }
        return true;
    }
}
