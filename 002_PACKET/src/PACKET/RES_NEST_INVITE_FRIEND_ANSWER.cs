/*
 * Reads and builds a FlatBuffers table of two strings and one int.
 * GetRootAsRES_NEST_INVITE_FRIEND_ANSWER binds an accessor to a received buffer.
 * CreateRES_NEST_INVITE_FRIEND_ANSWER, or Start, Add and End, writes the table into a builder
 * after its strings have been built.
 */
namespace PACKET
{
using System;
using System.Runtime.InteropServices;
using FlatBuffers;

public sealed class RES_NEST_INVITE_FRIEND_ANSWER : Table {
  public static RES_NEST_INVITE_FRIEND_ANSWER GetRootAsRES_NEST_INVITE_FRIEND_ANSWER(ByteBuffer _bb) { return GetRootAsRES_NEST_INVITE_FRIEND_ANSWER(_bb, new RES_NEST_INVITE_FRIEND_ANSWER()); }
  public static RES_NEST_INVITE_FRIEND_ANSWER GetRootAsRES_NEST_INVITE_FRIEND_ANSWER(ByteBuffer _bb, RES_NEST_INVITE_FRIEND_ANSWER obj) { return (obj.__init(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public RES_NEST_INVITE_FRIEND_ANSWER __init(int _i, ByteBuffer _bb) { bb_pos = _i; bb = _bb; return this; }

  public string CALLERGUID { get { int o = __offset(4); return o != 0 ? __string(o + bb_pos) : null; } }
  public ArraySegment<byte>? GetCALLERGUIDBytes() { return __vector_as_arraysegment(4); }
  public string CALLEEGUID { get { int o = __offset(6); return o != 0 ? __string(o + bb_pos) : null; } }
  public ArraySegment<byte>? GetCALLEEGUIDBytes() { return __vector_as_arraysegment(6); }
  /// <summary>
  /// Vtable offset 8 is slot 2, the slot AddANSWER writes. A missing field and a stored 0 both read
  /// as 0, because AddInt leaves out values equal to its default of 0.
  /// </summary>
  public int ANSWER { get { int o = __offset(8); return o != 0 ? bb.GetInt(o + bb_pos) : (int)0; } }

  public static Offset<RES_NEST_INVITE_FRIEND_ANSWER> CreateRES_NEST_INVITE_FRIEND_ANSWER(FlatBufferBuilder builder,
      [Optional] StringOffset CALLER_GUIDOffset,
      [Optional] StringOffset CALLEE_GUIDOffset,
      int ANSWER = 0) {
    // Three slots are reserved, one for each field. The string offsets passed in must have been
    // created before this call, while no object was open.
    builder.StartObject(3);
    RES_NEST_INVITE_FRIEND_ANSWER.AddANSWER(builder, ANSWER);
    RES_NEST_INVITE_FRIEND_ANSWER.AddCALLEEGUID(builder, CALLEE_GUIDOffset);
    RES_NEST_INVITE_FRIEND_ANSWER.AddCALLERGUID(builder, CALLER_GUIDOffset);
    return RES_NEST_INVITE_FRIEND_ANSWER.EndRES_NEST_INVITE_FRIEND_ANSWER(builder);
  }

  public static void StartRES_NEST_INVITE_FRIEND_ANSWER(FlatBufferBuilder builder) { builder.StartObject(3); }
  public static void AddCALLERGUID(FlatBufferBuilder builder, StringOffset CALLERGUIDOffset) { builder.AddOffset(0, CALLERGUIDOffset.Value, 0); }
  public static void AddCALLEEGUID(FlatBufferBuilder builder, StringOffset CALLEEGUIDOffset) { builder.AddOffset(1, CALLEEGUIDOffset.Value, 0); }
  public static void AddANSWER(FlatBufferBuilder builder, int ANSWER) { builder.AddInt(2, ANSWER, 0); }
  public static Offset<RES_NEST_INVITE_FRIEND_ANSWER> EndRES_NEST_INVITE_FRIEND_ANSWER(FlatBufferBuilder builder) {
    int o = builder.EndObject();
    return new Offset<RES_NEST_INVITE_FRIEND_ANSWER>(o);
  }
};


}
