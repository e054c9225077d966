// automatically generated, do not modify

namespace PACKET
{

using System;
using System.Runtime.InteropServices;
using FlatBuffers;

public sealed class RES_GUAGE : Table {
  public static RES_GUAGE GetRootAsRES_GUAGE(ByteBuffer _bb) { return GetRootAsRES_GUAGE(_bb, new RES_GUAGE()); }
  public static RES_GUAGE GetRootAsRES_GUAGE(ByteBuffer _bb, RES_GUAGE obj) { return (obj.__init(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public RES_GUAGE __init(int _i, ByteBuffer _bb) { bb_pos = _i; bb = _bb; return this; }

  public string TARGETGUID { get { int o = __offset(4); return o != 0 ? __string(o + bb_pos) : null; } }
#if ENABLE_SPAN_T
  public Span<byte> GetTARGETGUIDBytes() { return __vector_as_span(4); }
#else
  public ArraySegment<byte>? GetTARGETGUIDBytes() { return __vector_as_arraysegment(4); }
#endif
  public int TYPE { get { int o = __offset(6); return o != 0 ? bb.GetInt(o + bb_pos) : (int)0; } }
  public float VALUE { get { int o = __offset(8); return o != 0 ? bb.GetFloat(o + bb_pos) : (float)0; } }

  public static Offset<RES_GUAGE> CreateRES_GUAGE(FlatBufferBuilder builder,
      [Optional]StringOffset TARGET_GUIDOffset,
      int TYPE = 0,
      float VALUE = 0) {
    builder.StartObject(3);
    RES_GUAGE.AddVALUE(builder, VALUE);
    RES_GUAGE.AddTYPE(builder, TYPE);
    RES_GUAGE.AddTARGETGUID(builder, TARGET_GUIDOffset);
    return RES_GUAGE.EndRES_GUAGE(builder);
  }

  public static void StartRES_GUAGE(FlatBufferBuilder builder) { builder.StartObject(3); }
  public static void AddTARGETGUID(FlatBufferBuilder builder, StringOffset TARGETGUIDOffset) { builder.AddOffset(0, TARGETGUIDOffset.Value, 0); }
  public static void AddTYPE(FlatBufferBuilder builder, int TYPE) { builder.AddInt(1, TYPE, 0); }
  public static void AddVALUE(FlatBufferBuilder builder, float VALUE) { builder.AddFloat(2, VALUE, 0); }
  public static Offset<RES_GUAGE> EndRES_GUAGE(FlatBufferBuilder builder) {
    int o = builder.EndObject();
    return new Offset<RES_GUAGE>(o);
  }
};


}
