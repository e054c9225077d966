// Stand-in for the FlatBuffers C# runtime (old class-based API): typed offsets into a buffer being built.
namespace FlatBuffers
{
    public struct Offset<T> where T : class
    {
        public int Value;
        public Offset(int value) { Value = value; }
    }

    public struct StringOffset
    {
        public int Value;
        public StringOffset(int value) { Value = value; }
    }

    public struct VectorOffset
    {
        public int Value;
        public VectorOffset(int value) { Value = value; }
    }
}
