namespace PACKET {

using System;
using System.Runtime.InteropServices;
using FlatBuffers;

public sealed class REQ_NEST_ROOMINFO : Table {
  public static REQ_NEST_ROOMINFO GetRootAsREQ_NEST_ROOMINFO(ByteBuffer _bb) { return GetRootAsREQ_NEST_ROOMINFO(_bb, new REQ_NEST_ROOMINFO()); }
  public static REQ_NEST_ROOMINFO GetRootAsREQ_NEST_ROOMINFO(ByteBuffer _bb, REQ_NEST_ROOMINFO obj) { return (obj.__init(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public REQ_NEST_ROOMINFO __init(int _i, ByteBuffer _bb) { bb_pos = _i; bb = _bb; return this; }

  public string USERINDEX { get { int o = __offset(4); return o != 0 ? __string(o + bb_pos) : null; } }
#if ENABLE_SPAN_T
  public Span<byte> GetUSERINDEXBytes() { return __vector_as_span(4); }
#else
  public ArraySegment<byte>? GetUSERINDEXBytes() { return __vector_as_arraysegment(4); }
#endif
  public int CHANNEL { get { int o = __offset(6); return o != 0 ? bb.GetInt(o + bb_pos) : (int)0; } }

  public static Offset<REQ_NEST_ROOMINFO> CreateREQ_NEST_ROOMINFO(FlatBufferBuilder builder,
      [Optional] StringOffset USER_INDEXOffset,
      int CHANNEL = 0) {
    builder.StartObject(2);
    REQ_NEST_ROOMINFO.AddCHANNEL(builder, CHANNEL);
    REQ_NEST_ROOMINFO.AddUSERINDEX(builder, USER_INDEXOffset);
    return REQ_NEST_ROOMINFO.EndREQ_NEST_ROOMINFO(builder);
  }

  public static void StartREQ_NEST_ROOMINFO(FlatBufferBuilder builder) { builder.StartObject(2); }
  public static void AddUSERINDEX(FlatBufferBuilder builder, StringOffset USERINDEXOffset) { builder.AddOffset(0, USERINDEXOffset.Value, 0); }
  public static void AddCHANNEL(FlatBufferBuilder builder, int CHANNEL) { builder.AddInt(1, CHANNEL, 0); }
  public static Offset<REQ_NEST_ROOMINFO> EndREQ_NEST_ROOMINFO(FlatBufferBuilder builder) {
    int o = builder.EndObject();
    return new Offset<REQ_NEST_ROOMINFO>(o);
  }
}

}
