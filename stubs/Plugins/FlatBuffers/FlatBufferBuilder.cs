// Stand-in for the FlatBuffers C# runtime (old class-based API): builds a buffer back to front, tables with vtables.
using System;
using System.Text;

namespace FlatBuffers
{
    public class FlatBufferBuilder
    {
        private ByteBuffer _bb;
        private int _space;
        private int _minAlign = 1;
        private int[] _vtable;
        private int _vtableSize = -1;
        private int _objectStart;
        private int _vectorNumElems;

        public FlatBufferBuilder(int initialSize)
        {
            // A size of zero or less becomes one byte here, while the FlatBuffers builder throws
            // ArgumentOutOfRangeException for it.
            if (initialSize <= 0) initialSize = 1;
            _bb = new ByteBuffer(new byte[initialSize]);
            _space = initialSize;
        }

        public int Offset() { return _bb.Length - _space; }

        private void Pad(int size)
        {
            for (int i = 0; i < size; i++) _bb.Data[--_space] = 0;
        }

        // Makes room for `size` bytes after `additionalBytes`, aligned to `size`.
        private void Prep(int size, int additionalBytes)
        {
            if (size > _minAlign) _minAlign = size;
            int alignSize = (~(_bb.Length - _space + additionalBytes) + 1) & (size - 1);
            while (_space < alignSize + size + additionalBytes)
            {
                int oldSize = _bb.Length;
                _bb.GrowFront(oldSize * 2);
                _space += _bb.Length - oldSize;
            }
            Pad(alignSize);
        }

        private void Put(byte[] bytes)
        {
            _space -= bytes.Length;
            _bb.Put(_space, ByteBuffer.LittleEndian(bytes));
        }

        public void AddBool(bool x) { Prep(1, 0); Put(new[] { (byte)(x ? 1 : 0) }); }
        public void AddByte(byte x) { Prep(1, 0); Put(new[] { x }); }
        public void AddShort(short x) { Prep(2, 0); Put(BitConverter.GetBytes(x)); }
        public void AddInt(int x) { Prep(4, 0); Put(BitConverter.GetBytes(x)); }
        public void AddLong(long x) { Prep(8, 0); Put(BitConverter.GetBytes(x)); }
        public void AddFloat(float x) { Prep(4, 0); Put(BitConverter.GetBytes(x)); }

        // Adds a reference to something already written, relative to where it is stored.
        public void AddOffset(int off)
        {
            Prep(4, 0);
            if (off > Offset()) throw new ArgumentException("offset not yet written");
            Put(BitConverter.GetBytes(Offset() - off + 4));
        }

        public void StartVector(int elemSize, int count, int alignment)
        {
            _vectorNumElems = count;
            Prep(sizeof(int), elemSize * count);
            Prep(alignment, elemSize * count);
        }

        public VectorOffset EndVector()
        {
            Put(BitConverter.GetBytes(_vectorNumElems));
            return new VectorOffset(Offset());
        }

        public StringOffset CreateString(string s)
        {
            byte[] utf8 = Encoding.UTF8.GetBytes(s);
            AddByte(0);
            StartVector(1, utf8.Length, 1);
            _space -= utf8.Length;
            Buffer.BlockCopy(utf8, 0, _bb.Data, _space, utf8.Length);
            return new StringOffset(EndVector().Value);
        }

        public void StartObject(int numFields)
        {
            // No nesting check is made, while the FlatBuffers builder throws
            // InvalidOperationException when an object starts during another object or vector.
            _vtable = new int[numFields];
            _vtableSize = numFields;
            _objectStart = Offset();
        }

        private void Slot(int voffset) { _vtable[voffset] = Offset(); }

        public void AddBool(int o, bool x, bool d) { if (x != d) { AddBool(x); Slot(o); } }
        public void AddInt(int o, int x, int d) { if (x != d) { AddInt(x); Slot(o); } }
        public void AddLong(int o, long x, long d) { if (x != d) { AddLong(x); Slot(o); } }
        public void AddFloat(int o, float x, double d) { if (x != d) { AddFloat(x); Slot(o); } }
        public void AddOffset(int o, int x, int d) { if (x != d) { AddOffset(x); Slot(o); } }

        // Writes the vtable in front of the object and returns the object's offset.
        public int EndObject()
        {
            AddInt(0);
            int objectOffset = Offset();
            // A new vtable is written for every table, while the FlatBuffers builder reuses an
            // identical vtable it has already written.
            int i = _vtableSize - 1;
            while (i >= 0 && _vtable[i] == 0) i--;
            int trimmedSize = i + 1;
            for (; i >= 0; i--)
                AddShort((short)(_vtable[i] != 0 ? objectOffset - _vtable[i] : 0));
            AddShort((short)(objectOffset - _objectStart));
            AddShort((short)((trimmedSize + 2) * sizeof(short)));
            _bb.Put(_bb.Length - objectOffset, BitConverter.GetBytes(Offset() - objectOffset));
            _vtableSize = -1;
            return objectOffset;
        }

        public void Finish(int rootTable)
        {
            Prep(_minAlign, sizeof(int));
            AddOffset(rootTable);
            _bb.Position = _space;
        }

        public byte[] SizedByteArray()
        {
            var result = new byte[_bb.Length - _bb.Position];
            Buffer.BlockCopy(_bb.Data, _bb.Position, result, 0, result.Length);
            return result;
        }
    }
}
