/*
 * Reads and builds a FlatBuffers table with a single character id string field. Readers find the
 * table with GetRootAsRES_REVIVE, and writers call CreateRES_REVIVE or the Start, Add and End
 * methods in that order.
 */
namespace PACKET
{

using System;
using FlatBuffers;

public sealed class RES_REVIVE : Table {
  public static RES_REVIVE GetRootAsRES_REVIVE(ByteBuffer _bb) { return GetRootAsRES_REVIVE(_bb, new RES_REVIVE()); }
  /// <summary>
  /// The buffer holds a 32-bit offset at its current position, and adding that position gives the
  /// table start. For example, an offset of 12 read at position 4 puts the table at 16.
  /// </summary>
  public static RES_REVIVE GetRootAsRES_REVIVE(ByteBuffer _bb, RES_REVIVE obj) { return (obj.__init(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public RES_REVIVE __init(int _i, ByteBuffer _bb) { bb_pos = _i; bb = _bb; return this; }

  public string CHARACTERID { get { int o = __offset(4); return o != 0 ? __string(o + bb_pos) : null; } }
  public ArraySegment<byte>? GetCHARACTERIDBytes() { return __vector_as_arraysegment(4); }

  /// <summary>
  /// The string must already be in the builder before this call. A default offset of 0 leaves the
  /// field out, so CHARACTERID then reads back null.
  /// </summary>
  public static Offset<RES_REVIVE> CreateRES_REVIVE(FlatBufferBuilder builder,
      StringOffset CHARACTER_IDOffset = default(StringOffset)) {
    builder.StartObject(1);
    RES_REVIVE.AddCHARACTERID(builder, CHARACTER_IDOffset);
    return RES_REVIVE.EndRES_REVIVE(builder);
  }

  public static void StartRES_REVIVE(FlatBufferBuilder builder) { builder.StartObject(1); }
  public static void AddCHARACTERID(FlatBufferBuilder builder, StringOffset CHARACTERIDOffset) { builder.AddOffset(0, CHARACTERIDOffset.Value, 0); }
  public static Offset<RES_REVIVE> EndRES_REVIVE(FlatBufferBuilder builder) {
    int o = builder.EndObject();
    return new Offset<RES_REVIVE>(o);
  }
};


}
