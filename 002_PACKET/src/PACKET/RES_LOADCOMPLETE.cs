/*
 * Carries a single user index string in slot 0 of a one-field table. USERINDEX decodes the string
 * on each read and returns null when it was not written, while GetUSERINDEXBytes returns the bytes
 * undecoded. The string offset must exist before StartRES_LOADCOMPLETE or CreateRES_LOADCOMPLETE
 * opens the table.
 */
namespace PACKET
{
using System;
using System.Runtime.InteropServices;
using FlatBuffers;

public sealed class RES_LOADCOMPLETE : Table {
  public RES_LOADCOMPLETE() {}
  public static RES_LOADCOMPLETE GetRootAsRES_LOADCOMPLETE(ByteBuffer _bb) { return GetRootAsRES_LOADCOMPLETE(_bb, new RES_LOADCOMPLETE()); }
  public static RES_LOADCOMPLETE GetRootAsRES_LOADCOMPLETE(ByteBuffer _bb, RES_LOADCOMPLETE obj) { return (obj.__init(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public RES_LOADCOMPLETE __init(int _i, ByteBuffer _bb) { bb_pos = _i; bb = _bb; return this; }

  public string USERINDEX { get { int o = __offset(4); return o != 0 ? __string(o + bb_pos) : null; } }
  public ArraySegment<byte>? GetUSERINDEXBytes() { return __vector_as_arraysegment(4); }

  public static Offset<RES_LOADCOMPLETE> CreateRES_LOADCOMPLETE(FlatBufferBuilder builder,
      StringOffset USER_INDEXOffset = default(StringOffset)) {
    builder.StartObject(1);
    // Passing the default StringOffset writes nothing, because its value of 0 equals the default
    // given to AddOffset. USERINDEX then reads as null.
    RES_LOADCOMPLETE.AddUSERINDEX(builder, USER_INDEXOffset);
    return RES_LOADCOMPLETE.EndRES_LOADCOMPLETE(builder);
  }

  public static void StartRES_LOADCOMPLETE(FlatBufferBuilder builder) { builder.StartObject(1); }
  public static void AddUSERINDEX(FlatBufferBuilder builder, StringOffset USERINDEXOffset) { builder.AddOffset(0, USERINDEXOffset.Value, 0); }
  public static Offset<RES_LOADCOMPLETE> EndRES_LOADCOMPLETE(FlatBufferBuilder builder) {
    int o = builder.EndObject();
    return new Offset<RES_LOADCOMPLETE>(o);
  }
};


}
