/*
 * Reads and writes a table holding a channel number, a quest id, a private flag, one nested
 * PLAYER_DATA_NEST and a vector of SLOT_INFO tables. GetRootAsRES_JOIN_NEST_DATA locates the
 * table, and each getter returns 0, false, null or a length of 0 when its slot was not written.
 * DATA and the SLOT_INFO vector must be built before StartObject(5) opens this table.
 */
namespace PACKET
{
using System.Runtime.InteropServices;
using FlatBuffers;

public sealed class RES_JOIN_NEST_DATA : Table {
  public RES_JOIN_NEST_DATA() {}
  public static RES_JOIN_NEST_DATA GetRootAsRES_JOIN_NEST_DATA(ByteBuffer _bb) { return GetRootAsRES_JOIN_NEST_DATA(_bb, new RES_JOIN_NEST_DATA()); }
  public static RES_JOIN_NEST_DATA GetRootAsRES_JOIN_NEST_DATA(ByteBuffer _bb, RES_JOIN_NEST_DATA obj) { return (obj.__init(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public RES_JOIN_NEST_DATA __init(int _i, ByteBuffer _bb) { bb_pos = _i; bb = _bb; return this; }

  public int CHANNEL { get { int o = __offset(4); return o != 0 ? bb.GetInt(o + bb_pos) : (int)0; } }
  public int QUESTID { get { int o = __offset(6); return o != 0 ? bb.GetInt(o + bb_pos) : (int)0; } }
  /// <summary>
  /// The bool is stored as one byte, and any nonzero byte reads as true.
  /// </summary>
  public bool PRIVATE { get { int o = __offset(8); return o != 0 ? 0!=bb.Get(o + bb_pos) : (bool)false; } }
  public PLAYER_DATA_NEST DATA { get { return GetDATA(new PLAYER_DATA_NEST()); } }
  public PLAYER_DATA_NEST GetDATA(PLAYER_DATA_NEST obj) { int o = __offset(10); return o != 0 ? obj.__init(__indirect(o + bb_pos), bb) : null; }
  public SLOT_INFO GetSLOTINFOS(int j) { return GetSLOTINFOS(new SLOT_INFO(), j); }
  /// <summary>
  /// Here SLOTINFOS is slot 4, at vtable offset 12, not slot 3 as in RES_JOIN_NEST. A buffer built
  /// for one of these types must not be read as the other.
  /// </summary>
  public SLOT_INFO GetSLOTINFOS(SLOT_INFO obj, int j) { int o = __offset(12); return o != 0 ? obj.__init(__indirect(__vector(o) + j * 4), bb) : null; }
  public int SLOTINFOSLength { get { int o = __offset(12); return o != 0 ? __vector_len(o) : 0; } }

  public static Offset<RES_JOIN_NEST_DATA> CreateRES_JOIN_NEST_DATA(FlatBufferBuilder builder,
      int CHANNEL = 0,
      int QUEST_ID = 0,
      bool PRIVATE = false,
      Offset<PLAYER_DATA_NEST> DATAOffset = default(Offset<PLAYER_DATA_NEST>),
      VectorOffset SLOT_INFOSOffset = default(VectorOffset)) {
    // The four 4-byte fields are added before the one-byte PRIVATE, so the builder needs less
    // alignment padding. The slot numbers, not this call order, decide where each field is read
    // from.
    builder.StartObject(5);
    RES_JOIN_NEST_DATA.AddSLOTINFOS(builder, SLOT_INFOSOffset);
    RES_JOIN_NEST_DATA.AddDATA(builder, DATAOffset);
    RES_JOIN_NEST_DATA.AddQUESTID(builder, QUEST_ID);
    RES_JOIN_NEST_DATA.AddCHANNEL(builder, CHANNEL);
    RES_JOIN_NEST_DATA.AddPRIVATE(builder, PRIVATE);
    return RES_JOIN_NEST_DATA.EndRES_JOIN_NEST_DATA(builder);
  }

  public static void StartRES_JOIN_NEST_DATA(FlatBufferBuilder builder) { builder.StartObject(5); }
  public static void AddCHANNEL(FlatBufferBuilder builder, int CHANNEL) { builder.AddInt(0, CHANNEL, 0); }
  public static void AddQUESTID(FlatBufferBuilder builder, int QUESTID) { builder.AddInt(1, QUESTID, 0); }
  public static void AddPRIVATE(FlatBufferBuilder builder, bool PRIVATE) { builder.AddBool(2, PRIVATE, false); }
  public static void AddDATA(FlatBufferBuilder builder, Offset<PLAYER_DATA_NEST> DATAOffset) { builder.AddOffset(3, DATAOffset.Value, 0); }
  public static void AddSLOTINFOS(FlatBufferBuilder builder, VectorOffset SLOTINFOSOffset) { builder.AddOffset(4, SLOTINFOSOffset.Value, 0); }
  public static VectorOffset CreateSLOTINFOSVector(FlatBufferBuilder builder, Offset<SLOT_INFO>[] data) { builder.StartVector(4, data.Length, 4); for (int i = data.Length - 1; i >= 0; i--) builder.AddOffset(data[i].Value); return builder.EndVector(); }
  public static void StartSLOTINFOSVector(FlatBufferBuilder builder, int numElems) { builder.StartVector(4, numElems, 4); }
  public static Offset<RES_JOIN_NEST_DATA> EndRES_JOIN_NEST_DATA(FlatBufferBuilder builder) {
    int o = builder.EndObject();
    return new Offset<RES_JOIN_NEST_DATA>(o);
  }
};


}
