/*
 * Reads and builds a FlatBuffers table of three strings and two ints. Readers get an accessor from
 * GetRootAsRES_NEST_INVITE_FRIEND and read each field straight from the shared ByteBuffer. Writers
 * build the strings first, then call CreateRES_NEST_INVITE_FRIEND (or Start, the Add methods and
 * End) and get back an offset into the builder.
 */
namespace PACKET
{
using System;
using System.Runtime.InteropServices;
using FlatBuffers;

public sealed class RES_NEST_INVITE_FRIEND : Table {
  public static RES_NEST_INVITE_FRIEND GetRootAsRES_NEST_INVITE_FRIEND(ByteBuffer _bb) { return GetRootAsRES_NEST_INVITE_FRIEND(_bb, new RES_NEST_INVITE_FRIEND()); }
  /// <summary>
  /// The int stored at the buffer's current position is the root table's offset, counted from that
  /// position, so a value of 12 at position 0 puts the table at byte 12. Passing obj reuses that
  /// accessor instead of allocating a new one.
  /// </summary>
  public static RES_NEST_INVITE_FRIEND GetRootAsRES_NEST_INVITE_FRIEND(ByteBuffer _bb, RES_NEST_INVITE_FRIEND obj) { return (obj.__init(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public RES_NEST_INVITE_FRIEND __init(int _i, ByteBuffer _bb) { bb_pos = _i; bb = _bb; return this; }

  /// <summary>
  /// Vtable offset 4 is slot 0, the slot AddCALLERGUID writes. __offset returns 0 when the field
  /// was never written, and the property then yields null.
  /// </summary>
  public string CALLERGUID { get { int o = __offset(4); return o != 0 ? __string(o + bb_pos) : null; } }
  public ArraySegment<byte>? GetCALLERGUIDBytes() { return __vector_as_arraysegment(4); }
  public string CALLEEGUID { get { int o = __offset(6); return o != 0 ? __string(o + bb_pos) : null; } }
  public ArraySegment<byte>? GetCALLEEGUIDBytes() { return __vector_as_arraysegment(6); }
  public string SERVERIP { get { int o = __offset(8); return o != 0 ? __string(o + bb_pos) : null; } }
  public ArraySegment<byte>? GetSERVERIPBytes() { return __vector_as_arraysegment(8); }
  /// <summary>
  /// A missing field reads as 0, and AddInt skips a value equal to its default of 0, so a written 0
  /// and an absent field look the same.
  /// </summary>
  public int CHANNEL { get { int o = __offset(10); return o != 0 ? bb.GetInt(o + bb_pos) : (int)0; } }
  public int QUESTID { get { int o = __offset(12); return o != 0 ? bb.GetInt(o + bb_pos) : (int)0; } }

  public static Offset<RES_NEST_INVITE_FRIEND> CreateRES_NEST_INVITE_FRIEND(FlatBufferBuilder builder,
      [Optional] StringOffset CALLER_GUIDOffset,
      [Optional] StringOffset CALLEE_GUIDOffset,
      [Optional] StringOffset SERVER_IPOffset,
      int CHANNEL = 0,
      int QUESTID = 0) {
    // The string offsets must already exist in the builder, because strings cannot be created
    // while an object is open. Each Add names its own slot, so the order of the calls below does
    // not change what readers see.
    builder.StartObject(5);
    RES_NEST_INVITE_FRIEND.AddQUESTID(builder, QUESTID);
    RES_NEST_INVITE_FRIEND.AddCHANNEL(builder, CHANNEL);
    RES_NEST_INVITE_FRIEND.AddSERVERIP(builder, SERVER_IPOffset);
    RES_NEST_INVITE_FRIEND.AddCALLEEGUID(builder, CALLEE_GUIDOffset);
    RES_NEST_INVITE_FRIEND.AddCALLERGUID(builder, CALLER_GUIDOffset);
    return RES_NEST_INVITE_FRIEND.EndRES_NEST_INVITE_FRIEND(builder);
  }

  public static void StartRES_NEST_INVITE_FRIEND(FlatBufferBuilder builder) { builder.StartObject(5); }
  public static void AddCALLERGUID(FlatBufferBuilder builder, StringOffset CALLERGUIDOffset) { builder.AddOffset(0, CALLERGUIDOffset.Value, 0); }
  public static void AddCALLEEGUID(FlatBufferBuilder builder, StringOffset CALLEEGUIDOffset) { builder.AddOffset(1, CALLEEGUIDOffset.Value, 0); }
  public static void AddSERVERIP(FlatBufferBuilder builder, StringOffset SERVERIPOffset) { builder.AddOffset(2, SERVERIPOffset.Value, 0); }
  public static void AddCHANNEL(FlatBufferBuilder builder, int CHANNEL) { builder.AddInt(3, CHANNEL, 0); }
  public static void AddQUESTID(FlatBufferBuilder builder, int QUESTID) { builder.AddInt(4, QUESTID, 0); }
  public static Offset<RES_NEST_INVITE_FRIEND> EndRES_NEST_INVITE_FRIEND(FlatBufferBuilder builder) {
    int o = builder.EndObject();
    return new Offset<RES_NEST_INVITE_FRIEND>(o);
  }
};


}
