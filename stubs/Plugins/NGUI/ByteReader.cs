// Stand-in for NGUI: ByteReader, reads UTF-8 text line by line (blank lines skipped).
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class ByteReader
{
    readonly byte[] mBuffer;
    int mOffset;

    public ByteReader(byte[] bytes)
    {
        mBuffer = bytes;
        // A UTF-8 byte order mark is not part of the first line.
        if (mBuffer != null && mBuffer.Length >= 3 && mBuffer[0] == 0xEF && mBuffer[1] == 0xBB && mBuffer[2] == 0xBF) mOffset = 3;
    }

    public ByteReader(TextAsset asset) : this(asset != null ? asset.bytes : null)
    {
    }

    public bool canRead
    {
        get { return mBuffer != null && mOffset < mBuffer.Length; }
    }

    // The next non-empty line (control characters before it are skipped), or null at the end.
    public string ReadLine()
    {
        if (mBuffer == null) return null;
        int max = mBuffer.Length;
        while (mOffset < max && mBuffer[mOffset] < 32) ++mOffset;
        if (mOffset >= max)
        {
            mOffset = max;
            return null;
        }
        int end = mOffset;
        while (end < max && mBuffer[end] != '\n' && mBuffer[end] != '\r') ++end;
        string line = Encoding.UTF8.GetString(mBuffer, mOffset, end - mOffset);
        mOffset = end < max ? end + 1 : max;
        return line;
    }

    // Reads "key = value" lines (lines starting with // are comments) up to the end.
    public Dictionary<string, string> ReadDictionary()
    {
        Dictionary<string, string> dict = new Dictionary<string, string>();
        while (canRead)
        {
            string line = ReadLine();
            if (line == null) break;
            if (line.StartsWith("//")) continue;
            int eq = line.IndexOf('=');
            if (eq < 0) continue;
            string key = line.Substring(0, eq).Trim();
            string val = line.Substring(eq + 1).Trim().Replace("\\n", "\n");
            if (key.Length > 0) dict[key] = val;
        }
        return dict;
    }
}
