// Stand-in for the Unity engine: Hash128, a 128-bit content hash (asset bundle versions).
using System.Globalization;

namespace UnityEngine
{
    public struct Hash128
    {
        private readonly uint m_U32_0;
        private readonly uint m_U32_1;
        private readonly uint m_U32_2;
        private readonly uint m_U32_3;

        public Hash128(uint u32_0, uint u32_1, uint u32_2, uint u32_3)
        {
            m_U32_0 = u32_0;
            m_U32_1 = u32_1;
            m_U32_2 = u32_2;
            m_U32_3 = u32_3;
        }

        // Up to 32 hex digits, read as four 8-digit words.
        public static Hash128 Parse(string hashString)
        {
            string s = (hashString ?? "").PadRight(32, '0');
            return new Hash128(Word(s, 0), Word(s, 8), Word(s, 16), Word(s, 24));
        }

        private static uint Word(string s, int at)
        {
            uint v;
            return uint.TryParse(s.Substring(at, 8), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out v) ? v : 0u;
        }

        public override string ToString()
        {
            return m_U32_0.ToString("x8") + m_U32_1.ToString("x8") + m_U32_2.ToString("x8") + m_U32_3.ToString("x8");
        }
    }
}
