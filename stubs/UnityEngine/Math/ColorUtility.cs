// Stand-in for the Unity engine: ColorUtility (HTML colour strings).
using System.Globalization;

namespace UnityEngine
{
    public static class ColorUtility
    {
        static readonly string[] s_names = { "red", "cyan", "blue", "darkblue", "lightblue", "purple", "yellow", "lime", "fuchsia", "white", "silver", "grey", "black", "orange", "brown", "maroon", "green", "olive", "navy", "teal", "aqua", "magenta" };
        static readonly uint[] s_values = { 0xff0000ff, 0x00ffffff, 0x0000ffff, 0x0000a0ff, 0xadd8e6ff, 0x800080ff, 0xffff00ff, 0x00ff00ff, 0xff00ffff, 0xffffffff, 0xc0c0c0ff, 0x808080ff, 0x000000ff, 0xffa500ff, 0xa52a2aff, 0x800000ff, 0x008000ff, 0x808000ff, 0x000080ff, 0x008080ff, 0x00ffffff, 0xff00ffff };

        // Accepts #RGB, #RGBA, #RRGGBB, #RRGGBBAA and the colour names Unity knows.
        public static bool TryParseHtmlString(string htmlString, out Color color)
        {
            color = new Color(1f, 1f, 1f, 1f);
            if (string.IsNullOrEmpty(htmlString)) return false;
            if (htmlString[0] != '#')
            {
                string lower = htmlString.ToLowerInvariant();
                for (int i = 0; i < s_names.Length; i++)
                {
                    if (s_names[i] == lower)
                    {
                        color = FromRgba(s_values[i]);
                        return true;
                    }
                }
                return false;
            }
            string hex = htmlString.Substring(1);
            uint v;
            if (!uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out v)) return false;
            switch (hex.Length)
            {
                case 3:
                    color = FromRgba(Expand((v >> 8) & 0xf) << 24 | Expand((v >> 4) & 0xf) << 16 | Expand(v & 0xf) << 8 | 0xff);
                    return true;
                case 4:
                    color = FromRgba(Expand((v >> 12) & 0xf) << 24 | Expand((v >> 8) & 0xf) << 16 | Expand((v >> 4) & 0xf) << 8 | Expand(v & 0xf));
                    return true;
                case 6:
                    color = FromRgba(v << 8 | 0xff);
                    return true;
                case 8:
                    color = FromRgba(v);
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Unity also provides ToHtmlStringRGB, which is absent from this stub.
        /// </summary>
        public static string ToHtmlStringRGBA(Color color)
        {
            Color32 c = color;
            return string.Format("{0:X2}{1:X2}{2:X2}{3:X2}", c.r, c.g, c.b, c.a);
        }

        static uint Expand(uint nibble) { return nibble << 4 | nibble; }

        static Color FromRgba(uint v)
        {
            return new Color32((byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v);
        }
    }
}
