// Stand-in for the FlatBuffers C# runtime (old class-based API): base of the generated tables, reads fields through the vtable.
using System;
using System.Text;

namespace FlatBuffers
{
    public abstract class Table
    {
        protected int bb_pos;
        protected ByteBuffer bb;

        // Offset of a field from the table start, or 0 when the vtable does not hold it.
        protected int __offset(int vtableOffset)
        {
            int vtable = bb_pos - bb.GetInt(bb_pos);
            return vtableOffset < bb.GetShort(vtable) ? bb.GetShort(vtable + vtableOffset) : 0;
        }

        protected int __indirect(int offset)
        {
            return offset + bb.GetInt(offset);
        }

        protected string __string(int offset)
        {
            offset += bb.GetInt(offset);
            return Encoding.UTF8.GetString(bb.Data, offset + 4, bb.GetInt(offset));
        }

        protected int __vector_len(int offset)
        {
            offset += bb_pos;
            offset += bb.GetInt(offset);
            return bb.GetInt(offset);
        }

        // Start of a vector's elements.
        protected int __vector(int offset)
        {
            offset += bb_pos;
            return offset + bb.GetInt(offset) + 4;
        }

        protected ArraySegment<byte>? __vector_as_arraysegment(int vtableOffset)
        {
            int o = __offset(vtableOffset);
            if (o == 0) return null;
            return new ArraySegment<byte>(bb.Data, __vector(o), __vector_len(o));
        }
    }
}
