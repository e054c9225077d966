/*
 * Reads and writes a FlatBuffers table holding a channel number, one nested PLAYER_DATA_NEST, and
 * two vectors of tables (PLAYER_DATA_NEST and SLOT_INFO). A reader calls GetRootAsRES_JOIN_NEST on
 * a received ByteBuffer and reads each field through its vtable slot, getting 0, null or a length
 * of 0 for any field that was left out. A writer must first build the nested DATA table and both
 * vectors. It then either calls CreateRES_JOIN_NEST, or calls Start, the Add methods and End in
 * that order, because the builder cannot begin a child object while this table is open.
 */
namespace PACKET
{
using System.Runtime.InteropServices;
using FlatBuffers;

public sealed class RES_JOIN_NEST : Table {
  public RES_JOIN_NEST() {}
  public static RES_JOIN_NEST GetRootAsRES_JOIN_NEST(ByteBuffer _bb) { return GetRootAsRES_JOIN_NEST(_bb, new RES_JOIN_NEST()); }
  /// <summary>
  /// The int at the buffer's current position is the root table's offset relative to that position,
  /// so adding Position gives the table's absolute start. Passing an existing obj reuses it instead
  /// of allocating a new one.
  /// </summary>
  public static RES_JOIN_NEST GetRootAsRES_JOIN_NEST(ByteBuffer _bb, RES_JOIN_NEST obj) { return (obj.__init(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public RES_JOIN_NEST __init(int _i, ByteBuffer _bb) { bb_pos = _i; bb = _bb; return this; }

  /// <summary>
  /// Field slot n is at vtable offset 4 + 2n, so CHANNEL is slot 0 at offset 4 and SLOTINFOS is
  /// slot 3 at offset 10. __offset returns 0 when the field was not written, which also happens
  /// when the written value equaled its default.
  /// </summary>
  public int CHANNEL { get { int o = __offset(4); return o != 0 ? bb.GetInt(o + bb_pos) : (int)0; } }
  public PLAYER_DATA_NEST DATA { get { return GetDATA(new PLAYER_DATA_NEST()); } }
  public PLAYER_DATA_NEST GetDATA(PLAYER_DATA_NEST obj) { int o = __offset(6); return o != 0 ? obj.__init(__indirect(o + bb_pos), bb) : null; }
  public PLAYER_DATA_NEST GetPLAYERDATAS(int j) { return GetPLAYERDATAS(new PLAYER_DATA_NEST(), j); }
  /// <summary>
  /// Each vector element is a 4-byte offset to a table, so element j sits j * 4 bytes past the
  /// vector start, and __indirect follows that offset. j should stay below PLAYERDATASLength.
  /// </summary>
  public PLAYER_DATA_NEST GetPLAYERDATAS(PLAYER_DATA_NEST obj, int j) { int o = __offset(8); return o != 0 ? obj.__init(__indirect(__vector(o) + j * 4), bb) : null; }
  public int PLAYERDATASLength { get { int o = __offset(8); return o != 0 ? __vector_len(o) : 0; } }
  public SLOT_INFO GetSLOTINFOS(int j) { return GetSLOTINFOS(new SLOT_INFO(), j); }
  public SLOT_INFO GetSLOTINFOS(SLOT_INFO obj, int j) { int o = __offset(10); return o != 0 ? obj.__init(__indirect(__vector(o) + j * 4), bb) : null; }
  public int SLOTINFOSLength { get { int o = __offset(10); return o != 0 ? __vector_len(o) : 0; } }

  public static Offset<RES_JOIN_NEST> CreateRES_JOIN_NEST(FlatBufferBuilder builder,
      int CHANNEL = 0,
      Offset<PLAYER_DATA_NEST> DATAOffset = default(Offset<PLAYER_DATA_NEST>),
      VectorOffset PLAYER_DATASOffset = default(VectorOffset),
      VectorOffset SLOT_INFOSOffset = default(VectorOffset)) {
    builder.StartObject(4);
    RES_JOIN_NEST.AddSLOTINFOS(builder, SLOT_INFOSOffset);
    RES_JOIN_NEST.AddPLAYERDATAS(builder, PLAYER_DATASOffset);
    RES_JOIN_NEST.AddDATA(builder, DATAOffset);
    RES_JOIN_NEST.AddCHANNEL(builder, CHANNEL);
    return RES_JOIN_NEST.EndRES_JOIN_NEST(builder);
  }

  public static void StartRES_JOIN_NEST(FlatBufferBuilder builder) { builder.StartObject(4); }
  public static void AddCHANNEL(FlatBufferBuilder builder, int CHANNEL) { builder.AddInt(0, CHANNEL, 0); }
  public static void AddDATA(FlatBufferBuilder builder, Offset<PLAYER_DATA_NEST> DATAOffset) { builder.AddOffset(1, DATAOffset.Value, 0); }
  public static void AddPLAYERDATAS(FlatBufferBuilder builder, VectorOffset PLAYERDATASOffset) { builder.AddOffset(2, PLAYERDATASOffset.Value, 0); }
  /// <summary>
  /// The builder fills the buffer from the end backwards, so elements are added from last to first,
  /// which leaves data[0] first when the vector is read.
  /// </summary>
  public static VectorOffset CreatePLAYERDATASVector(FlatBufferBuilder builder, Offset<PLAYER_DATA_NEST>[] data) { builder.StartVector(4, data.Length, 4); for (int i = data.Length - 1; i >= 0; i--) builder.AddOffset(data[i].Value); return builder.EndVector(); }
  public static void StartPLAYERDATASVector(FlatBufferBuilder builder, int numElems) { builder.StartVector(4, numElems, 4); }
  public static void AddSLOTINFOS(FlatBufferBuilder builder, VectorOffset SLOTINFOSOffset) { builder.AddOffset(3, SLOTINFOSOffset.Value, 0); }
  public static VectorOffset CreateSLOTINFOSVector(FlatBufferBuilder builder, Offset<SLOT_INFO>[] data) { builder.StartVector(4, data.Length, 4); for (int i = data.Length - 1; i >= 0; i--) builder.AddOffset(data[i].Value); return builder.EndVector(); }
  public static void StartSLOTINFOSVector(FlatBufferBuilder builder, int numElems) { builder.StartVector(4, numElems, 4); }
  public static Offset<RES_JOIN_NEST> EndRES_JOIN_NEST(FlatBufferBuilder builder) {
    int o = builder.EndObject();
    return new Offset<RES_JOIN_NEST>(o);
  }
};


}
