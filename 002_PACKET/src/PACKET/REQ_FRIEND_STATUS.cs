namespace PACKET
{
using System;
using FlatBuffers;

public sealed class REQ_FRIEND_STATUS : Table {
  public static REQ_FRIEND_STATUS GetRootAsREQ_FRIEND_STATUS(ByteBuffer _bb) { return GetRootAsREQ_FRIEND_STATUS(_bb, new REQ_FRIEND_STATUS()); }
  public static REQ_FRIEND_STATUS GetRootAsREQ_FRIEND_STATUS(ByteBuffer _bb, REQ_FRIEND_STATUS obj) { return (obj.__init(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public REQ_FRIEND_STATUS __init(int _i, ByteBuffer _bb) { bb_pos = _i; bb = _bb; return this; }

  public string ID { get { int o = __offset(4); return o != 0 ? __string(o + bb_pos) : null; } }
#if ENABLE_SPAN_T
  public Span<byte> GetIDBytes() { return __vector_as_span(4); }
#else
  public ArraySegment<byte>? GetIDBytes() { return __vector_as_arraysegment(4); }
#endif

  public static Offset<REQ_FRIEND_STATUS> CreateREQ_FRIEND_STATUS(FlatBufferBuilder builder,
      StringOffset IDOffset = default(StringOffset)) {
    builder.StartObject(1);
    REQ_FRIEND_STATUS.AddID(builder, IDOffset);
    return REQ_FRIEND_STATUS.EndREQ_FRIEND_STATUS(builder);
  }

  public static void StartREQ_FRIEND_STATUS(FlatBufferBuilder builder) { builder.StartObject(1); }
  public static void AddID(FlatBufferBuilder builder, StringOffset IDOffset) { builder.AddOffset(0, IDOffset.Value, 0); }
  public static Offset<REQ_FRIEND_STATUS> EndREQ_FRIEND_STATUS(FlatBufferBuilder builder) {
    int o = builder.EndObject();
    return new Offset<REQ_FRIEND_STATUS>(o);
  }
};


}
