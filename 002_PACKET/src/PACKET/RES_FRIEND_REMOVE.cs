// automatically generated, do not modify

namespace PACKET
{

using System;
using System.Runtime.InteropServices;
using FlatBuffers;

public sealed class RES_FRIEND_REMOVE : Table {
  public static RES_FRIEND_REMOVE GetRootAsRES_FRIEND_REMOVE(ByteBuffer _bb) { return GetRootAsRES_FRIEND_REMOVE(_bb, new RES_FRIEND_REMOVE()); }
  public static RES_FRIEND_REMOVE GetRootAsRES_FRIEND_REMOVE(ByteBuffer _bb, RES_FRIEND_REMOVE obj) { return (obj.__init(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public RES_FRIEND_REMOVE __init(int _i, ByteBuffer _bb) { bb_pos = _i; bb = _bb; return this; }

  public string FRIENDID { get { int o = __offset(4); return o != 0 ? __string(o + bb_pos) : null; } }
#if ENABLE_SPAN_T
  public Span<byte> GetFRIENDIDBytes() { return __vector_as_span(4); }
#else
  public ArraySegment<byte>? GetFRIENDIDBytes() { return __vector_as_arraysegment(4); }
#endif

  public static Offset<RES_FRIEND_REMOVE> CreateRES_FRIEND_REMOVE(FlatBufferBuilder builder,
      [Optional]StringOffset FRIEND_IDOffset) {
    builder.StartObject(1);
    RES_FRIEND_REMOVE.AddFRIENDID(builder, FRIEND_IDOffset);
    return RES_FRIEND_REMOVE.EndRES_FRIEND_REMOVE(builder);
  }

  public static void StartRES_FRIEND_REMOVE(FlatBufferBuilder builder) { builder.StartObject(1); }
  public static void AddFRIENDID(FlatBufferBuilder builder, StringOffset FRIENDIDOffset) { builder.AddOffset(0, FRIENDIDOffset.Value, 0); }
  public static Offset<RES_FRIEND_REMOVE> EndRES_FRIEND_REMOVE(FlatBufferBuilder builder) {
    int o = builder.EndObject();
    return new Offset<RES_FRIEND_REMOVE>(o);
  }
};


}
