// Stand-in for the game's server: hand-written FlatBuffers reads and writes of the PACKET tables
// the relay uses (no reference to the game's generated classes).
//
// Reading follows the FlatBuffers layout: the buffer starts with a uint32 offset to the root table;
// a table starts with an int32 (table position minus its vtable position); the vtable holds
// uint16 vtable size, uint16 table size, then one uint16 offset per field (0 = absent). Strings,
// vectors and sub-tables are reached through a uint32 offset relative to the field's own position.
// Writing lays out the same structures front to back: root offset, then each table's vtable and
// inline fields, then the objects its fields point at (always after the pointing field).
using System;
using System.Collections.Generic;
using System.Text;

internal sealed class FbReader
{
    private readonly byte[] _buf;
    private readonly int _table;

    private FbReader(byte[] buf, int table)
    {
        _buf = buf;
        _table = table;
    }

    /// <summary>The root table of a finished buffer, or null when the buffer is too short.</summary>
    public static FbReader Root(byte[] buf)
    {
        if (buf == null || buf.Length < 4)
        {
            return null;
        }
        int pos = (int)U32(buf, 0);
        if (pos < 4 || pos + 4 > buf.Length)
        {
            return null;
        }
        return new FbReader(buf, pos);
    }

    private static uint U32(byte[] b, int p)
    {
        return (uint)(b[p] | b[p + 1] << 8 | b[p + 2] << 16 | b[p + 3] << 24);
    }

    private static int U16(byte[] b, int p)
    {
        return b[p] | b[p + 1] << 8;
    }

    /// <summary>Position of field <paramref name="index"/> (0-based), or 0 when absent.</summary>
    private int Field(int index)
    {
        int vtable = _table - (int)U32(_buf, _table);
        if (vtable < 0 || vtable + 4 > _buf.Length)
        {
            return 0;
        }
        int vsize = U16(_buf, vtable);
        int entry = 4 + index * 2;
        if (entry + 2 > vsize)
        {
            return 0;
        }
        int off = U16(_buf, vtable + entry);
        return off == 0 ? 0 : _table + off;
    }

    public string String(int index)
    {
        int p = Field(index);
        if (p == 0)
        {
            return null;
        }
        int s = p + (int)U32(_buf, p);
        int len = (int)U32(_buf, s);
        return Encoding.UTF8.GetString(_buf, s + 4, len);
    }

    public int Int(int index)
    {
        int p = Field(index);
        return p == 0 ? 0 : (int)U32(_buf, p);
    }

    public bool Bool(int index)
    {
        int p = Field(index);
        return p != 0 && _buf[p] != 0;
    }

    public FbReader Table(int index)
    {
        int p = Field(index);
        return p == 0 ? null : new FbReader(_buf, p + (int)U32(_buf, p));
    }

    /// <summary>Ints of a vector field (empty when absent).</summary>
    public int[] IntVector(int index)
    {
        int p = Field(index);
        if (p == 0)
        {
            return new int[0];
        }
        int v = p + (int)U32(_buf, p);
        int[] result = new int[U32(_buf, v)];
        for (int i = 0; i < result.Length; ++i)
        {
            result[i] = (int)U32(_buf, v + 4 + i * 4);
        }
        return result;
    }

    /// <summary>
    /// The object a field points at (string, vector or table), to be written again unchanged as
    /// it stands in this buffer; null when absent.
    /// </summary>
    public FbRef Ref(int index)
    {
        int p = Field(index);
        return p == 0 ? null : new FbRef(_buf, p + (int)U32(_buf, p));
    }
}

/// <summary>
/// An object inside a received buffer. Writing it copies the whole source buffer after the
/// pointing field and points into the copy, so every offset inside stays valid.
/// </summary>
internal sealed class FbRef
{
    public readonly byte[] Buffer;
    public readonly int Position;

    public FbRef(byte[] buffer, int position)
    {
        Buffer = buffer;
        Position = position;
    }
}

/// <summary>
/// A table to write: field values by index. A value is an int (a float goes as its bits), bool,
/// string, FbTable, FbRef or object[] (a vector of strings, tables or refs); null leaves the field
/// absent.
/// </summary>
internal sealed class FbTable
{
    public readonly object[] Fields;

    public FbTable(params object[] fields)
    {
        Fields = fields;
    }

