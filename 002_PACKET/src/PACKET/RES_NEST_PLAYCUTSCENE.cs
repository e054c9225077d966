/*
 * Reads and builds a FlatBuffers table with one optional string field. It is read through
 * GetRootAsRES_NEST_PLAYCUTSCENE and written through CreateRES_NEST_PLAYCUTSCENE or through Start,
 * AddNAME and End.
 */
namespace PACKET
{
using System;
using System.Runtime.InteropServices;
using FlatBuffers;

public sealed class RES_NEST_PLAYCUTSCENE : Table {
  public static RES_NEST_PLAYCUTSCENE GetRootAsRES_NEST_PLAYCUTSCENE(ByteBuffer _bb) { return GetRootAsRES_NEST_PLAYCUTSCENE(_bb, new RES_NEST_PLAYCUTSCENE()); }
  public static RES_NEST_PLAYCUTSCENE GetRootAsRES_NEST_PLAYCUTSCENE(ByteBuffer _bb, RES_NEST_PLAYCUTSCENE obj) { return (obj.__init(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public RES_NEST_PLAYCUTSCENE __init(int _i, ByteBuffer _bb) { bb_pos = _i; bb = _bb; return this; }

  /// <summary>
  /// Returns null when slot 0 is absent. GetNAMEBytes gives the raw UTF-8 bytes without building a
  /// string, and it also returns null when the field is absent.
  /// </summary>
  public string NAME { get { int o = __offset(4); return o != 0 ? __string(o + bb_pos) : null; } }
  public ArraySegment<byte>? GetNAMEBytes() { return __vector_as_arraysegment(4); }

  public static Offset<RES_NEST_PLAYCUTSCENE> CreateRES_NEST_PLAYCUTSCENE(FlatBufferBuilder builder,
      [Optional] StringOffset NAMEOffset) {
    builder.StartObject(1);
    // A default StringOffset has the value 0, which AddOffset treats as its default and leaves
    // out. If NAMEOffset is omitted, NAME therefore reads back as null.
    RES_NEST_PLAYCUTSCENE.AddNAME(builder, NAMEOffset);
    return RES_NEST_PLAYCUTSCENE.EndRES_NEST_PLAYCUTSCENE(builder);
  }

  public static void StartRES_NEST_PLAYCUTSCENE(FlatBufferBuilder builder) { builder.StartObject(1); }
  public static void AddNAME(FlatBufferBuilder builder, StringOffset NAMEOffset) { builder.AddOffset(0, NAMEOffset.Value, 0); }
  public static Offset<RES_NEST_PLAYCUTSCENE> EndRES_NEST_PLAYCUTSCENE(FlatBufferBuilder builder) {
    int o = builder.EndObject();
    return new Offset<RES_NEST_PLAYCUTSCENE>(o);
  }
};


}
