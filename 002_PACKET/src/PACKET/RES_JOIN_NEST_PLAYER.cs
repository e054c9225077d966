/*
 * Wraps a single nested PLAYER_DATA_NEST in a one-field table, stored in slot 0 at vtable offset
 * 4. A reader gets it through GetRootAsRES_JOIN_NEST_PLAYER and DATA, which returns null when the
 * field was not written. A writer builds the PLAYER_DATA_NEST first and passes its offset to
 * CreateRES_JOIN_NEST_PLAYER.
 */
namespace PACKET
{
using System.Runtime.InteropServices;
using FlatBuffers;

public sealed class RES_JOIN_NEST_PLAYER : Table {
  public RES_JOIN_NEST_PLAYER() {}
  public static RES_JOIN_NEST_PLAYER GetRootAsRES_JOIN_NEST_PLAYER(ByteBuffer _bb) { return GetRootAsRES_JOIN_NEST_PLAYER(_bb, new RES_JOIN_NEST_PLAYER()); }
  public static RES_JOIN_NEST_PLAYER GetRootAsRES_JOIN_NEST_PLAYER(ByteBuffer _bb, RES_JOIN_NEST_PLAYER obj) { return (obj.__init(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public RES_JOIN_NEST_PLAYER __init(int _i, ByteBuffer _bb) { bb_pos = _i; bb = _bb; return this; }

  public PLAYER_DATA_NEST DATA { get { return GetDATA(new PLAYER_DATA_NEST()); } }
  /// <summary>
  /// Each read of DATA allocates a new wrapper, while this overload reuses obj. __indirect turns
  /// the stored relative offset into the nested table's absolute position.
  /// </summary>
  public PLAYER_DATA_NEST GetDATA(PLAYER_DATA_NEST obj) { int o = __offset(4); return o != 0 ? obj.__init(__indirect(o + bb_pos), bb) : null; }

  public static Offset<RES_JOIN_NEST_PLAYER> CreateRES_JOIN_NEST_PLAYER(FlatBufferBuilder builder,
      Offset<PLAYER_DATA_NEST> DATAOffset = default(Offset<PLAYER_DATA_NEST>)) {
    builder.StartObject(1);
    RES_JOIN_NEST_PLAYER.AddDATA(builder, DATAOffset);
    return RES_JOIN_NEST_PLAYER.EndRES_JOIN_NEST_PLAYER(builder);
  }

  public static void StartRES_JOIN_NEST_PLAYER(FlatBufferBuilder builder) { builder.StartObject(1); }
  public static void AddDATA(FlatBufferBuilder builder, Offset<PLAYER_DATA_NEST> DATAOffset) { builder.AddOffset(0, DATAOffset.Value, 0); }
  public static Offset<RES_JOIN_NEST_PLAYER> EndRES_JOIN_NEST_PLAYER(FlatBufferBuilder builder) {
    int o = builder.EndObject();
    return new Offset<RES_JOIN_NEST_PLAYER>(o);
  }
};


}