    /// <summary>A finished buffer with this table as root.</summary>
    public byte[] Finish()
    {
        List<byte> buf = new List<byte>();
        Put32(buf, 0);
        // Source buffers of FbRef values already copied in, with their start.
        Dictionary<byte[], int> copies = new Dictionary<byte[], int>();
        int root = WriteTable(buf, this, copies);
        Set32(buf, 0, (uint)root);
        return buf.ToArray();
    }

    private static void Put32(List<byte> b, uint v)
    {
        b.Add((byte)v);
        b.Add((byte)(v >> 8));
        b.Add((byte)(v >> 16));
        b.Add((byte)(v >> 24));
    }

    private static void Put16(List<byte> b, int v)
    {
        b.Add((byte)v);
        b.Add((byte)(v >> 8));
    }

    private static void Set32(List<byte> b, int p, uint v)
    {
        b[p] = (byte)v;
        b[p + 1] = (byte)(v >> 8);
        b[p + 2] = (byte)(v >> 16);
        b[p + 3] = (byte)(v >> 24);
    }

    private static void Align(List<byte> b, int n)
    {
        while (b.Count % n != 0)
        {
            b.Add(0);
        }
    }

    // Writes the vtable, then the table (every inline field 4 bytes wide), then the objects its
    // offset fields point at; returns the table position.
    private static int WriteTable(List<byte> b, FbTable t, Dictionary<byte[], int> copies)
    {
        int n = t.Fields.Length;
        int[] fieldOff = new int[n];
        int inline = 4;
        for (int i = 0; i < n; ++i)
        {
            if (t.Fields[i] != null)
            {
                fieldOff[i] = inline;
                inline += 4;
            }
        }

        Align(b, 2);
        int vsize = 4 + 2 * n;
        if ((b.Count + vsize) % 4 != 0)
        {
            b.Add(0);
            b.Add(0);
        }
        int vtable = b.Count;
        Put16(b, vsize);
        Put16(b, inline);
        for (int i = 0; i < n; ++i)
        {
            Put16(b, fieldOff[i]);
        }

        int table = b.Count;
        Put32(b, (uint)(table - vtable));
        for (int i = 0; i < n; ++i)
        {
            object v = t.Fields[i];
            if (v == null)
            {
                continue;
            }
            if (v is int)
            {
                Put32(b, (uint)(int)v);
            }
            else if (v is bool)
            {
                Put32(b, (bool)v ? 1u : 0u);
            }
            else
            {
                Put32(b, 0); // patched once the object is written
            }
        }

        for (int i = 0; i < n; ++i)
        {
            object v = t.Fields[i];
            if (v == null || v is int || v is bool)
            {
                continue;
            }
            int at = table + fieldOff[i];
            int target = WriteObject(b, v, copies);
            Set32(b, at, (uint)(target - at));
        }
        return table;
    }

    private static int WriteObject(List<byte> b, object v, Dictionary<byte[], int> copies)
    {
        string s = v as string;
        if (s != null)
        {
            return WriteString(b, s);
        }
        FbTable t = v as FbTable;
        if (t != null)
        {
            return WriteTable(b, t, copies);
        }
        FbRef r = v as FbRef;
        if (r != null)
        {
            int start;
            if (!copies.TryGetValue(r.Buffer, out start))
            {
                Align(b, 8);
                start = b.Count;
                b.AddRange(r.Buffer);
                copies[r.Buffer] = start;
            }
            return start + r.Position;
        }
        object[] items = v as object[];
        if (items == null)
        {
            throw new ArgumentException("unsupported field value " + v.GetType());
        }
        Align(b, 4);
        int vec = b.Count;
        Put32(b, (uint)items.Length);
        for (int i = 0; i < items.Length; ++i)
        {
            Put32(b, 0);
        }
        for (int i = 0; i < items.Length; ++i)
        {
            int at = vec + 4 + i * 4;
            int target = WriteObject(b, items[i], copies);
            Set32(b, at, (uint)(target - at));
        }
        return vec;
    }

    private static int WriteString(List<byte> b, string s)
    {
        Align(b, 4);
        int pos = b.Count;
        byte[] bytes = Encoding.UTF8.GetBytes(s);
        Put32(b, (uint)bytes.Length);
        b.AddRange(bytes);
        b.Add(0);
        return pos;
    }
}
