// Stand-in for the FlatBuffers C# runtime (old class-based API): a little-endian byte buffer with a read position.
using System;

namespace FlatBuffers
{
    public class ByteBuffer
    {
        private byte[] _buffer;

        public ByteBuffer(byte[] buffer) : this(buffer, 0) { }

        public ByteBuffer(byte[] buffer, int pos)
        {
            _buffer = buffer;
            Position = pos;
        }

        public int Position { get; set; }
        public int Length { get { return _buffer.Length; } }
        public byte[] Data { get { return _buffer; } }

        public byte Get(int index) { return _buffer[index]; }
        public short GetShort(int index) { return (short)(_buffer[index] | _buffer[index + 1] << 8); }
        public int GetInt(int index) { return BitConverter.ToInt32(Ordered(index, 4), 0); }
        public long GetLong(int index) { return BitConverter.ToInt64(Ordered(index, 8), 0); }
        public float GetFloat(int index) { return BitConverter.ToSingle(Ordered(index, 4), 0); }

        public void Put(int index, byte[] littleEndian)
        {
            for (int i = 0; i < littleEndian.Length; i++)
                _buffer[index + i] = littleEndian[i];
        }

        // Grows the buffer at the front, keeping its contents at the end (the builder writes back to front).
        public void GrowFront(int newSize)
        {
            var bigger = new byte[newSize];
            Buffer.BlockCopy(_buffer, 0, bigger, newSize - _buffer.Length, _buffer.Length);
            _buffer = bigger;
        }

        private byte[] Ordered(int index, int size)
        {
            var bytes = new byte[size];
            Buffer.BlockCopy(_buffer, index, bytes, 0, size);
            if (!BitConverter.IsLittleEndian) Array.Reverse(bytes);
            return bytes;
        }

        public static byte[] LittleEndian(byte[] bytes)
        {
            if (!BitConverter.IsLittleEndian) Array.Reverse(bytes);
            return bytes;
        }
    }
}
