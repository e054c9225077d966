namespace PACKET {

using System;
using System.Runtime.InteropServices;
using FlatBuffers;

public sealed class RES_AI_SHAREDATA : Table {
  public static RES_AI_SHAREDATA GetRootAsRES_AI_SHAREDATA(ByteBuffer _bb) { return GetRootAsRES_AI_SHAREDATA(_bb, new RES_AI_SHAREDATA()); }
  public static RES_AI_SHAREDATA GetRootAsRES_AI_SHAREDATA(ByteBuffer _bb, RES_AI_SHAREDATA obj) { return (obj.__init(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public RES_AI_SHAREDATA __init(int _i, ByteBuffer _bb) { bb_pos = _i; bb = _bb; return this; }

  public string GUID { get { int o = __offset(4); return o != 0 ? __string(o + bb_pos) : null; } }
#if ENABLE_SPAN_T
  public Span<byte> GetGUIDBytes() { return __vector_as_span(4); }
#else
  public ArraySegment<byte>? GetGUIDBytes() { return __vector_as_arraysegment(4); }
#endif
  public int TYPE { get { int o = __offset(6); return o != 0 ? bb.GetInt(o + bb_pos) : (int)0; } }
  public string KEY { get { int o = __offset(8); return o != 0 ? __string(o + bb_pos) : null; } }
#if ENABLE_SPAN_T
  public Span<byte> GetKEYBytes() { return __vector_as_span(8); }
#else
  public ArraySegment<byte>? GetKEYBytes() { return __vector_as_arraysegment(8); }
#endif
  public int VALUE { get { int o = __offset(10); return o != 0 ? bb.GetInt(o + bb_pos) : (int)0; } }
  public bool ISADD { get { int o = __offset(12); return o != 0 ? 0!=bb.Get(o + bb_pos) : (bool)false; } }

  public static Offset<RES_AI_SHAREDATA> CreateRES_AI_SHAREDATA(FlatBufferBuilder builder,
      [Optional] StringOffset GUIDOffset,
      [Optional] [DefaultParameterValue(0)] int TYPE,
      [Optional] StringOffset KEYOffset,
      int VALUE = 0,
      bool IS_ADD = false) {
    builder.StartObject(5);
    RES_AI_SHAREDATA.AddVALUE(builder, VALUE);
    RES_AI_SHAREDATA.AddKEY(builder, KEYOffset);
    RES_AI_SHAREDATA.AddTYPE(builder, TYPE);
    RES_AI_SHAREDATA.AddGUID(builder, GUIDOffset);
    RES_AI_SHAREDATA.AddISADD(builder, IS_ADD);
    return RES_AI_SHAREDATA.EndRES_AI_SHAREDATA(builder);
  }

  public static void StartRES_AI_SHAREDATA(FlatBufferBuilder builder) { builder.StartObject(5); }
  public static void AddGUID(FlatBufferBuilder builder, StringOffset GUIDOffset) { builder.AddOffset(0, GUIDOffset.Value, 0); }
  public static void AddTYPE(FlatBufferBuilder builder, int TYPE) { builder.AddInt(1, TYPE, 0); }
  public static void AddKEY(FlatBufferBuilder builder, StringOffset KEYOffset) { builder.AddOffset(2, KEYOffset.Value, 0); }
  public static void AddVALUE(FlatBufferBuilder builder, int VALUE) { builder.AddInt(3, VALUE, 0); }
  public static void AddISADD(FlatBufferBuilder builder, bool ISADD) { builder.AddBool(4, ISADD, false); }
  public static Offset<RES_AI_SHAREDATA> EndRES_AI_SHAREDATA(FlatBufferBuilder builder) {
    int o = builder.EndObject();
    return new Offset<RES_AI_SHAREDATA>(o);
  }
}

}
