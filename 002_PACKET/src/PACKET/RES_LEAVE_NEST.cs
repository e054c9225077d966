/*
 * Reads and writes a table holding a user index string and a channel number. The string must be
 * created in the builder, for example with CreateString, before StartObject(2) is called. Its
 * StringOffset is then stored in slot 0.
 */
namespace PACKET
{
using System;
using System.Runtime.InteropServices;
using FlatBuffers;

public sealed class RES_LEAVE_NEST : Table {
  public RES_LEAVE_NEST() {}
  public static RES_LEAVE_NEST GetRootAsRES_LEAVE_NEST(ByteBuffer _bb) { return GetRootAsRES_LEAVE_NEST(_bb, new RES_LEAVE_NEST()); }
  public static RES_LEAVE_NEST GetRootAsRES_LEAVE_NEST(ByteBuffer _bb, RES_LEAVE_NEST obj) { return (obj.__init(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public RES_LEAVE_NEST __init(int _i, ByteBuffer _bb) { bb_pos = _i; bb = _bb; return this; }

  public string USERINDEX { get { int o = __offset(4); return o != 0 ? __string(o + bb_pos) : null; } }
  /// <summary>
  /// Returns the raw UTF-8 bytes of USERINDEX without decoding them to a string, or null when the
  /// field is absent.
  /// </summary>
  public ArraySegment<byte>? GetUSERINDEXBytes() { return __vector_as_arraysegment(4); }
  public int CHANNEL { get { int o = __offset(6); return o != 0 ? bb.GetInt(o + bb_pos) : (int)0; } }

  public static Offset<RES_LEAVE_NEST> CreateRES_LEAVE_NEST(FlatBufferBuilder builder,
      StringOffset USER_INDEXOffset = default(StringOffset),
      int CHANNEL = 0) {
    builder.StartObject(2);
    // CHANNEL is added before the string offset here, yet the slot numbers still place USERINDEX
    // at vtable offset 4 and CHANNEL at 6.
    RES_LEAVE_NEST.AddCHANNEL(builder, CHANNEL);
    RES_LEAVE_NEST.AddUSERINDEX(builder, USER_INDEXOffset);
    return RES_LEAVE_NEST.EndRES_LEAVE_NEST(builder);
  }

  public static void StartRES_LEAVE_NEST(FlatBufferBuilder builder) { builder.StartObject(2); }
  public static void AddUSERINDEX(FlatBufferBuilder builder, StringOffset USERINDEXOffset) { builder.AddOffset(0, USERINDEXOffset.Value, 0); }
  public static void AddCHANNEL(FlatBufferBuilder builder, int CHANNEL) { builder.AddInt(1, CHANNEL, 0); }
  public static Offset<RES_LEAVE_NEST> EndRES_LEAVE_NEST(FlatBufferBuilder builder) {
    int o = builder.EndObject();
    return new Offset<RES_LEAVE_NEST>(o);
  }
};


}
