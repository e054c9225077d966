// automatically generated, do not modify

namespace PACKET
{

using System;
using System.Runtime.InteropServices;
using FlatBuffers;

public sealed class RES_FRIEND_STATUS : Table {
  public static RES_FRIEND_STATUS GetRootAsRES_FRIEND_STATUS(ByteBuffer _bb) { return GetRootAsRES_FRIEND_STATUS(_bb, new RES_FRIEND_STATUS()); }
  public static RES_FRIEND_STATUS GetRootAsRES_FRIEND_STATUS(ByteBuffer _bb, RES_FRIEND_STATUS obj) { return (obj.__init(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public RES_FRIEND_STATUS __init(int _i, ByteBuffer _bb) { bb_pos = _i; bb = _bb; return this; }

  public string ID { get { int o = __offset(4); return o != 0 ? __string(o + bb_pos) : null; } }
#if ENABLE_SPAN_T
  public Span<byte> GetIDBytes() { return __vector_as_span(4); }
#else
  public ArraySegment<byte>? GetIDBytes() { return __vector_as_arraysegment(4); }
#endif
  public int FLAG { get { int o = __offset(6); return o != 0 ? bb.GetInt(o + bb_pos) : (int)0; } }
  public int STATUS { get { int o = __offset(8); return o != 0 ? bb.GetInt(o + bb_pos) : (int)0; } }

  public static Offset<RES_FRIEND_STATUS> CreateRES_FRIEND_STATUS(FlatBufferBuilder builder,
      [Optional]StringOffset IDOffset,
      int FLAG = 0,
      int STATUS = 0) {
    builder.StartObject(3);
    RES_FRIEND_STATUS.AddSTATUS(builder, STATUS);
    RES_FRIEND_STATUS.AddFLAG(builder, FLAG);
    RES_FRIEND_STATUS.AddID(builder, IDOffset);
    return RES_FRIEND_STATUS.EndRES_FRIEND_STATUS(builder);
  }

  public static void StartRES_FRIEND_STATUS(FlatBufferBuilder builder) { builder.StartObject(3); }
  public static void AddID(FlatBufferBuilder builder, StringOffset IDOffset) { builder.AddOffset(0, IDOffset.Value, 0); }
  public static void AddFLAG(FlatBufferBuilder builder, int FLAG) { builder.AddInt(1, FLAG, 0); }
  public static void AddSTATUS(FlatBufferBuilder builder, int STATUS) { builder.AddInt(2, STATUS, 0); }
  public static Offset<RES_FRIEND_STATUS> EndRES_FRIEND_STATUS(FlatBufferBuilder builder) {
    int o = builder.EndObject();
    return new Offset<RES_FRIEND_STATUS>(o);
  }
};


}
